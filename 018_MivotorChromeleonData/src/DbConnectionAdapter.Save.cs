using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The steps of <see cref="Save"/> that turn the saved items into the parts of the save
    /// command, and that carry the numbers the data vault gave back to the items.
    /// </summary>
    internal partial class DbConnectionAdapter
    {
        /// <summary>The log entry of the transaction a save makes; the data vault gives it its number.</summary>
        private TransactionLogEntry CreateTransactionLogEntry(Guid transactionId, IIdentity user, string comment)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            return new TransactionLogEntry(transactionId, 0, DataSourceInfo.Name, user, comment ?? string.Empty);
        }

        /// <summary>
        /// Updates the hashes of the items whose local fields changed, and of their children and
        /// parents in the order <see cref="GetHashedItemsRecursively"/> gives (children first): the
        /// data hash of the version the transaction makes, the cumulative version hash and the item
        /// hash, which takes in the audit trail entries the transaction adds.
        /// </summary>
        private void UpdateAllItemHashes(IEnumerable<IDataItem> hashedItems, IEnumerable<SharedItemAuditTrailEntry> auditTrailEntries, ITransactionLogEntry currentTransaction)
        {
            var newAuditTrailEntries = new Dictionary<IDataItem, List<ItemAuditTrailEntry>>();
            foreach (SharedItemAuditTrailEntry sharedEntry in auditTrailEntries)
            {
                foreach (KeyValuePair<IDataItem, ItemAuditTrailEntry> itemEntry in sharedEntry.CreateAuditTrailEntries())
                {
                    List<ItemAuditTrailEntry> entries;
                    if (!newAuditTrailEntries.TryGetValue(itemEntry.Key, out entries))
                    {
                        entries = new List<ItemAuditTrailEntry>();
                        newAuditTrailEntries.Add(itemEntry.Key, entries);
                    }
                    entries.Add(itemEntry.Value);
                }
            }

            var updated = new HashSet<IDataItem>();
            foreach (DataItem item in hashedItems.SelectMany(GetHashedItemsRecursively).Cast<DataItem>())
            {
                if (!updated.Add(item))
                {
                    continue;
                }

                if (item.ModifiesVersionedHashOnCommit)
                {
                    item.UpdateVersionedDataHashOnCommit(currentTransaction);
                }
                item.UpdateCumulativeVersionHash();
                item.UpdateItemHash(currentTransaction, newAuditTrailEntries);
            }
        }

        /// <summary>The item data of each item to send, with or without its full data.</summary>
        private IDictionary<IDataItem, ItemTransferData> CreateAllItemTransferData(IEnumerable<KeyValuePair<DataItem, bool>> itemsToSend)
        {
            var result = new Dictionary<IDataItem, ItemTransferData>();
            foreach (KeyValuePair<DataItem, bool> pair in itemsToSend)
            {
                if (!result.ContainsKey(pair.Key))
                {
                    result.Add(pair.Key, DataTransferMapping.CreateItemTransferData(pair.Key, pair.Value));
                }
            }
            return result;
        }

        /// <summary>The physical version data of each requested item, with or without its full data.</summary>
        private IDictionary<IDataItem, VersionTransferData> CreateAllVersionTransferData(IEnumerable<KeyValuePair<DataItem, bool>> physicalVersionRequests)
        {
            var result = new Dictionary<IDataItem, VersionTransferData>();
            foreach (KeyValuePair<DataItem, bool> pair in physicalVersionRequests)
            {
                if (!result.ContainsKey(pair.Key))
                {
                    result.Add(pair.Key, DataTransferMapping.CreateVersionTransferData(pair.Key, pair.Key.VersionInfo, pair.Value));
                }
            }
            return result;
        }

        /// <summary>The logical version data of the requested items.</summary>
        private IEnumerable<LogicalVersionTransferData> CreateAllLogicalVersionTransferData(IEnumerable<DataItem> logicalVersionRequests)
        {
            return logicalVersionRequests.Select(item => DataTransferMapping.CreateLogicalVersionTransferData(item, item.VersionInfo, false)).ToList();
        }

        /// <summary>
        /// The new logical versions of items that the save does not write otherwise (a parent whose
        /// children changed): they carry the version hash only.
        /// </summary>
        private IEnumerable<LogicalVersionTransferData> CreatePureLogicalVersionTransferData(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> itemsAndOptions)
        {
            return itemsAndOptions
                .Where(pair => pair.Value.NewLogicalVersion && !pair.Value.MustBeSaved)
                .Select(pair => DataTransferMapping.CreateLogicalVersionTransferData(pair.Key, pair.Key.VersionInfo, true))
                .ToList();
        }

        /// <summary>
        /// Gives the items whose full data is sent their simple children (peaks, components ...).
        /// The simple children of several versions of one item are merged by their id; a later
        /// version's entry replaces an earlier one.
        /// </summary>
        private void MergeAllSimpleItemTransferData(IEnumerable<ItemTransferData> itemData, IEnumerable<DataItem> fullDataItems)
        {
            Dictionary<Guid, ItemTransferData> itemsById = itemData.GroupBy(data => data.Id).ToDictionary(group => group.Key, group => group.First());
            foreach (DataItem item in fullDataItems)
            {
                ItemTransferData transferData;
                if (!itemsById.TryGetValue(item.Id, out transferData))
                {
                    continue;
                }

                var simpleItems = new Dictionary<Guid, SimpleItemTransferData>();
                if (transferData.SimpleItems != null)
                {
                    foreach (SimpleItemTransferData simpleItem in transferData.SimpleItems)
                    {
                        simpleItems[simpleItem.Id] = simpleItem;
                    }
                }
                foreach (SimpleItemTransferData simpleItem in DataTransferMapping.CreateSimpleChildrenTransferData(item))
                {
                    simpleItems[simpleItem.Id] = simpleItem;
                }
                transferData.SimpleItems = simpleItems.Count > 0 ? simpleItems.Values.ToList() : null;
            }
        }

        /// <summary>
        /// The order of the child lists the saved ordered items are in: the list an item is in
        /// now, and for a moved item the list it left.
        /// </summary>
        private IDictionary<ChildCollectionKey, IList<ItemOrderTransferData>> GetAllItemOrder(IEnumerable<DataItem> items, IDictionary<DataItem, ItemTransactionOptions> itemsAndOptions)
        {
            var orders = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();
            foreach (DataItem item in items)
            {
                if (!(item is IOrderedItem) || item.Deleted)
                {
                    continue;
                }

                CacheItemMapper mapper = ItemAdapter(item);
                if (item.Parent != null)
                {
                    ChildCollectionKey key = mapper.GetContainingCollectionKey(item);
                    if (!orders.ContainsKey(key))
                    {
                        orders.Add(key, mapper.GetContainingCollectionOrder(item, 0).ToList());
                    }
                }

                ItemTransactionOptions options;
                if (itemsAndOptions.TryGetValue(item, out options) && options.Move && item.OldParentIsValid && item.OldParent != null)
                {
                    ChildCollectionKey oldKey = mapper.GetOldContainingCollectionKey(item);
                    if (!orders.ContainsKey(oldKey))
                    {
                        orders.Add(oldKey, mapper.GetOldContainingCollectionOrder(item).ToList());
                    }
                }
            }
            return orders;
        }

        /// <summary>
        /// The saved items that exist in the vault already: the vault refuses their change when
        /// another client changed them after the transaction this client last knew.
        /// </summary>
        private static IEnumerable<DataItem> GetExclusivelyChangedItems(IEnumerable<IDataItem> items)
        {
            return items.Cast<DataItem>().Where(item => !item.Inserted).ToList();
        }

        /// <summary>
        /// The saved items by the sequence they belong to (a sequence belongs to itself), so that
        /// the vault can refuse changes of signed or redirected sequences.
        /// </summary>
        private static IEnumerable<KeyValuePair<ISequence, IList<IDataItem>>> GetChangedItemSequences(IEnumerable<IDataItem> items)
        {
            var result = new Dictionary<ISequence, IList<IDataItem>>();
            foreach (IDataItem item in items)
            {
                ISequence sequence = item as ISequence ?? ((DataItem)item).GetCurrentSequence();
                if (sequence == null)
                {
                    continue;
                }

                IList<IDataItem> sequenceItems;
                if (!result.TryGetValue(sequence, out sequenceItems))
                {
                    sequenceItems = new List<IDataItem>();
                    result.Add(sequence, sequenceItems);
                }
                sequenceItems.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Checks that every item whose data the save writes may be written, with respect to the
        /// vault's schema and this application (see <see cref="CheckWriteCompatibility"/>).
        /// </summary>
        private void CheckAllWriteCompatibility(IEnumerable<KeyValuePair<DataItem, ItemTransactionOptions>> itemsAndOptions)
        {
            foreach (KeyValuePair<DataItem, ItemTransactionOptions> pair in itemsAndOptions)
            {
                if (pair.Value.MustBeSaved && (pair.Value.Insert || pair.Value.Update) && !pair.Key.Deleted)
                {
                    CheckWriteCompatibility(pair.Key);
                }
            }
        }

        /// <summary>
        /// The numbers the data vault gave the imported transactions, by the numbers they had
        /// (only those that changed); the imported logs take their new numbers.
        /// </summary>
        private static IDictionary<long, long> MapImportedTransactionNumbers(IEnumerable<TransactionLogData> importedLogEntries, IDictionary<Guid, long> transactionNumbers)
        {
            var mapping = new Dictionary<long, long>();
            foreach (TransactionLogData logEntry in importedLogEntries)
            {
                long actualNumber;
                if (transactionNumbers.TryGetValue(logEntry.Id, out actualNumber) && logEntry.Number != actualNumber)
                {
                    mapping[logEntry.Number] = actualNumber;
                    logEntry.Number = actualNumber;
                }
            }
            return mapping;
        }

        /// <summary>
        /// Gives the transaction log entries the items refer to the numbers the data vault gave
        /// them.
        /// </summary>
        private static void FixTransactionNumbers(IEnumerable<IDataItem> items, IDictionary<long, long> mapping)
        {
            if (mapping.Count == 0)
            {
                return;
            }

            foreach (DataItem item in items.Cast<DataItem>())
            {
                foreach (ITransactionLogEntry logEntry in item.GetReferencedTransactions(true).Concat(item.GetReferencedVersionedTransactions()))
                {
                    FixTransactionNumber(logEntry, mapping);
                }
            }
        }

        /// <summary>
        /// Gives the audit trail entries and their transaction log entries the numbers the data
        /// vault gave the transactions.
        /// </summary>
        private static void FixTransactionNumbers(IEnumerable<SharedItemAuditTrailEntry> auditTrailEntries, IDictionary<long, long> mapping)
        {
            if (mapping.Count == 0)
            {
                return;
            }

            foreach (SharedItemAuditTrailEntry entry in auditTrailEntries)
            {
                long actualNumber;
                if (mapping.TryGetValue(entry.TransactionNumber, out actualNumber))
                {
                    entry.TransactionNumber = actualNumber;
                }
                FixTransactionNumber(entry.TransactionLogEntry, mapping);
            }
        }

        private static void FixTransactionNumber(ITransactionLogEntry logEntry, IDictionary<long, long> mapping)
        {
            var entry = logEntry as TransactionLogEntry;
            long actualNumber;
            if (entry != null && mapping.TryGetValue(entry.Number, out actualNumber))
            {
                entry.Number = actualNumber;
            }
        }
    }
}
