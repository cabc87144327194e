/*
 * Monitor kinds 0 to 2, taken by AddClientMonitor and RemoveClientMonitor.
 */
namespace Brimerel.TriPlusII.Services
{
    public enum eMonitorType
    {
        Offline_Command = 0,
        Show_VT = 1,
        Show_Status =2,
    }
}
