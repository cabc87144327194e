using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.RawData;
using System;
using System.Collections.Generic;
using System.Linq;
using DPL = Mivotor.Chromeleon.DataPointTransformations.DataPointListUtilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
    /// <summary>
    /// Helper class that provides skimming algorithm functions
    /// </summary>
    public static class SkimmingHelper
    {
        #region Internal methods

        /// <summary>
        /// Chooses the proper method for resolving a given rider split in a group of riders
        /// </summary>
        /// <param name="skimmingMode">The rider skimming mode to resolve the rider split by</param>
        /// <param name="estimator">The estimator of the tangential baseline</param>
        /// <returns>The method for resolving the rider split in a group of riders</returns>
        internal static ISkimming CreateSkimming(RiderSkimming skimmingMode, TangentialBaselineEstimator estimator)
        {
            // FixUpperDelimiter distinguishes Tangential (delimiters may move, riders get
            // FixedEnd) from IntersectBaselineAlwaysTangential (delimiters are kept).
            switch (skimmingMode)
            {
                case RiderSkimming.TangentialAtLowerPeakEnd:
                    return new TangentialSkimming(estimator, fixUpperDelimiter: false);
                case RiderSkimming.TangentialAtBothPeakEnds:
                    return new TangentialSkimming(estimator, fixUpperDelimiter: true);
                case RiderSkimming.Exponential:
                    return new ExponentialSkimming(estimator);
            }
            // Any enum value without a case here throws, so a new skimming mode must be added to
            // this switch.
            throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(skimmingMode);
        }

        /// <summary>
        /// <para>
        /// Assign baselines and peak types to identified riders in a group
        /// forming a continuous series between result start and end point. Startpoint of left-most peak and
        /// endpoint of right-most peak are replaced according to the newly identified baseline.
        /// </para>
        /// 
        /// An apex lying outside the adjusted delimiters is moved onto them.
        /// </summary>
        internal static void SetRiderBaselines(IList<Peak> riders, int startIndex, int endIndex, RiderBaseline riderBaseline, PeakTypes additionalPeakTypeFlags = PeakTypes.None)
        {
            // Every rider in the segment, from startIndex to endIndex inclusive, gets the same
            // baseline. The flags are OR-ed in, so existing types are kept.
            for (int i = startIndex; i <= endIndex; ++i)
            {
                Peak peak = riders[i];
                peak.RiderBaseline = riderBaseline;
                peak.Type |= additionalPeakTypeFlags;
            }

            // Update start and end-point, for left-most and right-most peak
            Peak leftPeak = riders[startIndex];
            // Only the outer delimiters move. Inner boundaries between adjacent riders of the
            // segment keep their values.
            leftPeak.StartPoint = riderBaseline.StartPoint;
            Peak rightPeak = riders[endIndex];
            rightPeak.EndPoint = riderBaseline.EndPoint;
            PrimaryResults leftPr = leftPeak.PrimaryResults;
            PrimaryResults rightPr = rightPeak.PrimaryResults;
            // When a delimiter moves past the apex, the apex is clamped onto it so that start <=
            // apex <= end still holds.
            if (leftPr.ApexPoint.X < leftPeak.StartPoint.X)
            {
                leftPr.ApexPoint = leftPeak.StartPoint;
            }
            if (rightPeak.EndPoint.X < rightPr.ApexPoint.X)
            {
                rightPr.ApexPoint = rightPeak.EndPoint;
            }
        }
        #endregion Internal methods

        #region Public methods
        /// <summary>
        /// True when the point is on or below the line through hull points index-1 and index. In
        /// that case hull point index is not part of the upper hull.
        /// </summary>
        private static bool IsBelow(DataPoint[] hullPoints, int index, DataPoint point)
        {
            // the y value is relative to the line made by the last and current points
            return new DataPointLine(hullPoints[index - 1], hullPoints[index]).VerticalDistance(point) <= 0;
        }

        /// <summary>
        /// The resulting list is the convex hull of the given data point list inside the boundaries given by the indices
        /// </summary>
        /// <param name="points">The list of points that is checked with the Convex Hull algorithm</param>
        /// <param name="startIndex">The start of the time interval that is considered for the convex hull</param>
        /// <param name="endIndex">The end of the time interval that is considered for the convex hull</param>
        /// <returns>The points that form the convex hull of the argument point list</returns>
        public static DataPointList ConvexHull(IDataPointList points, int startIndex, int endIndex)
        {
            // Equal indices are allowed and yield a one-point hull.
            if (startIndex > endIndex)
            {
                throw new ArgumentException(Resources.ErrorStartIndexMustBeLessThanEndIndex);
            }
            // The hull can never hold more points than the range, so this array never overflows.
            DataPoint[] hullPoints = new DataPoint[endIndex - startIndex + 1];
            // first point in sequence is always on hull
            hullPoints[0] = points[startIndex];
            // k is the number of hull points so far; the hull occupies hullPoints[0..k-1].
            int k = 1;
            for (int i = startIndex + 1; i <= endIndex; ++i)
            {
                DataPoint point = points[i];
                // look for hull
                for (; k > 1 && IsBelow(hullPoints, k - 1, point); --k) { }

                hullPoints[k] = point;
                ++k;
            }

            // Only the first k entries are valid; the slots after them hold stale or default
            // points.
            return new DataPointList(hullPoints.Take(k));
        }
        #endregion
    }
}
