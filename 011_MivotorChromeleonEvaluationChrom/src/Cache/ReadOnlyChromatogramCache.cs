/*
 * Wraps another chromatogram cache so it can be read but not written. Statistics and cached-data
 * lookups pass through to the wrapped cache. Every write, registration and precompute call is
 * ignored, and the mode is reported as ReadOnly. Disposing the wrapper also disposes the wrapped
 * cache when that cache is disposable, so the wrapper takes over its lifetime.
 */
using System;

using Mivotor.Chromeleon.Data;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{

    class ReadOnlyChromatogramCache : IChromatogramCache, IDisposable
    {

        readonly IChromatogramCache m_ChromatogramCache;


        public ReadOnlyChromatogramCache(IChromatogramCache chromatogramCache)
        {
            // A null inner cache is rejected here, so the forwarding members never see null.
            if (chromatogramCache == null)
            {
                throw new ArgumentNullException("chromatogramCache");
            }

            m_ChromatogramCache = chromatogramCache;
        }


        #region IChromatogramCache Members

        public ChromatogramCacheStatistics Statistics
        {
            get { return m_ChromatogramCache.Statistics; }
        }

        /// <summary>
        /// Always 0 because RegisterCacheWrite records nothing, even when the wrapped cache has
        /// registrations of its own.
        /// </summary>
        public int NumberOfCacheWriteRegistrations
        {
            get { return 0; }
        }

        public ChromatogramCacheMode Mode
        {
            get { return ChromatogramCacheMode.ReadOnly; }
        }

        public IChromatogramCacheData GetCachedData(ICacheableChromatogram cacheableChromatogram)
        {
            return m_ChromatogramCache.GetCachedData(cacheableChromatogram);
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

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            // A wrapped cache that does not implement IDisposable is left alone.
            var disposable = m_ChromatogramCache as IDisposable;

            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        #endregion
    }

}
