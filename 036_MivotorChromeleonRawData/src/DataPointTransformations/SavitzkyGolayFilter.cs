// Written for the build: the Savitzky-Golay filters and filtered lists the chromatogram evaluation (011)
// derives its smoothed signal, slope and curvature with.
using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.DataPointTransformations
{
    /// <summary>
    /// A Savitzky-Golay filter: a polynomial of the degree fitted by least squares to a window of the width
    /// (an odd number of equidistant points); the filter's weights give the polynomial's value or
    /// derivative at a point of the window.
    /// </summary>
    public class SavitzkyGolayFilter
    {
        public SavitzkyGolayFilter(int width, int degree)
        {
            if (width < 1)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (degree < 0)
            {
                throw new ArgumentOutOfRangeException("degree");
            }
            Width = width % 2 == 0 ? width + 1 : width;
            Degree = degree;
        }

        public int Width { get; private set; }

        public int Degree { get; private set; }

        public int HalfWidth
        {
            get { return Width / 2; }
        }

        /// <summary>
        /// The weights of the points at offsets 0 .. count-1 of a window of count points (count of at least
        /// one) that give the derivative of the order at offset position, in units of one point step.
        /// </summary>
        public static double[] GetWeights(int count, int degree, int derivative, double position)
        {
            int terms = Math.Min(degree, count - 1) + 1;
            if (derivative >= terms)
            {
                return new double[count];
            }
            double center = (count - 1) / 2.0;
            // Normal equations of the least squares fit in powers of (offset - center).
            var normal = new double[terms, terms];
            for (int k = 0; k < count; k++)
            {
                double t = k - center;
                for (int i = 0; i < terms; i++)
                {
                    for (int j = 0; j < terms; j++)
                    {
                        normal[i, j] += Math.Pow(t, i + j);
                    }
                }
            }
            double[,] inverse = Invert(normal, terms);

            // d^derivative/dt^derivative of sum_i c_i t^i at p: sum_i c_i i!/(i-derivative)! p^(i-derivative).
            double p = position - center;
            var factors = new double[terms];
            for (int i = derivative; i < terms; i++)
            {
                double factor = 1;
                for (int f = i; f > i - derivative; f--)
                {
                    factor *= f;
                }
                factors[i] = factor * Math.Pow(p, i - derivative);
            }

            var weights = new double[count];
            for (int k = 0; k < count; k++)
            {
                double t = k - center;
                double weight = 0;
                for (int i = 0; i < terms; i++)
                {
                    if (factors[i] == 0)
                    {
                        continue;
                    }
                    double coefficient = 0;
                    for (int j = 0; j < terms; j++)
                    {
                        coefficient += inverse[i, j] * Math.Pow(t, j);
                    }
                    weight += factors[i] * coefficient;
                }
                weights[k] = weight;
            }
            return weights;
        }

        private static double[,] Invert(double[,] matrix, int n)
        {
            var a = (double[,])matrix.Clone();
            var inverse = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                inverse[i, i] = 1;
            }
            for (int column = 0; column < n; column++)
            {
                int pivot = column;
                for (int row = column + 1; row < n; row++)
                {
                    if (Math.Abs(a[row, column]) > Math.Abs(a[pivot, column]))
                    {
                        pivot = row;
                    }
                }
                for (int j = 0; j < n; j++)
                {
                    double swap = a[column, j]; a[column, j] = a[pivot, j]; a[pivot, j] = swap;
                    swap = inverse[column, j]; inverse[column, j] = inverse[pivot, j]; inverse[pivot, j] = swap;
                }
                double diagonal = a[column, column];
                for (int j = 0; j < n; j++)
                {
                    a[column, j] /= diagonal;
                    inverse[column, j] /= diagonal;
                }
                for (int row = 0; row < n; row++)
                {
                    if (row == column)
                    {
                        continue;
                    }
                    double factor = a[row, column];
                    for (int j = 0; j < n; j++)
                    {
                        a[row, j] -= factor * a[column, j];
                        inverse[row, j] -= factor * inverse[column, j];
                    }
                }
            }
            return inverse;
        }
    }

    /// <summary>A list of points filtered by a Savitzky-Golay filter, at the X of the source points.</summary>
    public static class ConvolutedDataPointList
    {
        /// <summary>
        /// The smoothed signal (order 0) or its first or second derivative, per unit of X for points a step
        /// apart. Near the ends, where the window does not fit around a point, the polynomial fitted to the
        /// first or last window is read at the point.
        /// </summary>
        public static IDataPointList GetDerivative(IDataPointList source, SavitzkyGolayFilter filter, int order, double step)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            int count = source.Count;
            var result = new DataPointList(count);
            if (count == 0)
            {
                return result;
            }
            int width = Math.Min(filter.Width, count % 2 == 0 ? count - 1 : count);
            int half = width / 2;
            double scale = Math.Pow(step, order);
            double[] center = SavitzkyGolayFilter.GetWeights(width, filter.Degree, order, half);
            for (int i = 0; i < count; i++)
            {
                int windowStart;
                double[] weights;
                if (i < half)
                {
                    windowStart = 0;
                    weights = SavitzkyGolayFilter.GetWeights(width, filter.Degree, order, i);
                }
                else if (i >= count - half)
                {
                    windowStart = count - width;
                    weights = SavitzkyGolayFilter.GetWeights(width, filter.Degree, order, i - windowStart);
                }
                else
                {
                    windowStart = i - half;
                    weights = center;
                }
                double value = 0;
                for (int k = 0; k < width; k++)
                {
                    value += weights[k] * source[windowStart + k].Y;
                }
                result.Add(new DataPoint(source[i].X, value / scale));
            }
            return result;
        }
    }
}
