// Stands in for the scan averaging of the vendor raw file library
// (BrimerelFisher.CommonCore.BackgroundSubtraction, not served by any registry). The average of n
// scans holds every mass that occurs in them (masses equal to 1e-4 merged) with the summed
// intensity divided by n, for the segmented data and for the centroids alike.
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.IoAdapter;

namespace BrimerelFisher.CommonCore.BackgroundSubtraction
{
    /// <summary>Tuning of the merge of high resolution scans (taken as given; this averager merges all in one pass).</summary>
    public class FtAverageOptions
    {
        public int MaxChargeDeterminations { get; set; }
        public bool MergeInParallel { get; set; }
        public int MaxScansMerged { get; set; }
        public int MergeTaskBatching { get; set; }
    }

    public interface IScanAverage
    {
        FtAverageOptions FtOptions { get; set; }

        Scan AverageSpectra(List<ScanStatistics> scans);
    }

    public static class ScanAverager
    {
        /// <summary>
        /// An averager reading the scans of the selected device of <paramref name="rawData"/>. It reads
        /// each scan once and always merges all segments, so the two tuning arguments are taken as given.
        /// </summary>
        public static IScanAverage FromFile(IRawData rawData, bool alwaysMergeSegments, int scansCached)
        {
            return new Averager(rawData);
        }

        private class Averager : IScanAverage
        {
            private readonly IRawData m_RawData;

            public Averager(IRawData rawData)
            {
                m_RawData = rawData;
                FtOptions = new FtAverageOptions();
            }

            public FtAverageOptions FtOptions { get; set; }

            /// <summary>The average of the scans; its time is the mean of their start times, its type the first scan's.</summary>
            public Scan AverageSpectra(List<ScanStatistics> scans)
            {
                var segmented = scans.Select(s => m_RawData.GetSegmentedScanFromScanNumber(s.ScanNumber, s)).ToList();
                var centroids = scans.Select(s => m_RawData.GetCentroidStream(s.ScanNumber, m_RawData.IncludeReferenceAndExceptionData)).ToList();

                var profile = Average(segmented.SelectMany(s => s.Positions.Zip(s.Intensities, (m, i) => (m, i))), scans.Count);
                var ranges = segmented.SelectMany(s => s.Ranges).ToList();
                var averageSegmented = new SegmentedScan
                {
                    Positions = profile.Select(p => p.Mass).ToArray(), Intensities = profile.Select(p => p.Intensity).ToArray(),
                    Flags = new PeakOptions[profile.Count], SegmentSizes = new[] { profile.Count },
                    Ranges = new[] { new Range(ranges.Count > 0 ? ranges.Min(r => r.Low) : 0, ranges.Count > 0 ? ranges.Max(r => r.High) : 0) },
                };

                var averageCentroids = new CentroidStream();
                if (centroids.All(c => c.Masses != null))
                {
                    var peaks = Average(centroids.SelectMany(c => c.Masses.Zip(c.Intensities, (m, i) => (m, i))), scans.Count);
                    averageCentroids = new CentroidStream
                    {
                        Length = peaks.Count, Masses = peaks.Select(p => p.Mass).ToArray(),
                        Intensities = peaks.Select(p => p.Intensity).ToArray(), Resolutions = new double[peaks.Count],
                        Noises = new double[peaks.Count], Baselines = new double[peaks.Count], Charges = new double[peaks.Count],
                        Coefficients = new double[0], Flags = new PeakOptions[peaks.Count],
                    };
                }

                var first = scans[0];
                var header = m_RawData.RunHeader;
                var stats = ScanMath.Statistics(first.ScanNumber, scans.Average(s => s.StartTime), first.ScanType, first.PacketType,
                    m_RawData.SelectedInstrument.DeviceType, new List<string>(), averageSegmented, averageCentroids.Masses != null ? averageCentroids : null);
                stats.ScanEventNumber = first.ScanEventNumber;
                return new Scan
                {
                    ScanStatistics = stats, SegmentedScan = averageSegmented, CentroidScan = averageCentroids,
                    ScanType = first.ScanType, MassResolution = header.MassResolution,
                    ToleranceUnit = header.ToleranceUnit == ToleranceUnits.mmu ? ToleranceMode.Mmu
                        : header.ToleranceUnit == ToleranceUnits.ppm ? ToleranceMode.Ppm : ToleranceMode.Amu,
                };
            }

            private static List<(double Mass, double Intensity)> Average(IEnumerable<(double Mass, double Intensity)> points, int scanCount)
            {
                return points.GroupBy(p => Math.Round(p.Mass, 4))
                    .OrderBy(g => g.Key)
                    .Select(g => (g.Key, g.Sum(p => p.Intensity) / scanCount))
                    .ToList();
            }
        }
    }
}
