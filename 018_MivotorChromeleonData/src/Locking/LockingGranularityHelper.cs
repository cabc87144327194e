/*
 * Decides which items an AtomicLock must cover for one transactional change to an item.
 * CollectItem places the changed item itself, and CollectParents places its parents, into the
 * normal or recursive lock lists according to the status flags. Status is a flag set: in
 * CollectItem only the first matching branch runs, while in CollectParents every matching branch
 * adds its items. Hosts and root items are never collected, and null items are skipped.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Locking
{
    public static class LockingGranularityHelper
    {
        public static void CollectAppropriateDataItemsForLock(IDataItem changedDataItem, IDataItem parent, TransactionalItemStates status, AtomicLock toLock)
        {
            CollectItem(changedDataItem, parent, status, toLock);
            CollectParents(changedDataItem, parent, status, toLock);
        }

        public static void CollectItem(IDataItem item, IDataItem newParent, TransactionalItemStates status, AtomicLock toLock)
        {
            // ignore special objects:
            if (item is IDataSourceHost || item is IRootItem)
            {
                return;
            }

            // These flags are checked first. For example, Updated|Deleted puts the item into
            // NormalLocks and never into the recursive list.
            if (IsStatus(status, TransactionalItemStates.Inserted) ||
                IsStatus(status, TransactionalItemStates.Renamed) ||
                IsStatus(status, TransactionalItemStates.Updated))
            {
                ConsiderItemFor(item, toLock.NormalLocks);
            }
            else if (IsStatus(status, TransactionalItemStates.Deleted))
            {
                // ignore signals, raw files and their fields because they are not sent to the client
                if (item is IAuditTrail || item is ISignal || item is ISpectralField || item is IMSRawItem || item is ICustomRawItem)
                {
                    return;
                }
                // A deleted item goes into the recursive list rather than NormalLocks.
                ConsiderItemFor(item, toLock.RecursiveLocksIgnoreChildrenStale);
            }
            else if (IsStatus(status, TransactionalItemStates.Moved))
            {
                // there is no newParent when a top-level table item is moved to 'Deleted Items'
                if (newParent == null)
                {
                    // ignore signals, raw files and their fields because they are not sent to the client
                    if (item is IAuditTrail || item is ISignal || item is ISpectralField || item is IMSRawItem || item is ICustomRawItem)
                    {
                        return;
                    }
                    ConsiderItemFor(item, toLock.RecursiveLocksIgnoreChildrenStale);
                }
                else
                {
                    // A move with a new parent locks only the item here. Its old and new parents
                    // are added by CollectParents.
                    ConsiderItemFor(item, toLock.NormalLocks);
                }
            }
        }


        public static void CollectParents(IDataItem item, IDataItem newParent, TransactionalItemStates status, AtomicLock toLock)
        {
            // ignore special objects:
            if (item is IDataSourceHost || item is IRootItem)
            {
                return;
            }
            // ignore all IDataItems that are not of type IOrderedItem
            if (!(item is IOrderedItem))
            {
                return;
            }
            // These checks are separate ifs, not else-ifs. For example, Inserted|Moved adds
            // newParent twice, once from each branch.
            if (IsStatus(status, TransactionalItemStates.Inserted))
            {
                ConsiderItemFor(newParent, toLock.NormalLocks);
            }
            if (IsStatus(status, TransactionalItemStates.Moved))
            {
                // DeterminePersistentParent gives OldParent when it is valid, otherwise Parent.
                // The move thus locks the item's old location as well as its new one.
                ConsiderItemFor(LockingComponent.DeterminePersistentParent(item), toLock.NormalLocks);
                ConsiderItemFor(newParent, toLock.NormalLocks);
            }
            if (IsStatus(status, TransactionalItemStates.Deleted))
            {
                ConsiderItemFor(newParent, toLock.NormalLocks);
            }
        }

        public static void ConsiderItemFor(IDataItem item, List<IDataItem> list)
        {
            if (item != null)
            {
                // No duplicate check is made, so the same item can be added to a list more than
                // once.
                list.Add(item);
            }
        }
        
        private static bool IsStatus(TransactionalItemStates status, TransactionalItemStates statusToCheck)
        {
            // Every bit of statusToCheck must be set. For example, Moved|Updated matches both
            // Moved and Updated, but not Moved|Deleted.
            return (status & statusToCheck) == statusToCheck;
        }
    }
}
