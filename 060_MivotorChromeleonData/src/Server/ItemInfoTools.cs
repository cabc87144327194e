/*
 * Reads item and version rows through a CommandManager and answers questions about items: whether
 * they exist, their version history, current version, children, versioned ancestors and
 * last-update transaction numbers. Most version queries funnel into the private GetVersions
 * overload, which picks columns by schema version, sorts rows by item id and creation transaction
 * and groups them into one list per item. Ancestor lookups first check a type-level set built once
 * from the item type graph, then walk parent links upward with one query per level. Queries over
 * many ids split them into chunks of 300, each sent as one IN expression. The CommandManager given
 * to the constructor is the only instance state; the connection metadata and SQL syntax helper are
 * read from it on each access.
 */
using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Class containing support methods for queries over item versions.
    /// </summary>
    internal class ItemInfoTools
    {
        #region Static Methods

        /// <summary>
        /// Collects, without duplicates, every item type that sits somewhere below a versioned type
        /// in the type graph, starting the walk at the root type with no versioned type above it.
        /// </summary>
        static HashSet<ItemTypeId> InitTypesWithVersionedAncestor()
        {
            return new HashSet<ItemTypeId>(GetChildTypesForVersioningRecursively(ItemTypeId.RootItem, false, new HashSet<ItemTypeId>()));
        }

        /// <summary>
        /// Walks the type graph depth-first, yielding a child type only when some type above it on
        /// the current path is versioned. For Root -&gt; A (versioned) -&gt; B, A is not yielded
        /// because nothing above it is versioned, but the call for A's children passes true, so B
        /// is yielded. A type reachable by several paths can be yielded several times; the caller's
        /// HashSet removes the repeats.
        /// </summary>
        static IEnumerable<ItemTypeId> GetChildTypesForVersioningRecursively(ItemTypeId parentType,
                                                                             bool pathIsVersioned,
                                                                             HashSet<ItemTypeId> typesOnPath)
        {
            foreach (ItemRelation childRelation in ItemTypeInfoCollection.Types[parentType].ChildRelations)
            {
                ItemTypeId childType = childRelation.ChildType;

                // Skipping a type already on the current path stops cycles in the type graph from
                // recursing without end.
                if (typesOnPath.Contains(childType)) continue;

                if (pathIsVersioned)
                {
                    yield return childType;
                }

                // Each branch gets its own copy of the path set, so types seen on one branch do
                // not block the same type on a sibling branch.
                HashSet<ItemTypeId> childPath = new HashSet<ItemTypeId>(typesOnPath);
                childPath.Add(childType);

                ItemTypeInfo childInfo = ItemTypeInfoCollection.Types[childType];
                // Once the path is versioned it stays versioned for everything below, whether or
                // not the child type itself is versioned.
                bool parentIsVersioned = pathIsVersioned || childInfo.IsVersioned;

                foreach (ItemTypeId childOfChildType in GetChildTypesForVersioningRecursively(childType, parentIsVersioned, childPath))
                {
                    yield return childOfChildType;
                }
            }
        }

        #endregion


        #region Fields

        /// <summary>
        /// Filled by the static initializer when the class is first used, so later lookups never
        /// touch the database or walk the type graph again.
        /// </summary>
        static readonly HashSet<ItemTypeId> s_TypesWithVersionedAncestor = InitTypesWithVersionedAncestor();

        #endregion


        #region Construction

        /// <summary>
        /// Every query in this class runs through this command manager, which also supplies the
        /// connection metadata and SQL syntax helper.
        /// </summary>
        public ItemInfoTools(CommandManager commandManager)
        {
            if (commandManager == null)
            {
                throw new ArgumentNullException("commandManager");
            }

            CommandManager = commandManager;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Counts rows in the item table with this id; any count of one or more means the item
        /// exists.
        /// </summary>
        public bool ItemExists(Guid itemId)
        {
            IDictionary<DataColumn, object> whereColumns = new Dictionary<DataColumn, object>();
            whereColumns.Add(DatabaseSchema.ItemIdColumn, itemId);

            SelectExpression expression =
                new SelectExpression(SyntaxHelper, "COUNT", "COUNT(1)", typeof(int), null);

            int count = CommandManager.SelectScalar<int>(whereColumns, expression);

            return count >= 1;
        }


        /// <summary>
        /// Recurses up the parent chain with one parent query per level and returns the highest
        /// versioned item above the child, or Guid.Empty when there is none. For H under G
        /// (versioned) under F (versioned), whose own type has no versioned ancestor: the call for
        /// F returns empty, so G's call returns F because F is versioned, and H's call then passes
        /// F on up.
        /// </summary>
        public Guid GetTopmostVersionedAncestor(Guid childId, ItemTypeId childType)
        {
            // The type-level set lets the walk stop without a query when the child's type can
            // never sit below a versioned type.
            if (CanHaveVersionedAncestor(childType))
            {
                var idAndTypeKVP = GetParentIdAndType(childId);
                var parentId = idAndTypeKVP.Key;
                var parentType = idAndTypeKVP.Value;
                var guid = GetTopmostVersionedAncestor(parentId, parentType);

                // No versioned item exists above the parent, so the parent itself is the topmost
                // if its type is versioned.
                if (guid == Guid.Empty)
                {
                    return IsTypeVersioned(parentType) ? parentId : Guid.Empty;
                }

                return guid;
            }

            return Guid.Empty;
        }


        /// <summary>
        /// Same result as GetTopmostVersionedAncestor, but starts from a known parent id, so the
        /// child need not have a stored version row; the parent's type is read with its own query.
        /// </summary>
        public Guid GetTopmostVersionedAncestorFromParent(Guid parentId, ItemTypeId childType)
        {
            if (CanHaveVersionedAncestor(childType))
            {
                var parentType = GetType(parentId);
                var guid = GetTopmostVersionedAncestor(parentId, parentType);

                if (guid == Guid.Empty)
                {
                    return IsTypeVersioned(parentType) ? parentId : Guid.Empty;
                }

                return guid;
            }

            return Guid.Empty;
        }


        /// <summary>
        /// Reads the highest creation transaction number in the logical version table for this
        /// item; a result of zero is reported as -1.
        /// </summary>
        public long GetLastLogicalVersionTransaction(Guid itemId)
        {
            IDictionary<DataColumn, object> whereColumns = new Dictionary<DataColumn, object>();
            whereColumns.Add(DatabaseSchema.LogicalVersionItemIdColumn, itemId);

            SelectExpression expression = new SelectExpression(SyntaxHelper,
                                                                "MAX({0})", DatabaseSchema.LogicalVersionCreateTransactionNumberColumn, null);

            long maxTransactionNo = CommandManager.SelectScalar<long>(whereColumns, expression);

            if (maxTransactionNo == 0)
            {
                return -1;
            }

            return maxTransactionNo;
        }


        /// <summary>
        /// Filters version rows by item id, so at most one group comes back; it holds that item's
        /// versions in ascending creation-transaction order. Only cache-item types are kept, and an
        /// item with no matching rows gives an empty list.
        /// </summary>
        public IList<VersionRecord> GetVersions(Guid itemId, Version schemaVersion)
        {
            IList<QueryExpression> expressions = new List<QueryExpression>();
            expressions.Add(new ColumnEqualsValueExpression(Metadata,
                                                            DatabaseSchema.VersionItemIdColumn,
                                                            itemId, 0));

            IList<IList<VersionRecord>> records = GetVersions(expressions, true, schemaVersion);

            if (records.Count > 0)
            {
                return records[0];
            }

            return new List<VersionRecord>();
        }


        /// <summary>
        /// The newest version is current only when its invalidation number is at least the
        /// current-version marker; in every other case, including no versions at all,
        /// NoDataRowException is thrown.
        /// </summary>
        public VersionRecord GetCurrentVersion(Guid itemId, Version schemaVersion)
        {
            IList<VersionRecord> records = GetVersions(itemId, schemaVersion);

            if (records.Count > 0)
            {
                // The list is sorted by creation transaction, so the last entry is the newest
                // version.
                VersionRecord versionRecord = records.Last();
                if (versionRecord.InvalidateTransactionNumber >= TransactionConstants.CurrentVersionTransactionNumber)
                {
                    return versionRecord;
                }
            }

            throw new NoDataRowException();
        }


        /// <summary>
        /// Returns the newest version whether or not it has been invalidated, and throws
        /// NoDataRowException when the item has no versions.
        /// </summary>
        public VersionRecord GetLastVersion(Guid itemId, Version schemaVersion)
        {
            IList<VersionRecord> records = GetVersions(itemId, schemaVersion);

            if (records.Count > 0)
            {
                return records.Last();
            }

            throw new NoDataRowException();
        }


        /// <summary>
        /// Builds raw SQL for the highest logical version number of the item. The doubled braces
        /// survive string.Format as a literal {0}, which the command manager replaces with the
        /// single parameter taken from the equality expression at parameter index 0.
        /// </summary>
        public int GetCurrentVersionNumber(Guid itemId)
        {
            IDictionary<DataColumn, object> whereColumns = new Dictionary<DataColumn, object>();
            whereColumns.Add(DatabaseSchema.LogicalVersionItemIdColumn, itemId);

            string commandText = string.Format(CultureInfo.InvariantCulture, "SELECT MAX({0}) FROM {1} WHERE {2} = {{0}}",
                                               SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LogicalVersionNumberColumn),
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.LogicalVersionTable),
                                               SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.LogicalVersionItemIdColumn));

            var expression = new ColumnEqualsValueExpression(Metadata,
                                                             DatabaseSchema.LogicalVersionItemIdColumn, itemId, 0);

            IEnumerable<CommandParameter> commandParameters = expression.GetCommandParameters();

            int number = CommandManager.SelectScalar<int>(commandText, commandParameters, 0);

            return number;
        }


        /// <summary>
        /// Builds the path of a container item by joining the item, container and version tables on
        /// the item id, and reads the container path, version name and type. Only the first
        /// returned row is used.
        /// </summary>
        public string GetConcatenatedPath(Guid id)
        {
            const string commandFormat =
                "SELECT CON.{7}, VER.{8}, VER.{9} FROM {1} CON JOIN {0} OBJ ON OBJ.{3} = CON.{4} JOIN {2} VER ON OBJ.{3} = VER.{5} WHERE OBJ.{3} = {{0}}";

            string commandText = string.Format(CultureInfo.InvariantCulture, commandFormat,
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ItemTable),
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.ContainerTable),
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ItemIdColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerIdColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionItemIdColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentIdColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.ContainerPathColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionNameColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionTypeColumn));

            List<KeyValuePair<DataColumn, object>> keyColumns = new List<KeyValuePair<DataColumn, object>>();
            keyColumns.Add(new KeyValuePair<DataColumn, object>(DatabaseSchema.VersionItemIdColumn, id));

            List<DataColumn> selectColumns = new List<DataColumn>();
            selectColumns.Add(DatabaseSchema.ContainerPathColumn);
            selectColumns.Add(DatabaseSchema.VersionNameColumn);
            selectColumns.Add(DatabaseSchema.VersionTypeColumn);

            foreach (IDictionary<DataColumn, object> row in CommandManager.Select(commandText, keyColumns, selectColumns))
            {
                CommandManager.CheckResultColumn(row, DatabaseSchema.ContainerPathColumn, typeof(string));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionNameColumn, typeof(string));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionTypeColumn, typeof(int));

                string path = (string)row[DatabaseSchema.ContainerPathColumn];
                string name = (string)row[DatabaseSchema.VersionNameColumn];
                ItemTypeId type = (ItemTypeId)row[DatabaseSchema.VersionTypeColumn];


                // A data source gives an empty path; a subfolder or sequence adds its name to the
                // container path, for example "A/B" plus "C" gives "A/B/C", or just "C" when the
                // path is null or empty. Any other type throws DataAdapterException.
                switch(type)
                {
                    case ItemTypeId.DataSource:
                        return string.Empty;
  
                    case ItemTypeId.SubFolder:
                    case ItemTypeId.Sequence:

                        if (string.IsNullOrEmpty(path))
                        {
                            return name;
                        }
                        return path + "/" + name;

                    default:
                        throw new DataAdapterException();
                }
            }

            // Reached only when the query returns no rows.
            throw new NoDataRowException();
        }


        /// <summary>
        /// Passing the current-version marker as both window bounds keeps child versions created
        /// before it and invalidated after it, which are the live ones; the per-child groups are
        /// flattened into one list.
        /// </summary>
        public IList<VersionRecord> GetCurrentChildren(Guid itemId, Version schemaVersion)
        {
            return (from childVersions in GetChildVersions(itemId,
                                                           TransactionConstants.CurrentVersionTransactionNumber,
                                                           TransactionConstants.CurrentVersionTransactionNumber,
                                                           true, schemaVersion)
                    from version in childVersions
                    select version).ToList();
        }


        /// <summary>
        /// A window from 0 to the final transaction number keeps every version of every child,
        /// grouped into one list per child in creation order.
        /// </summary>
        public IList<IList<VersionRecord>> GetChildrenVersions(Guid parentId, Version schemaVersion)
        {
            return GetChildVersions(parentId, 0,
                                              TransactionConstants.FinalTransactionNumber, true, schemaVersion);
        }


        /// <summary>
        /// Collects the item's versions and then, level by level, the versions of children of every
        /// item that qualifies as a parent, until a level yields no parents. With containers true,
        /// only container-type parents are expanded and only container children are loaded; with
        /// containers false, any type with child relations is expanded and only non-container
        /// children are loaded.
        /// </summary>
        public IList<VersionRecord> GetVersionsRecursively(Guid itemId, bool containers, Version schemaVersion)
        {
            var versions = GetVersions(itemId, schemaVersion).ToList();

            var parents = GetParentItems(versions, containers);

            while (parents.Count > 0)
            {
                var childVersions = GetChildrenVersions(from parent in parents select parent.Id, containers, schemaVersion);
                versions.AddRange(childVersions);
                // The next level's parents come only from the children just loaded, so each level
                // is queried once.
                parents = GetParentItems(childVersions, containers);
            }

            return versions;
        }


        /// <summary>
        /// Loads the versions of the children of all given parents, 300 parent ids per IN query,
        /// keeping only non-cache item types, and returns them as one flat list.
        /// </summary>
        public IList<VersionRecord> GetSimpleChildrenVersions(IEnumerable<Guid> parentIds, Version schemaVersion)
        {
            var versions = new List<VersionRecord>();
            foreach (IEnumerable<Guid> chunk in ChunkEnumerator.GetChunks<Guid>(parentIds, 300))
            {
                IList<QueryExpression> expressions = new List<QueryExpression>();
                var guidObjects = chunk.Cast<object>();
                expressions.Add(new ColumnOperatorInExpression(Metadata,
                    DatabaseSchema.VersionParentIdColumn, "IN", guidObjects, 0));

                var subVersions = from subList in GetVersions(expressions, false, schemaVersion)
                                  from record in subList
                                  select record;

                versions.AddRange(subVersions);
            }

            return versions;
        }


        /// <summary>
        /// Turns versions into item records for items that can have children. Subfolders and data
        /// sources always qualify; other types qualify only when they have child relations and
        /// foldersOnly is false. Keying by item id keeps one record per item, built from its last
        /// version in input order.
        /// </summary>
        public ICollection<ItemRecord> GetParentItems(IEnumerable<VersionRecord> versions, bool foldersOnly)
        {
            var records = new Dictionary<Guid, ItemRecord>();

            foreach (var version in versions)
            {
                var isFolder = ItemTypeInfoCollection.Types[version.TypeId].ChildRelations.Count > 0;
                // Sequences are not counted as containers here, unlike in the private GetVersions
                // filter.
                var isContainer = version.TypeId == ItemTypeId.SubFolder || version.TypeId == ItemTypeId.DataSource;
                if ((isFolder && !foldersOnly) || isContainer)
                {
                    records[version.Id] = new ItemRecord
                    {
                        Id = version.Id,
                        TypeId = version.TypeId,
                        ParentId = version.ParentId,
                        ParentRelation = version.ParentRelation,
                        CopiedId = version.CopiedId,
                    };
                }
            }

            return records.Values;
        }
        
        /// <summary>
        /// Builds one item record per distinct item id; when an item has several versions, the one
        /// seen last wins.
        /// </summary>
        public IEnumerable<ItemRecord> GetItemsFromVersions(IEnumerable<VersionRecord> versions)
        {
            var records = new Dictionary<Guid, ItemRecord>();
            foreach (var version in versions)
            {
                records[version.Id] = new ItemRecord
                {
                    Id = version.Id,
                    TypeId = version.TypeId,
                    ParentId = version.ParentId,
                    ParentRelation = version.ParentRelation,
                    CopiedId = version.CopiedId
                };
            }
            return records.Values;
        }


        /// <summary>
        /// Reads the last update transaction numbers of each item, 300 ids per query. Ids with no
        /// item row are missing from the result. Dictionary.Add throws if the same item id comes
        /// back in two chunks.
        /// </summary>
        public IDictionary<Guid, LastItemUpdates> GetLastItemUpdates(IEnumerable<Guid> ids, Version schemaVersion)
        {
            if (ids == null)
            {
                throw new ArgumentNullException("ids");
            }

            if (schemaVersion == null)
            {
                throw new ArgumentNullException("schemaVersion");
            }

            var lastItemUpdates = new Dictionary<Guid, LastItemUpdates>();

            foreach (var chunk in ChunkEnumerator.GetChunks<Guid>(ids, 300))
            {
                var expressions = new List<QueryExpression>();
                var guids = chunk.ToList();
                // A chunk of one id is sent as a plain equality instead of a one-element IN list.
                if (guids.Count == 1)
                {
                    expressions.Add(new ColumnEqualsValueExpression(Metadata,
                        DatabaseSchema.ItemIdColumn, guids[0], 0));
                }
                else
                {
                    expressions.Add(new ColumnOperatorInExpression(Metadata,
                        DatabaseSchema.ItemIdColumn, "IN", guids.Cast<object>(), 0));
                }

                var columns = new List<DataColumn>();
                columns.Add(DatabaseSchema.ItemIdColumn);
                columns.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn);
                columns.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn);
                // Older schemas lack the transaction id column, so it is selected and read only
                // from that schema version on; otherwise LastTransactionId stays Guid.Empty.
                if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                {
                    columns.Add(DatabaseSchema.ItemLastUpdateTransactionIdColumn);
                }

                foreach (IDictionary<DataColumn, object> row in CommandManager.Select(expressions, columns, new OrderColumn[0]))
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.ItemIdColumn, typeof(Guid));
                    var itemId = (Guid)row[DatabaseSchema.ItemIdColumn];

                    CommandManager.CheckResultColumn(row, DatabaseSchema.ItemLastUpdateTransactionNumberColumn, typeof(long));
                    var trxnNo = (long)row[DatabaseSchema.ItemLastUpdateTransactionNumberColumn];

                    CommandManager.CheckResultColumn(row, DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn, typeof(long));
                    var lastItemTxnNo = (long)row[DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn];

                    var lastTrxnId = Guid.Empty;
                    if (schemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns)
                    {
                        CommandManager.CheckResultColumn(row, DatabaseSchema.ItemLastUpdateTransactionIdColumn, typeof(Guid));
                        lastTrxnId = (Guid)row[DatabaseSchema.ItemLastUpdateTransactionIdColumn];
                    }

                    var itemUpdate = new LastItemUpdates{ LastTransactionNumber = trxnNo, LastExclusiveTransactionNumber = lastItemTxnNo, LastTransactionId = lastTrxnId};
                    lastItemUpdates.Add(itemId, itemUpdate);
                }
            }

            return lastItemUpdates;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// A set lookup only, with no database access.
        /// </summary>
        bool CanHaveVersionedAncestor(ItemTypeId type)
        {
            return s_TypesWithVersionedAncestor.Contains(type);
        }


        /// <summary>
        /// Self-joins the version table: the CHILD row matches the given item id, and the PARENT
        /// row is the one whose item id equals the child's parent id. The parent's id and type come
        /// from the first matching row, and NoDataRowException is thrown when there is none.
        /// </summary>
        KeyValuePair<Guid, ItemTypeId> GetParentIdAndType(Guid itemId)
        {
            const string commandFormat = "SELECT {0}.{3}, {0}.{5} FROM {2} {1}, {2} {0} WHERE {1}.{4} = {0}.{3} AND {1}.{3} = {6}";

            const string parentIdAlias = "PARENT";
            const string childIdAlias = "CHILD";
            // The seventh argument passes "{0}" through unchanged, leaving the parameter
            // placeholder in the SQL for the command manager to fill.
            string commandText = string.Format(commandFormat, parentIdAlias,
                                               childIdAlias,
                                               SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionItemIdColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentIdColumn),
                                               SyntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionTypeColumn),
                                               "{0}");

            // Result values are read back under these PARENT_ aliases, and the parameter is named
            // with the matching CHILD_ prefix.
            string parentIdAlias2 = string.Concat("PARENT", "_", DatabaseSchema.VersionItemIdColumn.ColumnName);
            string parentTypeAlias = string.Concat("PARENT", "_", DatabaseSchema.VersionTypeColumn.ColumnName);

            List<KeyValuePair<string, Type>> returnValue = new List<KeyValuePair<string, Type>>();
            returnValue.Add(new KeyValuePair<string, Type>(parentIdAlias2, DatabaseSchema.VersionItemIdColumn.DataType));
            returnValue.Add(new KeyValuePair<string, Type>(parentTypeAlias, DatabaseSchema.VersionTypeColumn.DataType));

            CommandTypeConverters typeConverters = CommandManager.TypeConverters;
            List<CommandParameter> parameters = new List<CommandParameter>();
            parameters.Add(new CommandParameter(typeConverters, string.Concat("CHILD", "_", DatabaseSchema.VersionItemIdColumn.ColumnName), itemId));

            foreach (IDictionary<string, object> row in CommandManager.Select(commandText, parameters, returnValue, -1))
            {
                return new KeyValuePair<Guid, ItemTypeId>((Guid)row[parentIdAlias2], (ItemTypeId)row[parentTypeAlias]);
            }

            throw new NoDataRowException();
        }


        /// <summary>
        /// Reads the type column of the version row with this item id and casts it straight to an
        /// item type.
        /// </summary>
        ItemTypeId GetType(Guid itemId)
        {
            IDictionary<DataColumn, object> whereColumns = new Dictionary<DataColumn, object>();
            whereColumns.Add(DatabaseSchema.VersionItemIdColumn, itemId);

            object parentTypeColumn = CommandManager.SelectScalar(whereColumns, DatabaseSchema.VersionTypeColumn);

            return (ItemTypeId)parentTypeColumn;
        }


        /// <summary>
        /// Keeps child versions whose lifetime overlaps the window: created before invalidateTxnNo
        /// and invalidated after createTxnNo. For a window of 100 to 200, a version created at 150
        /// and invalidated at 300 passes, because 150 &lt; 200 and 300 &gt; 100. The indices 0, 1
        /// and 2 give each expression its own parameter.
        /// </summary>
        IList<IList<VersionRecord>> GetChildVersions(Guid parentId, long createTxnNo, long invalidateTxnNo, bool cacheItems, Version schemaVersion)
        {
            ColumnOperatorValueExpression[] expressions = new ColumnOperatorValueExpression[]
            {
                new ColumnEqualsValueExpression(Metadata, DatabaseSchema.VersionParentIdColumn, parentId, 0),
                new ColumnOperatorValueExpression(Metadata, DatabaseSchema.VersionCreateTransactionNumberColumn, invalidateTxnNo, "<", 1),
                new ColumnOperatorValueExpression(Metadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, createTxnNo, ">", 2),
            };

            return GetVersions(expressions, cacheItems, schemaVersion);
        }


        /// <summary>
        /// Queries children of the given parents in chunks of 300 and keeps either only container
        /// types or only non-container types, depending on containers.
        /// </summary>
        IList<VersionRecord> GetChildrenVersions(IEnumerable<Guid> parentIds, bool containers, Version schemaVersion)
        {
            var versions = new List<VersionRecord>();
            foreach (var chunk in ChunkEnumerator.GetChunks<Guid>(parentIds, 300))
            {
                IList<QueryExpression> expressions = new List<QueryExpression>();
                var guidObjects = chunk.Cast<object>();
                expressions.Add(new ColumnOperatorInExpression(Metadata,
                    DatabaseSchema.VersionParentIdColumn, "IN", guidObjects, 0));

                versions.AddRange(GetVersions(expressions, containers, !containers, schemaVersion));
            }

            return versions;
        }


        /// <summary>
        /// Loads cache-item versions for the expressions, flattens the per-item groups and keeps a
        /// version when its container status matches the requested flags. Sequences, subfolders and
        /// data sources count as containers.
        /// </summary>
        IEnumerable<VersionRecord> GetVersions(IEnumerable<QueryExpression> expressions,
                                               bool containers,
                                               bool nonContainers,
                                               Version schemaVersion)
        {
            var versions = from subList in GetVersions(expressions, true, schemaVersion)
                           from record in subList
                           select record;

            var filteredVersions = new List<VersionRecord>();
            foreach (var version in versions)
            {
                var isContainer = version.TypeId == ItemTypeId.Sequence ||
                                    version.TypeId == ItemTypeId.SubFolder ||
                                    version.TypeId == ItemTypeId.DataSource;

                if ((isContainer && containers) || (!isContainer && nonContainers))
                {
                    filteredVersions.Add(version);
                }
            }

            return filteredVersions;
        }


        /// <summary>
        /// Central loader behind the other version queries. The schema version decides whether the
        /// type-version column is read and whether copied ids come from their own column or are
        /// converted from the older relative id. Rows are sorted by item id and then creation
        /// transaction, so each item's rows arrive together; a new group starts when the item id
        /// changes. Rows A@5, A@9, B@3 become [[A@5, A@9], [B@3]].
        /// </summary>
        IList<IList<VersionRecord>> GetVersions(IEnumerable<QueryExpression> expressions, bool cacheItems, Version schemaVersion)
        {
            bool versionedItemTypes = schemaVersion >= SchemaVersions.VersionWithTypeVersion;
            bool versionsHaveCopiedIds = schemaVersion >= SchemaVersions.VersionWithCopiedId;

            List<DataColumn> columns = new List<DataColumn>();
            columns.Add(DatabaseSchema.VersionItemIdColumn);
            columns.Add(DatabaseSchema.VersionIdColumn);
            columns.Add(DatabaseSchema.VersionParentIdColumn);
            columns.Add(DatabaseSchema.VersionParentRelationTypeColumn);
            columns.Add(DatabaseSchema.VersionTypeColumn);
            columns.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
            columns.Add(DatabaseSchema.VersionInvalidateTransactionNumberColumn);
            columns.Add(DatabaseSchema.VersionNameColumn);

            if (versionedItemTypes)
            {
                columns.Add(DatabaseSchema.VersionTypeVersionColumn);
            }

            if (versionsHaveCopiedIds)
            {
                columns.Add(DatabaseSchema.VersionCopiedIdColumn);
            }
            else
            {
                columns.Add(DatabaseSchema.VersionRelativeIdColumn);
            }

            List<OrderColumn> orderColumns = new List<OrderColumn>();
            orderColumns.Add(new OrderColumn(DatabaseSchema.VersionItemIdColumn, SortDirection.Ascending));
            orderColumns.Add(new OrderColumn(DatabaseSchema.VersionCreateTransactionNumberColumn, SortDirection.Ascending));

            Guid previousItemId = Guid.Empty;
            List<IList<VersionRecord>> records = new List<IList<VersionRecord>>();
            foreach (IDictionary<DataColumn, object> row in CommandManager.Select(expressions, columns, orderColumns))
            {
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionItemIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionParentIdColumn, typeof(Guid));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionParentRelationTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionTypeColumn, typeof(int));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionCreateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionInvalidateTransactionNumberColumn, typeof(long));
                CommandManager.CheckResultColumn(row, DatabaseSchema.VersionNameColumn, typeof(string));

                if (versionedItemTypes)
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.VersionTypeVersionColumn, typeof(string));
                }

                if (versionsHaveCopiedIds)
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.VersionCopiedIdColumn, typeof(Guid));
                }
                else
                {
                    CommandManager.CheckResultColumn(row, DatabaseSchema.VersionRelativeIdColumn, typeof(int));
                }

                // Convert result
                Guid itemId = (Guid)row[DatabaseSchema.VersionItemIdColumn];
                Guid versionId = (Guid)row[DatabaseSchema.VersionIdColumn];
                Guid parentId = (Guid)row[DatabaseSchema.VersionParentIdColumn];
                ParentChildRelationType parentRelation = (ParentChildRelationType)row[DatabaseSchema.VersionParentRelationTypeColumn];
                ItemTypeId type = (ItemTypeId)row[DatabaseSchema.VersionTypeColumn];
                // Used when the schema has no type-version column or the stored value is null or
                // empty.
                Version typeVersion = VersionCompatibilityManager.CommonMinimumTypeVersion;
                if (versionedItemTypes)
                {
                    var stringVersion = (string)row[DatabaseSchema.VersionTypeVersionColumn];
                    if (!String.IsNullOrEmpty(stringVersion))
                    {
                        typeVersion = new Version(stringVersion);
                    }
                }
                Guid copiedId;
                if (versionsHaveCopiedIds)
                {
                    copiedId = (Guid) row[DatabaseSchema.VersionCopiedIdColumn];
                }
                else
                {
                    // Older schemas store an integer relative id, which is converted so every
                    // record carries a copied id.
                    copiedId = CopiedIdConversions.RelativeId2CopiedId((int) row[DatabaseSchema.VersionRelativeIdColumn]);
                }
                long creationNumber = (long)row[DatabaseSchema.VersionCreateTransactionNumberColumn];
                long invalidationNumber = (long)row[DatabaseSchema.VersionInvalidateTransactionNumberColumn];
                string name = row[DatabaseSchema.VersionNameColumn] as string;

                // Only types whose cache-item flag equals cacheItems are kept. previousItemId
                // changes only for kept rows, so skipped rows do not split an item's group.
                if (ItemTypeInfoCollection.Types[type].IsCacheItem == cacheItems)
                {
                    VersionRecord versionRecord = new VersionRecord();
                    versionRecord.Id = itemId;
                    versionRecord.VersionId = versionId;
                    versionRecord.ParentId = parentId;
                    versionRecord.ParentRelation = parentRelation;
                    versionRecord.TypeId = type;
                    versionRecord.Name = name;
                    versionRecord.TypeVersion = typeVersion;
                    versionRecord.CopiedId = copiedId;
                    versionRecord.CreateTransactionNumber = creationNumber;
                    versionRecord.InvalidateTransactionNumber = invalidationNumber;

                    if (itemId != previousItemId)
                    {
                        previousItemId = itemId;
                        records.Add(new List<VersionRecord>());
                    }

                    records.Last().Add(versionRecord);
                }
            }

            return records;
        }


        bool IsTypeVersioned(ItemTypeId type)
        {
            return ItemTypeInfoCollection.Types[type].IsVersioned;
        }

        #endregion


        #region Private Properties

        /// <summary>
        /// Set only by the constructor, which rejects null.
        /// </summary>
        CommandManager CommandManager
        {
            get;
            set;
        }


        /// <summary>
        /// Read from the command manager on each access, and used to build query expressions.
        /// </summary>
        ConnectionMetadata Metadata
        {
            get { return CommandManager.ConnectionMetadata; }
        }


        /// <summary>
        /// Quotes and qualifies table and column names for the raw SQL built in this class.
        /// </summary>
        SqlSyntaxHelper SyntaxHelper
        {
            get { return Metadata.SyntaxHelper; }
        }

        #endregion
    }
}
