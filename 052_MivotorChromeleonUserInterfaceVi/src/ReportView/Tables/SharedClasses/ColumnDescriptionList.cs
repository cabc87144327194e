/*
 * Wraps a caller's List<T> without copying it and forwards every IList<T> member to that list, so
 * a change made through either one is seen through both. Internal overloads take and return
 * DescriptionIndex values and use the index's Value as the plain list position.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    /// <summary>
    /// The column descriptions of a table, in their order: a view on the table data's own list, so that
    /// an edit through it changes the data that is stored.
    /// </summary>
    public class ColumnDescriptionList<T> : IList<T> where T : ReportTableColumnHeader
    {
        private readonly List<T> m_InnerList;

        public ColumnDescriptionList(List<T> descriptions)
        {
            if (descriptions == null)
            {
                throw new ArgumentNullException("descriptions");
            }
            // Only the reference is stored. Later changes the caller makes to the list show up
            // here, and changes made here show up in the caller's list.
            m_InnerList = descriptions;
        }

        /// <summary>
        /// The list this view works on.
        /// </summary>
        public List<T> InnerList
        {
            get { return m_InnerList; }
        }

        /// <summary>
        /// The DescriptionIndex is unwrapped to its Value; an out-of-range value throws just as
        /// List&lt;T&gt; does.
        /// </summary>
        internal T this[DescriptionIndex index]
        {
            get { return m_InnerList[index.Value]; }
            set { m_InnerList[index.Value] = value; }
        }

        public T this[int index]
        {
            get { return m_InnerList[index]; }
            set { m_InnerList[index] = value; }
        }

        public int Count
        {
            get { return m_InnerList.Count; }
        }

        public bool IsReadOnly
        {
            // This is always false, so callers may add, remove and replace entries.
            get { return false; }
        }

        internal DescriptionIndex IndexOf(T item)
        {
            // For a missing item, List.IndexOf returns -1, and that -1 is passed to the
            // DescriptionIndex constructor as it is.
            return new DescriptionIndex(m_InnerList.IndexOf(item));
        }

        /// <summary>
        /// The explicit interface version returns the plain int. Callers working through
        /// IList&lt;T&gt; get an int, while direct callers get the internal DescriptionIndex
        /// overload.
        /// </summary>
        int IList<T>.IndexOf(T item)
        {
            return m_InnerList.IndexOf(item);
        }

        internal void Insert(DescriptionIndex index, T item)
        {
            m_InnerList.Insert(index.Value, item);
        }

        public void Insert(int index, T item)
        {
            m_InnerList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            m_InnerList.RemoveAt(index);
        }

        public void Add(T item)
        {
            m_InnerList.Add(item);
        }

        public void Clear()
        {
            m_InnerList.Clear();
        }

        public bool Contains(T item)
        {
            return m_InnerList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_InnerList.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            return m_InnerList.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The inner list's enumerator is returned, so changing the list during a foreach
            // throws, as it does for List<T>.
            return m_InnerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
