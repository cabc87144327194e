// Written for the build: the searches, clamps, integrals and crossings on sorted data point lists that
// the chromatogram evaluation (011) calls.
using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.DataPointTransformations
{
    /// <summary>Searches and sums over a list of data points sorted ascending by X.</summary>
    public static class DataPointListUtilities
    {
        /// <summary>The index of the point whose X lies nearest to x (the first or last point for an x outside the list).</summary>
        public static int IndexOfNearestPointAlongX(this IDataPointList points, double x)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (points.Count == 0)
            {
                throw new ArgumentException("The list has no points.", "points");
            }
            int after = FirstIndexAtOrAfter(points, x);
            if (after >= points.Count)
            {
                return points.Count - 1;
            }
            if (after == 0)
            {
                return 0;
            }
            return x - points[after - 1].X <= points[after].X - x ? after - 1 : after;
        }

        /// <summary>x moved into the X range of the list.</summary>
        public static double ClampToPointList(this IDataPointList points, double x)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (points.Count == 0)
            {
                return x;
            }
            return Math.Max(points[0].X, Math.Min(points[points.Count - 1].X, x));
        }

        /// <summary>The index of the smallest Y among the points between the two X values (in either order); false when no point lies there.</summary>
        public static bool TryGetIndexOfMinimum(this IDataPointList points, double startX, double endX, out int index)
        {
            return TryGetIndexOfExtremum(points, startX, endX, -1, out index);
        }

        /// <summary>The index of the largest Y among the points between the two X values (in either order); false when no point lies there.</summary>
        public static bool TryGetIndexOfMaximum(this IDataPointList points, double startX, double endX, out int index)
        {
            return TryGetIndexOfExtremum(points, startX, endX, 1, out index);
        }

        /// <summary>The point of smallest Y between the two X values (in either order); false when no point lies there.</summary>
        public static bool TryGetMinimum(this IDataPointList points, double startX, double endX, out DataPoint minimum)
        {
            int index;
            if (TryGetIndexOfMinimum(points, startX, endX, out index))
            {
                minimum = points[index];
                return true;
            }
            minimum = default(DataPoint);
            return false;
        }

        /// <summary>The point of largest Y between the two X values (in either order); false when no point lies there.</summary>
        public static bool TryGetMaximum(this IDataPointList points, double startX, double endX, out DataPoint maximum)
        {
            int index;
            if (TryGetIndexOfMaximum(points, startX, endX, out index))
            {
                maximum = points[index];
                return true;
            }
            maximum = default(DataPoint);
            return false;
        }

        /// <summary>The mean Y of the points between the two X values (in either order); NaN when no point lies there.</summary>
        public static double GetAverage(this IDataPointList points, double startX, double endX)
        {
            double low = Math.Min(startX, endX), high = Math.Max(startX, endX), sum = 0;
            int count = 0;
            for (int i = FirstIndexAtOrAfter(points, low); i < points.Count && points[i].X <= high; i++)
            {
                sum += points[i].Y;
                count++;
            }
            return count > 0 ? sum / count : double.NaN;
        }

        /// <summary>The mean X distance of neighbouring points from startIndex to endIndex (in either order); NaN for fewer than two points.</summary>
        public static double GetAverageStep(this IDataPointList points, int startIndex, int endIndex)
        {
            int first = Math.Max(0, Math.Min(startIndex, endIndex));
            int last = Math.Min(points.Count - 1, Math.Max(startIndex, endIndex));
            return last > first ? (points[last].X - points[first].X) / (last - first) : double.NaN;
        }

        /// <summary>The mean number of points per X unit from startIndex to endIndex (the inverse of the average step).</summary>
        public static double GetAverageRate(this IDataPointList points, int startIndex, int endIndex)
        {
            return 1 / GetAverageStep(points, startIndex, endIndex);
        }

        /// <summary>The index of the smallest Y of the points from startIndex to endIndex (both included, in either order).</summary>
        public static int GetIndexOfMinimumInIndexRange(this IDataPointList points, int startIndex, int endIndex)
        {
            return GetIndexOfExtremumInIndexRange(points, startIndex, endIndex, -1);
        }

        /// <summary>The index of the largest Y of the points from startIndex to endIndex (both included, in either order).</summary>
        public static int GetIndexOfMaximumInIndexRange(this IDataPointList points, int startIndex, int endIndex)
        {
            return GetIndexOfExtremumInIndexRange(points, startIndex, endIndex, 1);
        }

        /// <summary>The point of largest Y of the points from startIndex to endIndex (both included, in either order).</summary>
        public static DataPoint GetMaximumInIndexRange(this IDataPointList points, int startIndex, int endIndex)
        {
            return points[GetIndexOfMaximumInIndexRange(points, startIndex, endIndex)];
        }

        /// <summary>
        /// Walks from fromIndex towards toIndex and returns the first index whose Y has another sign than
        /// the Y at fromIndex (a zero counts as a crossing); null when the sign does not change.
        /// </summary>
        public static int? DetectZeroCrossing(this IDataPointList points, int fromIndex, int toIndex)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (points.Count == 0)
            {
                return null;
            }
            fromIndex = Math.Max(0, Math.Min(points.Count - 1, fromIndex));
            toIndex = Math.Max(0, Math.Min(points.Count - 1, toIndex));
            int step = toIndex >= fromIndex ? 1 : -1;
            double startSign = Math.Sign(points[fromIndex].Y);
            for (int i = fromIndex + step; step > 0 ? i <= toIndex : i >= toIndex; i += step)
            {
                double sign = Math.Sign(points[i].Y);
                if (sign == 0 || sign != startSign)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>The area under the straight lines between the points from startX to endX (negative for endX before startX).</summary>
        public static double Integrate(this IDataPointList points, double startX, double endX)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (endX < startX)
            {
                return -Integrate(points, endX, startX);
            }
            if (points.Count < 2 || endX == startX)
            {
                return 0;
            }
            double area = 0;
            double x = startX;
            double y = ValueAt(points, startX);
            int index = FirstIndexAtOrAfter(points, startX);
            if (index < points.Count && points[index].X == startX)
            {
                index++;
            }
            for (; index < points.Count && points[index].X < endX; index++)
            {
                DataPoint point = points[index];
                area += (point.X - x) * (point.Y + y) / 2;
                x = point.X;
                y = point.Y;
            }
            area += (endX - x) * (ValueAt(points, endX) + y) / 2;
            return area;
        }

        /// <summary>
        /// The point where the curve crosses the straight line through p1 and p2 within the X range from minX
        /// to maxX and between the two points; null when they do not cross there.
        /// </summary>
        public static DataPoint? GetIntersection(IDataPointInterpolation curve, double minX, double maxX, DataPoint p1, DataPoint p2, double tolerance)
        {
            if (curve == null)
            {
                throw new ArgumentNullException("curve");
            }
            double low = Math.Max(Math.Min(minX, maxX), Math.Min(p1.X, p2.X)) - tolerance;
            double high = Math.Min(Math.Max(minX, maxX), Math.Max(p1.X, p2.X)) + tolerance;
            if (low > high)
            {
                return null;
            }
            Func<double, double> difference = x => curve.SignalValue(x) - LinearInterpolation.SignalValue(x, p1, p2);
            double fLow = difference(low);
            double fHigh = difference(high);
            if (Math.Abs(fLow) <= tolerance)
            {
                return new DataPoint(low, curve.SignalValue(low));
            }
            if (Math.Abs(fHigh) <= tolerance)
            {
                return new DataPoint(high, curve.SignalValue(high));
            }
            if (Math.Sign(fLow) == Math.Sign(fHigh))
            {
                return null;
            }
            for (int i = 0; i < 200 && high - low > tolerance; i++)
            {
                double middle = (low + high) / 2;
                double fMiddle = difference(middle);
                if (Math.Sign(fMiddle) == Math.Sign(fLow))
                {
                    low = middle;
                    fLow = fMiddle;
                }
                else
                {
                    high = middle;
                }
            }
            double crossing = (low + high) / 2;
            return new DataPoint(crossing, curve.SignalValue(crossing));
        }

        /// <summary>The Y of the straight line between the points around x (the end points' Y outside the list).</summary>
        internal static double ValueAt(IDataPointList points, double x)
        {
            int after = FirstIndexAtOrAfter(points, x);
            if (after >= points.Count)
            {
                return points[points.Count - 1].Y;
            }
            if (after == 0)
            {
                return points[0].Y;
            }
            return LinearInterpolation.SignalValue(x, points[after - 1], points[after]);
        }

        /// <summary>The index of the first point with X at or after x; Count when there is none.</summary>
        internal static int FirstIndexAtOrAfter(IDataPointList points, double x)
        {
            int lower = 0;
            int upper = points.Count - 1;
            int result = points.Count;
            while (lower <= upper)
            {
                int middle = lower + (upper - lower) / 2;
                if (points[middle].X >= x)
                {
                    result = middle;
                    upper = middle - 1;
                }
                else
                {
                    lower = middle + 1;
                }
            }
            return result;
        }

        private static bool TryGetIndexOfExtremum(IDataPointList points, double startX, double endX, int sign, out int index)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            index = -1;
            double low = Math.Min(startX, endX);
            double high = Math.Max(startX, endX);
            double best = 0;
            for (int i = FirstIndexAtOrAfter(points, low); i < points.Count && points[i].X <= high; i++)
            {
                double value = sign * points[i].Y;
                if (index < 0 || value > best)
                {
                    index = i;
                    best = value;
                }
            }
            return index >= 0;
        }

        private static int GetIndexOfExtremumInIndexRange(IDataPointList points, int startIndex, int endIndex, int sign)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            int first = Math.Max(0, Math.Min(startIndex, endIndex));
            int last = Math.Min(points.Count - 1, Math.Max(startIndex, endIndex));
            if (first > last)
            {
                throw new ArgumentOutOfRangeException("startIndex");
            }
            int result = first;
            double best = sign * points[first].Y;
            for (int i = first + 1; i <= last; i++)
            {
                double value = sign * points[i].Y;
                if (value > best)
                {
                    result = i;
                    best = value;
                }
            }
            return result;
        }
    }
}
