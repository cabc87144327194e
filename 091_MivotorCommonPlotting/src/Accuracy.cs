// Missing from the tree; written from its callers (020's gradient segments; 062 uses it too):
// comparisons of doubles within a tolerance.
using System;

namespace Mivotor.Common.Plotting
{
    public static class Accuracy
    {
        public const double Epsilon = 1e-12;

        public static bool EpsilonEquals(double a, double b)
        {
            return EpsilonEquals(a, b, Epsilon);
        }

        public static bool EpsilonEquals(double a, double b, double epsilon)
        {
            return Math.Abs(a - b) < epsilon;
        }
    }
}
