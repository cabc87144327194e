/*
 * Implements both storage and key management on top of SharedCacheUtil, a shared cache addressed
 * by the string form of each key. Save, Load and Delete act only for SignalCacheKey keys; for
 * other keys they do nothing or return null. No local table is kept: key queries go straight to
 * the shared cache. FindOrAddKey builds a new entry on every call, filled with the cached value
 * when one exists. RemoveIf and RemoveFromDict always return false, and AddKey always throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;
using Mivotor.Chromeleon.Data.Common.Caching.Keys;

namespace Mivotor.Chromeleon.Data.Common.Caching.Storage
{
    class SharedCacheStorage : ISelfManagedKeyStorage
    {
        public SharedCacheStorage()
        {
        }

        public void Dispose()
        {
            //The shared cache is not disposed
        }

        public void Delete(CacheEntry entry)
        {
            // Entries with any other key type are ignored.
            SignalCacheKey key = entry.Key as SignalCacheKey;
            if (key != null)
            {
                SharedCacheUtil.CacheRemove(key.ToString());
            }
        }

        public void Save(CacheEntry entry)
        {
            SignalCacheKey key = entry.Key as SignalCacheKey;
            if (key != null)
            {
                // The value is stored under the key's ToString form, which is also the lookup key
                // used below.
                SharedCacheUtil.CacheAdd<object>(key.ToString(), entry.Value);
            }
        }

        public object Load(CacheEntry entry)
        {
            SignalCacheKey key = entry.Key as SignalCacheKey;
            if (key != null)
            {
                return SharedCacheUtil.CacheGet<object>(key.ToString());
            }

            return null;
        }

        public CacheEntry FindOrAddKey<TKey>(TKey key)
        {
            if (SharedCacheUtil.CacheContainsKey(key.ToString()))
            {
                // Each call returns a new CacheEntry, so two calls for the same key give different
                // instances.
                return new CacheEntry(key, SharedCacheUtil.CacheGet<object>(key.ToString()));
            }

            return new CacheEntry(key);
        }

        public void AddKey<TKey>(TKey key, CacheEntry entry)
        {
            /*with the shared cache, nothing is registered each time at the SignalCache level*/
            throw new NotSupportedException();
        }

        public void Remove<TKey>(TKey key)
        {
            SharedCacheUtil.CacheRemove(key.ToString());
        }

        public bool ContainsKey<TKey>(TKey key)
        {
            return SharedCacheUtil.CacheContainsKey(key.ToString());
        }

        public Hashtable Snapshot
        {
            get
            {
                // The values in this table are the raw bytes returned by CacheMultiGet, keyed by
                // their string keys.
                IDictionary<string, byte[]> mgetResults = SharedCacheUtil.CacheMultiGet(SharedCacheUtil.CacheGetAllKeys());
                var hashtable = new Hashtable();

                foreach (var mgetResult in mgetResults)
                {
                    hashtable.Add(mgetResult.Key, mgetResult.Value);
                }
                return hashtable;
            }
        }

        public bool RemoveFromDict(CacheEntry entry)
        {
            // Nothing is removed and false is always reported.
            return false;
        }

        public bool RemoveIf(CacheEntry entry, Predicate<CacheEntry> predicate)
        {
            return false;
        }
    }
}
