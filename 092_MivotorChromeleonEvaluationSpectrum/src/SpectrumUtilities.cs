using System;
using System.Globalization;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>Characteristics and parts of a (UV or fluorescence) spectrum.</summary>
    public static class SpectrumUtilities
    {
        /// <summary>The relative maxima of the spectrum in the order of their scan value.</summary>
        public static IDataPointList RelativeMaxima(ISpectrum spectrum)
        {
            return new SpectrumStatistics(spectrum).RelativeMaxima;
        }

        /// <summary>
        /// The part of the spectrum from <paramref name="lower"/> to <paramref name="upper"/> (both
        /// included, in either order), with the spectrum's time and axes. Throws ArgumentException when
        /// no point lies in the range.
        /// </summary>
        public static ISpectrum CreateReducedSpectrum(ISpectrum spectrum, double lower, double upper)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException("spectrum");
            }
            if (lower > upper)
            {
                double swap = lower;
                lower = upper;
                upper = swap;
            }
            var points = new DataPointList();
            foreach (DataPoint point in spectrum)
            {
                if (point.X >= lower && point.X <= upper)
                {
                    points.Add(point);
                }
            }
            if (points.Count == 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    "The spectrum has no points from {0} to {1}.", lower, upper));
            }
            return new RawData.Spectrum(points, spectrum.RetentionTime, spectrum.ScanAxis, spectrum.SignalAxis);
        }

        /// <summary>
        /// The peak purity index: the mean scan value (wavelength) weighted by the squared signal, so that
        /// the bands of the spectrum dominate it. NaN for a spectrum without signal.
        /// </summary>
        public static double ComputePeakPurityIndex(ISpectrum spectrum)
        {
            double weighted = 0, weights = 0;
            foreach (DataPoint point in spectrum)
            {
                double weight = point.Y * point.Y;
                weighted += point.X * weight;
                weights += weight;
            }
            return weights == 0 ? double.NaN : weighted / weights;
        }

        /// <summary>The first statistical moment: the mean scan value weighted by the signal. NaN for a spectrum without signal.</summary>
        public static double ComputeFirstMoment(ISpectrum spectrum)
        {
            double weighted = 0, weights = 0;
            foreach (DataPoint point in spectrum)
            {
                weighted += point.X * point.Y;
                weights += point.Y;
            }
            return weights == 0 ? double.NaN : weighted / weights;
        }
    }
}
