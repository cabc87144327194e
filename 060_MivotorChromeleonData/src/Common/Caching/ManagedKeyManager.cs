/*
 * Keeps an in-process table that maps cache keys to CacheEntry objects and has the storage manager
 * delete an entry's stored data when the entry is evicted. Lookups and inserts hold the table's
 * SyncRoot lock, so check-then-add steps are atomic. RemoveIf locks the entry first and the table
 * second. An entry is removed only while the table still maps its key to that same instance.
 * Removed entries are then moved to Deleted, and their memory or stored file is freed according to
 * their state.
 */
using System;
using System.Collections;

using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;
using Mivotor.Chromeleon.Data.Common.Caching.Keys;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    /// <summary>
    /// manages an in-memory dictionary of <see cref="CacheKey"></see> 
    /// referencing <see cref="CacheEntry"></see> instances
    /// that knows how to read and write values to disk
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is a thread-safe, process-internal implementation
    /// </para>
    /// </remarks>
    internal class ManagedKeyManager : IKeyManager
    {
        private readonly IStorageManager m_StorageManager;
  
        /// <summary>
        /// The synchronized wrapper makes single calls thread-safe, but compound sequences still
        /// lock SyncRoot explicitly.
        /// </summary>
        private readonly Hashtable m_KeyDictionary;
  
        public ManagedKeyManager(IStorageManager storageManager)
        {
            m_StorageManager = storageManager;
            m_KeyDictionary = Hashtable.Synchronized(new Hashtable());
        }

        public virtual bool ContainsKey<TKey>(TKey key)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                return m_KeyDictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// The lookup and the insert run under one lock, so concurrent callers for the same key
        /// receive the same entry instance.
        /// </summary>
        public virtual CacheEntry FindOrAddKey<TKey>(TKey key)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                if (m_KeyDictionary.ContainsKey(key))
                {
                    return (CacheEntry)m_KeyDictionary[key];
                }
                else
                {
                    CacheEntry entry = new CacheEntry(key);
                    m_KeyDictionary.Add(key, entry);
                    return entry;
                }
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException when the key is already present; an existing
        /// entry is never replaced here.
        /// </summary>
        public virtual void AddKey<TKey>(TKey key, CacheEntry entry)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                m_KeyDictionary.Add(key, entry);
            }
        }

        /// <summary>
        /// This relies only on the synchronized wrapper, and the entry's stored data is not cleaned
        /// up.
        /// </summary>
        public virtual void Remove<TKey>(TKey key)
        {
            m_KeyDictionary.Remove(key);
        }

        public virtual Hashtable Snapshot
        {
            get
            {
                // The clone is shallow: it is a separate table that holds the same CacheEntry
                // objects, so later inserts or removals do not affect it.
                return (Hashtable)m_KeyDictionary.Clone();
            }
        }


        public bool RemoveIf(CacheEntry entry, Predicate<CacheEntry> predicate)
        {
            if(entry == null)
            {
                throw new ArgumentNullException();
            }

            // Locking the entry keeps its state fixed between removal and cleanup;
            // StorageManager.OnExecute locks the same entry while moving it to storage.
            lock (entry)
            {
                // An entry with a nonzero AccessingThreads count is never removed, whatever the
                // caller's predicate says.
                bool removed = RemoveFromDict(entry, e => e.AccessingThreads == 0 && predicate(e));
                if (removed)
                {
                    CleanUpEntry(entry);
                }

                return removed;
            }
        }

        public bool RemoveFromDict(CacheEntry entry)
        {
            // This variant removes without any condition and without cleanup; StorageManager uses
            // it after a failed write.
            return RemoveFromDict(entry, _ => true);
        }

        private bool RemoveFromDict(CacheEntry entry, Predicate<CacheEntry> predicate)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                var entryInDict = m_KeyDictionary[entry.Key] as CacheEntry;
                // ReferenceEquals stops removal of a different entry that now holds the same key;
                // if the key is absent the indexer yields null and nothing is removed.
                if (ReferenceEquals(entryInDict, entry) && predicate(entry))
                {
                    m_KeyDictionary.Remove(entry.Key);
                    return true;
                }
            }
            return false;
        }

        private void CleanUpEntry(CacheEntry entry)
        {
            switch (entry.State)
            {
                case CacheValueState.Loading:
                    // will be cleaned when done
                    entry.State = CacheValueState.Deleted;
                    break;

                case CacheValueState.InMemory:
                    entry.Value = null;
                    entry.State = CacheValueState.Deleted;
                    break;

                case CacheValueState.InStorage:
                    try
                    {
                        // Failures from the storage delete are discarded, so the entry is still
                        // marked Deleted.
                        m_StorageManager.Delete(entry);
                    }
                    catch
                    {
                    }
                    entry.State = CacheValueState.Deleted;
                    break;

                case CacheValueState.Deleted:
                case CacheValueState.Error:
                    // nothing needs to be done
                    break;

                default:
                    // A state value not handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
