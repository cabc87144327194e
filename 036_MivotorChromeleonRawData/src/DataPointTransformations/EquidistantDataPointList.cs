// Written for the build: a signal resampled at equal steps, as the chromatogram evaluation (011) makes it.
using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.DataPointTransformations
{
    /// <summary>Points at origin + i * step, their values read from an interpolation when the list is made.</summary>
    public class EquidistantDataPointList : IDataPointList
    {
        /// <summary>
        /// Points are computed once in the constructor; the interpolation is not kept.
        /// </summary>
        private readonly DataPoint[] m_Points;
        private readonly double m_Origin;
        private readonly double m_Step;

        public EquidistantDataPointList(int count, double step, double origin, IDataPointInterpolation interpolation)
        {
            if (interpolation == null)
            {
                throw new ArgumentNullException("interpolation");
            }
            // A count of zero gives an empty list.
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            m_Origin = origin;
            m_Step = step;
            m_Points = new DataPoint[count];
            for (int i = 0; i < count; i++)
            {
                // X is computed from the origin and the index each time, not by adding step
                // repeatedly, so rounding does not build up along the list.
                double x = origin + i * step;
                m_Points[i] = new DataPoint(x, interpolation.SignalValue(x));
            }
        }

        public int Count
        {
            get { return m_Points.Length; }
        }

        public DataPoint this[int index]
        {
            get { return m_Points[index]; }
        }

        public int IndexAtOrBefore(double x)
        {
            // Infinity would not convert to a usable int index, so it maps straight to the last
            // index.
            if (double.IsPositiveInfinity(x))
            {
                return Count - 1;
            }
            // The 1e-12 nudge stops an X on the grid from falling one index low through rounding.
            // Example: with origin 0, step 0.5 and 5 points, x 1.2 gives floor(2.4) = 2, x -1
            // gives -2 clamped to -1, and x 10 gives 20 clamped to 4.
            int index = (int)Math.Floor((x - m_Origin + 1e-12) / m_Step);
            return Math.Max(-1, Math.Min(Count - 1, index));
        }

        public int IndexAtOrAfter(double x)
        {
            if (x < m_Origin)
            {
                return 0;
            }
            // The same grid with ceiling and the nudge subtracted: x 1.2 gives 3, x 1.0 gives 2,
            // and x 10 gives 20 limited to Count, 5, meaning no point lies at or after it.
            int index = (int)Math.Ceiling((x - m_Origin - 1e-12) / m_Step);
            return Math.Min(Count, index);
        }

        public IEnumerator<DataPoint> GetEnumerator()
        {
            return ((IEnumerable<DataPoint>)m_Points).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A natural cubic spline through the points of a list (straight lines for two points).</summary>
    public class CubicInterpolation : IDataPointInterpolation
    {
        private readonly double[] m_X;
        private readonly double[] m_Y;
        private readonly double[] m_SecondDerivatives;

        public CubicInterpolation(IDataPointList points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }
            int n = points.Count;
            if (n == 0)
            {
                throw new ArgumentException("The list has no points.", "points");
            }
            m_X = new double[n];
            m_Y = new double[n];
            for (int i = 0; i < n; i++)
            {
                m_X[i] = points[i].X;
                m_Y[i] = points[i].Y;
            }
            m_SecondDerivatives = new double[n];
            // With fewer than three points all second derivatives stay zero, and SignalValue then
            // reduces to straight lines between points.
            if (n < 3)
            {
                return;
            }
            // Tridiagonal system of the natural spline (second derivatives zero at both ends).
            var u = new double[n];
            // Forward sweep: m_SecondDerivatives[i] briefly holds the elimination coefficient and
            // u[i] the reduced right side. Index 0 keeps zero in both arrays, which makes the
            // start natural.
            for (int i = 1; i < n - 1; i++)
            {
                double h0 = m_X[i] - m_X[i - 1];
                double h1 = m_X[i + 1] - m_X[i];
                // Repeated or descending X would divide by zero, so that row keeps zeros.
                if (h0 <= 0 || h1 <= 0)
                {
                    continue;
                }
                double sigma = h0 / (h0 + h1);
                double p = sigma * m_SecondDerivatives[i - 1] + 2;
                m_SecondDerivatives[i] = (sigma - 1) / p;
                double d = (m_Y[i + 1] - m_Y[i]) / h1 - (m_Y[i] - m_Y[i - 1]) / h0;
                u[i] = (6 * d / (h0 + h1) - sigma * u[i - 1]) / p;
            }
            m_SecondDerivatives[n - 1] = 0;
            // Back substitution turns the stored coefficients into the second derivatives,
            // starting from the zero set at the last point.
            for (int i = n - 2; i >= 0; i--)
            {
                m_SecondDerivatives[i] = m_SecondDerivatives[i] * m_SecondDerivatives[i + 1] + u[i];
            }
        }

        public double SignalValue(double x)
        {
            int n = m_X.Length;
            if (n == 1)
            {
                return m_Y[0];
            }
            // Outside the point range the end values are held constant instead of extrapolating.
            if (x <= m_X[0])
            {
                return m_Y[0];
            }
            if (x >= m_X[n - 1])
            {
                return m_Y[n - 1];
            }
            int high = Array.BinarySearch(m_X, x);
            if (high >= 0)
            {
                return m_Y[high];
            }
            // The complement of a negative BinarySearch result is the first index with a larger X,
            // so low and high bracket x. Example: for X 1, 2, 3 and x 1.25, high is 1, low 0, a
            // 0.75 and b 0.25.
            high = ~high;
            int low = high - 1;
            double h = m_X[high] - m_X[low];
            if (h <= 0)
            {
                // Equal neighbouring X leave no interval to weight, so their mean is returned.
                return (m_Y[low] + m_Y[high]) / 2;
            }
            double a = (m_X[high] - x) / h;
            double b = (x - m_X[low]) / h;
            return a * m_Y[low] + b * m_Y[high]
                + ((a * a * a - a) * m_SecondDerivatives[low] + (b * b * b - b) * m_SecondDerivatives[high]) * h * h / 6;
        }
    }
}
