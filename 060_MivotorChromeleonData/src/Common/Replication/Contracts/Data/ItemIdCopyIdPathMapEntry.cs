namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.Serialization;
  using JetBrains.Annotations;
  using ProtoBuf;

  [ProtoContract]
  [DataContract]
  public class ItemIdCopyIdPathMapEntry
  {
    [ProtoMember(1)]
    [DataMember]
    private CopiedItemPath m_CopiedItemPath;

    public ItemIdCopyIdPathMapEntry(ItemIdCopyIdPathMapEntry other)
    {
      ItemTypeId = other.ItemTypeId;
      // Only the path is copied; the type, id and flag are plain values. A null CopiedItemPath on
      // the source is passed straight to the CopiedItemPath constructor.
      m_CopiedItemPath = new CopiedItemPath(other.CopiedItemPath);
      ItemIsInserted = other.ItemIsInserted;
      ItemId = other.ItemId;
    }

    public ItemIdCopyIdPathMapEntry()
      : this(Guid.Empty, ItemTypeId.UnknownEnumValue)
    {
    }

    public ItemIdCopyIdPathMapEntry(Guid itemId, ItemTypeId itemTypeId)
    {
      ItemId = itemId;
      ItemTypeId = itemTypeId;
    }

    [ProtoMember(2)]
    [DataMember]
    public ItemTypeId ItemTypeId { get; private set; }

    [DataMember]
    [ProtoMember(3)]
    public Guid ItemId { get; private set; }

    [ProtoMember(4)]
    [DataMember]
    public bool ItemIsInserted { get; set; }

    public CopiedItemPath CopiedItemPath
    {
      get
      {
        return m_CopiedItemPath;
      }
    }

    public override string ToString()
    {
      return string.Format(
        @"ItemId: {0} ItemTypeId: {1} CopiedIdPath: {2} Inserted: {3}",
        ItemId,
        ItemTypeId,
        CopiedItemPath != null ? CopiedItemPath.ToString() : @"NULL",
        ItemIsInserted);
    }

    /// <summary>
    /// The null check on oldParent comes after the Deleted check, so a live item with a null
    /// oldParent reports InvalidOperationException.
    /// </summary>
    public void SetPathOfDeletedItem([NotNull] IDataItem dataItem, [NotNull] IParentItem oldParent)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      if (!dataItem.Deleted)
      {
        throw new InvalidOperationException("Must be a deleted data item.");
      }

      if (oldParent == null)
      {
        throw new ArgumentNullException("oldParent");
      }

      var inverseItemKeyList = GetInverseCopyIdList(dataItem, oldParent);
      SetCopiedItemPath(inverseItemKeyList);
    }

    /// <summary>
    /// Unlike SetPathOfDeletedItem, this method also records whether the item is inserted.
    /// </summary>
    public void SetPath([NotNull] IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      var inverseItemKeyList = GetInverseCopyIdList(dataItem);
      SetCopiedItemPath(inverseItemKeyList);
      ItemIsInserted = dataItem.Inserted;
    }

    /// <summary>
    /// Segments are appended to any path already set, so calling this twice extends the old path
    /// instead of replacing it.
    /// </summary>
    private void SetCopiedItemPath(IEnumerable<CopiedItemKey> inverseItemKeyList)
    {
      // Iterate through the list backwards such that the CopiedItemPath is formed top down (from RootDataSource to Current).
      foreach (var copiedItemKey in inverseItemKeyList.Reverse())
      {
        // The first key starts from CopiedItemPath.Empty, and each later key wraps the path built
        // so far.
        m_CopiedItemPath = m_CopiedItemPath == null ? new CopiedItemPath(CopiedItemPath.Empty, copiedItemKey) : new CopiedItemPath(m_CopiedItemPath, copiedItemKey);
      }
    }

    #region Private Methods

    /// <summary>
    /// Gets an inverse list of Guids in the tree containing the Item.
    /// </summary>
    /// <param name="dataItem">The (deleted) data item.</param>
    /// <param name="oldParent">The old parent of the item (for deleted items).</param>
    /// <returns>An inverse list of Guids in the tree containing the Item.</returns>
    private static IEnumerable<CopiedItemKey> GetInverseCopyIdList(IDataItem dataItem, IParentItem oldParent)
    {
      IList<CopiedItemKey> inverseItemKeyList = new List<CopiedItemKey>();

      // A deleted item's own Parent is not followed; the chain continues from oldParent instead.
      inverseItemKeyList.Add(new CopiedItemKey(dataItem.CopiedId, dataItem.ParentRelation));

      IParentItem parent = oldParent;

      // The list is built leaf first: for item, parent, root it reads [item, parent, root].
      while (parent != null)
      {
        inverseItemKeyList.Add(new CopiedItemKey(parent.CopiedId, parent.ParentRelation));
        dataItem = parent;
        parent = dataItem.Parent;
      }

      return inverseItemKeyList;
    }

    /// <summary>
    /// Gets an inverse list of Guids in the tree containing the Item.
    /// </summary>
    /// <param name="dataItem">The data item.</param>
    /// <returns>An inverse list of Guids in the tree containing the Item.</returns>
    private static IEnumerable<CopiedItemKey> GetInverseCopyIdList(IDataItem dataItem)
    {
      IList<CopiedItemKey> inverseItemKeyList = new List<CopiedItemKey>();

      while (dataItem != null)
      {
        inverseItemKeyList.Add(new CopiedItemKey(dataItem.CopiedId, dataItem.ParentRelation));
        dataItem = dataItem.Parent;
      }

      return inverseItemKeyList;
    }

    #endregion
  }
}
