/*
 * Computes statistics over a list of report values, using only its numeric entries. Every
 * statistic first builds that number list through Numbers, and problems come back as error values
 * rather than exceptions: too few numbers for the statistic, or an average of 0 for a relative
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList
{
    /// <summary>
    /// Statistics of a list of report values (e.g. the values a system suitability test aggregates over
    /// injections). Only the numbers of the list count; a list without the numbers a statistic needs gives an
    /// error value. Relative values are in percent of the average.
    /// </summary>
    public static class ReportValueListExtensions
    {
        public static ReportValue CountNumbers(this IEnumerable<ReportValue> values)
        {
            // Never an error; an empty or null list counts 0.
            return new ReportValue(Numbers(values).Count);
        }

        public static ReportValue Average(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            return numbers.Count > 0 ? new ReportValue(numbers.Average()) : NoNumbers(1);
        }

        public static ReportValue Max(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            return numbers.Count > 0 ? new ReportValue(numbers.Max()) : NoNumbers(1);
        }

        public static ReportValue Min(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            return numbers.Count > 0 ? new ReportValue(numbers.Min()) : NoNumbers(1);
        }

        public static ReportValue Range(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            return numbers.Count > 0 ? new ReportValue(numbers.Max() - numbers.Min()) : NoNumbers(1);
        }

        public static ReportValue RelativeRange(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            if (numbers.Count == 0)
                return NoNumbers(1);
            // Range in percent of the average. Example: 9, 10, 11 have range 2 and average 10,
            // giving 20.
            return Relative(numbers.Max() - numbers.Min(), numbers.Average());
        }

        /// <summary>The standard deviation of a sample (divided by the count less one).</summary>
        public static ReportValue StandardDeviation(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            // A sample deviation needs two numbers, because one number would divide by zero.
            return numbers.Count > 1 ? new ReportValue(StandardDeviation(numbers)) : NoNumbers(2);
        }

        public static ReportValue RelativeStandardDeviation(this IEnumerable<ReportValue> values)
        {
            IList<double> numbers = Numbers(values);
            // Example: 9, 10, 11 have deviation 1 and average 10, giving 10 (percent).
            return numbers.Count > 1 ? Relative(StandardDeviation(numbers), numbers.Average()) : NoNumbers(2);
        }

        public static ReportValue Sum(this IEnumerable<ReportValue> values)
        {
            // Unlike the other statistics, an empty list sums to 0 instead of an error.
            return new ReportValue(Numbers(values).Sum());
        }

        private static IList<double> Numbers(IEnumerable<ReportValue> values)
        {
            // A null list counts as empty; null entries and non-numeric entries are skipped.
            return (values ?? Enumerable.Empty<ReportValue>()).Where(value => value != null && value.IsNumeric)
                                                              .Select(value => value.NumericValue).ToList();
        }

        private static double StandardDeviation(IList<double> numbers)
        {
            double average = numbers.Average();
            // The squared distances from the average are divided by count minus one. Example: for
            // 9, 10, 11 the squares are 1 + 0 + 1 = 2, and 2 / 2 = 1, so the result is √1 = 1.
            return Math.Sqrt(numbers.Sum(number => (number - average) * (number - average)) / (numbers.Count - 1));
        }

        private static ReportValue Relative(double value, double average)
        {
            // Dividing by the absolute average keeps the sign of the value when the average is
            // negative.
            return average != 0.0
                ? new ReportValue(100.0 * value / Math.Abs(average))
                : ReportUtilities.Error("The average of the values is 0; a value relative to it cannot be computed.");
        }

        private static ReportValue NoNumbers(int needed)
        {
            return ReportUtilities.Error(string.Format("The statistic needs at least {0} number(s) in the list.", needed));
        }
    }
}
