using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring {
    /// <summary>
    /// Simple cache for the composite scoring.
    /// Currently client has to manage registration, this means the first user registers a cache for an injection.
    /// Other users use the registred cache. The cache has to be unregistered after use.
    /// </summary>
    public static class CompositeScoringResultCache {
        /// <summary>
        /// Each thread gets its own pool. A cache registered on one thread is invisible on another,
        /// which is why the field is created lazily in CachePool instead of by an initializer.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, Dictionary<Tuple<Guid, Guid>, CompositeScoringResult>> s_CachePool;

        private static Dictionary<string, Dictionary<Tuple<Guid, Guid>, CompositeScoringResult>> CachePool {
            get {
                if (s_CachePool == null) {
                    s_CachePool = new Dictionary<string, Dictionary<Tuple<Guid, Guid>, CompositeScoringResult>>();
                }
                return s_CachePool;
            }
        }

        /// <summary>
        /// Register a cache if not already done.
        /// </summary>
        /// <param name="cacheKey">Name of the cache.</param>
        public static void RegisterCache(string cacheKey) {
            // Registering is idempotent. Re-registering an existing key keeps its cached results.
            if (!CachePool.ContainsKey(cacheKey)) {
                CachePool.Add(cacheKey, new Dictionary<Tuple<Guid, Guid>, CompositeScoringResult>());
            }
        }

        /// <summary>
        /// Unregister (destroy) a cache if not already done.
        /// </summary>
        /// <param name="cacheKey">Name of the cache.</param>
        public static void UnregisterCache(string cacheKey) {
            // Removing an unknown key does nothing.
            if (CachePool.ContainsKey(cacheKey)) {
                CachePool[cacheKey].Clear();
                CachePool.Remove(cacheKey);
            }
        }

        /// <summary>
        /// Clears the cach for specific cache key.
        /// </summary>
        public static void ClearCache(string cacheKey) {
            if (CachePool.ContainsKey(cacheKey)) {
                CachePool[cacheKey].Clear();
            }
        }

        /// <summary>
        /// Clears the cache for specific components.
        /// </summary>
        /// <param name="cacheKey">Cache key.</param>
        /// <param name="componentIds">Component ids.</param>
        public static void ClearCacheForComponents(string cacheKey, IEnumerable<Guid> componentIds) {
            // A null id list removes nothing.
            if (componentIds == null) {
                return;
            }

            if (CachePool.ContainsKey(cacheKey)) {
                var keysToRemove = new List<Tuple<Guid, Guid>>();
                // Matching keys are collected first, because removing entries while enumerating
                // the dictionary would throw.
                foreach (var cacheItem in CachePool[cacheKey]) {
                    // Item1 of the key is the component id. Item2, matched in
                    // ClearCacheForChromatogram, is the chromatogram id.
                    if (componentIds.Any(item => item == cacheItem.Key.Item1)) {
                        keysToRemove.Add(cacheItem.Key);
                    }
                }
                foreach (var key in keysToRemove) {
                    CachePool[cacheKey].Remove(key);
                }
            }
        }

        /// <summary>
        /// Clears the cache for specific chromatogram.
        /// </summary>
        /// <param name="cacheKey">Cache key.</param>
        /// <param name="chromatogramId">Chromatogram id.</param>
        public static void ClearCacheForChromatogram(string cacheKey, Guid chromatogramId) {
            if (CachePool.ContainsKey(cacheKey)) {
                var keysToRemove = new List<Tuple<Guid, Guid>>();
                foreach (var cacheItem in CachePool[cacheKey]) {
                    if (cacheItem.Key.Item2 == chromatogramId) {
                        keysToRemove.Add(cacheItem.Key);
                    }
                }
                foreach (var key in keysToRemove) {
                    CachePool[cacheKey].Remove(key);
                }
            }
        }

        /// <summary>
        /// Adds to cache.
        /// </summary>
        /// <param name="cacheKey">Name of the cache.</param>
        /// <param name="cacheResultKey">The component and chromatogram id.</param>
        /// <param name="result">The result.</param>
        public static void AddToCache(string cacheKey, Tuple<Guid, Guid> cacheResultKey, CompositeScoringResult result) {
            // Results for an unregistered key are silently dropped. An existing entry for the same
            // key pair is overwritten.
            if (CachePool.ContainsKey(cacheKey)) {
                CachePool[cacheKey][cacheResultKey] = result;
            }
        }

        /// <summary>
        /// Tries to get a result from cache.
        /// </summary>
        /// <returns><c>true</c> if cached item is available, false otherwise.</returns>
        /// <param name="cacheKey">Name of the cache.</param>
        /// <param name="cacheResultKey">The component and chromatogram id.</param>
        /// <param name="result">The result.</param>
        public static bool TryGetFromCache(string cacheKey, Tuple<Guid, Guid> cacheResultKey, out CompositeScoringResult result) {
            result = null;
            // Without a registered cache this always misses, so callers recompute every time.
            if (CachePool.ContainsKey(cacheKey) && CachePool[cacheKey].ContainsKey(cacheResultKey)) {
                result = CachePool[cacheKey][cacheResultKey];
                return true;
            }
            return false;
        }
    }
}
