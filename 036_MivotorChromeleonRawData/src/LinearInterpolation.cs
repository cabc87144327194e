using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.RawData
{
	public class LinearInterpolation : IDataPointInterpolation
	{
		private IDataPointList m_SourcePoints;

		public LinearInterpolation(IDataPointList sourcePoints)
		{
			if (sourcePoints == null)
			{
				throw new ArgumentNullException("sourcePoints");
			}
			// Two points are the minimum needed to define a line for interpolation or
			// extrapolation.
			if (sourcePoints.Count < 2)
			{
				string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.ErrorTooFewInterpolationPoints, 2, sourcePoints.Count);
				throw new ArgumentException(message);
			}
			DataPointList.VerifyPointsAreSortedAscending(sourcePoints);
			m_SourcePoints = sourcePoints;
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "x is used in an appropriate context.")]
		public static double SignalValue(double x, DataPoint point1, DataPoint point2)
		{
			double rSignalValue;

			// Equal X values would divide by zero, so the mean of the two Y values is used
			// instead.
			if (point1.X == point2.X)
			{
				// Safety code to avoid division by zero when points are directly above each other:
				rSignalValue = (point1.Y + point2.Y) / 2.0;
			}
			else if (x == point2.X)
			{
				// Safety code to avoid failure in the order of floating point computations below
				// (the error amounted to 1 sample in a test case); this
				// code could be omitted without changing the floating point outcome but only by
				// someone familiar with this disclaimer.
				rSignalValue = point2.Y;
			}
			else
			{
				// Example: x = 1.5 between (1,10) and (2,20) gives 10 + 0.5·10 / 1 = 15. The same
				// formula extrapolates when x is outside the two points.
				rSignalValue = point1.Y + ((x - point1.X) * (point2.Y - point1.Y)) / (point2.X - point1.X);
			}

			return rSignalValue;
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "x is used in an appropriate context.")]
		public static DataPoint InterpolateAt(double x, IDataPointList points)
		{
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}

			int count = points.Count;

			if (count == 0)
			{
				// With no points, the signal is 0 at every x.
				return new DataPoint(x, 0);
			}
			else if (count == 1)
			{
				return new DataPoint(x, points[0].Y);
			}

			// Find x-lateral position within a linear curve through the given series of (x, y) data points; then
			// interpolate; check whether returned data point matches correct type/format for floating point series. Note:
			// This won't work for acquisition timestamps.

			int index1 = 0;

			// At or left of the first point, the first pair is used, so such x is extrapolated
			// from points 0 and 1.
			if (x > points[0].X)
			{
				index1 = points.IndexAtOrBefore(x);
				// At or beyond the last point, the last pair is used, because index1 + 1 must
				// exist.
				if (index1 == count - 1)
				{
					--index1;
				}
			}

			return new DataPoint(x, SignalValue(x, points[index1], points[index1 + 1]));
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "x is used in an appropriate context.")]
		public double SignalValue(double x)
		{
			double rSignalValue;

			// Checked again here because the source list may have shrunk since the constructor
			// ran.
			if (m_SourcePoints.Count < 2)
			{
				string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.ErrorTooFewInterpolationPoints, 2, m_SourcePoints.Count);
				throw new InvalidOperationException(message);
			}

			DataPoint point1;
			DataPoint point2;

			// Find x-lateral position within a linear curve through the given series of (x, y) data points; then
			// interpolate; check whether returned data point matches correct type/format for floating point series. Note:
			// This won't work for acquisition timestamps.
			if (x < m_SourcePoints[0].X)
			{
				// Left of the data, the line through the first two points is extended.
				point1 = m_SourcePoints[0];
				point2 = m_SourcePoints[1];
				rSignalValue = SignalValue(x, point1, point2);
			}
			else
			{
				int index1 = m_SourcePoints.IndexAtOrBefore(x);
				point1 = m_SourcePoints[index1];
				if (point1.X == x)
				{
					// Don't need to interpolate:
					rSignalValue = point1.Y;
				}
				else
				{
					if (index1 < m_SourcePoints.Count - 1)
					{
						// Interpolate between index1 and index1 + 1:
						point2 = m_SourcePoints[index1 + 1];
						rSignalValue = SignalValue(x, point1, point2);
					}
					else
					{
						// No point (index1 + 1) exists; extrapolate between index1 - 1 and index1:
						point2 = m_SourcePoints[index1 - 1];
						// Arguments are reversed so that point1 keeps the lower X; the line is
						// then extended past the last point.
						rSignalValue = SignalValue(x, point2, point1);
					}
				}
			}

			return rSignalValue;
		}
	}
}
