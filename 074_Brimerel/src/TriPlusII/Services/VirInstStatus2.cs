/*
 * Status codes with explicit, non-contiguous values: 0, 1, 2, 17 and 255.
 */
namespace Brimerel.TriPlusII.Services
{
    public enum VirInstStatus2
    {
        NotConnected = 0,
        Initializing = 1,
        ReadyToDownload = 2,
        WaitInputReady =17,


        Running = 255,
    }
}
