using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.DataTransfer;

namespace Mivotor.Chromeleon.Data
{
    internal class ObjectAuditTrailMapper
    {
        #region Construction

        public ObjectAuditTrailMapper(TransactionLogMapper transactionLogMapper)
        {
            if( transactionLogMapper == null)
            {
                throw new ArgumentNullException("transactionLogMapper");
            }

            TransactionLogMapper = transactionLogMapper;
            DataMapper = new ObjectAuditTrailDataMapper();
        }

        #endregion

        #region Public Interface
        
        /// <summary>
        /// Convert to transfer type
        /// </summary>
        /// <param name="entry"><see cref="SharedItemAuditTrailEntry"/> to convert</param>
        /// <returns><see cref="SharedAuditTrailTransferData"/> contains the data from <paramref name="entry"/></returns>
        /// <exception cref="ArgumentNullException">If <paramref name="entry"/> is null</exception>
        public SharedAuditTrailTransferData ObjectToTransfer(SharedItemAuditTrailEntry entry)
        {
            return DataMapper.ObjectToTransfer(entry);
        }

        /// <summary>
        /// Convert from <paramref name="auditTrailData"/> to list of <see cref="ItemAuditTrailEntry"/>.
        /// </summary>
        /// <param name="auditTrailData">The audit trail entries to convert. Must not be <c>null</c>.</param>
        /// <param name="schemaVersion">The audit trails shema version.</param>
        /// <returns>The converted entries. Never <c>null</c></returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="auditTrailData"/> is <c>null</c>.</exception>
        public IList<IItemAuditTrailEntry> TransferToObject(IList<SharedAuditTrailTransferData> auditTrailData, Version schemaVersion)
        {
            if( auditTrailData == null )
            {
                throw new ArgumentNullException("auditTrailData");
            }

            // Wraps the single list as a one-set batch and reuses the batch conversion path.
            var itemEntries = TransferToObject(new[] {auditTrailData}, schemaVersion);
            // An empty input list produces no dictionary entry, so an empty list is returned
            // rather than null.
            if( itemEntries.Count == 0 )
            {
                // All sharedItems were skipped - no audit trail data found.
                return new List<IItemAuditTrailEntry>();
            }
            return itemEntries.Values.First();
        }

        /// <summary>
        /// Convert from <paramref name="allAuditTrailData"/> to a dictionary mapping item id to its
        /// list of <see cref="ItemAuditTrailEntry"/>.
        /// </summary>
        /// <param name="allAuditTrailData">A set of audit trail entry sets of existing shared items to convert. Must not be <c>null</c>.</param>
        /// <param name="schemaVersion">The audit trails shema version.</param>
        /// <returns>The converted entries. Never <c>null</c></returns>
        /// <exception cref="System.ArgumentNullException">If <paramref name="allAuditTrailData"/> is <c>null</c>.</exception>
        public IDictionary<Guid, IList<IItemAuditTrailEntry>> TransferToObject(
            IEnumerable<IList<SharedAuditTrailTransferData>> allAuditTrailData,
            Version schemaVersion)
        {
            if( allAuditTrailData == null )
            {
                throw new ArgumentNullException("allAuditTrailData");
            }

            var entriesByItem = new Dictionary<Guid, IList<IItemAuditTrailEntry>>();
            IDictionary<Guid, IList<ItemAuditTrailEntry>> itemEntriesByTransactionId =
                new Dictionary<Guid, IList<ItemAuditTrailEntry>>();
            IDictionary<long, IList<ItemAuditTrailEntry>> itemEntriesByTransactionNumber70 =
                new Dictionary<long, IList<ItemAuditTrailEntry>>();

            foreach (var auditTrailData in allAuditTrailData)
            {
                // The item id is taken from the last relation read, so every entry in one set is
                // assumed to belong to the same item.
                var currentItemId = Guid.Empty;
                var itemEntries = new List<IItemAuditTrailEntry>();
                foreach (var data in auditTrailData)
                {
                    // entries can have more than one relation, but we need
                    // to look at the element of current interest only...
                    if (data.Relations.Count == 0)
                    {
                        throw new ArgumentException("Audit trail entry must have at least one relation.");
                    }
                    var relation = data.Relations[0];

                    var entry = new ItemAuditTrailEntry();

                    currentItemId = relation.ItemId;
                    entry.Description = data.Description;
                    entry.ItemType = ItemTypeCollection.KnownTypes[data.ItemType].InterfaceType;
                    entry.Number = relation.Number;
                    entry.Operation = data.Operation;
                    entry.RelativePath = relation.RelativePath;
                    entry.CompressedDetails = data.Details;

                    var transactionId = Guid.Empty;
                    // The schema version selects the key: newer schemas group entries by
                    // transaction id, older ones by the 7.0 number.
                    if( schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns )
                    {
                        entry.TransactionNumber = data.TransactionNumber;
                        transactionId = data.TransactionId;
                        IList<ItemAuditTrailEntry> entriesOfTransaction;
                        if (!itemEntriesByTransactionId.TryGetValue(transactionId, out entriesOfTransaction))
                        {
                            entriesOfTransaction = new List<ItemAuditTrailEntry>();
                            itemEntriesByTransactionId.Add(transactionId, entriesOfTransaction);
                        }
                        entriesOfTransaction.Add(entry);                        
					}
					else
					{
                        // otherwise read transaction number with 7.0 and patch
                        entry.TransactionNumber = data.TransactionNumber70;
                        IList<ItemAuditTrailEntry> entriesOfTransaction;
                        if (!itemEntriesByTransactionNumber70.TryGetValue(data.TransactionNumber70, out entriesOfTransaction))
                        {
                            entriesOfTransaction = new List<ItemAuditTrailEntry>();
                            itemEntriesByTransactionNumber70.Add(data.TransactionNumber70, entriesOfTransaction);
                        }
                        entriesOfTransaction.Add(entry);
                    }                    

                    itemEntries.Add(entry);
                }
                // An empty set leaves the id as Guid.Empty and is skipped; a repeated item id
                // across sets makes Add throw.
                if (currentItemId != Guid.Empty) // could not load sharedItem
                {
                    entriesByItem.Add(currentItemId, itemEntries);
                }
            }

            // Read transaction log entries
            if( schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns )
            {
                // All transactions are loaded in one call, then attached to every entry that
                // shares them.
                var entriesById = TransactionLogMapper.Load(itemEntriesByTransactionId.Keys);
                foreach( var keyValue in entriesById )
                {
                    var transactionId = keyValue.Key;
                    var entry = keyValue.Value;
                    IList<ItemAuditTrailEntry> itemEntriesWithThisTransaction;
                    // Chromeleon is not interested in transactions belonging to no items.
                    // there just could be relations to items that cannot load from ItemServer
                    // It is correct to return an entry of <see cref="ICommittedTransactionLogEntry"/> because
                    // at the time of saving only submitted transactions are give to a saved object.
                    if( itemEntriesByTransactionId.TryGetValue(transactionId, out itemEntriesWithThisTransaction) )
                    {
                        foreach( var itemEntry in itemEntriesWithThisTransaction )
                        {
                            // Entries whose transaction is not returned by the load keep a null
                            // transaction log entry.
                            itemEntry.TransactionLogEntry = entry;
                        }
                    }
                }

			}
			else
			{
                // otherwise read 7.0 version transaction log entries
                var entriesByNumber = TransactionLogMapper.Load(itemEntriesByTransactionNumber70.Keys);
			    foreach( var keyValuePair in entriesByNumber )
			    {
			        var transactionNumber = keyValuePair.Key;
			        var entry = keyValuePair.Value;
			        IList<ItemAuditTrailEntry> itemEntriesWithThisTransaction;
                    // Chromeleon is not interested in transactions belonging to no items.
                    // there just could be relations to items that cannot load from ItemServer
                    // It is correct to return an entry of <see cref="ICommittedTransactionLogEntry"/> because
                    // at the time of saving only submitted transactions are give to a saved object.
			        if( itemEntriesByTransactionNumber70.TryGetValue(transactionNumber, out itemEntriesWithThisTransaction) )
			        {
			            foreach( var itemEntry in itemEntriesWithThisTransaction )
			            {
			                itemEntry.TransactionLogEntry = entry;
			            }
			        }
			    }
			}

            return entriesByItem;
        }

        #endregion
        #region Private Members

        private TransactionLogMapper TransactionLogMapper{ get; set; }

        private ObjectAuditTrailDataMapper DataMapper{ get; set; }

        #endregion
    }
}
