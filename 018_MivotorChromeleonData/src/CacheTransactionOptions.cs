using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// What a save asks the data vault to do with each item of a cache transaction, read from the
    /// changes the item recorded (its transactional states): insert, update, rename, move or
    /// delete the item (the item's data is sent: MustBeSaved), or only mark the transaction on it
    /// (a folder whose children changed, an item whose audit trail grew).
    /// </summary>
    internal static class CacheTransactionOptions
    {
        /// <summary>
        /// The options of an item, or null when the transaction leaves nothing to store of it: an
        /// item inserted and deleted in the same transaction, or one that only moved along with
        /// a moved ancestor (the vault moves the subtree with the ancestor).
        /// </summary>
        public static ItemTransactionOptions Create(DataItem item)
        {
            if (item.Inserted && item.Deleted)
            {
                return null;
            }

            var options = new ItemTransactionOptions();
            if (item.Inserted)
            {
                options.Insert = true;
                options.MustBeSaved = true;
                options.SetCreationTxn = true;
                options.SetLastUpdateTxn = true;
                options.SetChildrenUpdatedTxnNo = true;
                options.SetUpdatedExclusivelyTxnNo = true;
                options.SetUpdatedTxnNo = true;
            }
            else if (item.Deleted)
            {
                options.Delete = true;
                options.MustBeSaved = true;
            }
            else
            {
                if (item.Updated || item.VersionReverted)
                {
                    options.Update = true;
                    options.MustBeSaved = true;
                    options.SetLastUpdateTxn = true;
                    options.SetUpdatedExclusivelyTxnNo = true;
                    options.SetUpdatedTxnNo = true;
                }

                if (item.Renamed)
                {
                    options.Rename = true;
                    options.MustBeSaved = true;
                    options.SetLastUpdateTxn = true;
                    options.SetUpdatedTxnNo = true;
                }

                if (item.Moved && !item.Recursive)
                {
                    options.Move = true;
                    options.MustBeSaved = true;
                    options.SetLastUpdateTxn = true;
                    options.SetUpdatedTxnNo = true;
                }

                if (item.AccessControlChanged)
                {
                    options.AccessControlChanged = true;
                    options.SetUpdatedTxnNo = true;
                }

                if (item.ChildrenChanged)
                {
                    // As the vault marks a folder whose children it changes itself: the folder's
                    // last update, and a new logical version of a versioned one.
                    options.ChildrenChanged = true;
                    options.SetLastUpdateTxn = true;
                    options.SetChildrenUpdatedTxnNo = true;
                    options.SetUpdatedTxnNo = true;
                    options.NewLogicalVersion = !options.MustBeSaved && item.IsTypeVersioned;
                }

                if (item.ItemStatus.TransactionalStatus.HasFlag(TransactionalItemStates.AuditTrailChanged))
                {
                    options.SetUpdatedTxnNo = true;
                }
            }

            // An electronic report made or made again records this transaction as its last
            // report update.
            if (item is ElectronicReport && (options.Insert || options.Update))
            {
                options.SetElectronicReportUpdateTxn = true;
            }

            if (item.HashUpdated && !item.Deleted)
            {
                options.SaveHashes = true;
            }

            bool anything = options.MustBeSaved || options.SetUpdatedTxnNo || options.SaveHashes;
            return anything ? options : null;
        }
    }
}
