using System.Globalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.ServiceModel;
using System.Threading;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;

using log4net;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    internal class ManagedKeyManager
    {
        #region Static fields

        /// <summary>
        ///     The name of the persisted raw file cache
        /// </summary>
        public const String RawFileCacheStoreFileName = "RawFileCache.bin";

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<RawFileCache>());
        private static readonly bool s_IsDebugLoggingEnabled = s_Log.IsDebugEnabled;

        #endregion

        #region Fields

        /// <summary>
        ///     The dictionary containing offsets and other entry information
        /// </summary>
        private Hashtable m_KeyDictionary;

        private readonly string m_RawFileCacheFileName;

        /// <summary>
        ///     Total number of bytes consumed by raw cache files
        /// </summary>
        internal Int64 DiskUsage;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagedKeyManager"/> class.
        /// </summary>
        /// <param name="dataSourceFileSystemLocation">The data source file system location.</param>
        public ManagedKeyManager(string dataSourceFileSystemLocation)
        {
            if (RawFileCache.PersistRawFileCache)
            {
                m_RawFileCacheFileName = Path.Combine(dataSourceFileSystemLocation, RawFileCacheStoreFileName);
                // A missing or unreadable file yields null, so start-up falls back to an empty
                // table.
                m_KeyDictionary = RetrieveHashTableFromFile(m_RawFileCacheFileName) ?? Hashtable.Synchronized(new Hashtable());
                // Runs only when persisting, since only then can the reloaded record be stale.
                ConsolidateCache(dataSourceFileSystemLocation);
            }
            else
            {
                m_KeyDictionary = Hashtable.Synchronized(new Hashtable());
            }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the entire NodeIndex hash table. 
        ///     Note: this can be memory intensive
        /// </summary>
        public virtual Hashtable Snapshot
        {
            get
            {
                lock (m_KeyDictionary.SyncRoot)
                {
                    // Clone gives a shallow copy, so callers can iterate without the lock but
                    // share the CacheEntry objects.
                    return (Hashtable)m_KeyDictionary.Clone();
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Determines if a key is in the cache dictionary
        /// </summary>
        /// <param name="key">The key.</param>
        public virtual bool ContainsKey(Guid key)
        {
            bool containsKey;
            lock (m_KeyDictionary.SyncRoot)
            {
                containsKey = m_KeyDictionary.ContainsKey(key);
            }
            return containsKey;
        }

        /// <summary>
        ///     Gets the entry related to this server instance
        /// </summary>
        /// <param name="key">The key.</param>
        public virtual CacheEntry GetCacheEntry(Guid key)
        {
            CacheEntry entryData = null;

            lock (m_KeyDictionary.SyncRoot)
            {
                if (m_KeyDictionary.ContainsKey(key))
                {
                    entryData = (CacheEntry)m_KeyDictionary[key];
                }
            }

            return entryData;
        }

        /// <summary>
        ///     Adds the node key to the key dictionary
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="entry">The entry </param>
        public virtual void AddKey(Guid key, CacheEntry entry)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                // Hashtable.Add throws on a duplicate key; callers must check ContainsKey under
                // the same rule.
                m_KeyDictionary.Add(key, entry);
            }
        }

        /// <summary>
        ///     Removes the node from the key dictionary
        /// </summary>
        /// <param name="key">The key.</param>
        public virtual void Remove(Guid key)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                m_KeyDictionary.Remove(key);
            }
        }

        /// <summary>
        ///     Removes a concrete instance entry from the key dictionary
        /// </summary>
        /// <param name="entry">The entry.</param>
        public virtual void Remove(CacheEntry entry)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                // Linear search by reference; only the first matching key is removed, and the
                // break avoids changing the table while enumerating it.
                foreach (DictionaryEntry d in m_KeyDictionary)
                {
                    if (d.Value == entry)
                    {
                        var key = (Guid)d.Key;
                        m_KeyDictionary.Remove(key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        ///     Save the raw file cache
        /// </summary>
        public virtual void Save()
        {
            // An empty table is never saved, so the file on disk keeps its last non-empty
            // contents.
            if (RawFileCache.PersistRawFileCache && m_KeyDictionary.Count > 0)
            {
                SaveHashTableToFile(Snapshot, m_RawFileCacheFileName);
            }
        }

        /// <summary>
        ///     Restore the raw file cache
        /// </summary>
        public virtual void Restore()
        {
            if (RawFileCache.PersistRawFileCache)
            {
                lock (m_KeyDictionary.SyncRoot)
                {
                    // Replaces the table under the old table's lock, so threads already locked on
                    // the old SyncRoot do not block swaps and may briefly work on the old table.
                    m_KeyDictionary = RetrieveHashTableFromFile(m_RawFileCacheFileName) ?? Hashtable.Synchronized(new Hashtable());
                }
            }
        }

        #region Private methods

        /// <summary>
        ///     Serializes a hash table object into a bitstream and save it to file
        /// </summary>
        private static void SaveHashTableToFile(Hashtable hashTable, string filePath)
        {
            Stopwatch sw = null;
            if (s_IsDebugLoggingEnabled)
            {
                sw = new Stopwatch();
                sw.Start();
            }

            var needToRetry = true;
            // Start of the retry window, used to keep retrying for at least 500 ms.
            var retryTicks = DateTime.Now.Ticks;

            // Retry at least a few times within 500 milliseconds, because sometimes when 
            // we try to save it is still in use by another process (very rare).
            for (int retryCount = 1; needToRetry; retryCount++)
            {
                try
                {
                    // OpenOrCreate does not truncate, so a smaller payload leaves old bytes after
                    // the new data.
                    using (FileStream stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                    {
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(stream, hashTable);
                    }

                    needToRetry = false;
                }
                catch (IOException ex)
                {
                    // Retries while fewer than 3 tries or under 500 ms have passed; with 100 ms
                    // sleeps that is about five tries before giving up.
                    if (retryCount < 3 || (DateTime.Now.Ticks - retryTicks) < TimeSpan.FromMilliseconds(500).Ticks)
                    {
                        s_Log.WarnFormat("Retry Try=\"{0}\"\r\n{1}", retryCount, ex.ExtendedMessage(Environment.StackTrace));
                        needToRetry = true;
                        Thread.Sleep(100);
                    }
                    else
                    {
                        s_Log.ErrorFormat("Error saving the raw file cache.\n{0}", ex.Message);
                        needToRetry = false;
                    }
                }
                catch (Exception e)
                {
                    // Non-IO errors, such as a serialization failure, are not retried.
                    s_Log.ErrorFormat("Error saving the raw file cache.\n{0}", e.Message);
                    needToRetry = false;
                }
            }

            if (s_IsDebugLoggingEnabled)
            {
                if (sw != null)
                {
                    sw.Stop();
                    s_Log.DebugFormat("SaveHashTableToFile elapsed time: {0}", sw.Elapsed);
                }
            }
        }

        /// <summary>
        ///     Retrieves the raw file cache stored in a file and deserializes it into a Hashtable
        /// </summary>
        private static Hashtable RetrieveHashTableFromFile(string filePath)
        {
            Hashtable hashTable = null;

            if (File.Exists(filePath))
            {
                try
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // The binder limits deserialization to the listed types, so a file holding
                        // other types fails and is treated as absent.
                        var formatter = new BinaryFormatter {Binder = new CacheSerializationBinder()};
                        // A file holding something other than a Hashtable also yields null.
                        hashTable = formatter.Deserialize(stream) as Hashtable;
                    }
                }
                catch (Exception e)
                {
                    s_Log.ErrorFormat("Error reading the raw file cache.\n{0}", e.Message);
                }
            }
            else
            {
                s_Log.InfoFormat("The file '{0}' was not found.", filePath);
            }

            return hashTable;
        }

        /// <summary>
        ///     Streamline the cached data by removing any stale raw file cache entries
        ///     i.e. files that no longer exist and orphaned cache files
        /// </summary>
        private void ConsolidateCache(string dataSourceFileSystemLocation)
        {
            lock (m_KeyDictionary.SyncRoot)
            {
                var concurrentAccessWritersNotOpen = new List<Guid>();

                // first remove any raw file cache entries that reference cached raw files that no longer exist
                foreach (DictionaryEntry dictionaryEntry in m_KeyDictionary)
                {
                    var entry = (CacheEntry)dictionaryEntry.Value;
                    // An entry whose cached file is gone is dropped; only surviving entries count
                    // towards DiskUsage.
                    if (!File.Exists(entry.FilePath))
                    {
                        concurrentAccessWritersNotOpen.Add((Guid)dictionaryEntry.Key);
                    }
                    else
                    {
                        Interlocked.Add(ref DiskUsage, entry.FileSize);
                    }
                }

                // Removal waits until after the enumeration, as changing a Hashtable while
                // enumerating it throws.
                foreach (var key in concurrentAccessWritersNotOpen)
                {
                    m_KeyDictionary.Remove(key);
                }
            }

            // Save the new dictionary then kick off the orphaned file delete process
            Save();
            // The orphan scan gets its own snapshot and thread, so start-up does not wait on a
            // possibly slow directory walk.
            var worker = new Thread(() => RemoveOrphanedCacheFiles(dataSourceFileSystemLocation, Snapshot)) {Name = "RemoveOrphanedCacheFileWorker", Priority = ThreadPriority.Normal};
            worker.Start();
        }

        private void RemoveOrphanedCacheFiles(string dataSourceFileSystemLocation, Hashtable hashtable)
        {
            try
            {
                s_Log.Debug("Executing CleanUpOldInstances");

                var orphansFiles = new List<String>(Directory.GetFiles(dataSourceFileSystemLocation, "*.cache", SearchOption.AllDirectories));

                if (orphansFiles.Count > 0)
                {
                    foreach (CacheEntry entry in hashtable.Values)
                    {
                        // Both the data file and the index file of each live entry are kept; path
                        // matching is exact and case-sensitive.
                        if (orphansFiles.Contains(entry.FilePath))
                        {
                            orphansFiles.Remove(entry.FilePath);
                        }

                        if (orphansFiles.Contains(entry.IndexFilePath))
                        {
                            orphansFiles.Remove(entry.IndexFilePath);
                        }
                    }

                    // Whoever's left is orphaned
                    foreach (var file in orphansFiles)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (IOException ioException)
            {
                s_Log.DebugFormat("Network path probably offline/unreachable: {0}", ioException.Message);
            }
            catch (Exception exception)
            {
                s_Log.Warn(String.Empty, exception);
            }
        }

        #endregion

        #endregion

        #region Nested Type: CacheSerializationBinder

        /// <summary>
        ///     Restricts deserialization of the persisted raw file cache to the expected types
        /// </summary>
        private sealed class CacheSerializationBinder : SerializationBinder
        {
            private static readonly HashSet<string> s_AllowedTypeNames = new HashSet<string>
            {
                typeof(Hashtable).FullName,
                "System.Collections.Hashtable+SyncHashtable",
                typeof(Guid).FullName,
                typeof(DateTime).FullName,
                typeof(DateTimeOffset).FullName,
                typeof(object[]).FullName,
                typeof(CacheEntry).FullName
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                if (!s_AllowedTypeNames.Contains(typeName))
                {
                    throw new SerializationException(String.Format(CultureInfo.InvariantCulture, "Unexpected type '{0}' in the raw file cache.", typeName));
                }

                // Returning null leaves the formatter to resolve the type as usual; only the name
                // check above filters.
                return null;
            }
        }

        #endregion
    }
}
