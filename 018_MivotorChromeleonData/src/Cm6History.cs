/*
 * Builds the list of CM6 history entries for one data item and mirrors it into AdditionalItemData.
 * When the item's data source type is Cm6Base, entries come from the connection adapter and are
 * serialized into additionalItemData.Cm6History. For any other item, they are deserialized from
 * that string, and each concrete entry gets its DataItem set. The constructor does both steps, so
 * the object is loaded as soon as it is built.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// The Cm6History class loads the CM6 report history from the Legacy SDK into the Chromeleon 7 SDK, 
  /// or from the AdditionalItemData member into the CM6 data item.
  /// </summary>
  internal class Cm6History
  {
    public const string SERIALIZATION_NAME = "Cm6History";

    /// <summary>
    /// Shared empty list that HistoryEntries returns for every instance without history; it is
    /// created lazily.
    /// </summary>
    private static List<ICm6HistoryEntry> m_NoHistory;

    private IDataItem m_DataItem;
    private List<ICm6HistoryEntry> m_HistoryEntries;

    public Cm6History(IDataItem dataItem, AdditionalItemData additionalItemData)
    {
      m_DataItem = dataItem;

      LoadData(additionalItemData);
      CopyCm6HistoryToAdditionalItemData(additionalItemData);
    }

    public IDataItem DataItem
    {
      get { return m_DataItem; }
    }

    /// <summary>
    /// Never returns null: a missing list maps to the shared empty list, so callers can enumerate
    /// without checking.
    /// </summary>
    public IEnumerable<ICm6HistoryEntry> HistoryEntries
    {
      get
      {
        if (m_HistoryEntries == null)
        {
          if (m_NoHistory == null)
          {
            m_NoHistory = new List<ICm6HistoryEntry>();
          }

          return m_NoHistory;
        }
        else
        {
          return m_HistoryEntries; 
        }
      }
      protected set
      {
        if (value == null)
        {
          m_HistoryEntries = null; 
        }
        else
        {
          // Copies the incoming sequence, so later changes to the caller's collection do not reach
          // this object.
          m_HistoryEntries = new List<ICm6HistoryEntry>(value); 
        }
      }
    }

    private bool IsCm6Datasource
    {
      get
      {
        if (m_DataItem == null)
          return false;

        if (m_DataItem.DataSource == null)
          return false;

        return m_DataItem.DataSource.Type == DataSourceType.Cm6Base;
      }
    }

    private void CopyCm6HistoryToAdditionalItemData(AdditionalItemData additionalItemData)
    {
      if (m_DataItem == null)
      {
        return;
      }

      if (additionalItemData == null)
      {
        return;
      }

      if (!IsCm6Datasource)
      {
        return;
      }

      // Nothing is written for an empty history, which leaves any existing Cm6History value
      // untouched.
      if (m_HistoryEntries == null || m_HistoryEntries.Count < 1)
      {
        return;
      }

      additionalItemData.Cm6History = CmDataWriter.SerializeObjectToString(SERIALIZATION_NAME, m_HistoryEntries);
    }

    private void LoadData(AdditionalItemData additionalItemData)
    {
      if (m_DataItem == null)
      {
        return;
      }

      if (IsCm6Datasource)
      {
        ReadHistoryFromLegacySdk(additionalItemData);
      }
      else
      {
        DeserializeHistoryFromAdditionalData(additionalItemData);
      }
    }

    private void DeserializeHistoryFromAdditionalData(AdditionalItemData additionalItemData)
    {
      if (additionalItemData == null)
      {
        m_HistoryEntries = null; 

        return;
      }

      // Cm6HistoryEntry is passed as the known concrete type for the interface-typed list
      // elements.
      m_HistoryEntries = CmDataReader.DeserializeObjectFromString<List<ICm6HistoryEntry>>(SERIALIZATION_NAME, additionalItemData.Cm6History, 
                                                                                           false, new Type[] { typeof(Cm6HistoryEntry)});

      if (m_HistoryEntries != null)
      {
        foreach(ICm6HistoryEntry entry in m_HistoryEntries)
        {
          // Entries of other ICm6HistoryEntry types get no data item link.
          var historyEntry = entry as Cm6HistoryEntry; 

          if (historyEntry != null)
            historyEntry.DataItem = this.DataItem; 
        }
      }
    }

    private void ReadHistoryFromLegacySdk(AdditionalItemData additionalItemData)
    {
      // Only the concrete DataItem exposes ConnectionAdapter; for other IDataItem implementations
      // the history stays unset.
      var dataItem = m_DataItem as DataItem;

      if (dataItem == null)
      {
        return;
      }

      IConnectionAdapter connectionAdapter = dataItem.ConnectionAdapter; 
      IEnumerable<ICm6HistoryEntry> historyEntries = connectionAdapter.LoadCm6History(dataItem);

      if(historyEntries == null)
      {
        m_HistoryEntries = null; 
      }
      else
      {
        m_HistoryEntries = new List<ICm6HistoryEntry>(historyEntries); 
      }

      CopyCm6HistoryToAdditionalItemData(additionalItemData);
    }
  }
}
