/*
 * Cache event kinds Add and Remove; an unset value is Add.
 */
namespace Mivotor.Chromeleon.Common
{
    public enum CacheEventType
    {
        Add,
        Remove
    }
}
