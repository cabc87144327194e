using System;
using System.Collections.Generic;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// One scan of an MS raw file as a mass spectrum: its centroid peaks where the scan has them, else its
    /// profile points, over the scan's mass range at the scan's start time.
    /// </summary>
    internal class MSScanWrapper : Spectrum, IMassSpectrum
    {
        public MSScanWrapper(Scan scan)
            : base(PointsOf(scan),
                   scan.ScanStatistics != null ? scan.ScanStatistics.StartTime : 0,
                   new Axis(scan.ScanStatistics != null ? scan.ScanStatistics.LowMass : 0,
                            scan.ScanStatistics != null ? scan.ScanStatistics.HighMass : 0,
                            PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Dalton),
                            RawData.Properties.Resources.MSScanAxisQuantity),
                   new Axis(PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Counts),
                            RawData.Properties.Resources.MSSignalAxisQuantity))
        {
            Scan = scan;
        }

        /// <summary>The scan as the raw file library gives it.</summary>
        public Scan Scan { get; private set; }

        /// <summary>The points are the scan's centroid peaks where it has them, or a scan acquired as centroids.</summary>
        public bool IsCentroid
        {
            get { return Scan.HasCentroidStream || (Scan.ScanStatistics != null && Scan.ScanStatistics.IsCentroidScan); }
        }

        /// <summary>The base peak intensity of the scan statistics, else the highest point.</summary>
        public double BasePeakIntensity
        {
            get
            {
                if (Scan.ScanStatistics != null)
                {
                    return Scan.ScanStatistics.BasePeakIntensity;
                }
                double max = 0;
                foreach (DataPoint point in this)
                {
                    max = Math.Max(max, point.Y);
                }
                return max;
            }
        }

        private static IDataPointList PointsOf(Scan scan)
        {
            var points = new List<DataPoint>();
            CentroidStream centroids = scan.CentroidScan;
            if (centroids != null && centroids.Masses != null && centroids.Masses.Length > 0)
            {
                for (int i = 0; i < centroids.Masses.Length; i++)
                {
                    points.Add(new DataPoint(centroids.Masses[i], centroids.Intensities[i]));
                }
            }
            else if (scan.SegmentedScan != null && scan.SegmentedScan.Positions != null)
            {
                for (int i = 0; i < scan.SegmentedScan.Positions.Length; i++)
                {
                    points.Add(new DataPoint(scan.SegmentedScan.Positions[i], scan.SegmentedScan.Intensities[i]));
                }
            }
            return new SpectrumPointList(points);
        }
    }
}
