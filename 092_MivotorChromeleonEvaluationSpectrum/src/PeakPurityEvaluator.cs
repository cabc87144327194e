/*
 * Builds a PeakPurityResults for one peak by comparing the spectra recorded across the peak with
 * the spectrum at its apex. A UVSpectrumEvaluator built from the peak's chromatogram supplies both
 * the recorded spectra and the spectrum of the peak at a given time. The spectra from start to end
 * form the sample, and three statistics come from it: the match factor against the apex, the peak
 * purity index, and the ratio of the apex's two greatest bands. Each statistic keeps no value when
 * it has no input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>Computes the purity of a peak from the UV spectra of its injection's spectral field.</summary>
    public static class PeakPurityEvaluator
    {
        /// <summary>
        /// The purity results of the peak from the spectra recorded from its start to its end (background
        /// subtracted as the processing method says); results without values when there are no spectra.
        /// </summary>
        public static PeakPurityResults CalculatePeakPurityResults(IPeak peak)
        {
            var results = new PeakPurityResults();
            // A null peak, or a peak without a chromatogram, gives results with no values set.
            IChromatogram chromatogram = peak == null ? null : peak.Chromatogram;
            if (chromatogram == null)
            {
                return results;
            }
            UVSpectrumEvaluator evaluator;
            // When the evaluator can't be built for the chromatogram it throws
            // InvalidOperationException, and that too ends in empty results.
            try
            {
                evaluator = new UVSpectrumEvaluator(chromatogram);
            }
            catch (InvalidOperationException)
            {
                return results;
            }

            // peak is not null here, since a null peak already returned above.
            ISpectrum apex = evaluator.GetPeakSpectrum(peak, peak.ApexPoint.X);
            var spectra = new List<ISpectrum>();
            foreach (ISpectrum recorded in evaluator.SpectralFieldReader)
            {
                // The bounds are inclusive. Each kept time is read again through GetPeakSpectrum,
                // so the sample is treated the same way as the apex spectrum.
                if (recorded.RetentionTime >= peak.StartPoint.X && recorded.RetentionTime <= peak.EndPoint.X)
                {
                    ISpectrum spectrum = evaluator.GetPeakSpectrum(peak, recorded.RetentionTime);
                    if (spectrum != null && spectrum.Count > 0)
                    {
                        spectra.Add(spectrum);
                    }
                }
            }
            // Without an apex spectrum, or without any spectrum in the peak's range, no statistic
            // can be formed.
            if (apex == null || apex.Count == 0 || spectra.Count == 0)
            {
                return results;
            }

            IProcessingMethod method = chromatogram.ProcessingMethod;
            // Any missing link in the chain from processing method to compare conditions leaves
            // the match factor unset.
            ISpectraCompareConditions conditions = method == null || method.UVSettings == null || method.UVSettings.UVSpectraCompareDefaults == null
                ? null : method.UVSettings.UVSpectraCompareDefaults.SpectraCompareConditions;
            if (conditions != null)
            {
                // The penalty that ComputeMatch writes is not used.
                var compare = new CompareSpectra(apex, conditions);
                // The match factor on the scale of the purity limit (0 to 1000).
                SetMeanAndRsd(spectra.Select(s => { double penalty = 0; return 10 * compare.ComputeMatch(s, ref penalty); }),
                    (mean, rsd) => { results.Match = mean; results.Match_Rsd = rsd; });
            }

            SetMeanAndRsd(spectra.Select(SpectrumUtilities.ComputePeakPurityIndex),
                (mean, rsd) => { results.PPI = mean; results.PPI_Rsd = rsd; });

            // The two greatest bands of the apex spectrum give the wavelengths of the ratio.
            var bands = SpectrumUtilities.RelativeMaxima(apex).OrderByDescending(p => p.Y).Take(2).ToList();
            // An apex spectrum with fewer than two relative maxima gives no ratio.
            if (bands.Count == 2)
            {
                // bands[0] is the higher band, so each ratio is a spectrum's interpolated value at
                // that wavelength over its value at the other band; spectra whose lower value is
                // exactly 0 are left out.
                var ratios = spectra
                    .Select(s => new { Upper = LinearInterpolation.InterpolateAt(bands[0].X, s).Y, Lower = LinearInterpolation.InterpolateAt(bands[1].X, s).Y })
                    .Where(r => r.Lower != 0)
                    .Select(r => r.Upper / r.Lower)
                    .ToList();
                if (ratios.Count > 0)
                {
                    double mean = ratios.Average();
                    results.Ratio = mean;
                    // Ratio_Rsd receives the sample standard deviation of the ratios as it is,
                    // while match and PPI go through SetMeanAndRsd.
                    results.Ratio_Rsd = StandardDeviation(ratios, mean);
                }
            }
            return results;
        }

        /// <summary>
        /// Passes the mean and relative standard deviation of the values to set, skipping NaN
        /// values. If no value remains, set is never called and the results stay unset. Example: 2
        /// and 4 give mean 3 and standard deviation about 1.414, so about 0.471.
        /// </summary>
        private static void SetMeanAndRsd(IEnumerable<double> values, Action<double?, double?> set)
        {
            List<double> list = values.Where(v => !double.IsNaN(v)).ToList();
            if (list.Count == 0)
            {
                return;
            }
            double mean = list.Average();
            // A mean of 0 gives a null relative standard deviation instead of dividing by zero.
            double? rsd = mean == 0 ? null : StandardDeviation(list, mean) / mean;
            set(mean, rsd);
        }

        /// <summary>
        /// Sample standard deviation, dividing by n - 1; with fewer than two values it is 0.
        /// Example: 1, 2 and 3 with mean 2 give sqrt(2 / 2) = 1.
        /// </summary>
        private static double StandardDeviation(IList<double> values, double mean)
        {
            if (values.Count < 2)
            {
                return 0;
            }
            return Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / (values.Count - 1));
        }
    }
}
