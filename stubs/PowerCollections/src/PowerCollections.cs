// Stands in for Wintellect's PowerCollections library (not served by NuGet here). The two
// read-only base classes callers derive from (a derived class supplies Count and the lookups, the
// base makes the collection read-only) Set<T>, an unordered collection of distinct items, and Pair<TFirst, TSecond>.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public abstract class ReadOnlyListBase<T> : IList<T>
    {
        public abstract int Count { get; }

        public abstract T this[int index] { get; }

        T IList<T>.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        public bool IsReadOnly { get { return true; } }

        public int IndexOf(T item)
        {
            for (int i = 0; i < Count; ++i)
                if (EqualityComparer<T>.Default.Equals(this[i], item))
                    return i;
            return -1;
        }

        public bool Contains(T item) { return IndexOf(item) >= 0; }

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; ++i)
                array[arrayIndex + i] = this[i];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; ++i)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        void IList<T>.Insert(int index, T item) { throw new NotSupportedException(); }
        void IList<T>.RemoveAt(int index) { throw new NotSupportedException(); }
        void ICollection<T>.Add(T item) { throw new NotSupportedException(); }
        void ICollection<T>.Clear() { throw new NotSupportedException(); }
        bool ICollection<T>.Remove(T item) { throw new NotSupportedException(); }
    }

    public abstract class ReadOnlyDictionaryBase<TKey, TValue> : IDictionary<TKey, TValue>
    {
        public abstract int Count { get; }

        public abstract IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator();

        public abstract bool TryGetValue(TKey key, out TValue value);

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!TryGetValue(key, out value))
                    throw new KeyNotFoundException();
                return value;
            }
            set { throw new NotSupportedException(); }
        }

        public bool ContainsKey(TKey key)
        {
            TValue value;
            return TryGetValue(key, out value);
        }

        /// <summary>
        /// Keys and Values copy the pairs into a new read-only list at the moment of the call, so
        /// later changes in the derived dictionary do not show in them; in PowerCollections they
        /// are views that read through the dictionary each time.
        /// </summary>
        public ICollection<TKey> Keys { get { return this.Select(pair => pair.Key); } }

        public ICollection<TValue> Values { get { return this.Select(pair => pair.Value); } }

        public bool IsReadOnly { get { return true; } }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<TKey, TValue> pair in this)
                array[arrayIndex++] = pair;
        }

        private ICollection<T> Select<T>(Func<KeyValuePair<TKey, TValue>, T> selector)
        {
            List<T> items = new List<T>();
            foreach (KeyValuePair<TKey, TValue> pair in this)
                items.Add(selector(pair));
            return items.AsReadOnly();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        void IDictionary<TKey, TValue>.Add(TKey key, TValue value) { throw new NotSupportedException(); }
        bool IDictionary<TKey, TValue>.Remove(TKey key) { throw new NotSupportedException(); }
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) { throw new NotSupportedException(); }
        void ICollection<KeyValuePair<TKey, TValue>>.Clear() { throw new NotSupportedException(); }
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) { throw new NotSupportedException(); }
    }

    public class Set<T> : ICollection<T>
    {
        private readonly HashSet<T> m_Items;

        public Set() { m_Items = new HashSet<T>(); }

        public Set(IEnumerable<T> collection) { m_Items = new HashSet<T>(collection); }

        public int Count { get { return m_Items.Count; } }

        public bool IsReadOnly { get { return false; } }

        public bool Add(T item) { return m_Items.Add(item); }

        void ICollection<T>.Add(T item) { m_Items.Add(item); }

        public void AddMany(IEnumerable<T> collection) { m_Items.UnionWith(collection); }

        public bool Remove(T item) { return m_Items.Remove(item); }

        public int RemoveMany(IEnumerable<T> collection)
        {
            int count = m_Items.Count;
            m_Items.ExceptWith(collection);
            return count - m_Items.Count;
        }

        public bool Contains(T item) { return m_Items.Contains(item); }

        public void Clear() { m_Items.Clear(); }

        public void CopyTo(T[] array, int arrayIndex) { m_Items.CopyTo(array, arrayIndex); }

        public IEnumerator<T> GetEnumerator() { return m_Items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The PowerCollections Pair implements IComparable and orders by First, then Second. This
    /// struct has no comparison, so sorting two or more Pairs with the default comparer throws
    /// here.
    /// </summary>
    public struct Pair<TFirst, TSecond>
    {
        public TFirst First;
        public TSecond Second;

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
