/*
 * Builds averaged mass spectra from a chromatogram's MS raw data, with optional background
 * subtraction. The public GetPeakSpectrum and GetTimeSpectrum calls turn times into scan numbers
 * through the raw item, then all go through Evaluate. Evaluate clamps the scan range, averages the
 * scans with the filter and the mass options, and wraps the result in an EvaluatedMassSpectrum.
 * When asked, it then averages background regions left and right of the range and subtracts them
 * point by point. Settings are read from the chromatogram's processing method on every use.
 * Without a chromatogram or method, every option falls back to its default.
 * EvaluatedMassSpectrum.WithPoints carries the times, counts and background data from one spectrum
 * to a copy with other points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Spectrum
{
    /// <summary>Selects the spectra a spectrum is evaluated from.</summary>
    public interface ISpectrumFilter
    {
    }

    /// <summary>Selects the scans of an MS raw file by their scan filter ("+ c ESI Full ms [100.00-500.00]"); an empty filter takes every scan.</summary>
    public class MassSpectrumFilter : ISpectrumFilter
    {
        public MassSpectrumFilter(string filter)
        {
            // A null filter becomes empty, so Filter is never null and Average always passes a
            // string.
            Filter = filter ?? string.Empty;
        }

        public string Filter { get; private set; }
    }

    /// <summary>
    /// The mass spectra of a chromatogram's MS raw data: the average of the scans of a time or scan
    /// range, or of the scans around a time of a peak (as many as the processing method's peak spectrum
    /// bunch); with baseline correction less the background the processing method's MS baseline
    /// correction gives (the scans before and after the peak or range, or two fixed time ranges).
    /// </summary>
    public class MassSpectrumEvaluator
    {
        private readonly IMSRawItem m_RawItem;
        private readonly IChromatogram m_Chromatogram;
        private readonly string m_Filter;

        /// <summary>
        /// rawItem is required, but chromatogram may be null. Without a chromatogram there are no
        /// settings: a bunch of 1, no baseline correction and default MassOptions. A null filter,
        /// or any ISpectrumFilter that is not a MassSpectrumFilter, leaves the filter empty.
        /// </summary>
        public MassSpectrumEvaluator(IMSRawItem rawItem, IChromatogram chromatogram, ISpectrumFilter filter)
        {
            if (rawItem == null)
            {
                throw new ArgumentNullException("rawItem");
            }
            m_RawItem = rawItem;
            m_Chromatogram = chromatogram;
            var massSpectrumFilter = filter as MassSpectrumFilter;
            m_Filter = massSpectrumFilter == null ? string.Empty : massSpectrumFilter.Filter;
        }

        private IMsSettings MsSettings
        {
            get
            {
                // Looked up anew on each read, so a processing method attached or changed later
                // takes effect on the next call.
                var method = m_Chromatogram == null ? null : m_Chromatogram.ProcessingMethod;
                return method == null ? null : method.MsSettings;
            }
        }

        private int ScanCount
        {
            // Scan n's time sits at index n-1 of RetentionTimes, so the scan count is the list
            // length; no list means no scans.
            get { return m_RawItem.RetentionTimes == null ? 0 : m_RawItem.RetentionTimes.Count; }
        }

        /// <summary>The spectrum of the peak at the time with the baseline correction of the processing method.</summary>
        public IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time)
        {
            // This overload always applies the processing method's baseline correction, when the
            // method sets one.
            return GetPeakSpectrum(peak, time, true);
        }

        /// <summary>The spectrum of the peak at the time (its apex time, say); null without scans.</summary>
        public IEvaluatedSpectrum GetPeakSpectrum(IPeak peak, double time, bool baselineCorrected)
        {
            if (peak == null)
            {
                throw new ArgumentNullException("peak");
            }
            var settings = MsSettings;
            // An unset bunch, or one below 1, gives a single scan; the value is truncated to an
            // int first.
            int bunch = settings == null || settings.PeakSpectrumBunch.Value == null ? 1 : Math.Max(1, (int)settings.PeakSpectrumBunch.Value.Value);
            int center = m_RawItem.ScanNumberAtOrBefore(time);
            // Centres the bunch on the scan at the time. Bunch 5 at scan 100 gives 98..102. An
            // even bunch of 4 gives 99..102, one scan more after the centre than before.
            int first = center - (bunch - 1) / 2;
            int last = first + bunch - 1;
            // The peak's start and end scans go on as the range the peak-dependent background must
            // stay outside of.
            return Evaluate(first, last, m_RawItem.ScanNumberAtOrBefore(peak.StartPoint.X), m_RawItem.ScanNumberAtOrAfter(peak.EndPoint.X), baselineCorrected);
        }

        /// <summary>The average spectrum of the scans from <paramref name="startTime"/> to <paramref name="endTime"/> (the scan at the start when none lies between).</summary>
        public IEvaluatedSpectrum GetTimeSpectrum(double startTime, double endTime, bool baselineCorrected)
        {
            int first = m_RawItem.ScanNumberAtOrAfter(startTime);
            int last = m_RawItem.ScanNumberAtOrBefore(endTime);
            // When the times hold no scan between them, only the scan at or before the start is
            // averaged.
            if (last < first)
            {
                first = last = m_RawItem.ScanNumberAtOrBefore(startTime);
            }
            return GetTimeSpectrum(first, last, baselineCorrected);
        }

        /// <summary>The average spectrum of the scans <paramref name="firstScan"/> to <paramref name="lastScan"/> (one based).</summary>
        public IEvaluatedSpectrum GetTimeSpectrum(int firstScan, int lastScan, bool baselineCorrected)
        {
            // The averaged range doubles as the range that the peak-dependent background regions
            // lie outside of.
            return Evaluate(firstScan, lastScan, firstScan, lastScan, baselineCorrected);
        }

        private IEvaluatedSpectrum Evaluate(int firstScan, int lastScan, int startScan, int endScan, bool baselineCorrected)
        {
            // Clamp and TimeOf need at least one scan, so an empty raw item yields null before any
            // clamping.
            if (ScanCount == 0)
            {
                return null;
            }
            // Both ends are kept within 1..ScanCount, and last is kept no lower than first. With
            // 50 scans, 48..55 becomes 48..50 (SpectraCount 3), and 60..70 becomes 50..50.
            firstScan = Clamp(firstScan);
            lastScan = Math.Max(firstScan, Clamp(lastScan));
            IMassSpectrum average = Average(firstScan, lastScan);
            // The raw item's averaging may give no spectrum; null is then passed on to the caller.
            if (average == null)
            {
                return null;
            }
            // The averaged spectrum is not an IEvaluatedSpectrum, so WithPoints starts it as one
            // spectrum at its retention time; the next lines overwrite that with the real range.
            var spectrum = EvaluatedMassSpectrum.WithPoints(average, new DataPointList(average));
            spectrum.StartTime = TimeOf(firstScan);
            spectrum.EndTime = TimeOf(lastScan);
            spectrum.SpectraCount = lastScan - firstScan + 1;

            var settings = MsSettings;
            var correction = settings == null ? null : settings.BaselineCorrection;
            // The uncorrected spectrum is returned when correction was not asked for or the method
            // defines none.
            if (!baselineCorrected || correction == null)
            {
                return spectrum;
            }

            // Each region starts empty (last below first). A region that stays empty after the
            // mode and the clamping below is skipped.
            int leftFirst = 0, leftLast = -1, rightFirst = 0, rightLast = -1;
            switch (correction.Mode)
            {
                case MsBaselineCorrectionMode.PeakDependantSubtraction:
                    int leftBunch = correction.LeftRegionBunch.Value == null ? 0 : (int)correction.LeftRegionBunch.Value.Value;
                    int rightBunch = correction.RightRegionBunch.Value == null ? 0 : (int)correction.RightRegionBunch.Value.Value;
                    // The left region ends before whichever is earlier, the peak start or the
                    // averaged range; the right region starts after whichever is later. With
                    // startScan 90, firstScan 98 and a left bunch of 3, the left region is 87..89.
                    // With endScan 110, lastScan 102 and a right bunch of 3, the right region is
                    // 111..113. A bunch of 0 leaves that side empty.
                    leftLast = Math.Min(startScan, firstScan) - 1;
                    leftFirst = leftLast - leftBunch + 1;
                    rightFirst = Math.Max(endScan, lastScan) + 1;
                    rightLast = rightFirst + rightBunch - 1;
                    break;
                case MsBaselineCorrectionMode.FixedSubtraction:
                    // Fixed ranges are converted from times to scans; a range missing either bound
                    // stays empty.
                    ScansOf(correction.FixedFirstRange, out leftFirst, out leftLast);
                    ScansOf(correction.FixedSecondRange, out rightFirst, out rightLast);
                    break;
                default:
                    // Any other mode leaves the spectrum uncorrected.
                    return spectrum;
            }
            // Only the outer ends are clamped, so a left region ending at scan 0 (peak starting at
            // scan 1) becomes empty rather than moved.
            leftFirst = Math.Max(1, leftFirst);
            rightLast = Math.Min(ScanCount, rightLast);
            IMassSpectrum left = leftLast >= leftFirst ? Average(leftFirst, leftLast) : null;
            IMassSpectrum right = rightLast >= rightFirst ? Average(rightFirst, rightLast) : null;
            if (left == null && right == null)
            {
                return spectrum;
            }

            // settings is non-null here, because correction came from it.
            var tolerance = settings.MassTolerance;
            var backgrounds = new[] { left, right }.Where(b => b != null).ToList();
            var backgroundPoints = new DataPointList();
            var correctedPoints = new DataPointList();
            foreach (DataPoint point in spectrum)
            {
                // The background at each mass is the mean of the regions found, each read at the
                // point's mass within the tolerance. With left 30 and right 50, the background is
                // 40, so a point of 100 becomes 60.
                double background = backgrounds.Average(b => MassSpectrumUtilities.Intensity(b, point.X, tolerance));
                backgroundPoints.Add(new DataPoint(point.X, background));
                // Points that the background meets or exceeds are dropped from the corrected
                // spectrum, not kept at zero.
                if (point.Y - background > 0)
                {
                    correctedPoints.Add(new DataPoint(point.X, point.Y - background));
                }
            }

            // WithPoints copies the range times and count from the uncorrected spectrum, so the
            // corrected spectrum reports the same scans.
            var corrected = EvaluatedMassSpectrum.WithPoints(spectrum, correctedPoints);
            corrected.UncorrectedSpectrum = spectrum;
            // The background spectrum keeps a point for every mass of the uncorrected spectrum,
            // including those dropped from the result.
            corrected.BackgroundSpectrum = new RawData.Spectrum(backgroundPoints, spectrum.RetentionTime, spectrum.ScanAxis, spectrum.SignalAxis);
            if (left != null)
            {
                corrected.LeftBackgroundSubtracted = true;
                // Times come from the clamped scan numbers, so they lie within the raw data's time
                // range.
                corrected.LeftBackgroundStartTime = TimeOf(leftFirst);
                corrected.LeftBackgroundEndTime = TimeOf(leftLast);
                corrected.LeftBackgroundSpectraCount = leftLast - leftFirst + 1;
            }
            if (right != null)
            {
                corrected.RightBackgroundSubtracted = true;
                corrected.RightBackgroundStartTime = TimeOf(rightFirst);
                corrected.RightBackgroundEndTime = TimeOf(rightLast);
                corrected.RightBackgroundSpectraCount = rightLast - rightFirst + 1;
            }
            return corrected;
        }

        private IMassSpectrum Average(int firstScan, int lastScan)
        {
            // The mass options are rebuilt from the current settings on each call; the filter
            // limits which scans of the range count.
            return m_RawItem.GetAverageSpectrum(new Range<int>(firstScan, lastScan), m_Filter, GetMassOptions(), 0.0);
        }

        private MassOptions GetMassOptions()
        {
            var options = new MassOptions();
            var settings = MsSettings;
            if (settings != null)
            {
                if (settings.MassPrecision.Value != null)
                {
                    // The precision is truncated to an int.
                    options.Precision = (int)settings.MassPrecision.Value.Value;
                }
                var tolerance = settings.MassTolerance;
                // A tolerance is passed only when it is enabled and has a value; otherwise
                // MassOptions keeps its own defaults.
                if (tolerance != null && tolerance.IsEnabled && tolerance.Tolerance.Value != null)
                {
                    options.Tolerance = tolerance.Tolerance.Value.Value;
                    // MMU maps to mmu, PPM to ppm, and any other unit to amu.
                    options.ToleranceUnits = tolerance.Unit == MassToleranceUnit.MMU ? ToleranceUnits.mmu
                        : tolerance.Unit == MassToleranceUnit.PPM ? ToleranceUnits.ppm : ToleranceUnits.amu;
                }
            }
            return options;
        }

        private void ScansOf(INumericRange range, out int first, out int last)
        {
            // Defaults to an empty range (0, -1), so a range missing either bound adds no scans.
            first = 0;
            last = -1;
            if (range != null && range.MinimumValue != null && range.MaximumValue != null)
            {
                first = m_RawItem.ScanNumberAtOrAfter(range.MinimumValue.Value);
                last = m_RawItem.ScanNumberAtOrBefore(range.MaximumValue.Value);
            }
        }

        private int Clamp(int scan)
        {
            // For example, with 50 scans Clamp(0) gives 1 and Clamp(70) gives 50.
            return Math.Min(ScanCount, Math.Max(1, scan));
        }

        private double TimeOf(int scan)
        {
            // Converts the one-based scan to a list index after clamping, so any scan number maps
            // to a time.
            return m_RawItem.RetentionTimes[Clamp(scan) - 1];
        }
    }

    /// <summary>A mass spectrum with the times and scans it was evaluated from and the background it was corrected by.</summary>
    public class EvaluatedMassSpectrum : RawData.Spectrum, IEvaluatedSpectrum, IMassSpectrum
    {
        /// <summary>
        /// Takes the retention time and axes from the source; the points come from the caller.
        /// </summary>
        private EvaluatedMassSpectrum(IDataPointList points, ISpectrum source)
            : base(points, source.RetentionTime, source.ScanAxis, source.SignalAxis)
        {
        }

        /// <summary>
        /// The spectrum with other points: its time, axes, scan and evaluation (a spectrum that was not
        /// evaluated counts as one spectrum at its time).
        /// </summary>
        public static EvaluatedMassSpectrum WithPoints(IMassSpectrum source, IDataPointList points)
        {
            // Scan and IsCentroid always come from the source, whether or not the source was
            // evaluated.
            var result = new EvaluatedMassSpectrum(points, source) { Scan = source.Scan, IsCentroid = source.IsCentroid };
            var evaluated = source as IEvaluatedSpectrum;
            if (evaluated == null)
            {
                // A plain spectrum counts as one scan at its own time, with no background data.
                result.StartTime = result.EndTime = source.RetentionTime;
                result.SpectraCount = 1;
                return result;
            }
            // An evaluated source hands on its whole evaluation, including its background and
            // uncorrected spectra.
            result.StartTime = evaluated.StartTime;
            result.EndTime = evaluated.EndTime;
            result.SpectraCount = evaluated.SpectraCount;
            result.LeftBackgroundStartTime = evaluated.LeftBackgroundStartTime;
            result.LeftBackgroundEndTime = evaluated.LeftBackgroundEndTime;
            result.LeftBackgroundSpectraCount = evaluated.LeftBackgroundSpectraCount;
            result.RightBackgroundStartTime = evaluated.RightBackgroundStartTime;
            result.RightBackgroundEndTime = evaluated.RightBackgroundEndTime;
            result.RightBackgroundSpectraCount = evaluated.RightBackgroundSpectraCount;
            result.BackgroundSpectrum = evaluated.BackgroundSpectrum;
            result.UncorrectedSpectrum = evaluated.UncorrectedSpectrum;
            result.LeftBackgroundSubtracted = evaluated.LeftBackgroundSubtracted;
            result.RightBackgroundSubtracted = evaluated.RightBackgroundSubtracted;
            return result;
        }

        public Scan Scan { get; private set; }

        /// <summary>The points are centroids when those of the spectrum it was evaluated from are.</summary>
        public bool IsCentroid { get; private set; }

        public double BasePeakIntensity
        {
            // The highest intensity among the points, or 0 for a spectrum with no points.
            get { return Count == 0 ? 0 : this.Max(point => point.Y); }
        }

        public double StartTime { get; internal set; }

        public double EndTime { get; internal set; }

        public int SpectraCount { get; internal set; }

        public double? LeftBackgroundStartTime { get; internal set; }

        public double? LeftBackgroundEndTime { get; internal set; }

        public int LeftBackgroundSpectraCount { get; internal set; }

        public double? RightBackgroundStartTime { get; internal set; }

        public double? RightBackgroundEndTime { get; internal set; }

        public int RightBackgroundSpectraCount { get; internal set; }

        public ISpectrum BackgroundSpectrum { get; internal set; }

        public IEvaluatedSpectrum UncorrectedSpectrum { get; internal set; }

        public bool LeftBackgroundSubtracted { get; internal set; }

        public bool RightBackgroundSubtracted { get; internal set; }

        /// <summary>
        /// True when either side's background was subtracted.
        /// </summary>
        public bool BackgroundSubtracted
        {
            get { return LeftBackgroundSubtracted || RightBackgroundSubtracted; }
        }
    }
}
