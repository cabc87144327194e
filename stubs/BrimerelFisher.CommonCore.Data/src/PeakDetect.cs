// Stands in for the peak detection (ICIS and Genesis integrators) of the vendor library
// BrimerelFisher.CommonCore (not served by any registry), which the chromatogram evaluation (011) runs
// for MS traces. Only the types and members the callers name. The integrators here are this stand-in's
// own simple detection, not the vendor's algorithms: peaks are local maxima that stand out of the noise
// by the settings' factor, bounded where the signal returns to the baseline or at the valley to the next
// peak; the baseline of a cluster of touching peaks runs straight between its outer bounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;

namespace BrimerelFisher.CommonCore.Data.Business
{
    /// <summary>The points of a chromatogram trace: times, intensities and (MS) scan numbers.</summary>
    public class ChromatogramSignal
    {
        public double[] SignalTimes { get; set; }

        public double[] SignalIntensities { get; set; }

        /// <summary>The scan number of each point; null for traces without scans.</summary>
        public int[] SignalScans { get; set; }
    }

    /// <summary>A trace an integrator detects peaks in.</summary>
    public class Signal
    {
        private Signal(double[] times, double[] intensities, int[] scans)
        {
            Times = times;
            Intensities = intensities;
            Scans = scans;
        }

        public double[] Times { get; private set; }

        public double[] Intensities { get; private set; }

        public int[] Scans { get; private set; }

        public static Signal FromChromatogramSignal(ChromatogramSignal signal)
        {
            if (signal == null)
            {
                throw new ArgumentNullException("signal");
            }
            var times = signal.SignalTimes ?? new double[0];
            var intensities = signal.SignalIntensities ?? new double[0];
            if (times.Length != intensities.Length)
            {
                throw new ArgumentException("The signal has not as many times as intensities.", "signal");
            }
            return new Signal(times, intensities, signal.SignalScans);
        }
    }
}

namespace BrimerelFisher.CommonCore.PeakDetect
{
    public enum IcisNoiseType
    {
        Standard,
        Symmetric,
    }

    public class IcisSettings
    {
        public int AreaNoiseFactor { get; set; }
        public int AreaScanWindow { get; set; }
        public int AreaTailExtension { get; set; }
        public int BaselineWindow { get; set; }
        public bool CalculateNoiseAsRms { get; set; }
        public bool ConstrainPeakWidth { get; set; }
        public int MinimumPeakWidth { get; set; }
        public int MultipletResolution { get; set; }
        public IcisNoiseType NoiseMethod { get; set; }
        public double PeakHeightPercentage { get; set; }
        public int PeakNoiseFactor { get; set; }
        public double TailingFactor { get; set; }
    }

    public class GenesisSettings
    {
        public double BaselineNoiseRejectionFactor { get; set; }
        public double BaselineNoiseTolerance { get; set; }
        public bool CalculateNoiseAsRms { get; set; }
        public bool ConstrainPeak { get; set; }
        public double ExpectedPeakWidth { get; set; }
        public int MinScansInBaseline { get; set; }
        public double PeakHeightPercent { get; set; }
        public double PeakSignalToNoiseRatioCutoff { get; set; }
        public double RisePercent { get; set; }
        public double SignalToNoiseThreshold { get; set; }
        public double TailingFactor { get; set; }
        public double ValleyDepth { get; set; }
        public bool ValleyDetection { get; set; }
    }

    /// <summary>A bound of a peak: its time, the baseline there and the signal's height above it.</summary>
    public class PeakPoint
    {
        public double RetentionTime { get; set; }

        public double BaselineHeight { get; set; }

        public double HeightAboveBaseline { get; set; }
    }

    public class Peak
    {
        public PeakPoint Left { get; set; }

        public PeakPoint Apex { get; set; }

        public PeakPoint Right { get; set; }
    }

    public class ItemCollection<T> : IEnumerable<T>
    {
        private readonly List<T> m_Items;

        public ItemCollection(IEnumerable<T> items)
        {
            m_Items = new List<T>(items);
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public T this[int index]
        {
            get { return m_Items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Detects the peaks of a signal.</summary>
    public abstract class Integrator
    {
        /// <summary>How far (noise units) a peak's apex must rise above the baseline.</summary>
        protected abstract double ThresholdFactor { get; }

        protected abstract bool NoiseAsRms { get; }

        /// <summary>The fewest points a peak spans.</summary>
        protected abstract int MinimumPoints { get; }

        /// <summary>The smallest apex height (percent of the highest peak) a peak keeps.</summary>
        protected abstract double MinimumHeightPercent { get; }

        public ItemCollection<Peak> DetectPeaks(Signal signal)
        {
            if (signal == null)
            {
                throw new ArgumentNullException("signal");
            }
            double[] t = signal.Times;
            double[] y = signal.Intensities;
            var peaks = new List<Peak>();
            int n = y.Length;
            if (n < 3)
            {
                return new ItemCollection<Peak>(peaks);
            }

            double noise = EstimateNoise(y);
            double threshold = Math.Max(ThresholdFactor, 1) * noise;
            int i = 1;
            while (i < n - 1)
            {
                // A cluster starts where the signal leaves the baseline level of the point before it.
                if (y[i] - y[i - 1] <= threshold / 4 && !(y[i] > y[i - 1] && y[i] >= y[i + 1] && y[i] - Min(y, Math.Max(0, i - MinimumPoints * 4), i) > threshold))
                {
                    i++;
                    continue;
                }
                int start = i - 1;
                int end = start + 1;
                // The cluster ends where the signal comes back to (within the noise of) its start level or the trace ends.
                while (end < n - 1 && !(Math.Abs(y[end] - y[start]) <= threshold / 2 && y[end] <= y[end - 1] && y[end] <= y[end + 1]))
                {
                    end++;
                }
                AddClusterPeaks(t, y, start, end, threshold, peaks);
                i = end + 1;
            }

            double highest = peaks.Count == 0 ? 0 : peaks.Max(p => p.Apex.HeightAboveBaseline);
            var kept = peaks.Where(p => p.Apex.HeightAboveBaseline >= highest * MinimumHeightPercent / 100).ToList();
            return new ItemCollection<Peak>(kept);
        }

        private void AddClusterPeaks(double[] t, double[] y, int start, int end, double threshold, List<Peak> peaks)
        {
            Func<int, double> baseline = k => y[start] + (y[end] - y[start]) * (t[k] - t[start]) / (t[end] - t[start]);
            int left = start;
            int apex = -1;
            for (int k = start + 1; k <= end; k++)
            {
                if (apex < 0 || y[k] - baseline(k) > y[apex] - baseline(apex))
                {
                    apex = k;
                }
                bool valley = k < end && y[k] <= y[k - 1] && y[k] < y[k + 1]
                    && y[apex] - y[k] > threshold && Max(y, k + 1, end) - y[k] > threshold;
                if (valley || k == end)
                {
                    if (y[apex] - baseline(apex) > threshold && k - left + 1 >= MinimumPoints)
                    {
                        peaks.Add(new Peak
                        {
                            Left = Point(t, y, left, baseline),
                            Apex = Point(t, y, apex, baseline),
                            Right = Point(t, y, k, baseline),
                        });
                    }
                    left = k;
                    apex = -1;
                }
            }
        }

        private static PeakPoint Point(double[] t, double[] y, int index, Func<int, double> baseline)
        {
            double level = baseline(index);
            return new PeakPoint { RetentionTime = t[index], BaselineHeight = level, HeightAboveBaseline = y[index] - level };
        }

        /// <summary>The noise of the trace from its point-to-point differences: their RMS, or five times it (peak to peak).</summary>
        private double EstimateNoise(double[] y)
        {
            var differences = new List<double>();
            for (int k = 1; k < y.Length; k++)
            {
                differences.Add(Math.Abs(y[k] - y[k - 1]));
            }
            differences.Sort();
            // The lower half of the differences is taken as the baseline's noise, peaks excluded.
            var quiet = differences.Take(Math.Max(1, differences.Count / 2)).ToList();
            double rms = Math.Sqrt(quiet.Sum(d => d * d) / quiet.Count / 2);
            if (rms == 0)
            {
                rms = Math.Max(1e-12, (y.Max() - y.Min()) * 1e-6);
            }
            return NoiseAsRms ? rms : 5 * rms;
        }

        private static double Min(double[] y, int from, int to)
        {
            double result = double.PositiveInfinity;
            for (int k = from; k <= to; k++)
            {
                result = Math.Min(result, y[k]);
            }
            return result;
        }

        private static double Max(double[] y, int from, int to)
        {
            double result = double.NegativeInfinity;
            for (int k = from; k <= to; k++)
            {
                result = Math.Max(result, y[k]);
            }
            return result;
        }
    }

    /// <summary>The ICIS integrator: a peak stands out of the noise by the peak noise factor.</summary>
    public class ICIS : Integrator
    {
        private readonly IcisSettings m_Settings;

        public ICIS(IcisSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            m_Settings = settings;
        }

        protected override double ThresholdFactor
        {
            get { return m_Settings.PeakNoiseFactor; }
        }

        protected override bool NoiseAsRms
        {
            get { return m_Settings.CalculateNoiseAsRms; }
        }

        protected override int MinimumPoints
        {
            get { return Math.Max(3, m_Settings.MinimumPeakWidth); }
        }

        protected override double MinimumHeightPercent
        {
            get { return m_Settings.PeakHeightPercentage; }
        }
    }

    /// <summary>The Genesis integrator: a peak stands out of the noise by the signal-to-noise threshold.</summary>
    public class Genesis : Integrator
    {
        private readonly GenesisSettings m_Settings;

        public Genesis(GenesisSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            m_Settings = settings;
        }

        protected override double ThresholdFactor
        {
            get { return m_Settings.SignalToNoiseThreshold; }
        }

        protected override bool NoiseAsRms
        {
            get { return m_Settings.CalculateNoiseAsRms; }
        }

        protected override int MinimumPoints
        {
            get { return Math.Max(3, m_Settings.MinScansInBaseline); }
        }

        protected override double MinimumHeightPercent
        {
            get { return m_Settings.PeakHeightPercent; }
        }
    }
}
