/*
 * Computes baselines for riders (peaks riding on a main peak) from interactive input, using
 * InteractiveDerivatives fitted to the chromatogram around the main peak. SkimRider narrows a
 * search window between neighbouring riders and the main peak's apex and boundary. It then hands
 * the window either to a skimming strategy or to a hill-climbing refinement that starts from a
 * tangential baseline. ShapeShoulder walks outward from a clicked time until a valid exponential
 * baseline fits, and GuessTimeRangeOfPeak proposes a skimming range from a convex hull.
 * GetFreeTimeRange reports the gap a new rider may occupy. The class holds no fields, so every
 * call builds its own derivatives and helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
    /// <summary>
    /// Support for interactive setting of baselines. Necessary, since the automatically determined parameters
    /// for the auto detection are not necessarily well-suited for such detections and especially not if located near
    /// different peaks.
    /// <para>
    /// The support with interactive methods consists of fitting baselines and refining existing peaks. 
    /// </para>
    /// </summary>
    internal static class InteractiveSkimming
    {
        #region Safe skimming via fallback

        /// <summary>
        /// Tries to skim a rider, and in case of failure, returns a fallback (that is, a simplified / safer version of the original skimming request).
        /// </summary>
        internal static RiderBaseline SafeSkimRider(ChromatogramModel model, IPeak mainPeak, RiderSkimming skimming, double start, double end)
        {
            // Only the ExponentialWithTangentialBaseline mode gets a second attempt, with
            // TangentialAtLowerPeakEnd; a null result from any other mode is returned unchanged.
            var baseline = SkimRider(model, mainPeak, skimming, start, end);
            if (baseline == null && skimming == RiderSkimming.ExponentialWithTangentialBaseline)
                baseline = SkimRider(model, mainPeak, RiderSkimming.TangentialAtLowerPeakEnd, start, end);
            return baseline;
        }

        #endregion

        #region Generate exponential baselines via heuristics

        internal static RiderBaseline SkimRider(ChromatogramModel model, IPeak mainPeak, RiderSkimming skimmingMode, double startTime, double endTime)
        {
            // The window starts unbounded and is only ever narrowed: first by the nearest riders,
            // then by the main peak's apex and start or end.
            var leftBoundary = Double.NegativeInfinity;
            var rightBoundary = Double.PositiveInfinity;

            var allRiders = new List<IPeak>(PeakListHelper.GetRiders(model.Peaks, mainPeak));
            
            // The next rider is the first one, in the order GetRiders yields them, that starts at
            // or after endTime; the previous rider is the last one that ends at or before
            // startTime.
            var nextPeak = allRiders.FirstOrDefault(p => Accuracy.LessOrEqual(endTime, p.StartPoint.X));
            if (nextPeak != null)
                rightBoundary = Math.Min(rightBoundary, nextPeak.StartPoint.X);

            var previousPeak = allRiders.LastOrDefault(p => Accuracy.LessOrEqual(p.EndPoint.X, startTime));
            if (previousPeak != null)
                leftBoundary = Math.Max(leftBoundary, previousPeak.EndPoint.X);

            
            // An apex at or before startTime means the rider sits on the trailing flank, so the
            // window runs from the apex to the peak end; otherwise it sits on the leading flank
            // and runs from the peak start to the apex.
            if (Accuracy.LessOrEqual(mainPeak.ApexPoint.X, startTime))
            {
                // rider to apex case
                leftBoundary = Math.Max(mainPeak.ApexPoint.X, leftBoundary);
                rightBoundary = Math.Min(mainPeak.EndPoint.X, rightBoundary);

                if (skimmingMode == RiderSkimming.Exponential)
                {
                    var signal = model.SignalReader;
                    int minimum;
                    // For plain exponential skimming the left boundary moves to the signal minimum
                    // between the apex and startTime, unless that minimum lies at startTime
                    // itself.
                    if (signal.TryGetIndexOfMinimum(mainPeak.ApexPoint.X, startTime, out minimum))
                    {
                        var point = signal[minimum];
                        var time = point.X;
                        if (!Accuracy.EpsilonEquals(time, startTime))
                            leftBoundary = time;
                    }
                }
            }

            else
            {
                // apex to rider case
                leftBoundary = Math.Max(mainPeak.StartPoint.X, leftBoundary);
                rightBoundary = Math.Min(mainPeak.ApexPoint.X, rightBoundary);

                if (skimmingMode == RiderSkimming.Exponential)
                {
                    var signal = model.SignalReader;
                    int minimum;
                    // Mirror of the trailing case: the right boundary moves to the minimum between
                    // endTime and the apex, unless the minimum coincides with endTime.
                    if (signal.TryGetIndexOfMinimum(endTime, mainPeak.ApexPoint.X, out minimum))
                    {
                        var point = signal[minimum];
                        var time = point.X;
                        if (!Accuracy.EpsilonEquals(time, endTime))
                            rightBoundary = time;
                    }
                }
            }

            // The threshold at the middle of the range makes the derivatives use left slopes for
            // indices before it and right slopes from it on. For example, a range from 2.0 to 2.4
            // splits at the sample nearest 2.2.
            var derivatives = InteractiveDerivatives.Fit(model.Chromatogram, mainPeak, (startTime + endTime) / 2);

            if (skimmingMode == RiderSkimming.ExponentialWithTangentialBaseline)
            {
                var initialMode = RiderSkimming.TangentialAtLowerPeakEnd;
                // The tangential baseline is only a seed; the adjustment below replaces it, or
                // yields null if no refined candidate scores above zero.
                var initialSkimming = SkimmingHelper.CreateSkimming(initialMode, new TangentialBaselineEstimator());
                var initialBaseline = initialSkimming.GetBaseline(derivatives, mainPeak, leftBoundary, startTime, endTime, rightBoundary);

                var algorithm = new AdjustExponentialRiderBaselineAlgorithm(derivatives, initialBaseline, new RiderConstraints(model, mainPeak, startTime, endTime));
                return algorithm.Run();
            }
            else
            {
                var skimming = SkimmingHelper.CreateSkimming(skimmingMode, new TangentialBaselineEstimator());
                return skimming.GetBaseline(derivatives, mainPeak, leftBoundary, startTime, endTime, rightBoundary);
            }
        }
        
        #region RiderBaseline adjustment in case used to gauge a shoulder

        /// <summary>
        /// Hill-climbs the endpoints of an exponential rider baseline. Each round tries every left
        /// index up to SearchSize samples further left, paired with every right index up to
        /// SearchSize further right, 121 pairs in all. It keeps the valid candidate with the
        /// highest consensus, which is the sum of the left- and right-slope consensus values.
        /// Rounds repeat while an endpoint moves.
        /// </summary>
        private class AdjustExponentialRiderBaselineAlgorithm
        {
            private const int SearchSize = 10;
            
            private readonly InteractiveDerivatives m_Derivatives;
            private readonly RiderBaseline m_Initial;

            private RiderBaseline m_Current;
            /// <summary>
            /// Starts at zero, so a candidate must reach a positive consensus to be accepted; the
            /// score of the initial baseline itself is never computed.
            /// </summary>
            private double m_Consensus;

            private RiderConstraints Constraints
            {
                get;
                set;
            }

            private int LeftIndex
            {
                get;
                set;
            }

            private int RightIndex
            {
                get;
                set;
            }

            public AdjustExponentialRiderBaselineAlgorithm(InteractiveDerivatives derivatives, RiderBaseline initial, RiderConstraints constraints)
            {
                m_Derivatives = derivatives;
                m_Initial = initial;
                
                // At-or-before and at-or-after rounding means the starting index range never lies
                // inside the initial baseline's time span.
                LeftIndex = derivatives.Signal.IndexAtOrBefore(initial.StartPoint.X);
                RightIndex = derivatives.Signal.IndexAtOrAfter(initial.EndPoint.X);
                m_Current = initial;
                Constraints = constraints;
            }

            public RiderBaseline Run()
            {
                var change = false;
                do
                {
                    change = SearchForRiderBaseline();
                }
                while (change);

                // Reference comparison tells whether any candidate was accepted. If none was, null
                // is returned instead of the seed, which is what lets SafeSkimRider fall back.
                if (!ReferenceEquals(m_Current, m_Initial))
                    return m_Current;

                return null;
            }

            private bool SearchForRiderBaseline()
            {
                var bestRight = RightIndex;
                var bestLeft = LeftIndex;

                for (var i = 0; i <= SearchSize; i++)
                {
                    // Offsets include zero, so the current range is scored again alongside the
                    // wider ones.
                    var right = RightIndex + i;
                    if (!Constraints.IsValidSignalIndex(right))
                        continue;

                    for (var j = 0; j <= SearchSize; j++)
                    {
                        var left = LeftIndex - j;
                        if (!Constraints.IsValidSignalIndex(left))
                            continue;

                        // Fits with the left index at zero or below, or the right index past the
                        // end, return a zero score. Such pairs can never win, so the endpoints
                        // stay inside the signal and the rounds stop.
                        var estimate = m_Derivatives.FitExponentialRiderBaselineToIndexRange(left, right);
                        // The strict comparison keeps the earlier pair on ties, that is the one
                        // with the smaller right offset, then the smaller left offset.
                        if (m_Consensus < estimate.Item2 && Constraints.IsValid(estimate.Item1))
                        {
                            m_Current = estimate.Item1;
                            m_Consensus = estimate.Item2;
                            bestRight = right;
                            bestLeft = left;
                        }
                    }
                }

                // Indices can only move outward, and the consensus only rises between rounds.
                var changed = (bestRight != RightIndex) || (bestLeft != LeftIndex);
                LeftIndex = bestLeft;
                RightIndex = bestRight;
                return changed;
            }
        }

        #endregion

        #endregion

        #region Compute a (smoothed) peak from a rider

        /// <summary>
        /// Computes a peak in proximity to a given rider. The presence of a peak-in-peak is considered as well.
        /// The structure of the algorithm is similar to <see cref="AdjustExponentialRiderBaselineAlgorithm"/>.
        /// </summary>
        public static RiderBaseline ShapeShoulder(ChromatogramModel model, IPeak mainPeak, double time)
        {
            var algorithm = new ShapeShoulderAlgorithm(model, mainPeak, time);

            var index = algorithm.Signal.IndexOfNearestPointAlongX(time);
            // Tries up to three start indices, each stepping by Direction away from the clicked
            // sample. With Direction 1 and nearest index 100, these are 100, 101 and 102. The
            // first non-null baseline wins.
            const int maximumSteps = 3;
            for (var step = 0; step < maximumSteps; step++)
            {
                var startIndex = index + algorithm.Direction * step;
                var baseline = algorithm.Run(startIndex);
                if (baseline != null)
                    return baseline;
            }

            return null;
        }

        private class ShapeShoulderAlgorithm
        {
            public IDataPointList Signal
            {
                get;
                private set;
            }

            private InteractiveDerivatives Derivatives
            {
                get;
                set;
            }

            private RiderConstraints Constraints
            {
                get;
                set;
            }
            
            public int Direction
            {
                get
                {
                    // Its sign gives which side of the main peak the clicked time lies on; Run
                    // walks in that direction.
                    return Constraints.RelationToMainPeak;
                }
            }

            public ShapeShoulderAlgorithm(ChromatogramModel model, IPeak mainPeak, double time)
            {
                Signal = model.SignalReader;
                Constraints = new RiderConstraints(model, mainPeak, time, time);

                // No threshold time is passed, so the slope used here is the average of the left
                // and right slopes at every index.
                Derivatives = InteractiveDerivatives.Fit(model.Chromatogram, mainPeak);
            }
            
            /// <summary>
            /// Slightly heuristic approach to get a baseline with side-slopes.
            /// Instead of taking exactly the specified time point, we extend the search in the direction given by the
            /// relation to the main peak such that the signal changes sufficiently for better baseline calculation.
            /// </summary>
            internal RiderBaseline Run(int startIndex)
            {
                if (Derivatives == null || !Constraints.AreSatisfiable)
                    return null;
                
                RiderBaseline result = null;

                var step = Direction;
                // Each valid fit overwrites the previous one, so the result is the widest valid
                // range reached before leaving the allowed indices or times, not the best-scoring
                // one.
                for (var index = startIndex + step; Constraints.IsValidSignalIndex(index); index += step)
                {
                    var pt = Signal[index];
                    if (!Constraints.ContainsTime(pt.X))
                        break;
                    
                    // Ordering the pair keeps the index range ascending whichever direction the
                    // walk takes.
                    var left = Math.Min(startIndex, index);
                    var right = Math.Max(startIndex, index);
                    var estimate = Derivatives.FitExponentialRiderBaselineToIndexRange(left, right);
                    if (Constraints.IsValid(estimate.Item1))
                        result = estimate.Item1;
                }

                return result;
            }
        }

        #endregion

        #region Calculation of useful points for UI

        /// <summary>
        /// Returns the largest vertical distance between the line and the samples from its start
        /// index up to, but excluding, the index at or after its end. An empty range gives negative
        /// infinity.
        /// </summary>
        private static double GetMaxSignalDeviation(IDataPointList points, DataPointLine line)
        {
            var first = points.IndexAtOrAfter(line.Start.X);
            var last = points.IndexAtOrAfter(line.End.X);

            var max = Double.NegativeInfinity;
            for (var index = first; index < last; index++)
                max = Math.Max(max, line.VerticalDistance(points[index]));

            return max;
        }

        #endregion

        #region Reliably guessing a skimming region

        /// <summary>
        /// Method to guess a baseline for the given peak / rider in the given time range that will generally
        /// separate the peak-in-peak without user interaction. The method consists of:
        /// <list type="number">
        /// <item>Reducing the search space to the given maximally allowed time range.</item>
        /// <item>Generating a convex hull of the signal</item>
        /// <item>Choosing the two consecutive points with maximum distance to the signal in-between to adjust the skimming range.</item>
        /// </list>
        /// </summary>
        internal static void GuessTimeRangeOfPeak(ChromatogramModel model, IPeak mainPeak, double searchStart, double searchEnd, out double min, out double max)
        {
            var signal = model.SignalReader;

            // Either argument order is accepted. If no sample falls inside the range, the indices
            // can cross, and the Min/Max swap below uncrosses them.
            var firstIndex = signal.IndexAtOrAfter(Math.Min(searchStart, searchEnd));
            var lastIndex = signal.IndexAtOrBefore(Math.Max(searchStart, searchEnd));

            var firstVisibleIndex = Math.Min(firstIndex, lastIndex);
            var lastVisibleIndex = Math.Max(firstIndex, lastIndex);

            var hull = SkimmingHelper.ConvexHull(signal, firstVisibleIndex, lastVisibleIndex);

            var max_dev = 0.0;

            // The chord from the first to the last hull point is the default, and it is kept only
            // when no hull segment shows a positive deviation.
            var best = new DataPointLine(hull[0], hull[hull.Count - 1]);
            for (var index = 1; index < hull.Count; index++)
            {
                // Each consecutive pair of hull points is scored by how far the signal departs
                // from it. With hull points A, B and C, segments AB and BC compete, and the larger
                // deviation sets min and max.
                var line = DataPointLine.GetSegment(hull, index - 1);
                var dev = GetMaxSignalDeviation(signal, line);
                if (dev > max_dev)
                {
                    best = line;
                    max_dev = dev;
                }
            }

            min = best.Start.X;
            max = best.End.X;
        }

        #endregion
        
        #region Free Time Ranges

        public static bool GetFreeTimeRange(ChromatogramModel model, IPeak mainPeak, double startTime, double endTime, out double minTime, out double maxTime)
        {
            // Each rejection path sets both outputs to zero before returning false.
            if (startTime > endTime)
            {
                minTime = maxTime = 0;
                return false;
            }
            
            minTime = mainPeak.StartPoint.X;
            maxTime = mainPeak.EndPoint.X;
            
            // The requested range must lie within the main peak and must not contain its apex.
            if (!(minTime <= startTime && endTime <= maxTime))
            {
                minTime = maxTime = 0;
                return false;
            }

            var apexTime = mainPeak.ApexPoint.X;
            if (startTime <= apexTime && apexTime <= endTime)
            {
                minTime = maxTime = 0;
                return false;
            }

            // The free range is confined to the apex's side of the request. For a peak from 1.0 to
            // 3.0 with apex 2.0, a request from 2.3 to 2.6 gives 2.0 to 3.0 before riders narrow
            // it.
            if (mainPeak.ApexPoint.X < startTime)
                minTime = mainPeak.ApexPoint.X;
            else
                maxTime = mainPeak.ApexPoint.X;

            var riders = new List<IPeak>(PeakListHelper.GetRiders(model.Peaks, mainPeak));

            var next = riders.FirstOrDefault(p => Accuracy.LessOrEqual(endTime, p.StartPoint.X));
            if (next != null)
                maxTime = Math.Min(maxTime, next.StartPoint.X);

            var previous = riders.LastOrDefault(p => Accuracy.LessOrEqual(p.EndPoint.X, startTime));
            if (previous != null)
                minTime = Math.Max(minTime, previous.EndPoint.X);

            // An empty interval, which neighbouring riders can produce, counts as no free range.
            if (minTime < maxTime)
                return true;

            minTime = maxTime = 0;
            return false;
        }

        #endregion
    }
}
