using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram {
  /// <summary>
  /// Contains efficient methods to determine if doubles are equivalent.
  /// </summary>
  internal static class Accuracy {

    public const double Epsilon = 1e-12;

    public static bool EpsilonEquals(this double a, double b) {
      return EpsilonEquals(a, b, Epsilon);
    }

    /// <summary>
    /// The comparison is strict, so a difference exactly equal to epsilon counts as unequal; a
    /// negative epsilon makes every pair unequal.
    /// </summary>
    public static bool EpsilonEquals(this double a, double b, double epsilon) {
      return System.Math.Abs(a - b) < epsilon;
    }

    public static bool EpsilonEquals(this RawData.DataPoint a, RawData.DataPoint b, double epsilon) {
      return EpsilonEquals(a.X, b.X, epsilon) && EpsilonEquals(a.Y, b.Y, epsilon);
    }

    public static bool IsEpsilonZero(double a) {
      return EpsilonEquals(a, 0.0d);
    }

    /// <summary>
    /// Widens both bounds by Epsilon, so 1.0 + 1e-13 still counts as inside [0, 1].
    /// </summary>
    public static bool IsInRange(double v, double min, double max) {
      return v >= min - Epsilon && v <= max + Epsilon;
    }

    /// <summary>
    /// Snaps a value lying just outside a bound by at most Epsilon onto that bound; any other value
    /// is left unchanged and the result only says whether it lies inside [min, max].
    /// </summary>
    public static bool ClampToRange(ref double v, double min, double max) {
      if (v < min && v >= min - Epsilon) {
        v = min;
        return true;
      }
      if (v > max && v <= max + Epsilon) {
        v = max;
        return true;
      }
      return v >= min && v <= max;
    }

    /// <summary>
    /// True when v is within Epsilon of either bound or beyond it, so values that only touch a
    /// bound are treated as outside the open interval.
    /// </summary>
    public static bool IsOutsideOpenRange(
      double v,
      double min,
      double max
    ) {
      return v <= min + Epsilon || max <= v + Epsilon;
    }

    public static bool LessOrEqual(this double lhs, double rhs) {
      return lhs < rhs + Epsilon;
    }

    public static bool GreaterOrEqual(this double lhs, double rhs) {
      return lhs > rhs - Epsilon;
    }
    
    /// <summary>
    /// Compares two floating point values.
    /// </summary>
    /// <param name="lhs">value 1.</param>
    /// <param name="rhs">value 2.</param>
    /// <param name="epsilon">the margin of error in the comparison; defaults to Epsilon (1e-12).</param>
    /// <returns>true if the values are equal.</returns>
    [Pure]
    public static bool RelativeEpsilonEquals(double lhs,
                                             double rhs,
                                             double epsilon = Epsilon) {
      // Handle the degenerate case where the two values are nearly identical.
      double difference = System.Math.Abs(lhs - rhs);
      if (difference < epsilon) {
        return true;
      }
      
      // Handle using a fixed-epsilon or relative epsilon whichever is greatest.
      double largerInput = System.Math.Max(System.Math.Abs(lhs), System.Math.Abs(rhs));
      // Scales the tolerance by the larger magnitude: for 1e6 and 1e6 + 1e-7 the allowed
      // difference is about 1e-6, so they compare equal.
      return (difference < largerInput*epsilon);
    }
  }
}
