using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// Keeps the hits of a spectral library search of a peak while the peak and the inputs of the search
    /// stay as they were (a chromatogram offers it as a service).
    /// </summary>
    public interface ISpectralLibrarySearchHitListCache
    {
        /// <summary>The key of the search of the peak in the libraries with the method's settings; null when the hits cannot be kept.</summary>
        object GetCacheKey(IPeak peak, IEnumerable<ISpectraLibrary> libraries, IProcessingMethod processingMethod);

        void StoreCachedLibrarySearchHits(object cacheKey, IEnumerable<ISpectralLibrarySearchHit> hits);

        /// <summary>A copy of the hits kept under the key; null when there are none or they are out of date.</summary>
        List<ISpectralLibrarySearchHit> TryGetCachedLibrarySearchHits(object cacheKey);
    }
}
