/*
 * Exposes one read-write property, TaskCache, of type ItemCache.
 */
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    interface ITaskCacheHolder
    {
        ItemCache TaskCache
        {
            get;
            set;
        }
    }
}
