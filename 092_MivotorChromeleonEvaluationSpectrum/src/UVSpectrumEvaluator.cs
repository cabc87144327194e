using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// The UV spectra of the peaks of a chromatogram, read from the spectral field (3D data) of its
    /// injection; with peak dependent background subtraction (processing method's UV settings) the
    /// spectrum at the peak minus the background interpolated between the spectra at the peak's edges.
    /// </summary>
    public class UVSpectrumEvaluator
    {
        private readonly IChromatogram m_Chromatogram;

        /// <summary>Throws InvalidOperationException when the injection has no spectral field.</summary>
        public UVSpectrumEvaluator(IChromatogram chromatogram)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            m_Chromatogram = chromatogram;
            var injection = chromatogram.Injection;
            var field = injection == null || injection.SpectralFields == null ? null : ((System.Collections.Generic.IEnumerable<ISpectralField>)injection.SpectralFields).FirstOrDefault();
            if (field == null)
            {
                throw new InvalidOperationException("The injection of the chromatogram has no spectral field.");
            }
            SpectralFieldReader = field.SpectralFieldReader;
        }

        /// <summary>The reader of the spectral field the spectra are read from.</summary>
        public ISpectralFieldReader SpectralFieldReader { get; private set; }

        /// <summary>The spectrum of the peak at the time (its apex time, say).</summary>
        public IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            ISpectrum interpolated = SpectralFieldReader.InterpolateSpectrum(time);
            if (interpolated == null)
            {
                return null;
            }
            var spectrum = new EvaluatedSpectrum(new DataPointList(interpolated), time, interpolated.ScanAxis, interpolated.SignalAxis);
            var method = m_Chromatogram.ProcessingMethod;
            if (method == null || method.UVSettings == null
                || method.UVSettings.BackgroundSubtractionMode != BackgroundSubtractionMode.PeakDependantSubtraction)
            {
                return spectrum;
            }

            double left, right;
            EvaluatedSpectrumUtilities.FindBackgroundSubtractionEdges(peak, out left, out right);
            ISpectrum leftSpectrum = SpectralFieldReader.InterpolateSpectrum(left);
            ISpectrum rightSpectrum = SpectralFieldReader.InterpolateSpectrum(right);
            double ratio = right > left ? (time - left) / (right - left) : 0.5;
            var points = new DataPointList(spectrum.Count);
            var backgroundPoints = new DataPointList(spectrum.Count);
            for (int i = 0; i < spectrum.Count; i++)
            {
                double x = spectrum[i].X;
                double background = (1 - ratio) * LinearInterpolation.InterpolateAt(x, leftSpectrum).Y
                    + ratio * LinearInterpolation.InterpolateAt(x, rightSpectrum).Y;
                backgroundPoints.Add(new DataPoint(x, background));
                points.Add(new DataPoint(x, spectrum[i].Y - background));
            }
            return new EvaluatedSpectrum(points, time, spectrum.ScanAxis, spectrum.SignalAxis)
            {
                UncorrectedSpectrum = spectrum,
                BackgroundSpectrum = new RawData.Spectrum(backgroundPoints, time, spectrum.ScanAxis, spectrum.SignalAxis),
                LeftBackgroundSubtracted = true,
                LeftBackgroundStartTime = left,
                LeftBackgroundEndTime = left,
                LeftBackgroundSpectraCount = 1,
                RightBackgroundSubtracted = true,
                RightBackgroundStartTime = right,
                RightBackgroundEndTime = right,
                RightBackgroundSpectraCount = 1,
            };
        }
    }

    /// <summary>Helpers of the evaluated spectra.</summary>
    public static class EvaluatedSpectrumUtilities
    {
        /// <summary>The times of the background spectra of a peak: its start and its end.</summary>
        public static void FindBackgroundSubtractionEdges(IPeak peak, out double left, out double right)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            left = peak.StartPoint.X;
            right = peak.EndPoint.X;
        }
    }
}
