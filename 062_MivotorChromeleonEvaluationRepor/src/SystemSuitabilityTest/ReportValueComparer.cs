/*
 * Evaluates system suitability test conditions and injection property conditions. Given a measured
 * ReportValue, an operator and one or two reference values, it returns true, false, or null for
 * "cannot tell". Order operators go through Order, which refuses values of different types,
 * compares strings case-insensitively in the current culture and leaves other types to
 * ReportValue.Compare. Text operators instead compare the ToString forms of both values, so they
 * work across types. The injection property overload only translates its operator and reuses the
 * test condition path with no second reference.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// Compares a test value with the reference values of a test condition or an injection property
    /// condition. Values of the same kind are ordered as <see cref="ReportValue.Compare"/> orders them;
    /// the text operators compare the texts of the values, ignoring case.
    /// </summary>
    public static class ReportValueComparer
    {
        /// <summary>
        /// True for the operators that take a lower and an upper reference value.
        /// </summary>
        public static bool RequiresTwoReferenceValues(TestConditionComparisonOperator comparisonOperator)
        {
            // Callers can use this to know when reference2 must be supplied. Compare returns null
            // for these two operators when reference2 is missing.
            return comparisonOperator == TestConditionComparisonOperator.Between
                || comparisonOperator == TestConditionComparisonOperator.NotBetween;
        }

        /// <summary>
        /// Whether <paramref name="value"/> meets the condition; null where the values cannot be compared
        /// (an error value, or an order asked of values of different kinds).
        /// </summary>
        public static bool? Compare(ReportValue value, TestConditionComparisonOperator comparisonOperator,
            ReportValue reference1, ReportValue reference2)
        {
            // An unusable value or first reference makes every operator, the text ones included,
            // return null before the operator is even looked at.
            if (value == null || value.IsError || reference1 == null || reference1.IsError)
                return null;
            switch (comparisonOperator)
            {
                case TestConditionComparisonOperator.Equal:
                    // Each order operator tests the sign of Order(value, reference1): negative
                    // means the value is less, zero means equal, positive means greater. For
                    // example, Less on the strings "abc" and "ABD" gives a negative order and
                    // therefore true.
                    return Ordered(value, reference1, order => order == 0);
                case TestConditionComparisonOperator.NotEqual:
                    return Ordered(value, reference1, order => order != 0);
                case TestConditionComparisonOperator.LessEqual:
                    return Ordered(value, reference1, order => order <= 0);
                case TestConditionComparisonOperator.Less:
                    return Ordered(value, reference1, order => order < 0);
                case TestConditionComparisonOperator.GreaterEqual:
                    return Ordered(value, reference1, order => order >= 0);
                case TestConditionComparisonOperator.Greater:
                    return Ordered(value, reference1, order => order > 0);
                case TestConditionComparisonOperator.Contains:
                    // Text operators ignore case in the current culture, and each "Not" operator
                    // is the exact negation of its positive form.
                    return Text(value).IndexOf(Text(reference1), StringComparison.CurrentCultureIgnoreCase) >= 0;
                case TestConditionComparisonOperator.NotContain:
                    return Text(value).IndexOf(Text(reference1), StringComparison.CurrentCultureIgnoreCase) < 0;
                case TestConditionComparisonOperator.StartsWith:
                    return Text(value).StartsWith(Text(reference1), StringComparison.CurrentCultureIgnoreCase);
                case TestConditionComparisonOperator.NotStartWith:
                    return !Text(value).StartsWith(Text(reference1), StringComparison.CurrentCultureIgnoreCase);
                case TestConditionComparisonOperator.EndsWith:
                    return Text(value).EndsWith(Text(reference1), StringComparison.CurrentCultureIgnoreCase);
                case TestConditionComparisonOperator.NotEndWith:
                    return !Text(value).EndsWith(Text(reference1), StringComparison.CurrentCultureIgnoreCase);
                case TestConditionComparisonOperator.Between:
                case TestConditionComparisonOperator.NotBetween:
                    // Only the range operators need reference2. Checking it here lets the
                    // single-reference operators accept a null second reference.
                    if (reference2 == null || reference2.IsError)
                        return null;
                    // reference1 is the lower bound and reference2 the upper. Both comparisons
                    // must succeed, so a type mismatch with either bound gives null.
                    int? lower = Order(value, reference1);
                    int? upper = Order(value, reference2);
                    if (lower == null || upper == null)
                        return null;
                    // Both bounds are inclusive. With "b" between "a" and "c", lower is positive
                    // and upper is negative, so Between is true, and a value equal to either bound
                    // also counts as between. reference1 must not lie above reference2; otherwise
                    // no value meets both tests.
                    bool isBetween = lower >= 0 && upper <= 0;
                    return comparisonOperator == TestConditionComparisonOperator.Between ? isBetween : !isBetween;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The same comparison for the operators of an injection property condition.
        /// </summary>
        public static bool? Compare(ReportValue value, InjectionPropertyComparisonOperator comparisonOperator,
            ReportValue reference)
        {
            // The injection property operators carry the same names as the test condition ones and
            // are translated one to one. There is no range operator among them.
            TestConditionComparisonOperator testOperator;
            switch (comparisonOperator)
            {
                case InjectionPropertyComparisonOperator.Equal: testOperator = TestConditionComparisonOperator.Equal; break;
                case InjectionPropertyComparisonOperator.NotEqual: testOperator = TestConditionComparisonOperator.NotEqual; break;
                case InjectionPropertyComparisonOperator.LessEqual: testOperator = TestConditionComparisonOperator.LessEqual; break;
                case InjectionPropertyComparisonOperator.Less: testOperator = TestConditionComparisonOperator.Less; break;
                case InjectionPropertyComparisonOperator.GreaterEqual: testOperator = TestConditionComparisonOperator.GreaterEqual; break;
                case InjectionPropertyComparisonOperator.Greater: testOperator = TestConditionComparisonOperator.Greater; break;
                case InjectionPropertyComparisonOperator.Contains: testOperator = TestConditionComparisonOperator.Contains; break;
                case InjectionPropertyComparisonOperator.NotContain: testOperator = TestConditionComparisonOperator.NotContain; break;
                case InjectionPropertyComparisonOperator.StartsWith: testOperator = TestConditionComparisonOperator.StartsWith; break;
                case InjectionPropertyComparisonOperator.NotStartWith: testOperator = TestConditionComparisonOperator.NotStartWith; break;
                case InjectionPropertyComparisonOperator.EndsWith: testOperator = TestConditionComparisonOperator.EndsWith; break;
                case InjectionPropertyComparisonOperator.NotEndWith: testOperator = TestConditionComparisonOperator.NotEndWith; break;
                // An operator without a counterpart gives null, just like an unknown test
                // operator.
                default: return null;
            }
            // reference2 is null, which the single-reference operators never read.
            return Compare(value, testOperator, reference, null);
        }

        /// <summary>
        /// The test of the order of two values; null where the values cannot be ordered.
        /// </summary>
        private static bool? Ordered(ReportValue value, ReportValue reference, Func<int, bool> test)
        {
            int? order = Order(value, reference);
            // A null from Order passes straight through, so incomparable values stay null rather
            // than becoming false.
            return order.HasValue ? test(order.Value) : null;
        }

        private static int? Order(ReportValue value, ReportValue reference)
        {
            // Values of different types are never ordered: a number against a string gives null,
            // not a conversion.
            if (value.Type != reference.Type)
                return null;
            // Strings are ordered by the current culture ignoring case, so "abc" and "ABC" compare
            // as equal.
            if (value.IsString)
                return string.Compare(value.StringValue, reference.StringValue, StringComparison.CurrentCultureIgnoreCase);
            return ReportValue.Compare(value, reference);
        }

        private static string Text(ReportValue value)
        {
            // A null ToString result is replaced so that the string methods above always receive a
            // string.
            return value.ToString() ?? string.Empty;
        }
    }
}
