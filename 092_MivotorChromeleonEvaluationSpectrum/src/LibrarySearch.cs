using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// The spectral library screening of a peak: its UV spectrum at the apex compared with the spectra of the
    /// libraries the processing method names, the hits reaching the method's match threshold, the best first.
    /// </summary>
    public static class LibrarySearch
    {
        public static IList<ISpectralLibrarySearchHit> GetSpectralLibraryScreeningHitList(this IPeak peak)
        {
            var hits = new List<ISpectralLibrarySearchHit>();
            IChromatogram chromatogram = peak == null ? null : peak.Chromatogram;
            IProcessingMethod method = chromatogram == null ? null : chromatogram.ProcessingMethod;
            ISpectraLibraryScreening screening = method == null ? null : method.SpectraLibraryScreening;
            if (screening == null || screening.SpectraMatchConditions == null)
            {
                return hits;
            }
            List<ISpectraLibrary> libraries = ResolveLibraries(method, screening.LibraryReferences);
            if (libraries.Count == 0)
            {
                return hits;
            }

            var serviceProvider = chromatogram as IServiceProvider;
            var cache = serviceProvider == null ? null
                : serviceProvider.GetService(typeof(ISpectralLibrarySearchHitListCache)) as ISpectralLibrarySearchHitListCache;
            object cacheKey = cache == null ? null : cache.GetCacheKey(peak, libraries, method);
            if (cacheKey != null)
            {
                List<ISpectralLibrarySearchHit> cached = cache.TryGetCachedLibrarySearchHits(cacheKey);
                if (cached != null)
                {
                    return cached;
                }
            }

            ISpectrum spectrum;
            try
            {
                spectrum = new UVSpectrumEvaluator(chromatogram).GetPeakSpectrum(peak, peak.ApexPoint.X);
            }
            catch (InvalidOperationException)
            {
                return hits;
            }
            if (spectrum == null || spectrum.Count == 0)
            {
                return hits;
            }

            ISpectraMatchConditions conditions = screening.SpectraMatchConditions;
            double threshold = conditions.Threshold == null ? 0 : conditions.Threshold.Value ?? 0;
            var compare = new CompareSpectra(spectrum, conditions);
            foreach (ISpectraLibrary library in libraries)
            {
                foreach (ILibrarySpectrum librarySpectrum in library.Spectra)
                {
                    if (librarySpectrum == null || librarySpectrum.Count == 0)
                    {
                        continue;
                    }
                    double penalty = 0;
                    // The match factor on the scale of the threshold (0 to 1000).
                    double match = 10 * compare.ComputeMatch(librarySpectrum, ref penalty);
                    if (match >= threshold)
                    {
                        hits.Add(new SpectralLibrarySearchHit(librarySpectrum, match, NormalizationFactor(spectrum, librarySpectrum)));
                    }
                }
            }
            hits = hits.OrderByDescending(h => h.MatchFactor).ToList();
            if (cacheKey != null)
            {
                cache.StoreCachedLibrarySearchHits(cacheKey, hits);
            }
            return hits;
        }

        /// <summary>The spectral libraries of the screening's active references that can be found.</summary>
        public static IList<ISpectraLibrary> GetActiveAndAvailableLibraries(ISpectraLibraryScreening screening)
        {
            return screening == null ? new List<ISpectraLibrary>() : ResolveLibraries(screening.Parent, screening.LibraryReferences);
        }

        /// <summary>The libraries of the active references.</summary>
        internal static List<ISpectraLibrary> ResolveLibraries(IProcessingMethod method, IEnumerable<IScreeningLibraryReference> references)
        {
            var libraries = new List<ISpectraLibrary>();
            if (references == null)
            {
                return libraries;
            }
            foreach (IScreeningLibraryReference reference in references)
            {
                ISpectraLibrary library = reference == null || !reference.IsActive ? null : TryResolveSpectraLibrary(method, reference);
                if (library != null)
                {
                    libraries.Add(library);
                }
            }
            return libraries;
        }

        /// <summary>
        /// Resolves a library reference of the processing method: an absolute URL as it is, a relative one
        /// below the sequence of the processing method.
        /// </summary>
        /// <returns>The spectral library; null when the reference does not lead to one.</returns>
        public static ISpectraLibrary TryResolveSpectraLibrary(IProcessingMethod method, IScreeningLibraryReference reference)
        {
            if (reference == null || reference.Url == null)
            {
                return null;
            }
            Uri url = reference.Url;
            if (!url.IsAbsoluteUri)
            {
                IDataItem item = method;
                while (item != null && !(item is ISequence))
                {
                    item = item.Parent;
                }
                if (item == null || item.Url == null)
                {
                    return null;
                }
                url = new Uri(item.Url.OriginalString + Path.AltDirectorySeparatorChar + url.OriginalString);
            }
            IDataItem library;
            return ItemCache.TryGetItem(url, out library) ? library as ISpectraLibrary : null;
        }

        /// <summary>The factor that scales the library spectrum to the peak spectrum (least squares at the library's points).</summary>
        private static double NormalizationFactor(ISpectrum spectrum, ISpectrum librarySpectrum)
        {
            double product = 0, square = 0;
            foreach (DataPoint point in librarySpectrum)
            {
                product += point.Y * LinearInterpolation.InterpolateAt(point.X, spectrum).Y;
                square += point.Y * point.Y;
            }
            return square == 0 ? 0 : product / square;
        }
    }
}
