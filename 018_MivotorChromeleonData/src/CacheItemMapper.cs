/*
 * Reads data items from the database into the connection's item cache and fills their data on
 * demand. GetItem resolves an item by id and version: it walks up through uncached parents until
 * it finds a cached ancestor, then rebuilds the chain downward through the cache. LoadChildren and
 * LoadGrandchildrenInternal turn the child types allowed under a parent type into union queries of
 * child infos, and the batched variant sends many parents' queries at once. LoadData fills one
 * item's own values, links, fields, custom values and simple children in a fixed order.
 * LoadPreFetchedData bulk-loads the prefetched columns and transaction log entries of many
 * children in one query per group. Most entry points call Connect and
 * AssertSchemaReadCompatibility on the shared ConnectionAdapter before reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data {
  // This partial class contains the logic for mapping an item's data.
  internal abstract partial class CacheItemMapper : ItemMapper, IItemAdapter {
    #region [ Constants ]

    protected const string ExtensibleDataXmlTag = "ExtensibleData";

    #endregion

    #region [ Fields ]

    private readonly List<SimpleItemMapper> m_SimpleItemMappers = new List<SimpleItemMapper>();
    private TransactionLogMapper m_LogMapper;
    /// <summary>
    /// Starts as an empty sequence rather than null; being readonly, it can only be set by an
    /// initializer or a constructor.
    /// </summary>
    private readonly IEnumerable<Type> m_ExtensibleDataKnownTypes = Enumerable.Empty<Type>();
    private Server.DataVaultExceptionHelper m_ExceptionHelper;

    #endregion

    #region [ Construction ]

    protected CacheItemMapper( DbConnectionAdapter connectionAdapter, Type dataItemType ) : base( connectionAdapter, dataItemType ) {
    }

    #endregion
         
    #region [ IItemAdapter Members ]

    // IItemAdapter
    public IDataItem GetItem( Guid id, long versionTransactionNumber ) {
      Tracing.Adapter.TraceEvent( TraceEventType.Information, Tracing.Operation, "Operation='{0}', ID='{1}'", "GetItem", id );
      ConnectionAdapter.AssertSchemaReadCompatibility();
      // Collects the uncached ancestors met on the way up; the cached item that ends the walk is
      // never pushed.
      Stack<DataItemInfo> infosToLoad = new Stack<DataItemInfo>();
      IDataItem item = ConnectionAdapter.Cache.GetCachedItem( id, versionTransactionNumber );
      while( item == null ) {
        DataItemInfo info = GetItemInfo( id, versionTransactionNumber );
        if( info == null ) {
          // A missing info at the requested version falls back to the current version. That
          // fallback is accepted only for non-versioned types; for a versioned type, or when no
          // info exists at all, null is returned.
          info = GetItemInfo( id, DataItem.CurrentVersionTransactionNumber );
          if( info == null || ItemTypeCollection.KnownTypes[info.TypeId].IsVersioned ) {
            return null;
          }
        }
        infosToLoad.Push( info );
        id = info.ParentId;
        item = ConnectionAdapter.Cache.GetCachedItem( id, versionTransactionNumber );
      }
      // Enumerating a Stack yields the last pushed entry first, so loading runs from just below
      // the cached ancestor down to the requested item, and each loaded item becomes the parent of
      // the next. Example: C is requested, its parent B is uncached and grandparent A is cached; C
      // and then B are pushed, B is loaded under A, then C under B. A cache hit on the first
      // lookup leaves the stack empty and returns that item.
      foreach( DataItemInfo info in infosToLoad ) {
        // Each ancestor on the chain must implement IParentItem, or this cast throws
        // InvalidCastException.
        IParentItem parent = (IParentItem)item;
        item = ConnectionAdapter.Cache.GetItem( info.Id, info.CopiedId, versionTransactionNumber, info.Name, parent, ItemTypeCollection.KnownTypes[info.TypeId].InterfaceType, info.RelativeId, info.RelationType );
      }
      return item;
    }

    // IItemAdapter
    public IDataItem LoadVersion( IDataItem originalItem, long versionTransactionNumber ) {
      // The data source at the requested version is fetched from the cache before the item is
      // resolved; the returned value is not kept, and GetItem works from the original item's id.
      ConnectionAdapter.Cache.GetVersionedDataSource( originalItem.DataSource, versionTransactionNumber );
      return GetItem( originalItem.Id, versionTransactionNumber );
    }

    // IItemAdapter
    public virtual IEnumerable<DataItemInfo> LoadChildren( IParentItem parent ) {
      if( parent == null ) {
        throw new ArgumentNullException( "parent" );
      }
      Tracing.Adapter.TraceEvent( TraceEventType.Information, Tracing.Operation, "Operation='{0}', Parent='{1}'", "LoadChildren", parent );

      ConnectionAdapter.Connect();
      ConnectionAdapter.AssertSchemaReadCompatibility();

      // The child types allowed under the parent's interface type are split into three groups.
      // IOrderedItem is tested first, so an ordered child type lands in orderedIndexTypes whether
      // or not it is versioned.
      List<ItemTypeId> nonVersionedTypes = new List<ItemTypeId>();
      List<ItemTypeId> versionedTypes = new List<ItemTypeId>();
      List<ItemTypeId> orderedIndexTypes = new List<ItemTypeId>();
      Type parentType = ItemTypeCollection.KnownTypes[parent.GetType()].InterfaceType;
      foreach( ParentChildRelation relation in DataItem.TypeRelations ) {
        if( relation.ParentType == parentType ) {
          ItemType childItemType = ItemTypeCollection.KnownTypes[relation.ChildType];
          if( typeof( IOrderedItem ).IsAssignableFrom( relation.ChildType ) ) {
            orderedIndexTypes.Add( childItemType.ItemTypeId );
          } else if( childItemType.IsVersioned ) {
            versionedTypes.Add( childItemType.ItemTypeId );
          } else {
            nonVersionedTypes.Add( childItemType.ItemTypeId );
          }
        }
      }

      List<DataItemInfo> result = new List<DataItemInfo>();
      // unionCount is passed by ref through all three appends as the running parameter count, the
      // same role parameterOffset has in LoadGrandchildrenInternal.
      int unionCount = 0;
      IList<QueryExpression> queryExpressions = new List<QueryExpression>();
      string parameterName = string.Empty;
      // The two flags pick the handling per group: non-versioned (false, false), versioned (true,
      // false) and ordered (true, true).
      AppendLoadChildrenUnionStatement( parent.Id, parent.VersionTransactionNumber, nonVersionedTypes, false, false, queryExpressions, ref parameterName, ref unionCount );
      AppendLoadChildrenUnionStatement( parent.Id, parent.VersionTransactionNumber, versionedTypes, true, false, queryExpressions, ref parameterName, ref unionCount );
      AppendLoadChildrenUnionStatement( parent.Id, parent.VersionTransactionNumber, orderedIndexTypes, true, true, queryExpressions, ref parameterName, ref unionCount );

      // The string filled by the appends stays empty when none of them added anything; then no
      // query runs and the empty list is returned.
      if( parameterName.Length > 0 ) {
        result = GetItemInfosFromQuery( parameterName, queryExpressions );
        result.Sort( ItemInfoComparer );
      }
      return result;
    }

    /// <summary>
    /// Issues one LoadChildren call per loading parent, so each parent costs its own query, and
    /// keys each result by the parent's id. A parent id listed twice makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public virtual IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildren( IParentItem grandparent, IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation ) {
      IDictionary<Guid, ICollection<DataItemInfo>> children = new Dictionary<Guid, ICollection<DataItemInfo>>();

      foreach( IParentItem parent in loadingParents ) {
        List<DataItemInfo> parents = new List<DataItemInfo>( LoadChildren( parent ) );
        children.Add( parent.Id, parents );
      }

      return children;
    }

    /// <summary>
    /// Loads the children of all loading parents (items of <paramref name="parentType"/>) with as
    /// few queries as the parameter count allows: the union of each parent's child queries, sorted
    /// and split by parent. Every loading parent gets an entry, an empty one without children.
    /// </summary>
    protected IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildrenInternal( IParentItem grandparent, IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation ) {
      // Unlike LoadGrandchildren, the child type groups come from parentType rather than each
      // parent's runtime type, so one grouping serves every loading parent.
      if( loadingParents == null ) {
        throw new ArgumentNullException( "loadingParents" );
      }
      ConnectionAdapter.Connect();
      ConnectionAdapter.AssertSchemaReadCompatibility();

      List<ItemTypeId> nonVersionedTypes = new List<ItemTypeId>();
      List<ItemTypeId> versionedTypes = new List<ItemTypeId>();
      List<ItemTypeId> orderedIndexTypes = new List<ItemTypeId>();
      Type parentInterfaceType = ItemTypeCollection.KnownTypes[parentType].InterfaceType;
      foreach( ParentChildRelation relation in DataItem.TypeRelations ) {
        if( relation.ParentType == parentInterfaceType ) {
          ItemType childItemType = ItemTypeCollection.KnownTypes[relation.ChildType];
          if( typeof( IOrderedItem ).IsAssignableFrom( relation.ChildType ) ) {
            orderedIndexTypes.Add( childItemType.ItemTypeId );
          } else if( childItemType.IsVersioned ) {
            versionedTypes.Add( childItemType.ItemTypeId );
          } else {
            nonVersionedTypes.Add( childItemType.ItemTypeId );
          }
        }
      }

      Dictionary<Guid, ICollection<DataItemInfo>> children = new Dictionary<Guid, ICollection<DataItemInfo>>();
      IList<QueryExpression> queryExpressions = new List<QueryExpression>();
      string query = string.Empty;
      int parameterOffset = 0;
      for( int i = 0; i < loadingParents.Count; i++ ) {
        IParentItem parent = loadingParents[i];
        // Every parent gets its empty list up front, so parents without children still appear in
        // the result and rows can later be appended by ParentId.
        children.Add( parent.Id, new List<DataItemInfo>() );
        AppendLoadChildrenUnionStatement( parent.Id, parent.VersionTransactionNumber, nonVersionedTypes, false, false, queryExpressions, ref query, ref parameterOffset );
        AppendLoadChildrenUnionStatement( parent.Id, parent.VersionTransactionNumber, versionedTypes, true, false, queryExpressions, ref query, ref parameterOffset );
        AppendLoadChildrenUnionStatement( parent.Id, parent.VersionTransactionNumber, orderedIndexTypes, true, true, queryExpressions, ref query, ref parameterOffset );
        // A database takes a limited number of parameters in one command (SQL Server 2100).
        if( query.Length > 0 && ( parameterOffset > MaxGrandchildrenQueryParameters || i == loadingParents.Count - 1 ) ) {
          List<DataItemInfo> infos = GetItemInfosFromQuery( query, queryExpressions );
          infos.Sort( ItemInfoComparer );
          foreach( DataItemInfo info in infos ) {
            // Each returned row's ParentId must be one of the loading parents' ids; any other
            // value makes the indexer throw KeyNotFoundException.
            children[info.ParentId].Add( info );
          }
          // Expressions, text and count restart, so the next batch numbers its parameters from
          // zero again.
          queryExpressions = new List<QueryExpression>();
          query = string.Empty;
          parameterOffset = 0;
        }
      }
      // With an empty loadingParents the loop never runs and an empty dictionary is returned.
      return children;
    }

    /// <summary>
    /// Because a batch can overshoot by one parent, a threshold of 1000 stays below the 2100 limit
    /// as long as each parent adds fewer than 1100 parameters.
    /// </summary>
    private const int MaxGrandchildrenQueryParameters = 1000;

    // IItemAdapter
    public IEnumerable<DataItemInfo> LoadAllChildrenVersions( IParentItem parent ) {
      // Reads straight through GetItemInfosFromParent with the parent's id, without the trace
      // event or the type grouping that LoadChildren uses.
      if( parent == null ) {
        throw new ArgumentNullException( "parent" );
      }
      ConnectionAdapter.Connect();
      ConnectionAdapter.AssertSchemaReadCompatibility();
      return GetItemInfosFromParent( parent.Id, null, -1, false, false );
    }

    // IItemAdapter
    public virtual void LoadData( IDataItem item ) {
      if( item == null ) {
        throw new ArgumentNullException( "item" );
      }
      Tracing.Adapter.TraceEvent( TraceEventType.Information, Tracing.Operation, "Operation='{0}', Item='{1}'", "LoadData", item );

      ConnectionAdapter.Connect();
      ConnectionAdapter.AssertSchemaReadCompatibility();
      // load the item's own data
      LoadScalarData( item );
      // The item must be a DataItem; BaseData is the object into which links, fields and custom
      // values are written below.
      ItemData itemData = ( (DataItem)item ).BaseData;
      // fetch and set the links, if any ( the item only supports links if it is a link source )
      if( IsLinkSource ) {
        IDictionary<Guid, IDictionary<LinkUsage, IList<ItemLinkTransferData>>> linksData = LoadLinks( new[] { item.Id }, item.VersionTransactionNumber );
        IDictionary<LinkUsage, IList<ItemLinkTransferData>> links;
        // An item with no stored links has no entry in the result, and SetLinks is then skipped.
        if( linksData.TryGetValue( item.Id, out links ) ) {
          SetLinks( itemData, links, item.DataSource );
        }
      }
      // fetch the fields, if the item type supports fields, and add them to the item's data
      if( HasFields ) {
        LoadFields( item.Id, itemData, item.VersionTransactionNumber );
      }
      // Custom property values are created before LoadCustomValues reads the stored values into
      // itemData.
      CreateCustomPropertyValues( item );
      LoadCustomValues( item.Id, itemData, item.VersionTransactionNumber );
      // process children that can be loaded at the same time as the parent
      foreach( SimpleItemMapper simpleItemMapper in AvailableItemMappers ) {
        // Every simple mapper finishes loading its items before the link pass below starts.
        simpleItemMapper.LoadSimpleItems( item );
      }
      // now that we have all simple mapped children, we need to fetch all of their links (if any) as prefetched data
      foreach( SimpleItemMapper simpleItemMapper in AvailableItemMappers ) {
        // GetItemList returns the children just placed in itemData, and their links are loaded at
        // the parent item's VersionTransactionNumber.
        IList itemList = simpleItemMapper.GetItemList( itemData );
        simpleItemMapper.LoadAllLinks( itemList, item.VersionTransactionNumber );
      }
    }

    // IItemAdapter
    public virtual void LoadChildrenData( IParentItem parent, IList<IDataItem> children,ParentChildRelationType relation) {
      LoadChildrenDataInternal( parent, children, relation );
    }

    protected virtual void LoadChildrenDataInternal( IParentItem parent, IList<IDataItem> children,ParentChildRelationType relation) {
      // Loads each child on its own through LoadData, so the number of queries grows with the
      // number of children. The method is virtual, so overrides can use parent and relation.
      foreach( IDataItem child in children ) {
        LoadData( child );
      }
    }

    // IItemAdapter
    public void LoadPreFetchedData( IParentItem parent, IEnumerable<IDataItem> children ) {
      if( parent == null ) {
        throw new ArgumentNullException( "parent" );
      }
      if( children == null ) {
        throw new ArgumentNullException( "children" );
      }
      ConnectionAdapter.Connect();
      ConnectionAdapter.AssertSchemaReadCompatibility();
      // root has to be first, if included in children
      List<IDataItem> versionedChildren = new List<IDataItem>();
      Set<ItemTypeId> versionedChildTypes = new Set<ItemTypeId>();
      List<IDataItem> nonVersionedChildren = new List<IDataItem>();
      Set<ItemTypeId> nonVersionedChildTypes = new Set<ItemTypeId>();
      // Keeps only children whose PreFetchedDataLoaded is true and whose DataLoaded is false, and
      // each child must be a DataItem for these checks. The Sets keep each type id once for the
      // query's IN list.
      foreach( IDataItem child in children ) {
        DataItem mutableChild = child as DataItem;
        if( mutableChild.DataLoaded == false && mutableChild.PreFetchedDataLoaded ) {
          ItemTypeId childType = ItemTypeCollection.KnownTypes[child.GetType()].ItemTypeId;
          if( child.IsTypeVersioned ) {
            versionedChildren.Add( child );
            versionedChildTypes.Add( childType );
          } else {
            nonVersionedChildren.Add( child );
            nonVersionedChildTypes.Add( childType );
          }
        }
      }
      // Versioned and non-versioned children go into separate queries because only the versioned
      // query filters by the parent's transaction number. An empty group sends no query.
      if( versionedChildren.Count > 0 ) {
        // Load Versioned Items
        LoadPreFetchedData( parent, versionedChildren, versionedChildTypes, true );
      }
      if( nonVersionedChildren.Count > 0 ) {
        // Load NonVersioned Items
        LoadPreFetchedData( parent, nonVersionedChildren, nonVersionedChildTypes, false );
      }
    }
    #endregion

    private void LoadPreFetchedData( IParentItem parent, IList<IDataItem> children, IEnumerable<ItemTypeId> types, bool versioned ) {
      // Builds one SELECT for all given children of the parent, copies each matching row into that
      // child's prefetched data, then resolves creation and last-update log entries with one
      // LogMapper.Load call. ToDictionary throws ArgumentException if two children share an id.
      IDictionary<Guid, IDataItem> childrenDict = children.ToDictionary( item => item.Id );
      Set<JoinedTableColumn> columnsToBeLoaded = new Set<JoinedTableColumn>();
      columnsToBeLoaded.Add( new JoinedTableColumn( DatabaseSchema.ItemIdColumn ) );
      //Load create and update TransactionInfo columns
      if( PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns ) {
        columnsToBeLoaded.Add( new JoinedTableColumn( DatabaseSchema.ItemCreateTransactionIdColumn ) );
        columnsToBeLoaded.Add( new JoinedTableColumn( DatabaseSchema.ItemLastUpdateTransactionIdColumn ) );
      } else {
        columnsToBeLoaded.Add( new JoinedTableColumn( DatabaseSchema.ItemCreateTransactionNumberColumn ) );
        columnsToBeLoaded.Add( new JoinedTableColumn( DatabaseSchema.ItemLastUpdateTransactionNumberColumn ) );
      }

      //Load comment 
      if( versioned && ConnectionAdapter.PresentSchemaVersion >= SchemaVersions.VersionWithGeneralComment ) {
        columnsToBeLoaded.Add( new JoinedTableColumn( DatabaseSchema.VersionCommentColumn ) );
      }
      // add any additional data columns required by the subtypes
      foreach( IDataItem child in children ) {
        CacheItemMapper childAdapter = ConnectionAdapter.ItemAdapter( child );
        foreach( DataColumn optionalColumn in childAdapter.GetOptionalPreFetchedDataColumns() ) {
          // LeftOuter keeps a row even when a subtype's optional table has no match; the Set holds
          // one entry for each equal column when several children of one type add it.
          columnsToBeLoaded.Add( new JoinedTableColumn( optionalColumn, TableJoinType.LeftOuter ) );
        }
      }
      List<QueryExpression> queryConditions = new List<QueryExpression>();
      int parameterOffset = 0;
      // Parameter numbers run in order: the parent id takes 0, the IN list starts at 1, and its
      // NextParameterOffset gives the number after its last value.
      queryConditions.Add( new ColumnEqualsValueExpression( ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, parent.Id, parameterOffset++ ) );
      queryConditions.Add( new ColumnOperatorInExpression( ConnectionMetadata, DatabaseSchema.VersionTypeColumn, "IN", types.Cast<object>(), parameterOffset ) );
      parameterOffset = queryConditions.Last().NextParameterOffset;
      // Versioned rows must be valid at the parent's transaction number, created at or before it
      // and invalidated after it. Example: at 50, a version created at 40 and invalidated at 60 is
      // selected, and one invalidated at 50 is not.
      if( versioned ) {
        long transactionNumber = parent.VersionTransactionNumber;
        queryConditions.Add( new ColumnOperatorValueExpression( ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, transactionNumber, "<=", parameterOffset++ ) ); //Version<=TransactionNumber
        queryConditions.Add( new ColumnOperatorValueExpression( ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, transactionNumber, ">", parameterOffset ) );                  //AND VersionEnd>TransactionNumber
      }
      IDictionary<Guid, ValuePair<long>> transactionNumbers = new Dictionary<Guid, ValuePair<long>>();
      IDictionary<Guid, ValuePair<Guid>> transactionIds = new Dictionary<Guid, ValuePair<Guid>>();
      IList<long> transactionNumbersToLoad = new List<long>();
      IList<Guid> transactionIdsToLoad = new List<Guid>();
      // Rows for items not among the children are ignored; each other row goes to its child's own
      // adapter, which takes the columns it needs.
      foreach( IDictionary<DataColumn, object> queryResult in CommandManager.Select( queryConditions, columnsToBeLoaded, new List<OrderColumn>() ) ) {
        CommandManager.CheckResultColumn( queryResult, DatabaseSchema.ItemIdColumn, typeof( Guid ) );
        Guid itemId = (Guid)queryResult[DatabaseSchema.ItemIdColumn];
        IDataItem dataItem;
        if( childrenDict.TryGetValue( itemId, out dataItem ) ) {
          CacheItemMapper childAdapter = ConnectionAdapter.ItemAdapter( dataItem );
          childAdapter.SetPrefetchedData( dataItem, queryResult );
          if( PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns ) {
            CommandManager.CheckResultColumn( queryResult, DatabaseSchema.ItemCreateTransactionIdColumn, typeof( Guid ) );
            CommandManager.CheckResultColumn( queryResult, DatabaseSchema.ItemLastUpdateTransactionIdColumn, typeof( Guid ) );

            Guid createTransactionId = (Guid)queryResult[DatabaseSchema.ItemCreateTransactionIdColumn];
            Guid lastUpdateTransactionId = (Guid)queryResult[DatabaseSchema.ItemLastUpdateTransactionIdColumn];

            // Both ids are queued for a single bulk log lookup, while transactionIds records which
            // pair belongs to which item.
            transactionIds.Add( itemId, new ValuePair<Guid>( createTransactionId, lastUpdateTransactionId ) );
            transactionIdsToLoad.Add( createTransactionId );
            transactionIdsToLoad.Add( lastUpdateTransactionId );
          } else {
            CommandManager.CheckResultColumn( queryResult, DatabaseSchema.ItemCreateTransactionNumberColumn, typeof( long ) );
            CommandManager.CheckResultColumn( queryResult, DatabaseSchema.ItemLastUpdateTransactionNumberColumn, typeof( long ) );
            long createTransactionNumber = (long)queryResult[DatabaseSchema.ItemCreateTransactionNumberColumn];
            long lastUpdateTransactionNumber = (long)queryResult[DatabaseSchema.ItemLastUpdateTransactionNumberColumn];
            transactionNumbers.Add( itemId, new ValuePair<long>( createTransactionNumber, lastUpdateTransactionNumber ) );
            transactionNumbersToLoad.Add( createTransactionNumber );
            transactionNumbersToLoad.Add( lastUpdateTransactionNumber );
          }
        }
      }
      if( PresentSchemaVersion >= SchemaVersions.VersionWithRefactoredTransactionColumns ) {
        IDictionary<Guid, TransactionLogEntry> transactionEntries = LogMapper.Load( transactionIdsToLoad );
        foreach( KeyValuePair<Guid, ValuePair<Guid>> kvp in transactionIds ) {
          IDataItem dataItem;
          if( childrenDict.TryGetValue( kvp.Key, out dataItem ) ) {
            DataItem mutableDataItem = dataItem as DataItem;
            PreFetchedData preFetchedData = mutableDataItem.PreFetchedData;
            TransactionLogEntry createTransactionEntry;
            TransactionLogEntry lastUpdateTransactionEntry;
            // TryGetValue leaves the entry null when the log has no match, so a missing log entry
            // becomes a null CreationLogEntry or LastUpdateLogEntry rather than an error.
            transactionEntries.TryGetValue( kvp.Value.First, out createTransactionEntry );
            transactionEntries.TryGetValue( kvp.Value.Second, out lastUpdateTransactionEntry );
            preFetchedData.CreationLogEntry = createTransactionEntry;
            preFetchedData.LastUpdateLogEntry = lastUpdateTransactionEntry;
          }
        }
      } else {
        IDictionary<long, TransactionLogEntry> transactionEntries = LogMapper.Load( transactionNumbersToLoad );
        foreach( KeyValuePair<Guid, ValuePair<long>> kvp in transactionNumbers ) {
          IDataItem dataItem;
          if( childrenDict.TryGetValue( kvp.Key, out dataItem ) ) {
            DataItem mutableDataItem = dataItem as DataItem;
            PreFetchedData preFetchedData = mutableDataItem.PreFetchedData;
            TransactionLogEntry createTransactionEntry;
            TransactionLogEntry lastUpdateTransactionEntry;
            transactionEntries.TryGetValue( kvp.Value.First, out createTransactionEntry );
            transactionEntries.TryGetValue( kvp.Value.Second, out lastUpdateTransactionEntry );
            preFetchedData.CreationLogEntry = createTransactionEntry;
            preFetchedData.LastUpdateLogEntry = lastUpdateTransactionEntry;
          }
        }
      }

    }

    protected virtual IEnumerable<DataColumn> GetOptionalPreFetchedDataColumns() {
      // The base mapper adds no columns. Columns that overrides return are joined as left outer
      // and appear in the row passed to SetPrefetchedData.
      yield break;
    }

    public virtual IList<IItemAuditTrailEntry> LoadItemAuditTrail( IDataItem item ) {
      if( item == null ) {
        throw new ArgumentNullException( "item" );
      }
      Tracing.Adapter.TraceEvent( TraceEventType.Information, Tracing.Operation, "Operation='{0}', Item='{1}'", "LoadItemAuditTrail", item );
      ConnectionAdapter.Connect();
      // Get the audit trail even if the schema versions are not the same
      if( !( item is IDataSource ) ) {
        ConnectionAdapter.AssertSchemaReadCompatibility();
      }
      // The audit trail is loaded by item id alone through ItemAuditTrailMapper, so the item's
      // version number plays no part.
      return ConnectionAdapter.ItemAuditTrailMapper.Load( item.Id );
    }

    public virtual void LoadData( IDataItem item, string category ) {
      // Both arguments are checked even though the base loads nothing, so callers get the same
      // argument errors as from overrides.
      if( item == null ) {
        throw new ArgumentNullException( "item" );
      }
      if( category == null ) {
        throw new ArgumentNullException( "category" );
      }
      // Default implementation does nothing
    }

    public IList<IDataItemVersionInfo> LoadVersionInfoList( IDataItem item ) {
      ConnectionAdapter.Connect();
      ConnectionAdapter.AssertSchemaReadCompatibility();
      // Three reads run in turn (stored versions, logical versions, audit trail), and
      // CreateVersionInfoList merges them. LoadItemAuditTrail is virtual and connects again; for
      // IDataSource items it skips the schema check, which has already run here.
      IList<DataItemVersionDescriptor> originalVersions = GetVersionDescriptions( item.Id );
      // Apply logical versions
      IList<LogicalDataItemVersionDescriptor> logicalVersions = GetLogicalVersions( item.Id );
      IList<IItemAuditTrailEntry> auditTrail = LoadItemAuditTrail( item );
      return CreateVersionInfoList( item, originalVersions, logicalVersions, auditTrail );
    }
  }
}
