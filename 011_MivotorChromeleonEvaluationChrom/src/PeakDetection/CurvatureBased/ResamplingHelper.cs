namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.RawData;
    using Mivotor.Chromeleon.DataPointTransformations;

    #endregion

    /// <summary>
    /// Helpers that map peak detection results from a resampled signal back onto real data points,
    /// and that resample a signal at equal steps.
    /// </summary>
    internal class ResamplingHelper
    {
        /// <summary>
        /// Reads points[0], so the source list must not be empty. Point i of the result lies at
        /// points[0].X + i * step, and its value is cubically interpolated from points. With
        /// dynamic set, values are computed on each access; otherwise the equidistant list is used.
        /// </summary>
        public static IDataPointList CreateEquidistantPoints
            (
            int count,
            double step,
            IDataPointList points,
            bool dynamic
            )
        {
            if (dynamic)
            {
                return new DynamicEquidistantDataPointList
                    (count, step, points[0].X, new CubicInterpolation(points));
            }
                return new EquidistantDataPointList
                    (count, step, points[0].X, new CubicInterpolation(points));
        }

        /// <summary>
        /// DynamicEquidistantDataPointList
        /// </summary>
        /// <remarks>Implements <see cref="IDataPointList"/>. Dynamically calculates
        /// and interpolaties data points</remarks>
        private class DynamicEquidistantDataPointList : IDataPointList
        {
            /// <summary>
            /// Points are never stored. Each indexer access interpolates again, so repeated reads
            /// of one index repeat the work.
            /// </summary>
            private readonly IDataPointInterpolation m_Interpolation;
            private readonly int m_Count;
            private readonly double m_Origin;
            private readonly double m_Step;

            public DynamicEquidistantDataPointList(
                int count,
                double step,
                double origin,
                IDataPointInterpolation interpolation)
            {
                if (interpolation == null)
                {
                    throw new ArgumentNullException("interpolation");
                }
                m_Count = count;
                m_Interpolation = interpolation;
                m_Origin = origin;
                m_Step = step;
            }

            /// <summary>
            /// Number of data points
            /// </summary>
            public int Count
            {
                get { return m_Count; }
            }

            public int IndexAtOrAfter(double x)
            {
                // Any x before the origin maps to the first point, so this never throws for small
                // x.
                if (x < m_Origin) 
                {
                    return 0;
                }
                if (double.IsPositiveInfinity(x))
                {
                    throw new ArgumentException("X after last element");
                }
                // The 1e-12 keeps an x that lies on a grid point from rounding up one step.
                // Example: origin 0, step 0.5, x 1.0 gives Ceiling(1.999...) = 2. The result is
                // not capped at Count, so an x past the last point returns an index out of range.
                int index = (int)Math.Ceiling((x - m_Origin - 1e-12) / m_Step);
                return index;
            }

            public int IndexAtOrBefore(double x)
            {
                if (double.IsPositiveInfinity(x)) 
                {
                    return m_Count - 1;
                }
                if (x < m_Origin)
                {
                    throw new ArgumentException("X before first element");
                }
                // The +1e-12 keeps an x on a grid point from rounding down one step. Results past
                // the end are capped to the last index, but x before the origin throws.
                int index = (int)Math.Floor((x - m_Origin + 1e-12) / m_Step);
                if (index >= m_Count)
                {
                    index = m_Count - 1;
                }
                return index;
            }

            /// <summary>
            /// Datapoint at index
            /// </summary>
            /// <param name="index">index</param>
            public DataPoint this[int index]
            {
                get
                {
                    // The index is not checked, so any integer yields a point, even outside
                    // 0..Count-1.
                    var pos = m_Origin + (index * m_Step);
                    return new DataPoint(pos, m_Interpolation.SignalValue(pos));
                }
            }

            /// <summary>
            /// Returns enumerator
            /// </summary>
            protected virtual IEnumerator<DataPoint> GetEnumerator()
            {
                return new DataPointEnumerator(this);
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            IEnumerator<DataPoint> IEnumerable<DataPoint>.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Find index of the first local minimum of the deviation from the line
        /// </summary>
        /// <param name="start">Start index</param>
        /// <param name="end">End index</param>
        /// <param name="line">Baseline</param>
        /// <param name="signal">Signal</param>
        /// <param name="sign">Altitude sign</param>
        /// <returns></returns>
        internal static int SearchFirstLocalMinimumOfDeviation(
            int start,
            int end,
            DataPointLine line,
            IDataPointList signal,
            double sign
            )
        {
            // Walks from start toward end while the signed deviation keeps falling, and stops at
            // the first rise. The end index itself is never evaluated.
            int dir = Math.Sign(end - start);
            int point = start;
            double prev = double.PositiveInfinity;

            while (point != end)
            {
                double delta = sign * line.VerticalDistance(signal[point]);

                // Only a strict increase stops the walk, so flat runs are walked through.
                if (delta > prev)
                {
                    break;
                }

                point += dir;
                prev = delta;
            }

            // Steps back to the last point that did not rise. If start == end, the loop never runs
            // and start - 0 = start is returned.
            return point - dir;
        }

        /// <summary>
        /// Shrink data point line to local minima of deviation from signal.
        /// For the DPL endpoints the first match in each direction from the end is
        /// taken.
        /// </summary>
        /// <param name="line">Original line</param>
        /// <param name="signal">Signal</param>
        /// <param name="sign">Signal sign</param>
        /// <param name="start">Datapoints index of the DPL start</param>
        /// <param name="end">Datapoints index of the DPL end</param>
        /// <returns>Shrunken DPL or null if DPL is shrunken to a single point</returns>
        internal static DataPointLine? ShrinkLineToLocalDeviationMinima(
            DataPointLine line,
            IDataPointList signal,
            double sign,
            int start,
            int end)
        {
            // The end search begins from the already moved start, so both searches work inside the
            // narrowed range.
            start = SearchFirstLocalMinimumOfDeviation(start, end, line, signal, sign);
            end = SearchFirstLocalMinimumOfDeviation(end, start, line, signal, sign);

            // If both searches meet or cross, no usable line is left and null is returned.
            if (start < end)
            {
                double x1 = signal[start].X;
                // The new endpoints keep the original line's Y at the signal's X. Only the X
                // values snap to data points, so the slope is unchanged.
                double y1 = line.GetYOfX(x1);
                double x2 = signal[end].X;
                double y2 = line.GetYOfX(x2);
                return new DataPointLine(new DataPoint(x1, y1), new DataPoint(x2, y2));
            }
            return null;
        }

        /// <summary>
        /// Used only by the initial alignment. It chooses a narrower baseline whose ends fall on
        /// data points near local minima of the deviation.
        /// </summary>
        private static DataPointLine AlignDataPointLine(DataPointLine line, IDataPointList signal, double sign)
        {
            int start = DataPointListUtilities.IndexOfNearestPointAlongX(signal, line.Start.X);
            int end = DataPointListUtilities.IndexOfNearestPointAlongX(signal, line.End.X);

            // try to move each point along the signal and see how the deviation from
            // line behaves:
            // if it goes up, the peak limit started to intersect another peak.
            // if it goes down, the DPL is off the peak.
            // the best fitting DPL is in the middle of these two points.

            // but this tends to be oscillating a bit when noise is present

            // find the most decent point for approximation
            int head = start;
            // Starts as true, so a point that is not below the line at index start marks start as
            // a crossing.
            bool was_above_signal = true;
            int arbitrary_point = start;
            int? arbitrary_point_candidate = null;

            // head moves to the latest crossing whenever a new maximum deviation is seen, and any
            // pending candidate end is dropped.
            var max_error = double.NegativeInfinity;
            for (int signal_point = start; signal_point <= end; signal_point++)
            {
                var delta = sign * line.VerticalDistance(signal[signal_point]);
                if (max_error < delta)
                {
                    max_error = delta;
                    head = arbitrary_point;
                    arbitrary_point_candidate = null;
                }

                // A point counts as above the signal only when it is more than 1e-12 below the
                // line in the signed sense.
                bool is_above_signal = delta < -1e-12;

                if (was_above_signal && !is_above_signal)
                {
                    arbitrary_point = signal_point;
                }

                if (!was_above_signal)
                {
                    if (is_above_signal && arbitrary_point_candidate == null)
                    {
                        // The first return above the signal after the maximum gives the end of the
                        // search range. The point just before it is used.
                        arbitrary_point_candidate = signal_point - 1;
                    }
                }

                was_above_signal = is_above_signal;
            }
            var shrinkEnd = arbitrary_point_candidate ?? end;

            // try to improve the deviation by shrinking the DPL carefully
            var result = ShrinkLineToLocalDeviationMinima(line, signal, sign, head, shrinkEnd);

            if (result == null)
            {
                // When shrinking leaves no range, the line falls back to the nearest data points
                // of the original ends, so it takes signal Y values, not line Y values.
                return new DataPointLine(signal[start], signal[end]);
            }

            return result.Value;
        }

        /// <summary>
        /// Adjust a peak's start and end points to match the detected peak limits.
        /// </summary>
        /// <param name="peak">The peak to be adjusted.</param>
        /// <param name="signal">The signal of the data</param>
        /// <remarks>
        /// For dynamically resampled data the peak limits of a peak normally do not
        /// match the respective points of the peak's signal curve. To allow proper
        /// position selection and integration they need to be adjusted.
        /// This function assumes that the peaks start and end times fit into the
        /// time range of the signal.
        /// </remarks>
        public static void AlignPeakDelimitersWithDataPoints(Peak peak, IDataPointList signal)
        {
            var start = DataPointListUtilities.IndexOfNearestPointAlongX(signal, peak.StartPoint.X);
            var end = DataPointListUtilities.IndexOfNearestPointAlongX(signal, peak.EndPoint.X);

            // The limits take the signal's Y values as well as its X values.
            peak.StartPoint = signal[start];
            peak.EndPoint = signal[end];
        }

        /// <summary>
        /// Adjust a detection result's peaks by aligning the peak limits
        /// with the first preceding and the first following data point of a signal.
        /// </summary>
        /// <param name="result">The detection result to be adjusted.</param>
        /// <param name="signal">Signal</param>
        /// <param name="alignBaselines">Whether the baselines must be aligned with the signal as well.</param>
        /// <remarks>
        /// For dynamically resampled data the peak limits of a peak normally do not
        /// match the respective points of the peak's signal curve. To allow proper
        /// position selection and integration they need to be adjusted.
        /// This function assumes that the peaks start and end times fit into the
        /// time range of the signal.
        /// </remarks>
        public static void AlignDetectionWithDataPoints(
            PeakDetectionResult result,
            IDataPointList signal,
            bool alignBaselines
            )
        {
            // The algorithm version string selects the behaviour, so stored results are processed
            // the same way as when they were created.
            if (result.AlgorithmVersion.Contains(CobraFix.CM7_12022_SplitIntersectingBaselinesForResamplingBackProjection))
            {
                AlignDetectionWithDataPoints_CM712022Fixed(result, signal);
            }
            else
            {
                AlignDetectionWithDataPoints_CobraInitial(result, signal, alignBaselines);
            }
        }

        /// <summary>
        /// Walks from start toward end while the point stays on or above the baseline (in the
        /// signed sense), and remembers the point closest to it. When the signal first drops below
        /// the line, that point is returned. If the signal never drops, end itself is returned.
        /// </summary>
        internal static int FindAlignedPeakDelimiter(
            int start,
            int end,
            DataPointLine line,
            IDataPointList signal,
            int sign)
        {
            // again, try to follow the trajectory of distance to the baseline
            if (!Accuracy.GreaterOrEqual(sign * line.VerticalDistance(signal[start]), 0.0))
            {
                // The walk must begin on or above the baseline. Callers pass the maximum deviation
                // point to meet this.
                throw new ArgumentException("start point is below baseline", "start");
            }
            if (start == end)
            {
                return start;
            }

            int direction = Math.Sign(end - start);
            int best = start;
            var bestDist = double.PositiveInfinity;

            for (int point = start; point != end + direction; point += direction)
            {
                var dist = sign * line.VerticalDistance(signal[point]);
                if (!Accuracy.GreaterOrEqual(dist, 0.0))
                {
                    return best;
                }
                // LessOrEqual lets later points with equal distance win, which pushes the
                // delimiter outward.
                if (Accuracy.LessOrEqual(dist, bestDist))
                {
                    bestDist = dist;
                    best = point;
                }
            }

            return end;
        }

        internal static int? GetIndexOfMaximumDeviation(
            int startIndex,
            int endIndex,
            DataPointLine line,
            IDataPointList signal,
            int sign)
        {
            int? foundIndex = null;
            // Starting at 0 means only points strictly on the peak's side of the line count. A
            // null result means the whole range is on or below the baseline.
            double maxDeviation = 0.0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                var delta = sign * line.VerticalDistance(signal[i]);
                if (delta > maxDeviation)
                {
                    foundIndex = i;
                    maxDeviation = delta;
                }
            }
            return foundIndex;
        }

        /// <summary>
        /// Compute limits with respect to the new data. Return false when limits have been
        /// messed up ("peak is gone")
        /// </summary>
        /// <param name="peak">peak</param>
        /// <param name="line">backprojected resampled data source</param>
        /// <param name="signal">resampled signal of the peak</param>
        /// <param name="sign">signal sign of the peak (-1 for negative peaks)</param>
        internal static bool FindDelimitersAndUpdatePeak(
            Peak peak,
            DataPointLine line,
            IDataPointList signal,
            int sign
            )
        {
            // find nearest point to start time
            int startIndex = DataPointListUtilities.IndexOfNearestPointAlongX(signal, peak.StartPoint.X);

            // find nearest point to end time
            int endIndex = DataPointListUtilities.IndexOfNearestPointAlongX(signal, peak.EndPoint.X);

            // get maximum deviation point coordinate
            int? indexOfMax = GetIndexOfMaximumDeviation(startIndex, endIndex, line, signal, sign);

            if (indexOfMax != null)
            {
                // search start
                int startFound = FindAlignedPeakDelimiter(indexOfMax.Value, startIndex, line, signal, sign);

                // search end
                int endFound = FindAlignedPeakDelimiter(indexOfMax.Value, endIndex, line, signal, sign);

                // Equal or crossed delimiters mean the peak has collapsed, and the caller drops
                // it.
                if (startFound < endFound)
                {
                    UpdatePeakLimits(peak, signal[startFound], signal[endFound]);
                    return true;
                }

                // critical message: cut off, skipping this and the next peak, because the
                // limits are messed up (peaks are gone)
            }
            else
            {
                // critical message: even no maximum found,
                // not only start and end position are messed up, but the peak
                // lies entirely in the noise or outside the baseline, so we can
                // skip this peak as being erroneous
            }
            return false;
        }

        /// <summary>
        /// Adjust results by aligning primary background corrections (PBCs) with the
        /// <see cref="DataPoint"/>s of the signal. Rider PBCs are removed and the
        /// loopholes are reassigned to the base PBCs.
        /// SHR-1600: New peak detection algorithm producing resampling artefacts.
        /// </summary>
        /// <param name="result">The peak detection result to be adjusted</param>
        /// <param name="signal">The signal on which the detection ran.</param>
        /// <remarks>
        /// Since the dynamic resampling artificially scales down the curves of
        /// peaks near to the borderlines, peak detection tends to place these on the
        /// wrong points on the smoothed signal. This leads to an erroneous area
        /// calculation.
        ///
        /// The improvement for this is to align PBCs with the actual signal. By
        /// finding the data point on the signal the PBC is closest to, adjusting
        /// the time and calculating an adapted area the curve shape's information
        /// can be restored with reasonable effort.
        /// </remarks>
        internal static void AlignDetectionWithDataPoints_CM712022Fixed(PeakDetectionResult result, IDataPointList signal)
        {
            // Baselines are rebuilt from the segments under the surviving main peaks. Neighbouring
            // segments that touch are merged.
            var newBaselines = new List<IBaseline>();
            var newPeaks = new List<IPeak>();

            bool dontClipFixedPeakGroups = result.AlgorithmVersion.Contains(CobraFix.CM7_12845_DontClipFixedPeakGroups);

            foreach (PeakGroup group in result.Groups)
            {
                // Only the first two baseline points are used. A baseline is treated as one
                // straight line.
                var rawLine = new DataPointLine(group.Baseline[0], group.Baseline[1]);

                DataPointLine? effectiveLine = null;

                // The enumeration is lazy. Each peak's limits are updated just before it is
                // handled here, and rejected peaks never appear.
                foreach (var peak in FindDelimitersAndUpdatePeaks(group, rawLine, signal, group.IsNegative ? -1 : 1, dontClipFixedPeakGroups))
                {
                    // handle line segment before peak
                    if (!peak.IsRider)
                    {
                        var locationFixed = rawLine.GetSegmentFromXRange(peak.StartPoint.X, peak.EndPoint.X);
                        if (effectiveLine == null)
                        {
                            effectiveLine = locationFixed;
                        }
                        else
                        {
                            // Segments that meet are merged. A gap closes the current baseline and
                            // starts a new one.
                            if (Accuracy.EpsilonEquals(effectiveLine.Value.End.X, locationFixed.Start.X))
                            {
                                effectiveLine = new DataPointLine(effectiveLine.Value.Start, locationFixed.End);
                            }
                            else // message: this will happen for resolved from boundary unresolved baselines.
                            {
                                newBaselines.Add(new Baseline(effectiveLine.Value.Start, effectiveLine.Value.End));
                                
                                effectiveLine = locationFixed;
                            }
                        }
                    }

                    newPeaks.Add(peak);
                }

                // add trailing baselines
                if (effectiveLine != null)
                {
                    newBaselines.Add(new Baseline(effectiveLine.Value.Start, effectiveLine.Value.End));
                }
            }

            // Clipping needs the full list so each rider can find its main peak. That is why it
            // runs after all groups.
            var finalPeaks = ClipRidersToMainPeaks(newPeaks);

            // ClipRidersToMainPeaks is lazy, so the clipping happens while ReplaceContent copies
            // the peaks into result.Peaks.
            ReplaceContent(result.Peaks, finalPeaks);
            ReplaceContent(result.Baselines, newBaselines);
        }

        /// <summary>
        /// Even after fixing backprojection, rider curves still tend to stick outside a bit.
        /// Clip such curves to match their main peaks.
        /// </summary>
        /// <param name="source">list of all peaks in all groups, in order of occurrence</param>
        /// <returns>list with riders clipped to their main peaks; riders without a main peak
        /// or with an empty range are dropped</returns>
        private static IEnumerable<IPeak> ClipRidersToMainPeaks(List<IPeak> source)
        {
            // The cast to Peak throws if the list holds any other IPeak.
            foreach (Peak peak in source)
            {
                if (!peak.IsRider)
                {
                    yield return peak;
                    continue;
                }
                
                var main = PeakListHelper.GetMainPeak(source, peak);
                if (main == null)
                {
                    continue;
                }

                // clip the result the same as main peak to keep possibility of restoring
                // the initial position by moves
                if (peak.StartPoint.X < main.StartPoint.X)
                {
                    peak.StartPoint = main.StartPoint;
                    if (peak.ApexPoint.X < peak.StartPoint.X)
                    {
                        peak.PrimaryResults.ApexPoint = peak.StartPoint;
                    }
                }
                if (peak.EndPoint.X > main.EndPoint.X)
                {
                    peak.EndPoint = main.EndPoint;
                    if (peak.ApexPoint.X > peak.EndPoint.X)
                    {
                        peak.PrimaryResults.ApexPoint = peak.EndPoint;
                    }
                }

                // A rider whose range collapses to zero width or less after clipping is dropped.
                if (Accuracy.LessOrEqual(peak.EndPoint.X, peak.StartPoint.X))
                {
                    continue;
                }
                yield return peak;
            }
        }

        /// <summary>
        /// Swap out content of a list
        /// </summary>
        private static void ReplaceContent<T>(IList<T> list, IEnumerable<T> newValues)
        {
            list.Clear();
            foreach (var value in newValues)
            {
                list.Add(value);
            }
        }

        private static IEnumerable<Peak> FindDelimitersAndUpdatePeaks(
            PeakGroup group,
            DataPointLine line,
            IDataPointList signal,
            int sign,
            bool dontClipFixedPeakGroups
            )
        {
            // Lazy iterator. Limits are changed on the group's own peak objects while the caller
            // enumerates.
            foreach (var peak in group)
            {
                // message: Fixing from CM-11296 to ignore groups. CM-12845
                if (dontClipFixedPeakGroups && group.Grouping == Grouping.Fixed)
                {
                    int startIndex, endIndex;

                    try
                    {
                        startIndex = signal.IndexAtOrAfter(peak.StartPoint.X);
                        endIndex = signal.IndexAtOrBefore(peak.EndPoint.X);
                    }
                    catch (Exception)
                    {
                        // Limits outside the signal make the index lookup throw. Start 1 and end 0
                        // force the peak to be skipped.
                        startIndex = 1;
                        endIndex = 0; // force empty range
                    }

                    if (startIndex >= endIndex)
                    {
                        continue;
                    }

                    UpdatePeakLimits(peak, signal[startIndex], signal[endIndex]);
                    yield return peak;
                    continue;
                }

                if (!FindDelimitersAndUpdatePeak(peak, line, signal, sign))
                {
                    continue;
                }

                yield return peak;
            }
        }

        private static void AlignDetectionWithDataPoints_CobraInitial(
            PeakDetectionResult result,
            IDataPointList signal,
            bool alignBaselines
            )
        {
            // Peaks are removed from result.Peaks while the group's own enumeration goes on, so
            // the group is not changed during the loop.
            foreach (PeakGroup group in result.Groups)
            {
                var baseline = group.Baseline;

                if (alignBaselines)
                {
                    // align baseline and use the aligned baseline for placement
                    var rbl = AlignDataPointLine(new DataPointLine(baseline[0], baseline[1]), signal, group.IsNegative ? -1 : 1);
                    // With alignBaselines set, the group's baseline points are overwritten in
                    // place.
                    baseline[0] = rbl.Start;
                    baseline[1] = rbl.End;
                }

                foreach (var peak in group)
                {
                    // Peak limits are clipped to the baseline span before snapping to the grid.
                    var start = Math.Max(baseline[0].X, peak.StartPoint.X);
                    var end = Math.Min(baseline[1].X, peak.EndPoint.X);

                    // Update Peak Limits acc. curve data points
                    var startIndex = DataPointListUtilities.IndexOfNearestPointAlongX(signal, start);
                    var endIndex = DataPointListUtilities.IndexOfNearestPointAlongX(signal, end);

                    if (startIndex >= endIndex)
                    {
                        result.Peaks.Remove(peak);
                        // The baseline is removed only for a one-peak group. In larger groups it
                        // stays even when every peak is dropped.
                        if (group.Count == 1)
                        {
                            result.Baselines.Remove(baseline);
                        }
                        continue;
                    }

                    var startPoint = signal[startIndex];
                    var endPoint = signal[endIndex];
                    UpdatePeakLimits(peak, startPoint, endPoint);
                }
            }
        }

        private static void UpdatePeakLimits(Peak peak, DataPoint newStartPoint, DataPoint newEndPoint)
        {
            // update rider limits
            if (peak.IsRider)
            {
                // The rider baseline is only widened, never narrowed, so it still covers the new
                // limits.
                var riderBaseline = (RiderBaseline)peak.RiderBaseline;

                if (newStartPoint.X < riderBaseline.StartPoint.X)
                {
                    riderBaseline.StartPoint = newStartPoint;
                }

                if (riderBaseline.EndPoint.X < newEndPoint.X)
                {
                    riderBaseline.EndPoint = newEndPoint;
                }
            }

            // update peak limits
            peak.StartPoint = newStartPoint;
            peak.EndPoint = newEndPoint;

            // update apex
            if (peak.ApexPoint.X < peak.StartPoint.X)
            {
                peak.PrimaryResults.ApexPoint = peak.StartPoint;
            }
            if (peak.ApexPoint.X > peak.EndPoint.X)
            {
                peak.PrimaryResults.ApexPoint = peak.EndPoint;
            }
        }
    }
}
