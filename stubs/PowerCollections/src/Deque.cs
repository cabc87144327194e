// Stands in for Wintellect's PowerCollections Deque<T> (not served by NuGet here): a double-ended
// queue with the members its callers use (the raw file server's result chunks, the data server's
// tree traversals).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class Deque<T> : IEnumerable<T>
    {
        private readonly LinkedList<T> m_Items = new LinkedList<T>();

        public int Count { get { return m_Items.Count; } }

        public void AddToFront(T item)
        {
            m_Items.AddFirst(item);
        }

        public void AddToBack(T item)
        {
            m_Items.AddLast(item);
        }

        public T GetAtFront()
        {
            CheckNotEmpty();
            return m_Items.First.Value;
        }

        public T GetAtBack()
        {
            CheckNotEmpty();
            return m_Items.Last.Value;
        }

        /// <summary>The item at <paramref name="index"/> counted from the front (0).</summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Items.Count)
                    throw new ArgumentOutOfRangeException("index");
                var node = m_Items.First;
                for (int i = 0; i < index; i++)
                    node = node.Next;
                return node.Value;
            }
        }

        public T RemoveFromFront()
        {
            T item = GetAtFront();
            m_Items.RemoveFirst();
            return item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void CheckNotEmpty()
        {
            if (m_Items.Count == 0)
                throw new InvalidOperationException("The deque is empty.");
        }
    }
}
