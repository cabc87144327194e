// Storage of the object audit trail (tables CR_ITEM_AUDITTRAIL and CR_AUDITTRAIL_ITEM of
// DatabaseSchema); no file declared it. Written like FieldStorage: every statement is built by
// the CommandManager from schema columns and takes its values as parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Reads and writes the object audit trail: entry rows keyed by an entry id, and relation rows
    /// that tie an entry to an item with a per-item number and a relative path. All reads and
    /// deletes go through the CommandManager with IN conditions split into chunks of at most
    /// FieldStorage.MaxParametersPerCommand keys, through SelectRelations and DeleteIn. The
    /// transaction id and details columns are read and written only when the given schema version
    /// uses them. Deleting an item first finds the entries that no other item references, then
    /// removes the item's relations, then those entries; the order matters because the relation
    /// rows are what identify the exclusive entries.
    /// </summary>
    internal class ObjectAuditTrailStorage
    {
        public ObjectAuditTrailStorage(CommandManager commandManager)
        {
            if (commandManager == null)
                throw new ArgumentNullException("commandManager");
            // The only state; every statement of this class is built and run through it.
            CommandManager = commandManager;
        }

        /// <summary>
        /// The next free entry number per item: one above the highest stored ENTRY_NO. Items
        /// without stored relations are absent.
        /// </summary>
        public IDictionary<Guid, int> GetNextEntryNumbers(IEnumerable<Guid> itemIds)
        {
            if (itemIds == null)
                throw new ArgumentNullException("itemIds");

            // The relation rows come back unordered, so the highest number per item is kept as the
            // rows arrive.
            var numbers = new Dictionary<Guid, int>();
            foreach (var record in SelectRelations(DatabaseSchema.ItemAuditTrailItemItemIdColumn, itemIds))
            {
                Guid itemId = (Guid)record[DatabaseSchema.ItemAuditTrailItemItemIdColumn];
                // Example: stored numbers 1, 2 and 5 for one item give 2, 3 and 6 in turn, and 6
                // is kept.
                int next = Convert.ToInt32(record[DatabaseSchema.ItemAuditTrailItemNumberColumn]) + 1;
                int known;
                // A smaller value for an item already seen is ignored, so a key repeated across
                // chunks cannot lower the result.
                if (!numbers.TryGetValue(itemId, out known) || known < next)
                    numbers[itemId] = next;
            }
            return numbers;
        }

        /// <summary>
        /// The audit trail of one item: every entry related to it, each with its relation to
        /// this item only, in the item's entry order.
        /// </summary>
        public IList<SharedAuditTrailTransferData> Load(Guid itemId, Version schemaVersion)
        {
            IList<SharedAuditTrailTransferData> entries;
            // An item with no relation rows is not a key of the result; a new empty list is
            // returned, not shared with any other call.
            return LoadByItem(new[] { itemId }, schemaVersion).TryGetValue(itemId, out entries)
                ? entries
                : new List<SharedAuditTrailTransferData>();
        }

        /// <summary>
        /// The audit trails of the children a parent has at a transaction (the items whose
        /// version valid at that transaction has the parent), by child id; children without
        /// entries are absent.
        /// </summary>
        public IDictionary<Guid, IList<SharedAuditTrailTransferData>> LoadChildrenAuditTrails(Guid parentId, long versionTransactionNumber, Version schemaVersion)
        {
            // A version is valid at the transaction if it was created at or before it and
            // invalidated after it. Example with 10: created at 7 and invalidated at 12 matches;
            // invalidated at 10 does not.
            var condition = new List<QueryExpression>
            {
                new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, parentId, 0),
                new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", 1),
                new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", 2),
            };
            // Distinct so that each child id is queried once even if several version rows name it.
            List<Guid> children = CommandManager.Select(condition, new List<DataColumn> { DatabaseSchema.VersionItemIdColumn }, new List<OrderColumn>())
                .Select(record => (Guid)record[DatabaseSchema.VersionItemIdColumn])
                .Distinct()
                .ToList();
            return LoadByItem(children, schemaVersion);
        }

        private IDictionary<Guid, IList<SharedAuditTrailTransferData>> LoadByItem(IEnumerable<Guid> itemIds, Version schemaVersion)
        {
            if (itemIds == null)
                throw new ArgumentNullException("itemIds");
            if (schemaVersion == null)
                throw new ArgumentNullException("schemaVersion");

            var columns = new List<DataColumn>
            {
                DatabaseSchema.ItemAuditTrailItemItemIdColumn,
                DatabaseSchema.ItemAuditTrailItemNumberColumn,
                DatabaseSchema.ItemAuditTrailItemRelativePathColumn,
                DatabaseSchema.ItemAuditTrailTransactionNumberColumn,
                DatabaseSchema.ItemAuditTrailOperationColumn,
                DatabaseSchema.ItemAuditTrailDescriptionColumn,
                DatabaseSchema.ItemAuditTrailItemTypeColumn,
            };
            // Checked once per call, not per row; the same flags decide both the selected columns
            // and how each row is read.
            bool withTransactionId = DatabaseSchema.ItemAuditTrailTransactionIdColumn.IsUsedBySchema(schemaVersion);
            bool withDetails = DatabaseSchema.DetailsPairColumn.IsUsedBySchema(schemaVersion);
            if (withTransactionId)
                columns.Add(DatabaseSchema.ItemAuditTrailTransactionIdColumn);
            if (withDetails)
                columns.Add(DatabaseSchema.DetailsPairColumn);
            // Rows are appended to each item's list in the order they arrive, so this ordering
            // puts every item's entries in ascending entry number.
            var order = new List<OrderColumn>
            {
                new OrderColumn(DatabaseSchema.ItemAuditTrailItemItemIdColumn),
                new OrderColumn(DatabaseSchema.ItemAuditTrailItemNumberColumn),
            };

            var trails = new Dictionary<Guid, IList<SharedAuditTrailTransferData>>();
            // Duplicate ids are removed before chunking so no id takes a parameter slot twice or
            // returns its rows twice.
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(itemIds.Distinct().ToList(), FieldStorage.MaxParametersPerCommand))
            {
                var condition = new List<QueryExpression>
                {
                    new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.ItemAuditTrailItemItemIdColumn, "IN", chunk.Cast<object>(), 0)
                };
                foreach (IDictionary<DataColumn, object> record in CommandManager.Select(condition, columns, order))
                {
                    // The id here comes from the relation row, so it is the item the row belongs
                    // to.
                    Guid itemId = (Guid)record[DatabaseSchema.ItemAuditTrailItemItemIdColumn];
                    long transactionNumber = Convert.ToInt64(record[DatabaseSchema.ItemAuditTrailTransactionNumberColumn]);
                    // A null description is read as an empty string; the transaction id is
                    // Guid.Empty when the schema lacks the column or the stored value is not a
                    // Guid, such as DBNull.
                    var entry = new SharedAuditTrailTransferData
                    {
                        Operation = (ItemOperation)Convert.ToInt32(record[DatabaseSchema.ItemAuditTrailOperationColumn]),
                        Description = record[DatabaseSchema.ItemAuditTrailDescriptionColumn] as string ?? string.Empty,
                        ItemType = (ItemTypeId)Convert.ToInt32(record[DatabaseSchema.ItemAuditTrailItemTypeColumn]),
                        // Before the transaction columns were refactored the number was the
                        // 7.0 transaction number; the mapper reads the one the schema has.
                        TransactionNumber = transactionNumber,
                        TransactionNumber70 = transactionNumber,
                        TransactionId = withTransactionId && record[DatabaseSchema.ItemAuditTrailTransactionIdColumn] is Guid
                            ? (Guid)record[DatabaseSchema.ItemAuditTrailTransactionIdColumn]
                            : Guid.Empty,
                        Details = withDetails ? record[DatabaseSchema.DetailsPairColumn] as byte[] : null,
                    };
                    // Each row yields a separate entry object with just this one relation, so an
                    // entry related to two loaded items appears as two objects, one in each item's
                    // trail.
                    entry.Relations.Add(new AuditTrailRelationTransferData
                    {
                        ItemId = itemId,
                        Number = Convert.ToInt32(record[DatabaseSchema.ItemAuditTrailItemNumberColumn]),
                        RelativePath = record[DatabaseSchema.ItemAuditTrailItemRelativePathColumn] as string,
                    });

                    IList<SharedAuditTrailTransferData> trail;
                    // The first row of an item creates its list in the result.
                    if (!trails.TryGetValue(itemId, out trail))
                    {
                        trail = new List<SharedAuditTrailTransferData>();
                        trails.Add(itemId, trail);
                    }
                    trail.Add(entry);
                }
            }
            return trails;
        }

        /// <summary>Stores each entry and one relation row per related item.</summary>
        public void Insert(IEnumerable<SharedAuditTrailTransferData> entries, Version schemaVersion)
        {
            if (entries == null)
                throw new ArgumentNullException("entries");
            if (schemaVersion == null)
                throw new ArgumentNullException("schemaVersion");

            foreach (SharedAuditTrailTransferData entry in entries)
            {
                // Entry ids are generated here and not taken from the transfer data, so inserting
                // the same entry twice stores two entries.
                Guid entryId = Guid.NewGuid();
                var values = new Dictionary<DataColumn, object>
                {
                    { DatabaseSchema.ItemAuditTrailEntryIdColumn, entryId },
                    { DatabaseSchema.ItemAuditTrailTransactionNumberColumn, entry.TransactionNumber },
                    { DatabaseSchema.ItemAuditTrailOperationColumn, (int)entry.Operation },
                    { DatabaseSchema.ItemAuditTrailDescriptionColumn, (object)entry.Description ?? DBNull.Value },
                    { DatabaseSchema.ItemAuditTrailItemTypeColumn, (int)entry.ItemType },
                };
                // Same schema checks as in loading, so a column the schema does not use is never
                // written.
                if (DatabaseSchema.ItemAuditTrailTransactionIdColumn.IsUsedBySchema(schemaVersion))
                    values.Add(DatabaseSchema.ItemAuditTrailTransactionIdColumn, entry.TransactionId);
                if (DatabaseSchema.DetailsPairColumn.IsUsedBySchema(schemaVersion))
                    values.Add(DatabaseSchema.DetailsPairColumn, (object)entry.Details ?? DBNull.Value);
                // The entry row is written before its relation rows, so the entry id they refer to
                // already exists.
                CommandManager.Insert(values);

                // An entry without relations stores only its entry row.
                foreach (AuditTrailRelationTransferData relation in entry.Relations)
                {
                    CommandManager.Insert(new Dictionary<DataColumn, object>
                    {
                        { DatabaseSchema.ItemAuditTrailItemEntryIdColumn, entryId },
                        { DatabaseSchema.ItemAuditTrailItemItemIdColumn, relation.ItemId },
                        { DatabaseSchema.ItemAuditTrailItemNumberColumn, relation.Number },
                        { DatabaseSchema.ItemAuditTrailItemRelativePathColumn, (object)relation.RelativePath ?? DBNull.Value },
                    });
                }
            }
        }

        /// <summary>The entries whose every relation points to one of the given items.</summary>
        public IEnumerable<Guid> GetExclusivelyReferencedEntries(IEnumerable<Guid> itemIds)
        {
            if (itemIds == null)
                throw new ArgumentNullException("itemIds");

            // A set both removes duplicate ids and gives quick lookup in the filter below.
            var items = new HashSet<Guid>(itemIds);
            // Candidates are all entries related to at least one of the given items.
            var candidates = new HashSet<Guid>(SelectRelations(DatabaseSchema.ItemAuditTrailItemItemIdColumn, items)
                .Select(record => (Guid)record[DatabaseSchema.ItemAuditTrailItemEntryIdColumn]));

            // A candidate is shared if any of its relation rows points to an item outside the
            // given set.
            var shared = new HashSet<Guid>(SelectRelations(DatabaseSchema.ItemAuditTrailItemEntryIdColumn, candidates)
                .Where(record => !items.Contains((Guid)record[DatabaseSchema.ItemAuditTrailItemItemIdColumn]))
                .Select(record => (Guid)record[DatabaseSchema.ItemAuditTrailItemEntryIdColumn]));

            // Example: entry E relates to items A and B; for the items {A}, E is shared and left
            // out; for {A, B}, E is returned.
            return candidates.Where(id => !shared.Contains(id)).ToList();
        }

        /// <summary>Removes the relations of one item and the entries only it referenced.</summary>
        public void Delete(Guid itemId)
        {
            // Must run before DeleteRelations: once this item's relations are removed, its entries
            // can no longer be found from its id.
            IEnumerable<Guid> entries = GetExclusivelyReferencedEntries(new[] { itemId });
            DeleteRelations(new[] { itemId }, true);
            // Only entries no other item references are removed, so the other items' trails stay
            // complete.
            DeleteEntries(entries);
        }

        /// <summary>
        /// Removes the relation rows of the items: in chunked batches, or item by item when
        /// batching is off (smaller statements for a retry after a failed batch).
        /// </summary>
        public void DeleteRelations(IEnumerable<Guid> itemIds, bool useBatch)
        {
            if (itemIds == null)
                throw new ArgumentNullException("itemIds");

            // Without batching each item gets its own DeleteIn call, and so its own statement.
            if (useBatch)
                DeleteIn(DatabaseSchema.ItemAuditTrailItemItemIdColumn, itemIds);
            else
                foreach (Guid itemId in itemIds)
                    DeleteIn(DatabaseSchema.ItemAuditTrailItemItemIdColumn, new[] { itemId });
        }

        /// <summary>Removes the entry rows (their relations must be gone).</summary>
        public void DeleteEntries(IEnumerable<Guid> entryIds)
        {
            if (entryIds == null)
                throw new ArgumentNullException("entryIds");

            // Entry rows are deleted by entry id, not by item; their relation rows have to be
            // removed first.
            DeleteIn(DatabaseSchema.ItemAuditTrailEntryIdColumn, entryIds);
        }

        /// <summary>
        /// A lazy iterator: the queries run chunk by chunk only while the caller enumerates, and
        /// each record carries the entry id, item id and entry number of one relation.
        /// </summary>
        private IEnumerable<IDictionary<DataColumn, object>> SelectRelations(DataColumn keyColumn, IEnumerable<Guid> keys)
        {
            var columns = new List<DataColumn>
            {
                DatabaseSchema.ItemAuditTrailItemEntryIdColumn,
                DatabaseSchema.ItemAuditTrailItemItemIdColumn,
                DatabaseSchema.ItemAuditTrailItemNumberColumn,
            };
            // Keys are not deduplicated here; a key repeated in two chunks returns its rows twice,
            // which the callers' max and set logic absorbs.
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(keys, FieldStorage.MaxParametersPerCommand))
            {
                var condition = new List<QueryExpression>
                {
                    new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, keyColumn, "IN", chunk.Cast<object>(), 0)
                };
                // No ordering is requested; callers must not depend on the order of these rows.
                foreach (var record in CommandManager.Select(condition, columns, new List<OrderColumn>()))
                    yield return record;
            }
        }

        /// <summary>
        /// Each chunk is deleted by its own statement, so the parameters per statement stay within
        /// the same limit as for selects.
        /// </summary>
        private void DeleteIn(DataColumn keyColumn, IEnumerable<Guid> keys)
        {
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(keys, FieldStorage.MaxParametersPerCommand))
            {
                CommandManager.Delete(new List<QueryExpression>
                {
                    new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, keyColumn, "IN", chunk.Cast<object>(), 0)
                });
            }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        private CommandManager CommandManager { get; set; }
    }
}
