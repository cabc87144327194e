/*
 * Reads item metadata rows from the database and turns them into DataItemInfo objects, either for
 * the children of one parent or for a single item id, and loads single columns of an item's
 * visible version. CreateGetItemInfosExpressions builds the WHERE conditions and
 * CreateItemInfoColumns builds the matching select list. GetItemInfosFromParent runs one such
 * select directly. AppendLoadChildrenUnionStatement instead chains several selects with UNION ALL,
 * sharing one expression list and a running parameter offset, before the caller passes the
 * combined text to GetItemInfosFromQuery. Throughout, PresentSchemaVersion decides whether the
 * copied id is read from its own column or derived from the relative id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    internal abstract partial class CacheItemMapper : ItemMapper, IItemAdapter
    {
        /// <summary>
        /// Created on first access from ConnectionManager and cached in m_ExceptionHelper, so later
        /// reads return the same helper instance.
        /// </summary>
        protected DataVaultExceptionHelper ExceptionHelper
        {
            get
            {
                if (m_ExceptionHelper == null)
                {
                    m_ExceptionHelper = DataVaultExceptionHelper.CreateExceptionHelper(ConnectionManager);
                }
                return m_ExceptionHelper;
            }
        }

        /// <summary>
        /// Joins the qualified names with ", " and leaves no trailing separator, e.g. columns A, B,
        /// C give "A, B, C". The separator is skipped by comparing each column with the list's last
        /// element. An empty list makes Last() throw InvalidOperationException.
        /// </summary>
        protected string CreateResultColumnText(IList<DataColumn> columnList)
        {
            string columnText = string.Empty;
            DataColumn lastColumn = columnList.Last();
            foreach (DataColumn resultColumn in columnList)
            {
                if (resultColumn == lastColumn)
                {
                    columnText += SyntaxHelper.GetQualifiedColumnName(resultColumn);
                }
                else
                {
                    columnText += SyntaxHelper.GetQualifiedColumnName(resultColumn) + ", ";
                }
            }
            return columnText;
        }

        /// <summary>
        /// Each expression is given the parameter position it binds to, so positions must not
        /// overlap across expressions. Example: offset 0, two child types, versioned and ordered
        /// gives parent id at 0, the IN list at 1 and 2, version bounds at 3 and 4, and order
        /// bounds at 5 and 6. The offset is not advanced after the final expression;
        /// AppendLoadChildrenUnionStatement reads the next free position from the last expression's
        /// NextParameterOffset instead.
        /// </summary>
        private IList<QueryExpression> CreateGetItemInfosExpressions(int parameterOffset, Guid parentId, ICollection<ItemTypeId> childTypes, long versionTransactionNumber, bool versioned, bool ordered)
        {
            List<QueryExpression> expressions = new List<QueryExpression>();
            expressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, parentId, parameterOffset));
            ++parameterOffset;
            // A null collection adds no type filter at all. An empty collection is replaced by the
            // single value ItemTypeId.NoIdTypeId, so the IN list is never empty.
            if (childTypes != null)
            {
                ICollection<object> objectTypes;
                if (childTypes.Count > 0)
                {
                    objectTypes = childTypes.Cast<object>().ToList();
                }
                else
                {
                    objectTypes = new object[] { ItemTypeId.NoIdTypeId };
                }
                expressions.Add(new ColumnOperatorInExpression(ConnectionMetadata, DatabaseSchema.VersionTypeColumn, "IN", objectTypes, parameterOffset));
                // The IN expression uses one parameter per listed type, so the offset advances by
                // the list length.
                parameterOffset += objectTypes.Count();
            }
            // A version row is visible at versionTransactionNumber when it was created at or
            // before that number and invalidated after it. For example, number 15 matches create
            // 10 / invalidate 20 but not create 15 / invalidate 15.
            if (versioned)
            {
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", parameterOffset));
                ++parameterOffset;
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", parameterOffset));
                ++parameterOffset;
            }
            // Applies the same visibility window to the item order columns, so only the order
            // entry valid at that transaction number is matched.
            if (ordered)
            {
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.ItemOrderCreateTransactionNumberColumn, versionTransactionNumber, "<=", parameterOffset));
                ++parameterOffset;
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, versionTransactionNumber, ">", parameterOffset));
            }
            return expressions;
        }

        /// <summary>
        /// The order of this list is the select list order. The copied id column is included only
        /// on schema versions that have it.
        /// </summary>
        private IEnumerable<SelectExpression> CreateItemInfoColumns(bool ordered)
        {
            List<SelectExpression> columns = new List<SelectExpression>();
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.ItemIdColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.ItemLastUpdateTransactionNumberColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionParentIdColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionRelativeIdColumn));
            if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
            {
                columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionCopiedIdColumn));
            }
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionTypeColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionNameColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionParentRelationTypeColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionCreateTransactionNumberColumn));
            columns.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionInvalidateTransactionNumberColumn));
            DataColumn orderIndexColumn = DatabaseSchema.ItemOrderSequentialNumberColumn;
            // When unordered, the order column is still selected, with the fixed value -1 under
            // the same column name and data type. Every select therefore yields the same column
            // set, and the reader can always read an Index; here it comes out as -1.
            if (ordered)
            {
                columns.Add(new SelectExpression(SyntaxHelper, orderIndexColumn));
            }
            else
            {
                columns.Add(new SelectExpression(SyntaxHelper, SyntaxHelper.GetQualifiedColumnName(orderIndexColumn), "-1", orderIndexColumn.DataType));
            }
            return columns;
        }

        /// <summary>
        /// Always builds the column list for the ordered case. Because unordered selects alias -1
        /// to the same order column, this one list matches both kinds of select, including mixed
        /// UNION ALL branches. Rows whose type is not a cache item are dropped, so the result can
        /// have fewer entries than the query returned rows.
        /// </summary>
        protected List<DataItemInfo> GetItemInfosFromQuery(string query, IEnumerable<QueryExpression> expressions)
        {
            List<DataItemInfo> infos = new List<DataItemInfo>();
            IEnumerable<SelectExpression> expressionColumns = CreateItemInfoColumns(true);
            IEnumerable<DataColumn> resultColumns = expressionColumns.Select(delegate(SelectExpression column) { return column.Columns[0]; });
            foreach (IDictionary<DataColumn, object> resultRow in CommandManager.Select(query, expressions, resultColumns))
            {
                // Every column is checked against its expected CLR type before the casts below
                // read it.
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ItemIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionParentIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionNameColumn, typeof(string));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionRelativeIdColumn, typeof(int));
                if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
                {
                    CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCopiedIdColumn, typeof(Guid));
                }
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionParentRelationTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ItemLastUpdateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCreateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionInvalidateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.ItemOrderSequentialNumberColumn, typeof(int));
                // The type column is read as an int and cast to ItemTypeId; the same cast pattern
                // is used for the relation type further down.
                ItemTypeId typeId = (ItemTypeId)resultRow[DatabaseSchema.VersionTypeColumn];
                Guid dataId = (Guid)resultRow[DatabaseSchema.ItemIdColumn];
                Guid parentDataId = (Guid)resultRow[DatabaseSchema.VersionParentIdColumn];
                string name = (string)resultRow[DatabaseSchema.VersionNameColumn];
                int relativeId = (int)resultRow[DatabaseSchema.VersionRelativeIdColumn];
                Guid copiedId;
                if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
                {
                    copiedId = (Guid)resultRow[DatabaseSchema.VersionCopiedIdColumn];
                }
                else
                {
                    // Older schemas have no copied id column, so the value is derived from the
                    // relative id.
                    copiedId = CopiedIdConversions.RelativeId2CopiedId(relativeId);
                }
                ParentChildRelationType relationType = (ParentChildRelationType)resultRow[DatabaseSchema.VersionParentRelationTypeColumn];
                long itemLastUpdateTransactionNumber = (long)resultRow[DatabaseSchema.ItemLastUpdateTransactionNumberColumn];
                long itemLastItemUpdateTransactionNumber = (long)resultRow[DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn];
                long versionCreateTransactionNumber = (long)resultRow[DatabaseSchema.VersionCreateTransactionNumberColumn];
                long versionInvalidateTransactionNumber = (long)resultRow[DatabaseSchema.VersionInvalidateTransactionNumberColumn];
                int itemOrderSequentialNumber = (int)resultRow[DatabaseSchema.ItemOrderSequentialNumberColumn];
                // Looks the type up in KnownTypes. Only cache item types are kept; all other rows
                // are skipped silently.
                if (ItemTypeCollection.KnownTypes[typeId].IsCacheItem)
                {
                    // LastTransactionNumber takes the later of the two item update numbers. For
                    // example, 40 and 57 give 57.
                    DataItemInfo info = new DataItemInfo(dataId, copiedId, typeId, name)
                    {
                        ParentId = parentDataId,
                        Index = itemOrderSequentialNumber,
                        RelativeId = relativeId,
                        RelationType = relationType,
                        LastTransactionNumber = Math.Max(itemLastUpdateTransactionNumber, itemLastItemUpdateTransactionNumber),
                        VersionCreateTransactionNumber = versionCreateTransactionNumber,
                        VersionInvalidateTransactionNumber = versionInvalidateTransactionNumber
                    };
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// Appends one SELECT for the given child types to query, joined with UNION ALL, and adds
        /// its conditions to the shared expressions list. parameterOffset is then moved past them,
        /// so the next appended select binds fresh parameter positions. The caller must start with
        /// query set to an empty string, not null, and later run query with the whole expressions
        /// list.
        /// </summary>
        protected void AppendLoadChildrenUnionStatement(Guid parentId, long versionTransactionNumber, ICollection<ItemTypeId> childTypes,
            bool versioned, bool ordered, IList<QueryExpression> expressions, ref string query, ref int parameterOffset)
        {
            // An empty childTypes collection appends nothing and leaves query, expressions and
            // parameterOffset unchanged. This differs from CreateGetItemInfosExpressions, which
            // turns an empty collection into a NoIdTypeId filter. A null collection throws here.
            if (childTypes.Count > 0)
            {
                IList<QueryExpression> additionalExpressions = CreateGetItemInfosExpressions(parameterOffset, parentId, childTypes, versionTransactionNumber, versioned, ordered);
                expressions.AddMany<QueryExpression>(additionalExpressions);
                // The next free position comes from the last expression, because
                // CreateGetItemInfosExpressions does not return its final offset.
                parameterOffset = expressions.Last().NextParameterOffset;
                IEnumerable<SelectExpression> expressionColumns = CreateItemInfoColumns(ordered);
                string hints = null;
                string hintFormat = DatabaseAttributes.IndexHintFormat;
                // An index hint is added only for ordered selects and only when the database
                // attributes define a hint format.
                if (ordered && !String.IsNullOrEmpty(hintFormat))
                {
                    // Picks the first reference index whose leading key column is the item order
                    // child id column; if none exists, no hint is used.
                    DataIndex orderChildIndex = DatabaseSchema.ReferenceSchema.Indices.FirstOrDefault((DataIndex idx) => idx.KeyColumns.Length > 0 && idx.KeyColumns[0] == DatabaseSchema.ItemOrderChildIdColumn);
                    if (orderChildIndex != null)
                    {
                        // The format receives the quoted item order table name as {0} and the
                        // quoted index name as {1}, formatted with the invariant culture.
                        hints = String.Format(CultureInfo.InvariantCulture, hintFormat, SyntaxHelper.GetQuotedTableName(DatabaseSchema.ItemOrderTable), SyntaxHelper.GetQuotedIdentifier(orderChildIndex.IndexName));
                    }
                }
                // No ORDER BY is given for a branch, so result order is left to the database.
                string statement = CommandManager.CreateSelectCommandText(additionalExpressions, expressionColumns, Array.Empty<OrderColumn>(), hints);
                // Only branches after the first get the UNION ALL prefix, so the combined text
                // never starts with it.
                if (query.Length > 0)
                {
                    query += " UNION ALL ";
                }
                query += statement;
            }
        }

        /// <summary>
        /// Sorts by parent id, then type id, relation type and order index, and finally by name
        /// using a case-insensitive ordinal comparison. For example, two infos with the same
        /// parent, type and relation but Index 2 and 5 compare as -1. Infos whose names differ only
        /// in case compare equal when all other keys match.
        /// </summary>
        private int ItemInfoComparer(DataItemInfo info1, DataItemInfo info2)
        {
            if (info1.ParentId != info2.ParentId)
            {
                return info1.ParentId.CompareTo(info2.ParentId);
            }
            if (info1.TypeId != info2.TypeId)
            {
                return (info1.TypeId < info2.TypeId) ? -1 : 1;
            }
            if (info1.RelationType != info2.RelationType)
            {
                return (info1.RelationType < info2.RelationType) ? -1 : 1;
            }
            if (info1.Index != info2.Index)
            {
                return (info1.Index < info2.Index) ? -1 : 1;
            }
            return String.Compare(info1.Name, info2.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs a single select with parameters starting at 0. No order columns are passed, so rows
        /// come back in database order.
        /// </summary>
        protected List<DataItemInfo> GetItemInfosFromParent(Guid parentId, ICollection<ItemTypeId> childTypes, long versionTransactionNumber, bool versioned, bool ordered)
        {
            IList<QueryExpression> expressions = CreateGetItemInfosExpressions(0, parentId, childTypes, versionTransactionNumber, versioned, ordered);
            IEnumerable<SelectExpression> expressionColumns = CreateItemInfoColumns(ordered);
            string statement = CommandManager.CreateSelectCommandText(expressions, expressionColumns, new List<OrderColumn>());
            return GetItemInfosFromQuery(statement, expressions);
        }

        /// <summary>
        /// Fetches every version row of the item and filters them in memory rather than in SQL. For
        /// a versioned type it returns the first row whose window covers versionTransactionNumber;
        /// for a non-versioned type it returns the first row returned. It returns null when there
        /// are no rows or none is visible. The result does not set Index or any transaction
        /// numbers.
        /// </summary>
        protected DataItemInfo GetItemInfo(Guid id, long versionTransactionNumber)
        {
            List<DataColumn> resultColumns = new List<DataColumn>();
            resultColumns.Add(DatabaseSchema.VersionTypeColumn);
            resultColumns.Add(DatabaseSchema.VersionParentIdColumn);
            resultColumns.Add(DatabaseSchema.VersionNameColumn);
            resultColumns.Add(DatabaseSchema.VersionRelativeIdColumn);
            if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
            {
                resultColumns.Add(DatabaseSchema.VersionCopiedIdColumn);
            }
            resultColumns.Add(DatabaseSchema.VersionParentRelationTypeColumn);
            resultColumns.Add(DatabaseSchema.VersionIdColumn);
            resultColumns.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
            resultColumns.Add(DatabaseSchema.VersionInvalidateTransactionNumberColumn);
            List<QueryExpression> expressions = new List<QueryExpression>();
            expressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.ItemIdColumn, id, 0));
            ItemType itemType = null;
            foreach (IDictionary<DataColumn, object> resultRow in CommandManager.Select(expressions, resultColumns, new List<OrderColumn>()))
            {
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionParentIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionNameColumn, typeof(string));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionRelativeIdColumn, typeof(int));
                if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
                {
                    CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCopiedIdColumn, typeof(Guid));
                }
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionParentRelationTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionCreateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(resultRow, DatabaseSchema.VersionInvalidateTransactionNumberColumn, typeof(long));
                ItemTypeId typeId = (ItemTypeId)resultRow[DatabaseSchema.VersionTypeColumn];
                Guid parentDataId = (Guid)resultRow[DatabaseSchema.VersionParentIdColumn];
                string name = (string)resultRow[DatabaseSchema.VersionNameColumn];
                int relativeId = (int)resultRow[DatabaseSchema.VersionRelativeIdColumn];
                Guid copiedId;
                if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
                {
                    copiedId = (Guid)resultRow[DatabaseSchema.VersionCopiedIdColumn];
                }
                else
                {
                    copiedId = CopiedIdConversions.RelativeId2CopiedId(relativeId);
                }
                ParentChildRelationType relationType = (ParentChildRelationType)resultRow[DatabaseSchema.VersionParentRelationTypeColumn];
                // The item type is resolved from the first row only and reused for all later rows
                // of the same item id.
                if (itemType == null)
                {
                    itemType = ItemTypeCollection.KnownTypes[typeId];
                }
                if (itemType.IsVersioned)
                {
                    long versionCreateTransactionNumber = (long)resultRow[DatabaseSchema.VersionCreateTransactionNumberColumn];
                    long versionInvalidateTransactionNumber = (long)resultRow[DatabaseSchema.VersionInvalidateTransactionNumberColumn];
                    // Same visibility rule as the SQL window. For example, at number 15 a row
                    // created at 10 and invalidated at 20 is returned, while a row created at 20
                    // is skipped.
                    if (versionCreateTransactionNumber <= versionTransactionNumber && versionInvalidateTransactionNumber > versionTransactionNumber)
                    {
                        return new DataItemInfo(id, copiedId, typeId, name)
                        {
                            ParentId = parentDataId,
                            RelativeId = relativeId,
                            RelationType = relationType
                        };
                    }
                }
                else
                {
                    return new DataItemInfo(id, copiedId, typeId, name)
                    {
                        ParentId = parentDataId,
                        RelativeId = relativeId,
                        RelationType = relationType
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Loads one column of the item's visible version and copies it into the item's BaseData
        /// through a binding for the named property. The item must be a DataItem, or the cast
        /// throws InvalidCastException.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Mivotor.Common.Utilities.Exceptions.MivotorException.#ctor(System.String)")]
        protected void LoadProperty(IDataItem item, DataColumn column, string property)
        {
            SimpleColumnBinding columnBinding = new SimpleColumnBinding(column, property);
            columnBinding.DataRowToObject(LoadColumns(item, column), ((DataItem)item).BaseData);
        }

        /// <summary>
        /// Connects and checks schema read compatibility before building the query. The versioned
        /// check uses the mapper's DataItemType, not the item's own type. For versioned types, the
        /// item's VersionTransactionNumber selects the visible row, with parameters at positions 0,
        /// 1 and 2. Only the first matching row is used. If no row matches, a DataException with
        /// ErrorMessages.NoRowReturned is thrown instead of returning null.
        /// </summary>
        protected IDictionary<DataColumn, object> LoadColumns(IDataItem item, params DataColumn[] columns)
        {
            ConnectionAdapter.Connect();
            ConnectionAdapter.AssertSchemaReadCompatibility();
            List<QueryExpression> expressions = new List<QueryExpression>();
            int nextParameterOffset = 0;
            expressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, item.Id, nextParameterOffset++));
            if (ItemTypeCollection.KnownTypes[DataItemType].IsVersioned)
            {
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, item.VersionTransactionNumber, "<=", nextParameterOffset++));
                expressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, item.VersionTransactionNumber, ">", nextParameterOffset++));
            }
            IDictionary<DataColumn, object> resultRow = CommandManager.SelectFirst(expressions, columns);
            if (resultRow == null)
            {
                throw new DataException(ErrorMessages.NoRowReturned);
            }
            return resultRow;
        }

        /// <summary>
        /// The dictionary from GetTransactionLogsFromResultSet must contain entries for both the
        /// create and the last update transaction id columns, or the indexer lookups below fail.
        /// The method is virtual, so derived mappers can assign further log entries.
        /// </summary>
        protected virtual void SetTransactionLogsFromResultSet(IDictionary<DataColumn, object> resultRow, ItemData data)
        {
            IDictionary<DataColumn, TransactionLogEntry> logs = GetTransactionLogsFromResultSet(resultRow);
            data.CreationLogEntry = logs[DatabaseSchema.ItemCreateTransactionIdColumn];
            data.LastUpdateLogEntry = logs[DatabaseSchema.ItemLastUpdateTransactionIdColumn];
        }
    }
}
