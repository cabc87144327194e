using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The reads of one item's own row (its scalar data) and of the stored version history of
    /// items: the physical versions (one row of CJ_VERSION each) and the logical versions (one
    /// row of CJ_LOGICAL_VERSION each).
    /// </summary>
    internal abstract partial class CacheItemMapper
    {
        /// <summary>Ids queried per IN list, so that a statement's parameter count stays bounded.</summary>
        private const int VersionQueryChunkSize = 300;

        /// <summary>
        /// Loads the item's own columns of the version it stands for into its base data: the
        /// columns every item has (transactions, display settings, type version, hashes, extension
        /// and additional data) and the columns of the mapper's bindings. The stored type version
        /// must be readable by this application.
        /// </summary>
        protected virtual void LoadScalarData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            LoadVersionScalarData(item, item.VersionTransactionNumber);
        }

        /// <summary>
        /// Loads the item's own columns of the version valid at the transaction into its base data
        /// (see <see cref="LoadScalarData"/>); throws <see cref="NoDataRowException"/> when no row is
        /// valid at that transaction.
        /// </summary>
        protected void LoadVersionScalarData(IDataItem item, long versionTransactionNumber)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var columns = new List<DataColumn>();
            columns.Add(DatabaseSchema.ItemIdColumn);
            if (PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
            {
                columns.Add(DatabaseSchema.ItemCreateTransactionIdColumn);
                columns.Add(DatabaseSchema.ItemLastUpdateTransactionIdColumn);
                columns.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn);
            }
            else
            {
                columns.Add(DatabaseSchema.ItemCreateTransactionNumberColumn);
                columns.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn);
            }
            columns.Add(DatabaseSchema.VersionIdColumn);
            columns.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
            columns.Add(DatabaseSchema.VersionDisplaySettingsColumn);
            if (PresentSchemaVersion >= SchemaVersions.VersionWithTypeVersion)
            {
                columns.Add(DatabaseSchema.VersionTypeVersionColumn);
            }
            columns.Add(DatabaseSchema.VersionDataHashColumn);
            columns.Add(DatabaseSchema.VersionItemHashColumn);
            columns.Add(DatabaseSchema.ItemHashColumn);
            columns.Add(DatabaseSchema.CacheDataColumn);
            columns.Add(DatabaseSchema.VersionExtensionDataColumn);
            columns.Add(DatabaseSchema.ItemUnversionedAdditionalDataColumn);
            columns.AddRange(DataColumns);

            // Columns the present schema does not have are left out; SetItemData reads the
            // optional ones only when the row holds them.
            List<DataColumn> usedColumns = columns.Where(column => column.IsUsedBySchema(PresentSchemaVersion)).Distinct().ToList();

            bool versioned = ItemTypeCollection.KnownTypes[DataItemType].IsVersioned;
            var expressions = new List<QueryExpression>();
            int parameterOffset = 0;
            expressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, item.Id, parameterOffset++));
            if (versioned)
            {
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", parameterOffset++));
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", parameterOffset++));
            }

            IDictionary<DataColumn, object> stored = CommandManager.SelectFirst(expressions, usedColumns);
            if (stored == null)
            {
                throw new NoDataRowException(ErrorMessages.NoRowReturned);
            }
            var row = new Dictionary<DataColumn, object>(stored);

            // The hash of the version is the newer of the physical version's hash and the hash of
            // the logical version valid at the same transaction.
            if (row.ContainsKey(DatabaseSchema.VersionItemHashColumn))
            {
                AddLogicalVersionHash(item.Id, versioned ? versionTransactionNumber : DataItem.CurrentVersionTransactionNumber, row);
            }

            ItemData data = ((DataItem)item).BaseData;
            SetItemData(data, row);
            SetTransactionLogsFromResultSet(row, data);

            if (data.StoredTypeVersion != null)
            {
                CheckReadCompatibility(item, data.StoredTypeVersion);
            }
        }

        /// <summary>
        /// Adds the hash and creation number of the logical version valid at the transaction to
        /// the row; without one, a hash of nothing created before every version.
        /// </summary>
        private void AddLogicalVersionHash(Guid itemId, long versionTransactionNumber, IDictionary<DataColumn, object> row)
        {
            object hash = null;
            object created = long.MinValue;
            if (DatabaseSchema.LogicalVersionHashColumn.IsUsedBySchema(PresentSchemaVersion))
            {
                var expressions = new List<QueryExpression>();
                int parameterOffset = 0;
                expressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.LogicalVersionItemIdColumn, itemId, parameterOffset++));
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.LogicalVersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", parameterOffset++));
                if (DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn.IsUsedBySchema(PresentSchemaVersion))
                {
                    expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", parameterOffset++));
                }
                var resultColumns = new List<DataColumn> { DatabaseSchema.LogicalVersionHashColumn, DatabaseSchema.LogicalVersionCreateTransactionNumberColumn };
                var order = new List<OrderColumn> { new OrderColumn(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn, SortDirection.Descending) };
                IDictionary<DataColumn, object> logical = CommandManager.Select(expressions, resultColumns, order).FirstOrDefault();
                if (logical != null)
                {
                    hash = logical[DatabaseSchema.LogicalVersionHashColumn];
                    created = logical[DatabaseSchema.LogicalVersionCreateTransactionNumberColumn];
                }
            }
            row[DatabaseSchema.LogicalVersionHashColumn] = hash;
            row[DatabaseSchema.LogicalVersionCreateTransactionNumberColumn] = created;
        }

        /// <summary>
        /// The transaction log entries of the item's creation and last update, keyed by the item
        /// columns of their ids. Older schemas hold the transactions' numbers instead of their ids;
        /// their entries are keyed by the id columns as well. A transaction without a log entry
        /// gives null.
        /// </summary>
        protected IDictionary<DataColumn, TransactionLogEntry> GetTransactionLogsFromResultSet(IDictionary<DataColumn, object> resultRow)
        {
            if (resultRow == null)
            {
                throw new ArgumentNullException("resultRow");
            }

            var logs = new Dictionary<DataColumn, TransactionLogEntry>();
            logs[DatabaseSchema.ItemCreateTransactionIdColumn] = LoadLogEntry(resultRow, DatabaseSchema.ItemCreateTransactionIdColumn, DatabaseSchema.ItemCreateTransactionNumberColumn);
            logs[DatabaseSchema.ItemLastUpdateTransactionIdColumn] = LoadLogEntry(resultRow, DatabaseSchema.ItemLastUpdateTransactionIdColumn, DatabaseSchema.ItemLastUpdateTransactionNumberColumn);
            return logs;
        }

        private TransactionLogEntry LoadLogEntry(IDictionary<DataColumn, object> resultRow, DataColumn idColumn, DataColumn numberColumn)
        {
            object value;
            if (resultRow.TryGetValue(idColumn, out value) && value is Guid)
            {
                var id = (Guid)value;
                return id == Guid.Empty ? null : LogMapper.Load(id);
            }
            if (resultRow.TryGetValue(numberColumn, out value) && value is long)
            {
                return LogMapper.Load((long)value);
            }
            return null;
        }

        /// <summary>
        /// The physical versions of an item, oldest first.
        /// </summary>
        protected IList<DataItemVersionDescriptor> GetVersionDescriptions(Guid itemId)
        {
            IDictionary<Guid, IList<DataItemVersionDescriptor>> versions = GetVersionDescriptions(new[] { itemId });
            IList<DataItemVersionDescriptor> list;
            return versions.TryGetValue(itemId, out list) ? list : new List<DataItemVersionDescriptor>();
        }

        /// <summary>
        /// The logical versions of an item, oldest first.
        /// </summary>
        private IList<LogicalDataItemVersionDescriptor> GetLogicalVersions(Guid itemId)
        {
            IDictionary<Guid, IList<LogicalDataItemVersionDescriptor>> versions = GetLogicalVersions(new[] { itemId });
            IList<LogicalDataItemVersionDescriptor> list;
            return versions.TryGetValue(itemId, out list) ? list : new List<LogicalDataItemVersionDescriptor>();
        }

        /// <summary>
        /// The physical versions of every item that has been a child of the parent in any of its
        /// versions, by item id, oldest first; versions an item had under another parent are
        /// included.
        /// </summary>
        private IDictionary<Guid, IList<DataItemVersionDescriptor>> GetVersionsOfChildren(Guid parentId)
        {
            return GetVersionDescriptions(GetIdsOfAllChildren(parentId));
        }

        /// <summary>
        /// The logical versions of every item that has been a child of the parent, by item id,
        /// oldest first.
        /// </summary>
        private IDictionary<Guid, IList<LogicalDataItemVersionDescriptor>> GetLogicalVersionsOfChildren(Guid parentId)
        {
            return GetLogicalVersions(GetIdsOfAllChildren(parentId));
        }

        /// <summary>The ids of the items any version of which has the parent.</summary>
        private IList<Guid> GetIdsOfAllChildren(Guid parentId)
        {
            var expressions = new List<QueryExpression>
            {
                new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, parentId, 0)
            };
            var columns = new List<DataColumn> { DatabaseSchema.VersionItemIdColumn };
            return CommandManager.Select(expressions, columns, new List<OrderColumn>())
                .Select(row => (Guid)row[DatabaseSchema.VersionItemIdColumn])
                .Distinct()
                .ToList();
        }

        private IDictionary<Guid, IList<DataItemVersionDescriptor>> GetVersionDescriptions(IEnumerable<Guid> itemIds)
        {
            var result = new Dictionary<Guid, IList<DataItemVersionDescriptor>>();
            bool withTransactionIds = PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns;
            bool withCopiedId = PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId;
            bool withTypeVersion = PresentSchemaVersion >= SchemaVersions.VersionWithTypeVersion;

            var columns = new List<DataColumn>
            {
                DatabaseSchema.VersionItemIdColumn,
                DatabaseSchema.VersionIdColumn,
                DatabaseSchema.VersionParentIdColumn,
                DatabaseSchema.VersionTypeColumn,
                DatabaseSchema.VersionRelativeIdColumn,
                DatabaseSchema.VersionCreateTransactionNumberColumn,
                DatabaseSchema.VersionInvalidateTransactionNumberColumn,
            };
            if (withTypeVersion)
            {
                columns.Add(DatabaseSchema.VersionTypeVersionColumn);
            }
            if (withCopiedId)
            {
                columns.Add(DatabaseSchema.VersionCopiedIdColumn);
            }
            if (withTransactionIds)
            {
                columns.Add(DatabaseSchema.VersionCreateTransactionIdColumn);
                columns.Add(DatabaseSchema.VersionInvalidateTransactionIdColumn);
            }
            var order = new List<OrderColumn> { new OrderColumn(DatabaseSchema.VersionCreateTransactionNumberColumn) };

            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(itemIds.Distinct().ToList(), VersionQueryChunkSize))
            {
                var expressions = new List<QueryExpression>
                {
                    new ColumnOperatorInExpression(ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, "IN", chunk.Cast<object>(), 0)
                };
                foreach (IDictionary<DataColumn, object> row in CommandManager.Select(expressions, columns, order))
                {
                    var itemId = (Guid)row[DatabaseSchema.VersionItemIdColumn];
                    int relativeId = (int)row[DatabaseSchema.VersionRelativeIdColumn];
                    var descriptor = new DataItemVersionDescriptor
                    {
                        ItemId = itemId,
                        VersionId = (Guid)row[DatabaseSchema.VersionIdColumn],
                        ParentId = AsGuid(row[DatabaseSchema.VersionParentIdColumn]),
                        TypeId = (ItemTypeId)(int)row[DatabaseSchema.VersionTypeColumn],
                        CreationTransactionNumber = (long)row[DatabaseSchema.VersionCreateTransactionNumberColumn],
                        InvalidationTransactionNumber = (long)row[DatabaseSchema.VersionInvalidateTransactionNumberColumn],
                        TypeVersion = withTypeVersion && row[DatabaseSchema.VersionTypeVersionColumn] is string typeVersion
                            ? new Version(typeVersion)
                            : DataItem.CommonMinimumTypeVersion,
                        CopiedId = withCopiedId
                            ? AsGuid(row[DatabaseSchema.VersionCopiedIdColumn])
                            : CopiedIdConversions.RelativeId2CopiedId(relativeId),
                    };
                    if (withTransactionIds)
                    {
                        descriptor.CreationTransactionId = AsGuid(row[DatabaseSchema.VersionCreateTransactionIdColumn]);
                        descriptor.InvalidationTransactionId = AsGuid(row[DatabaseSchema.VersionInvalidateTransactionIdColumn]);
                    }
                    AddToList(result, itemId, descriptor);
                }
            }
            return result;
        }

        private IDictionary<Guid, IList<LogicalDataItemVersionDescriptor>> GetLogicalVersions(IEnumerable<Guid> itemIds)
        {
            var result = new Dictionary<Guid, IList<LogicalDataItemVersionDescriptor>>();
            bool withRefactoredColumns = PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns;

            var columns = new List<DataColumn>
            {
                DatabaseSchema.LogicalVersionItemIdColumn,
                DatabaseSchema.LogicalVersionNumberColumn,
                DatabaseSchema.LogicalVersionCreateTransactionNumberColumn,
            };
            if (withRefactoredColumns)
            {
                columns.Add(DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn);
                columns.Add(DatabaseSchema.LogicalVersionCreateTransactionIdColumn);
                columns.Add(DatabaseSchema.LogicalVersionInvalidateTransactionIdColumn);
            }
            var order = new List<OrderColumn> { new OrderColumn(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn) };

            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(itemIds.Distinct().ToList(), VersionQueryChunkSize))
            {
                var expressions = new List<QueryExpression>
                {
                    new ColumnOperatorInExpression(ConnectionMetadata, DatabaseSchema.LogicalVersionItemIdColumn, "IN", chunk.Cast<object>(), 0)
                };
                foreach (IDictionary<DataColumn, object> row in CommandManager.Select(expressions, columns, order))
                {
                    var itemId = (Guid)row[DatabaseSchema.LogicalVersionItemIdColumn];
                    var descriptor = new LogicalDataItemVersionDescriptor
                    {
                        ItemId = itemId,
                        Number = (int)row[DatabaseSchema.LogicalVersionNumberColumn],
                        CreationTransactionNumber = (long)row[DatabaseSchema.LogicalVersionCreateTransactionNumberColumn],
                        InvalidationTransactionNumber = TransactionLogMapper.FinalTransactionNumber,
                    };
                    if (withRefactoredColumns)
                    {
                        descriptor.InvalidationTransactionNumber = (long)row[DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn];
                        descriptor.CreationTransactionId = AsGuid(row[DatabaseSchema.LogicalVersionCreateTransactionIdColumn]);
                        descriptor.InvalidationTransactionId = AsGuid(row[DatabaseSchema.LogicalVersionInvalidateTransactionIdColumn]);
                    }
                    AddToList(result, itemId, descriptor);
                }
            }
            return result;
        }

        private static Guid AsGuid(object value)
        {
            return value is Guid ? (Guid)value : Guid.Empty;
        }

        private static void AddToList<T>(IDictionary<Guid, IList<T>> lists, Guid itemId, T entry)
        {
            IList<T> list;
            if (!lists.TryGetValue(itemId, out list))
            {
                list = new List<T>();
                lists.Add(itemId, list);
            }
            list.Add(entry);
        }
    }
}
