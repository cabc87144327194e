/*
 * Screens a peak against mass spectral libraries. It reaches the processing method, its library
 * screening and the first MS raw item through the peak's chromatogram, returning an empty
 * collection whenever one is missing. The apex spectrum comes from MassSpectrumEvaluator. Weighted
 * turns that spectrum and each library spectrum into nominal-mass vectors, and Similarity scores
 * each pair twice, over all masses and over the library's masses only. Hits pass the chosen
 * score's threshold and then a probability threshold, which is measured against the sum of all
 * passing hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// The mass spectral library screening of a peak: its mass spectrum at the apex compared at nominal
    /// masses with the spectra of the libraries the processing method's MS library screening names. The
    /// match is the squared cosine of the spectra's mass weighted square root intensities (0 to 999), the
    /// reverse match the same over the library spectrum's masses only; hits reaching the method's
    /// thresholds, the best first.
    /// </summary>
    public static class NistMSSearch
    {
        public static SearchHitCollection GetMSLibraryScreeningHitList(this IPeak peak)
        {
            var hits = new SearchHitCollection();
            IChromatogram chromatogram = peak == null ? null : peak.Chromatogram;
            IProcessingMethod method = chromatogram == null ? null : chromatogram.ProcessingMethod;
            IMSLibraryScreening screening = method == null ? null : method.MsLibraryScreening;
            IInjection injection = chromatogram == null ? null : chromatogram.Injection;
            if (screening == null || injection == null || injection.MSRawItems == null)
            {
                return hits;
            }
            IMSRawItem rawItem = injection.MSRawItems.FirstOrDefault();
            List<ISpectraLibrary> libraries = LibrarySearch.ResolveLibraries(method, screening.LibraryReferences);
            if (rawItem == null || libraries.Count == 0)
            {
                return hits;
            }
            // No filter means every scan counts. The two-argument overload applies the method's
            // baseline correction.
            ISpectrum spectrum = new MassSpectrumEvaluator(rawItem, chromatogram, null).GetPeakSpectrum(peak, peak.ApexPoint.X);
            if (spectrum == null || spectrum.Count == 0)
            {
                return hits;
            }

            Dictionary<int, double> searched = Weighted(spectrum);
            double matchThreshold = Value(screening.MatchThreshold);
            double reverseThreshold = Value(screening.ReverseMatchThreshold);
            var found = new List<SearchHit>();
            foreach (ISpectraLibrary library in libraries)
            {
                foreach (ILibrarySpectrum librarySpectrum in library.Spectra)
                {
                    if (librarySpectrum == null || librarySpectrum.Count == 0)
                    {
                        continue;
                    }
                    Dictionary<int, double> reference = Weighted(librarySpectrum);
                    // The match covers masses of either spectrum. The reverse match covers only
                    // the library spectrum's masses, so peaks missing from the library cost
                    // nothing there.
                    int match = Similarity(searched, reference, searched.Keys.Union(reference.Keys));
                    int reverseMatch = Similarity(searched, reference, reference.Keys);
                    // ReverseSearch picks which score, and which threshold, decides whether a hit
                    // is kept.
                    if (screening.ReverseSearch ? reverseMatch < reverseThreshold : match < matchThreshold)
                    {
                        continue;
                    }
                    found.Add(new SearchHit
                    {
                        NistSpectrum = new NistSpectrum { Spectrum = librarySpectrum, Name = librarySpectrum.Title },
                        LibraryName = library.Title,
                        SimilarityNumber = match,
                        ReverseSimilarityNumber = reverseMatch,
                    });
                }
            }

            // The probability of a hit: its share of the matches of all hits.
            double total = found.Sum(h => (double)(screening.ReverseSearch ? h.ReverseSimilarityNumber : h.SimilarityNumber));
            double probabilityThreshold = Value(screening.ProbabilityThreshold);
            foreach (SearchHit hit in found.OrderByDescending(h => screening.ReverseSearch ? h.ReverseSimilarityNumber : h.SimilarityNumber))
            {
                // Hits scoring 900 and 600 total 1500, giving probabilities 60 and 40. A threshold
                // of 50 keeps only the first hit; hits are added best first.
                hit.HitProbability = total == 0 ? 0 : 100 * (screening.ReverseSearch ? hit.ReverseSimilarityNumber : hit.SimilarityNumber) / total;
                if (hit.HitProbability >= probabilityThreshold)
                {
                    hits.Add(hit);
                }
            }
            return hits;
        }

        private static double Value(INumericValue value)
        {
            // A missing threshold counts as 0, which every score reaches.
            return value == null ? 0 : value.Value ?? 0;
        }

        /// <summary>The spectrum at nominal masses, each intensity's square root weighted by its mass.</summary>
        private static Dictionary<int, double> Weighted(IDataPointList spectrum)
        {
            var intensities = new Dictionary<int, double>();
            foreach (DataPoint point in spectrum)
            {
                // Math.Round rounds halves to even, so 49.5 and 50.5 both go to mass 50. Points at
                // one nominal mass add up, with negative intensities counted as 0.
                int mass = (int)Math.Round(point.X);
                double intensity;
                intensities.TryGetValue(mass, out intensity);
                intensities[mass] = intensity + Math.Max(0, point.Y);
            }
            // Intensities 4 and 5 summed at mass 50 give 50 × √9 = 150.
            return intensities.ToDictionary(p => p.Key, p => p.Key * Math.Sqrt(p.Value));
        }

        private static int Similarity(Dictionary<int, double> a, Dictionary<int, double> b, IEnumerable<int> masses)
        {
            double ab = 0, aa = 0, bb = 0;
            foreach (int mass in masses)
            {
                double x, y;
                a.TryGetValue(mass, out x);
                b.TryGetValue(mass, out y);
                ab += x * y;
                aa += x * x;
                bb += y * y;
            }
            // For a = {50:2, 60:1} and b = {50:2} over both masses: ab 4, aa 5, bb 4, giving 999 ×
            // 16 / 20 = 799. Over b's masses alone the score is 999. An all-zero side scores 0.
            return aa == 0 || bb == 0 ? 0 : (int)Math.Round(999 * ab * ab / (aa * bb));
        }
    }
}
