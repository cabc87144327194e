/*
 * Acts as a chromatogram cache that stores nothing. It reports Disabled mode, zero write
 * registrations and null statistics. It returns null for every lookup and ignores all write,
 * registration and precompute calls. The private constructor makes Instance the only object, and
 * every caller shares it.
 */
using System;

using Mivotor.Chromeleon.Data;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{

    sealed class NullChromatogramCache : IChromatogramCache
    {
        private static readonly NullChromatogramCache s_Instance = new NullChromatogramCache();

        private NullChromatogramCache()
        {
        }

        public static NullChromatogramCache Instance
        {
            get { return s_Instance; }
        }

        public ChromatogramCacheStatistics Statistics
        {
            get { return null; }
        }

        public int NumberOfCacheWriteRegistrations
        {
            get { return 0; }
        }

        public ChromatogramCacheMode Mode
        {
            get { return ChromatogramCacheMode.Disabled; }
        }

        /// <summary>
        /// Returns null whatever chromatogram is passed, meaning no cached data exists for any of
        /// them.
        /// </summary>
        public IChromatogramCacheData GetCachedData(ICacheableChromatogram cacheableChromatogram)
        {
            return null;
        }

        public void WriteChromatogramsToCache(Func<int, int, bool> progress)
        {
        }

        public void RegisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
        {
        }

        public bool IsRegisteredForCacheWrite(ICacheableChromatogram cacheableChromatogram)
        {
            return false;
        }

        public void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
        {
        }

        public void PrecomputeCacheableChromatograms(IInjection injection)
        {
        }

    }

}
