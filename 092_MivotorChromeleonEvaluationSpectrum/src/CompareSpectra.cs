/*
 * Scores how closely a spectrum matches a fixed reference spectrum, from 0 to 100, with the
 * penalty as the remainder. ComputeMatch keeps the wavelengths both spectra cover, narrowed
 * further by the conditions' range when restriction is on. It takes the reference's own
 * wavelengths inside that window and reads both spectra there by interpolation. It then
 * differentiates both the same number of times and scores them by correlation or by (weighted)
 * least squares. The reference and conditions are fixed at construction, so one instance can score
 * many spectra in turn.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// Compares spectra with a reference spectrum as the match conditions say (criterion, derivative,
    /// wavelength range): the match factor is 100 for spectra of the same shape and falls to 0.
    /// </summary>
    public class CompareSpectra
    {
        private readonly IDataPointList m_Reference;
        private readonly ISpectraCompareConditions m_Conditions;

        public CompareSpectra(IDataPointList reference, ISpectraCompareConditions conditions)
        {
            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }
            if (conditions == null)
            {
                throw new ArgumentNullException("conditions");
            }
            m_Reference = reference;
            m_Conditions = conditions;
        }

        /// <summary>
        /// The match factor (0 to 100) of the spectrum with the reference at the wavelengths both cover;
        /// penalty receives what the match lacks (100 - match).
        /// </summary>
        public double ComputeMatch(IDataPointList spectrum, ref double penalty)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException("spectrum");
            }
            // First and Last give +infinity and -infinity for an empty list, so an empty spectrum
            // makes low exceed high, no wavelength is kept and the match becomes 0.
            double low = Math.Max(First(m_Reference), First(spectrum));
            double high = Math.Min(Last(m_Reference), Last(spectrum));
            if (m_Conditions.RestrictWavelengthRange && m_Conditions.WavelengthRange != null)
            {
                // A bound the conditions leave null keeps the limit already found on that side.
                low = Math.Max(low, m_Conditions.WavelengthRange.MinimumValue ?? low);
                high = Math.Min(high, m_Conditions.WavelengthRange.MaximumValue ?? high);
            }

            // The reference's wavelengths in the common range, both spectra read there.
            var wavelengths = new List<double>();
            for (int i = 0; i < m_Reference.Count; i++)
            {
                double x = m_Reference[i].X;
                if (x >= low && x <= high)
                {
                    wavelengths.Add(x);
                }
            }
            // Both spectra are read at the same reference wavelengths, so the two arrays always
            // have equal length for Match.
            double[] reference = Derive(wavelengths, Read(m_Reference, wavelengths));
            double[] sample = Derive(wavelengths, Read(spectrum, wavelengths));
            // Fewer than two common wavelengths leave nothing to compare, giving match 0 and
            // penalty 100.
            double match = reference.Length < 2 ? 0 : Match(reference, sample);
            // Least squares turns negative once the normalized root-mean-square difference exceeds
            // 1, e.g. 1.2 gives 100 * (1 - 1.2) = -20, which is clamped here to 0.
            match = Math.Max(0, Math.Min(100, match));
            penalty = 100 - match;
            return match;
        }

        /// <summary>
        /// The match factor (0 to 100) of the spectrum with the reference spectrum under the match conditions;
        /// penalty receives what the match lacks (100 - match).
        /// </summary>
        public static double ComputeSpectraMatchFactor(IDataPointList spectrum, IDataPointList reference, ISpectraCompareConditions conditions, ref double penalty)
        {
            return new CompareSpectra(reference, conditions).ComputeMatch(spectrum, ref penalty);
        }

        private double[] Derive(List<double> wavelengths, double[] values)
        {
            // Any derivative setting other than None or FirstDerivative is taken as the second
            // derivative.
            int order = m_Conditions.SpectrumDerivative == SpectrumDerivative.None ? 0
                : m_Conditions.SpectrumDerivative == SpectrumDerivative.FirstDerivative ? 1 : 2;
            for (int n = 0; n < order && values.Length > 1; n++)
            {
                var derived = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // Interior points use a central difference over both neighbours and the ends a
                    // one-sided one. For wavelengths 200, 202, 204 with values 1, 3, 7: derived[1]
                    // = (7 - 1) / 4 = 1.5 and derived[0] = (3 - 1) / 2 = 1.
                    int a = Math.Max(0, i - 1);
                    int b = Math.Min(values.Length - 1, i + 1);
                    double dx = wavelengths[b] - wavelengths[a];
                    // Repeated wavelengths give dx 0, and the slope is then set to 0 rather than
                    // dividing by it.
                    derived[i] = dx == 0 ? 0 : (values[b] - values[a]) / dx;
                }
                values = derived;
            }
            return values;
        }

        private double Match(double[] reference, double[] sample)
        {
            if (m_Conditions.MatchCriterion == SpectraMatchCriterion.Correlation)
            {
                // The square of the correlation coefficient of the two spectra.
                double meanA = Mean(reference), meanB = Mean(sample);
                double sab = 0, saa = 0, sbb = 0;
                for (int i = 0; i < reference.Length; i++)
                {
                    double a = reference[i] - meanA, b = sample[i] - meanB;
                    sab += a * b;
                    saa += a * a;
                    sbb += b * b;
                }
                // A flat spectrum has no variance and scores 0. A sample that is a positive or
                // negative multiple of the reference plus any offset scores 100, because squaring
                // drops the sign.
                return saa == 0 || sbb == 0 ? 0 : 100 * sab * sab / (saa * sbb);
            }

            // Least squares of the spectra normalized to their largest absolute value; the weighted
            // criterion weighs each wavelength by the reference's intensity there.
            double[] a1 = Normalize(reference), b1 = Normalize(sample);
            bool weighted = m_Conditions.MatchCriterion == SpectraMatchCriterion.WeightedLeastSquare;
            double sum = 0, weights = 0;
            for (int i = 0; i < a1.Length; i++)
            {
                // Weights come from the normalized reference, so wavelengths where the reference
                // is near 0 hardly count.
                double weight = weighted ? Math.Abs(a1[i]) : 1;
                double d = a1[i] - b1[i];
                sum += weight * d * d;
                weights += weight;
            }
            // For a1 = [1, 0.5] and b1 = [1, 0.3] unweighted, sum = 0.04 over weights 2, and the
            // result is 100 * (1 - sqrt(0.02)), about 85.9.
            return weights == 0 ? 0 : 100 * (1 - Math.Sqrt(sum / weights));
        }

        private static double[] Normalize(double[] values)
        {
            double max = 0;
            foreach (double value in values)
            {
                max = Math.Max(max, Math.Abs(value));
            }
            var result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // An all-zero spectrum normalizes to zeros instead of dividing by 0.
                result[i] = max == 0 ? 0 : values[i] / max;
            }
            return result;
        }

        private static double Mean(double[] values)
        {
            double sum = 0;
            foreach (double value in values)
            {
                sum += value;
            }
            // An empty array has mean 0.
            return values.Length == 0 ? 0 : sum / values.Length;
        }

        private static double[] Read(IDataPointList spectrum, List<double> wavelengths)
        {
            var result = new double[wavelengths.Count];
            for (int i = 0; i < wavelengths.Count; i++)
            {
                result[i] = LinearInterpolation.InterpolateAt(wavelengths[i], spectrum).Y;
            }
            return result;
        }

        private static double First(IDataPointList points)
        {
            return points.Count == 0 ? double.PositiveInfinity : points[0].X;
        }

        private static double Last(IDataPointList points)
        {
            return points.Count == 0 ? double.NegativeInfinity : points[points.Count - 1].X;
        }
    }
}
