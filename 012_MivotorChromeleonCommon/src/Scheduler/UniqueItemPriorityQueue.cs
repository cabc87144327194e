using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using C5;

namespace Mivotor.Chromeleon.Common.Scheduler
{
  /// <summary>
  /// Non thread-safe implementation of a unique priority queue.
  /// </summary>
  /// <typeparam name="TUniqueItem"></typeparam>
  /// <typeparam name="TItemIdentifier"></typeparam>
  public class UniqueItemPriorityQueue<TUniqueItem, TItemIdentifier> : IUniqueItemPriorityQueue<TUniqueItem>
    where TUniqueItem : IUniqueItem<TItemIdentifier>, IComparable<TUniqueItem> where TItemIdentifier : IComparable
  {

    #region c'tor

    /// <summary>
    /// The comparer orders the heap: DequeueNext and PeekNext take its maximum, so the item it
    /// ranks highest comes out first.
    /// </summary>
    public UniqueItemPriorityQueue(IComparer<TUniqueItem> comparer)
    {
      m_PriorityComparer = comparer;
      m_ItemQueue = new IntervalHeap<TUniqueItem>(comparer);
      // Maps each identifier to its heap handle, so an entry can be found or deleted without
      // scanning. The map and the heap must always hold the same items.
      m_Items = new HashDictionary<TItemIdentifier, IPriorityQueueHandle<TUniqueItem>>();
    }

    #endregion

    #region Member Variables

    private readonly IPriorityQueue<TUniqueItem> m_ItemQueue;

    private readonly C5.IDictionary<TItemIdentifier, IPriorityQueueHandle<TUniqueItem>> m_Items;

    private readonly IComparer<TUniqueItem> m_PriorityComparer;
    
    #endregion

    #region Events

    public event EventHandler<QueueChangedEventArg<TUniqueItem>> QueueChanged;

    #endregion

    /// <summary>
    /// Gets the amount of items in the queue
    /// </summary>
    public int Count
    {
      get { return m_ItemQueue.Count; }
    }

    /// <summary>
    /// Removed all items from the queue.
    /// </summary>
    public void Clear()
    {
      // Deletes every handle from the heap before the map is cleared, which keeps both in step.
      // The Clear event fires even when the queue was already empty.
      foreach (var item in m_Items)
        m_ItemQueue.Delete(item.Value);

      m_Items.Clear();

      InvokeQueueChanged(new QueueChangedEventArg<TUniqueItem>(QueueChange.Clear));
    }

    /// <summary>
    /// Determines if the given item already is queued
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Contains(TUniqueItem item)
    {
      // Uniqueness goes by Identifier only. An item whose identifier is queued counts as contained
      // even if its other data differs.
      return m_Items.Contains(item.Identifier);
    }

    /// <see cref="IUniqueItemPriorityQueue{TUniqueItem}.Search"/>
    public IUniqueItemPriorityQueue<TUniqueItem> Search(TUniqueItem item, IComparer<TUniqueItem> comparer)
    {
      // The result uses the same priority comparer and holds the queued instances themselves, not
      // clones.
      var queue = new UniqueItemPriorityQueue<TUniqueItem, TItemIdentifier>(m_PriorityComparer);

      foreach (var queueItem in m_Items)
      {
        TUniqueItem itemInQueue;
        m_ItemQueue.Find(queueItem.Value, out itemInQueue);

        if (itemInQueue != null)
        {
          // Check if the given item is represented by an equal item within this queue. 
          var contains = (comparer != null ? comparer.Compare(itemInQueue, item) == 0 : item.CompareTo(itemInQueue) == 0);
          // With a null comparer, the match falls back to item.CompareTo.
          if (contains)
            queue.Enqueue(itemInQueue);
        }
      }

      return queue;
    }

    /// <see cref="IPriorityQueue{TPriority}.Contains(TPriority)"/>
    public bool Contains(TUniqueItem item, IComparer<TUniqueItem> comparer)
    {
      foreach (var queueItem in m_Items)
      {
        TUniqueItem tItem;
        m_ItemQueue.Find(queueItem.Value, out tItem);

        var result = (comparer != null ? comparer.Compare(tItem, item) == 0 : item.CompareTo(tItem) == 0);
        if (result)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Enqueues a new item if an item with the same identifier is not yet enqueued.
    /// </summary>
    /// <param name="item"></param>
    public void Enqueue(TUniqueItem item)
    {
      // A second item with an identifier already in the queue throws ItemAlreadyQueuedException.
      if (Contains(item))
        throw new ItemAlreadyQueuedException();

      IPriorityQueueHandle<TUniqueItem> handle = null;
      // C5 fills the handle through ref. This stored handle is the only way to reach this exact
      // entry later.
      m_ItemQueue.Add(ref handle, item);

      m_Items.Add(item.Identifier, handle);

      // Listeners receive the result of Clone rather than the queued instance.
      InvokeQueueChanged(new QueueChangedEventArg<TUniqueItem>((TUniqueItem)item.Clone(), QueueChange.Enqueue));
    }

    /// <summary>
    /// Dequeue and remove the next item from the queue and return it. If no item is enqueued, an exception is thrown.
    /// </summary>
    /// <returns>The next item from the queue(removed from the queue). If no item is queued, an exception is thrown.</returns>
    public TUniqueItem DequeueNext()
    {
      if (m_ItemQueue.Count > 0)
      {
        var nextItem = m_ItemQueue.DeleteMax();

        // The identifier is removed after DeleteMax, so Contains never reports a dequeued item.
        m_Items.Remove(nextItem.Identifier);

        InvokeQueueChanged(new QueueChangedEventArg<TUniqueItem>((TUniqueItem)nextItem.Clone(), QueueChange.Dequeue));

        return nextItem;
      }
      // An empty queue throws rather than returning a default value.
      throw new EmptyQueueException("Queue is empty. Can't dequeue an item.");
    }

    /// <summary>
    /// Get the next item from the queue without removing it. If no item is enqueued, an exception is thrown.
    /// </summary>
    /// <returns>The next item from the queue (not removed from the queue). If no item is queued, an exception is thrown.</returns>
    public TUniqueItem PeekNext()
    {
      if (m_ItemQueue.Count > 0)
        return m_ItemQueue.FindMax();

      throw new EmptyQueueException("Queue is empty. Can't peek an item.");
    }

    /// <summary>
    /// Updates the queue item in the priority queue by modifing its position inside of the queue
    /// so that the queue stays sorted according to the IComparer given
    /// when the queue is created (important if item delay has been updated)
    /// </summary>
    /// <param name="item"></param>
    public void UpdateQueueItem(TUniqueItem item)
    {
      if (!Contains(item))
        throw new ItemNotFoundException();

      IPriorityQueueHandle<TUniqueItem> handle = null;

      // A heap entry keeps its position from when it was added, so a changed priority (for example
      // a new delay) needs a delete and re-add. The old handle stops being valid after Delete, so
      // the map takes the new one.
      m_ItemQueue.Delete(m_Items[item.Identifier]);
      m_ItemQueue.Add(ref handle, item);

      m_Items[item.Identifier] = handle;

      InvokeQueueChanged(new QueueChangedEventArg<TUniqueItem>((TUniqueItem)item.Clone(), QueueChange.Update));
    }

    /// <summary>
    /// Removes an existing queue item.
    /// </summary>
    /// <param name="item">Item to be removed.</param>
    public void RemoveQueueItem(TUniqueItem item)
    {
      if (!Contains(item))
        throw new ItemNotFoundException();

      // The event carries a clone of the instance that was queued, which may differ from the
      // passed item apart from its identifier.
      var queueItem = m_ItemQueue.Delete(m_Items[item.Identifier]);
      m_Items.Remove(item.Identifier);

      InvokeQueueChanged(new QueueChangedEventArg<TUniqueItem>((TUniqueItem)queueItem.Clone(), QueueChange.Remove));

    }

    #region TArg IEnumerable Members

    /// <summary>
    /// Yields the heap's storage order, which is not guaranteed to be priority order.
    /// </summary>
    public IEnumerator<TUniqueItem> GetEnumerator()
    {
      return m_ItemQueue.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

    /// <summary>
    /// Returns the content of the priority queue as array list.
    /// </summary>
    /// <returns></returns>
    public IList ToArrayList()
    {
      var list = new ArrayList(Count);

      // The list follows the identifier map's order, not priority order.
      var items = m_Items.ToArray();

      foreach (var item in items)
      {
        TUniqueItem itemInQueue;
        m_ItemQueue.Find(item.Value, out itemInQueue);
        list.Add(itemInQueue);
      }

      return list;
    }

    private void InvokeQueueChanged(QueueChangedEventArg<TUniqueItem> e)
    {
      // The delegate is copied so that an unsubscribe between the null check and the call cannot
      // leave it null.
      var handler = QueueChanged;
      if (handler != null)
        handler(this, e);
    }

    public object Clone()
    {
      var queue = new UniqueItemPriorityQueue<TUniqueItem, TItemIdentifier>(
        TaskComparer.CompareStrategy<TUniqueItem>.GetTypeOf(m_PriorityComparer));

      // Items are re-enqueued as clones. The new queue starts with no QueueChanged subscribers.
      foreach (var item in this)
        queue.Enqueue((TUniqueItem)item.Clone());

      return queue;
    }

    /// <summary>
    /// For callers that changed an item in place. This fires an Update event without moving the
    /// item in the heap.
    /// </summary>
    public void FireQueueChanged(TUniqueItem updatedItem)
    {
      InvokeQueueChanged(
        new QueueChangedEventArg<TUniqueItem>((TUniqueItem)updatedItem.Clone(), QueueChange.Update));
    }
  }
}
