using log4net;

using Mivotor.Chromeleon.Data.Common.Caching;
using Mivotor.Chromeleon.Data.Common.Caching.Interfaces;
using Mivotor.Chromeleon.Data.Common.Caching.Keys;
using Mivotor.Chromeleon.Data.Common.Caching.Storage;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Provides caching for the raw data series (signals), e.g. the raw data read from the chro files.
    /// Cache entries are created on demand, using the Get methods with a <see cref="Func{T}">loader</see> function. Disk space use is limited
    /// to a reasonable amount, and resource protection on startup is provided.
    /// </summary>
    public class SignalCache
    {
        static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<SignalCache>());
        
        static readonly FileCache s_FileCache;

        static readonly ExpirationWorker s_ExpirationWorker = null;

        /// <summary>
        /// Any failure here leaves s_FileCache null, and every Get method then calls the loader
        /// directly with no caching.
        /// </summary>
        static SignalCache()
        {
            try
            {
                s_FileCache = new FileCache();

                // SharedCacheStorage serves as both the key manager and the storage backend.
                ISelfManagedKeyStorage keyManager = new SharedCacheStorage();
                // The base StorageManager is used here, and its CleanUpCheck does nothing, so no
                // size-based eviction applies to this setup.
                StorageManager diskManager = new StorageManager(s_FileCache, keyManager);

                // Assigned after construction because StorageManager needs the FileCache as its
                // owner.
                s_FileCache.SetDiskManager(diskManager);
                s_FileCache.SetKeyManager(keyManager);
            }

            catch (Exception e)
            {
                s_Log.Error("FileCache is being disabled because initialization failed", e);
                s_FileCache = null;
            }
        }

        /// <summary>
        /// free the resources used by the cache. Subsequent calls to Load return null.
        /// </summary>
        public static void Dispose()
        {
            if (s_ExpirationWorker != null)
            {
                s_ExpirationWorker.Dispose();
            }

            if (s_FileCache != null)
            {
                s_FileCache.Dispose();
            }
        }


        /// <summary>
        /// Get the data for a ms signal with the given key if it is in the cache, else call the lambda expression and
        /// cache the returned value.
        /// </summary>
        /// <param name="key">the key that identifies the data from the ms signal</param>
        /// <param name="loader">caller supplies a function which provides the ms signal in question</param>
        /// <returns></returns>
        /// <exception cref="InvalidCastException">if the data loaded from the file is not of the requested type.
        /// The entry is discarded in this case and any further lookups for the key will yield null</exception>
        public static MSSignal GetOrAddMSData(SignalCacheKeyMS key, Func<MSSignal> loader)
        {
            if (s_FileCache != null)
            {
                return s_FileCache.GetOrAddData(key, loader);
            }
            // With the cache disabled, the loader runs on every request.
            return loader();
        }

        public static void AddMSData(SignalCacheKeyMS key, MSSignal msSignal)
        {
            // When the cache is disabled, the signal is not stored anywhere.
            if (s_FileCache != null)
            {
                // Reuses the get-or-add path with a loader that returns the given signal.
                GetOrAddMSData(key, () => msSignal);
            }
        }

        /// <summary>
        /// Attempt to load the MSSignal from the file cache.
        /// </summary>
        /// <param name="key">key of the signal</param>
        /// <returns>the signal, or null if it's not in the cache</returns>
        public static MSSignal GetMSData(SignalCacheKeyMS key)
        {
            if (s_FileCache != null && s_FileCache.KeyManager != null)
            {
                // A miss still goes through FindOrAddKey, so with a key manager that registers
                // entries, this lookup adds an entry for the key.
                CacheEntry entry = s_FileCache.KeyManager.FindOrAddKey(key);
                return s_FileCache.GetData<MSSignal>(entry);
            }
            // Null is also the result when the cache is disabled, not only on a miss.
            return null;
        }

        /// <summary>
        /// Get or add 2d data to caches.
        /// </summary>
        /// <param name="key">2d data key</param>
        /// <param name="loader">call to get data in case it's not cached</param>
        /// <returns>2d byte array data</returns>
        public static byte[] GetOrAdd2DData(SignalCacheKey key, Func<byte[]> loader)
        {
            if (s_FileCache != null)
            {
                return s_FileCache.GetOrAddData(key, loader);
            }

            return loader();
        }

        /// <summary>
        /// Get or add chro file to caches.
        /// </summary>
        /// <param name="key">chro file cached key</param>
        /// <param name="loader">call to get data in case it's not cached</param>
        /// <returns>byte array data</returns>
        public static byte[] GetOrAddFileData(SignalCacheKeyCopiedId key, Func<byte[]> loader)
        {
            if (s_FileCache != null)
            {
                return s_FileCache.GetOrAddData(key, loader);
            }

            return loader();
        }

        /// <summary>
        /// Get or add spectral to caches.
        /// </summary>
        /// <param name="key">spectral data cache key</param>
        /// <param name="loader">call to get data in case it's not cached</param>
        /// <returns>2d byte array data</returns>
        public static IEnumerable<byte[]> GetOrAddSpectralData(SignalCacheKeySpectral key, Func<IEnumerable<byte[]>> loader)
        {
            if (s_FileCache != null)
            {
                return s_FileCache.GetOrAddData(key, loader);
            }

            return loader();
        }
    }
}
