using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>
    /// The UV or fluorescence spectra of a spectral field (3D field) of an injection, of the spectra the filter
    /// passes: the spectrum at a time, the average of a time range, or the average of the processing method's
    /// peak spectrum bunch around a time of a peak; with baseline correction less the background the method's
    /// UV settings give (the spectra before and after the peak or range, or two fixed time ranges),
    /// interpolated in time between the two.
    /// </summary>
    public class SpectrumEvaluator : ISpectrumEvaluator
    {
        private readonly ISpectralFieldReader m_Reader;
        private readonly SpectrumFilter m_Filter;
        private readonly IUVSettings m_Settings;

        public SpectrumEvaluator(ISpectralFieldReader reader, ISpectrumFilter filter, IUVSettings settings)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            m_Reader = reader;
            m_Filter = filter as SpectrumFilter;
            m_Settings = settings;
        }

        /// <summary>
        /// The evaluator of the chromatogram's injection's spectral field of the detector type, with its
        /// processing method's UV settings. Throws <see cref="SpectrumEvaluationException"/> without such a field.
        /// </summary>
        public static ISpectrumEvaluator GetSpectrumEvaluator(IChromatogram chromatogram, DetectorType detectorType, ISpectrumFilter filter)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }
            var injection = chromatogram.Injection;
            ISpectralField field = injection == null || injection.SpectralFields == null ? null
                : injection.SpectralFields.FirstOrDefault(candidate => candidate.Metadata != null && Kind(candidate.Metadata.DetectorType) == Kind(detectorType));
            if (field == null)
            {
                throw new SpectrumEvaluationException(string.Format(CultureInfo.CurrentCulture,
                    "The injection has no spectral field of a detector of type {0}.", detectorType));
            }
            var method = chromatogram.ProcessingMethod;
            return new SpectrumEvaluator(field.SpectralFieldReader, filter, method == null ? null : method.UVSettings);
        }

        /// <summary>The evaluator of the spectral field, without background correction. Throws <see cref="SpectrumEvaluationException"/> without a field.</summary>
        public static ISpectrumEvaluator GetSpectrumEvaluator(ISpectralField spectralField, ISpectrumFilter filter)
        {
            if (spectralField == null)
            {
                throw new SpectrumEvaluationException("The injection has no spectral field.");
            }
            return new SpectrumEvaluator(spectralField.SpectralFieldReader, filter, null);
        }

        /// <summary>The detector types recording the same kind of spectra (UV: diode array, variable wavelength; fluorescence).</summary>
        private static DetectorType Kind(DetectorType detectorType)
        {
            switch (detectorType)
            {
                case DetectorType.Pda:
                case DetectorType.Vwd:
                    return DetectorType.Absorbance;
                case DetectorType.Fld:
                    return DetectorType.Fluorescence;
                default:
                    return detectorType;
            }
        }

        public IEvaluatedSpectrum GetTimeSpectrum(double time)
        {
            return GetTimeSpectrum(time, time, true);
        }

        /// <summary>The average of the spectra from <paramref name="startTime"/> to <paramref name="endTime"/> (the nearest spectrum when none lies between); null without spectra.</summary>
        public IEvaluatedSpectrum GetTimeSpectrum(double startTime, double endTime, bool baselineCorrected)
        {
            var indexes = Select(m_Reader.IndexAtOrAfter(startTime), m_Reader.IndexAtOrBefore(endTime));
            if (indexes.Count == 0)
            {
                int nearest = Nearest(startTime);
                if (nearest < 0)
                {
                    return null;
                }
                indexes.Add(nearest);
            }
            return Evaluate(indexes, indexes[0] - 1, indexes[indexes.Count - 1] + 1, baselineCorrected);
        }

        public IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time)
        {
            return GetPeakSpectrum(peak, time, true);
        }

        /// <summary>The average of the peak spectrum bunch around the time (its apex time, say); null without spectra.</summary>
        public IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time, bool baselineCorrected)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            int center = Nearest(time);
            if (center < 0)
            {
                return null;
            }
            int bunch = Bunch(m_Settings == null ? null : m_Settings.PeakSpectrumBunch, 1);
            int first = center - (bunch - 1) / 2;
            var indexes = Select(first, first + bunch - 1);
            if (indexes.Count == 0)
            {
                indexes.Add(center);
            }
            return Evaluate(indexes, m_Reader.IndexAtOrBefore(peak.StartPoint.X), m_Reader.IndexAtOrAfter(peak.EndPoint.X), baselineCorrected);
        }

        /// <summary>The average of the spectra; less the background of the left region ending at <paramref name="leftEdge"/> and the right one starting at <paramref name="rightEdge"/>.</summary>
        private IEvaluatedSpectrum Evaluate(List<int> indexes, int leftEdge, int rightEdge, bool baselineCorrected)
        {
            var spectrum = Average(indexes);
            if (!baselineCorrected || m_Settings == null)
            {
                return spectrum;
            }

            List<int> left, right;
            switch (m_Settings.BackgroundSubtractionMode)
            {
                case BackgroundSubtractionMode.PeakDependantSubtraction:
                    left = Collect(Math.Min(leftEdge, indexes[0] - 1), -1, Bunch(m_Settings.LeftRegionBunch, 1));
                    right = Collect(Math.Max(rightEdge, indexes[indexes.Count - 1] + 1), 1, Bunch(m_Settings.RightRegionBunch, 1));
                    break;
                case BackgroundSubtractionMode.FixedSubtraction:
                    left = InRange(m_Settings.FirstRange);
                    right = InRange(m_Settings.SecondRange);
                    break;
                default:
                    return spectrum;
            }
            EvaluatedSpectrum leftSpectrum = left.Count == 0 ? null : Average(left);
            EvaluatedSpectrum rightSpectrum = right.Count == 0 ? null : Average(right);
            if (leftSpectrum == null && rightSpectrum == null)
            {
                return spectrum;
            }

            // The background at the spectrum's time: interpolated between the two regions' average times.
            double ratio = leftSpectrum == null ? 1 : rightSpectrum == null ? 0
                : rightSpectrum.RetentionTime > leftSpectrum.RetentionTime
                    ? (spectrum.RetentionTime - leftSpectrum.RetentionTime) / (rightSpectrum.RetentionTime - leftSpectrum.RetentionTime) : 0.5;
            var backgroundPoints = new DataPointList(spectrum.Count);
            var correctedPoints = new DataPointList(spectrum.Count);
            foreach (DataPoint point in spectrum)
            {
                double background = (leftSpectrum == null ? 0 : (1 - ratio) * LinearInterpolation.InterpolateAt(point.X, leftSpectrum).Y)
                    + (rightSpectrum == null ? 0 : ratio * LinearInterpolation.InterpolateAt(point.X, rightSpectrum).Y);
                backgroundPoints.Add(new DataPoint(point.X, background));
                correctedPoints.Add(new DataPoint(point.X, point.Y - background));
            }

            var corrected = new EvaluatedSpectrum(correctedPoints, spectrum.RetentionTime, spectrum.ScanAxis, spectrum.SignalAxis)
            {
                StartTime = spectrum.StartTime,
                EndTime = spectrum.EndTime,
                SpectraCount = spectrum.SpectraCount,
                UncorrectedSpectrum = spectrum,
                BackgroundSpectrum = new RawData.Spectrum(backgroundPoints, spectrum.RetentionTime, spectrum.ScanAxis, spectrum.SignalAxis),
            };
            if (leftSpectrum != null)
            {
                corrected.LeftBackgroundSubtracted = true;
                corrected.LeftBackgroundStartTime = leftSpectrum.StartTime;
                corrected.LeftBackgroundEndTime = leftSpectrum.EndTime;
                corrected.LeftBackgroundSpectraCount = leftSpectrum.SpectraCount;
            }
            if (rightSpectrum != null)
            {
                corrected.RightBackgroundSubtracted = true;
                corrected.RightBackgroundStartTime = rightSpectrum.StartTime;
                corrected.RightBackgroundEndTime = rightSpectrum.EndTime;
                corrected.RightBackgroundSpectraCount = rightSpectrum.SpectraCount;
            }
            return corrected;
        }

        /// <summary>The average of the spectra at the indexes (ascending), on the wavelengths of the first; its time the mean of theirs.</summary>
        private EvaluatedSpectrum Average(List<int> indexes)
        {
            var spectra = m_Reader.GetSpectra(indexes).ToList();
            ISpectrum first = spectra[0];
            var points = new DataPointList(first.Count);
            for (int i = 0; i < first.Count; i++)
            {
                double x = first[i].X;
                points.Add(new DataPoint(x, spectra.Average(spectrum => spectrum == first ? first[i].Y : LinearInterpolation.InterpolateAt(x, spectrum).Y)));
            }
            return new EvaluatedSpectrum(points, spectra.Average(spectrum => spectrum.RetentionTime), m_Reader.ScanAxis, m_Reader.SignalAxis)
            {
                StartTime = spectra[0].RetentionTime,
                EndTime = spectra[spectra.Count - 1].RetentionTime,
                SpectraCount = spectra.Count,
            };
        }

        /// <summary>The indexes from first to last (clamped to the field) of the spectra the filter passes.</summary>
        private List<int> Select(int first, int last)
        {
            var indexes = new List<int>();
            for (int i = Math.Max(0, first); i <= Math.Min(m_Reader.Count - 1, last); i++)
            {
                if (Passes(i))
                {
                    indexes.Add(i);
                }
            }
            return indexes;
        }

        /// <summary>Up to <paramref name="count"/> indexes of passing spectra from <paramref name="start"/> on in the direction (ascending).</summary>
        private List<int> Collect(int start, int direction, int count)
        {
            var indexes = new List<int>();
            for (int i = start; i >= 0 && i < m_Reader.Count && indexes.Count < count; i += direction)
            {
                if (Passes(i))
                {
                    indexes.Add(i);
                }
            }
            indexes.Sort();
            return indexes;
        }

        private List<int> InRange(INumericRange range)
        {
            return range == null || range.MinimumValue == null || range.MaximumValue == null ? new List<int>()
                : Select(m_Reader.IndexAtOrAfter(range.MinimumValue.Value), m_Reader.IndexAtOrBefore(range.MaximumValue.Value));
        }

        /// <summary>The index of the passing spectrum nearest the time; -1 when none passes.</summary>
        private int Nearest(double time)
        {
            int nearest = -1;
            for (int i = 0; i < m_Reader.Count; i++)
            {
                if (Passes(i) && (nearest < 0 || Math.Abs(m_Reader.RetentionTimes[i] - time) < Math.Abs(m_Reader.RetentionTimes[nearest] - time)))
                {
                    nearest = i;
                }
            }
            return nearest;
        }

        private bool Passes(int index)
        {
            return m_Filter == null || m_Filter.FilterItems.Count == 0 || m_Filter.Matches(m_Reader[index]);
        }

        private static int Bunch(INumericValue value, int defaultValue)
        {
            return value == null || value.Value == null ? defaultValue : Math.Max(1, (int)value.Value.Value);
        }
    }
}
