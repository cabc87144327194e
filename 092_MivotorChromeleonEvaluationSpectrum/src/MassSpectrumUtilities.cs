using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// Where a noise reduction of a mass spectrum is asked for: before the baseline correction of a
    /// report table, in a mass spectrum report variable, or for the averaged spectrum of a peak. Each
    /// applies the threshold of the noise reduction settings.
    /// </summary>
    public enum NoiseReductionMethod
    {
        ApplyBeforeBaselineCorrection,
        ChromeleonRcs,
        AveragingFilter
    }

    /// <summary>Intensities, total ion current, highest peaks and noise reduction of mass spectra.</summary>
    public static class MassSpectrumUtilities
    {
        /// <summary>The total ion current from <paramref name="minMass"/> to <paramref name="maxMass"/> (both included): the sum of the intensities there.</summary>
        public static double CalculateTic(IDataPointList spectrum, double minMass, double maxMass)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException("spectrum");
            }
            return spectrum.Where(point => point.X >= minMass && point.X <= maxMass).Sum(point => point.Y);
        }

        /// <summary>
        /// The intensity at the mass: the highest intensity within the mass tolerance around it (0 when
        /// none is there); without an enabled tolerance the intensity of the point nearest the mass.
        /// </summary>
        public static double Intensity(IDataPointList spectrum, double mass, IMassTolerance massTolerance)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException("spectrum");
            }
            if (spectrum.Count == 0)
            {
                return 0;
            }
            if (massTolerance == null || !massTolerance.IsEnabled || massTolerance.Tolerance.Value == null)
            {
                return spectrum.Aggregate((best, point) => Math.Abs(point.X - mass) < Math.Abs(best.X - mass) ? point : best).Y;
            }
            double delta = ToleranceInMassUnits(mass, massTolerance.Tolerance.Value.Value, massTolerance.Unit);
            var inTolerance = spectrum.Where(point => Math.Abs(point.X - mass) <= delta).ToList();
            return inTolerance.Count == 0 ? 0 : inTolerance.Max(point => point.Y);
        }

        /// <summary>The <paramref name="count"/> points of the highest intensity (fewer when the spectrum has fewer), highest first.</summary>
        public static IEnumerable<DataPoint> HighestIntensityDataPoints(IDataPointList spectrum, int count)
        {
            return spectrum.OrderByDescending(point => point.Y).Take(count).ToList();
        }

        /// <summary>The <paramref name="count"/> points of the highest mass (fewer when the spectrum has fewer), highest first.</summary>
        public static IEnumerable<DataPoint> HighestMassDataPoints(IDataPointList spectrum, int count)
        {
            return spectrum.OrderByDescending(point => point.X).Take(count).ToList();
        }

        /// <summary>
        /// The spectrum without its noise: with a fixed threshold the points below that intensity are
        /// left out, with a relative one the points below that percentage of the base peak. Without a
        /// threshold mode the spectrum itself.
        /// </summary>
        public static IMassSpectrum ReduceNoise(this IMassSpectrum spectrum, IMsNoiseReduction noiseReduction, NoiseReductionMethod method)
        {
            if (spectrum == null || noiseReduction == null)
            {
                return spectrum;
            }
            double threshold;
            switch (noiseReduction.Mode)
            {
                case MsNoiseReductionMode.FixedThreshold:
                    threshold = noiseReduction.FixedThreshold.Value ?? 0;
                    break;
                case MsNoiseReductionMode.RelativeThreshold:
                    threshold = (noiseReduction.RelativeThreshold.Value ?? 0) / 100.0 * spectrum.BasePeakIntensity;
                    break;
                default:
                    return spectrum;
            }
            var points = new DataPointList(spectrum.Where(point => point.Y >= threshold));
            return EvaluatedMassSpectrum.WithPoints(spectrum, points);
        }

        internal static double ToleranceInMassUnits(double mass, double tolerance, MassToleranceUnit unit)
        {
            switch (unit)
            {
                case MassToleranceUnit.MMU:
                    return tolerance / 1000.0;
                case MassToleranceUnit.PPM:
                    return Math.Abs(mass) * tolerance / 1000000.0;
                default:
                    return tolerance;
            }
        }
    }
}
