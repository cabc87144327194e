/*
 * Caches spectral library search hits on the peak itself. GetCacheKey pairs a Peak with a snapshot
 * of the inputs the search depends on. StoreCachedLibrarySearchHits saves the hits with that
 * snapshot on the peak. TryGetCachedLibrarySearchHits returns a copy of the hits only while a
 * newly taken snapshot still equals the stored one. Callers must therefore obtain a key from
 * GetCacheKey before storing or reading.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Spectrum;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{

    class SpectralLibrarySearchHitListCache : ISpectralLibrarySearchHitListCache
    {

        #region ISpectralLibrarySearchHitListCache Members

        object ISpectralLibrarySearchHitListCache.GetCacheKey(
            IPeak peak,
            IEnumerable<ISpectraLibrary> libraries,
            IProcessingMethod processingMethod)
        {
            // Only the concrete Peak type can carry cached data; any other IPeak, or a null
            // library list or method, yields a null key.
            var p = peak as Peak;

            if (p == null || libraries == null || processingMethod == null)
            {
                return null;
            }

            var dependencies = new SpectralLibrarySearchHitListDependencies(p, libraries, processingMethod);

            var key = Tuple.Create(p, dependencies);

            return key;
        }

        void ISpectralLibrarySearchHitListCache.StoreCachedLibrarySearchHits(
            object cacheKey,
            IEnumerable<ISpectralLibrarySearchHit> hits)
        {
            if (cacheKey == null)
            {
                throw new ArgumentNullException("cacheKey");
            }

            // A key not made by GetCacheKey fails this cast with InvalidCastException. Storing
            // replaces any hits already held by the peak.
            var key = (Tuple<Peak, SpectralLibrarySearchHitListDependencies>)cacheKey;
            var peak = key.Item1;
            var dependencies = key.Item2;

            peak.SpectralLibrarySearchHitListCacheData = new SpectralLibrarySearchHitListCacheData(dependencies, hits);
        }

        List<ISpectralLibrarySearchHit> ISpectralLibrarySearchHitListCache.TryGetCachedLibrarySearchHits(object cacheKey)
        {
            var key = cacheKey as Tuple<Peak, SpectralLibrarySearchHitListDependencies>;

            if (key == null)
            {
                return null;
            }

            var peak = key.Item1;
            var dependencies = key.Item2;

            var cacheData = peak.SpectralLibrarySearchHitListCacheData;

            // Stale data, whose dependencies differ, counts as a miss and returns null; it is not
            // cleared.
            if (cacheData == null || !cacheData.IsValid(dependencies))
            {
                return null;
            }

            return cacheData.GetHitListCopy();
        }

        #endregion

    }

}
