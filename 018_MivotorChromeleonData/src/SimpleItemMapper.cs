using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Base class  mappers for "simple" data items
  /// </summary>
  internal abstract class SimpleItemMapper : ItemMapper
  {
    /// <summary>
    /// Initializes a new instance of the SimpleItemMapper class
    /// </summary>
    /// <param name="connectionAdapter">Database connection adapter.</param>
    /// <param name="dataItemType">The type of the data items handled by this mapper</param>
    protected SimpleItemMapper(DbConnectionAdapter connectionAdapter, Type dataItemType)
      : base(connectionAdapter, dataItemType)
    {
    }

    #region  Loading
    /// <summary>
    /// Gets the list of items for a specified parent item
    /// </summary>
    /// <param name="data">An item data object of the parent item to collect the children for</param>
    /// <returns>A list of items</returns>
    public abstract IList GetItemList(ItemData data);
    /// <summary>
    /// Instantiate a new item object
    /// </summary>
    /// <param name="id">The ID of the new item</param>
    /// <param name="copiedId">Session-Id of the copy in a native dataset this item has been copied from</param>
    /// <param name="relativeId">An ID which is unique for the parent item</param>
    /// <returns>A new item object</returns>
    protected abstract ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId); // template method    
    /// <summary>
    /// Loads the simple items of a frequently used item type (e.g. WaveForm or Channel)
    /// This implementation is suitable for items that shall be loaded by the version interval concept
    /// </summary>
    /// <param name="parent">The parent item</param>
    public void LoadSimpleItems(IDataItem parent)
    {
      // Casting to DataItem throws if the parent is another IDataItem implementation; the parent's
      // base data selects the list the loaded items are appended to.
      ItemData itemData = ((DataItem)parent).BaseData;
      IList itemList = GetItemList(itemData);
      List<DataColumn> dataColumns = new List<DataColumn>();
      dataColumns.Add(DatabaseSchema.ItemIdColumn);
      dataColumns.Add(DatabaseSchema.VersionRelativeIdColumn);
      dataColumns.Add(DatabaseSchema.VersionCreateTransactionNumberColumn);
      dataColumns.Add(DatabaseSchema.ItemOrderCreateTransactionNumberColumn);

      // Optional columns are only requested when the schema has them; the loop below reads them
      // with TryGetValue or behind the same version checks.
      if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
      {
        dataColumns.Add(DatabaseSchema.VersionCopiedIdColumn);
      }
      if (PresentSchemaVersion >= SchemaVersions.VersionWithSingleInjectionWorkflow)
      {
        dataColumns.Add(DatabaseSchema.VersionExtensionDataColumn);
      }
      // Derived mapper columns come after the fixed ones, and DataColumns appends the unversioned
      // additional data column for newer schemas.
      dataColumns.AddRange(DataColumns);

      // Note potential duplicates: The omission of retired items does not prevent the possibility that the join of versioning and item order tables
      // yields two rows that belong together. This is explained as follows: 
      // Example scenario for duplicates:
      // 1. A item (version) is created in transaction 50, later an item of the „same“ version is created in transaction 53 deleting the old one.
      // 2. By adding or removing items, an item order is also created and invalidated. So the ItemOrder table contains the position of a version of a waveform ID
      //    beginning with transaction 50 and previous versions of this item are dead.
      // 3. A session snapshot is created in transaction 51. For the original version of the waveform the query will also reveal the version created in transaction 53 (the transaction number has an upper limit, not a lower one!)
      // 4: The issue is solved by adding the item order's create transaction number to the version query and to take care that only the most recent version is taken per waveform.      
      OrderColumn[] orderBy = new OrderColumn[] { new OrderColumn(DatabaseSchema.ItemOrderSequentialNumberColumn), new OrderColumn(DatabaseSchema.VersionNameColumn), new OrderColumn(DatabaseSchema.ItemIdColumn) };

      List<QueryExpression> queryExpressions = new List<QueryExpression>();
      const int startIndex = 0;
      int nextParameterIndex = startIndex;

      // The version columns from the database table are selected according to the join of versioning and item order tables
      // It is necessary to find out not only the versions but also the orders that are valid at the transaction of interest.
      // This is realized by querying the closed intervals [CreateTransactionNumber,InvalidateTransactionNumber] where
      // the InvalidateTransactionNumber can be open. So there are two cases:  
      // ------------------- TIME ------------------> 
      // -- ( --- [ -------- ] ------ ) --- X -- no item version
      // -- ( --- [ ----- X -+ ------- ) ----- yes item version, same applies to the item order
      queryExpressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, parent.Id, nextParameterIndex++));
      queryExpressions.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionTypeColumn, TypeId, nextParameterIndex++));
      // Version is valid at the parent's transaction T when Create <= T < Invalidate; an
      // invalidate number equal to T already excludes the row.
      queryExpressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, parent.VersionTransactionNumber, "<=", nextParameterIndex++));
      queryExpressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, parent.VersionTransactionNumber, ">", nextParameterIndex++));
      // The item order row must pass the same interval test at T, so an item is returned only
      // while both its version and its position are valid.
      queryExpressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.ItemOrderCreateTransactionNumberColumn, parent.VersionTransactionNumber, "<=", nextParameterIndex++));
      // Last parameter, so no post-increment: six parameters use indices 0 to 5.
      queryExpressions.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.ItemOrderInvalidateTransactionNumberColumn, parent.VersionTransactionNumber, ">", nextParameterIndex));

      var dictionaries = CommandManager.Select(queryExpressions, dataColumns, orderBy);

      // Keeps the first-seen position of each ID unless a newer row replaces it; a replaced row
      // moves to the end, so the final order can differ from the ORDER BY sequence.
      List<IDictionary<DataColumn, object>> dataroowsList = new List<IDictionary<DataColumn, object>>();
      var ids = new HashSet<Guid>();
      foreach (IDictionary<DataColumn, object> dataroows in dictionaries)
      {
        var id = (Guid)dataroows[DatabaseSchema.ItemIdColumn];
        if (ids.Contains(id))
        {
          // FindIndex is a linear scan, so heavy duplication makes this quadratic; the HashSet
          // only guards whether a scan is needed.
          var idIndex = dataroowsList.FindIndex(r => (Guid)r[DatabaseSchema.ItemIdColumn] == id);
          var creationMax = (long)dataroowsList[idIndex][DatabaseSchema.VersionCreateTransactionNumberColumn];
          var creationCurrent = (long)dataroows[DatabaseSchema.VersionCreateTransactionNumberColumn];
          var orderCreationMax = (long)dataroowsList[idIndex][DatabaseSchema.ItemOrderCreateTransactionNumberColumn];
          var orderCreationCurrent = (long)dataroows[DatabaseSchema.ItemOrderCreateTransactionNumberColumn];
          // A row wins if its version was created later, or if the versions match and its item
          // order was created later. With rows (50, 50) and (53, 50), the row from 53 replaces the
          // one from 50.
          if (creationMax < creationCurrent || (creationMax == creationCurrent && orderCreationMax < orderCreationCurrent))
          {
            dataroowsList.RemoveAt(idIndex);
            dataroowsList.Add(dataroows);
          }
        }
        else
        {
          ids.Add(id);
          dataroowsList.Add(dataroows);
        }
      }

      foreach (IDictionary<DataColumn, object> dataRow in dataroowsList)
      {
        Guid itemId = (Guid)dataRow[DatabaseSchema.ItemIdColumn];
        int relativeId = (int)dataRow[DatabaseSchema.VersionRelativeIdColumn];
        Guid copiedId;
        // Schemas without the copied ID column derive it from the relative ID, the same conversion
        // FixCopiedIds applies.
        if (PresentSchemaVersion >= SchemaVersions.VersionWithCopiedId)
        {
          copiedId = (Guid)dataRow[DatabaseSchema.VersionCopiedIdColumn];
        }
        else
        {
          copiedId = CopiedIdConversions.RelativeId2CopiedId(relativeId);
        }
        var newItem = NewItem(itemId, copiedId, relativeId);
        // The item is added to the parent's list before its data is set, so a failure in
        // SetItemData leaves a partly filled item in the list.
        itemList.Add(newItem);
        SetItemData(newItem, dataRow);
        // Null if the item is not a SimpleItem; SetExtensibleDataToSimpleItem then returns without
        // doing anything.
        var simpleItem = newItem as SimpleItem;

        byte[] extensibleData = null;
        object extensibleDataObject;
        if (dataRow.TryGetValue(DatabaseSchema.VersionExtensionDataColumn, out extensibleDataObject))
        {
          // A database NULL or a non-byte[] value becomes null here, which selects the default
          // extensible data.
          extensibleData = extensibleDataObject as byte[];
        }
        SetExtensibleDataToSimpleItem(simpleItem, extensibleData);

        byte[] additionalData = null;
        object additionalDataObject;
        if (dataRow.TryGetValue(DatabaseSchema.ItemUnversionedAdditionalDataColumn, out additionalDataObject))
        {
          additionalData = additionalDataObject as byte[];
        }
        SetAdditionalDataToSimpleItem(simpleItem, additionalData);
      }

      // Items are keyed by ID, so a duplicate ID in the list would throw; the filtering above
      // leaves at most one row per ID.
      if (HasCustomValues && itemList.Count > 0)
      {
        Dictionary<Guid, object> items = new Dictionary<Guid, object>();
        // Load custom values with the relation directly to the current item 
        foreach (ISimpleItem item in itemList)
        {
          items.Add(item.Id, item);
        }
        LoadCustomValues(parent.Id, items, parent.VersionTransactionNumber, ParentChildRelationType.Direct);
      }
    }
    /// <summary>
    /// Hook for derived mappers; the blob is null when the column is missing from the schema or
    /// holds NULL.
    /// </summary>
    protected virtual void SetAdditionalDataToSimpleItem(ISimpleItem item, byte[] additionalDataBlob)
    {
    }
    #endregion
    #region Column bindings
    /// <inheritdoc />
    protected override IEnumerable<DataColumn> DataColumns
    {
      get
      {
        IList<DataColumn> columns = new List<DataColumn>(base.DataColumns);
        // Only newer schemas have this column; requesting it from an older one would make the
        // select fail.
        if (PresentSchemaVersion >= SchemaVersions.VersionWithUnversionedAdditionalItemData)
        {
          columns.Add(DatabaseSchema.ItemUnversionedAdditionalDataColumn);
        }
        return columns;
      }
    }
    #endregion

    #region Item.ExtensibleData
    private readonly IEnumerable<Type> m_ExtensibleDataKnownTypes = Enumerable.Empty<Type>();
    protected const string ExtensibleDataXmlTag = "ExtensibleData";
    protected virtual IEnumerable<Type> ExtensibleDataKnownTypes
    {
      get { return m_ExtensibleDataKnownTypes; }
    }
    protected virtual Type ExtensibleDataUnknownType
    {
      get { return typeof(ExtensibleItemData); }
    }
    // from an extensibleDataBlob
    protected virtual void SetExtensibleDataToSimpleItem(SimpleItem simpleItem, byte[] extensibleDataBlob)
    {
      // Called with the result of an "as SimpleItem" cast, so non-SimpleItem items skip extensible
      // data.
      if (simpleItem == null)
      {
        return;
      }
      if (extensibleDataBlob == null) // may be NULL from older databases as this is an optional field added to schema v.307 
      {
        simpleItem.ExtensibleData = CreateDefaultExtensibleData();
        return;
      }
      // The blob is gzip-compressed XML text; closing the reader also disposes the streams beneath
      // it.
      MemoryStream stream = new MemoryStream(extensibleDataBlob);
      GZipStream zipstream = new GZipStream(stream, CompressionMode.Decompress);
      StreamReader textReader = new StreamReader(zipstream);
      string text = textReader.ReadToEnd();
      textReader.Close();
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(text);
      CmDataReader reader = new CmDataReader(doc, ExtensibleDataKnownTypes);
      // Types not in ExtensibleDataKnownTypes are read as ExtensibleDataUnknownType, so derived
      // mappers extend both to support their own data.
      var item = reader.Source.ReadKnownObject<ExtensibleItemData>(ExtensibleDataXmlTag, ExtensibleDataUnknownType, true);
      simpleItem.ExtensibleData = item;
    }

    /// <summary>
    /// Base default is null, so items from databases without the field have no extensible data
    /// unless a derived mapper overrides this.
    /// </summary>
    protected virtual ExtensibleItemData CreateDefaultExtensibleData()
    {
      return null;
    }
    #endregion

    #region Link and copied ID maintenance
    /// <summary>
    /// Loads links of all simple items in a list (in most cases for Chromatogram or SpectralField because the other simple items do not support links)
    /// </summary>
    /// <param name="list">list of items of type ISimpleItem containing SimpleItem instances or a derived type </param>
    /// <param name="versionTransactionNumber">Transaction number of the item's version</param>
    public void LoadAllLinks(IList list, long versionTransactionNumber)
    {
      if (list == null)
      {
        throw new ArgumentNullException("list");
      }
      // Every element must be ISimpleItem before any work, because the casts below would otherwise
      // fail part way.
      if (list.Cast<object>().Any(element => !(element is ISimpleItem)))
      {
        throw new ArgumentException();
      }
      // Mappers that are not link sources, or an empty list, skip the database query entirely.
      if (IsLinkSource && list.Count > 0)
      {
        IEnumerable<Guid> ids = list.Cast<ISimpleItem>().Select(item => item.Id);
        var linkMap = LoadLinks(ids, versionTransactionNumber);
        IDictionary<LinkUsage, IList<ItemLinkTransferData>> links;
        foreach (ISimpleItem item in list)
        {
          // Items without links are left untouched, not given an empty link set.
          if (linkMap.TryGetValue(item.Id, out links))
          {
            SetLinks(item, links);
          }
        }
      }
    }
    /// <summary>
    /// Correction of copied ID
    /// </summary>
    /// <param name="simpleItem">Item to correct</param>
    public virtual void FixCopiedIds(ISimpleItem simpleItem)
    {
      if (simpleItem == null)
      {
        throw new ArgumentNullException("simpleItem");
      }
      SimpleItem item = simpleItem as SimpleItem;
      // The cast result is not null-checked, so a non-SimpleItem argument throws
      // NullReferenceException here.
      item.CopiedId = CopiedIdConversions.RelativeId2CopiedId(item.RelativeId);
    }

    /// <summary>
    /// Base only validates the argument; overrides are expected to call it first.
    /// </summary>
    public virtual void FixCopiedIdReferences(ISimpleItem simpleItem)
    {
      if (simpleItem == null)
      {
        throw new ArgumentNullException("simpleItem");
      }
    }
    /// <summary>
    /// Fills  the link objects in a Chromatogra/SpectralField.
    /// </summary>
    /// <param name="item">Item to fix</param>
    /// <param name="links">Links to set</param>
    protected virtual void SetLinks(ISimpleItem item, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }
      if (links == null)
      {
        throw new ArgumentNullException("links");
      }
    }
    #endregion

  }
}
