/*
 * Serves cached values per key through a lock on each CacheEntry, loading a value on first use and
 * afterwards returning it from memory or from storage. The key manager maps keys to entries and
 * drops entries whose load failed. The storage manager receives freshly loaded entries to write
 * and loads entries that have moved to storage. Both managers must be set, by constructor or
 * setter, before GetOrAddData or GetData is called. AccessingThreads on each entry counts the
 * callers currently inside an access.
 */
using System;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Caching
{
    /// <summary>
    /// Storage mechanism for keeping values in memory or store them on the file system.
    /// </summary>
    internal class FileCache
    {
        #region Constructors

        public FileCache()
        {
        }

        public FileCache(IStorageManager storageManager) 
            : this()
        {
            SetDiskManager(storageManager);
        }

        public FileCache(IStorageManager storageManager, IKeyManager keyManager)
               : this()
        {
            SetDiskManager(storageManager);
            SetKeyManager(keyManager);
        }
        #endregion Constructors

        #region Methods

        public void SetDiskManager(IStorageManager storageManager)
        {
            m_StorageManager = storageManager;
        }

        public void SetKeyManager(IKeyManager keyManager)
        {
            m_KeyManager = keyManager;
        }

        #endregion Methods

        #region Properties

        public IKeyManager KeyManager
        {
            get
            {
                return m_KeyManager;
            }
        }

        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Marks the cache disposed, so later gets throw ObjectDisposedException, and disposes the
        /// storage manager. Nulling it makes a second Dispose skip that call.
        /// </summary>
        public void Dispose()
        {
            m_Disposed = true;
            if (m_StorageManager != null)
            {
                m_StorageManager.Dispose();
                m_StorageManager = null;
            }
        }

        #endregion IDisposable Members

        #region Fields

        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<FileCache>());

        private IStorageManager m_StorageManager;

        private bool m_Disposed;

        private IKeyManager m_KeyManager;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Gets the value from the cache that is associated with the specified key.
        /// </summary>
        /// <typeparam name="TValue">The type of the stored value.</typeparam>
        /// <param name="loader">Method that loads the value when it is not in the cache.</param>
        /// <param name="key">The key of the cache entry to get.</param>
        /// <returns></returns>
        public TValue GetOrAddData<TKey, TValue>(TKey key, Func<TValue> loader) where TValue : class
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("FileCache");
            }

            // The entry may be new (Loading) or shared with other callers of the same key.
            // AccessData decides what to do from its state.
            var entry = m_KeyManager.FindOrAddKey(key);

            // The count is raised before the access and lowered in finally, so it stays balanced
            // even when the loader or the storage throws.
            System.Threading.Interlocked.Increment(ref entry.AccessingThreads);
            try
            {
                return AccessData(entry, loader);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref entry.AccessingThreads);
            }
        }

        internal TValue GetData<TValue>(CacheEntry entry) where TValue : class
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("FileCache");
            }

            // Unlike GetOrAddData, this never loads. A null entry, or one in Loading, Deleted or
            // Error state, yields null instead of an exception.
            if (entry == null || (entry.State != CacheValueState.InMemory && entry.State != CacheValueState.InStorage))
            {
                return null;
            }

            System.Threading.Interlocked.Increment(ref entry.AccessingThreads);
            try
            {
                // The loader passed here returns null. It runs only if the entry is in Loading
                // state once the lock is held.
                return AccessData<TValue>(entry, () => null);
            }
            finally
            {
                System.Threading.Interlocked.Decrement(ref entry.AccessingThreads);
            }
        }

        private TValue AccessData<TValue>(CacheEntry entry, Func<TValue> loader) where TValue : class
        {
            // Locking the entry lets one caller run the loader while other callers with the same
            // key wait, then take the InMemory or Error branch.
            lock (entry)
            {
                // Touching before the switch resets the expiry clock even when the access then
                // throws.
                entry.Touch();
                switch (entry.State)
                {
                    case CacheValueState.Loading:
                        try
                        {
                            s_Log.DebugFormat("calling Loader for key {0}", entry.Key);
                            entry.Value = loader();
                            entry.State = CacheValueState.InMemory;
                            entry.Touch();
                        }
                        catch (Exception e)
                        {
                            // The failed entry keeps the exception, so callers already waiting on
                            // the lock rethrow it through the Error case. Its key is also removed
                            // from the key manager.
                            entry.State = CacheValueState.Error;
                            entry.Value = null;
                            entry.Exception = e;

                            m_KeyManager.Remove(entry.Key);

                            throw new FileCacheException(e);
                        }

                        var originalValue = entry.Value;
                        // An MSSignal is handed out as a copy with cloned Intensities, ScanNumbers
                        // and Times arrays. Changes the caller makes to those arrays therefore do
                        // not reach the instance scheduled for writing.
                        if (entry.Value is MSSignal)
                        {
                            var queryValue = new MSSignal();
                            var originalSignal = entry.Value as MSSignal;
                            queryValue.Intensities = (double[])originalSignal.Intensities.Clone();
                            queryValue.ScanNumbers = (int[])originalSignal.ScanNumbers.Clone();
                            queryValue.Times = (double[])originalSignal.Times.Clone();

                            m_StorageManager.ScheduleToWrite(entry);

                            return queryValue as TValue;
                        }

                        m_StorageManager.ScheduleToWrite(entry);
                        return originalValue as TValue;

                    case CacheValueState.InMemory:

                        return ServeFromMemory<TValue>(entry);

                    case CacheValueState.InStorage:

                        return ServeFromDisk<TValue>(entry);

                    case CacheValueState.Deleted:
                        throw new FileCacheException("tried to access deleted entry");

                    case CacheValueState.Error:

                        // An entry that failed earlier rethrows its stored exception wrapped in a
                        // new FileCacheException, or an empty FileCacheException if no exception
                        // was recorded.
                        throw entry.Exception != null
                                   ? new FileCacheException(entry.Exception)
                                   : new FileCacheException();

                    default:
                        // Reached only for state values outside the enumeration members handled
                        // above.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private static TValue ServeFromMemory<TValue>(CacheEntry entry)
            where TValue : class
        {
            s_Log.DebugFormat("found value in memory for key {0}", entry.Key);

            return entry.Value as TValue;
        }

        private TValue ServeFromDisk<TValue>(CacheEntry entry)
            where TValue : class
        {
            try
            {
                s_Log.DebugFormat("loading value from disk for key {0}", entry.Key);
                // A failed storage load puts the entry in Error state and removes its key. A
                // FileCacheException is rethrown unchanged, and any other exception is wrapped in
                // one.
                return m_StorageManager.Load(entry) as TValue;
            }
            catch (FileCacheException e)
            {
                entry.State = CacheValueState.Error;
                entry.Exception = e;

                m_KeyManager.Remove(entry.Key);
                throw;
            }
            catch (Exception e)
            {
                entry.State = CacheValueState.Error;
                entry.Exception = e;

                m_KeyManager.Remove(entry.Key);
                throw new FileCacheException(e);
            }
        }

        #endregion Methods
    }
}
