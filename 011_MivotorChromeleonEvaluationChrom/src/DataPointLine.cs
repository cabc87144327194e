using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// The straight line through two data points (a baseline segment, a tangent or a chord of a signal).
    /// Values off the segment are read from the line extended beyond its points.
    /// </summary>
    public struct DataPointLine : IDataPointInterpolation
    {
        public DataPointLine(DataPoint start, DataPoint end)
        {
            Start = start;
            End = end;
        }

        public DataPointLine(double startX, double startY, double endX, double endY)
            : this(new DataPoint(startX, startY), new DataPoint(endX, endY))
        {
        }

        public DataPoint Start { get; }

        public DataPoint End { get; }

        /// <summary>The change of Y per unit of X; infinite for a vertical line.</summary>
        public double Slope
        {
            get { return (End.Y - Start.Y) / (End.X - Start.X); }
        }

        /// <summary>The X distance from start to end.</summary>
        public double Dx
        {
            get { return End.X - Start.X; }
        }

        /// <summary>The Y of the line at X (<see cref="SignalValue"/>).</summary>
        public double GetYOfX(double x)
        {
            return SignalValue(x);
        }

        /// <summary>The part of the line (extended) between the two X values.</summary>
        public DataPointLine GetSegmentFromXRange(double fromX, double toX)
        {
            return new DataPointLine(fromX, SignalValue(fromX), toX, SignalValue(toX));
        }

        /// <summary>The Y of the line at X; for two points at the same X, the mean of their Y.</summary>
        public double SignalValue(double x)
        {
            double dx = End.X - Start.X;
            if (dx == 0)
            {
                return (Start.Y + End.Y) / 2;
            }
            return Start.Y + (x - Start.X) * (End.Y - Start.Y) / dx;
        }

        /// <summary>How far the point lies above the line (negative below it).</summary>
        public double VerticalDistance(DataPoint point)
        {
            return point.Y - SignalValue(point.X);
        }

        /// <summary>The segment from point index to point index + 1 of the list.</summary>
        public static DataPointLine GetSegment(IDataPointList points, int index)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            return new DataPointLine(points[index], points[index + 1]);
        }

        /// <summary>
        /// The segment of the list whose X range holds x, the first or last segment for an x outside the
        /// list; null for a list of fewer than two points.
        /// </summary>
        public static DataPointLine? GetSegmentContaining(IDataPointList points, double x)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            if (points.Count < 2)
            {
                return null;
            }
            int index = Math.Max(0, Math.Min(points.IndexAtOrBefore(x), points.Count - 2));
            return GetSegment(points, index);
        }

        /// <summary>The point where the two lines (extended) cross; null for parallel lines.</summary>
        public static DataPoint? Intersect(DataPointLine first, DataPointLine second)
        {
            double dx1 = first.End.X - first.Start.X;
            double dy1 = first.End.Y - first.Start.Y;
            double dx2 = second.End.X - second.Start.X;
            double dy2 = second.End.Y - second.Start.Y;
            double denominator = dx1 * dy2 - dy1 * dx2;
            if (denominator == 0 || double.IsNaN(denominator))
            {
                return null;
            }
            double t = ((second.Start.X - first.Start.X) * dy2 - (second.Start.Y - first.Start.Y) * dx2) / denominator;
            return new DataPoint(first.Start.X + t * dx1, first.Start.Y + t * dy1);
        }
    }
}
