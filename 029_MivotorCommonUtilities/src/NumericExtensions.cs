/*
 * Supplies tolerance-based comparisons for float and double that can be called as extension
 * methods. Every EpsilonGreaterOrEqual and EpsilonLessOrEqual overload first tries the strict
 * operator and then falls back to an EpsilonEquals overload, which tests whether the absolute
 * difference is strictly below a tolerance. Overloads without an epsilon use the fixed
 * MachineEpsilonSingle or MachineEpsilonDouble constant, while those with one use the larger of
 * the caller's value and that constant. Mixed float and double overloads narrow the double side to
 * float before the equality test, so that test runs at float precision. If either operand is NaN,
 * every comparison method returns false.
 */
using System;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Static class used to hold extension methods used in numerical comparisons.
    /// </summary>
    public static class NumericExtensions
    {
        /// <summary>
        /// The float machine epsilon. Will be the lower limit for number comparisons
        /// when using the comparison extension methods.
        /// </summary>
        public const float MachineEpsilonSingle = 5.96e-08f;

        /// <summary>
        /// The double machine epsilon. Will be the lower limit for number comparisons
        /// when using the comparison extension methods.
        /// </summary>
        public const double MachineEpsilonDouble = 1.11e-16;

        /// <summary>
        /// Returns machine epsilon in a float for the given float value
        /// </summary>
        /// <param name="instanceValue">The float value to determine the machine epsilon for.</param>
        /// <returns>machine epsilon float</returns>
        public static float MachineEpsilon(this float instanceValue)
        {
            // instanceValue is never read, so every float, including NaN and infinities, gets the
            // same constant; the receiver's type only selects this overload over the double one.
            return MachineEpsilonSingle;
        }

        /// <summary>
        /// Returns machine epsilon in a double for the given double value
        /// </summary>
        /// <param name="instanceValue">The double value to determine the machine epsilon for.</param>
        /// <returns>machine epsilon double</returns>
        public static double MachineEpsilon(this double instanceValue)
        {
            // Likewise returns MachineEpsilonDouble for any double without reading instanceValue.
            return MachineEpsilonDouble;
        }

        #region EpsilonEquals

        /// <summary>
        /// Compares two floating point values for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The float value this method is being used on.</param>
        /// <param name="comparisonValue">The other float value to compare epsilon equality to.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this float instanceValue, float comparisonValue, float epsilon)
        {
            // Math.Max puts a floor under the tolerance at MachineEpsilonSingle, so a zero or
            // negative epsilon still accepts differences under 5.96e-08. The test is strict: with
            // epsilon 0.5f, 1.0f and 1.5f differ by exactly 0.5 and are not equal, while 1.0f and
            // 1.25f differ by 0.25 and are.
            return Math.Abs(instanceValue - comparisonValue) < Math.Max(epsilon, MachineEpsilonSingle);
        }

        /// <summary>
        /// Compares two floating point values for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The float value this method is being used on.</param>
        /// <param name="comparisonValue">The other float value to compare epsilon equality to.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this float instanceValue, float comparisonValue)
        {
            // There is no caller tolerance and no floor here: the difference must be strictly
            // below 5.96e-08. Near 1.0f, adjacent floats are about 1.19e-07 apart, so 1.0f and the
            // next float up compare unequal. For finite values that both have magnitude 1 or more,
            // this overload passes only identical values.
            return Math.Abs(instanceValue - comparisonValue) < MachineEpsilonSingle;
        }

        /// <summary>
        /// Compares a float value and a double value for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The float value this method is being used on.</param>
        /// <param name="comparisonValue">The other double value to compare epsilon equality to.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this float instanceValue, double comparisonValue, float epsilon)
        {
            // Narrows comparisonValue to float and delegates to the floored float overload above.
            // A double beyond float range narrows to infinity, which makes the difference infinite
            // or NaN, so the result is false.
            return EpsilonEquals(instanceValue, (float)comparisonValue, epsilon);
        }

        /// <summary>
        /// Compares a float value and a double value for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The float value this method is being used on.</param>
        /// <param name="comparisonValue">The other double value to compare epsilon equality to.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this float instanceValue, double comparisonValue)
        {
            // Narrows the same way as the overload above but compares inline against
            // MachineEpsilonSingle alone. Example: 1000.0f against the double 1000.00002 gives
            // true. Floats near 1000 are about 6.1e-05 apart, so the double rounds to 1000.0f and
            // the difference becomes 0, even though the true gap is 2e-05.
            return Math.Abs(instanceValue - (float)comparisonValue) < MachineEpsilonSingle;
        }
        
        /// <summary>
        /// Compares a double value and a float value for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The double value this method is being used on.</param>
        /// <param name="comparisonValue">The other float value to compare epsilon equality to.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this double instanceValue, float comparisonValue, float epsilon)
        {
            // Narrows instanceValue to float and reuses the float overload with epsilon, so any
            // precision the double holds beyond float is dropped first. Example: 2.5 against 2.0f
            // with epsilon 0.75f gives a difference of 0.5, which is below max(0.75, 5.96e-08), so
            // the result is true.
            return EpsilonEquals((float)instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Compares a double value and a float value for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The double value this method is being used on.</param>
        /// <param name="comparisonValue">The other float value to compare epsilon equality to.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this double instanceValue, float comparisonValue)
        {
            // Narrows the double receiver and uses the two-argument float overload, so the bound
            // is the fixed 5.96e-08 and not the smaller double constant, even though instanceValue
            // is a double.
            return EpsilonEquals((float)instanceValue, comparisonValue);
        }
        
        /// <summary>
        /// Compares two floating point values for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The double value this method is being used on.</param>
        /// <param name="comparisonValue">The other double value to compare epsilon equality to.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this double instanceValue, double comparisonValue, double epsilon)
        {
            // Double counterpart of the floored comparison, with a tolerance of max(epsilon,
            // 1.11e-16). Example: 10.0 and 10.05 with epsilon 0.1 differ by about 0.05, which is
            // below 0.1, so the result is true; with epsilon 0 the floor of 1.11e-16 applies and
            // the result is false.
            return Math.Abs(instanceValue - comparisonValue) < Math.Max(epsilon, MachineEpsilonDouble);
        }

        /// <summary>
        /// Compares two floating point values for epsilon equality. This allows for a more precise comparison
        /// with floating point values that may be teetering on the epsilon value. An example of this would be
        /// if the machine epsilon was 1.192092896E-07. Does sign comparison as well.
        /// 
        /// Example: 1.192092896E-07 == -1.192092896E-07
        /// </summary>
        /// <param name="instanceValue">The double value this method is being used on.</param>
        /// <param name="comparisonValue">The other double value to compare epsilon equality to.</param>
        /// <returns>bool</returns>
        public static bool EpsilonEquals(this double instanceValue, double comparisonValue)
        {
            // The difference must be strictly below 1.11e-16, with no caller tolerance. Example:
            // 0.1 + 0.2 against 0.3 differ by about 5.55e-17, so they compare equal. Adjacent
            // doubles near 1.0 are about 2.22e-16 apart, though, so for finite values that both
            // have magnitude 1 or more only identical values pass.
            return Math.Abs(instanceValue - comparisonValue) < MachineEpsilonDouble;
        }

        #endregion

        #region EpsilonGreaterOrEqual

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns></returns>
        public static bool EpsilonGreaterOrEqual(this float instanceValue, float comparisonValue, float epsilon)
        {
            // The strict > short-circuits, so the equality test runs only when instanceValue is
            // not above comparisonValue. The result is true for anything above, plus anything
            // below by less than the tolerance. Example: 1.0f against 1.05f is true with epsilon
            // 0.1f, since the difference is about 0.05, and false with epsilon 0.01f.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this float instanceValue, float comparisonValue)
        {
            // Has the same shape with only the fixed float bound, so an instanceValue below
            // comparisonValue passes only when the gap is under 5.96e-08.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this float instanceValue, double comparisonValue, float epsilon)
        {
            // The > compares in double after instanceValue is widened, while the fallback narrows
            // comparisonValue to float. Example: 0.1f against the double 0.1 returns true from >
            // alone, because 0.1f widens to about 0.1000000015, which is above 0.1.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this float instanceValue, double comparisonValue)
        {
            // Uses the same mixed-precision path with the fixed float bound as fallback. Example:
            // 1000.0f against 1000.00002 fails >, then passes the equality step because the double
            // narrows to 1000.0f.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this double instanceValue, float comparisonValue, float epsilon)
        {
            // The > runs in double with comparisonValue widened, while the fallback goes through
            // the overload that narrows instanceValue to float. A double just below a float can
            // therefore pass when both round to the same float.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this double instanceValue, float comparisonValue)
        {
            // Two-argument form of the overload above; its fallback uses the fixed float bound
            // even though instanceValue is a double.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this double instanceValue, double comparisonValue, double epsilon)
        {
            // Double-only form with the floored tolerance. A call with a double receiver, a float
            // comparison and a double epsilon also resolves here: no overload takes a float
            // comparison together with a double epsilon, and the float widens implicitly.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to >. Checks if is either substantially greater than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonGreaterOrEqual(this double instanceValue, double comparisonValue)
        {
            // Double-only two-argument form. A receiver below comparisonValue passes only when the
            // gap is under 1.11e-16; for example, 0.3 against 0.1 + 0.2 fails > but passes the
            // equality step.
            return instanceValue > comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        #endregion

        #region EpsilonLessOrEqual

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this float instanceValue, float comparisonValue, float epsilon)
        {
            // Mirror of the greater-or-equal form: true for anything strictly below, plus anything
            // above by less than the tolerance. For nearby values, both this and
            // EpsilonGreaterOrEqual can return true. Example: 1.05f against 1.0f with epsilon 0.1f
            // is true.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this float instanceValue, float comparisonValue)
        {
            // Uses the fixed float bound only, so a receiver above comparisonValue passes only
            // when the excess is under 5.96e-08.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this float instanceValue, double comparisonValue, float epsilon)
        {
            // The < compares in double after instanceValue is widened, and the fallback narrows
            // comparisonValue. Example: 0.1f against 0.1 fails <, because 0.1f widens to about
            // 0.1000000015, but passes the equality step because (float)0.1 equals 0.1f.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The float value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this float instanceValue, double comparisonValue)
        {
            // Uses the same mixed-precision path with the fixed float bound, so a finite double
            // that narrows to exactly the receiver's value always passes.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this double instanceValue, float comparisonValue, float epsilon)
        {
            // The < runs in double with comparisonValue widened, and the fallback narrows
            // instanceValue to float, so values that differ only beyond float precision count as
            // equal.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The float value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this double instanceValue, float comparisonValue)
        {
            // Two-argument form of the overload above, falling back on the fixed float bound.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <param name="epsilon">The epsilon value to use in the epsilon calculation.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this double instanceValue, double comparisonValue, double epsilon)
        {
            // Double-only form with the floored tolerance, where a zero or negative epsilon
            // behaves as 1.11e-16. Example: 2.0 against 1.0 with epsilon 1.5 is true, because the
            // difference of 1.0 is below 1.5.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue, epsilon);
        }

        /// <summary>
        /// Epsilon equivalent comparison to <. Checks if is either substantially less than or
        /// is within epsilon of another floating point value. Example if epsilon is 1.192092896E-07
        /// then:
        /// 
        /// 2.192092897E-07 (the comparison value which is greater than)
        /// 2.192092896E-07
        /// 2.192092896E-07 - 9.999999999E-09
        /// Etc....
        ///
        /// As you can see, up to 9.999999999E-09 less than or 1.000000001E-09 greater than is equivalent.
        /// This method can work with instance and comparison numbers of any Sign.
        /// </summary>
        /// <param name="instanceValue">The double value whose comparison this method is being used for.</param>
        /// <param name="comparisonValue">The double value the instance value is to be compared against.</param>
        /// <returns>bool</returns>
        public static bool EpsilonLessOrEqual(this double instanceValue, double comparisonValue)
        {
            // Double-only two-argument form. Above comparisonValue, only gaps under 1.11e-16 pass,
            // so for finite values that both have magnitude 1 or more it gives the same result as
            // plain <=.
            return instanceValue < comparisonValue || EpsilonEquals(instanceValue, comparisonValue);
        }
        #endregion
    }
}
