using System;

namespace Mivotor.Chromeleon.RawData
{
    /// <summary>
    /// The natural cubic spline through the points (sorted ascending by X): between two points a cubic
    /// whose first and second derivatives go on smoothly, with no curvature at the ends. Outside the
    /// points the first or last cubic goes on.
    /// </summary>
    public class CubicSplineInterpolation : IDataPointInterpolation
    {
        private readonly double[] m_X;
        private readonly double[] m_Y;
        private readonly double[] m_SecondDerivatives;

        public CubicSplineInterpolation(IDataPointList sourcePoints)
        {
            if (sourcePoints == null)
            {
                throw new ArgumentNullException("sourcePoints");
            }
            if (sourcePoints.Count < 2)
            {
                string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.ErrorTooFewInterpolationPoints, 2, sourcePoints.Count);
                throw new ArgumentException(message);
            }
            DataPointList.VerifyPointsAreSortedAscending(sourcePoints);

            int n = sourcePoints.Count;
            m_X = new double[n];
            m_Y = new double[n];
            for (int i = 0; i < n; i++)
            {
                m_X[i] = sourcePoints[i].X;
                m_Y[i] = sourcePoints[i].Y;
            }

            // Tridiagonal system of the second derivatives (natural ends: zero), solved forward and back.
            m_SecondDerivatives = new double[n];
            var u = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                double sig = (m_X[i] - m_X[i - 1]) / (m_X[i + 1] - m_X[i - 1]);
                double p = sig * m_SecondDerivatives[i - 1] + 2.0;
                m_SecondDerivatives[i] = (sig - 1.0) / p;
                double slopes = (m_Y[i + 1] - m_Y[i]) / (m_X[i + 1] - m_X[i]) - (m_Y[i] - m_Y[i - 1]) / (m_X[i] - m_X[i - 1]);
                u[i] = (6.0 * slopes / (m_X[i + 1] - m_X[i - 1]) - sig * u[i - 1]) / p;
            }
            m_SecondDerivatives[n - 1] = 0;
            for (int k = n - 2; k >= 0; k--)
            {
                m_SecondDerivatives[k] = m_SecondDerivatives[k] * m_SecondDerivatives[k + 1] + u[k];
            }
        }

        public double SignalValue(double x)
        {
            int n = m_X.Length;
            // The interval [lo, hi] holding x (the first or last one outside the points).
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int middle = (hi + lo) / 2;
                if (m_X[middle] > x)
                {
                    hi = middle;
                }
                else
                {
                    lo = middle;
                }
            }
            double h = m_X[hi] - m_X[lo];
            if (h == 0)
            {
                return (m_Y[lo] + m_Y[hi]) / 2.0;
            }
            double a = (m_X[hi] - x) / h;
            double b = (x - m_X[lo]) / h;
            return a * m_Y[lo] + b * m_Y[hi]
                + ((a * a * a - a) * m_SecondDerivatives[lo] + (b * b * b - b) * m_SecondDerivatives[hi]) * (h * h) / 6.0;
        }
    }
}
