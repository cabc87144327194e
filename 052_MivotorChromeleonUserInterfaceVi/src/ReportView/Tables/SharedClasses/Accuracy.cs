/*
 * Compares doubles with a fixed absolute tolerance of 1e-12, so values that differ only by
 * rounding noise count as equal or in range.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal static class Accuracy
    {
        public const double Epsilon = 1e-12;

        public static bool EpsilonEquals(double a, double b)
        {
            return EpsilonEquals(a, b, Epsilon);
        }

        public static bool EpsilonEquals(double a, double b, double epsilon)
        {
            // The comparison is strict, so values that differ by exactly epsilon are not equal.
            return Math.Abs(a - b) < epsilon;
        }

        public static bool IsEpsilonZero(double a)
        {
            return EpsilonEquals(a, 0.0);
        }

        public static bool IsInRange(double v, double min, double max)
        {
            return v >= min - Epsilon && v <= max + Epsilon;
        }

        /// <summary>
        /// Snaps a value lying at most epsilon outside the range onto the nearest bound and reports
        /// it as in range. For example, with min 0 and v -1e-13, v becomes 0 and the result is
        /// true.
        /// </summary>
        public static bool IsInRange(ref double v, double min, double max)
        {
            bool result;

            if (v < min && v >= min - Epsilon)
            {
                v = min;
                result = true;
            }
            else if (v > max && v <= max + Epsilon)
            {
                v = max;
                result = true;
            }
            else
            {
                result = v >= min && v <= max;
            }

            return result;
        }

        /// <summary>
        /// The tolerance is added to rhs, so lhs may exceed rhs by less than epsilon and still
        /// pass.
        /// </summary>
        public static bool LessOrEqual(double lhs, double rhs)
        {
            return lhs < rhs + Epsilon;
        }

        public static bool GreaterOrEqual(double lhs, double rhs)
        {
            return lhs > rhs - Epsilon;
        }
    }
}
