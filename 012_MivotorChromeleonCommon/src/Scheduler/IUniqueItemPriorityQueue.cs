using System;
using System.Collections;
using System.Collections.Generic;
using C5;
using Mivotor.Chromeleon.Common.Scheduler.Model;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// Defines an unique item priority queue.
    /// </summary>
    public interface IUniqueItemPriorityQueue<T> : IEnumerable<T>, ICloneable where T : IComparable<T>
    {
        /// <summary>
        /// Is incremented by an Enqueue and decremented by a Dequeue. 
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Empties the queue.
        /// </summary>
        void Clear();

        /// <summary>
        /// Checks within the queue if the item exists.
        /// </summary>
        /// <returns>true if the item is in the collection</returns>
        bool Contains(T item);

        /// <summary>
        /// Searches for an item.
        /// </summary>
        IUniqueItemPriorityQueue<T> Search(T item, IComparer<T> comparer);

        /// <summary>
        /// Checks within the queue if the item exists.
        /// </summary>
        bool Contains(T item, IComparer<T> comparer);

        /// <summary>
        /// Enqueue an Item.
        /// </summary>
        void Enqueue(T item);

        /// <summary>
        /// Removes the item with the highest priority. 
        /// </summary>
        /// <returns>The item with the highest priority of the queue.</returns>
        T DequeueNext();

        /// <summary>
        /// Gets the item with the highest priority.
        /// </summary>
        /// <returns>The item with the highest priority of the queue.</returns>
        T PeekNext();

        /// <summary>
        /// Updates the item in the queue.
        /// </summary>
        void UpdateQueueItem(T item);

        /// <summary>
        /// Removes the item from the queue.
        /// </summary>
        void RemoveQueueItem(T item);

        /// <summary>
        /// Gets the queue as a <see cref="System.Collections.IList"/>.
        /// </summary>
        IList ToArrayList();

        /// <summary>
        /// Notifies of the queue status has changed.
        /// </summary>
        event EventHandler<QueueChangedEventArg<T>> QueueChanged;
    }

    /// <summary>
    /// QueueChange enumeration
    /// </summary>
    public enum QueueChange
    {
        /// <summary>
        /// Kinds of change reported by the QueueChanged event.
        /// </summary>
        Enqueue,
        Update,
        Dequeue,
        Remove,
        /// <summary>
        /// One notification for the whole queue rather than one per item.
        /// </summary>
        Clear
    }
}
