/*
 * Stores objects under Guid keys and takes a lock on the dictionary itself for every dictionary
 * access, so threads can add, read, take and purge items concurrently. RemoveItemsOlderThan
 * expires items by comparing the current tick count with each item's creation tick count.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Instruments.Server
{
  public class SharedDataContainer
  {
    private readonly Dictionary<Guid, SharedDataContainerItem> m_DataItems;

    public SharedDataContainer()
    {
      m_DataItems = new Dictionary<Guid, SharedDataContainerItem>();
    }

    public int ItemCount
    {
      get
      {
        lock (m_DataItems)
          return m_DataItems.Count;
      }
    }

    public object GetData(Guid id)
    {
      // return null if no data found
      SharedDataContainerItem container;
      lock (m_DataItems)
        m_DataItems.TryGetValue(id, out container);
      if (container == null)
        return null;
      return container.Data;
    }

    /// <summary>
    /// Lookup and removal share one lock, so if two callers race for an id, only one gets the data.
    /// </summary>
    public object GetAndRemoveData(Guid id)
    {
      SharedDataContainerItem container;
      lock (m_DataItems)
      {
        if (m_DataItems.TryGetValue(id, out container))
          m_DataItems.Remove(id);
      }
      if (container == null)
        return null;
      return container.Data;
    }

    /// <summary>
    ///   Method to add a data item in a dictionary
    /// </summary>
    public void Add(Guid id, object dataItem)
    {
      SharedDataContainerItem newItem;
      lock (m_DataItems)
      {
        newItem = new SharedDataContainerItem(dataItem);
        // Dictionary.Add throws ArgumentException for an id already present.
        m_DataItems.Add(id, newItem);
      }
    }

    public void Clear()
    {
      lock (m_DataItems)
        m_DataItems.Clear();
    }

    /// <summary>
    /// Removes all items created more than maximumAge milliseconds ago.
    /// </summary>
    public void RemoveItemsOlderThan(int maximumAge)
    {
      var now = Environment.TickCount;
      Queue<Guid> itemsToDelete = null;
      lock (m_DataItems)
      {
        // Keys are queued and removed after the loop, because removing from a Dictionary during
        // enumeration throws. Example: now 5000 and created 2000 give age 3000, which is removed
        // when maximumAge is 2500.
        foreach (var kvp in m_DataItems)
        {
          int age = now - kvp.Value.CreationTimeTickCount;
          if (age > maximumAge)
          {
            if (itemsToDelete == null)
              itemsToDelete = new Queue<Guid>();
            itemsToDelete.Enqueue(kvp.Key);
          }
        }
        if (itemsToDelete != null)
        {
          while (itemsToDelete.Count > 0)
          {
            var key = itemsToDelete.Dequeue();
            m_DataItems.Remove(key);
          }
        }
      }
    }
  }
}
