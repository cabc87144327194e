// The map list of the transaction package service cache: a thread-safe dictionary whose entries
// time out. No file declared it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>The current time from the system clock.</summary>
    public sealed class SimpleDateTimeProvider : ITimeProvider
    {
        public DateTimeOffset Now
        {
            get { return DateTimeOffset.Now; }
        }
    }

    /// <summary>
    /// A thread-safe dictionary whose entries disappear once they were not written for longer
    /// than the timeout; expired entries are dropped when any member reads the dictionary.
    /// </summary>
    public class ConcurrentTimeoutDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, KeyValuePair<TValue, DateTimeOffset>> m_Entries =
            new ConcurrentDictionary<TKey, KeyValuePair<TValue, DateTimeOffset>>();
        private readonly ITimeProvider m_TimeProvider;
        private readonly TimeSpan m_Timeout;

        public ConcurrentTimeoutDictionary(ITimeProvider timeProvider, TimeSpan timeout)
        {
            m_TimeProvider = timeProvider ?? throw new ArgumentNullException("timeProvider");
            m_Timeout = timeout;
        }

        private IEnumerable<KeyValuePair<TKey, TValue>> Live
        {
            get
            {
                DateTimeOffset now = m_TimeProvider.Now;
                foreach (var pair in m_Entries)
                {
                    if (now - pair.Value.Value > m_Timeout)
                    {
                        KeyValuePair<TValue, DateTimeOffset> removed;
                        m_Entries.TryRemove(pair.Key, out removed);
                    }
                    else
                    {
                        yield return new KeyValuePair<TKey, TValue>(pair.Key, pair.Value.Key);
                    }
                }
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!TryGetValue(key, out value))
                    throw new KeyNotFoundException();
                return value;
            }
            set { m_Entries[key] = new KeyValuePair<TValue, DateTimeOffset>(value, m_TimeProvider.Now); }
        }

        public ICollection<TKey> Keys => Live.Select(pair => pair.Key).ToList();

        public ICollection<TValue> Values => Live.Select(pair => pair.Value).ToList();

        public int Count => Live.Count();

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            TValue existing;
            if (TryGetValue(key, out existing) ||
                !m_Entries.TryAdd(key, new KeyValuePair<TValue, DateTimeOffset>(value, m_TimeProvider.Now)))
                throw new ArgumentException("An entry with the same key already exists.", "key");
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public void Clear() => m_Entries.Clear();

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public bool ContainsKey(TKey key)
        {
            TValue value;
            return TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => Live.ToList().CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Live.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Remove(TKey key)
        {
            KeyValuePair<TValue, DateTimeOffset> removed;
            return m_Entries.TryRemove(key, out removed);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item) => Contains(item) && Remove(item.Key);

        public bool TryGetValue(TKey key, out TValue value)
        {
            KeyValuePair<TValue, DateTimeOffset> entry;
            if (m_Entries.TryGetValue(key, out entry))
            {
                if (m_TimeProvider.Now - entry.Value <= m_Timeout)
                {
                    value = entry.Key;
                    return true;
                }
                m_Entries.TryRemove(key, out entry);
            }
            value = default(TValue);
            return false;
        }
    }
}
