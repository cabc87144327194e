// Written for the build: the comparisons of times and values within the accuracy of data points that
// the workbook import (067) calls.
using System;

namespace Mivotor.Chromeleon.DataPointTransformations
{
    /// <summary>Compares doubles within an absolute epsilon of 1e-12.</summary>
    public static class Compare
    {
        public const double Epsilon = 1e-12;

        public static bool EpsilonEquals(double a, double b)
        {
            return Math.Abs(a - b) < Epsilon;
        }

        /// <summary>Whether lhs is greater than rhs, or equal within the epsilon.</summary>
        public static bool GreaterOrEqual(double lhs, double rhs)
        {
            return lhs > rhs - Epsilon;
        }
    }
}
