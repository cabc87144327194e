/*
 * Persists and reads ordered item links through the CommandManager given to the constructor.
 * Insert flattens a map of source id to link usage to an ordered list of links into one row per
 * link, with the list position as its sequential number, and runs the inserts as combined batch
 * commands. The private Load builds the same nested map back from rows that are valid at a given
 * transaction number, sorted so that each list comes back in its stored order. The public Load
 * overloads only build the filters for it, and the two Delete methods remove rows by source id or
 * by target id in chunks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using log4net;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Holds no state apart from the CommandManager, so every call works on its own against the
    /// connection behind that manager.
    /// </summary>
    internal class ItemLinkStorage
    {
        /// <summary>
        /// Rejects a null manager at once, because every method and the ConnectionId property use
        /// it without checking.
        /// </summary>
        public ItemLinkStorage(CommandManager commandManager)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }

            CommandManager = commandManager;
        }

        /// <summary>
        /// Logger name comes from LogNames.PerformanceName; it is handed to each PerformanceTimer
        /// that Insert creates.
        /// </summary>
        private static readonly ILog s_PerformanceLog =
            LogManager.GetLogger(LogNames.PerformanceName(typeof(ItemLinkStorage)));

        public void Insert(IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> links)
        {
            if (links == null)
            {
                throw new ArgumentNullException("links");
            }

            // Skips the column list, the timer and all commands when every usage list is empty; a
            // map with keys but no links does no database work.
            if (links.Sum(pair => pair.Value.Count) > 0)
            {
                var columns = new List<DataColumn>
                {
                    DatabaseSchema.LinkSourceIdColumn,
                    DatabaseSchema.LinkLinkUsageColumn,
                    DatabaseSchema.LinkSequentialNumberColumn,
                    DatabaseSchema.LinkLinkTypeColumn,
                    DatabaseSchema.LinkTargetIdColumn,
                    DatabaseSchema.LinkTargetUrlColumn
                };

                // Running offset of the next command's first parameter inside the current batch,
                // so parameter names in the combined command do not clash.
                var parameterIndex = 0;
                var batchCommands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                // The timer is given the total link count, the same sum as the check above, and
                // covers both the batched flushes and the final remainder.
                using (var timer = new PerformanceTimer("Insert", links.Sum(pair => pair.Value.Count), ConnectionId, PerformanceLog))
                {
                    foreach (var itemIdLinkPair in links)
                    {
                        foreach (var linkUsagePathPair in itemIdLinkPair.Value)
                        {
                            for (var sequentialNumber = 0; sequentialNumber < linkUsagePathPair.Value.Count; sequentialNumber++)
                            {
                                var link = linkUsagePathPair.Value[sequentialNumber];

                                var columnValuePairs = new List<KeyValuePair<DataColumn, object>>();

                                var linkSourceId      = itemIdLinkPair.Key;
                                // Guid.Empty is stored as a database null; the private Load maps
                                // null back to Guid.Empty, so this value survives a round trip.
                                var linkTargetId      = link.TargetId == Guid.Empty ? null : (object) link.TargetId;
                                var linkUsage         = linkUsagePathPair.Key;

                                columnValuePairs.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.LinkSourceIdColumn, linkSourceId));
                                columnValuePairs.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.LinkLinkUsageColumn, linkUsage));
                                // The loop index is written as the sequential number, so the
                                // position of each link in its list is kept for Load's ordering.
                                columnValuePairs.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.LinkSequentialNumberColumn, sequentialNumber));
                                columnValuePairs.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.LinkLinkTypeColumn, link.Type));
                                columnValuePairs.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.LinkTargetIdColumn, linkTargetId));
                                columnValuePairs.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.LinkTargetUrlColumn, link.TargetUrl));

                                var commandText = CommandManager.CreateInsertCommandText(columns, parameterIndex);
                                var commandParameters = CommandManager.GetParametersFromColumnValues(columnValuePairs, parameterIndex);

                                batchCommands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, commandParameters));
                                // Each row uses one parameter per column, six here, so after k
                                // rows the offset is 6k.
                                parameterIndex += columns.Count;

                                // Flushes before the next row would go past 300 parameters. After
                                // 49 rows the offset is 294 and 294 + 6 = 300 is not above 300, so
                                // a 50th row is added; after 50 rows it is 300 and 306 > 300, so
                                // each full batch holds 50 rows and 300 parameters.
                                if (parameterIndex + columns.Count > 300)
                                {
                                    var combinedCommand = CommandManager.CreateBatchCommand(batchCommands);
                                    CommandManager.Execute(combinedCommand.Key, combinedCommand.Value, -1);
                                    // Resetting the offset together with clearing the list starts
                                    // the next batch at parameter 0 again.
                                    parameterIndex = 0;
                                    batchCommands.Clear();
                                }
                            }
                        }
                    }

                    // Sends the last, partial batch; without this, up to 49 trailing rows would
                    // never be written.
                    if (batchCommands.Count > 0)
                    {
                        var combinedCommand = CommandManager.CreateBatchCommand(batchCommands);
                        CommandManager.Execute(combinedCommand.Key, combinedCommand.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns only items that have at least one matching link row; ids with none get no entry
        /// in the result.
        /// </summary>
        public IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> Load(IEnumerable<Guid> itemIds, long versionTransactionNumber)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            var result = new Dictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>>();

            // Chunks of 298 ids leave room for the two transaction-number parameters that the
            // private Load appends after these restrictions, giving 300 parameters per query.
            foreach (var ids in ChunkEnumerator.GetChunks(itemIds, 298))
            {
                IList<QueryExpression> restrictions = new List<QueryExpression>();
                restrictions.Add(new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, "IN", ids.Cast<object>(), 0));

                foreach (var pair in Load(restrictions, versionTransactionNumber))
                {
                    // Merges each chunk's map into the overall result, keyed by item id.
                    result.Add(pair.Key, pair.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Selects links of the versions under one parent with the given item type and relation
        /// type, valid at the transaction number.
        /// </summary>
        public IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> Load(ItemTypeId typeId, ParentChildRelationType relation, Guid parentId, long versionTransactionNumber)
        {
            IList<QueryExpression> restrictions = new List<QueryExpression>();

            var index = 0;
            // Parameter offsets 0, 1 and 2 are taken in order; the last call does not increment,
            // because the private Load reads the next free offset from the last restriction
            // itself.
            restrictions.Add(new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, parentId, index++));
            restrictions.Add(new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionTypeColumn, typeId, index++));
            restrictions.Add(new ColumnEqualsValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionParentRelationTypeColumn, relation, index));

            return Load(restrictions, versionTransactionNumber);
        }

        /// <summary>
        /// Matches ids against the link source id column, the same column Insert fills from the
        /// outer map key; 300 ids per DELETE, one parameter each.
        /// </summary>
        public void DeleteSourceLinks(IEnumerable<Guid> versionIds)
        {
            foreach (var ids in ChunkEnumerator.GetChunks(versionIds, 300))
            {
                IList<QueryExpression> deleteRestrictions = new List<QueryExpression>();
                deleteRestrictions.Add(new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.LinkSourceIdColumn, "IN", ids.Cast<object>(), 0));

                CommandManager.Delete(deleteRestrictions);
            }
        }

        /// <summary>
        /// Removes links pointing at the given ids, 300 ids per DELETE. Rows whose target id is
        /// null, which are links stored with Guid.Empty, are not matched.
        /// </summary>
        public void DeleteTargetLinks(IEnumerable<Guid> itemIds)
        {
            foreach (var ids in ChunkEnumerator.GetChunks(itemIds, 300))
            {
                IList<QueryExpression> deleteRestrictions = new List<QueryExpression>();
                deleteRestrictions.Add(new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.LinkTargetIdColumn, "IN", ids.Cast<object>(), 0));

                CommandManager.Delete(deleteRestrictions);
            }
        }

        private IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> Load(IList<QueryExpression> restrictions, long versionTransactionNumber)
        {
            var result = new Dictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>>();
            var columns = new List<DataColumn>();

            columns.Add(DatabaseSchema.VersionItemIdColumn);
            columns.Add(DatabaseSchema.LinkTargetIdColumn);
            columns.Add(DatabaseSchema.LinkTargetUrlColumn);
            columns.Add(DatabaseSchema.LinkLinkTypeColumn);
            columns.Add(DatabaseSchema.LinkLinkUsageColumn);
            columns.Add(DatabaseSchema.LinkSequentialNumberColumn);

            var localRestrictions = new List<QueryExpression>();
            // Copies the restrictions so that adding the transaction-number filters below does not
            // change the caller's list.
            localRestrictions.AddMany(restrictions);

            var parameterIndex = 0;
            if (localRestrictions.Count > 0)
            {
                // Continues numbering after the caller's last restriction, so the two added
                // parameters do not reuse its names.
                parameterIndex = restrictions.Last().NextParameterOffset;
            }

            // Together these keep versions created at or before the transaction number and
            // invalidated after it. A version created at 10 and invalidated at 20 is returned for
            // 15 and for 10, but not for 20.
            localRestrictions.Add(new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", parameterIndex++));
            localRestrictions.Add(new ColumnOperatorValueExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", parameterIndex));

            // Sorting by item, usage and sequential number lets the loop below simply append, and
            // this rebuilds each list in the order Insert wrote it.
            IList<OrderColumn> orderColumns = new List<OrderColumn>
            {
                new OrderColumn(DatabaseSchema.VersionItemIdColumn, SortDirection.Ascending),
                new OrderColumn(DatabaseSchema.LinkLinkUsageColumn, SortDirection.Ascending),
                new OrderColumn(DatabaseSchema.LinkSequentialNumberColumn, SortDirection.Ascending),
            };

            foreach (var row in CommandManager.Select(localRestrictions, columns, orderColumns))
            {
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionItemIdColumn, typeof(Guid));
                // Only the target id check passes the extra true argument, matching the null
                // handling for that column below.
                CommandManager.CheckResultColumn(row, DatabaseSchema.LinkTargetIdColumn, typeof(Guid), true);
                CommandManager.CheckResultColumn(row, DatabaseSchema.LinkTargetUrlColumn, typeof(string));
                CommandManager.CheckResultColumn(row, DatabaseSchema.LinkLinkTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(row, DatabaseSchema.LinkLinkUsageColumn, typeof(int));
                CommandManager.CheckResultColumn(row, DatabaseSchema.LinkSequentialNumberColumn, typeof(int));

                var itemId    = (Guid) row[DatabaseSchema.VersionItemIdColumn];
                var linkUsage = (LinkUsage) row[DatabaseSchema.LinkLinkUsageColumn];
                var linkType  = (LinkType) row[DatabaseSchema.LinkLinkTypeColumn];

                var value = row[DatabaseSchema.LinkTargetIdColumn];
                var linkTargetId = (value == null ? Guid.Empty : (Guid) value);
                value = row[DatabaseSchema.LinkTargetUrlColumn];
                // A null URL becomes an empty string, so callers never get a null TargetUrl from
                // this method.
                var linkTargetUrl = (value == null ? string.Empty : (string)value);

                var link = new ItemLinkTransferData
                {
                    Type = linkType,
                    TargetId = linkTargetId,
                    TargetUrl = linkTargetUrl
                };

                IDictionary<LinkUsage, IList<ItemLinkTransferData>> linkUsageMap;
                // Creates the per-item and per-usage containers the first time a key is seen;
                // later rows for the same keys append to them.
                if (!result.TryGetValue(itemId, out linkUsageMap))
                {
                    linkUsageMap = new Dictionary<LinkUsage, IList<ItemLinkTransferData>>();
                    result.Add(itemId, linkUsageMap);
                }

                IList<ItemLinkTransferData> pathLinksMap;
                if (!linkUsageMap.TryGetValue(linkUsage, out pathLinksMap))
                {
                    pathLinksMap = new List<ItemLinkTransferData>();
                    linkUsageMap.Add(linkUsage, pathLinksMap);
                }

                pathLinksMap.Add(link);
            }
            return result;
        }

        private CommandManager CommandManager { get; set; }

        protected string ConnectionId
        {
            get { return CommandManager.ConnectionManager.ConnectionId; }
        }

        protected static ILog PerformanceLog
        {
            get
            {
                return s_PerformanceLog;
            }
        }
    }
}
