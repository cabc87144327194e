/*
 * Reads and writes the items and versions of one item type in the database through a
 * CommandManager: it loads them, inserts them, updates them in place or as new versions, moves,
 * renames and deletes them. Derived storages describe their own tables by filling
 * ItemColumnBindings and VersionColumnBindings. The generic code turns those bindings into column
 * lists and value lists, pairs them by position and sends them as select, insert, update or delete
 * commands. Work on children goes to the storage of each child's type through TypeStorages, so
 * invalidation and recursive deletes walk the item tree across storages. Simple child items go
 * through SimpleItemStorages, and links, fields, custom values, audit trail and order go through
 * GeneralStorages. Versions are bounded by transaction numbers: a version is valid from its create
 * number up to, but not including, its invalidate number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Derived storages set ItemType, add bindings and override the virtual hooks; every public
    /// entry point validates its arguments before touching the database.
    /// </summary>
    internal abstract class DataItemStorage : ItemStorageBase
    {
        /// <summary>
        /// Static and shared by every derived storage; the logger name comes from this base type,
        /// so timings from all item types go to one performance log.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(DataItemStorage)));

        /// <summary>
        /// Identifies the handled type; it selects the type info (IsVersioned, ChildRelations,
        /// IsOrdered), labels performance timers and is passed to compatibility checks.
        /// </summary>
        public abstract ItemTypeId ItemType { get; }

        /// <summary>
        /// Each of the four extra dependencies is required, and a null throws ArgumentNullException
        /// before any property is set. Both binding lists start empty, so until a derived
        /// constructor adds bindings this type contributes no columns of its own to any statement.
        /// </summary>
        protected DataItemStorage(CommandManager commandManager, GeneralStorages generalStorages,
            DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages,
            VersionCompatibility compatibility)
            : base(commandManager, generalStorages)
        {
            if (itemStorages == null)
            {
                throw new ArgumentNullException("itemStorages");
            }
            if (generalStorages == null)
            {
                throw new ArgumentNullException("generalStorages");
            }
            if (simpleItemStorages == null)
            {
                throw new ArgumentNullException("simpleItemStorages");
            }
            if (compatibility == null)
            {
                throw new ArgumentNullException("compatibility");
            }

            GeneralStorages = generalStorages;
            DataItemStorages = itemStorages;
            SimpleItemStorages = simpleItemStorages;
            Compatibility = compatibility;
            ItemColumnBindings = new List<ColumnBinding>();
            VersionColumnBindings = new List<ColumnBinding>();
        }

        /// <summary>
        /// Loads the item row and the version valid at txnNo with a single select, then splits the
        /// result into an item and a version transfer object. Columns are requested in the order
        /// common item, type item, common version, type version. SelectFirst returns a
        /// column-to-value map, so the reads below look values up by column, not by position. For
        /// unversioned types only the item id is filtered, and the first matching row is used.
        /// </summary>
        public KeyValuePair<ItemTransferData, VersionTransferData> LoadItemData(
            Guid itemId, long txnNo, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            ItemTransferData itemData = CreateEmptyItemData();
            VersionTransferData versionData = CreateEmptyVersionTransferData();

            // The list is materialised so the three AddRange calls can append the remaining column
            // groups to it.
            List<DataColumn> columns = GetCommonItemColumns(schemaVersion).ToList();
            columns.AddRange(GetItemColumns(StatementTypes.Select, schemaVersion));
            columns.AddRange(GetCommonVersionColumns(schemaVersion));
            columns.AddRange(GetVersionColumns(StatementTypes.Select, schemaVersion));

            List<QueryExpression> conditions = new List<QueryExpression>
                {
                    new ColumnEqualsValueExpression(MetaData, DatabaseSchema.ItemIdColumn, itemId, 0)
                };

            // For versioned types the version must satisfy create <= txnNo < invalidate. Example:
            // txnNo 10 matches a version created at 5 and invalidated at 12, but not one created
            // at 12, nor one invalidated at 10.
            if (ItemTypeInfoCollection.Types[ItemType].IsVersioned)
            {
                conditions.Add(
                    new ColumnOperatorValueExpression(
                        MetaData,
                        DatabaseSchema.VersionCreateTransactionNumberColumn, txnNo, "<=",
                        1)); // 1 gives the operator higher priority compared to the following operator
                conditions.Add(
                    new ColumnOperatorValueExpression(
                        MetaData,
                        DatabaseSchema.VersionInvalidateTransactionNumberColumn, txnNo, ">",
                        2)); // 2 gives the operator higher priority compared to the equals operator
            }

            IDictionary<DataColumn, object> values =
                CommandManager.SelectFirst(conditions, columns);
            // No row means either that the item does not exist or that no version was valid at
            // txnNo; both cases surface as NoDataRowException carrying the item id.
            if (values == null)
            {
                throw new NoDataRowException(itemId);
            }

            itemData.Id = (Guid) values[DatabaseSchema.ItemIdColumn];
            itemData.CreateTransactionLogId =
                (Guid) values[DatabaseSchema.ItemCreateTransactionIdColumn];
            // Each optional column is read only when the schema is at least the version that
            // introduced it; for older schemas the field keeps whatever value the empty transfer
            // object was created with.
            if (schemaVersion >= SchemaVersions.VersionWithElectronicReport)
            {
                itemData.ChildInfo = (string) values[DatabaseSchema.ChildInfoColumn];
            }
            if (schemaVersion >= SchemaVersions.VersionWithUnversionedHashValues)
            {
                itemData.Hash = (byte[]) values[DatabaseSchema.ItemHashColumn];
            }
            if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
            {
                itemData.LastUpdateTransactionLogId =
                    (Guid) values[DatabaseSchema.ItemLastUpdateTransactionIdColumn];
            }
            if (schemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
            {
                itemData.AdditionalData =
                    (byte[]) values[DatabaseSchema.ItemUnversionedAdditionalDataColumn];
            }
            if (schemaVersion >= SchemaVersions.VersionWithCacheData)
            {
                itemData.CacheData = (byte[]) values[DatabaseSchema.CacheDataColumn];
            }

            // The version id and both transaction numbers are read for every schema; only the
            // transaction log ids depend on the refactored-columns schema version.
            versionData.VersionId = (Guid) values[DatabaseSchema.VersionIdColumn];
            if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
            {
                versionData.CreateTransactionLogId =
                    (Guid) values[DatabaseSchema.VersionCreateTransactionIdColumn];
                versionData.InvalidateTransactionLogId =
                    (Guid) values[DatabaseSchema.VersionInvalidateTransactionIdColumn];
            }
            versionData.CreateTransactionNumber =
                (long) values[DatabaseSchema.VersionCreateTransactionNumberColumn];
            versionData.InvalidateTransactionNumber =
                (long) values[DatabaseSchema.VersionInvalidateTransactionNumberColumn];
            // The 70-suffixed properties receive the same create and invalidate numbers as the
            // plain ones, so both pairs carry the loaded values.
            versionData.CreateTransactionNumber70 = versionData.CreateTransactionNumber;
            versionData.InvalidateTransactionNumber70 = versionData.InvalidateTransactionNumber;
            // Type, parent, relation and relative id live in the version row, so they describe the
            // item as placed by the loaded version, not necessarily by the newest one.
            itemData.TypeId = (ItemTypeId) values[DatabaseSchema.VersionTypeColumn];
            itemData.ParentId = (Guid) values[DatabaseSchema.VersionParentIdColumn];
            itemData.ParentRelation =
                (ParentChildRelationType) values[DatabaseSchema.VersionParentRelationTypeColumn];
            // The copied id is read from VersionWithCopiedId onward. MoveRenameVersion writes the
            // column from that version onward as well (>=).
            if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
            {
                itemData.CopiedId = (Guid) values[DatabaseSchema.VersionCopiedIdColumn];
            }
            itemData.RelativeId = (int) values[DatabaseSchema.VersionRelativeIdColumn];
            versionData.Name = (string) values[DatabaseSchema.VersionNameColumn];
            if (schemaVersion >= SchemaVersions.VersionWithTypeVersion)
            {
                // The type version is stored as text and parsed with System.Version; text that is
                // not in major.minor[.build[.revision]] form makes the constructor throw.
                versionData.TypeVersion =
                    new Version((string) values[DatabaseSchema.VersionTypeVersionColumn]);
            }
            if (schemaVersion >= SchemaVersions.VersionWithGeneralComment)
            {
                versionData.Comment = (string) values[DatabaseSchema.VersionCommentColumn];
            }
            versionData.DisplaySettings = (byte[]) values[DatabaseSchema.VersionDisplaySettingsColumn];
            if (schemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
            {
                versionData.ExtensibleData =
                    (byte[]) values[DatabaseSchema.VersionExtensionDataColumn];
            }
            if (schemaVersion >= SchemaVersions.VersionWithHashValues)
            {
                versionData.DataHash = (byte[]) values[DatabaseSchema.VersionDataHashColumn];
                versionData.VersionHash = (byte[]) values[DatabaseSchema.VersionItemHashColumn];
            }
            // Type-specific fields are filled last from the same map, through the bindings marked
            // for Select and used by the given schema.
            SetItemValues(itemData, values, StatementTypes.Select, schemaVersion);
            SetVersionValues(versionData, values, StatementTypes.Select, schemaVersion);

            return new KeyValuePair<ItemTransferData, VersionTransferData>(itemData, versionData);
        }

        /// <summary>
        /// Only validates its three arguments; derived storages override it to prepare their own
        /// inserts.
        /// </summary>
        public virtual void PreInsertItems
            (IList<ItemTransferData> items, SaveOperationContext context, Version schemaVersion)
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
        }

        /// <summary>
        /// Inserts each item's row into this type's own item tables, one command per item, with
        /// every key column set to the item id. The versions dictionary is only checked for null
        /// here. When the Insert bindings yield no columns there are no tables and no key columns,
        /// so nothing is written.
        /// </summary>
        public virtual void InsertItemsSpecial(IList<ItemTransferData> items,
            Dictionary<Guid, IList<VersionTransferData>> versions, Version schemaVersion)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // to limit the required data volume, only a single table is inserted by this command
            ItemTransferData sampleData = items.FirstOrDefault();
            // The first item's type only labels the performance timer; an empty list gives None,
            // and the loop then runs zero times.
            ItemTypeId dominatingType = ItemTypeId.None;
            if (sampleData != null)
            {
                dominatingType = sampleData.TypeId;
            }
            List<DataColumn> columns
                = GetItemColumns(StatementTypes.Insert, schemaVersion).ToList();
            // One key column per distinct table (its first primary-key column), placed ahead of
            // the data columns so the insert text and the value list start with the same keys.
            IList<DataColumn> keyColumns = GetKeyColumns(columns).ToList();
            List<DataColumn> allColumns = new List<DataColumn>(keyColumns);
            allColumns.AddRange(columns);
            // The command text is built once with parameter offset 0 and reused for every item;
            // only the parameter values differ between executions.
            string commandText = CommandManager.CreateInsertCommandText(allColumns, 0);
            if (keyColumns.Count > 0)
            {
                using (PerformanceTimer timer = new PerformanceTimer(
                    "InsertItemsSpecial." + dominatingType, items.Count,
                    ConnectionId, PerformanceLog))
                {
                    foreach (ItemTransferData item in items)
                    {
                        List<object> values = new List<object>();
                        // Every key column gets the item id; with two tables the list starts [id,
                        // id] followed by the Insert-bound data values.
                        values.AddRange(keyColumns.Select(column => (object)item.Id));
                        values.AddRange(GetItemValues(item, StatementTypes.Insert, schemaVersion));

                        List<KeyValuePair<DataColumn, object>> parameters
                            = new List<KeyValuePair<DataColumn, object>>();
                        // Columns and values are paired by position. Fewer values than columns
                        // throws DataAdapterException, while surplus values are ignored because
                        // the loop is driven by the column list.
                        using (IEnumerator<object> valueEnumerator = values.GetEnumerator())
                        {
                            foreach (DataColumn column in allColumns)
                            {
                                if (!valueEnumerator.MoveNext())
                                {
                                    throw new DataAdapterException(InvalidValueCount);
                                }
                                object value = valueEnumerator.Current;
                                parameters.Add(new KeyValuePair<DataColumn, object>(column, value));
                            }
                        }

                        CommandManager.Execute(commandText, parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the given versions into this type's own version tables in batched commands, one
        /// batch per chunk of versions. Each version contributes its version id for every key
        /// column, followed by its Insert-bound values.
        /// </summary>
        public virtual void InsertVersionsSpecial(IList<VersionTransferData> versions,
            Version schemaVersion)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            using (PerformanceTimer timer =
                new PerformanceTimer(
                    "InsertVersionsSpecial." + ItemType,
                    versions.Count, ConnectionId, PerformanceLog))
            {
                List<DataColumn> columns
                    = GetVersionColumns(StatementTypes.Insert, schemaVersion).ToList();
                IList<DataColumn> keyColumns = GetVersionKeyColumns(columns).ToList();
                List<DataColumn> allColumns = new List<DataColumn>(keyColumns);
                allColumns.AddRange(columns);

                // With no Insert-bound version columns there is no table to write, and the
                // division below is never reached with a zero column count.
                if (keyColumns.Count > 0)
                {
                    // if there are too many versions directly updated here, the database server may run
                    // out of transaction log space if the execution is an atomic operation 
                    // Thus we have to use chunks
                    foreach (IEnumerable<VersionTransferData> chunk
                        in ChunkEnumerator.GetChunks(versions, 300/allColumns.Count))
                    {
                        var allCommands
                            = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
                        // Offsets give each version's parameters their own range inside the shared
                        // batch: with 10 values per version they start at 0, 10, 20 and so on.
                        int parameterOffset = 0;
                        foreach (VersionTransferData version in chunk)
                        {
                            List<object> values = new List<object>();
                            values.AddRange(keyColumns.Select(column => (object) version.VersionId));
                            values.AddRange(GetVersionValues(version,
                                StatementTypes.Insert, schemaVersion));

                            List<KeyValuePair<DataColumn, object>> parameters
                                = new List<KeyValuePair<DataColumn, object>>();
                            using (IEnumerator<object> valueEnumerator = values.GetEnumerator())
                            {
                                foreach (DataColumn column in allColumns)
                                {
                                    if (!valueEnumerator.MoveNext())
                                    {
                                        throw new DataAdapterException(InvalidValueCount);
                                    }
                                    object value = valueEnumerator.Current;
                                    parameters.Add(new KeyValuePair<DataColumn, object>(column, value));
                                }
                            }

                            // The parameters may be split into several sets, one for each insert
                            // text that CreateInsertCommandTexts returns for the same offset. Sets
                            // and texts are paired in order, and running out of sets throws
                            // DataAdapterException.
                            var parameterSets
                                = CommandManager.GetParameterCollectionsFromColumnValues(parameters, parameterOffset);
                            IEnumerator<IEnumerable<CommandParameter>> parameterSetEnumerator
                                = parameterSets.GetEnumerator();
                            var commandTexts
                                = CommandManager.CreateInsertCommandTexts(allColumns, parameterOffset);
                            foreach (string commandText in commandTexts)
                            {
                                if (!parameterSetEnumerator.MoveNext())
                                {
                                    throw new DataAdapterException(InvalidValueCount);
                                }
                                IEnumerable<CommandParameter> parameterSet
                                    = parameterSetEnumerator.Current;
                                allCommands.Add(
                                    new KeyValuePair
                                    <string, IEnumerable<CommandParameter>>(commandText, parameterSet));
                            }

                            // Advances by this version's value count so that the next version's
                            // parameters start after the current ones.
                            parameterOffset += values.Count;
                        }

                        // All statements of the chunk are combined and executed as one command.
                        KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand =
                            CommandManager.CreateBatchCommand(allCommands);
                        CommandManager.Execute(batchCommand.Key,
                            batchCommand.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the simple-item versions of all given versions, grouped by simple item type,
        /// and hands each group to that type's SimpleItemStorage in one call. Versions whose
        /// SimpleItems is null are skipped, and types without a registered storage are ignored
        /// without error.
        /// </summary>
        public void InsertSimpleVersionsSpecial(IList<VersionTransferData> versions,
            Version schemaVersion)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            Dictionary<ItemTypeId, List<SimpleVersionTransferData>> simpleVersions
                = new Dictionary<ItemTypeId, List<SimpleVersionTransferData>>();
            foreach (VersionTransferData version in versions)
            {
                if (version.SimpleItems != null)
                {
                    foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair
                        in version.SimpleItems)
                    {
                        ItemTypeId typeId = pair.Key;
                        List<SimpleVersionTransferData> typedVersions;
                        // Grouping means a type that occurs under many versions is inserted with a
                        // single call; three versions with two entries of one type each give one
                        // list of six.
                        if (!simpleVersions.TryGetValue(typeId, out typedVersions))
                        {
                            typedVersions = new List<SimpleVersionTransferData>();
                            simpleVersions.Add(typeId, typedVersions);
                        }
                        typedVersions.AddRange(pair.Value);
                    }
                }
            }

            foreach (KeyValuePair<ItemTypeId, List<SimpleVersionTransferData>> pair
                in simpleVersions)
            {
                ItemTypeId typeId = pair.Key;
                if (SimpleItemStorages.TypeStorages.Contains(typeId))
                {
                    SimpleItemStorage simpleStorage
                        = SimpleItemStorages.TypeStorages[typeId];
                    simpleStorage.InsertVersionsSpecial(pair.Value, schemaVersion);
                }
            }
        }

        /// <summary>
        /// Applies an update, move, rename or renumber to one item, choosing between rewriting the
        /// current version in place and invalidating it, then inserting a new version. The choice
        /// depends on whether the type is versioned, whether the item has a versioned ancestor,
        /// whether versioning is enabled in the context, and on the option flags. Several flags can
        /// apply in the same call, and each is handled by its own block in turn.
        /// </summary>
        public virtual void UpdateMoveRename(ItemTransferData item, VersionTransferData version,
            ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            bool isVersioned = ItemTypeCollection.KnownTypes[item.TypeId].IsVersioned;
            // The unique name is computed once and written into every version row that a move or
            // rename touches.
            string uniqueName = GetUniqueName(item, version);

            if (isVersioned
                && context.ApplicationHint !=
                   ApplicationHint.InstrumentController) // Support unversioned moves for the controller as hackaround for versioned items
            {
                if (options.HasVersionedAncestor)
                {
                    if (context.VersioningEnabled)
                    {
                        // A rename that should affect the whole history rewrites name, parent and
                        // position in every existing version row instead of creating a new
                        // version.
                        if (options.Rename
                            && options.RenamingAffectsAllVersions)
                        {
                            MoveRenameAllVersions(
                                item.Id, item.ParentId, item.RelativeId, item.CopiedId,
                                version.Name, uniqueName, options,
                                context, schemaVersion);
                        }

                        // ForceUnversionedUpdate overwrites the current version in place even
                        // though versioning is enabled.
                        if (options.Update &&
                            options.ForceUnversionedUpdate)
                        {
                            UpdateCurrentVersion(item, version, context, schemaVersion);
                        }
                        // && binds tighter than ||, so this reads as (update without force) or
                        // (rename of the current version only). Either case closes the current
                        // physical and logical version, inserts a complete new version and opens
                        // the next logical version, keeping the old one as history.
                        if (options.Update && !options.ForceUnversionedUpdate
                            || options.Rename && !options.RenamingAffectsAllVersions)
                        {
                            InvalidateCurrentPhysicalVersion(item.Id, context, schemaVersion);
                            InvalidateCurrentLogicalVersion(item.Id, context);
                            InsertVersionComplete(item, version, context, schemaVersion);
                            InsertNextLogicalVersion(item.Id, null, context, schemaVersion);
                        }

                        // An update rewrites the item row, as a logical update unless
                        // DoNotChangeLastUpdate is set; a pure rename or renumber only records the
                        // last update, which is logical unless the rename is flagged as not
                        // logical.
                        if (options.Update)
                        {
                            UpdateItem(item, version, context,
                                       !options.DoNotChangeLastUpdate,
                                       schemaVersion);
                        }
                        else if (options.Rename || options.Renumber)
                        {
                            bool isLogicalUpdate =
                                (options.Rename && !options.RenamingIsNotLogicalUpdate) ||
                                options.Renumber;
                            CommonStorage.SetLastItemUpdate(new[] { item.Id }, context, isLogicalUpdate, true);
                        }
                    }
                    else
                    {
                        // this is an update, rename or order update within a container with versioned items (example project)

                        // check if versioning was disabled since then
                        Guid topmostVersionedAncestor
                            = ItemInfoTools.GetTopmostVersionedAncestor(item.Id, ItemType);
                        // Compares the topmost versioned ancestor's latest logical version
                        // transaction with the creation of the item's current version. Example: a
                        // last logical transaction of 20 against a current version created at 15
                        // means a logical version was taken since then, so the old state must be
                        // kept; a current version created at 25 may be changed in place.
                        long lastLogicalVersion
                            = ItemInfoTools.GetLastLogicalVersionTransaction(
                                topmostVersionedAncestor);
                        VersionRecord oldVersion =
                            ItemInfoTools.GetCurrentVersion(item.Id, schemaVersion);
                        if (lastLogicalVersion > oldVersion.CreateTransactionNumber)
                        {
                            // in the meantime, versions were created, so we have to change the implementation
                            InvalidateCurrentPhysicalVersion
                                (item.Id, context, schemaVersion);
                            // Unlike the versioning-enabled path, only the physical version is
                            // replaced here; no logical version is closed or opened.
                            InsertVersionComplete(item, version, context, schemaVersion);

                            if (options.Update)
                            {
                                UpdateItem(item, version, context,
                                           !options.DoNotChangeLastUpdate,
                                           schemaVersion);
                            }
                            else if (options.Rename)
                            {
                                // A rename in this path always counts as a logical update,
                                // whatever the rename flags say.
                                CommonStorage.SetLastItemUpdate(new[] { item.Id }, context, true, true);
                            }
                        }
                        else
                        {
                            if (options.Update)
                            {
                                UpdateCurrentVersion(item, version, context, schemaVersion);
                            }

                            if (options.Rename)
                            {
                                // Only the current version row (oldVersion) is moved or renamed
                                // here, not the older versions of the item.
                                MoveRenameVersion(oldVersion.VersionId,
                                                  item.ParentId, item.RelativeId, item.CopiedId,
                                                  version.Name, uniqueName, options,
                                                  context, schemaVersion);
                            }

                            if (options.Update)
                            {
                                UpdateItem(item, version, context,
                                           !options.DoNotChangeLastUpdate,
                                           schemaVersion);
                            }
                            else if (options.Rename)
                            {
                                CommonStorage.SetLastItemUpdate(new[] { item.Id }, context, true, true);
                            }
                        }
                    }
                }
                else
                {
                    // assuming no copy operations

                    if (options.Move || options.Rename)
                    {
                        // Without a versioned ancestor a move or rename rewrites every version
                        // row, so the whole history follows the new location and name.
                        MoveRenameAllVersions(
                            item.Id, item.ParentId, item.RelativeId, item.CopiedId,
                            version.Name, uniqueName, options,
                            context, schemaVersion);

                        if (!options.Update)
                        {
                            // When an update follows, UpdateItem records the change instead;
                            // otherwise a rename counts as logical unless DoNotChangeLastUpdate is
                            // set, and a pure move does not count as logical.
                            bool isLogicalUpdate =
                                options.Rename && !options.DoNotChangeLastUpdate;
                            CommonStorage.SetLastItemUpdate(new[] { item.Id }, context, isLogicalUpdate, true);
                        }
                    }

                    if (options.Update)
                    {
                        // With versioning on and no force flag the update creates a new version;
                        // otherwise the current version row is overwritten.
                        if (context.VersioningEnabled && !options.ForceUnversionedUpdate)
                        {
                            InvalidateCurrentPhysicalVersion(item.Id, context, schemaVersion);
                            InvalidateCurrentLogicalVersion(item.Id, context);
                            InsertVersionComplete(item, version, context, schemaVersion);
                            InsertNextLogicalVersion(item.Id, null, context, schemaVersion);
                        }
                        else
                        {
                            UpdateCurrentVersion(item, version, context, schemaVersion);
                        }

                        UpdateItem(item, version, context,
                                   !options.DoNotChangeLastUpdate,
                                   schemaVersion);
                    }

                    // Renumber does not support this case
                }
            }
            else
            {
                // Unversioned types, and versioned ones under the instrument-controller hint, are
                // changed in place: the update rewrites the current version and the item, and a
                // move or rename rewrites all versions.
                if (options.Update)
                {
                    UpdateCurrentVersion(item, version, context, schemaVersion);
                    UpdateItem(item, version, context,
                               !options.DoNotChangeLastUpdate,
                               schemaVersion);
                }
                if (options.Rename || options.Move)
                {
                    MoveRenameAllVersions(
                        item.Id, item.ParentId, item.RelativeId, item.CopiedId,
                        version.Name, uniqueName, options,
                        context, schemaVersion);

                    if (!options.Update)
                    {
                        // A rename or renumber counts as a logical update here, while a pure move
                        // does not.
                        CommonStorage.SetLastItemUpdate(new[] { item.Id }, context, options.Rename || options.Renumber, true);
                    }
                }
                // Renumber is rejected only at this point, after any update, move or rename above
                // has already been issued.
                if (options.Renumber)
                {
                    throw new NotSupportedException("Re-ordering of not versioned items is not supported.");
                }
            }
        }

        /// <summary>
        /// Deletes an item and its descendants and returns the raw files that the deleted data
        /// used. Versioned items with versioning active are only invalidated, which keeps all rows
        /// and returns nothing. In the other cases rows are removed physically, recursively across
        /// the storages of the child types.
        /// </summary>
        public virtual IEnumerable<RawFileIdentity> DeleteItem(ItemTransferData item,
            VersionTransferData version, ItemTransactionOptions options,
            SaveOperationContext context, Version schemaVersion, ApplicationHint applicationHint)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            IEnumerable<RawFileIdentity> usedRawData = new List<RawFileIdentity>();

            // The last entry of the list is treated as the current version; an item without
            // versions yields the empty result.
            IList<VersionRecord> versions
                = ItemInfoTools.GetVersions(item.Id, schemaVersion);
            if (versions.Count == 0)
            {
                return usedRawData;
            }
            VersionRecord currentVersion = versions[versions.Count - 1];
            // A current version whose invalidate number is at or below the current-version
            // constant is treated as already deleted, and nothing further is done.
            if (currentVersion.InvalidateTransactionNumber <=
                TransactionConstants.CurrentVersionTransactionNumber)
            {
                // already deleted
                return usedRawData;
            }

            IList<CopiedItemPath> rawDataToKeep;
            // TryGetValue leaves rawDataToKeep null when the context lists nothing for this item;
            // DeleteAllVersionsRecursively treats null like an empty list.
            context.RawDataItemsToKeep.TryGetValue(item.Id, out rawDataToKeep);

            // Versioning is decided here by this storage's ItemType, whereas UpdateMoveRename
            // looks up the item's TypeId.
            bool isVersioned = ItemTypeCollection.KnownTypes[ItemType].IsVersioned;
            if (isVersioned)
            {
                // Without a versioned ancestor everything below the item is deleted physically and
                // by type, the same way as for unversioned types.
                if (options.HasVersionedAncestor)
                {
                    if (context.VersioningEnabled)
                    {
                        // Invalidation keeps every row, so no raw files are reported as unused
                        // from this branch.
                        InvalidateVersionRecursively
                            (item.Id, context, schemaVersion, applicationHint);
                    }
                    else
                    {
                        // this is a delete within a container with versioned items (example project)

                        // check if versioning was disabled since then
                        Guid topmostVersionedAncestor
                            = ItemInfoTools.GetTopmostVersionedAncestor(item.Id, ItemType);
                        long lastLogicalVersion
                            = ItemInfoTools.GetLastLogicalVersionTransaction(
                                topmostVersionedAncestor);
                        // Same check as in UpdateMoveRename: a logical version taken after the
                        // current version was created forces invalidation. Otherwise the current
                        // version and the child versions belonging only to it are deleted
                        // physically.
                        if (lastLogicalVersion > currentVersion.CreateTransactionNumber)
                        {
                            // in the meantime, versions were created, so we have to change the implementation
                            InvalidateVersionRecursively
                                (item.Id, context, schemaVersion, applicationHint);
                        }
                        else
                        {
                            // all items have been created and will be deleted in the same operation
                            // never delete raw file data for these items
                            usedRawData = DeleteVersionRecursively
                                (versions, CopiedItemPath.Empty, version.Name,
                                 context, rawDataToKeep, schemaVersion, applicationHint);
                        }
                    }
                }
                else
                {
                    // assuming no copy operations
                    usedRawData = DeleteAllVersionsRecursivelyByContainer
                        (new ItemRecord(item), version.Name,
                         rawDataToKeep, context.Attempt, schemaVersion, applicationHint);
                }
            }
            else
            {
                // the target type is unversioned
                // by definition, there is only a single version of this item
                usedRawData = DeleteAllVersionsRecursivelyByContainer
                    (new ItemRecord(item), version.Name,
                     rawDataToKeep, context.Attempt, schemaVersion, applicationHint);
            }

            // The result is the empty list unless one of the physical delete paths ran.
            return usedRawData;
        }


        /// <summary>
        /// Passed to the performance timers so that timings can be attributed to a connection.
        /// </summary>
        protected string ConnectionId
        {
            get
            {
                return CommandManager.ConnectionManager.ConnectionId;
            }
        }

        protected static ILog PerformanceLog
        {
            get
            {
                return s_PerformanceLog;
            }
        }

        protected SqlSyntaxHelper SyntaxHelper
        {
            get
            {
                return MetaData.SyntaxHelper;
            }
        }

        protected DatabaseAttributes DatabaseAttributes
        {
            get
            {
                return MetaData.DatabaseAttributes;
            }
        }

        /// <summary>
        /// Factory hooks: derived storages can return subclasses, which LoadItemData then fills,
        /// including extra fields set through their bindings.
        /// </summary>
        protected virtual ItemTransferData CreateEmptyItemData()
        {
            return new ItemTransferData();
        }

        protected virtual VersionTransferData CreateEmptyVersionTransferData()
        {
            return new VersionTransferData();
        }


        /// <summary>
        /// Bindings for this type's own item columns. Derived classes add entries, and the lists of
        /// columns, values and row reads are all filtered from them per statement type and schema.
        /// </summary>
        protected IList<ColumnBinding> ItemColumnBindings { get; private set; }

        /// <summary>
        /// Version-level counterpart of ItemColumnBindings, used for version inserts, updates,
        /// selects and deletes.
        /// </summary>
        protected IList<ColumnBinding> VersionColumnBindings { get; private set; }

        /// <summary>
        /// Per-type storages for simple child items; a non-empty collection makes HasSimpleChildren
        /// true.
        /// </summary>
        protected SimpleItemStorages SimpleItemStorages { get; private set; }


        /// <summary>
        /// Returns values in binding order, so they line up with GetItemColumns for the same
        /// statement type and schema.
        /// </summary>
        protected virtual IEnumerable<object> GetItemValues(ItemTransferData item, 
            StatementTypes statementType, Version schemaVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            return GetBoundValues(item, ItemColumnBindings, statementType, schemaVersion);
        }


        /// <summary>
        /// Values for the common item columns of an update, in the order UpdateItem pairs them with
        /// GetCommonItemColumnsForUpdate. The order is the last-update log id (only for logical
        /// updates), the new transaction number, the current transaction number, then the
        /// schema-gated additional data and cache data. Example: a non-logical update on the newest
        /// schema yields four values, a logical one five.
        /// </summary>
        protected IEnumerable<object> GetCommonItemValuesForUpdate(ItemTransferData item,
            SaveOperationContext context, bool isLogicalUpdate, Version schemaVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            List<object> values = new List<object>();
            if (isLogicalUpdate)
            {
                // TD-59490 - need this transaction ID for certain operations which are not to update 
                // the last-update-transaction, but a new transaction log entry is still required

                values.Add(item.LastUpdateTransactionLogId);
            }
            values.Add(context.NewTransactionNumber);
            values.Add(context.CurrentTransaction.Number);
            if (schemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
            {
                values.Add(item.AdditionalData);
            }
            if (schemaVersion >= SchemaVersions.VersionWithCacheData)
            {
                values.Add(item.CacheData);
            }

            return values;
        }


        /// <summary>
        /// Has no null checks of its own; the shared binding helper reads the values.
        /// </summary>
        protected virtual IEnumerable<object> GetVersionValues(VersionTransferData version, 
            StatementTypes statementType, Version schemaVersion)
        {
            return GetBoundValues(version, VersionColumnBindings, statementType, schemaVersion);
        }


        /// <summary>
        /// Copies the values of a selected row into the item for every binding that matches the
        /// statement type and is used by the schema.
        /// </summary>
        protected void SetItemValues(ItemTransferData item, 
            IDictionary<DataColumn, object> values, StatementTypes statementType, 
            Version schemaVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            SetBoundValues(item, ItemColumnBindings, values, statementType, schemaVersion);
        }


        /// <summary>
        /// Version-level counterpart of SetItemValues.
        /// </summary>
        protected void SetVersionValues(VersionTransferData version,
                                        IDictionary<DataColumn, object> values, StatementTypes statementType,
                                        Version schemaVersion)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            SetBoundValues(version, VersionColumnBindings, values, statementType, schemaVersion);
        }


        /// <summary>
        /// Copies insert-only version fields from the item's last stored version into a version
        /// that is about to be inserted, so fields that updates never write keep their earlier
        /// values.
        /// </summary>
        protected void SetImmutableValuesFromLastVersion(VersionTransferData version,
            Version schemaVersion)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            List<DataColumn> columns = new List<DataColumn>();
            // A binding qualifies only when its flags include Insert but not Update; Insert alone
            // qualifies, Insert|Update does not. Its columns are taken only if every one of them
            // exists in the schema.
            foreach (ColumnBinding binding in VersionColumnBindings)
            {
                // the factory values are bound to either insert, update or are combined columns
                if ((binding.StatementTypes & StatementTypes.Update) == 0 &&
                    (binding.StatementTypes & StatementTypes.Insert) != 0)
                {
                    bool isColumnSet = true;
                    List<DataColumn> boundColumns
                        = binding.GetColumns(schemaVersion).ToList();
                    foreach (DataColumn column in boundColumns)
                    {
                        if (!DatabaseSchema.IsUsedBySchema(column, schemaVersion))
                        {
                            isColumnSet = false;
                            break;
                        }
                    }
                    if (isColumnSet)
                    {
                        columns.AddRange(boundColumns);
                    }
                }
            }
            // With no qualifying columns no query is issued and the version is left unchanged.
            if (columns.Count > 0)
            {
                // Reads the row of the item's last version by version id; a missing row throws
                // NoDataRowException.
                Guid id = ItemInfoTools.GetLastVersion(version.ItemId, schemaVersion).VersionId;
                IList<QueryExpression> conditions = new List<QueryExpression>
                    {
                        new ColumnEqualsValueExpression(MetaData, DatabaseSchema.VersionIdColumn, id, 0)
                    };
                IDictionary<DataColumn, object> values
                    = CommandManager.SelectFirst(conditions, columns);
                if (values == null)
                {
                    throw new NoDataRowException();
                }

                // The values are applied through the Insert-flagged bindings, matching how the
                // columns were chosen above.
                SetVersionValues(version, values, StatementTypes.Insert, schemaVersion);
            }
        }


        /// <summary>
        /// Columns of this type's item tables for the statement type; any binding with a column
        /// absent from the schema is skipped as a whole.
        /// </summary>
        protected virtual IEnumerable<DataColumn> GetItemColumns(StatementTypes statementType, 
            Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            return GetBoundColumns(ItemColumnBindings, statementType, schemaVersion);
        }


        protected virtual IEnumerable<DataColumn> GetVersionColumns
            (StatementTypes statementType, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            return GetBoundColumns(VersionColumnBindings, statementType, schemaVersion);
        }


        /// <summary>
        /// One primary-key column per distinct table among the given columns. It is virtual so that
        /// a type can supply other keys, and the item-table deletes also call it.
        /// </summary>
        protected virtual IEnumerable<DataColumn> GetVersionKeyColumns
            (IEnumerable<DataColumn> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            return GetKeyColumns(columns);
        }

        /// <summary>
        /// Capability flags are off by default; derived storages that own links, custom values or
        /// fields switch them on so that updates and deletes also clean those shared tables.
        /// </summary>
        protected virtual bool IsLinkSource
        {
            get
            {
                return false;
            }
        }

        protected virtual bool IsLinkTarget
        {
            get
            {
                return false;
            }
        }

        protected virtual bool HasCustomValues
        {
            get
            {
                return false;
            }
        }

        protected virtual bool HasFields
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Ordered types own order entries, which DeleteItem and DeleteItemsSpecial remove together
        /// with the items.
        /// </summary>
        protected virtual bool IsOrderedType
        {
            get
            {
                return ItemTypeInfoCollection.Types[ItemType].IsOrdered;
            }
        }

        /// <summary>
        /// True when any simple item type is registered, which makes DeleteAllVersionsRecursively
        /// look for simple children.
        /// </summary>
        protected bool HasSimpleChildren
        {
            get
            {
                return SimpleItemStorages.TypeStorages.Count > 0;
            }
        }


        #region Update

        /// <summary>
        /// Rewrites parent, name, position, unique name and, on newer schemas, the copied id of
        /// every version of the item. options is only checked for null here.
        /// </summary>
        protected virtual void MoveRenameAllVersions(Guid itemId,
            Guid parentId, int relativeId, Guid copiedId, string name, string uniqueName,
            ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (uniqueName == null)
            {
                throw new ArgumentNullException("uniqueName");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // Note that versions copied together with a parent will get the same temporary
            // parent-specific number. By this, comfortable handling of the audit trail
            // is guaranteed
            IList<VersionRecord> versions
                = ItemInfoTools.GetVersions(itemId, schemaVersion);
            // Each version's siblings transaction number is its own creation number mapped through
            // the context's temporary numbers for the new parent.
            foreach (VersionRecord version in versions)
            {
                long tempTxnNo
                    = context.TemporaryTransactionNumbers.GetTemporaryNumber
                    (parentId, version.CreateTransactionNumber);
                MoveRenameVersion(version.VersionId, parentId, relativeId, copiedId,
                    name, uniqueName, tempTxnNo, schemaVersion);
            }
        }


        /// <summary>
        /// Moves or renames one version; its siblings transaction number is mapped from the
        /// context's new transaction number for the new parent, not from the version's own history.
        /// </summary>
        protected virtual void MoveRenameVersion(Guid versionId,
            Guid parentId, int relativeId, Guid copiedId, string name, string uniqueName,
            ItemTransactionOptions options, SaveOperationContext context, Version schemaVersion)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (uniqueName == null)
            {
                throw new ArgumentNullException("uniqueName");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            long tempTxnNo
                = context.TemporaryTransactionNumbers.GetTemporaryNumber
                    (parentId, context.NewTransactionNumber);

            MoveRenameVersion(versionId, parentId, relativeId, copiedId, name, 
                uniqueName, tempTxnNo, schemaVersion);
        }


        /// <summary>
        /// Overwrites the item's current version in place. Dependent rows (links, custom values,
        /// fields, simple items) are removed and written again, and the version row itself is
        /// updated. The caller's version object receives the current version id, so later calls
        /// with it address that row.
        /// </summary>
        protected virtual void UpdateCurrentVersion(ItemTransferData item, 
            VersionTransferData version, SaveOperationContext context, Version schemaVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            VersionRecord currentVersion
                = ItemInfoTools.GetCurrentVersion(version.ItemId, schemaVersion);
            // The current version is looked up by version.ItemId, so that id has to belong to the
            // item being updated.
            Guid[] ids = { currentVersion.VersionId };

            // Deleting first means the inserts at the end do not meet rows left from the old
            // state.
            if (IsLinkSource)
            {
                // Delete old links, that's simplest ..
                LinkStorage.DeleteSourceLinks(ids);
            }
            if (HasCustomValues)
            {
                CustomValueStorage.Delete(ids);
            }
            if (HasFields)
            {
                FieldStorage.Delete(ids);
            }

            // simple items are updated by complete delete and insert's
            List<SimpleVersionTransferData> allSimpleVersions
                = new List<SimpleVersionTransferData>();
            foreach (SimpleItemStorage typedStorage in SimpleItemStorages.TypeStorages)
            {
                // Simple storages whose type the schema does not support are skipped entirely;
                // they are neither updated nor included in the link insert.
                if (typedStorage.IsTypeSupported(schemaVersion))
                {
                    // Only the item's simple items of this storage's type are passed; a null list
                    // becomes an empty array, and a missing entry for the type in the version
                    // becomes an empty list.
                    IEnumerable<SimpleItemTransferData> currentSimpleItems
                        = item.SimpleItems != null
                        ? item.SimpleItems.Where(
                            si => si.TypeId == typedStorage.ItemType)
                        : new SimpleItemTransferData[0];

                    IList<SimpleVersionTransferData> simpleVersions;
                    if (version.SimpleItems == null
                        || !version.SimpleItems.TryGetValue(typedStorage.ItemType, out simpleVersions))
                    {
                        simpleVersions = new List<SimpleVersionTransferData>();
                    }
                    allSimpleVersions.AddRange(simpleVersions);

                    // The storage receives the current version's creation number along with the
                    // new simple data.
                    typedStorage.UpdateCurrentVersions(version.ItemId,
                        currentSimpleItems, simpleVersions,
                        context, currentVersion.CreateTransactionNumber, schemaVersion);
                }
            }
            // such updates need to be done at once in order to avoid conflicts with relative ids
            CommonSimpleItemStorage.InsertLinks(allSimpleVersions);

            version.VersionId = currentVersion.VersionId;
            // UpdateVersionOnly keys the update on VersionId, which is why the id is assigned just
            // before.
            UpdateVersionOnly(version, schemaVersion);
            // Fields, custom values and links of the updated version are inserted again, replacing
            // the rows deleted at the start.
            VersionTransferData[] versionData;
            {
                versionData = new[] { version };
                CommonStorage.InsertFields(versionData);
                CommonStorage.InsertCustomValues(versionData);
                CommonStorage.InsertLinks(versionData);
            }
        }


        /// <summary>
        /// Updates the item row(s): the common update columns first, then this type's Update-bound
        /// columns, with each table keyed by its primary key set to the item id. Values are built
        /// in the same order and paired by position; fewer values than columns throws
        /// DataAdapterException.
        /// </summary>
        protected virtual void UpdateItem(ItemTransferData item, 
            VersionTransferData version, SaveOperationContext context, 
            bool isLogicalUpdate, Version schemaVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // get columns
            // create values
            // create conditions
            // update

            List<DataColumn> columns
                = GetCommonItemColumnsForUpdate(isLogicalUpdate, schemaVersion).ToList();
            columns.AddRange(GetItemColumns(StatementTypes.Update, schemaVersion));
            Dictionary<DataColumn, object> conditionData
                = new Dictionary<DataColumn, object>();
            // Key columns are taken from all gathered columns, so both the common and the type
            // tables are constrained to the item id.
            foreach (DataColumn column in GetKeyColumns(columns))
            {
                conditionData.Add(column, item.Id);
            }
            List<object> values
                = GetCommonItemValuesForUpdate(item, context, isLogicalUpdate, schemaVersion)
                    .ToList();
            values.AddRange(GetItemValues(item, StatementTypes.Update, schemaVersion));
            Dictionary<DataColumn, object> updateData = new Dictionary<DataColumn, object>();
            using (IEnumerator<object> valueEnumerator = values.GetEnumerator())
            {
                foreach (DataColumn column in columns)
                {
                    if (!valueEnumerator.MoveNext())
                    {
                        throw new DataAdapterException(InvalidValueCount);
                    }
                    object value = valueEnumerator.Current;
                    updateData.Add(column, value);
                }
            }
            CommandManager.Update(updateData, conditionData, -1);
        }


        /// <summary>
        /// Closes the current version of an item and, depth first, of all its current children,
        /// each through the storage of the child's type. Children are processed before their
        /// parent. Unversioned types still recurse into their children but do not invalidate
        /// themselves.
        /// </summary>
        protected void InvalidateVersionRecursively(Guid itemId, 
            SaveOperationContext context, Version schemaVersion, ApplicationHint applicationHint)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            ItemTypeInfo typeInfo = ItemTypeInfoCollection.Types[ItemType];
            // Types without child relations skip the child query altogether.
            if (typeInfo.ChildRelations.Count > 0)
            {
                foreach (VersionRecord currentChild
                    in ItemInfoTools.GetCurrentChildren(itemId, schemaVersion))
                {
                    DataItemStorage childStorage
                        = TypeStorages[currentChild.TypeId];
                    childStorage.InvalidateVersionRecursively
                        (currentChild.Id, context, schemaVersion, applicationHint);
                }
            }

            if (typeInfo.IsVersioned)
            {
                // invalidate version of this parent versioned item
                InvalidateCurrentPhysicalVersion(itemId, context, schemaVersion);
                InvalidateCurrentLogicalVersion(itemId, context);

                // Each invalidated versioned item also records a logical last update.
                CommonStorage.SetLastItemUpdate(new[] { itemId }, context, true, true);
            }
        }


        /// <summary>
        /// Physically deletes the last version in versions together with the child versions that
        /// belong only to it, and returns the raw files the deleted versions used. Children are
        /// handled before the parent version, each by the storage of its type, with the path
        /// extended by this version's copied id and relation.
        /// </summary>
        protected IEnumerable<RawFileIdentity> DeleteVersionRecursively(
            IList<VersionRecord> versions, CopiedItemPath basePath,
            string contextItem, SaveOperationContext context,
            IList<CopiedItemPath> rawDataToKeep, Version schemaVersion, ApplicationHint applicationHint)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }
            if (basePath == null)
            {
                throw new ArgumentNullException("basePath");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            List<RawFileIdentity> usedFilenames = new List<RawFileIdentity>();

            ItemTypeInfo typeInfo = ItemTypeInfoCollection.Types[ItemType];
            VersionRecord currentVersion = versions[versions.Count - 1];
            if (typeInfo.ChildRelations.Count > 0)
            {
                CopiedItemPath contextPath
                    = new CopiedItemPath(basePath, currentVersion.CopiedId,
                                         currentVersion.ParentRelation);

                foreach (IList<VersionRecord> childVersions
                    in ItemInfoTools.GetChildrenVersions(
                    currentVersion.Id, schemaVersion))
                {
                    // Child versions are walked newest first; for each one the other parent
                    // versions are scanned newest first to see whether the child also lived under
                    // an older parent version.
                    for (int versionIndex = childVersions.Count - 1;
                        versionIndex >= 0; versionIndex--)
                    {
                        VersionRecord childVersion = childVersions[versionIndex];
                        bool isRecreated = false;
                        for (int parentVersionIndex = versions.Count - 1;
                             parentVersionIndex >= 0; parentVersionIndex--)
                        {
                            VersionRecord parentVersion = versions[parentVersionIndex];
                            if (parentVersion.VersionId == currentVersion.VersionId)
                            {
                                continue;
                            }
                            // An older parent version that closed at or before the child's
                            // creation cannot overlap it, so the scan stops and the child counts
                            // as not recreated.
                            if (parentVersion.InvalidateTransactionNumber <=
                                childVersion.CreateTransactionNumber)
                            {
                                break;
                            }
                            // Overlap means the child also belongs to an older parent version, so
                            // it is kept. Example: parent versions A (from 1 to 5) and current B
                            // (from 5); a child version from 3 to 5 overlaps A and is kept, while
                            // a child created at 5 stops at A, because A closed at 5, and is
                            // deleted.
                            if (parentVersion.CreateTransactionNumber <
                                childVersion.InvalidateTransactionNumber)
                            {
                                isRecreated = true;
                                break;
                            }
                        }
                        // Naturally, the version created the last logical version within the same
                        // transaction than the new child version will not be deleted.
                        // This code also ensures that transient versions will not be deleted
                        if (isRecreated)
                        {
                            continue;
                        }
                        ItemTypeId childType = childVersion.TypeId;
                        DataItemStorage childStorage = TypeStorages[childType];
                        usedFilenames.AddRange(childStorage.DeleteVersionRecursively(
                            childVersions, contextPath, contextItem, context, rawDataToKeep, schemaVersion,
                            applicationHint));
                    }
                }
            }

            // Throws when the stored type version may not be deleted for this context item; it
            // runs before any row of this version is removed.
            Compatibility.CheckDeleteCompatibility(
                ItemType, contextItem, currentVersion.TypeVersion);

            // isOnlyVersion lets DeleteVersion also remove the item's own rows when this was its
            // single version.
            string filename = DeleteVersion(currentVersion,
                                            versions.Count == 1, basePath, rawDataToKeep, schemaVersion);
            // A null or empty name means the version used no raw file, so nothing is reported.
            if (!String.IsNullOrEmpty(filename))
            {
                usedFilenames.Add(new RawFileIdentity(filename, currentVersion.Id,
                    ItemType, currentVersion.CopiedId));
            }

            // The last update is recorded for the record's Id after its rows are gone.
            CommonStorage.SetLastItemUpdate(new[] { currentVersion.Id }, context, true, true);

            return usedFilenames;
        }


        /// <summary>
        /// Removes one version: links, simple-item versions, custom values, fields and this type's
        /// version rows, plus the row keyed by VersionIdColumn. If it was the item's only version,
        /// the item is deleted too. The base returns null, meaning no raw file, and does not use
        /// rawDataToKeep.
        /// </summary>
        protected virtual string DeleteVersion(VersionRecord currentVersion, bool isOnlyVersion,
            CopiedItemPath basePath, IList<CopiedItemPath> rawDataToKeep, Version schemaVersion)
        {
            if (basePath == null)
            {
                throw new ArgumentNullException("basePath");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            if (IsLinkSource)
            {
                LinkStorage.DeleteSourceLinks(new[] { currentVersion.VersionId });
            }
            // Only simple storages whose type the schema supports are asked to delete.
            foreach (SimpleItemStorage typedStorage in SimpleItemStorages.TypeStorages)
            {
                if (typedStorage.IsTypeSupported(schemaVersion))
                {
                    typedStorage.DeleteCurrentVersions(currentVersion.Id, schemaVersion);
                    // Sources are implicetely deleted
                }
            }
            if (HasCustomValues)
            {
                CustomValueStorage.Delete(new[] { currentVersion.VersionId });
            }
            if (HasFields)
            {
                FieldStorage.Delete(new[] { currentVersion.VersionId });
            }

            IEnumerable<DataColumn> columns
                = GetVersionColumns(StatementTypes.Delete, schemaVersion);
            List<DataColumn> keyColumns
                = GetVersionKeyColumns(columns).ToList();
            // Adding VersionIdColumn extends the delete to the table that column belongs to, with
            // the same version id as key.
            keyColumns.Add(DatabaseSchema.VersionIdColumn);
            IEnumerable<KeyValuePair<DataColumn, object>> keyParameters
                = GetKeyParameters(keyColumns, currentVersion.VersionId);
            CommandManager.Delete(keyParameters);

            if (isOnlyVersion)
            {
                DeleteItem(currentVersion.Id, schemaVersion);
            }

            return null;
        }


        /// <summary>
        /// Removes an item's own rows after its last version is gone: audit trail, logical
        /// versions, order entries for ordered types and incoming links for link targets, then this
        /// type's item tables and the table of ItemIdColumn.
        /// </summary>
        protected virtual void DeleteItem(Guid itemId, Version schemaVersion)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            ObjectAuditTrailStorage.Delete(itemId);

            IDictionary<DataColumn, object> keyValues
                = new Dictionary<DataColumn, object>();
            keyValues.Add(DatabaseSchema.LogicalVersionItemIdColumn, itemId);
            CommandManager.Delete(keyValues);

            if (IsOrderedType)
            {
                ItemOrderStorage.Delete(itemId);
            }

            if (IsLinkTarget)
            {
                LinkStorage.DeleteTargetLinks(new[] { itemId });
            }
            IEnumerable<DataColumn> columns
                = GetItemColumns(StatementTypes.Delete, schemaVersion);
            List<DataColumn> keyColumns
                = GetVersionKeyColumns(columns).ToList();
            keyColumns.Add(DatabaseSchema.ItemIdColumn);
            IEnumerable<KeyValuePair<DataColumn, object>> keyParameters
                = GetKeyParameters(keyColumns, itemId);
            CommandManager.Delete(keyParameters);
        }


        /// <summary>
        /// Hook for container-specific deletion; the base deletes everything below the item.
        /// </summary>
        protected virtual IEnumerable<RawFileIdentity> DeleteAllVersionsRecursivelyByContainer(
            ItemRecord item, string contextItem, IList<CopiedItemPath> rawDataToKeep, int attempt, Version schemaVersion, ApplicationHint applicationHint)
        {
            return DeleteAllVersionsRecursively
                (item, contextItem, rawDataToKeep, attempt, schemaVersion, applicationHint);
        }

        /// <summary>
        /// Physically deletes an item with every version of itself and its descendants, grouped by
        /// type so that each table is hit once per type. The fixed order is simple items, type
        /// version tables, common version table, type item tables, common item table, then orphaned
        /// audit trail entries. Returns the raw files of deleted raw-data items that are not in
        /// rawDataToKeep.
        /// </summary>
        protected IEnumerable<RawFileIdentity> DeleteAllVersionsRecursively(ItemRecord item,
            string contextItem, IList<CopiedItemPath> rawDataToKeep, int attempt, Version schemaVersion, ApplicationHint applicationHint)
        {
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }
            if (contextItem == null)
            {
                throw new ArgumentNullException("contextItem");
            }

            // the return value contains the names of all raw data files which are not 
            // referenced any more
            List<RawFileIdentity> usedFilenames = new List<RawFileIdentity>();
            IEnumerable<VersionRecord> allVersions
                = ItemInfoTools.GetVersionsRecursively(item.Id, false, schemaVersion);
            // Items are keyed by id; Dictionary.Add throws if GetItemsFromVersions returns an id
            // twice.
            Dictionary<Guid, ItemRecord> allItems = new Dictionary<Guid, ItemRecord>();
            foreach (ItemRecord record in ItemInfoTools.GetItemsFromVersions(allVersions))
            {
                allItems.Add(record.Id, record);
            }
            // Versions and items are grouped by type, so each type's storage deletes its own rows
            // in one call.
            Dictionary<ItemTypeId, ICollection<VersionRecord>> versionsByType
                = new Dictionary<ItemTypeId, ICollection<VersionRecord>>();
            foreach (VersionRecord version in allVersions)
            {
                ICollection<VersionRecord> typedVersions;
                if (!versionsByType.TryGetValue(version.TypeId, out typedVersions))
                {
                    typedVersions = new List<VersionRecord>();
                    versionsByType.Add(version.TypeId, typedVersions);
                }
                typedVersions.Add(version);
            }
            Dictionary<ItemTypeId, ICollection<ItemRecord>> itemsByType
                = new Dictionary<ItemTypeId, ICollection<ItemRecord>>();
            foreach (ItemRecord record in allItems.Values)
            {
                ICollection<ItemRecord> typedRecords;
                if (!itemsByType.TryGetValue(record.TypeId, out typedRecords))
                {
                    typedRecords = new List<ItemRecord>();
                    itemsByType.Add(record.TypeId, typedRecords);
                }
                typedRecords.Add(record);
            }
            foreach (KeyValuePair<ItemTypeId, ICollection<VersionRecord>> pair
                in versionsByType)
            {
                // do not remove the following code even if it looks useless.
                // in the course of eliminating the info tool methods, this is a good marker
                // to throw out these transitional compatibility checks.
                foreach (VersionRecord version in pair.Value)
                {
                    // All checks run before the first delete below, so an incompatible version
                    // stops the operation before any row changes.
                    Compatibility.CheckDeleteCompatibility(
                        pair.Key, contextItem, version.TypeVersion);
                }
                // the compatibility checks are only done here and nowhere else
                // if an exception with compatibility problems is thrown, none of the saves and
                // deletes were committed because we are still within an outer transaction every time!
            }

            // Simple-child versions are looked up only for types that have simple storages, and
            // only non-empty results are kept.
            Dictionary<ItemTypeId, IList<VersionRecord>> simpleItemsByType
                = new Dictionary<ItemTypeId, IList<VersionRecord>>();
            foreach (KeyValuePair<ItemTypeId, ICollection<ItemRecord>> pair in itemsByType)
            {
                DataItemStorage typedStorage = TypeStorages[pair.Key];
                if (typedStorage.HasSimpleChildren)
                {
                    // usually, this will return an empty collection
                    IList<VersionRecord> typedVersions
                        = ItemInfoTools.GetSimpleChildrenVersions(
                            pair.Value.Select(item1 => item1.Id), schemaVersion);
                    if (typedVersions.Count > 0)
                    {
                        simpleItemsByType.Add(pair.Key, typedVersions);
                    }
                }
            }

            // Audit trail entries referenced only by the deleted items are collected before their
            // relations are removed, while they can still be found.
            IEnumerable<Guid> unusedAuditTrailEntries
                = ObjectAuditTrailStorage.GetExclusivelyReferencedEntries(allItems.Keys);

            // deleting the raw data guarantees that all tables, which can refer to raw data tables due to an old bug
            // are already cleaned up.
            foreach (KeyValuePair<ItemTypeId, ICollection<VersionRecord>> pair in versionsByType)
            {
                // Only RawDataItemStorage instances report files; the as-cast yields null for
                // every other storage.
                RawDataItemStorage rawDataStorage =
                    TypeStorages[pair.Key] as RawDataItemStorage;
                if (rawDataStorage != null)
                {
                    Dictionary<Guid, Guid> itemIds = new Dictionary<Guid, Guid>();
                    // Without a keep list every raw-data item is reported; otherwise each item's
                    // copied path is built and compared with the list.
                    if (rawDataToKeep == null || rawDataToKeep.Count == 0)
                    {
                        foreach (VersionRecord version in pair.Value)
                        {
                            itemIds.Add(version.Id, version.CopiedId);
                        }
                    }
                    else
                    {
                        foreach (VersionRecord version in pair.Value)
                        {
                            // build full path
                            List<CopiedItemKey> remainingKeys
                                = new List<CopiedItemKey>();
                            // Walks up through ParentId while the parent is part of the deleted
                            // set, collecting keys child first. Example: C under B under A, where
                            // A's parent is outside the set, gives keys [C, B, A], which the loop
                            // below reverses into the path A/B/C, starting from Empty.
                            ItemRecord currentItem = allItems[version.Id];
                            do
                            {
                                remainingKeys.Add(
                                    new CopiedItemKey(currentItem.CopiedId,
                                                      currentItem.ParentRelation));
                            }
                            while (allItems.TryGetValue(currentItem.ParentId, out currentItem));
                            CopiedItemPath copiedItemPath
                                = CopiedItemPath.Empty;
                            for (int index = remainingKeys.Count - 1; index >= 0; index--)
                            {
                                copiedItemPath
                                    = new CopiedItemPath(copiedItemPath, remainingKeys[index]);
                            }

                            // Items whose path appears in rawDataToKeep are left out, so their
                            // files are not reported.
                            if (!rawDataToKeep.Contains(copiedItemPath))
                            {
                                itemIds.Add(version.Id, version.CopiedId);
                            }
                        }
                    }

                    if (itemIds.Count > 0)
                    {
                        // only the used base filenames without the ini extension are returned and deleted later on
                        IDictionary<Guid, string> fileIds
                            = rawDataStorage.GetRawFileIdsFromItemIds(itemIds.Keys);
                        // Only entries with a non-empty file id become RawFileIdentity values,
                        // which carry the item id, type and copied id.
                        usedFilenames.AddRange
                            (from file in fileIds where !String.IsNullOrEmpty(file.Value)
                             select new RawFileIdentity(file.Value, file.Key, pair.Key, itemIds[file.Key]));
                    }
                }
            }

            foreach (KeyValuePair<ItemTypeId, IList<VersionRecord>> pair in simpleItemsByType)
            {
                DataItemStorage typedStorage = TypeStorages[pair.Key];
                // The owner type's storage deletes its simple items with the same schema, hint and
                // attempt.
                typedStorage.DeleteSimpleItems(pair.Value, schemaVersion, applicationHint, attempt);
            }

            // version specific tables
            // note that the order of tables is not necessarily identical for versioned
            // and unversioned types - this order is chosen to meet the currently existing data bases
            // reason for this currently unused behavior is referring to raw file ids
            foreach (KeyValuePair<ItemTypeId, ICollection<VersionRecord>> pair in versionsByType)
            {
                IList<Guid> typedVersions = (from version in pair.Value
                                             select version.VersionId).ToList();
                DataItemStorage typedStorage = TypeStorages[pair.Key];
                typedStorage.DeleteVersionsSpecial(typedVersions, schemaVersion, applicationHint, attempt);
            }

            // common version table
            List<Guid> allItemIds = (from item1 in allItems.Values select item1.Id).ToList();
            // Common version rows are removed by item id, for all collected items at once.
            DeleteVersionsCommon(allItemIds, applicationHint, attempt);

            // item specific tables
            // note that the order of tables is not necessarily identical for versioned
            // and unversioned types - this order is chosen to meet the currently existing data bases
            foreach (KeyValuePair<ItemTypeId, ICollection<ItemRecord>> pair in itemsByType)
            {
                List<Guid> typedItems = (from version in pair.Value
                                         select version.Id).ToList();
                DataItemStorage typedStorage = TypeStorages[pair.Key];
                typedStorage.DeleteItemsSpecial(typedItems, schemaVersion);
            }

            // common items table
            DeleteItemsCommon(allItemIds, applicationHint, attempt);

            // for efficiency reasons, orphaned audit trail entries are deleted in an extra operation
            DeleteOrphanedAuditTrailEntries(unusedAuditTrailEntries);

            return usedFilenames;
        }

        /// <summary>
        /// Deletes simple child versions and items. For each type it removes outgoing links, custom
        /// values and the type's own version rows. It then removes the common version rows of the
        /// affected items, the incoming links per type and finally order entries and common item
        /// rows. Types without a registered simple storage skip the type-specific steps but still
        /// lose their common rows.
        /// </summary>
        protected void DeleteSimpleItems(ICollection<VersionRecord> simpleVersions, 
            Version schemaVersion, ApplicationHint hint, int attempt)
        {
            Dictionary<ItemTypeId, ICollection<VersionRecord>> versionsByType
                = new Dictionary<ItemTypeId, ICollection<VersionRecord>>();
            foreach (VersionRecord version in simpleVersions)
            {
                ICollection<VersionRecord> typedVersions;
                if (!versionsByType.TryGetValue(version.TypeId, out typedVersions))
                {
                    typedVersions = new List<VersionRecord>();
                    versionsByType.Add(version.TypeId, typedVersions);
                }
                typedVersions.Add(version);
            }

            foreach (KeyValuePair<ItemTypeId, ICollection<VersionRecord>> pair in versionsByType)
            {
                IList<Guid> typedVersions = (from version in pair.Value
                                             select version.VersionId).ToList();
                if (SimpleItemStorages.TypeStorages.Contains(pair.Key))
                {
                    SimpleItemStorage typedStorage
                        = SimpleItemStorages.TypeStorages[pair.Key];
                    // otherwise classes derived from SimpleItemStorage will not work.
                    typedStorage.DeleteSourceLinks(typedVersions); // only links to the deleted version
                    typedStorage.DeleteCustomValues(typedVersions); // only targets of the deleted version
                    typedStorage.DeleteVersionsSpecial(typedVersions, schemaVersion);
                    // links pointing to the deleted version are implicetely also deleted
               }
            }

            // Each item id appears once, even when the item has several versions.
            List<Guid> affectedItems
                = simpleVersions.Select(version => version.Id).Distinct().ToList();
            DeleteSimpleVersionsCommon(affectedItems, hint, attempt);
            foreach (KeyValuePair<ItemTypeId, ICollection<VersionRecord>> pair in versionsByType)
            {
                // The ids passed per type are the distinct item ids of that type's versions.
                IEnumerable<Guid> typedVersions
                    = pair.Value.Select(version => version.Id).Distinct();
                DeleteSimpleItemsSpecial(pair.Key, typedVersions);
            }
            DeleteSimpleItemsCommon(affectedItems, hint, attempt);
        }

        /// <summary>
        /// Removes the shared rows of the given versions (links, custom values, fields, each by
        /// capability flag) before this type's version tables.
        /// </summary>
        protected virtual void DeleteVersionsSpecial
            (ICollection<Guid> versionIds, Version schemaVersion, ApplicationHint hint, int attempt)
        {
            if (IsLinkSource)
            {
                LinkStorage.DeleteSourceLinks(versionIds);
            }
            if (HasCustomValues)
            {
                CustomValueStorage.Delete(versionIds);
            }
            if (HasFields)
            {
                FieldStorage.Delete(versionIds);
            }

            DeleteSpecialVersionTables(versionIds, schemaVersion, hint, attempt);
        }

        /// <summary>
        /// Item-level counterpart: order entries and incoming links go first, then this type's item
        /// tables.
        /// </summary>
        protected virtual void DeleteItemsSpecial(ICollection<Guid> itemIds, Version schemaVersion)
        {
            if (IsOrderedType)
            {
                ItemOrderStorage.Delete(itemIds);
            }
            if (IsLinkTarget)
            {
                LinkStorage.DeleteTargetLinks(itemIds);
            }

            DeleteSpecialItemTables(itemIds, schemaVersion);
        }

        /// <summary>
        /// Deletes this type's version-table rows by their key columns, switching to batched
        /// per-row statements when UseBatchForDelete applies.
        /// </summary>
        protected virtual void DeleteSpecialVersionTables
            (IEnumerable<Guid> versionIds, Version schemaVersion, ApplicationHint hint, int attempt)
        {
            IEnumerable<DataColumn> columns = GetVersionColumns(StatementTypes.Delete, schemaVersion);
            List<DataColumn> keyColumns = GetVersionKeyColumns(columns).ToList();

            if (UseBatchForDelete(hint, attempt))
            {
                DeleteManyKeysBatch(keyColumns, versionIds);
            }
            else
            {
                DeleteManyKeys(keyColumns, versionIds);
            }
        }

        /// <summary>
        /// Issues one DELETE per id and key column, collected into one batch per chunk. The chunk
        /// size is 300 divided by the key count: two key columns give 150 ids and 300 statements
        /// per batch, with parameter offsets 0 to 299, so each statement's parameter is distinct
        /// inside the batch. With no key columns nothing is deleted.
        /// </summary>
        protected void DeleteManyKeysBatch(IEnumerable<DataColumn> columns, IEnumerable<Guid> ids)
        {
            var columnList = columns.ToList();
            int keyCount = columnList.Count;
            if (keyCount > 0)
            {
                // delete is split into multiple operations to work around both 
                // a database specific problem with LOCKMGR errors when deleteing larger batches of entries in one statement
                // and an outdated MS JET limit on the maximum number of deleted records (after this limit, data could be corrupted)
                int maxChunkSize = 300 / keyCount;

                foreach (var idChunk in ChunkEnumerator.GetChunks(ids, maxChunkSize))
                {
                    var preparedStatements
                        = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();
                    int parameterOffset = 0;

                    foreach (var id in idChunk)
                    {
                        foreach (DataColumn column in columnList)
                        {
                            // Assemble a single delete
                            ColumnEqualsValueExpression deleteExpression
                                = new ColumnEqualsValueExpression(MetaData, column, id, parameterOffset);
                            string deleteCommand
                                = CommandManager.CreateDeleteCommandText(column.Table,
                                    new[] { deleteExpression });
                            IEnumerable<CommandParameter> parameters
                                = deleteExpression.GetCommandParameters();
                            preparedStatements.Add(
                                new KeyValuePair<string, IEnumerable<CommandParameter>>
                                    (deleteCommand, parameters));
                            parameterOffset++;
                        }
                    }

                    KeyValuePair<string, IEnumerable<CommandParameter>> batchCommand
                        = CommandManager.CreateBatchCommand(preparedStatements);
                    CommandManager.Execute(batchCommand.Key,
                        batchCommand.Value, -1);
                }
            }
        }

        /// <summary>
        /// Metadata of the current connection; it supplies the syntax helper, database attributes
        /// and the expression builders.
        /// </summary>
        protected ConnectionMetadata MetaData
        {
            get
            {
                return CommandManager.ConnectionMetadata;
            }
        }

        /// <summary>
        /// Registry of all item storages, so recursion can reach the storage of any child type and
        /// the common storage.
        /// </summary>
        protected DataItemStorages DataItemStorages { get; private set; }

        protected CommonItemStorage CommonStorage
        {
            get
            {
                return DataItemStorages.CommonStorage;
            }
        }

        protected DataItemStorageCollection TypeStorages
        {
            get
            {
                return DataItemStorages.TypeStorages;
            }
        }

        #endregion Update

        #region Specific helpers

        /// <summary>
        /// Simple items use the common version table, keyed by item id.
        /// </summary>
        private void DeleteSimpleVersionsCommon(IEnumerable<Guid> itemIds,
            ApplicationHint hint, int attempt)
        {
            DeleteCommonVersionTable(itemIds, hint, attempt);
        }

        /// <summary>
        /// Only incoming links are removed here; a type without a registered storage is skipped.
        /// </summary>
        private void DeleteSimpleItemsSpecial(ItemTypeId typeId, IEnumerable<Guid> itemIds)
        {
            if (SimpleItemStorages.TypeStorages.Contains(typeId))
            {
                SimpleItemStorage typedStorage
                    = SimpleItemStorages.TypeStorages[typeId];
                typedStorage.DeleteTargetLinks(itemIds);
            }
        }

        /// <summary>
        /// Order entries are removed before the common item rows.
        /// </summary>
        private void DeleteSimpleItemsCommon(IList<Guid> itemIds,
            ApplicationHint hint, int attempt)
        {
            ItemOrderStorage.Delete(itemIds);
            DeleteCommonItemTable(itemIds, hint, attempt);
        }

        private void DeleteVersionsCommon(IEnumerable<Guid> itemIds,
            ApplicationHint hint, int attempt)
        {
            DeleteCommonVersionTable(itemIds, hint, attempt);
        }

        /// <summary>
        /// Logical versions and audit trail relations are removed before the common item rows, and
        /// the relations use batching under the same condition as the row deletes.
        /// </summary>
        private void DeleteItemsCommon(ICollection<Guid> itemIds,
            ApplicationHint hint, int attempt)
        {
            DeleteLogicalVersionsTable(itemIds);
            ObjectAuditTrailStorage.DeleteRelations(itemIds, UseBatchForDelete(hint, attempt));
            DeleteCommonItemTable(itemIds, hint, attempt);
        }

        private void DeleteOrphanedAuditTrailEntries(IEnumerable<Guid> entryIds)
        {
            // out of efficiency reasons, this is every delete is perfomed in an extra operation
            ObjectAuditTrailStorage.DeleteEntries(entryIds);
        }

        /// <summary>
        /// Deletes by VersionItemIdColumn, which removes all versions of the given items at once.
        /// </summary>
        private void DeleteCommonVersionTable(IEnumerable<Guid> itemIds,
            ApplicationHint hint, int attempt)
        {
            if (UseBatchForDelete(hint, attempt))
            {
                DeleteManyKeysBatch(new[] { DatabaseSchema.VersionItemIdColumn }, itemIds);
            }
            else
            {
                DeleteManyKeys(new[] { DatabaseSchema.VersionItemIdColumn }, itemIds);
            }
        }

        private void DeleteCommonItemTable(IEnumerable<Guid> itemIds,
            ApplicationHint hint, int attempt)
        {
            if (UseBatchForDelete(hint, attempt))
            {
                DeleteManyKeysBatch(new[] { DatabaseSchema.ItemIdColumn }, itemIds);
            }
            else
            {
                DeleteManyKeys(new[] { DatabaseSchema.ItemIdColumn }, itemIds);
            }
        }

        /// <summary>
        /// Deletes this type's item-table rows by the keys returned from GetVersionKeyColumns, and
        /// always through the IN-list path.
        /// </summary>
        private void DeleteSpecialItemTables
            (IEnumerable<Guid> itemIds, Version schemaVersion)
        {
            IEnumerable<DataColumn> columns =
                GetItemColumns(StatementTypes.Delete, schemaVersion);
            List<DataColumn> keyColumns
                = GetVersionKeyColumns(columns).ToList();
            DeleteManyKeys(keyColumns, itemIds);
        }

        private void DeleteLogicalVersionsTable(IEnumerable<Guid> itemIds)
        {
            DeleteManyKeys(new[] { DatabaseSchema.LogicalVersionItemIdColumn }, itemIds);
        }

        /// <summary>
        /// True only for SqlServer under the Scheduler hint on a retry: attempt 2 or higher selects
        /// batched deletes, while attempt 1 uses IN lists.
        /// </summary>
        private bool UseBatchForDelete(ApplicationHint hint, int attempt)
        {
            return
                DatabaseAttributes.DatabaseSystem == DatabaseSystem.SqlServer
                && hint ==ApplicationHint.Scheduler && attempt > 1;
        }

        /// <summary>
        /// Deletes by IN lists: for each chunk, one IN expression per key column, all passed to one
        /// Delete call. The chunk size is 300 divided by the key count; three key columns give 100
        /// ids per chunk, and the offsets 0, 100 and 200 keep the three expressions' parameters
        /// apart.
        /// </summary>
        private void DeleteManyKeys(IEnumerable<DataColumn> columns, IEnumerable<Guid> ids)
        {
            var columnList = columns.ToList();
            int keyCount = columnList.Count;
            if (keyCount > 0)
            {
                // delete is split into multiple operations to work around both 
                // a database specific problem with LOCKMGR errors when deleteing larger batches of entries in one statement
                // and an outdated MS JET limit on the maximum number of deleted records (after this limit, data could be corrupted)
                int maxChunkSize = 300 / keyCount;

                foreach (var idChunk in ChunkEnumerator.GetChunks(ids, maxChunkSize))
                {
                    var idList = idChunk.ToList();
                    var idListTyped = idList.Cast<object>().ToList();
                    int idOffset = 0;
                    var deleteExpressions = new List<QueryExpression>();
                    foreach (DataColumn column in columnList)
                    {
                        QueryExpression idExpression
                            = new ColumnOperatorInExpression(MetaData, column,
                                "IN", idListTyped, idOffset);
                        deleteExpressions.Add(idExpression);
                        idOffset += idList.Count;
                    }
                    CommandManager.Delete(deleteExpressions);
                }
            }
        }

        /// <summary>
        /// Inserts a complete new version of an existing item under a fresh version id. In order it
        /// writes the insert-only values copied from the last version, the common and type version
        /// rows, fields, custom values, the simple items with fresh simple version ids, their order
        /// and links, and finally the version's own links.
        /// </summary>
        private void InsertVersionComplete(ItemTransferData item, VersionTransferData version,
            SaveOperationContext context, Version schemaVersion)
        {
            version.VersionId = Guid.NewGuid();
            VersionTransferData[] versionData = { version };
            // Copying happens before the insert, while the last stored version is still the
            // previous one.
            SetImmutableValuesFromLastVersion(version, schemaVersion);
            CommonStorage.InsertVersionsCommon(new[] { item }, versionData, true, context, schemaVersion);
            InsertVersionsSpecial(versionData.ToList(), schemaVersion);
            CommonStorage.InsertFields(versionData);
            CommonStorage.InsertCustomValues(versionData);

            // Simple data is written only when the item has simple items; the matching versions
            // come from version.SimpleItems.
            if (item.SimpleItems != null && item.SimpleItems.Count > 0)
            {
                CommonSimpleItemStorage.InsertNewItems(item.SimpleItems, item.Id, context, schemaVersion);
                List<SimpleVersionTransferData> simpleVersions
                    = version.SimpleItems.SelectMany(pair => pair.Value).ToList();
                foreach (SimpleVersionTransferData simpleVersion in simpleVersions)
                {
                    simpleVersion.VersionId = Guid.NewGuid();
                }
                Dictionary<Guid, IList<SimpleItemTransferData>> simpleItems
                    = new Dictionary<Guid, IList<SimpleItemTransferData>>
                        {
                            { item.Id, item.SimpleItems }
                        };
                CommonSimpleItemStorage.InsertVersionsCommon(simpleVersions, simpleItems, schemaVersion);

                // Order data holds one entry per simple type, keyed by the item id and the type.
                var orderData
                    = new List<KeyValuePair<KeyValuePair<Guid, ItemTypeId>, IList<SimpleVersionTransferData>>>();
                foreach (KeyValuePair<ItemTypeId, IList<SimpleVersionTransferData>> pair
                    in version.SimpleItems)
                {
                    SimpleItemStorage typedStorage = SimpleItemStorages.TypeStorages[pair.Key];
                    typedStorage.InsertVersionsSpecial(pair.Value, schemaVersion);
                    CommonSimpleItemStorage.InsertCustomValues(pair.Value);
                    orderData.Add(
                        new KeyValuePair<KeyValuePair<Guid, ItemTypeId>, IList<SimpleVersionTransferData>>(
                            new KeyValuePair<Guid, ItemTypeId>(item.Id, pair.Key), pair.Value));
                }
                CommonSimpleItemStorage.InsertOrder(orderData, schemaVersion);
                CommonSimpleItemStorage.InsertLinks(simpleVersions);
            }

            CommonStorage.InsertLinks(new[] { version });
        }

        /// <summary>
        /// Updates the row(s) of version.VersionId: common update columns first, then Update-bound
        /// type columns, with values from GetCommonVersionValuesForUpdate and the bindings paired
        /// by position.
        /// </summary>
        private void UpdateVersionOnly(VersionTransferData version, Version schemaVersion)
        {
            List<DataColumn> columns
                = GetCommonVersionColumnsForUpdate(schemaVersion).ToList();
            columns.AddRange(GetVersionColumns(StatementTypes.Update, schemaVersion));
            Dictionary<DataColumn, object> conditionData
                = new Dictionary<DataColumn, object>();
            foreach (DataColumn column in GetKeyColumns(columns))
            {
                conditionData.Add(column, version.VersionId);
            }
            List<object> values
                = GetCommonVersionValuesForUpdate(version, schemaVersion).ToList();
            values.AddRange(GetVersionValues(version, StatementTypes.Update, schemaVersion));
            Dictionary<DataColumn, object> updateData = new Dictionary<DataColumn, object>();
            using (IEnumerator<object> valueEnumerator = values.GetEnumerator())
            {
                foreach (DataColumn column in columns)
                {
                    if (!valueEnumerator.MoveNext())
                    {
                        throw new DataAdapterException(InvalidValueCount);
                    }
                    object value = valueEnumerator.Current;
                    updateData.Add(column, value);
                }
            }
            CommandManager.Update(updateData, conditionData, -1);
        }

        /// <summary>
        /// Updates the placement fields of a single version row, looked up by version id;
        /// siblingsTxnNo goes into the last-siblings transaction number column.
        /// </summary>
        private void MoveRenameVersion(Guid versionId, Guid parentId, int relativeId, Guid copiedId,
            string name, string uniqueName, long siblingsTxnNo, Version schemaVersion)
        {
            Dictionary<DataColumn, object> conditionData = new Dictionary<DataColumn, object>
                {
                    { DatabaseSchema.VersionIdColumn, versionId }
                };
            IDictionary<DataColumn, object> updateData = new Dictionary<DataColumn, object>
                {
                    { DatabaseSchema.VersionParentIdColumn, parentId },
                    { DatabaseSchema.VersionNameColumn, name },
                    { DatabaseSchema.VersionRelativeIdColumn, relativeId },
                    { DatabaseSchema.VersionUniqueNameColumn, uniqueName },
                    { DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, siblingsTxnNo }
                };
            if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
            {
                updateData.Add(DatabaseSchema.VersionCopiedIdColumn, copiedId);
            }
            CommandManager.Update(updateData, conditionData, -1);
        }

        /// <summary>
        /// Shared stores for links, fields, custom values, audit trail and order, reached through
        /// the properties below.
        /// </summary>
        private GeneralStorages GeneralStorages { get; set; }

        private ItemLinkStorage LinkStorage
        {
            get
            {
                return GeneralStorages.LinkStorage;
            }
        }

        private FieldStorage FieldStorage
        {
            get
            {
                return GeneralStorages.FieldStorage;
            }
        }

        private CustomValueStorage CustomValueStorage
        {
            get
            {
                return GeneralStorages.CustomValueStorage;
            }
        }

        private ObjectAuditTrailStorage ObjectAuditTrailStorage
        {
            get
            {
                return GeneralStorages.AuditTrailStorage;
            }
        }

        private ItemOrderStorage ItemOrderStorage
        {
            get
            {
                return GeneralStorages.OrderStorage;
            }
        }

        /// <summary>
        /// Decides whether a stored type version may be deleted; both physical delete paths call it
        /// before removing rows.
        /// </summary>
        private VersionCompatibility Compatibility { get; set; }

        #endregion Specific helpers

        #region Data binding helpers

        /// <summary>
        /// Collects the columns of bindings whose flags intersect the statement type; a binding is
        /// dropped as a whole when any of its columns is absent from the schema. GetBoundValues
        /// filters with binding.IsUsedBySchema instead, and callers pair the two lists by position,
        /// so both tests have to agree for every binding.
        /// </summary>
        private IEnumerable<DataColumn> GetBoundColumns
            (IEnumerable<ColumnBinding> bindings, StatementTypes statementType, Version schemaVersion)
        {
            List<DataColumn> result = new List<DataColumn>();
            foreach (ColumnBinding binding in bindings)
            {
                if ((binding.StatementTypes & statementType) != 0)
                {
                    bool isColumnSet = true;
                    List<DataColumn> boundColumns
                        = binding.GetColumns(schemaVersion).ToList();
                    foreach (DataColumn column in boundColumns)
                    {
                        if (!DatabaseSchema.IsUsedBySchema(column, schemaVersion))
                        {
                            isColumnSet = false;
                            break;
                        }
                    }
                    if (isColumnSet)
                    {
                        result.AddRange(boundColumns);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Values follow binding order; each selected binding contributes its own values for the
        /// schema.
        /// </summary>
        private IEnumerable<object> GetBoundValues(object item,
            IEnumerable<ColumnBinding> bindings, StatementTypes statementType, Version schemaVersion)
        {
            List<object> result = new List<object>();
            foreach (ColumnBinding binding in bindings)
            {
                if ((binding.StatementTypes & statementType) != 0
                    && binding.IsUsedBySchema(schemaVersion))
                {
                    result.AddRange(binding.GetColumnValuesFromObject(item, schemaVersion));
                }
            }
            return result;
        }


        /// <summary>
        /// Row-to-object counterpart of GetBoundValues; bindings are applied in order, each reading
        /// its own columns from the map.
        /// </summary>
        private void SetBoundValues(object item,
            IEnumerable<ColumnBinding> bindings, IDictionary<DataColumn, object> values,
            StatementTypes statementType, Version schemaVersion)
        {
            foreach (ColumnBinding binding in bindings)
            {
                if ((binding.StatementTypes & statementType) != 0
                    && binding.IsUsedBySchema(schemaVersion))
                {
                    binding.DataRowToObject(values, item);
                }
            }
        }


        /// <summary>
        /// Yields the first primary-key column of each distinct table, in order of first
        /// appearance; columns from tables T1, T2, T1 give two keys, T1's and then T2's. Tables are
        /// gathered when enumeration starts, and a table without a primary key makes the index
        /// throw.
        /// </summary>
        private IEnumerable<DataColumn> GetKeyColumns(IEnumerable<DataColumn> columns)
        {
            IList<DataTable> tables=columns.Select(column => column.Table).Distinct().ToList();
            foreach (DataTable table in tables)
            {
                yield return table.PrimaryKey[0];
            }
        }


        /// <summary>
        /// Maps every key column to the same id; a column listed twice makes Dictionary.Add throw.
        /// </summary>
        private IEnumerable<KeyValuePair<DataColumn, object>> GetKeyParameters
            (IEnumerable<DataColumn> keyColumns, Guid id)
        {
            Dictionary<DataColumn, object> keyParameters = new Dictionary<DataColumn,object>();
            foreach (DataColumn column in keyColumns)
            {
                keyParameters.Add(column, id);
            }
            return keyParameters;
        }

        /// <summary>
        /// Closes the item's open version. First each supported simple storage invalidates its
        /// order and rows. Then every version row of the item whose invalidate number still equals
        /// FinalTransactionNumber receives the current transaction's id and number. After this,
        /// LoadItemData at the current transaction number or later no longer finds that version.
        /// </summary>
        private void InvalidateCurrentPhysicalVersion
            (Guid itemId, SaveOperationContext context, Version schemaVersion)
        {
            foreach (SimpleItemStorage typedStorage 
                in SimpleItemStorages.TypeStorages)
            {
                if (typedStorage.IsTypeSupported(schemaVersion))
                {
                    typedStorage.InvalidateAllOrder(itemId, context);
                    typedStorage.InvalidateAll(itemId, context, schemaVersion);
                }
            }

            {
                Dictionary<DataColumn, object> conditionData
                    = new Dictionary<DataColumn, object>();
                conditionData.Add(
                    DatabaseSchema.VersionItemIdColumn, itemId);
                conditionData.Add(
                    DatabaseSchema.VersionInvalidateTransactionNumberColumn,
                    TransactionLogMapper.FinalTransactionNumber);
                {
                    Dictionary<DataColumn, object> updateData
                        = new Dictionary<DataColumn, object>();
                    updateData.Add(
                        DatabaseSchema.VersionInvalidateTransactionIdColumn,
                        context.CurrentTransaction.Id);
                    updateData.Add(
                        DatabaseSchema.VersionInvalidateTransactionNumberColumn,
                        context.CurrentTransaction.Number);
                    CommandManager.Update(updateData, conditionData, -1);
                }
            }
        }

        #endregion Data binding helpers

    }
}
