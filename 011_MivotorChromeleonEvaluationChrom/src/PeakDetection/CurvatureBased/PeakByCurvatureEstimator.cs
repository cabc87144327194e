/*
 * Finds chromatogram peaks in the curvature trace held in a PeakDetectionResult. Detect scans the
 * curvature list for points whose magnitude exceeds the threshold while detection is on. It grows
 * each such point outward into a region until the curvature changes sign, a forced baseline time
 * is reached or detection switches off. Each region becomes a PeakEstimation, and the estimations
 * may be capped by curvature size. Where any negative-peak mode is on, touching estimations
 * compete and the weightier one suppresses its neighbours. The remaining estimations are turned
 * into Peak objects read from the signal list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.RawData;
using DataPoint = Mivotor.Chromeleon.RawData.DataPoint;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    internal class PeakByCurvatureEstimator
    {
        /// <summary>
        /// Walks from startIndex one step at a time toward endIndex and returns the last index of
        /// the run; equal indices give direction 0, which returns startIndex with isInflectionPoint
        /// false. The walk stops before the first point whose curvature sign is opposite to the
        /// start's (an inflection point), before a point outside the time window or where detection
        /// is off, or at the clamped end index. A start curvature of exactly zero never yields a
        /// sign change, since the product stays zero.
        /// </summary>
        private static int SearchInflectionPointOrForcedBaselinePoint(PeakDetectionResult pdResult, IDataPointList points, int startIndex, int endIndex, out bool isInflectionPoint)
        {
            int direction = Math.Sign(endIndex - startIndex);
            int result = startIndex;

            if (direction != 0)
            {
                DataPoint startPoint = points[startIndex];

                double signalTime = startPoint.X;
                double endTime = points[endIndex].X;
                double min = Math.Min(signalTime, endTime);
                double max = Math.Max(signalTime, endTime);

                // Each forced baseline time inside the window pulls the far edge in, so the window
                // ends at the forced time nearest the start in the walking direction, whatever
                // order the times come in. Example: start 2.0, end 5.0 and forced times 4.0 then
                // 3.0 set max to 4.0, then 3.0.
                foreach (double forcedPoint in pdResult.ForcedBaselinePoints)
                {
                    double time = forcedPoint;
                    if (Accuracy.IsInRange(time, min, max))
                    {
                        if (direction > 0)
                        {
                            max = time;
                        }
                        else
                        {
                            min = time;
                        }
                    }
                }

                int n = points.Count - 1;
                // One step past endIndex, clamped to the list bounds; with the 0 or Count - 1 the
                // caller passes, this is endIndex itself. Reaching it ends the loop without a sign
                // test on that point, so it is returned as a non-inflection boundary.
                int finalIndex = Math.Max(0, Math.Min(n, endIndex + direction));

                StepSignal<bool> detectionIsOn = pdResult.DetectionParameterSignals.IsDetecting;

                DataPoint currentPoint = points[result];
                // The reference sign is taken once, from the start point, and every later point is
                // compared against it.
                double currentY = currentPoint.Y;

                while (result != finalIndex)
                {
                    // The test runs on the point just stepped onto, so result - direction is the
                    // last point that still shares the start's sign.
                    if (currentY * currentPoint.Y < 0)
                    {
                        isInflectionPoint = true;
                        return result - direction;
                    }

                    result = result + direction;
                    currentPoint = points[result];
                    // Leaving the window, which forced baseline times may have shrunk, or entering
                    // a span where detection is off ends the region at the previous point.
                    if (!Accuracy.IsInRange(currentPoint.X, min, max) || !detectionIsOn.At(currentPoint.X))
                    {
                        isInflectionPoint = false;
                        return result - direction;
                    }
                }
            }

            isInflectionPoint = false;
            return result;
        }

        private static List<PeakEstimation> BuildInitialPeakEstimations(PeakDetectionResult pdResult)
        {
            List<PeakEstimation> peakEstimations = new List<PeakEstimation>();

            IDataPointList sourceList = pdResult.Derivatives.Signal;
            IDataPointList curvatures = pdResult.Derivatives.Curvature;

            StepSignal<bool> detectionParameterEnabled = pdResult.DetectionParameterSignals.IsDetecting;
            ISignal<DetectNegativePeaks> detectNegativePeaks = pdResult.DetectionParameterSignals.DetectNegativePeaksMode;
            ISignal<double> peakDetectionThreshold = pdResult.DetectionParameterSignals.PeakDetectionThreshold;

            int nextCounter;
            // nextCounter lets a found region move the scan to just past its end, so regions never
            // overlap and estimations come out in ascending index order.
            for (int i = 0, n = curvatures.Count - 1; i <= n; i = nextCounter)
            {
                nextCounter = i + 1;

                DataPoint currentPoint = curvatures[i];

                double t = currentPoint.X;

                double threshold = peakDetectionThreshold.At(t); 
                DetectNegativePeaks detectNegative = detectNegativePeaks.At(t);

                bool currentIsNegative = currentPoint.Y < 0;
                // Positive curvature is a candidate only while negative-peak detection is on at t;
                // negative curvature is a candidate in any mode.
                bool currentIsPositive = detectNegative != DetectNegativePeaks.Off && currentPoint.Y > 0;

                // Points whose magnitude is at or below the threshold, or where detection is off,
                // are passed over one at a time.
                if (detectionParameterEnabled.At(t) && Math.Abs(currentPoint.Y) > threshold)
                {
                    if (detectNegative != DetectNegativePeaks.Off || currentIsNegative)
                    {
                        if (currentIsNegative || currentIsPositive)
                        {
                            bool startIsInflectionPoint;
                            // Both searches start at i and run toward the list ends, so the region
                            // is bounded only by sign changes, forced baseline times and detection
                            // state.
                            int startIndex = SearchInflectionPointOrForcedBaselinePoint(pdResult, curvatures, i, 0, out startIsInflectionPoint);

                            bool endIsInflectionPoint;
                            int finalIndex = SearchInflectionPointOrForcedBaselinePoint(pdResult, curvatures, i, n, out endIsInflectionPoint);

                            // A one-point region yields no estimation, but the scan still jumps
                            // past it.
                            if (startIndex != finalIndex)
                            {
                                PeakEstimation estimation = new PeakEstimation();

                                // Positive curvature marks a dip, so the apex is the curvature
                                // maximum and the extremal signal point the signal minimum; for
                                // negative curvature it is the reverse. The same index span is
                                // searched in both lists.
                                if (currentIsPositive)
                                {
                                    estimation.ApexIndex = curvatures.GetIndexOfMaximumInIndexRange(startIndex, finalIndex);
                                    estimation.ExtremalSignalIndex = sourceList.GetIndexOfMinimumInIndexRange(startIndex, finalIndex);
                                }
                                else
                                {
                                    estimation.ApexIndex = curvatures.GetIndexOfMinimumInIndexRange(startIndex, finalIndex);
                                    estimation.ExtremalSignalIndex = sourceList.GetIndexOfMaximumInIndexRange(startIndex, finalIndex);
                                }

                                estimation.Curvature = curvatures[estimation.ApexIndex].Y;
                                estimation.StartIndex = startIndex;
                                estimation.StartIsInflectionPoint = startIsInflectionPoint;
                                estimation.EndIndex = finalIndex;
                                estimation.EndIsInflectionPoint = endIsInflectionPoint;
                                estimation.IsInDetectNegativePeaksArea = detectNegative != DetectNegativePeaks.Off;

                                peakEstimations.Add(estimation);
                            }

                            nextCounter = finalIndex + 1;
                        }
                    }
                }
            }

            // The cap applies only when the algorithm version includes this fix, and the limit
            // comes from the global configuration.
            if (pdResult.AlgorithmVersion.Contains(CobraFix.LimitNumberOfPeaks))
            {
                int count = Configuration.Instance.MaximumPeakCount;
                return LimitNumberOfPeaks(peakEstimations, count);
            }

            return peakEstimations;
        }

        /// <summary>
        /// Keeps the count estimations with the largest absolute curvature, in their original
        /// order. A negative count disables the cap, and count 0 empties the list.
        /// OrderByDescending is stable, so among equal curvatures the earlier estimations stay.
        /// Example: curvatures -5, -1, -3 with count 2 keep -5 and -3.
        /// </summary>
        private static List<PeakEstimation> LimitNumberOfPeaks(List<PeakEstimation> peaks, int count)
        {
            List<PeakEstimation> result = peaks;
            if (count >= 0 && peaks.Count > count)
            {
                IEnumerable<PeakEstimation> largestPeaks = peaks.OrderByDescending(p => Math.Abs(p.Curvature)).Take(count);
                HashSet<PeakEstimation> largestPeaksSet = new HashSet<PeakEstimation>(largestPeaks);
                result = peaks.Where(p => largestPeaksSet.Contains(p)).ToList();
            }
            return result;
        }

        /// <summary>
        /// Greedy selection visits wrappers by descending |WeightedPeakSign|, and each accepted one
        /// marks its touching neighbours as ignored. Ignored wrappers never suppress others, so in
        /// a chain A-B-C, a strongest B removes A and C. If A and C both outrank B, both stay and B
        /// drops. The survivors are reordered by apex index.
        /// </summary>
        private static List<PeakEstimation> ResolveNegativePositivePeakConflicts(PeakDetectionResult pdResult, List<PeakEstimation> peakEstimations)
        {
            HashSet<PeakEstimation> goodPeaks = new HashSet<PeakEstimation>();

            IEnumerable<PeakEstimationWrapper> wrappers = CreateWrappers(pdResult, peakEstimations);

            foreach (PeakEstimationWrapper wrapper in wrappers.OrderByDescending(p => Math.Abs(p.WeightedPeakSign)))
            {
                if (!wrapper.Ignored)
                {
                    // A negative estimation outside a negative-peak area is dropped without
                    // suppressing its neighbours.
                    if (!wrapper.IsNegative || wrapper.IsInDetectNegativePeaksArea)
                    {
                        goodPeaks.Add(wrapper.PeakEstimation);
                        wrapper.IgnorePreviousIfAny();
                        wrapper.IgnoreNextIfAny();
                    }
                }
            }

            return goodPeaks.OrderBy(p => p.ApexIndex).ToList();
        }

        /// <summary>
        /// Links each estimation to its predecessor when they touch, that is, when its start index
        /// is at most one past the previous end index. Example: a previous EndIndex of 40 links a
        /// StartIndex of 41, but not one of 42.
        /// </summary>
        private static IEnumerable<PeakEstimationWrapper> CreateWrappers(PeakDetectionResult pdResult, IList<PeakEstimation> peakEstimations)
        {
            List<PeakEstimationWrapper> result = new List<PeakEstimationWrapper>(peakEstimations.Count);

            for (int i = 0; i < peakEstimations.Count; i++)
            {
                PeakEstimation current = peakEstimations[i];
                double weightedPeakSign = ComputedWeightedPeakSign(pdResult, current);

                PeakEstimationWrapper wrapper = new PeakEstimationWrapper(current, weightedPeakSign);
                result.Add(wrapper);

                if (i >= 1)
                {
                    PeakEstimation previous = peakEstimations[i - 1];
                    bool areIsolated = current.StartIndex - previous.EndIndex <= 1;

                    if (areIsolated)
                    {
                        PeakEstimationWrapper previousWrapper = result[i - 1];
                        previousWrapper.Next = wrapper;
                        wrapper.Previous = previousWrapper;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gives the conflict weight; the caller only ever uses its absolute value.
        /// </summary>
        private static double ComputedWeightedPeakSign(PeakDetectionResult pdResult, PeakEstimation current)
        {
            var sourceList = pdResult.Derivatives.Signal;

            // With this fix, an estimation in a negative-peak area weighs the signal at its
            // extremal point minus the signal where the current negative-peak mode segment starts.
            // Example: 5.0 minus 2.0 gives 3.0. A segment start that is not before the last sample
            // gives 0, the lowest weight.
            if (pdResult.AlgorithmVersion.Contains(CobraFix.CM7_5450_UseSignalValueAtDetectionSettingForNegativePeaks))
            {
                if (current.IsInDetectNegativePeaksArea)
                {
                    DataPoint point = sourceList[current.ExtremalSignalIndex];
                    double startTime = pdResult.DetectionParameterSignals.DetectNegativePeaksMode.GetStartTime(point.X);

                    if (startTime < sourceList[sourceList.Count - 1].X)
                    {
                        int index = sourceList.IndexAtOrAfter(startTime);
                        double valueAtStartTime = sourceList[index].Y;

                        return point.Y - valueAtStartTime;
                    }

                    return 0;
                }
                else // if it is a positive peak, don't care if actually it could be a negative peak inside a negative mode
                {
                    // Infinity sorts ahead of every finite weight, so these estimations are
                    // accepted first and suppress any touching negative-area neighbours.
                    return Double.PositiveInfinity;
                }
            }
            else
            {
                // Without the fix, the weight's magnitude is the apex curvature.
                return -current.Curvature;
            }
        }

        /// <summary>
        /// Holds one candidate region as indices that are shared by the signal, slope and curvature
        /// lists; Curvature is the value at ApexIndex.
        /// </summary>
        class PeakEstimation
        {
            public bool IsInDetectNegativePeaksArea { get; set; }
            public int StartIndex { get; set; }
            public int EndIndex { get; set; }
            public int ApexIndex { get; set; }
            public int ExtremalSignalIndex { get; set; }
            public bool StartIsInflectionPoint { get; set; }
            public bool EndIsInflectionPoint { get; set; }
            public double Curvature { get; set; }
            
            /// <summary>
            /// Positive apex curvature marks a dip, which is reported as a negative peak.
            /// </summary>
            public bool IsNegative { get { return Curvature > 0; } }

            /// <summary>
            /// Reads the start, end and apex points from the signal list. A tangent slope and point
            /// are set only on a side whose boundary was an inflection point. The peak is flagged
            /// as an offset peak when the signal extremum lies on either boundary.
            /// </summary>
            public Peak CreatePeak(PeakDetectionResult pdResult)
            {
                IDataPointList sourceList = pdResult.Derivatives.Signal;
                IDataPointList slopes = pdResult.Derivatives.Slope;

                Peak peak = new Peak();

                DataPoint startPoint = sourceList[StartIndex];
                DataPoint endPoint = sourceList[EndIndex];

                peak.StartPoint = startPoint;
                peak.EndPoint = endPoint;

                PrimaryResults results = new PrimaryResults();
                results.ApexPoint = sourceList[ApexIndex];

                if (StartIsInflectionPoint)
                {
                    results.LeftTangentSlope = slopes[StartIndex].Y;
                    results.LeftTangentPoint = startPoint;
                }

                if (EndIsInflectionPoint)
                {
                    results.RightTangentSlope = slopes[EndIndex].Y;
                    results.RightTangentPoint = endPoint;
                }

                if (IsNegative)
                {
                    peak.Set(PeakTypes.IsNegative);
                }

                if (ExtremalSignalIndex == StartIndex || ExtremalSignalIndex == EndIndex)
                {
                    peak.Set(PeakTypes.OffsetPeak);
                }

                peak.PrimaryResults = results;
                return peak;
            }
        }

        /// <summary>
        /// Pairs an estimation with its conflict weight and its touching neighbours; Ignored is set
        /// only by an accepted neighbour.
        /// </summary>
        class PeakEstimationWrapper
        {
            readonly PeakEstimation m_PeakEstimation;
            readonly double m_WeightedPeakSign;

            public PeakEstimationWrapper(PeakEstimation peakEstimation, double weightedPeakSign)
            {
                m_PeakEstimation = peakEstimation;
                m_WeightedPeakSign = weightedPeakSign;
            }

            public bool Ignored { get; private set; }
            public PeakEstimationWrapper Previous { get; set; }
            public PeakEstimationWrapper Next { get; set; }

            public double WeightedPeakSign { get { return m_WeightedPeakSign; } }
            public bool IsInDetectNegativePeaksArea {  get { return m_PeakEstimation.IsInDetectNegativePeaksArea; } }

            public PeakEstimation PeakEstimation { get { return m_PeakEstimation; } }

            public bool IsNegative { get { return m_PeakEstimation.IsNegative; } }

            public void IgnorePreviousIfAny()
            {
                if (Previous != null)
                {
                    Previous.Ignored = true;
                }
            }

            public void IgnoreNextIfAny()
            {
                if (Next != null)
                {
                    Next.Ignored = true;
                }
            }
        }

        static List<Peak> BuildPeakList(PeakDetectionResult pdResult, IEnumerable<PeakEstimation> peakEstimations)
        {
            return peakEstimations.Select(p => p.CreatePeak(pdResult)).ToList();
        }

        /// <summary>
        /// Entry point. Conflict resolution runs only if some segment of the negative-peak mode is
        /// not Off; otherwise the possibly capped estimations become peaks unchanged.
        /// </summary>
        public static IList<Peak> Detect(PeakDetectionResult pdResult)
        {
            List<PeakEstimation> peakEstimations = BuildInitialPeakEstimations(pdResult);
            if (pdResult.DetectionParameterSignals.DetectNegativePeaksMode.Any(p => p != DetectNegativePeaks.Off))
            {
                peakEstimations = ResolveNegativePositivePeakConflicts(pdResult, peakEstimations);
            }
            return BuildPeakList(pdResult, peakEstimations);
        }
    }

    /// <summary>
    /// Holds a detection result and two baseline lists that start empty; the lists can be filled
    /// but not replaced.
    /// </summary>
    internal class LowCurvatureBaselines
    {
        public LowCurvatureBaselines(PeakDetectionResult result)
        {
            this.PeakDetectionResult = result;
            this.Baselines = new List<IBaseline>();
            this.DetectedBaselines = new List<IBaseline>();
        }

        public List<IBaseline> Baselines { get; private set; }
        public List<IBaseline> DetectedBaselines { get; private set; }
        public PeakDetectionResult PeakDetectionResult { get; private set; }
    }
}
