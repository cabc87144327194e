/*
 * Declares a worker with a bool-returning Start, an AuditTrailMessageChanged event and a settable
 * IItemCacheAdapter.
 */
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal interface ISingleTaskActionWorker
    {
        bool Start();
        event System.EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;
        IItemCacheAdapter ItemCacheAdapter { get; set; }
    }
}
