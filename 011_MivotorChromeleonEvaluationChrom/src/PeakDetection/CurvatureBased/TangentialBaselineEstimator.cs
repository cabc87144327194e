using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    /// <summary>
    /// This class computes a tangential baseline for each peak independently.
    /// </summary>
    class TangentialBaselineEstimator
    {
        /// <summary>
        /// Stand in value for unknown baselines. Peaks with this background value will be paired to the peak back.
        /// </summary>
        /// <remarks>
        /// The value is selected as a compromise between the numerical accuracy limits of double precesion floating point 
        /// values (roughly ~1e+15) and the exact value of the default background signal value (e.g. 3e+34) 
        /// which is set for signal windows outside the time range of the associated peak scale.
        /// </remarks>
        public const double UnknownBaselineSignalValue = -1e+12;

        #region Properties

        /// <summary>
        /// The vertical distance between the back tangent and the peak derivative.
        /// </summary>
        public ISignal<double> LiftOff
        {
            get { return m_LiftOff; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                m_LiftOff = value;
            }
        }

        /// <summary>
        /// The vertical distance between the front tangent and the peak derivative.
        /// </summary>
        public ISignal<double> TouchDown
        {
            get { return m_TouchDown; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                m_TouchDown = value;
            }
        }

        #endregion

        #region Initial Valleys

        /// <summary>
        /// Checks if a slope or ride is intersection free in respect to given derivative type and range.
        /// </summary>
        static bool IsIntersectionFree(IDerivatives derivatives,
                                       int testIndex,
                                       int leftIndex,
                                       int rightIndex,
                                       double sign)
        {
            IDataPointList testSignal = null;
            // In Off mode every candidate is accepted without reading any signal.
            switch (Configuration.Instance.TangentialMode)
            {
                case TangentialMode.Resampled:
                    testSignal = derivatives.Signal;
                    break;
                case TangentialMode.Smooth:
                    testSignal = derivatives.Smoothed;
                    break;
                case TangentialMode.Off:
                    return true;
            }

            var segment = new DataPointLine(testSignal[leftIndex], testSignal[rightIndex]);
            double distance = segment.VerticalDistance(testSignal[testIndex]);
            // A point counts as intersection free only when it lies strictly on the sign side of
            // the chord; a point exactly on the chord is rejected.
            return distance * sign < 0;
        }

        /// <summary>
        /// Checks if the baseline has a vertical limit, e.g. because its the group-start or end tangent.
        /// </summary>
        private static bool HasVerticalLimit(DataPointLine limits)
        {
            // Any Y above -5e11 counts as a real limit; UnknownBaselineSignalValue (-1e12) falls
            // below this cut-off, so lines built from it report no vertical limit.
            return limits.End.Y > -5.0E11;
        }

        /// <summary>
        /// Finds the maximum vertical distance point between a line and datapoints of a range.
        /// </summary>
        static int GetIndexOfMaxNegativeDeviation(IDataPointList signal, int start, int end, DataPointLine line, double sign)
        {
            // Starts at positive infinity so the first point in the range always becomes the
            // initial candidate, even when every distance is positive.
            double maxDistance = double.PositiveInfinity;
            int errorIndex = start;

            for (var i = start; i <= end; i++)
            {
                double distance = sign * line.VerticalDistance(signal[i]);
                // Strict less-than keeps the earliest index when several points share the same
                // minimum distance.
                if (distance < maxDistance)
                {
                    errorIndex = i;
                    maxDistance = distance;
                }
            }
            return errorIndex;
        }

        /// <summary>
        /// Shrink the baseline range to cut off datapoints that would deviate the baseline to the noise.
        /// </summary>
        private static void ShrinkToIntersectionFreeBaseline(IDataPointList signal, double leftSign, ref int leftIndex, int leftStartIndex, int rightStartIndex, ref int rightIndex, double rightSign)
        {
            // Both ends are measured against the chord of the already expanded baseline, not
            // against the original start and end.
            var baseline = new DataPointLine(signal[leftIndex], signal[rightIndex]);
            // The left end can only move between the expanded left index and the original start
            // index, so shrinking never goes past where expansion began.
            leftIndex = GetIndexOfMaxNegativeDeviation(signal, leftIndex, leftStartIndex, baseline, leftSign);
            rightIndex = GetIndexOfMaxNegativeDeviation(signal, rightStartIndex, rightIndex, baseline, rightSign);
        }

        /// <summary>
        /// Extends a baseline towards left and right until the iteratively computed thresholds fall below a potential lift-off and touch-down value.
        /// </summary>
        /// <param name="derivatives">Derivatives of the current position.</param>
        /// <param name="limits">Limit line thats either an extended ride or a vertical paralle line</param>
        /// <param name="leftSign">The sign to distinguish peak from peak back. should be 1 for positive peaks and -1 for negative peaks</param>
        /// <param name="leftIndex">Index of the left end of the peak baseline (peak start)</param>
        /// <param name="leftThreshold">The threshold of the left lift-off</param>
        /// <param name="rightSign">The sign to distinguish peak from peak back. Should be 1 for positive peaks and -1 for negative peaks</param>
        /// <param name="rightIndex">Index of the right end of the peak baseline (peak end)</param>
        /// <param name="rightThreshold">The threshold of the right touch_down</param>
        /// <returns>A tangent as DataPointLine.</returns>
        internal static Baseline GetBaselineByIndex(IDerivatives derivatives,
                                                    DataPointLine limits,
                                                    double leftSign, int leftIndex, double leftThreshold,
                                                    double rightSign, int rightIndex, double rightThreshold)
        {
            int startIndex = leftIndex;
            int endIndex = rightIndex;

            var signal = derivatives.Signal;
            bool isFixed;
            bool hasVerticalLimit = HasVerticalLimit(limits);

            double minX = limits.Start.X;
            double maxX = limits.End.X;

            // Each pass tries to move each end by at most one point, and the loop repeats until
            // neither end moves. The chord slope is recomputed every pass because it changes
            // whenever an end is extended.
            do
            {
                isFixed = true;

                var strait = new DataPointLine(signal[leftIndex], signal[rightIndex]);
                double baselineSlope = strait.Slope;

                // expand baseline towards left
                int leftNoPeakIndex = leftIndex - 1;
                if (leftNoPeakIndex >= 0)
                {
                    double leftSlope = ComputeSlope(derivatives, leftNoPeakIndex, leftIndex);
                    // The left deviation is neighbour slope minus chord slope, and the right
                    // deviation is chord slope minus neighbour slope. With these mirrored signs, a
                    // positive value times the side sign means the signal still bends away from
                    // the chord on that side.
                    double leftDeviation = leftSlope - baselineSlope;

                    DataPoint current = signal[leftNoPeakIndex];

                    // With a vertical limit, a point is only considered while it lies strictly on
                    // the sign side of the limit line.
                    if (!hasVerticalLimit || leftSign * limits.VerticalDistance(current) > 0)
                    {
                        // extend the baseline if the point touches the threshold and is inside the bounds
                        // accept if the baseline doesn't intersect with the entire signal
                        if (leftSign * leftDeviation > leftThreshold
                            && Accuracy.GreaterOrEqual(current.X, minX)
                            && IsIntersectionFree(derivatives, leftNoPeakIndex, leftIndex, rightIndex, leftSign))
                        {
                            leftIndex = leftNoPeakIndex;
                            isFixed = false;
                        }
                    }
                }

                // expand baseline towards right
                int rightNoPeakIndex = rightIndex + 1;
                if (rightNoPeakIndex < signal.Count)
                {
                    double rightSlope = ComputeSlope(derivatives, rightIndex, rightNoPeakIndex);
                    double rightDeviation = baselineSlope - rightSlope;

                    DataPoint current = signal[rightNoPeakIndex];

                    if (!hasVerticalLimit || rightSign * limits.VerticalDistance(current) > 0)
                    {
                        if (rightSign * rightDeviation > rightThreshold
                            && Accuracy.LessOrEqual(current.X, maxX)
                            && IsIntersectionFree(derivatives, rightNoPeakIndex, leftIndex, rightIndex, rightSign))
                        {
                            rightIndex = rightNoPeakIndex;
                            isFixed = false;
                        }
                    }
                }
            }
            while (!isFixed);

            // In Resampled mode the expansion already tested each point against the raw signal, so
            // the shrink step runs only for the other modes.
            if (Configuration.Instance.TangentialMode != TangentialMode.Resampled)
            {
                ShrinkToIntersectionFreeBaseline(signal, leftSign, ref leftIndex, startIndex, endIndex, ref rightIndex, rightSign);
            }

            var start = signal[leftIndex];
            var end = signal[rightIndex];

            if (leftIndex > 0)
            {
                DataPoint baselineStart = signal[leftIndex];
                // The end is moved only when the limit line crosses or touches the segment
                // entering the baseline end, which shows up as a sign change or zero in the
                // product of the two vertical distances.
                if (baselineStart.X > limits.Start.X
                    && limits.VerticalDistance(start) * limits.VerticalDistance(signal[leftIndex - 1]) <= 0)
                {
                    var incomingLine = new DataPointLine(signal[leftIndex - 1], signal[leftIndex]);
                    var intersect = DataPointLine.Intersect(incomingLine, limits);
                    if (intersect != null)
                    {
                        start = intersect.Value;
                        // crop the baseline to the original extension
                        if (start.X < incomingLine.Start.X)
                        {
                            start = incomingLine.Start;
                        }
                        if (start.X > incomingLine.End.X)
                        {
                            start = incomingLine.End;
                        }
                    }
                }
            }

            if (rightIndex < signal.Count - 1)
            {
                // On the right the check uses the next outer point, so the end can extend up to
                // the crossing with the limit line.
                DataPoint baselineEnd = signal[rightIndex + 1];
                if (baselineEnd.X < limits.End.X
                    && limits.VerticalDistance(end) * limits.VerticalDistance(signal[rightIndex + 1]) <= 0)
                {
                    var incomingLine = new DataPointLine(signal[rightIndex], signal[rightIndex + 1]);
                    var intersect = DataPointLine.Intersect(incomingLine, limits);
                    if (intersect != null)
                    {
                        end = intersect.Value;
                        // crop the baseline to the original extension
                        if (end.X < incomingLine.Start.X)
                        {
                            end = incomingLine.Start;
                        }
                        if (end.X > incomingLine.End.X)
                        {
                            end = incomingLine.End;
                        }
                    }
                }
            }

            return new Baseline(start, end);
        }

        /// <summary>
        /// Projects points to limit line to avoid accidental detection of back-to-back peaks in non-snapped tangential peaks
        /// </summary>
        private static DataPoint ProjectOnLimitLineIfRequired(PeakDetectionResult result, BaselineType baselineType, DataPoint point, DataPointLine limits)
        {
            // The && binds tighter than ||. A Snap baseline is projected only where SnapBaseline
            // is off, while Tangential and Fronted baselines are always projected.
            bool projectionRequired = baselineType == BaselineType.Snap
                                      && !result.DetectionParameterSignals.SnapBaseline.At(point.X)
                                      || baselineType == BaselineType.Tangential
                                      || baselineType == BaselineType.Fronted;
            
            if (projectionRequired)
            {
                var y = limits.GetYOfX(point.X);
                // Projection is skipped where the limit line carries the unknown value, since
                // moving a point down to -1e12 would put it far off the signal.
                if (y > -5.0E11)
                {
                    point.Y = y;
                }
            }

            return point;
        }

        internal Baseline GetBaselineOfPositivePeakByIndex(IDerivatives derivatives, DataPointLine limits,
                                                           int startIndex, int startInflectionIndex, int endInflectionIndex, int endIndex)
        {
            var signal = derivatives.Signal;
            var ride = new DataPointLine(signal[startInflectionIndex], signal[endInflectionIndex]);
            double slope = ride.Slope;
            var der1 = derivatives.Slope;

            // set min limits of left and right point
            double leftThreshold = Math.Abs(der1[startInflectionIndex].Y - slope) * LiftOff.At(der1[startInflectionIndex].X);
            double rightThreshold = Math.Abs(slope - der1[endInflectionIndex].Y) * TouchDown.At(der1[endInflectionIndex].X);

            // Both signs are 1 because this overload handles positive peaks only.
            var baseline = GetBaselineByIndex(derivatives, limits,
                                                1,
                                                startIndex, leftThreshold,
                                                1,
                                                endIndex, rightThreshold);
            return baseline;
        }

        /// <summary>
        /// Gets a potential limit line from the retention time. This is either the max allowed int value a negative vertical line limit segment or a ride (extended from the LowCurvature baseline tangent.).
        /// </summary>
        /// <param name="pdResult">PD result structure that has to fit to the frame containing the chromatogram.</param>
        /// <param name="retentionTime">The retention time of the peak searching for a limit.</param>
        /// <param name="minTime">The retention time value of the range start. No important for single peaks. Used for skim optimization.</param>
        /// <param name="maxTime">The retention time value of the range end. No important for single peaks. Used for skim optimization.</param>
        /// <returns>Negative vertical line segment. Or a ride (extended from the LowCurvature baseline tangent.)</returns>
        public static DataPointLine GetLimitLine(PeakDetectionResult pdResult, double retentionTime, double minTime, double maxTime)
        {
            var signal = pdResult.Derivatives.Signal;
            var detection = pdResult.DetectionParameterSignals.IsDetecting;

            // limit boundaries depending on detection time boundaries
            double lowerDetectionBoundaryTime = detection.GetStartTime(retentionTime);
            minTime = Math.Max(minTime, lowerDetectionBoundaryTime);
            // The time is snapped to the first sample at or after the boundary, so the limit line
            // starts on an existing data point.
            minTime = signal[signal.IndexAtOrAfter(minTime)].X;

            double upperDetectionBoundaryTime = detection.GetNextStartTime(retentionTime);
            maxTime = Math.Min(maxTime, upperDetectionBoundaryTime);
            int maxIndex = signal.IndexAtOrBefore(maxTime);
            maxTime = signal[maxIndex].X;
            // If the last sample lies outside the detection window, the end steps back one sample.
            // This assumes an earlier sample exists.
            if (!detection.At(maxTime))
            {
                maxIndex--;
                maxTime = signal[maxIndex].X;
            }

            double lockedYvalue = pdResult.DetectionParameterSignals.LockedBaselineSignalValue.At(retentionTime);

            // some kind of hard baseline value used by PD?
            if (lockedYvalue > -5.0E11)
            {
                return new DataPointLine(minTime, lockedYvalue, maxTime, lockedYvalue);
            }

            var baseline = (Baseline)BaselineListHelper.GetBaselineAtTime(pdResult.LowCurvatureBaselines.Baselines, retentionTime);
            if (baseline != null)
            {
                // line extension
                var line = baseline.GetLineAt(retentionTime).Value;

                // The low-curvature baseline at the retention time is extended across [minTime,
                // maxTime].
                return line.GetSegmentFromXRange(minTime, maxTime);
            }

            // With neither a locked value nor a low-curvature baseline, the limit carries the
            // unknown value, and HasVerticalLimit then reports no limit.
            return new DataPointLine(minTime, UnknownBaselineSignalValue, maxTime, UnknownBaselineSignalValue);
        }

        #endregion

        #region Groups
        /// <summary>
        /// Gets the group limit time range. If the group overlaps with another group the range is limited to the 
        /// overlap time space else the range is defined by num-detector results list start and end point
        /// </summary>       
        private static void GetGroupLimitTimeRange(PeakDetectionResult result, PeakGroupList groups, int index, out double minTime, out double maxTime)
        {
            var signal = result.Derivatives.Signal;

            // get tangent limitation range times            
            minTime = signal[0].X;
            maxTime = signal[signal.Count - 1].X;

            // Neighbouring groups bound the range. The previous group's end is snapped to the
            // sample at or before it, and the next group's start to the sample at or after it.
            if (index > 0)
            {
                var previous = groups[index - 1];
                int minimumBoundaryIndex = signal.IndexAtOrBefore(previous.EndPoint.X);
                minTime = signal[minimumBoundaryIndex].X;
            }
            if (index < groups.Count - 1)
            {
                var next = groups[index + 1];
                int maximumBoundaryIndex = signal.IndexAtOrAfter(next.StartPoint.X);
                maxTime = signal[maximumBoundaryIndex].X;
            }

            // force baseline points span the group inside the limits      
            var group = groups[index];
            double groupStart = group.StartPoint.X;
            double groupEnd = group.EndPoint.X;
            // Forced points inside the range pull the bounds tight. A point at or before the group
            // start raises minTime, and a point at or after the group end lowers maxTime. When
            // several qualify, the last one in list order wins.
            foreach (double foreced in result.ForcedBaselinePoints)
            {
                double position = foreced;
                if (Accuracy.IsInRange(position, minTime, maxTime))
                {
                    if (Accuracy.LessOrEqual(position, groupStart))
                    {
                        minTime = position;
                    }

                    if (Accuracy.LessOrEqual(groupEnd, position))
                    {
                        maxTime = position;
                    }
                }
            }
        }

        /// <summary>
        /// Computes each group's baseline separately.
        /// The computed baselines are arranged and added to the baseline spectrum.
        /// </summary>
        public void SkimGroups(PeakDetectionResult result)
        {
            // container which to the baselines per group will be push
            var signal = result.Derivatives.Signal;
            var der1 = result.Derivatives.Slope;
            var groups = result.Groups;
            var stack = new List<IBaseline>();

            // create baselines for each group
            for (int index = 0; index < groups.Count; index++)
            {
                var group = groups[index];

                double minTime, maxTime;
                GetGroupLimitTimeRange(result, groups, index, out minTime, out maxTime);

                // limit the baseline line that will span from the first to the last peak apex
                var reference = result.AlgorithmVersion.Contains(CobraFix.CM7_20522_UsePeakCenterForSkimmingGroups)
                    ? GetLimitLine(result, group[0].GetCenterTime(), minTime, maxTime)
                    : GetLimitLine(result, group[0].ApexPoint.X, minTime, maxTime);

                // now find corresponding datapoint between given time indexes          
                double startTime = Math.Max(reference.Start.X, group.StartPoint.X);
                double endTime = Math.Min(reference.End.X, group.EndPoint.X);
                int startIndex = signal.IndexAtOrBefore(startTime);
                int endIndex = signal.IndexAtOrAfter(endTime);

                // set left and right limits of the tangents
                var reference1 = group.FirstMainPeak.LeftTangentPoint;
                // Without tangent points, the limit falls back to the clamped group start and end
                // times.
                double startLimitTime = reference1 == null ? startTime : reference1.Value.X;
                int startLimitIndex = signal.IndexAtOrBefore(startLimitTime);
                var reference2 = group.LastMainPeak.RightTangentPoint;
                double endLimitTime = reference2 == null ? endTime : reference2.Value.X;
                int endLimitIndex = signal.IndexAtOrAfter(endLimitTime);

                var limits = new DataPointLine(signal[startLimitIndex], signal[endLimitIndex]);
                double limitSlope = limits.Slope;

                // set min limits of left and right point
                var s = der1[startLimitIndex];
                double leftThreshold = Math.Abs(s.Y - limitSlope) * LiftOff.At(s.X);
                var e = der1[endLimitIndex];
                double rightThreshold = Math.Abs(limitSlope - e.Y) * TouchDown.At(e.X);

                double leftInSign;
                double rightInSign;
                // Under the older behaviour each side's sign is taken from how the first
                // derivative compares with the chord slope. Math.Sign can return 0, which disables
                // expansion on that side.
                if (result.AlgorithmVersion.Contains(CobraFix.CM7_12300_UsePeakGroupFlagToIdentifyNegativePeaks))
                {
                    // trust negativeness result of peak grouping 
                    leftInSign = rightInSign = group.IsNegative ? -1 : 1;
                }
                else
                {
                    // make blimbo-proof for negative peaks
                    var touchDownSegment = new DataPointLine(signal[startIndex], signal[endIndex]);
                    double tangentSlope = touchDownSegment.Slope;
                    leftInSign = Math.Sign(s.Y - tangentSlope);
                    rightInSign = Math.Sign(tangentSlope - e.Y);
                }

                var baseline = GetBaselineByIndex(
                        result.Derivatives, reference, 
                        leftInSign, startIndex, leftThreshold, 
                        rightInSign, endIndex, rightThreshold);

                // project non-snapped baselines on line          
                baseline.StartPoint = ProjectOnLimitLineIfRequired(result, group.BaselineType, baseline.StartPoint, reference);
                baseline.EndPoint = ProjectOnLimitLineIfRequired(result, group.BaselineType, baseline.EndPoint, reference);

                stack.Add(baseline);
            }

            // create limit grid and check for intersections
            var rawBaselines = BaselineListHelper.RemoveOverlaps(stack, result.Derivatives.Signal, 
                result.DetectionParameterSignals.LockedBaselineSignalValue);

            // push created finalized baselines into the spectrum
            for (int index = 0; index < groups.Count; index++)
            {
                var group = groups[index];
                var baseline = rawBaselines[index];

                group.StartPoint = baseline[0];
                group.EndPoint = baseline[1];
            }
        }
        #endregion

        public static double ComputeSlope(IDerivatives derivatives, int fdIndex, int slopeIndex)
        {
            // The finite-difference slope uses the smoothed points fdIndex and fdIndex+1. It
            // returns 0 when fdIndex is out of range or the two X values coincide. Otherwise the
            // precomputed slope at slopeIndex is used.
            if (Configuration.Instance.UseFiniteDifferenceSlopeInSkimming && !(derivatives is InteractiveDerivatives))
            {
                var signal = derivatives.Smoothed;
                double slope = 0.0;

                if (fdIndex >= 0 && fdIndex < signal.Count - 1)
                {
                    var p1 = signal[fdIndex];
                    var p2 = signal[fdIndex + 1];
                    if (!Accuracy.EpsilonEquals(p2.X, p1.X))
                    {
                        slope = (p2.Y - p1.Y) / (p2.X - p1.X);
                    }
                }

                return slope;
            }

            return derivatives.Slope[slopeIndex].Y;
        }

        /// <summary>
        /// Both factors default to 0, which gives zero thresholds until they are set.
        /// </summary>
        private ISignal<double> m_LiftOff = new StepSignal<double>(0.0);
        private ISignal<double> m_TouchDown = new StepSignal<double>(0.0);
    }
}
