/*
 * Loads, inserts and deletes the field definitions attached to item versions, grouped per item by
 * a type-collection string. Load selects the rows visible at a transaction number in chunks of ids
 * and builds a map from item id to type collection to a list of FieldTransferData, turning each
 * row into an object with FromResultSet. Insert flattens that nested map into one insert statement
 * per field and sends them in batched commands whose parameter total stays within
 * MaxParametersPerCommand. Delete removes all rows for the given ids in chunks.
 * ElectronicSignatureStorage also sizes its chunks from the same constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using log4net;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class FieldStorage
    {
        /// <summary>
        /// Upper bound on parameters in one command. Callers subtract the parameters taken by extra
        /// conditions when sizing id chunks.
        /// </summary>
        public const int MaxParametersPerCommand = 300;

        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(FieldStorage)));

        public FieldStorage(CommandManager commandManager)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }
            CommandManager = commandManager;
        }


        /// <summary>
        /// Items with no visible rows get no entry in the result, not an empty inner map.
        /// </summary>
        public IDictionary<Guid, IDictionary<string, IList<FieldTransferData>>> Load(IEnumerable<Guid> itemIds, long versionTransactionNumber)
        {
            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }
            Dictionary<Guid, IDictionary<string, IList<FieldTransferData>>> fields = new Dictionary<Guid, IDictionary<string, IList<FieldTransferData>>>();

            // Here the IN list comes first, at offset 0, and the two transaction-number parameters
            // follow it at the offset the IN expression reports. The chunk size of 298 keeps the
            // total at 300 or fewer.
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks(itemIds, MaxParametersPerCommand - 2))
            {
                List<QueryExpression> queryConditions = new List<QueryExpression>();

                int nextParameterOffset = 0;
                var idMatchCondition = new ColumnOperatorInExpression(CommandManager.ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, "IN", chunk.Cast<object>(), nextParameterOffset);
                queryConditions.Add(idMatchCondition);

                nextParameterOffset = idMatchCondition.NextParameterOffset;
                queryConditions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber, "<=", nextParameterOffset++));
                queryConditions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber, ">", nextParameterOffset));
                // No order columns are given, so fields appear in each list in the order the rows
                // arrive.
                List<OrderColumn> orderColumns = new List<OrderColumn>();
                List<DataColumn> selectColumns = new List<DataColumn>();
                selectColumns.Add(DatabaseSchema.VersionItemIdColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionTypeCollectionColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionMappingNameColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionShortNameColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionLongNameColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionDataTypeColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionItemTypeColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionCustomFieldColumn);
                selectColumns.Add(DatabaseSchema.TypeDefinitionDefinitionDataColumn);
                var recordSet = CommandManager.Select(queryConditions, selectColumns, orderColumns);
                foreach (IDictionary<DataColumn, object> record in recordSet)
                {
                    // The two key columns are passed to CheckResultColumn with their expected
                    // types before they are cast and used as dictionary keys.
                    CommandManager.CheckResultColumn(record, DatabaseSchema.VersionItemIdColumn, typeof(Guid));
                    CommandManager.CheckResultColumn(record, DatabaseSchema.TypeDefinitionTypeCollectionColumn, typeof(string));
                    Guid itemId = (Guid)record[DatabaseSchema.VersionItemIdColumn];
                    // The "as" cast yields null for a non-string value, and TryGetValue with a
                    // null key throws ArgumentNullException.
                    string typeCollection = record[DatabaseSchema.TypeDefinitionTypeCollectionColumn] as string;
                    FieldTransferData field = FromResultSet(record);
                    IDictionary<string, IList<FieldTransferData>> specifiedFields;

                    // The inner map and the list are created the first time an item or a type
                    // collection appears, so every list in the result holds at least one field.
                    if (!fields.TryGetValue(itemId, out specifiedFields))
                    {
                        specifiedFields = new Dictionary<string, IList<FieldTransferData>>();
                        fields.Add(itemId, specifiedFields);
                    }

                    IList<FieldTransferData> fieldList;
                    if (!specifiedFields.TryGetValue(typeCollection, out fieldList))
                    {
                        fieldList = new List<FieldTransferData>();
                        specifiedFields.Add(typeCollection, fieldList);
                    }

                    fieldList.Add(field);
                }
            }

            return fields;
        }

        /// <summary>
        /// totalFields sums, over all items, the number of type-collection entries in each inner
        /// map. If it is zero, no command is built and no timer starts.
        /// </summary>
        public void Insert(IDictionary<Guid, IDictionary<string, IList<FieldTransferData>>> fields)
        {
            if (fields == null)
            {
                throw new ArgumentNullException("fields");
            }
            int totalFields = fields.Sum(pair => pair.Value.Count);

            if (totalFields > 0)
            {
                // These nine columns must stay in the same order as the per-field values list
                // below, because the insert text and its parameters are built from the two lists
                // separately.
                List<DataColumn> columns = new List<DataColumn>(8)
                {
                    DatabaseSchema.TypeDefinitionTypeItemIdColumn,
                    DatabaseSchema.TypeDefinitionTypeCollectionColumn,
                    DatabaseSchema.TypeDefinitionMappingNameColumn,
                    DatabaseSchema.TypeDefinitionShortNameColumn,
                    DatabaseSchema.TypeDefinitionLongNameColumn,
                    DatabaseSchema.TypeDefinitionDataTypeColumn,
                    DatabaseSchema.TypeDefinitionItemTypeColumn,
                    DatabaseSchema.TypeDefinitionCustomFieldColumn,
                    DatabaseSchema.TypeDefinitionDefinitionDataColumn
                };
                int nextParameterOffset = 0;
                // Collects insert statements and their parameters until the parameter budget is
                // reached, then sends them as one batch.
                List<KeyValuePair<string, IEnumerable<CommandParameter>>> commands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                using (new PerformanceTimer("Insert", totalFields, ConnectionId, PerformanceLog))
                {
                    foreach (KeyValuePair<Guid, IDictionary<string, IList<FieldTransferData>>> pair in fields)
                    {
                        Guid itemId = pair.Key;
                        foreach (KeyValuePair<string, IList<FieldTransferData>> fieldCollection in pair.Value)
                        {
                            string typeCollection = fieldCollection.Key;
                            // A null field list for a type collection is skipped rather than
                            // treated as an error.
                            if (fieldCollection.Value != null)
                            {
                                foreach (FieldTransferData field in fieldCollection.Value)
                                {
                                    List<KeyValuePair<DataColumn, object>> values = new List<KeyValuePair<DataColumn, object>>();
                                    // ItemTypeId.None is stored as null. FromResultSet maps a null
                                    // back to None, so the value round-trips.
                                    object itemType = field.ItemType == ItemTypeId.None ? null : field.ItemType;

                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionTypeItemIdColumn, itemId));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionTypeCollectionColumn, typeCollection));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionMappingNameColumn, field.MappingName));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionShortNameColumn, field.ShortName));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionLongNameColumn, field.LongName));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionDataTypeColumn, field.ValueType));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionItemTypeColumn, itemType));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionCustomFieldColumn, field.IsCustomValue));
                                    values.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.TypeDefinitionDefinitionDataColumn, field.DefinitionData));
                                    
                                    // Both the insert text and its parameters are numbered from
                                    // nextParameterOffset, so statements in the same batch never
                                    // reuse a parameter name.
                                    string insert = CommandManager.CreateInsertCommandText(columns, nextParameterOffset);
                                    var parameters = CommandManager.GetParametersFromColumnValues(values, nextParameterOffset);
                                    commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(insert, parameters));

                                    // With 9 columns the offset grows 9, 18, and so on. After the
                                    // 32nd statement it is 288, and 288 + 9 = 297 fits. After the
                                    // 33rd it is 297, and 297 + 9 = 306 > 300, so the batch is
                                    // sent with 33 statements and 297 parameters.
                                    nextParameterOffset += columns.Count;
                                    if (nextParameterOffset + columns.Count > MaxParametersPerCommand)
                                    {
                                        var batch = CommandManager.CreateBatchCommand(commands);
                                        CommandManager.Execute(batch.Key, batch.Value, -1);
                                        nextParameterOffset = 0;
                                        commands.Clear();
                                    }
                                }
                            }
                        }
                    }
                    // Sends whatever is left after the last full batch.
                    if (commands.Count > 0)
                    {
                        var batch = CommandManager.CreateBatchCommand(commands);
                        CommandManager.Execute(batch.Key, batch.Value, -1);
                    }
                }
            }
        }


        /// <summary>
        /// Matches on the type-item id column with an IN list as the only condition, so each chunk
        /// can use all 300 parameters.
        /// </summary>
        public void Delete(IEnumerable<Guid> versionIds)
        {
            if (versionIds == null)
            {
                throw new ArgumentNullException("versionIds");
            }
            foreach (var chunk in ChunkEnumerator.GetChunks(versionIds, MaxParametersPerCommand))
            {
                QueryExpression whereCondition = new ColumnOperatorInExpression(ConnectionMetadata, DatabaseSchema.TypeDefinitionTypeItemIdColumn, "IN", chunk.Cast<object>(), 0);
                CommandManager.Delete(new QueryExpression[] { whereCondition });
            }
        }


        /// <summary>
        /// Each column is passed to CheckResultColumn with its expected type before the casts
        /// below; the item type column also gets a true flag. A null item type becomes
        /// ItemTypeId.None, and the data type integer is cast directly to ValueTypeId.
        /// </summary>
        public FieldTransferData FromResultSet(IDictionary<DataColumn, object> result)
        {
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionMappingNameColumn, typeof(string));
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionShortNameColumn, typeof(string));
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionLongNameColumn, typeof(string));
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionDataTypeColumn, typeof(int));
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionItemTypeColumn, typeof(int), true);
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionCustomFieldColumn, typeof(bool));
            CommandManager.CheckResultColumn(result, DatabaseSchema.TypeDefinitionDefinitionDataColumn, typeof(string));

            string mappingName = result[DatabaseSchema.TypeDefinitionMappingNameColumn] as string;
            string shortName = result[DatabaseSchema.TypeDefinitionShortNameColumn] as string;
            string longName = result[DatabaseSchema.TypeDefinitionLongNameColumn] as string;
            ValueTypeId valueType = (ValueTypeId)result[DatabaseSchema.TypeDefinitionDataTypeColumn];
            object itemTypeRaw = result[DatabaseSchema.TypeDefinitionItemTypeColumn];

            ItemTypeId itemType = itemTypeRaw != null ? (ItemTypeId)itemTypeRaw : ItemTypeId.None;
            bool isCustom = (bool)result[DatabaseSchema.TypeDefinitionCustomFieldColumn];
            string definitionData = result[DatabaseSchema.TypeDefinitionDefinitionDataColumn] as string;

            FieldTransferData field = new FieldTransferData
            {
                MappingName = mappingName,
                ShortName = shortName,
                LongName = longName,
                ValueType = valueType,
                ItemType = itemType,
                IsCustomValue = isCustom,
                DefinitionData = definitionData
            };
            return field;
        }

        private CommandManager CommandManager { get; set; }
        /// <summary>
        /// Shortcut to the command manager's metadata, used when building the query expressions.
        /// </summary>
        private ConnectionMetadata ConnectionMetadata { get { return CommandManager.ConnectionMetadata; } }
        /// <summary>
        /// Identifies the connection in the PerformanceTimer entries written by Insert.
        /// </summary>
        protected string ConnectionId { get { return CommandManager.ConnectionManager.ConnectionId; } }
        protected static ILog PerformanceLog { get { return s_PerformanceLog; } }
    }
}
