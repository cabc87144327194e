/*
 * Moves the points of a chromatogram model onto the sample points of a signal. Align first snaps
 * each peak's start and end to the nearest signal point and widens any rider baseline to cover the
 * peak. It then moves each baseline point to the nearest signal time while keeping the point's own
 * value. With ZeroWidthPeaksRemovalEnabled, peaks whose ends coincide are then dropped, and
 * baselines are rebuilt without zero- or negative-width segments. The IsAligned members test the
 * same conditions without changing anything.
 */
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    class ChromatogramSignalAligner
    {
        // This must always be less than the minimum sampling frequency supported in Chromeleon.
        private const double SanityEpsilon = 1.0/60.0;

        public ChromatogramSignalAligner(IDataPointList signal)
        {
            Signal = signal;
        }

        public IDataPointList Signal { get; private set; }

        public bool SnapVerticallyEnabled { get; set; }

        public bool ZeroWidthPeaksRemovalEnabled { get; set; }

        /// <summary>
        /// Takes both X and Y from the nearest signal sample, so a peak boundary lands exactly on
        /// the signal curve.
        /// </summary>
        DataPoint GetAlignedPoint(DataPoint point)
        {
            var signalIndex = DataPointListUtilities.IndexOfNearestPointAlongX(Signal, point.X);

            DataPoint alignedPoint = Signal[signalIndex];

            return alignedPoint;
        }

        /// <summary>
        /// Keeps the baseline's own Y and moves only X to the nearest sample time. With
        /// SnapVerticallyEnabled, a Y that Accuracy treats as equal to the sample's Y is replaced
        /// by it. For example, a point (2.03, 10.0000001) near sample (2.0, 10.0) becomes (2.0,
        /// 10.0) instead of (2.0, 10.0000001).
        /// </summary>
        DataPoint GetYFixedAlignedPoint(DataPoint point)
        {
            var signalIndex = DataPointListUtilities.IndexOfNearestPointAlongX(Signal, point.X);

            DataPoint signalPoint = Signal[signalIndex];

            double x = signalPoint.X;
            double y = point.Y;

            if (SnapVerticallyEnabled && Accuracy.EpsilonEquals(y, signalPoint.Y))
            {
                y = signalPoint.Y;
            }

            var alignedPoint = new DataPoint(x, y);

            return alignedPoint;
        }

        /// <summary>
        /// Aligns the chromatogram signal points.
        /// </summary>
        /// <param name="model">The chromatogram model.</param>
        public void Align(ChromatogramModel model)
        {
            // A null signal or model makes the call do nothing.
            if (Signal != null
                && model != null)
            {
                AlignAllPeaks(model.Peaks);
                AlignAllBaselines(model.Baselines);

                if (ZeroWidthPeaksRemovalEnabled)
                {
                    RemoveZeroWidthElements(model);
                }
            }
        }

        void AlignAllPeaks(IEnumerable<IPeak> peaks)
        {
            // The foreach casts each item to Peak, so any other IPeak implementation throws
            // InvalidCastException here; the baseline loop below casts to Baseline the same way.
            foreach (Peak peak in peaks)
            {
                Align(peak);
            }
        }

        void AlignAllBaselines(IEnumerable<IBaseline> baselines)
        {
            foreach (Baseline baseline in baselines)
            {
                Align(baseline);
            }
        }

        static void RemoveZeroWidthElements(ChromatogramModel model)
        {
            RemoveZeroWidthPeaks(model.Peaks);
            RemoveZeroWidthBaselines(model.Baselines);
        }

        /// <summary>
        /// Uses Accuracy.EpsilonEquals, so a peak counts as zero width when its ends fall within
        /// that tolerance, not only when they are exactly equal.
        /// </summary>
        static void RemoveZeroWidthPeaks(PeakList peaks)
        {
            var validPeaks = peaks.Where(p => !Accuracy.EpsilonEquals(p.StartPoint.X, p.EndPoint.X)).ToList();

            peaks.ReplaceItems(validPeaks);
        }

        static void RemoveZeroWidthBaselines(BaselineList baselines)
        {
            var validBaselines = new List<IBaseline>();

            foreach (Baseline baseline in baselines)
            {
                // A baseline whose points all share one time, or that has fewer than two points,
                // rebuilds as empty and is dropped. Surviving baselines are replaced by the
                // rebuilt copy, not kept as the original object.
                var baselineWithoutEmptySegments = baseline.CreateWithoutEmptySegments();

                if (baselineWithoutEmptySegments.Count > 0)
                {
                    validBaselines.Add(baselineWithoutEmptySegments);
                }
            }

            baselines.ReplaceItems(validBaselines);
        }

        /// <summary>
        /// When both ends are nearest the same sample, they coincide after snapping; the optional
        /// zero-width removal deals with such peaks.
        /// </summary>
        void Align(Peak peak)
        {
            peak.StartPoint = GetAlignedPoint(peak.StartPoint);
            peak.EndPoint = GetAlignedPoint(peak.EndPoint);

            GrowRiderBaselineToPeakRangeIfSmaller(peak);
        }

        /// <summary>
        /// Only extends the rider baseline, never shrinks it. If the peak starts earlier, the rider
        /// start becomes the peak start; if the rider ends earlier, its end becomes the peak end. A
        /// rider from 2.0 to 3.0 on a peak from 1.5 to 3.0 becomes 1.5 to 3.0. The cast throws for
        /// a rider of another type.
        /// </summary>
        static void GrowRiderBaselineToPeakRangeIfSmaller(IPeak peak)
        {
            var riderBaseline = (RiderBaseline) peak.RiderBaseline;

            if (riderBaseline != null)
            {
                if (!Accuracy.GreaterOrEqual(peak.StartPoint.X, riderBaseline.StartPoint.X))
                {
                    riderBaseline.StartPoint = peak.StartPoint;
                }

                if (!Accuracy.GreaterOrEqual(riderBaseline.EndPoint.X, peak.EndPoint.X))
                {
                    riderBaseline.EndPoint = peak.EndPoint;
                }
            }
        }

        void Align(Baseline baseline)
        {
            for (int i = 0; i < baseline.Count; i++)
            {
                var alignedPoint = GetYFixedAlignedPoint(baseline[i]);
                baseline[i] = alignedPoint;
            }
        }

        public static void Align(IDataPointList signal, ChromatogramModel chromatogramModel)
        {
            var aligner = new ChromatogramSignalAligner(signal);
            aligner.Align(chromatogramModel);
        }

        /// <summary>
        /// A missing point counts as aligned. Otherwise both X and Y must match the nearest sample,
        /// which is what GetAlignedPoint's snapping produces.
        /// </summary>
        bool IsSignalDataPoint(DataPoint? point)
        {
            var isAligned = true;

            if (point.HasValue)
            {
                var dataPoint = GetAlignedPoint(point.Value);

                isAligned = Accuracy.EpsilonEquals(point.Value.X, dataPoint.X)
                    && Accuracy.EpsilonEquals(point.Value.Y, dataPoint.Y);
            }

            return isAligned;
        }

        /// <summary>
        /// Baseline points are checked on X only, matching GetYFixedAlignedPoint, which keeps the
        /// original Y.
        /// </summary>
        bool HasSignalXCoordinate(DataPoint point)
        {
            var alignedPoint = GetAlignedPoint(point);

            return Accuracy.EpsilonEquals(point.X, alignedPoint.X);
        }

        bool IsAligned(IPeak peak)
        {
            return IsSignalDataPoint(peak.StartPoint)
                && IsSignalDataPoint(peak.EndPoint);
        }

        bool IsAligned(IEnumerable<DataPoint> baseline)
        {
            return baseline.All(p => HasSignalXCoordinate(p));
        }

        bool IsAligned(ChromatogramModel chromatogramModel)
        {
            var isAligned = true;

            // Without a signal or a model nothing can be checked, so the result is true.
            if (Signal != null && chromatogramModel != null)
            {
                isAligned = chromatogramModel.Peaks.All(peak => IsAligned(peak))
                    && chromatogramModel.Baselines.All(baseline => IsAligned(baseline));
            }

            return isAligned;
        }

        public static bool IsAligned(IDataPointList signal, ChromatogramModel chromatogramModel)
        {
            var aligner = new ChromatogramSignalAligner(signal);
            return aligner.IsAligned(chromatogramModel);
        }
    }
}
