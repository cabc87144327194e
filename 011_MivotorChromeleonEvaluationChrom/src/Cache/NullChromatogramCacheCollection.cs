/*
 * Provides a cache collection that returns NullChromatogramCache.Instance for every sequence and
 * as DefaultCache. Registration, unregistration and write requests do nothing. The DefaultCache
 * setter discards its value, so the default cannot be replaced through this object.
 */
using System;

using Mivotor.Chromeleon.Data;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{

    /// <summary>
    /// Unlike NullChromatogramCache, this class has no private constructor, so more than one
    /// instance can exist; Instance is the shared one.
    /// </summary>
    class NullChromatogramCacheCollection : IChromatogramCacheCollection
    {
        private static readonly NullChromatogramCacheCollection s_Instance = new NullChromatogramCacheCollection();

        public static NullChromatogramCacheCollection Instance
        {
            get { return s_Instance; }
        }

        #region IChromatogramCacheCollection Members

        public IChromatogramCache DefaultCache
        {
            get { return NullChromatogramCache.Instance; }
            set { }
        }

        public void WriteChromatogramsToCache(ISequence sequence, Func<int, int, bool> progress)
        {
        }

        public void RegisterCache(ISequence sequence, IChromatogramCache cache)
        {
        }

        public void UnregisterCache(ISequence sequence)
        {
        }

        public IChromatogramCache GetCache(ISequence sequence)
        {
            return NullChromatogramCache.Instance;
        }

        public void UnregisterCacheWrite(ICacheableChromatogram cacheableChromatogram)
        {
        }

        #endregion

    }

}
