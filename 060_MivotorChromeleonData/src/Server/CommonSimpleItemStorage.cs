/*
 * Writes the type-independent rows for simple items: one item row per new item, one version row
 * per version, and one order row per child under a parent. Each insert method builds a column list
 * from the schema version and a matching value list for each row, then packs many single-row
 * insert statements into batch commands sent through the CommandManager. Rows whose item type the
 * schema does not support are skipped. Links and custom values are handed as per-version
 * dictionaries to the link and custom-value storages held by GeneralStorages. InsertVersionsCommon
 * needs an items dictionary that lists every item referenced by the versions it receives.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using Mivotor.Chromeleon.Data.Common;

using log4net;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Internal class which encapsulates the database access needed for generic (i.e. type independent)
    /// simple item values.
    /// </summary>
    internal class CommonSimpleItemStorage
    {
        /// <summary>
        /// One static logger, named through LogNames.PerformanceName, is shared by all instances
        /// and handed to every PerformanceTimer created here.
        /// </summary>
        private static readonly ILog s_PerformanceLog = LogManager.GetLogger(LogNames.PerformanceName(typeof(CommonSimpleItemStorage)));

        /// <summary>
        /// Creates a new instance of <see cref="CommonSimpleItemStorage"/>
        /// </summary>
        /// <param name="commandManager"><see cref="CommandManager"/> to be used to communicate with the database.</param>
        public CommonSimpleItemStorage(CommandManager commandManager, GeneralStorages generalStorages)
        {
            // Both dependencies are checked up front, so the other methods can use CommandManager
            // and the two storages reached through GeneralStorages without checking them again.
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }
            if (generalStorages == null)
            {
                throw new ArgumentNullException("generalStorages");
            }

            // Only these two references are stored; the link and custom-value storages are read
            // from GeneralStorages each time they are used.
            this.CommandManager = commandManager;
            this.CommonStorages = generalStorages;
        }

        /// <summary>
        /// Stores the passed item values to the database as part of a single batch command.
        /// </summary>
        /// <param name="items">Items to be stored.</param>
        public void InsertItemsCommon(IList<SimpleItemTransferData> items, SaveOperationContext context, Version schemaVersion)
        {
            // The null checks run before the empty-list test, so a null context or schema version
            // throws even when items is empty.
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // An empty list returns at once, with no timer started and no database call made.
            if (items.Count > 0)
            {
                using (new PerformanceTimer("InsertItemsCommon", items.Count, this.ConnectionId, PerformanceLog))
                {
                    // This list is built once per call and must name the same columns, in the same
                    // order, as each row's value list below, because the insert text comes from
                    // this list while the parameters come from the value list.
                    List<DataColumn> columns = new List<DataColumn>();
                    columns.Add(DatabaseSchema.ItemIdColumn);
                    // From the refactored schema on, the create-number column is replaced by
                    // create and last-update transaction id columns. The last-update and
                    // last-item-update number columns are present in every schema.
                    if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                    {
                        columns.Add(DatabaseSchema.ItemCreateTransactionIdColumn);
                        columns.Add(DatabaseSchema.ItemLastUpdateTransactionIdColumn);
                    }
                    else
                    {
                        columns.Add(DatabaseSchema.ItemCreateTransactionNumberColumn);
                    }
                    columns.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn);
                    columns.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn);
                    // The unversioned additional data column exists only from this schema version
                    // on.
                    if (schemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
                    {
                        columns.Add(DatabaseSchema.ItemUnversionedAdditionalDataColumn);
                    }

                    // Offset of the next row's first parameter within the current batch. It grows
                    // by columns.Count per row and goes back to 0 after each flush, so with 6
                    // columns the rows get offsets 0, 6, 12 and so on.
                    int parameterNameSuffix = 0;
                    var commands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                    foreach (var si in items)
                    {
                        // Items of unsupported types add no command and use no parameter offset,
                        // so they leave no gap in the batch.
                        if (IsTypeSupported(si.TypeId, schemaVersion))
                        {
                            List<KeyValuePair<DataColumn, object>> columnValuesList = new List<KeyValuePair<DataColumn, object>>();
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemIdColumn, si.Id));
                            if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemCreateTransactionIdColumn, si.CreateTransactionLogId));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemLastUpdateTransactionIdColumn, si.LastUpdateTransactionLogId));

                                // In the refactored schema both update numbers come from the save
                                // context rather than the item. Every row in one call therefore
                                // shares the context's NewTransactionNumber and the current
                                // transaction's Number.
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemLastUpdateTransactionNumberColumn, context.NewTransactionNumber));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn, context.CurrentTransaction.Number));
                            }
                            else
                            {
                                // In older schemas, both the last-update and last-item-update
                                // columns take the item's LastUpdateTransactionLogNumber.
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemCreateTransactionNumberColumn, si.CreateTransactionLogNumber));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemLastUpdateTransactionNumberColumn, si.LastUpdateTransactionLogNumber));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn, si.LastUpdateTransactionLogNumber));
                            }
                            if (schemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemUnversionedAdditionalDataColumn, si.AdditionalData));
                            }

                            // The same suffix is passed to both calls, so the statement text and
                            // its parameters are built from the same offset and do not clash with
                            // other rows in the batch.
                            string commandText = this.CommandManager.CreateInsertCommandText(columns, parameterNameSuffix);
                            IEnumerable<CommandParameter> parameters = this.CommandManager.GetParametersFromColumnValues(columnValuesList, parameterNameSuffix);
                            commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters));

                            parameterNameSuffix += columns.Count;
                            // A flush happens when the next row would push the count past 300.
                            // With 6 columns, 49 rows reach 294 and 294 + 6 is not over 300. The
                            // 50th row reaches 300, and 306 triggers the flush, so each batch
                            // carries 300 parameters. With 4 columns a batch holds 75 rows.
                            if (parameterNameSuffix + columns.Count > 300)
                            {
                                var batchCommand = this.CommandManager.CreateBatchCommand(commands);
                                this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                                parameterNameSuffix = 0;
                                // The list and the suffix are reset together, so the next row
                                // starts again at offset 0 in a fresh batch.
                                commands.Clear();
                            }
                        }
                    }

                    // Sends the rows left after the loop. This is skipped when the last row caused
                    // a flush or when every item was of an unsupported type.
                    if (commands.Count > 0)
                    {
                        var batchCommand = this.CommandManager.CreateBatchCommand(commands);
                        this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new type-independent "item" row for each data item and then stores this as part of a database
        /// transaction. The actual type-specific values are stored separately using extended and
        /// implementation-specific concrete storage mechanisms.
        /// </summary>
        /// <param name="items">New data items to be stored to the database.</param>
        /// <param name="parentId">Persistent ID of the passed <paramref name="items"/>' parent.</param>
        public void InsertNewItems(IList<SimpleItemTransferData> items, Guid parentId, SaveOperationContext context, Version schemaVersion)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            // Existing children are read from the version rows whose parent id is parentId. Only
            // items whose id is not among them go on to be inserted. For example, if A and B are
            // stored under the parent and items holds A and C, only C is inserted.
            HashSet<Guid> existingItems = new HashSet<Guid>(this.GetAllItems(parentId));
            // ToList fixes the filtered set before inserting, so the filter is not run again
            // against the set or the database during the insert.
            var newItems = items.Where(si => !existingItems.Contains(si.Id)).ToList();

            // The null check on context is left to InsertItemsCommon, which runs it even when no
            // new items remain.
            this.InsertItemsCommon(newItems, context, schemaVersion);
        }

        /// <summary>
        /// Creates a version row for each item.
        /// </summary>
        /// <param name="versions">List of new versions.</param>
        /// <param name="items">Dictionary of new items for which the passed <paramref name="versions"/> are valid,
        /// keyed by their parent's ID.</param>
        public void InsertVersionsCommon(IList<SimpleVersionTransferData> versions, IDictionary<Guid, IList<SimpleItemTransferData>> items, Version schemaVersion)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // With no versions, no lookup maps are built and the database is not touched.
            if (versions.Count > 0)
            {
                using (new PerformanceTimer("InsertVersionsCommon", versions.Count, this.ConnectionId, PerformanceLog))
                {
                    // Flattens the dictionary into two maps keyed by child item id. If the same
                    // child id appears under two parents, the indexer overwrites the first entry,
                    // so the parent enumerated last wins.
                    var parentIdByChildId = new Dictionary<Guid, Guid>();
                    var itemsByChildId = new Dictionary<Guid, SimpleItemTransferData>();

                    foreach (var parentChildKvp in items)
                    {
                        Guid parentId = parentChildKvp.Key;
                        foreach (var child in parentChildKvp.Value)
                        {
                            parentIdByChildId[child.Id] = parentId;
                            itemsByChildId[child.Id] = child;
                        }
                    }

                    // Depending on the schema version, the list holds from 11 to 17 columns: 8
                    // always, plus optional copied id, type version, comment, two transaction id
                    // columns and extension data, plus 3 number columns.
                    List<DataColumn> columns = new List<DataColumn>();
                    columns.Add(DatabaseSchema.VersionIdColumn);
                    columns.Add(DatabaseSchema.VersionItemIdColumn);
                    columns.Add(DatabaseSchema.VersionNameColumn);
                    columns.Add(DatabaseSchema.VersionUniqueNameColumn);
                    columns.Add(DatabaseSchema.VersionTypeColumn);
                    columns.Add(DatabaseSchema.VersionParentIdColumn);
                    columns.Add(DatabaseSchema.VersionParentRelationTypeColumn);
                    columns.Add(DatabaseSchema.VersionRelativeIdColumn);
                    if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
                    {
                        columns.Add(DatabaseSchema.VersionCopiedIdColumn);
                    }
                    if (schemaVersion >= SchemaVersions.VersionWithTypeVersion)
                    {
                        columns.Add(DatabaseSchema.VersionTypeVersionColumn);
                    }
                    if (schemaVersion >= SchemaVersions.VersionWithGeneralComment)
                    {
                        columns.Add(DatabaseSchema.VersionCommentColumn);
                    }
                    if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                    {
                        columns.Add(DatabaseSchema.VersionCreateTransactionIdColumn);
                        columns.Add(DatabaseSchema.VersionInvalidateTransactionIdColumn);
                    }
                    // The create, invalidate and last-siblings number columns exist in every
                    // schema; only the fields their values come from change.
                    columns.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
                    columns.Add(DatabaseSchema.VersionInvalidateTransactionNumberColumn);
                    columns.Add(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn);
                    if (schemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
                    {
                        columns.Add(DatabaseSchema.VersionExtensionDataColumn);
                    }

                    int parameterNameSuffix = 0;
                    var commands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                    foreach (var sv in versions)
                    {
                        Guid parentId;
                        // A version whose item is missing from items throws an ArgumentException
                        // with no message. This check runs before the type check, so items of
                        // unsupported types must be listed too. Batches flushed earlier in the
                        // loop have already been sent by then.
                        if (!parentIdByChildId.TryGetValue(sv.ItemId, out parentId))
                        {
                            throw new ArgumentException();
                        }
                        SimpleItemTransferData childItem;
                        if (!itemsByChildId.TryGetValue(sv.ItemId, out childItem))
                        {
                            throw new ArgumentException();
                        }

                        // Versions of unsupported item types are skipped after the lookup, without
                        // adding a command or using a parameter offset.
                        if (IsTypeSupported(childItem.TypeId, schemaVersion))
                        {
                            // The unique name is RelativeId formatted with the invariant culture,
                            // so it does not depend on the thread's culture. The same value is
                            // also stored unformatted in the relative-id column.
                            string relativeIdText = childItem.RelativeId.ToString(CultureInfo.InvariantCulture);

                            List<KeyValuePair<DataColumn, object>> columnValuesList = new List<KeyValuePair<DataColumn, object>>();
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionIdColumn, sv.VersionId));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionItemIdColumn, sv.ItemId));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionNameColumn, sv.Name));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionUniqueNameColumn, relativeIdText));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionTypeColumn, childItem.TypeId));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionParentIdColumn, parentId));
                            // Every version row written here gets the same fixed parent relation
                            // type.
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionParentRelationTypeColumn, ParentChildRelationType.CitationParentHasChildren));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionRelativeIdColumn, childItem.RelativeId));
                            if (schemaVersion >= SchemaVersions.VersionWithCopiedId)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionCopiedIdColumn, childItem.CopiedId));
                            }
                            if (schemaVersion >= SchemaVersions.VersionWithTypeVersion)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionTypeVersionColumn, string.Empty));
                            }
                            if (schemaVersion >= SchemaVersions.VersionWithGeneralComment)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionCommentColumn, sv.Comment));
                            }
                            if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionCreateTransactionIdColumn, sv.CreateTransactionLogId));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionInvalidateTransactionIdColumn, sv.InvalidateTransactionLogId));
                                
                                // The refactored schema takes the create and invalidate numbers
                                // from CreateTransactionNumber and InvalidateTransactionNumber.
                                // Older schemas use the fields with the 70 suffix.
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionCreateTransactionNumberColumn, sv.CreateTransactionNumber));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionInvalidateTransactionNumberColumn, sv.InvalidateTransactionNumber));
                            }
                            else
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionCreateTransactionNumberColumn, sv.CreateTransactionNumber70));
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionInvalidateTransactionNumberColumn, sv.InvalidateTransactionNumber70));
                            }
                            if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                            {
                                // In both schemas, the last-siblings number is set to the
                                // version's own create number.
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, sv.CreateTransactionNumber));
                            }
                            else
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, sv.CreateTransactionNumber70));
                            }
                            if (schemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
                            {
                                columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionExtensionDataColumn, sv.ExtensibleData));
                            }

                            string commandText = this.CommandManager.CreateInsertCommandText(columns, parameterNameSuffix);
                            IEnumerable<CommandParameter> parameters = this.CommandManager.GetParametersFromColumnValues(columnValuesList, parameterNameSuffix);
                            commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters));

                            parameterNameSuffix += columns.Count;
                            // With 17 columns, 16 rows reach 272 and 289 is not over 300, so the
                            // flush comes after 17 rows (289 parameters). With 11 columns it comes
                            // after 27 rows (297 parameters).
                            if (parameterNameSuffix + columns.Count > 300)
                            {
                                var batchCommand = this.CommandManager.CreateBatchCommand(commands);
                                this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                                parameterNameSuffix = 0;
                                commands.Clear();
                            }
                        }
                    }

                    if (commands.Count > 0)
                    {
                        var batchCommand = this.CommandManager.CreateBatchCommand(commands);
                        this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the links by delegating to <see cref="ItemLinkStorage"/>.
        /// </summary>
        /// <param name="versions">List of new versions.</param>
        public void InsertLinks(IList<SimpleVersionTransferData> versions)
        {
            // Only versions with at least one link are collected, keyed by version id.
            // Dictionary.Add throws if two such versions share a VersionId. The link storage is
            // called even when nothing was collected.
            var linksByVersionId = new Dictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>>();
            foreach (var version in versions)
            {
                if (version.Links != null && version.Links.Count > 0)
                {
                    linksByVersionId.Add(version.VersionId, version.Links);
                }
            }

            this.LinkStorage.Insert(linksByVersionId);
        }

        /// <summary>
        /// Creates the custom values by delegating to <see cref="CustomValueStorage"/>.
        /// </summary>
        /// <param name="versions">List of new versions.</param>
        public void InsertCustomValues(IList<SimpleVersionTransferData> versions)
        {
            // Mirrors InsertLinks: versions with no custom values are left out, a repeated
            // VersionId makes Add throw, and the storage is called even with an empty dictionary.
            var customValuesByVersionId = new Dictionary<Guid, IDictionary<string, IList<CustomValueTransferData>>>();
            foreach (var version in versions)
            {
                if (version.CustomValues != null && version.CustomValues.Count > 0)
                {
                    customValuesByVersionId.Add(version.VersionId, version.CustomValues);
                }
            }

            this.CustomValueStorage.Insert(customValuesByVersionId);
        }

        /// <summary>
        /// Stores the order of passed children items as part of a database transaction.
        /// </summary>
        /// <param name="versions">List of child versions and their parents ordered correctly.</param>
        public void InsertOrder(IList<KeyValuePair<KeyValuePair<Guid, ItemTypeId>, IList<SimpleVersionTransferData>>> versions, Version schemaVersion)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            // The timer is given the total number of children across all parents, which equals the
            // number of order rows to write.
            int parameterCount = versions.Sum(p => p.Value.Count);
            using (new PerformanceTimer("InsertOrder", parameterCount, this.ConnectionId, PerformanceLog))
            {
                // These seven columns are used for every schema version; only the fields that fill
                // the two transaction-number columns change.
                var columns = new List<DataColumn>()
            {
                DatabaseSchema.ItemOrderParentIdColumn,
                DatabaseSchema.ItemOrderChildIdColumn,
                DatabaseSchema.ItemOrderSequentialNumberColumn,
                DatabaseSchema.ItemOrderChildTypeColumn,
                DatabaseSchema.ItemOrderRelationColumn,
                DatabaseSchema.ItemOrderCreateTransactionNumberColumn,
                DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn
            };

                int parameterNameSuffix = 0;
                var commands = new List<KeyValuePair<string, IEnumerable<CommandParameter>>>();

                foreach (var versionEntry in versions)
                {
                    // Each entry's key pairs a parent id with one child type, and that type is
                    // written for every child in the entry regardless of the child itself.
                    Guid parentId = versionEntry.Key.Key;
                    ItemTypeId childType = versionEntry.Key.Value;
                    var childVersions = versionEntry.Value;

                    // Sequence numbers restart at 1 for each entry and follow list order. Three
                    // children get 1, 2 and 3, and the first child of the next entry gets 1 again,
                    // even when that entry has the same parent.
                    int sequenceNumber = 1;
                    foreach (var child in childVersions)
                    {
                        List<KeyValuePair<DataColumn, object>> columnValuesList = new List<KeyValuePair<DataColumn, object>>();
                        columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderParentIdColumn, parentId));
                        columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderChildIdColumn, child.ItemId));
                        columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderSequentialNumberColumn, sequenceNumber));
                        columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderChildTypeColumn, childType));
                        columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderRelationColumn, ParentChildRelationType.CitationParentHasChildren));
                        if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                        {
                            // As with version rows, the refactored schema uses the plain
                            // transaction numbers, while older schemas use the fields with the 70
                            // suffix.
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderCreateTransactionNumberColumn, child.CreateTransactionNumber));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, child.InvalidateTransactionNumber));
                        }
                        else
                        {
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderCreateTransactionNumberColumn, child.CreateTransactionNumber70));
                            columnValuesList.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, child.InvalidateTransactionNumber70));
                        }

                        string commandText = this.CommandManager.CreateInsertCommandText(columns, parameterNameSuffix);
                        IEnumerable<CommandParameter> parameters = this.CommandManager.GetParametersFromColumnValues(columnValuesList, parameterNameSuffix);
                        commands.Add(new KeyValuePair<string, IEnumerable<CommandParameter>>(commandText, parameters));

                        parameterNameSuffix += columns.Count;
                        // With the fixed 7 columns, 42 rows reach 294, and 294 + 7 exceeds 300, so
                        // each batch carries 42 rows and 294 parameters.
                        if (parameterNameSuffix + columns.Count > 300)
                        {
                            var batchCommand = this.CommandManager.CreateBatchCommand(commands);
                            this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                            parameterNameSuffix = 0;
                            commands.Clear();
                        }

                        // Incremented after the row is queued, so a flush does not affect the
                        // numbering within the current entry.
                        sequenceNumber++;
                    }
                }

                if (commands.Count > 0)
                {
                    var batchCommand = this.CommandManager.CreateBatchCommand(commands);
                    this.CommandManager.Execute(batchCommand.Key, batchCommand.Value, -1);
                }
            }
        }

        /// <summary>
        /// Deletes all links for the specified set of versions by delegating to <see cref="ItemLinkStorage"/>.
        /// </summary>
        public void DeleteSourceLinks(IEnumerable<Guid> versionIds)
        {
            this.LinkStorage.DeleteSourceLinks(versionIds);
        }

        /// <summary>
        /// Deletes all links for the specified set of targets by delegating to <see cref="ItemLinkStorage"/>.
        /// </summary>
        public void DeleteTargetLinks(IEnumerable<Guid> itemIds)
        {
            this.LinkStorage.DeleteTargetLinks(itemIds);
        }

        /// <summary>
        /// Deletes all custom values for the specified set of versions by delegating to <see cref="CustomValueStorage"/>.
        /// </summary>
        public void DeleteCustomValues(IEnumerable<Guid> versionIds)
        {
            this.CustomValueStorage.Delete(versionIds);
        }

        /// <summary>
        /// Determines whether the passed item type is supported by current schema verion.
        /// </summary>
        /// <returns><see langword="true"/>, if the specified item type is supported by
        /// current schema version. Otherwise, <see langword="false"/>.</returns>
        public static bool IsTypeSupported(ItemTypeId type, Version schemaVersion)
        {
            // Only SystemSuitabilityTest depends on the schema version, being supported from the
            // version with its table on; every other type is supported in any schema.
            switch (type)
            {
                case ItemTypeId.SystemSuitabilityTest: return schemaVersion >= SchemaVersions.VersionWithSstTable;

                default: return true;
            }
        }

        /// <summary>
        /// Gets all the direct children of the specified item.
        /// </summary>
        private IEnumerable<Guid> GetAllItems(Guid parentId)
        {
            List<Guid> result = new List<Guid>();
            // The condition maps the version parent-id column to parentId, and only the item-id
            // column is requested, so each returned row yields one child item id.
            Dictionary<DataColumn, object> condition = new Dictionary<DataColumn, object>() { { DatabaseSchema.VersionParentIdColumn, parentId } };
            List<DataColumn> selectedColumns = new List<DataColumn>() { DatabaseSchema.VersionItemIdColumn };
            foreach (var columnValues in this.CommandManager.Select(condition, selectedColumns))
            {
                // The value is cast straight to Guid, so the column must hold a Guid for every
                // returned row.
                Guid itemId = (Guid)columnValues[DatabaseSchema.VersionItemIdColumn];
                result.Add(itemId);
            }
            // Distinct is applied because more than one version row can carry the same item id. It
            // is evaluated lazily over the already filled list, so the database is queried only
            // once per call.
            return result.Distinct();
        }

        private CommandManager CommandManager { get; set; }
        private GeneralStorages CommonStorages { get; set; }
        /// <summary>
        /// Read through CommonStorages on each access rather than stored, so it always reflects the
        /// instance GeneralStorages currently holds.
        /// </summary>
        private ItemLinkStorage LinkStorage { get { return CommonStorages.LinkStorage; } }
        private CustomValueStorage CustomValueStorage { get { return CommonStorages.CustomValueStorage; } }
        /// <summary>
        /// Used only to label the performance timers with the connection the commands run on.
        /// </summary>
        private string ConnectionId { get { return this.CommandManager.ConnectionManager.ConnectionId; } }
        private static ILog PerformanceLog { get { return s_PerformanceLog; } }
    }
}
