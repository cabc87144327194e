/*
 * Wraps a List<T> and raises ListChanged after each single-element change, with the kind of
 * change, the element and its index, and ListCleared after Clear. Reading, searching, copying and
 * enumerating go straight to the inner list and raise nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A list that tells every added, removed and replaced element (ListChanged, with the element
    /// and its index) and every clearing (ListCleared).
    /// </summary>
    public class NotifyingList<T> : INotifyingList<T>
    {
        private readonly List<T> m_Items;

        public NotifyingList()
        {
            m_Items = new List<T>();
        }

        /// <summary>
        /// A list holding the given elements (nothing is told about them).
        /// </summary>
        public NotifyingList(IEnumerable<T> items)
        {
            // The elements are copied, so later changes to the source do not reach this list; null
            // gives an empty list.
            m_Items = items == null ? new List<T>() : new List<T>(items);
        }

        public event EventHandler<NotifyingListChangedEventArgs<T>> ListChanged;

        public event EventHandler ListCleared;

        public T this[int index]
        {
            get { return m_Items[index]; }
            set
            {
                m_Items[index] = value;
                // The event carries only the new value; the replaced element is not reported.
                OnListChanged(CollectionChanged.ItemChanged, value, index);
            }
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            m_Items.Add(item);
            // Reports the index the element landed at: adding to a list of 3 reports index 3.
            OnListChanged(CollectionChanged.ItemAdded, item, m_Items.Count - 1);
        }

        public void Insert(int index, T item)
        {
            m_Items.Insert(index, item);
            OnListChanged(CollectionChanged.ItemAdded, item, index);
        }

        public bool Remove(T item)
        {
            // Finds the first equal element by default equality and removes only that one, raising
            // a single ItemDeleted through RemoveAt; an element that is absent raises nothing.
            int index = m_Items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            // Read before the removal so the event can report the element that was at the index; a
            // bad index throws here, before anything changes or is raised.
            T item = m_Items[index];
            m_Items.RemoveAt(index);
            OnListChanged(CollectionChanged.ItemDeleted, item, index);
        }

        public void Clear()
        {
            m_Items.Clear();
            // Raised once for the whole clearing, even when the list was already empty, with no
            // ItemDeleted events for the single elements.
            EventHandler handler = ListCleared;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool Contains(T item)
        {
            return m_Items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return m_Items.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_Items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The inner list's enumerator throws on its next step if the list is changed during
            // enumeration.
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnListChanged(CollectionChanged changedType, T item, int index)
        {
            // The handler is read once so it cannot become null between the check and the call.
            EventHandler<NotifyingListChangedEventArgs<T>> handler = ListChanged;
            if (handler != null)
            {
                handler(this, new NotifyingListChangedEventArgs<T>(changedType, item, index));
            }
        }
    }
}
