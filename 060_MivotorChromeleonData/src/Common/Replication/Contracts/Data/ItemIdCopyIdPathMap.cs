/*
 * Keeps map entries in a list, in the order they were added, which is the only serialized state
 * (protobuf tag 5). It also keeps a Guid-keyed dictionary for lookups by item ID, built lazily
 * from the list. After deserialization the dictionary field starts null and is rebuilt on first
 * use. When entries share an item ID, the list keeps all of them, but Contains and the indexer see
 * only the first one added.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
  using ProtoBuf;

  [ProtoContract]
  [DataContract]
  public class ItemIdCopyIdPathMap : IItemIdCopyIdPathMap
  {
    [ProtoMember(5)]
    [DataMember]
    private readonly IList<ItemIdCopyIdPathMapEntry> m_MapEntryList;

    #region Member Variables

    /// <summary>
    /// Null until LookupTable is first read; after that, Add keeps it in step with the list.
    /// </summary>
    private Dictionary<Guid, ItemIdCopyIdPathMapEntry> m_LookUpTable;

    #endregion

    internal ItemIdCopyIdPathMap()
    {
      m_MapEntryList = new List<ItemIdCopyIdPathMapEntry>();
    }

    private void UpdateLookupTable(ItemIdCopyIdPathMapEntry itemIdCopyIdPathMapEntry)
    {
      // An entry whose ID is already present goes only into the list, so the earlier entry stays
      // the lookup result.
      if (!LookupTable.ContainsKey(itemIdCopyIdPathMapEntry.ItemId))
      {
        LookupTable.Add(itemIdCopyIdPathMapEntry.ItemId, itemIdCopyIdPathMapEntry);
      }
    }

    #region IItemIdCopyIdPathMap Members

    private Dictionary<Guid, ItemIdCopyIdPathMapEntry> LookupTable
    {
      get
      {
        // Building from the list covers entries that a deserializer placed there without going
        // through Add.
        if (m_LookUpTable == null)
        {
          m_LookUpTable = new Dictionary<Guid, ItemIdCopyIdPathMapEntry>();
          foreach (var itemIdCopyIdPathMapEntry in m_MapEntryList)
          {
            if (!m_LookUpTable.ContainsKey(itemIdCopyIdPathMapEntry.ItemId))
            {
              m_LookUpTable.Add(itemIdCopyIdPathMapEntry.ItemId, itemIdCopyIdPathMapEntry);
            }
          }
        }

        return m_LookUpTable;
      }
    }

    public bool Contains(Guid itemId)
    {
      return LookupTable.ContainsKey(itemId);
    }

    public ItemIdCopyIdPathMapEntry this[Guid itemId]
    {
      get
      {
        // An item ID that is not in the map throws KeyNotFoundException; call Contains first to
        // avoid it.
        return LookupTable[itemId];
      }
    }

    public IEnumerable<ItemIdCopyIdPathMapEntry> ItemIdCopiedIdList
    {
      get
      {
        return m_MapEntryList;
      }
    }

    public void Add(ItemIdCopyIdPathMapEntry itemIdCopyIdPathMapEntry)
    {
      m_MapEntryList.Add(itemIdCopyIdPathMapEntry);
      UpdateLookupTable(itemIdCopyIdPathMapEntry);
    }

    #endregion
  }
}
