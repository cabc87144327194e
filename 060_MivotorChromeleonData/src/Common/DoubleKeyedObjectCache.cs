/*
 * Keeps values in per-name pairs of dictionaries: one is keyed by a first key and one by a second
 * key, and both keys are taken from the value by the two abstract methods. Instances built with
 * the same master key share the same pair. All pairs of one closed generic type also share the
 * static counters, the size limit and one lock on MasterCache1. Each add or lookup stamps the
 * entry with the next use number. When the total count reaches the limit, Add first drops every
 * entry whose stamp is below the median of all stamps, across every master key.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Generic should be used for quick work cache that based on double key (key - value - value)
    ///     class will free half of the cache when it will be full,
    ///     removed cache items will be selected by max one to one uses.
    /// </summary>
    /// <typeparam name="K1">Type of the key 1</typeparam>
    /// <typeparam name="K2">Type of the key 2</typeparam>
    /// <typeparam name="V">Type of the value</typeparam>
    public abstract class DoubleKeyedObjectCache<K1, K2, V>
    {
        /// <summary>
        /// First-key dictionary of this instance's master key; only this one holds use numbers and
        /// drives Count and eviction.
        /// </summary>
        private Dictionary<K1, CacheValue> Cache1 { get; set; }
        /// <summary>
        /// Second-key dictionary of the same master key; it stores bare values, so its entries
        /// leave only when Cleanup drops the matching first-key entry or ClearAll runs.
        /// </summary>
        private Dictionary<K2, V> Cache2 { get; set; }

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so these registries are
        /// shared only by caches with the same K1, K2 and V.
        /// </summary>
        private static Dictionary<string, Dictionary<K1, CacheValue>> MasterCache1 { get; set; }
        private static Dictionary<string, Dictionary<K2, V>> MasterCache2 { get; set; }

        /// <summary>
        /// number of total one to one uses
        /// </summary>
        private static long NextNumber { get; set; }

        /// <summary>
        /// Total number of records
        /// </summary>
        private static int Count { get; set; }

        /// <summary>
        /// Maximal number of record
        ///     will be used only by first created instance
        /// </summary>
        private static int MaxCount { get; set; }

        /// <summary>
        /// Pairs a value with the use number it last received; a lower number means an older last
        /// use.
        /// </summary>
        private class CacheValue
        {
            public CacheValue(V value, long number)
            {
                Value = value;
                Number = number;
            }

            public V Value { get; private set; }
            public long Number { get; set; }
        }

        static DoubleKeyedObjectCache()
        {
            MasterCache1 = new Dictionary<string, Dictionary<K1, CacheValue>>();
            MasterCache2 = new Dictionary<string, Dictionary<K2, V>>();
            NextNumber = 0;
            Count = 0;
            MaxCount = 0;
        }

        /// <summary>
        /// MaxCount is taken only while it is still zero, so later instances of the same closed
        /// type keep the first limit whatever maxCount they pass.
        /// </summary>
        protected DoubleKeyedObjectCache(string masterKey, int maxCount)
        {
            if (string.IsNullOrEmpty(masterKey))
            {
                throw new StringArgumentNullOrEmptyException("masterKey");
            }

            lock (MasterCache1)
            {
                if (MaxCount == 0)
                {
                    MaxCount = maxCount;
                }

                Dictionary<K1, CacheValue> dictionary1;
                Dictionary<K2, V> dictionary2;

                if (!MasterCache1.TryGetValue(masterKey, out dictionary1))
                {
                    dictionary1 = new Dictionary<K1, CacheValue>();
                    MasterCache1.Add(masterKey, dictionary1);
                }

                if (!MasterCache2.TryGetValue(masterKey, out dictionary2))
                {
                    dictionary2 = new Dictionary<K2, V>();
                    MasterCache2.Add(masterKey, dictionary2);
                }

                Cache1 = dictionary1;
                Cache2 = dictionary2;
            }
        }

        public V GetValue(K1 key)
        {
            lock (MasterCache1)
            {
                CacheValue value;

                if (Cache1.TryGetValue(key, out value))
                {
                    // Stamping with the next number marks the entry as most recently used, so
                    // Cleanup keeps it.
                    value.Number = NextNumber++;

                    return value.Value;
                }

                // A miss adds nothing and returns default(V), which is null for a reference type.
                return default(V);
            }
        }

        public V GetValue(K2 key)
        {
            lock (MasterCache1)
            {
                V value;

                if (Cache2.TryGetValue(key, out value))
                {
                    // The second-key dictionary has no stamps, so the first key is derived again
                    // from the value to refresh its stamp; if no first-key entry remains, the
                    // value is returned unstamped.
                    K1 oldKey = GetKeyFromValue1(value);

                    CacheValue cacheValue;

                    if (Cache1.TryGetValue(oldKey, out cacheValue))
                    {
                        cacheValue.Number = NextNumber++;
                    }

                    return value;
                }

                return default(V);
            }
        }


        public void Add(V value)
        {
            lock (MasterCache1)
            {
                K1 key1 = GetKeyFromValue1(value);
                K2 key2 = GetKeyFromValue2(value);

                // A value whose first key is already present keeps its old stamp and Count, but
                // its second-key mapping is still overwritten below.
                if (!Cache1.ContainsKey(key1))
                {
                    // Cleanup runs before the insert, so the new entry is never removed by the
                    // eviction it triggers.
                    Cleanup();

                    Cache1.Add(key1, new CacheValue(value, NextNumber++));

                    Count++;
                }

                Cache2[key2] = value;
            }
        }

        /// <summary>
        /// Empties the dictionaries of every master key of this closed type, not only this
        /// instance's.
        /// </summary>
        public void ClearAll()
        {
            lock (MasterCache1)
            {
                foreach (var value in MasterCache1.Values)
                {
                    value.Clear();
                }

                foreach (var value in MasterCache2.Values)
                {
                    value.Clear();
                }

                Count = 0;
                // Restarting the numbering is consistent here because no older stamps remain.
                NextNumber = 0;
            }
        }

        private void Cleanup()
        {
            // Example: with MaxCount 4000 and entries stamped 0 to 3999, numbers[2000] is 2000, so
            // stamps 0 to 1999 are dropped and Count becomes 2000 before the new add.
            if (Count >= MaxCount)
            {
                var numbers = new List<long>();

                foreach (var master in MasterCache1.Values)
                {
                    foreach (CacheValue value in master.Values)
                    {
                        numbers.Add(value.Number);
                    }
                }

                numbers.Sort();

                long maxNumber = numbers[numbers.Count / 2];

                int count = 0;
                
                foreach (var pair in MasterCache1)
                {
                    string masterKey = pair.Key;

                    Dictionary<K1, CacheValue> c1 = pair.Value;

                    Dictionary<K2, V> c2;

                    MasterCache2.TryGetValue(masterKey, out c2);

                    // Values are gathered first because a dictionary cannot be changed while it is
                    // being enumerated.
                    var removeList = new List<V>();

                    foreach (var value in c1.Values)
                    {
                        if (value.Number < maxNumber)
                        {
                            removeList.Add(value.Value);
                        }
                    }

                    foreach (var value in removeList)
                    {
                        K1 key1 = GetKeyFromValue1(value);

                        c1.Remove(key1);

                        if (c2 != null)
                        {
                            K2 key2 = GetKeyFromValue2(value);

                            c2.Remove(key2);
                        }
                    }

                    // Count is rebuilt from the surviving first-key entries of every master key
                    // rather than decremented.
                    count += c1.Count;
                }

                Count = count;
            }
        }

        /// <summary>
        /// The key must stay the same for a stored value, because eviction and second-key lookups
        /// derive it again from that value.
        /// </summary>
        protected abstract K1 GetKeyFromValue1(V value);

        protected abstract K2 GetKeyFromValue2(V value);
    }
}
