using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
    /// <summary>
    /// Tangential skimming to resolve riders.
    /// </summary>
    internal class TangentialSkimming : ISkimming
    {
        #region Fields

        /// <summary>
        /// Replaced only through Estimator, so it is never null once the constructor has run.
        /// </summary>
        private TangentialBaselineEstimator m_TangentialBaselineEstimator;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the estimator for the tangential baseline.
        /// </summary>
        public TangentialBaselineEstimator Estimator
        {
            get { return m_TangentialBaselineEstimator; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_TangentialBaselineEstimator = value;
            }
        }

        /// <summary>
        /// If set to <code>true</code>, the end of the last left rider and the start of the first right rider are NOT
        /// adjusted and no additional peak type is set. RiderSkimming = Tangential sets this parameter to false whereas
        /// RiderSkimming = IntersectBaselineAlwaysTangential sets it to true.
        /// </summary>
        public bool FixUpperDelimiter { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TangentialSkimming"/> class.
        /// </summary>
        /// <param name="estimator">The estimator for the tangential baseline</param>
        /// <param name="fixUpperDelimiter">Whether the upper delimiters of the riders are kept</param>
        public TangentialSkimming(TangentialBaselineEstimator estimator, bool fixUpperDelimiter)
        {
            // Checked here as well as in the setter so that the exception names the constructor
            // parameter rather than "value".
            if (estimator == null)
            {
                throw new ArgumentNullException("estimator");
            }
            Estimator = estimator;
            FixUpperDelimiter = fixUpperDelimiter;
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Returns the baseline for the peak spanned from startIndex to endIndex.
        /// </summary>
        /// <param name="derivatives">The derivatives of a signal</param>
        /// <param name="limits">The line segment where the baseline has to stay below</param>
        /// <param name="startIndex">the start index of the peak</param>
        /// <param name="startInflectionIndex">the index of the start inflection point</param>
        /// <param name="endInflectionIndex">the index of the end inflection point</param>
        /// <param name="endIndex">the end index of the peak</param>
        /// <returns>The rider baseline spanned by the start and end point of the estimated baseline</returns>
        private RiderBaseline GetBaselineByIndex(IDerivatives derivatives, DataPointLine limits, int startIndex, int startInflectionIndex, int endInflectionIndex, int endIndex)
        {
            // The estimator takes four indices: the outer pair bounds the search and the inner
            // pair gives the inflection points; only the start and end of the result are kept.
            var baseline = Estimator.GetBaselineOfPositivePeakByIndex(derivatives, limits, startIndex, startInflectionIndex, endInflectionIndex, endIndex);

            return new RiderBaseline(baseline.StartPoint, baseline.EndPoint);
        }

        /// <summary>
        /// Uses the time of the left tangent point when one is set, otherwise falls back to the
        /// peak start, so a rider without a tangent point is skimmed from its own delimiter.
        /// </summary>
        private static double GetLeftTangentTime(Peak peak)
        {
            if (peak.LeftTangentPoint != null)
            {
                var t = peak.LeftTangentPoint.Value;
                return t.X;
            }
            return peak.StartPoint.X;
        }

        /// <summary>
        /// Uses the time of the right tangent point when one is set, otherwise falls back to the
        /// peak end.
        /// </summary>
        private static double GetRightTangentTime(Peak peak)
        {
            if (peak.RightTangentPoint != null)
            {
                var t = peak.RightTangentPoint.Value;
                return t.X;
            }
            return peak.EndPoint.X;
        }

        /// <summary>
        /// Split riders using tangential split at the baseline found on the interval covered by the main peak.
        /// </summary>
        /// <param name="derivatives">The derivatives of the signal</param>
        /// <param name="mainPeak">a main-peak</param>
        /// <param name="baseline">the estimated baseline for the main peak</param>
        /// <param name="riders">riders which shall be removed from the main peak when doing individual details checks</param>
        /// <param name="startIndex">the start of the segment of riders on which the tangential skimming shall be executed</param>
        /// <param name="endIndex">the end of the segment of riders on which the tangential skimming shall be executed</param>
        private void SkimLeftRidersTangentially(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline,
            IList<Peak> riders, int startIndex, int endIndex)
        {
            // The segment runs from startIndex to endIndex inclusive, in time order, and all of
            // its riders share one baseline.
            Peak startRider = riders[startIndex];
            Peak endRider = riders[endIndex];

            /* From: The end of the direct predecessor of the first rider or the start of the main peak
             */
            double fromX = startIndex > 0 ? riders[startIndex - 1].EndPoint.X : mainPeak.StartPoint.X;
            // The upper limit depends on FixUpperDelimiter, because that flag decides whether the
            // segment end may move past the last rider.
            double toX;

            double leftTangentX = GetLeftTangentTime(startRider);
            double rightTangentX = GetRightTangentTime(endRider);

            if (FixUpperDelimiter)
            {
                /* To: The end of the last rider
                 */
                toX = endRider.EndPoint.X;
                // With fixed delimiters the tangent search must end exactly at the rider end, so
                // the right tangent time is overwritten with that end.
                rightTangentX = toX;
            }
            else
            {
                /* To: The start of the direct successor of the last rider or the apex of the main peak
                 */
                toX = endIndex < (riders.Count - 1) ? riders[endIndex + 1].StartPoint.X : mainPeak.ApexPoint.X;
            }

            // The baseline may only use the part of the group baseline between the neighbouring
            // riders (or main peak) so that it cannot cross into them.
            var limits = baseline.GetSegmentFromXRange(fromX, toX);

            int startIndexLeftTangent = derivatives.Signal.IndexOfNearestPointAlongX(leftTangentX);

            // This recomputes the same time as leftTangentX. The two differ in the right-hand
            // method, where FixUpperDelimiter overwrites leftTangentX.
            int startInflectionIndex = derivatives.Signal.IndexOfNearestPointAlongX(GetLeftTangentTime(startRider));
            int endInflectionIndex = derivatives.Signal.IndexOfNearestPointAlongX(GetRightTangentTime(endRider));
            int endIndexRightTangent = derivatives.Signal.IndexOfNearestPointAlongX(rightTangentX);

            RiderBaseline riderBaseline = GetBaselineByIndex(derivatives, limits, startIndexLeftTangent, startInflectionIndex, endInflectionIndex, endIndexRightTangent);

            // Without fixed delimiters the segment's outer delimiters were moved by the estimator,
            // so the riders are flagged FixedEnd; with fixed delimiters no flag is added.
            SkimmingHelper.SetRiderBaselines(riders, startIndex, endIndex, riderBaseline, FixUpperDelimiter ? PeakTypes.None : PeakTypes.FixedEnd);
        }

        /// <summary>
        /// This mirrors SkimLeftRidersTangentially: here the lower delimiter (the start of the
        /// first rider) is the one that can be fixed, and the range runs from the apex of the main
        /// peak to the main peak end.
        /// </summary>
        private void SkimRightRidersTangentially(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline,
            IList<Peak> riders, int startIndex, int endIndex)
        {
            Peak startRider = riders[startIndex];
            Peak endRider = riders[endIndex];

            double leftTangentX = GetLeftTangentTime(startRider);
            double rightTangentX = GetRightTangentTime(endRider);

            double fromX;
            if (FixUpperDelimiter)
            {
                /* From: The start of the first rider
                 */
                fromX = startRider.StartPoint.X;
                // With fixed delimiters the tangent search must start exactly at the rider start,
                // so the left tangent time is overwritten with that start.
                leftTangentX = fromX;
            }
            else
            {
                /* From: The end of the direct predecessor of the first rider or the apex of the main peak
                 */
                fromX = (startIndex > 0) ? riders[startIndex - 1].EndPoint.X : mainPeak.ApexPoint.X;
            }

            /* To: The start of the direct successor of the last rider or the end of the main peak
             */
            double toX = endIndex < (riders.Count - 1) ? riders[endIndex + 1].StartPoint.X : mainPeak.EndPoint.X;

            // This clips the group baseline to the interval between the predecessor or main apex
            // and the successor or main peak end.
            var limits = baseline.GetSegmentFromXRange(fromX, toX);

            int startIndexLeftTangent = derivatives.Signal.IndexOfNearestPointAlongX(leftTangentX);

            int startInflectionIndex = derivatives.Signal.IndexOfNearestPointAlongX(GetLeftTangentTime(startRider));
            int endInflectionIndex = derivatives.Signal.IndexOfNearestPointAlongX(GetRightTangentTime(endRider));
            // This is the outer end index for the estimator. It is derived from rightTangentX,
            // which is never overwritten on this side, so it equals endInflectionIndex.
            int endInflectionIndex2 = derivatives.Signal.IndexOfNearestPointAlongX(rightTangentX);

            RiderBaseline riderBaseline = GetBaselineByIndex(derivatives, limits, startIndexLeftTangent, startInflectionIndex, endInflectionIndex, endInflectionIndex2);

            // Same flag rule as for left riders: FixedEnd only when the delimiters were allowed to
            // move.
            SkimmingHelper.SetRiderBaselines(riders, startIndex, endIndex, riderBaseline, FixUpperDelimiter ? PeakTypes.None : PeakTypes.FixedEnd);
        }

        #endregion Private Methods

        #region ISkimming Members

        /// <summary>
        /// Split left riders using a tangential split at the baseline found on the interval covered by the main peak.
        /// Riders are skimmed in segments; a new segment begins wherever a rider's start point lies above the line
        /// from its end point to the end of the last rider of the segment.
        /// </summary>
        /// <param name="derivatives">The derivatives of the signal</param>
        /// <param name="mainPeak">a main-peak</param>
        /// <param name="baseline">the estimated baseline for the main peak</param>
        /// <param name="riders">riders which shall be removed from the main peak when doing individual details checks</param>
        public void SkimLeftRiders(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline, IList<Peak> riders)
        {
            // The method walks from the rider nearest the main apex outward. endIndex is the last
            // rider of the open segment.
            int endIndex = riders.Count - 1;
            for (int i = endIndex - 1; i >= 0; i--)
            {
                Peak rider = riders[i];
                var line = new DataPointLine(rider.EndPoint, riders[endIndex].EndPoint);
                // A start point more than 1e-12 above the line from this rider's end to the
                // segment end cannot share one tangent, so the riders after i are closed as a
                // segment. The tolerance absorbs rounding error when the points are collinear.
                if (line.VerticalDistance(rider.StartPoint) > 1e-12)
                {
                    SkimLeftRidersTangentially(derivatives, mainPeak, baseline, riders, i + 1, endIndex);
                    endIndex = i;
                }
            }
            // The remaining riders, from 0 to endIndex, always form the last segment. A list with
            // a single rider gives one call with (0, 0).
            SkimLeftRidersTangentially(derivatives, mainPeak, baseline, riders, 0, endIndex);
        }

        /// <summary>
        /// Split right riders using a tangential split at the baseline found on the interval covered by the main peak.
        /// Riders are skimmed in segments; a new segment begins wherever a rider's end point lies above the line
        /// from the start of the first rider of the segment to its start point.
        /// </summary>
        /// <param name="derivatives">The derivatives of the signal</param>
        /// <param name="mainPeak">a main-peak</param>
        /// <param name="baseline">the estimated baseline for the main peak</param>
        /// <param name="riders">riders which shall be removed from the main peak when doing individual details checks</param>
        public void SkimRightRiders(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline, IList<Peak> riders)
        {
            // Segments grow outward from the main apex. startIndex is the first rider of the open
            // segment.
            int startIndex = 0;
            for (int i = 1; i < riders.Count; i++)
            {
                Peak rider = riders[i];
                var line = new DataPointLine(riders[startIndex].StartPoint, rider.StartPoint);
                // An end point above the line from the segment start to this rider's start begins
                // a new segment at i. This mirrors the left-hand test.
                if (line.VerticalDistance(rider.EndPoint) > 1e-12)
                {
                    SkimRightRidersTangentially(derivatives, mainPeak, baseline, riders, startIndex, i - 1);
                    startIndex = i;
                }
            }
            // The riders from startIndex to the end always form the last segment.
            SkimRightRidersTangentially(derivatives, mainPeak, baseline, riders, startIndex, riders.Count - 1);
        }

        /// <summary>
        /// Gets the tangential baseline of a rider spanned from the given start to the given end time.
        /// </summary>
        /// <param name="derivatives">The signal derivatives.</param>
        /// <param name="mainPeak">The main peak.</param>
        /// <param name="minTime">The earliest time considered.</param>
        /// <param name="start">The start time of the rider peak.</param>
        /// <param name="end">The end time of the rider peak.</param>
        /// <param name="maxTime">The latest time considered.</param>
        /// <returns>The rider baseline spanned by the start and end point of the estimated baseline</returns>
        public RiderBaseline GetBaseline(IDerivatives derivatives, IPeak mainPeak, double minTime, double start, double end, double maxTime)
        {
            // The range is widened outward to whole data points, so the rider times lie inside
            // [startIndex, endIndex].
            int startIndex = derivatives.Signal.IndexAtOrBefore(start);
            int endIndex = derivatives.Signal.IndexAtOrAfter(end);
            // The limit line sits at -1e12, far below any signal, so in practice it places no
            // bound on the baseline.
            var limits = new DataPointLine(minTime, -1E12, maxTime, -1E12);
            // Start and end are passed as both the outer and the inflection indices, so the
            // tangent is searched only at the given delimiters.
            var baseline = Estimator.GetBaselineOfPositivePeakByIndex(derivatives, limits, startIndex, startIndex, endIndex, endIndex);

            return new RiderBaseline(baseline.StartPoint, baseline.EndPoint);
        }

        #endregion ISkimming Members
    }
}
