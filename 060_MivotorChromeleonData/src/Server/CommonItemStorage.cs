/*
 * Reads and writes the shared item and version rows of the data store. It loads a parent's current
 * children with one UNION ALL query and writes items, versions and logical versions as batched
 * INSERTs. Links, fields, custom values and simple-child order are passed on to helper storages,
 * and it also updates transaction markers and hash columns. Every statement is SQL text with
 * numbered parameter placeholders, run through the inherited CommandManager, with table and column
 * names from DatabaseSchema quoted by the connection's SqlSyntaxHelper. The schema version passed
 * to each call decides which columns take part, and batched methods cut their input into chunks so
 * that each command binds about 300 values at most.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Methods to store common data in the data vault.
    /// </summary>
    internal class CommonItemStorage : ItemStorageBase
    {
        #region Fields

        /// <summary>
        /// Timings of this class go to a log whose name LogNames builds from the type; the instance
        /// methods reach it through the PerformanceLog property and hand it to each
        /// PerformanceTimer.
        /// </summary>
        private static readonly log4net.ILog s_PerformanceLog = 
            log4net.LogManager.GetLogger(LogNames.PerformanceName(typeof(CommonItemStorage)));

        /// <summary>
        /// Column alias for a child's sort position. Every UNION ALL branch in
        /// LoadCurrentChildrenImpl selects a column under this alias, so the branches line up and
        /// the final ORDER BY can sort on it.
        /// </summary>
        private const string OrderAlias = "ITEMORDER";
        /// <summary>
        /// The spaces on both sides keep the joined SELECT statements from running into each other.
        /// </summary>
        private const string UnionAll = " UNION ALL ";
        /// <summary>
        /// Added only after all branches are joined, so the clause sorts the whole union and not
        /// just the last SELECT.
        /// </summary>
        private const string OrderBy = " ORDER BY ";

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a <see cref="CommonItemStorage"/>.
        /// </summary>
        /// <param name="commandManager">The command manager to use for executing commands.</param>
        /// <param name="generalStorages">Helper classes for storing and loading item properties.</param>
        public CommonItemStorage(CommandManager commandManager, GeneralStorages generalStorages)
            : base(commandManager, generalStorages)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }

            if (generalStorages == null)
            {
                throw new ArgumentNullException("generalStorages");
            }

            // Kept in a property so LinkStorage, FieldStorage and CustomValueStorage can reach the
            // helper storages later.
            GeneralStorages = generalStorages;
            // The helper matches errors of this connection, which lets
            // ReplaceTemporarySiblingsTransaction and UpdateLastSiblingsTransaction turn
            // duplicate-key failures into DuplicateItemKeyException.
            ExceptionHelper = DataVaultExceptionHelper.CreateExceptionHelper(commandManager.ConnectionManager);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the items' children from the data vault.
        /// </summary>
        /// <param name="parentId">The unique identifier of the parent.</param>
        /// <param name="parentType">The item type of the parent.</param>
        /// <param name="schemaVersion">The version of the DV schema.</param>
        /// <returns>All child items.</returns>
        public ICollection<ChildTransferData> LoadCurrentChildren(Guid parentId, ItemTypeId parentType,
            Version schemaVersion)
        {
            // The parent type's info lists its child relations, and several relations may name the
            // same child type.
            ICollection<ItemRelation> relations = ItemTypeInfoCollection.Types[parentType].ChildRelations;
            if (relations.Count > 0)
            {
                // Distinct removes repeated child types so each appears only once in the IN lists.
                // For example, relations to types A, A and B yield [A, B].
                List<ItemTypeId> childTypes = relations.Select(relation => relation.ChildType).Distinct().ToList();
                return LoadCurrentChildrenImpl(parentId, childTypes, schemaVersion);
            }
            // A parent type with no child relations gets an empty list without touching the
            // database.
            return new List<ChildTransferData>();
        }

        /// <summary>
        /// Loads the items' children of the specified item type from the data vault.
        /// </summary>
        /// <param name="parentId">The unique identifier of the parent.</param>
        /// <param name="childType">The type of children to be loaded.</param>
        /// <param name="schemaVersion">The version of the DV schema.</param>
        /// <returns>The child items with the specified type.</returns>
        public ICollection<ChildTransferData> LoadCurrentChildrenOfType(Guid parentId, ItemTypeId childType,
            Version schemaVersion)
        {
            // The single type is wrapped in an array so it takes the same grouping and query path
            // as the multi-type overload.
            return LoadCurrentChildrenImpl(parentId, new[] { childType }, schemaVersion);
        }

        /// <summary>
        /// Inserts the common data of several items.
        /// </summary>
        /// <param name="items">The items to insert.</param>
        /// <param name="context">The context to use for property values that are not supplied.</param>
        /// <param name="schemaVersion">The version of the DV schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="items"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="schemaVersion"/> is <c>null</c>.</exception>
        /// <exception cref="DataAdapterException">An error occurred while accessing the data vault.</exception>
        public void InsertItemsCommon(IList<ItemTransferData> items, SaveOperationContext context,
            Version schemaVersion)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The timer wraps every chunk of this call and is given the item count and the
            // connection id.
            using (new PerformanceTimer("InsertItemsCommon", items.Count, ConnectionId, PerformanceLog))
            {
                // The schema-dependent column list is made into a list once, because it is walked
                // for every item and its Count sets the chunk size.
                List<DataColumn> columns = GetCommonItemColumns(schemaVersion).ToList();
                // Integer division caps each batch at about 300 bound values. With 12 columns, 300
                // / 12 = 25 items go into a batch, carrying 25 × 12 = 300 parameters.
                int chunkSize = 300 / columns.Count;
                foreach (IEnumerable<ItemTransferData> chunk in items.GetChunks(chunkSize))
                {
                    // Holds one INSERT text and its parameters per item; all of them are merged
                    // into one batch command once the chunk is done.
                    List<KeyValuePair<string, IEnumerable<CommandParameter>>> queries
                        = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                    // Starts again at 0 for every chunk, because each chunk becomes its own
                    // command with its own parameter numbering.
                    int parameterOffset = 0;
                    foreach (ItemTransferData item in chunk)
                    {
                        // This is an insert statement
                        IEnumerable<object> values = GetCommonItemValuesForInsert(item, context, schemaVersion);
                        // Values are paired with columns by position, so
                        // GetCommonItemValuesForInsert must yield its values in the same order in
                        // which GetCommonItemColumns yields columns.
                        List<KeyValuePair<DataColumn, object>> valuesPerColumn
                            = new List<KeyValuePair<DataColumn, object>>();
                        IEnumerator<object> enumerator = values.GetEnumerator();
                        foreach (DataColumn column in columns)
                        {
                            // If the values run out before the last column, the whole call stops
                            // with a DataAdapterException. Values past the last column are never
                            // read.
                            if (!enumerator.MoveNext())
                            {
                                throw new DataAdapterException(InvalidValueCount);
                            }
                            object value = enumerator.Current;
                            valuesPerColumn.Add(new KeyValuePair<DataColumn, object>(column, value));
                        }

                        // Parameters are numbered from parameterOffset, matching the placeholders
                        // that CreateInsertCommandText writes for the same offset.
                        IEnumerable<CommandParameter> parameters
                            = CommandManager.GetParametersFromColumnValues(valuesPerColumn, parameterOffset);

                        string commandText = CommandManager.CreateInsertCommandText(columns, parameterOffset);
                        KeyValuePair<string, IEnumerable<CommandParameter>> query
                            = new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters);
                        queries.Add(query);
                        // Advancing by the column count keeps numbers unique inside the batch.
                        // With 12 columns the first item uses 0–11 and the second 12–23.
                        parameterOffset += columns.Count;
                    }
                    KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand
                        = CommandManager.CreateBatchCommand(queries);
                    // Each chunk is executed as soon as it is built, so the chunks reach the
                    // database one after another.
                    CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                }
            }
        }

        /// <summary>
        /// Inserts the common version data.
        /// </summary>
        /// <param name="items">The items which share the history with the versions.</param>
        /// <param name="versions">The versions to insert.</param>
        /// <param name="update"><c>True</c> if this version replaces the old version; <c>false</c> if it adds another version.</param>
        /// <param name="context">The context to use for property values that are not supplied.</param>
        /// <param name="schemaVersion">The schema version.</param>
        public void InsertVersionsCommon(IEnumerable<ItemTransferData> items, IList<VersionTransferData> versions,
            bool update, SaveOperationContext context, Version schemaVersion)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            using (new PerformanceTimer("InsertVersionsCommon", versions.Count, ConnectionId, PerformanceLog))
            {
                // Items are indexed by id so each version can find the item whose history it
                // shares. ToDictionary throws ArgumentException if two items have the same id.
                IDictionary<Guid, ItemTransferData> itemDictionary = items
                    .ToDictionary(item => item.Id);

                List<DataColumn> columns = GetCommonVersionColumns(schemaVersion).ToList();
                // Same sizing rule as for items: the version column count divides the budget of
                // 300 values.
                int chunkSize = 300 / columns.Count;
                foreach (IEnumerable<VersionTransferData> chunk in versions.GetChunks(chunkSize))
                {
                    List<KeyValuePair<string, IEnumerable<CommandParameter>>> queries
                        = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                    int parameterOffset = 0;
                    foreach (VersionTransferData version in chunk)
                    {
                        // A version without a matching item is rejected. The check runs chunk by
                        // chunk, so commands for earlier chunks have already been executed when it
                        // throws.
                        if (!itemDictionary.ContainsKey(version.ItemId))
                        {
                            throw new ArgumentException("Each version specified as parameter "
                                + "must have a corresponding item.");
                        }

                        ItemTransferData item = itemDictionary[version.ItemId];

                        // This is an insert statement
                        IEnumerable<object> values = GetCommonVersionValues(item, version, update, context, schemaVersion);
                        // Values are matched to columns by position exactly as in
                        // InsertItemsCommon, with the same DataAdapterException when too few
                        // values come back.
                        List<KeyValuePair<DataColumn, object>> valuesPerColumn
                            = new List<KeyValuePair<DataColumn, object>>();
                        IEnumerator<object> enumerator = values.GetEnumerator();
                        foreach (DataColumn column in columns)
                        {
                            if (!enumerator.MoveNext())
                            {
                                throw new DataAdapterException(InvalidValueCount);
                            }
                            object value = enumerator.Current;
                            valuesPerColumn.Add(new KeyValuePair<DataColumn, object>(column, value));
                        }

                        IEnumerable<CommandParameter> parameters
                            = CommandManager.GetParametersFromColumnValues(valuesPerColumn, parameterOffset);

                        String commandText = CommandManager.CreateInsertCommandText(columns, parameterOffset);
                        KeyValuePair<string, IEnumerable<CommandParameter>> query
                            = new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters);
                        queries.Add(query);
                        // Offsets advance for each version so that all INSERTs of the chunk can
                        // share one parameter list in the batch.
                        parameterOffset += columns.Count;
                    }
                    KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand
                        = CommandManager.CreateBatchCommand(queries);
                    // One batch command per chunk of versions.
                    CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                }
            }
        }

        /// <summary>
        /// Inserts the logical version data.
        /// </summary>
        /// <param name="versions">The versions to insert.</param>
        /// <param name="schemaVersion">The schema version.</param>
        public void InsertLogicalVersions(IList<LogicalVersionTransferData> versions, Version schemaVersion)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            using (new PerformanceTimer("InsertLogicalVersions", versions.Count, ConnectionId, PerformanceLog))
            {
                // This list only sets the chunk size. The INSERT text itself is built from the
                // keys of each version's value dictionary below.
                List<DataColumn> columns = new List<DataColumn>();
                columns.Add(DatabaseSchema.LogicalVersionItemIdColumn);
                columns.Add(DatabaseSchema.LogicalVersionNumberColumn);
                columns.Add(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn);
                // Schemas from VersionWithRefactoredTransactionColumns onward add invalidate
                // numbers and transaction ids, three columns on top of the three base ones.
                if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                {
                    columns.Add(DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn);
                    columns.Add(DatabaseSchema.LogicalVersionCreateTransactionIdColumn);
                    columns.Add(DatabaseSchema.LogicalVersionInvalidateTransactionIdColumn);
                }
                if (schemaVersion >= SchemaVersions.VersionWithHashValues)
                {
                    columns.Add(DatabaseSchema.LogicalVersionHashColumn);
                }

                // With both schema features present there are 7 columns, so 300 / 7 = 42 versions
                // go into each batch. An older schema without hashes has 3 columns and gets 100
                // per batch.
                int chunkSize = 300 / columns.Count;
                foreach (IEnumerable<LogicalVersionTransferData> chunk in versions.GetChunks(chunkSize))
                {
                    List<KeyValuePair<string, IEnumerable<CommandParameter>>> queries
                        = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                    int parameterOffset = 0;
                    foreach (LogicalVersionTransferData version in chunk)
                    {
                        // Built per version. Both the column order of the INSERT and the order of
                        // its parameters are read from this one dictionary, so they stay in step.
                        Dictionary<DataColumn, object> values = new Dictionary<DataColumn, object>();
                        values.Add(DatabaseSchema.LogicalVersionItemIdColumn, version.ItemId);
                        values.Add(DatabaseSchema.LogicalVersionNumberColumn, version.VersionNumber);
                        // In newer schemas the create number comes from CreateTransactionNumber,
                        // next to the invalidate number and both transaction log ids.
                        if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                        {
                            values.Add(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn,
                                version.CreateTransactionNumber);
                            values.Add(DatabaseSchema.LogicalVersionInvalidateTransactionNumberColumn,
                                version.InvalidateTransactionNumber);
                            values.Add(DatabaseSchema.LogicalVersionCreateTransactionIdColumn,
                                version.CreateTransactionLogId);
                            values.Add(DatabaseSchema.LogicalVersionInvalidateTransactionIdColumn,
                                version.InvalidateTransactionLogId);
                        }
                        else
                        {
                            // Older schemas have only the create number column, which is filled
                            // from CreateTransactionNumber70 instead of CreateTransactionNumber.
                            values.Add(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn,
                                version.CreateTransactionNumber70);
                        }
                        if (schemaVersion >= SchemaVersions.VersionWithHashValues)
                        {
                            values.Add(DatabaseSchema.LogicalVersionHashColumn, version.VersionHash);
                        }

                        List<KeyValuePair<DataColumn, object>> valuesPerColumn
                            = new List<KeyValuePair<DataColumn, object>>();
                        valuesPerColumn.AddRange(values);

                        IEnumerable<CommandParameter> parameters
                            = CommandManager.GetParametersFromColumnValues(valuesPerColumn, parameterOffset);

                        // values.Keys and valuesPerColumn come from the same dictionary, so
                        // placeholders and parameters line up.
                        String commandText = CommandManager.CreateInsertCommandText(values.Keys, parameterOffset);
                        KeyValuePair<string, IEnumerable<CommandParameter>> query
                            = new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters);
                        queries.Add(query);
                        // Depending on the schema, values.Count is 3, 4, 6 or 7, and it is the
                        // same for every version within one call.
                        parameterOffset += values.Count;
                    }
                    KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand
                        = CommandManager.CreateBatchCommand(queries);
                    CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                }
            }
        }

        /// <summary>
        /// Inserts the order of simple items into the data vault
        /// <remarks>
        /// Note that a transaction object has to be already inserted.
        /// </remarks>
        /// </summary>
        /// <param name="versions">The versions.</param>
        /// <param name="schemaVersion">The version of the DV schema.</param>
        /// <exception cref="ArgumentNullException"><paramref name="versions"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="schemaVersion"/> is <c>null</c>.</exception>
        public void InsertSimpleChildrenOrder(IList<VersionTransferData> versions, Version schemaVersion)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // Flattens the versions into one list keyed by (parent item id, child type), each
            // entry with its ordered simple children. The order rows for all parents then go to
            // CommonSimpleItemStorage.InsertOrder in a single call.
            List<KeyValuePair<KeyValuePair<Guid, ItemTypeId>,IList<SimpleVersionTransferData>>> itemOrders
                = new List<KeyValuePair<KeyValuePair<Guid, ItemTypeId>,IList<SimpleVersionTransferData>>>();
            foreach (VersionTransferData version in versions)
            {
                // The version's ItemId, not its VersionId, becomes the parent key of the order
                // rows.
                Guid parentId = version.ItemId;
                // Versions without simple items add nothing. An empty versions list still passes
                // an empty list on.
                if (version.SimpleItems != null)
                {
                    foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair in version.SimpleItems)
                    {
                        ItemTypeId childType = pair.Key;
                        IList<SimpleVersionTransferData> items = pair.Value;
                        itemOrders.Add(new KeyValuePair<KeyValuePair<Guid, ItemTypeId>, IList<SimpleVersionTransferData>>(
                            new KeyValuePair<Guid, ItemTypeId>(parentId, childType), items));
                    }
                }
            }

            // The schema version is passed along so the order rows follow the same schema as the
            // rest of the save.
            CommonSimpleItemStorage.InsertOrder(itemOrders, schemaVersion);
        }

        /// <summary>
        /// Inserts the links into the data vault.
        /// </summary>
        /// <param name="versions">The versions which hold the links.</param>
        /// <exception cref="ArgumentNullException"><paramref name="versions"/> is <c>null</c>.</exception>
        public void InsertLinks(IEnumerable<VersionTransferData> versions)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            // Keyed by VersionId, so links belong to a version rather than an item. Dictionary.Add
            // throws ArgumentException if two versions have the same id.
            Dictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> linkData
                = new Dictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>>();
            foreach (VersionTransferData version in versions)
            {
                // Versions whose Links is null are skipped. LinkStorage.Insert is called even when
                // the dictionary stays empty.
                if (version.Links != null)
                {
                    linkData.Add(version.VersionId, version.Links);
                }
            }

            // Store the links.
            LinkStorage.Insert(linkData);
        }

        /// <summary>
        /// Inserts the fields into the data vault.
        /// </summary>
        /// <param name="versions">The versions which hold the fields.</param>
        /// <exception cref="ArgumentNullException"><paramref name="versions"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">A version does not have an id assigned.</exception>
        public void InsertFields(IEnumerable<VersionTransferData> versions)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            Dictionary<Guid, IDictionary<string, IList<FieldTransferData>>> fieldData
                = new Dictionary<Guid, IDictionary<string, IList<FieldTransferData>>>();
            foreach (VersionTransferData version in versions)
            {
                if (version.Fields != null)
                {
                    // The empty-id check applies only to versions that carry fields, because only
                    // those use VersionId as a key here.
                    if (version.VersionId == Guid.Empty)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                            "The version id must not be empty."));
                    }
                    // Duplicate version ids throw from Dictionary.Add before FieldStorage is
                    // called.
                    fieldData.Add(version.VersionId, version.Fields);
                }
            }

            // Store the fields.
            FieldStorage.Insert(fieldData);
        }

        /// <summary>
        /// Inserts the custom values into the data vault.
        /// </summary>
        /// <param name="versions">The versions which hold the custom values.</param>
        /// <exception cref="ArgumentNullException"><paramref name="versions"/> is <c>null</c>.</exception>
        public void InsertCustomValues(IEnumerable<VersionTransferData> versions)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            Dictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>> customValueData
                = new Dictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>>();
            foreach (VersionTransferData version in versions)
            {
                // Gathered as in InsertLinks and keyed by VersionId. Unlike InsertFields, an empty
                // VersionId is not rejected here.
                if (version.CustomValues != null)
                {
                    customValueData.Add(version.VersionId, version.CustomValues);
                }
            }

            // Store the custom values.
            CustomValueStorage.Insert(customValueData);
        }

        /// <summary>
        /// Updates the last write time for the specified items.
        /// </summary>
        /// <remarks>
        /// The calling code must already have a write lock for the items.
        /// </remarks>
        /// <param name="itemIds">The unique identifiers of the items.</param>
        /// <param name="context">The context to use for the operation</param>
        /// <param name="logical">Whether to update the item's lastWrite column.</param>
        /// <param name="exclusive">Whether to update the item's lastItemWrite column.</param>
        public void SetLastItemUpdate(IEnumerable<Guid> itemIds, SaveOperationContext context, bool logical,
            bool exclusive)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (itemIds == null)
            {
                throw new ArgumentNullException("itemIds");
            }

            // 297 ids per statement leave room for up to three SET values, so each UPDATE binds at
            // most 300 values.
            foreach (IEnumerable<Guid> chunk in itemIds.GetChunks(297))
            {
                IList<QueryExpression> whereExpressions = new List<QueryExpression>();
                IEnumerable<object> items = chunk.Cast<object>();
                // The IN list is numbered from parameter 0. The SET values are supplied separately
                // through the column dictionary.
                whereExpressions.Add(new ColumnOperatorInExpression(Metadata,
                    DatabaseSchema.ItemIdColumn, "IN", items, 0));

                Dictionary<DataColumn, object> columns = new Dictionary<DataColumn, object>();
                // The transaction number is always written, and the two flags only add columns.
                // With logical and exclusive both true there are three SET columns.
                columns.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn, context.NewTransactionNumber);
                if (logical)
                {
                    // The logical flag writes the current transaction's Id, not a number.
                    columns.Add(DatabaseSchema.ItemLastUpdateTransactionIdColumn, context.CurrentTransaction.Id);
                }
                if (exclusive)
                {
                    // The exclusive flag writes CurrentTransaction.Number, while the first column
                    // receives context.NewTransactionNumber; these are two separate context
                    // values.
                    columns.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn,
                        context.CurrentTransaction.Number);
                }

                // One UPDATE per chunk of ids, each using the same SET values.
                CommandManager.Update(columns, whereExpressions, -1);
            }
        }

        /// <summary>
        /// Starts a new logical version for the specified instrument method items.
        /// </summary>
        /// <remarks>
        /// The calling code must have already inserted the physical version in the database.
        /// If no physical version exists for an instrument method item, the item's logical version stays
        /// untouched.
        /// </remarks>
        /// <param name="idsAndHashes">The unique identifiers and version hashes of the instrument method items.</param>
        /// <param name="context">The context to use for the versioning.</param>
        /// <param name="schemaVersion">The version of the DV schema.</param>
        public void AppendNextLogicalVersions(IDictionary<Guid, byte[]> idsAndHashes,
            SaveOperationContext context, Version schemaVersion)
        {
            if (idsAndHashes == null)
            {
                throw new ArgumentNullException("idsAndHashes");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // Items are handled one at a time with separate calls, not batched. For each id the
            // current logical version is invalidated before the next one is inserted with the
            // supplied hash.
            foreach (KeyValuePair<Guid, byte[]> item in idsAndHashes)
            {
                InvalidateCurrentLogicalVersion(item.Key, context);
                InsertNextLogicalVersion(item.Key, item.Value, context, schemaVersion);
            }
        }

        /// <summary>
        /// Replaces the temporary transaction number for a given parent id.
        /// </summary>
        /// <remarks>
        /// Note that using this function is only supported for order phase 2.
        /// </remarks>
        /// <param name="parentId">The parent id.</param>
        /// <param name="temp">The number of the temporary transaction to replace.</param>
        /// <param name="actual">The number of the actual transaction with which to replace the temporary one.</param>
        /// <exception cref="DuplicateItemKeyException">The parent id is already in the new transaction.</exception>
        /// <exception cref="DataAdapterException">An error occurred while accessing the data vault.</exception>
        public void ReplaceTemporarySiblingsTransaction(Guid parentId, long temp, long actual)
        {
            // UPDATE DV_VERSION
            // SET LastSiblingsTransaction = ?
            // WHERE LastSiblingsTransaction = ? AND ParentId = ?
            string commandText = string.Format(CultureInfo.InvariantCulture,
                "UPDATE {0} SET {1} = {3} WHERE {1} = {4} AND {2} = {5}",
                SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn),
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentIdColumn),
                "{0}", "{1}", "{2}");
            // The format above puts the placeholders {0}, {1} and {2} into the text, and the
            // parameters below follow that order: actual, temp, parentId. Swapping the first two
            // would write the temporary number instead of the actual one.
            CommandTypeConverters typeConverters = CommandManager.TypeConverters;
            List<CommandParameter> parameters = new List<CommandParameter>
            {
                new CommandParameter(typeConverters, "ACTUAL_TXN_NO", actual),
                new CommandParameter(typeConverters, "TEMP_TXN_NO", temp),
                new CommandParameter(typeConverters, "PARENT_ID", parentId)
            };
            // A duplicate-key error from the update becomes a DuplicateItemKeyException. Any other
            // error is rethrown with throw; so its stack trace is kept.
            try
            {
                CommandManager.Execute(commandText, parameters, -1);
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsDuplicateKey(ex))
                {
                    throw new DuplicateItemKeyException(ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Updates the last siblings transaction for the specified parent items.
        /// </summary>
        /// <param name="parentIds">The unique identifiers of the parent items.</param>
        /// <param name="context">The context to use for the versioning.</param>
        public void UpdateLastSiblingsTransaction(IEnumerable<Guid> parentIds, SaveOperationContext context)
        {
            if (parentIds == null)
            {
                throw new ArgumentNullException("parentIds");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Compute the maximum number of statements we can have per statement
            foreach (IEnumerable<Guid> chunk in parentIds.GetChunks(299))
            {
                IList<QueryExpression> whereClauses = new List<QueryExpression>();
                IEnumerable<object> parents = chunk.Cast<object>();
                // Parameter 0 limits the update to current versions, those whose invalidate number
                // is above CurrentVersionTransactionNumber. The IN list starts at 1, so 299 parent
                // ids plus this value make 300 WHERE parameters.
                whereClauses.Add(new ColumnOperatorValueExpression(Metadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn,
                    TransactionConstants.CurrentVersionTransactionNumber, ">", 0));
                whereClauses.Add(new ColumnOperatorInExpression(Metadata, DatabaseSchema.VersionParentIdColumn, "IN",
                    parents, 1));
                Dictionary<DataColumn, object> columns = new Dictionary<DataColumn, object>();
                // Every current child version of the listed parents gets the new transaction
                // number as its last siblings transaction.
                columns.Add(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, context.NewTransactionNumber);
                try
                {
                    // Duplicate-key errors are translated the same way as in
                    // ReplaceTemporarySiblingsTransaction, chunk by chunk.
                    CommandManager.Update(columns, whereClauses, -1);
                }
                catch (Exception ex)
                {
                    if (ExceptionHelper.IsDuplicateKey(ex))
                    {
                        throw new DuplicateItemKeyException(ex);
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves the version hashes for the specified items.
        /// </summary>
        /// <param name="items">The item data and version data of the items.</param>
        /// <param name="schemaVersion">The version of the DV schema.</param>
        public void SaveItemHashes(IList<KeyValuePair<ItemTransferData, VersionTransferData>> items,
            Version schemaVersion)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // Returns before any query when there is nothing to save.
            if (items.Count == 0)
            {
                return;
            }

            // Schemas older than VersionWithHashValues have no hash columns, so the call does
            // nothing.
            if (schemaVersion < SchemaVersions.VersionWithHashValues)
            {
                return;
            }

            // 100 items per chunk, because both IN lists below bind every id and a chunk therefore
            // uses 200 parameters.
            foreach (IEnumerable<KeyValuePair<ItemTransferData, VersionTransferData>> chunk in items.GetChunks(100))
            {
                List<KeyValuePair<ItemTransferData, VersionTransferData>> pairs
                    = chunk.ToList();
                // Ids are boxed to object because the IN expressions take a sequence of objects.
                List<object> itemIds = pairs.Select(pair => (object)pair.Key.Id).ToList();

                // The first two dictionaries hold each item's newest physical and newest logical
                // create numbers. physicalVersionCreateNumbersAll starts as a copy of the physical
                // one and in the end keeps only items with no logical version, or whose physical
                // version is at least as new as the logical one.
                Dictionary<Guid, long> physicalVersionCreateNumbers = new Dictionary<Guid, long>();
                Dictionary<Guid, long> logicalVersionCreateNumbers = new Dictionary<Guid, long>();
                Dictionary<Guid, long> physicalVersionCreateNumbersAll = new Dictionary<Guid, long>();

                // Query the existing version create transaction numbers from the database
                ColumnOperatorInExpression physicalIn
                    = new ColumnOperatorInExpression(Metadata, "PHY", DatabaseSchema.VersionItemIdColumn, "IN",
                        itemIds, 0);
                // The logical IN list is numbered from where the physical one ends, so both lists
                // can be bound in one command.
                ColumnOperatorInExpression logicalIn
                    = new ColumnOperatorInExpression(Metadata, "LOG", DatabaseSchema.LogicalVersionItemIdColumn, "IN",
                        itemIds, physicalIn.NextParameterOffset);

                // Format arguments in order: {0} alias PHY, {1} item id, {2} create number, {3}
                // version table, {4} IN text; then {5}–{9} the same for LOG and the logical
                // version table.
                List<string> versionArgs = new List<string>();
                versionArgs.Add("PHY");
                versionArgs.Add(SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionItemIdColumn, "PHY"));
                versionArgs.Add(SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionCreateTransactionNumberColumn,
                    "PHY"));
                versionArgs.Add(SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable));
                versionArgs.Add(physicalIn.GetExpressionText());
                versionArgs.Add("LOG");
                versionArgs.Add(SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LogicalVersionItemIdColumn, "LOG"));
                versionArgs.Add(SyntaxHelper.GetQualifiedColumnName(
                    DatabaseSchema.LogicalVersionCreateTransactionNumberColumn, "LOG"));
                versionArgs.Add(SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LogicalVersionTable));
                versionArgs.Add(logicalIn.GetExpressionText());
                object[] versionObjs = versionArgs.Cast<object>().ToArray();

                // PHY = physical version, LOG = logical version
                // We need the creation transaction numbers of all physical and all logical versions, but for each
                // of them we only want the latest version, grouped by item id. This query performs three actions:
                // 1) Get all physical versions, group them by item id
                // 2) Get all logical versions, group them by item id
                // 3) Whichever transaction matches last has the highest transaction number.
                //    For instance, if a physical version G has the latest transaction number out of all physical 
                //    versions, G will be the entry in the result set for item id H. The same applies to the logical
                //    versions, which will result in exactly two entries per item id. In the next step, all logical
                //    version transaction numbers lower than physical version transaction numbers will be ignored.
                string commandText = string.Format(CultureInfo.InvariantCulture, "SELECT {1}, MAX({2}), NULL FROM {3} {0} WHERE {4} "
                    + "GROUP BY {1} UNION ALL SELECT {6}, NULL, MAX({7}) FROM {8} {5} WHERE {9} GROUP BY {6}",
                    versionObjs);

                // Bound in the same order in which their texts appear in the query.
                List<QueryExpression> boundExpressions = new List<QueryExpression>();
                boundExpressions.Add(physicalIn);
                boundExpressions.Add(logicalIn);

                // The three result columns map by position to the SELECT list: item id, physical
                // MAX and logical MAX.
                List<DataColumn> resultColumns = new List<DataColumn>();
                resultColumns.Add(DatabaseSchema.VersionItemIdColumn);
                resultColumns.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
                resultColumns.Add(DatabaseSchema.LogicalVersionCreateTransactionNumberColumn);
                foreach (IDictionary<DataColumn, object> row in CommandManager.Select(commandText, boundExpressions,
                    resultColumns))
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.VersionItemIdColumn, typeof(Guid));
                    Guid itemId = (Guid)row[DatabaseSchema.VersionItemIdColumn];
                    // Each row comes from one branch, so only one of the two numbers is filled;
                    // the physical branch leaves the logical column NULL and the logical branch
                    // does the reverse. GROUP BY gives each item id at most once per branch, so
                    // the Add calls never see a duplicate.
                    object physicalObj = row[DatabaseSchema.VersionCreateTransactionNumberColumn];
                    object logicalObj = row[DatabaseSchema.LogicalVersionCreateTransactionNumberColumn];
                    if (physicalObj != null)
                    {
                        long txn = (long)physicalObj;
                        physicalVersionCreateNumbers.Add(itemId, txn);
                        physicalVersionCreateNumbersAll.Add(itemId, txn);
                    }
                    if (logicalObj != null)
                    {
                        long txn = (long)logicalObj;
                        logicalVersionCreateNumbers.Add(itemId, txn);
                    }
                }

                // Decides per item which table gets the version hash. With physical 40 and logical
                // 55, the logical row is newer and receives it. With physical 60 and logical 55,
                // the logical entry is dropped. Equal numbers count in favour of the physical
                // version.
                foreach (KeyValuePair<Guid, long> pair in physicalVersionCreateNumbers)
                {
                    Guid itemId = pair.Key;
                    long physicalTxn = pair.Value;

                    long logicalTxn;
                    if (logicalVersionCreateNumbers.TryGetValue(itemId, out logicalTxn))
                    {
                        // Logical version exists as well, see which create transaction number is higher
                        if (logicalTxn > physicalTxn)
                        {
                            // Removed so the physical version keeps only its data hash and the
                            // version hash goes to the logical row.
                            physicalVersionCreateNumbersAll.Remove(itemId);
                        }
                        else
                        {
                            // Removed so the logical update below skips this item; its newest
                            // physical version receives both the data hash and the version hash.
                            logicalVersionCreateNumbers.Remove(itemId);
                        }
                    }
                }

                // This should always be done
                UpdateHashValues(pairs, physicalVersionCreateNumbers, DatabaseSchema.VersionTable,
                    DatabaseSchema.VersionDataHashColumn, DatabaseSchema.VersionItemIdColumn,
                    DatabaseSchema.VersionCreateTransactionNumberColumn,
                    pair => pair.Value.DataHash);

                // This will only update the metadata hashes
                UpdateHashValues(pairs, physicalVersionCreateNumbersAll, DatabaseSchema.VersionTable,
                    DatabaseSchema.VersionItemHashColumn, DatabaseSchema.VersionItemIdColumn,
                    DatabaseSchema.VersionCreateTransactionNumberColumn,
                    pair => pair.Value.VersionHash);

                // This should only be done if no physical version exists
                UpdateHashValues(pairs, logicalVersionCreateNumbers, DatabaseSchema.LogicalVersionTable,
                    DatabaseSchema.LogicalVersionHashColumn, DatabaseSchema.LogicalVersionItemIdColumn,
                    DatabaseSchema.LogicalVersionCreateTransactionNumberColumn,
                    pair => pair.Value.VersionHash);

                // Also update the unversioned hashes (for containers)
                if (schemaVersion >= SchemaVersions.VersionWithUnversionedHashValues)
                {
                    // Item hashes go to the item table matched by id alone, with no transaction
                    // filter, for every pair in the chunk.
                    UpdateHashValues(pairs, DatabaseSchema.ItemTable,
                        DatabaseSchema.ItemHashColumn, DatabaseSchema.ItemIdColumn, pair => pair.Key.Hash);
                }
            }
        }

        /// <summary>
        /// Builds one SELECT per group of child types and joins them with UNION ALL. All rows are
        /// sorted by type, parent relation, ITEMORDER and name, and each row becomes a
        /// ChildTransferData.
        /// </summary>
        private ICollection<ChildTransferData> LoadCurrentChildrenImpl(Guid parentId,
            IEnumerable<ItemTypeId> childTypes, Version schemaVersion)
        {
            List<ChildTransferData> children = new List<ChildTransferData>();

            // Versioned branches compare against this number, so only versions created at or
            // before it and invalidated after it are returned.
            long versionTransactionNumber = TransactionConstants.CurrentVersionTransactionNumber;

            // We use two different queries for item types that are unordered versus types that are ordered
            List<ItemTypeId> orderedTypes = new List<ItemTypeId>();
            // The four lists split child types by IsOrdered and IsVersioned, and each non-empty
            // list becomes one SELECT. unorderedOrVersionedTypes receives the types that are
            // versioned and not ordered.
            List<ItemTypeId> versionedOrderedTypes = new List<ItemTypeId>();
            List<ItemTypeId> unorderedOrVersionedTypes = new List<ItemTypeId>();
            List<ItemTypeId> unorderedAndUnversionedTypes = new List<ItemTypeId>();
            ItemTypeInfo childInfo;
            foreach (ItemTypeId childType in childTypes)
            {
                childInfo = ItemTypeInfoCollection.Types[childType];
                if (childInfo.IsOrdered)
                {
                    if (childInfo.IsVersioned)
                    {
                        versionedOrderedTypes.Add(childType);
                    }
                    else
                    {
                        orderedTypes.Add(childType);
                    }
                }
                else if (childInfo.IsVersioned)
                {
                    unorderedOrVersionedTypes.Add(childType);
                }
                else
                {
                    unorderedAndUnversionedTypes.Add(childType);
                }
            }

            // Sort keys for the whole union. Unordered branches yield -1 as ITEMORDER, so within
            // one type and relation their rows end up sorted by name.
            OrderColumn[] orderColumns = new[] {
                new OrderColumn(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionTypeColumn), SortDirection.Ascending),
                new OrderColumn(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentRelationTypeColumn), SortDirection.Ascending),
                new OrderColumn(OrderAlias, SortDirection.Ascending),
                new OrderColumn(SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionNameColumn), SortDirection.Ascending) };
            // The branches get no ORDER BY of their own; only the appended clause sorts.
            OrderColumn[] noOrderColumns = new OrderColumn[0];

            // A running parameter number shared by all branches, since all their expressions are
            // bound to the one combined command.
            int offset = 0;

            string commandText = string.Empty;
            IEnumerable<DataColumn> columns;

            // Create columns for the queries
            IList<SelectExpression> unorderedColumns = CreateItemInfoColumns(false, schemaVersion);
            // The ordered and unordered column lists differ only in how ITEMORDER is produced,
            // which keeps the UNION ALL branches compatible column by column.
            IList<SelectExpression> orderedColumns = CreateItemInfoColumns(true, schemaVersion);

            List<QueryExpression> allQueryExpressions = new List<QueryExpression>();
            if (unorderedOrVersionedTypes.Count > 0)
            {
                IList<QueryExpression> queryExpressions = CreateLoadChildrenExpressions(offset, parentId,
                    unorderedOrVersionedTypes, versionTransactionNumber, true, false);
                // The offset is carried forward after each branch, so each SELECT's parameters are
                // numbered from where the previous one ended.
                offset = queryExpressions.Last().NextParameterOffset;
                string query = CommandManager.CreateSelectCommandText(queryExpressions, unorderedColumns, noOrderColumns, null);
                commandText = query;
                allQueryExpressions.AddRange(queryExpressions);
            }
            if (unorderedAndUnversionedTypes.Count > 0)
            {
                IList<QueryExpression> queryExpressions = CreateLoadChildrenExpressions(offset, parentId,
                    unorderedAndUnversionedTypes, versionTransactionNumber, false, false);
                offset = queryExpressions.Last().NextParameterOffset;
                string query = CommandManager.CreateSelectCommandText(queryExpressions, unorderedColumns, noOrderColumns, null);
                // Only the first non-empty branch goes in without a UNION ALL before it.
                if (commandText.Length > 0)
                {
                    commandText += UnionAll;
                }
                commandText += query;
                allQueryExpressions.AddRange(queryExpressions);
            }
            if (versionedOrderedTypes.Count > 0)
            {
                IList<QueryExpression> queryExpressions = CreateLoadChildrenExpressions(offset, parentId,
                    versionedOrderedTypes, versionTransactionNumber, true, true);
                offset = queryExpressions.Last().NextParameterOffset;
                string query = CommandManager.CreateSelectCommandText(queryExpressions, orderedColumns, noOrderColumns, null);
                if (commandText.Length > 0)
                {
                    commandText += UnionAll;
                }
                commandText += query;
                allQueryExpressions.AddRange(queryExpressions);
            }
            if (orderedTypes.Count > 0)
            {
                IList<QueryExpression> queryExpressions = CreateLoadChildrenExpressions(offset, parentId,
                    orderedTypes, versionTransactionNumber, false, true);
                // The last branch does not advance offset, since no expression is numbered after
                // it.
                string query = CommandManager.CreateSelectCommandText(queryExpressions, orderedColumns, noOrderColumns, null);
                if (commandText.Length > 0)
                {
                    commandText += UnionAll;
                }
                commandText += query;
                allQueryExpressions.AddRange(queryExpressions);
            }
            // With versioned unordered types and ordered unversioned types present, this gives
            // SELECT … UNION ALL SELECT … ORDER BY …, with parameters numbered on from one SELECT
            // to the next.
            commandText += OrderBy + CommandManager.CreateOrderByClause(orderColumns);
            // Result columns come from the ordered list. Their first DataColumns match the
            // unordered list, including the order column behind the alias.
            columns = orderedColumns.Select(col => col.Columns[0]);
            foreach (IDictionary<DataColumn, object> row in CommandManager.Select(commandText, allQueryExpressions,
                columns))
            {
                // Each expected column is checked against its type before the casts below.
                CommandManager.CheckResultColumn(row, DatabaseSchema.ItemIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionNameColumn, typeof(string));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionRelativeIdColumn, typeof(int));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionParentRelationTypeColumn, typeof(int));
                if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.VersionCopiedIdColumn, typeof(Guid));
                }
                // The int type column is cast straight to ItemTypeId, and the relation column to
                // ParentChildRelationType.
                ItemTypeId typeId = (ItemTypeId)row[DatabaseSchema.VersionTypeColumn];
                Guid id = (Guid)row[DatabaseSchema.ItemIdColumn];
                string name = (string)row[DatabaseSchema.VersionNameColumn];
                int relativeId = (int)row[DatabaseSchema.VersionRelativeIdColumn];
                ParentChildRelationType parentRelationType
                    = (ParentChildRelationType)row[DatabaseSchema.VersionParentRelationTypeColumn];
                Guid copiedId;
                if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
                {
                    copiedId = (Guid)row[DatabaseSchema.VersionCopiedIdColumn];
                }
                else
                {
                    // Before VersionWithCopiedId the column does not exist, so the copied id is
                    // derived from the relative id instead.
                    copiedId = CopiedIdConversions.RelativeId2CopiedId(relativeId);
                }
                ChildTransferData child = new ChildTransferData()
                {
                    Id = id,
                    Name = name,
                    ParentRelation = parentRelationType,
                    RelativeId = relativeId,
                    CopiedId = copiedId,
                    TypeId = typeId
                };
                children.Add(child);
            }
            return children;
        }

        /// <summary>
        /// Returns one branch's WHERE conditions with parameters numbered from parameterOffset.
        /// With offset 0, three types, versioned and ordered, the numbers are: parent id 0, types
        /// 1–3, version create 4, version invalidate 5, order create 6, order invalidate 7. The
        /// caller goes on from the last expression's NextParameterOffset.
        /// </summary>
        private IList<QueryExpression> CreateLoadChildrenExpressions(int parameterOffset,
            Guid parentId, ICollection<ItemTypeId> childTypes, 
            long versionTransactionNumber, bool versioned, bool ordered)
        {
            List<QueryExpression> queryExpressions = new List<QueryExpression>();

            queryExpressions.Add(new ColumnEqualsValueExpression(Metadata, DatabaseSchema.VersionParentIdColumn,
                parentId, parameterOffset++));

            IEnumerable<object> values = childTypes.Cast<object>();
            queryExpressions.Add(new ColumnOperatorInExpression(Metadata, DatabaseSchema.VersionTypeColumn,
                "IN", values, parameterOffset));
            // The IN list uses one parameter number per child type.
            parameterOffset += childTypes.Count;
            if (versioned)
            {
                queryExpressions.Add(new ColumnOperatorValueExpression(Metadata,
                    DatabaseSchema.VersionCreateTransactionNumberColumn, versionTransactionNumber,
                    "<=", parameterOffset++));
                queryExpressions.Add(new ColumnOperatorValueExpression(Metadata,
                    DatabaseSchema.VersionInvalidateTransactionNumberColumn, versionTransactionNumber,
                    ">", parameterOffset++));
                // Order-table validity filters are added only for versioned ordered types; the
                // unversioned ordered branch is filtered by parent and type alone.
                if (ordered)
                {
                    queryExpressions.Add(new ColumnOperatorValueExpression(Metadata,
                        DatabaseSchema.ItemOrderCreateTransactionNumberColumn, versionTransactionNumber,
                        "<=", parameterOffset++));
                    queryExpressions.Add(new ColumnOperatorValueExpression(Metadata,
                        DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, versionTransactionNumber,
                        ">", parameterOffset));
                }
            }
            return queryExpressions;
        }

        /// <summary>
        /// Builds the SELECT list used by every branch; the ordered flag changes only the final
        /// ITEMORDER column.
        /// </summary>
        private IList<SelectExpression> CreateItemInfoColumns(bool ordered, Version schemaVersion)
        {
            List<SelectExpression> selectExpressions = new List<SelectExpression>();
            // The item id column gets no alias, unlike the version columns, which are aliased with
            // their own quoted names.
            selectExpressions.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.ItemIdColumn, null));
            selectExpressions.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionRelativeIdColumn,
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionRelativeIdColumn)));
            selectExpressions.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionTypeColumn,
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionTypeColumn)));
            selectExpressions.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionNameColumn,
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionNameColumn)));
            selectExpressions.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionParentRelationTypeColumn,
                SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentRelationTypeColumn)));
            // Included only when the schema has the copied id column; LoadCurrentChildrenImpl
            // checks the same condition when reading rows.
            if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
            {
                selectExpressions.Add(new SelectExpression(SyntaxHelper, DatabaseSchema.VersionCopiedIdColumn,
                    SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionCopiedIdColumn)));
            }
            // Unordered branches select a literal -1, typed like the sequential number column,
            // under the same alias. Every branch then has the same column count and types.
            DataColumn orderColumn = DatabaseSchema.ItemOrderSequentialNumberColumn;
            SelectExpression orderSelectExpression;
            if (ordered)
            {
                // Ordered branches select the real sequential number under the ITEMORDER alias.
                orderSelectExpression = new SelectExpression(SyntaxHelper, orderColumn, OrderAlias);
            }
            else
            {
                // Use -1 as a dummy value
                orderSelectExpression = new SelectExpression(SyntaxHelper,
                    SyntaxHelper.GetQualifiedColumnName(orderColumn), "-1", orderColumn.DataType, OrderAlias);
            }
            selectExpressions.Add(orderSelectExpression);
            return selectExpressions;
        }

        /// <summary>
        /// Metadata and SyntaxHelper are read from the command manager on every access, not cached.
        /// </summary>
        private ConnectionMetadata Metadata
        {
            get { return CommandManager.ConnectionMetadata; }
        }

        private SqlSyntaxHelper SyntaxHelper
        {
            get { return Metadata.SyntaxHelper; }
        }

        /// <summary>
        /// Set once in the constructor and read by the three helper-storage properties below.
        /// </summary>
        private GeneralStorages GeneralStorages
        {
            get;
            set;
        }

        private ItemLinkStorage LinkStorage
        {
            get { return GeneralStorages.LinkStorage; }
        }

        private FieldStorage FieldStorage
        {
            get { return GeneralStorages.FieldStorage; }
        }

        private CustomValueStorage CustomValueStorage
        {
            get { return GeneralStorages.CustomValueStorage; }
        }

        /// <summary>
        /// Created in the constructor from the connection manager and used to recognise
        /// duplicate-key errors.
        /// </summary>
        private DataVaultExceptionHelper ExceptionHelper { get; set; }

        /// <summary>
        /// Given to each PerformanceTimer so that timings are tagged with the connection.
        /// </summary>
        private string ConnectionId
        {
            get { return CommandManager.ConnectionManager.ConnectionId; }
        }

        private static log4net.ILog PerformanceLog
        {
            get { return s_PerformanceLog; }
        }

        /// <summary>
        /// Writes one hash per pair as a batch of UPDATEs, each aimed at the row whose id and
        /// create transaction number both match. Pairs whose item id is missing from
        /// createTxnNumbers are skipped.
        /// </summary>
        private void UpdateHashValues(IEnumerable<KeyValuePair<ItemTransferData, VersionTransferData>> items,
            IDictionary<Guid, long> createTxnNumbers, DataTable table, DataColumn hashColumn,
            DataColumn idColumn, DataColumn txnColumn, Func<KeyValuePair<ItemTransferData, VersionTransferData>, byte[]> callback)
        {
            int parameterOffset = 0;
            List<KeyValuePair<DataColumn, object>> args = new List<KeyValuePair<DataColumn, object>>();

            // The six-brace groups come out of this first Format as {{{0}}}, which the per-row
            // Format turns into a numbered placeholder. For offsets 3–5 the row reads UPDATE T SET
            // H = {3} WHERE I = {4} AND C = {5}.
            string commandTemplate = string.Format(CultureInfo.InvariantCulture, "UPDATE {0} " +
                "SET {1} = {{{{{{0}}}}}} WHERE {2} = {{{{{{1}}}}}} AND {3} = {{{{{{2}}}}}}",
                SyntaxHelper.GetQualifiedTableName(table), SyntaxHelper.GetQuotedColumnName(hashColumn),
                SyntaxHelper.GetQuotedColumnName(idColumn), SyntaxHelper.GetQuotedColumnName(txnColumn));
            // The batch is BatchStatementBegin, then each UPDATE followed by
            // BatchStatementsDelimiter, then BatchStatementEnd.
            string batch = CommandManager.DatabaseAttributes.BatchStatementBegin;

            // Build a command with multiple update commands
            foreach (KeyValuePair<ItemTransferData, VersionTransferData> pair in items)
            {
                long txnNumber;
                if (createTxnNumbers.TryGetValue(pair.Key.Id, out txnNumber))
                {
                    string query = string.Format(CultureInfo.InvariantCulture,
                        commandTemplate, parameterOffset, parameterOffset + 1, parameterOffset + 2);
                    // The callback picks which hash of the pair is written, such as DataHash or
                    // VersionHash.
                    byte[] hash = callback.Invoke(pair);
                    // Arguments are added in placeholder order (hash, id, transaction number), so
                    // their positions match the numbers in the text.
                    args.Add(new KeyValuePair<DataColumn, object>(hashColumn, hash));
                    args.Add(new KeyValuePair<DataColumn, object>(idColumn, pair.Key.Id));
                    args.Add(new KeyValuePair<DataColumn, object>(txnColumn, txnNumber));
                    batch = batch + query + CommandManager.DatabaseAttributes.BatchStatementsDelimiter;
                    parameterOffset += 3;
                }
            }
            batch += CommandManager.DatabaseAttributes.BatchStatementEnd;
            // parameterOffset stays 0 when no pair matched, and then no command is sent.
            if (parameterOffset > 0)
            {
                CommandManager.Execute(batch, args);
            }
        }

        /// <summary>
        /// Same batch scheme without the transaction filter: every pair is written, matched by id
        /// only, with two placeholders per row.
        /// </summary>
        private void UpdateHashValues(IEnumerable<KeyValuePair<ItemTransferData, VersionTransferData>> items,
            DataTable table, DataColumn hashColumn, DataColumn idColumn,
            Func<KeyValuePair<ItemTransferData, VersionTransferData>, byte[]> callback)
        {
            int parameterOffset = 0;
            List<KeyValuePair<DataColumn, object>> args = new List<KeyValuePair<DataColumn, object>>();

            string commandTemplate = string.Format(CultureInfo.InvariantCulture, "UPDATE {0} " +
                "SET {1} = {{{{{{0}}}}}} WHERE {2} = {{{{{{1}}}}}}",
                SyntaxHelper.GetQualifiedTableName(table), SyntaxHelper.GetQuotedColumnName(hashColumn),
                SyntaxHelper.GetQuotedColumnName(idColumn));
            string batch = CommandManager.DatabaseAttributes.BatchStatementBegin;
            // Build a command with multiple update commands
            foreach (KeyValuePair<ItemTransferData, VersionTransferData> pair in items)
            {
                // Placeholders go up in steps of two: the first row uses {0} and {1}, the second
                // {2} and {3}.
                string query = string.Format(CultureInfo.InvariantCulture, commandTemplate, parameterOffset,
                    parameterOffset + 1);
                byte[] hash = callback.Invoke(pair);
                args.Add(new KeyValuePair<DataColumn, object>(hashColumn, hash));
                args.Add(new KeyValuePair<DataColumn, object>(idColumn, pair.Key.Id));
                batch = batch + query + CommandManager.DatabaseAttributes.BatchStatementsDelimiter;
                parameterOffset += 2;
            }
            batch += CommandManager.DatabaseAttributes.BatchStatementEnd;
            // Only an empty items sequence leaves the offset at 0 and skips execution.
            if (parameterOffset > 0)
            {
                CommandManager.Execute(batch, args);
            }
        }

        #endregion
    }
}
