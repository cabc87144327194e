/*
 * Distinguishes two ghost kinds: Signal is 0 and Chromatogram is 1.
 */
namespace Mivotor.Chromeleon.Data.Cache
{
    internal enum GhostTypeId
    {
        Signal,
        Chromatogram
    }
}
