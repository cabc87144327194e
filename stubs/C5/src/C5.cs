// Stands in for the C5 generic collection library (not served by NuGet here): the interval heap with
// handles, the hash dictionary and the exception the scheduler's priority queue uses, small and working.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace C5
{
    public class CollectionModifiedException : Exception
    {
        public CollectionModifiedException() : base("Collection was modified") { }
    }

    public struct KeyValuePair<K, V>
    {
        public K Key;
        public V Value;

        public KeyValuePair(K key, V value) { Key = key; Value = value; }
    }

    public interface IPriorityQueueHandle<T> { }

    public interface IPriorityQueue<T> : IEnumerable<T>
    {
        int Count { get; }
        bool Add(ref IPriorityQueueHandle<T> handle, T item);
        T Delete(IPriorityQueueHandle<T> handle);
        T DeleteMax();
        T FindMax();
        bool Find(IPriorityQueueHandle<T> handle, out T item);
    }

    /// <summary>Priority queue whose entries are reached through handles; Max is the greatest by the comparer.</summary>
    public class IntervalHeap<T> : IPriorityQueue<T>
    {
        private sealed class Handle : IPriorityQueueHandle<T>
        {
            public T Item;
        }

        private readonly IComparer<T> m_Comparer;
        private readonly List<Handle> m_Entries = new List<Handle>();

        public IntervalHeap(IComparer<T> comparer)
        {
            m_Comparer = comparer ?? Comparer<T>.Default;
        }

        public int Count { get { return m_Entries.Count; } }

        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            var entry = new Handle { Item = item };
            m_Entries.Add(entry);
            handle = entry;
            return true;
        }

        public T Delete(IPriorityQueueHandle<T> handle)
        {
            var entry = handle as Handle;
            // An unknown or already deleted handle gives ArgumentException here, where C5's
            // IntervalHeap throws its InvalidHandleException.
            if (entry == null || !m_Entries.Remove(entry))
                throw new ArgumentException("Invalid handle", "handle");
            return entry.Item;
        }

        private Handle MaxEntry()
        {
            // An empty heap gives InvalidOperationException here, where C5 throws
            // NoSuchItemException.
            if (m_Entries.Count == 0)
                throw new InvalidOperationException("Heap is empty");
            var max = m_Entries[0];
            foreach (var entry in m_Entries)
                if (m_Comparer.Compare(entry.Item, max.Item) > 0)
                    max = entry;
            return max;
        }

        public T DeleteMax()
        {
            var max = MaxEntry();
            m_Entries.Remove(max);
            return max.Item;
        }

        public T FindMax()
        {
            return MaxEntry().Item;
        }

        public bool Find(IPriorityQueueHandle<T> handle, out T item)
        {
            var entry = handle as Handle;
            if (entry != null && m_Entries.Contains(entry))
            {
                item = entry.Item;
                return true;
            }
            item = default(T);
            return false;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // This enumerates a copy, so changing the heap during the walk does not throw
            // CollectionModifiedException as C5's enumerators do.
            return m_Entries.Select(e => e.Item).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface IDictionary<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        V this[K key] { get; set; }
        void Add(K key, V value);
        bool Remove(K key);
        bool Contains(K key);
        void Clear();
        KeyValuePair<K, V>[] ToArray();
    }

    public class HashDictionary<K, V> : IDictionary<K, V>
    {
        private readonly Dictionary<K, V> m_Dictionary = new Dictionary<K, V>();

        public V this[K key]
        {
            // A missing key gives the KeyNotFoundException of Dictionary here, where C5 throws
            // NoSuchItemException.
            get { return m_Dictionary[key]; }
            set { m_Dictionary[key] = value; }
        }

        public void Add(K key, V value) { m_Dictionary.Add(key, value); }

        public bool Remove(K key) { return m_Dictionary.Remove(key); }

        public bool Contains(K key) { return m_Dictionary.ContainsKey(key); }

        public void Clear() { m_Dictionary.Clear(); }

        public KeyValuePair<K, V>[] ToArray()
        {
            return m_Dictionary.Select(p => new KeyValuePair<K, V>(p.Key, p.Value)).ToArray();
        }

        public IEnumerator<KeyValuePair<K, V>> GetEnumerator()
        {
            // A snapshot, so that the caller may change the dictionary while walking it.
            return ToArray().AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
