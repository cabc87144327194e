/*
 * Three status values; None is first, so an unset field reads None.
 */
namespace Mivotor.Chromeleon.Common
{
    public enum ServiceLocatorStatus
    {
        None,
        Normal,
        Dummy
    }
}
