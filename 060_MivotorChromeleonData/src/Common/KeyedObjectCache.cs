/*
 * Keeps a bounded cache of values looked up by key, and every instance with the same K and V
 * shares one static store that is split into partitions by a master key. Each instance holds a
 * reference to its own partition, and each read, add and clear locks the shared store. A global
 * counter stamps an entry when it is added and on every hit, so the stamps order entries by last
 * use across all partitions. When an add finds the total count at the limit, Cleanup evicts older
 * entries from every partition before the new entry goes in.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data.Common
{
	public abstract class KeyedObjectCache<K, V>
	{
		static KeyedObjectCache()
		{
			// A static constructor runs once per closed generic type, so for example
			// KeyedObjectCache<Guid, IdentityData> gets a store of its own.
			KeyedObjectCache<K, V>.MasterCache = new Dictionary<string, Dictionary<K, KeyedObjectCache<K, V>.CacheValue>>();
			KeyedObjectCache<K, V>.NextNumber = 0L;
			KeyedObjectCache<K, V>.Count = 0;
			KeyedObjectCache<K, V>.MaxCount = 0;
		}

		protected KeyedObjectCache(string masterKey, int maxCount)
		{
			if (string.IsNullOrEmpty(masterKey))
			{
				throw new StringArgumentNullOrEmptyException("masterKey");
			}
			object masterCache = KeyedObjectCache<K, V>.MasterCache;
			Dictionary<K, KeyedObjectCache<K, V>.CacheValue> cache;
			lock (masterCache)
			{
				// Only the first constructor to find the limit still zero sets it, so later
				// instances share that first limit whatever maxCount they pass.
				if (KeyedObjectCache<K, V>.MaxCount == 0)
				{
					KeyedObjectCache<K, V>.MaxCount = maxCount;
				}
				if (!KeyedObjectCache<K, V>.MasterCache.TryGetValue(masterKey, out cache))
				{
					cache = new Dictionary<K, KeyedObjectCache<K, V>.CacheValue>();
					KeyedObjectCache<K, V>.MasterCache.Add(masterKey, cache);
				}
				this.Cache = cache;
			}
		}

		protected abstract K GetKeyFromValue(V value);

		public V GetValue(K key)
		{
			object masterCache = KeyedObjectCache<K, V>.MasterCache;
			V value;
			lock (masterCache)
			{
				KeyedObjectCache<K, V>.CacheValue cacheValue;
				if (this.Cache.TryGetValue(key, out cacheValue))
				{
					// A hit gives the entry the next stamp, which marks it as most recently used.
					// A miss returns default(V) and stamps nothing.
					long usageNumber = KeyedObjectCache<K, V>.NextNumber;
					KeyedObjectCache<K, V>.NextNumber = usageNumber + 1L;
					cacheValue.Number = usageNumber;
					return cacheValue.Value;
				}
				value = default(V);
			}
			return value;
		}

		public void Add(V value)
		{
			object masterCache = KeyedObjectCache<K, V>.MasterCache;
			lock (masterCache)
			{
				K keyFromValue = this.GetKeyFromValue(value);
				// If the key is already present, the value is ignored: the stored value is kept
				// and its stamp is not refreshed.
				if (!this.Cache.ContainsKey(keyFromValue))
				{
					this.Cleanup();
					Dictionary<K, KeyedObjectCache<K, V>.CacheValue> cache = this.Cache;
					K key = keyFromValue;
					V value2 = value;
					long usageNumber = KeyedObjectCache<K, V>.NextNumber;
					KeyedObjectCache<K, V>.NextNumber = usageNumber + 1L;
					cache.Add(key, new KeyedObjectCache<K, V>.CacheValue(value2, usageNumber));
					KeyedObjectCache<K, V>.Count++;
				}
			}
		}

		public void ClearAll()
		{
			object masterCache = KeyedObjectCache<K, V>.MasterCache;
			lock (masterCache)
			{
				// Clears every partition, not only this instance's, and restarts the stamps at 0.
				// The limit is kept.
				foreach (Dictionary<K, KeyedObjectCache<K, V>.CacheValue> dictionary in KeyedObjectCache<K, V>.MasterCache.Values)
				{
					dictionary.Clear();
				}
				KeyedObjectCache<K, V>.Count = 0;
				KeyedObjectCache<K, V>.NextNumber = 0L;
			}
		}

		private Dictionary<K, KeyedObjectCache<K, V>.CacheValue> Cache { get; set; }

		private static Dictionary<string, Dictionary<K, KeyedObjectCache<K, V>.CacheValue>> MasterCache { get; set; }

		private static long NextNumber { get; set; }

		private static int Count { get; set; }

		private static int MaxCount { get; set; }

		private void Cleanup()
		{
			if (KeyedObjectCache<K, V>.Count >= KeyedObjectCache<K, V>.MaxCount)
			{
				List<long> usageNumbers = new List<long>();
				foreach (Dictionary<K, KeyedObjectCache<K, V>.CacheValue> dictionary in KeyedObjectCache<K, V>.MasterCache.Values)
				{
					foreach (KeyedObjectCache<K, V>.CacheValue cacheValue in dictionary.Values)
					{
						usageNumbers.Add(cacheValue.Number);
					}
				}
				usageNumbers.Sort();
				// The cutoff indexes the sorted stamps of all partitions by half of this
				// partition's size. With 10 entries here the index is 5, so the 5 oldest stamps
				// overall fall below it and are evicted. An empty partition gives index 0, and
				// nothing is evicted.
				long cutoff = usageNumbers[this.Cache.Count / 2];
				int remainingCount = 0;
				foreach (Dictionary<K, KeyedObjectCache<K, V>.CacheValue> dictionary2 in KeyedObjectCache<K, V>.MasterCache.Values)
				{
					// Values are collected first and removed afterwards because a Dictionary can't
					// be changed while it is being enumerated. Each key is rebuilt from its value.
					List<V> evictedValues = new List<V>();
					foreach (KeyedObjectCache<K, V>.CacheValue cacheValue2 in dictionary2.Values)
					{
						if (cacheValue2.Number < cutoff)
						{
							evictedValues.Add(cacheValue2.Value);
						}
					}
					foreach (V value in evictedValues)
					{
						K keyFromValue = this.GetKeyFromValue(value);
						dictionary2.Remove(keyFromValue);
					}
					remainingCount += dictionary2.Count;
				}
				KeyedObjectCache<K, V>.Count = remainingCount;
			}
		}

		private class CacheValue
		{
			public CacheValue(V value, long number)
			{
				this.Value = value;
				this.Number = number;
			}

			public V Value { get; private set; }

			public long Number { get; set; }
		}
	}
}
