/*
 * Turns peak, channel and injection specification modes, aggregation modes, two
 * comparison-operator enums and IncomputableInterpretation into display text from Resources.Enums.
 * Each overload is a switch that returns one resource string per case and the enum name for
 * anything unlisted. Several entries are shared across enums, among them ByName, None and the
 * operator texts, so editing one changes every enum that reads it.
 */
using Mivotor.Chromeleon.Data.Interfaces;
using Resources = Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    public static class SystemSuitabilityExtensions
    {
        public static string ToLocalizedString(this PeakSpecificationMode parameter)
        {
            switch (parameter)
            {
                // ByName is the same entry ChannelSpecificationMode.ByName reads, so both
                // selectors show one shared word.
                case PeakSpecificationMode.ByName:
                    return Resources.Enums.ByName;
                case PeakSpecificationMode.ByNumber:
                    return Resources.Enums.ByNumber;
                case PeakSpecificationMode.ByHighestPropertyValue:
                    return Resources.Enums.ByHighestPropertyValue;
                case PeakSpecificationMode.ByLowestPropertyValue:
                    return Resources.Enums.ByLowestPropertyValue;
                // AllIdentifiedPeaks has its own entry rather than reusing AllInjections from the
                // injection overload.
                case PeakSpecificationMode.AllIdentifiedPeaks:
                    return Resources.Enums.AllIdentifiedPeaks;
                default:
                    return parameter.ToString();
            }
        }

        public static string ToLocalizedString(this ChannelSpecificationMode parameter)
        {
            switch (parameter)
            {
                // DefaultChannel has its own entry; any ChannelSpecificationMode other than these
                // two shows its code name.
                case ChannelSpecificationMode.DefaultChannel:
                    return Resources.Enums.DefaultChannel;
                case ChannelSpecificationMode.ByName:
                    return Resources.Enums.ByName;
                default:
                    return parameter.ToString();
            }
        }

        public static string ToLocalizedString(this AggregationMode parameter)
        {
            switch (parameter)
            {
                // None reads the shared Resources.Enums.None, also used for ProcedureType and
                // SpectrumDerivative.
                case AggregationMode.None:
                    return Resources.Enums.None;
                case AggregationMode.Average:
                    return Resources.Enums.Average;
                case AggregationMode.Range:
                    return Resources.Enums.Range;
                case AggregationMode.RelativeRange:
                    return Resources.Enums.RelativeRange;
                case AggregationMode.StandardDeviation:
                    return Resources.Enums.StandardDeviation;
                // This is the one case here whose resource key is not the bare member name but
                // carries an AggregationMode_ prefix, so look for it under that key when editing.
                case AggregationMode.RelativeStandardDeviation:
                    return Resources.Enums.AggregationMode_RelativeStandardDeviation;
                // Minimum and Maximum read plain keys, so any other code that reads
                // Resources.Enums.Minimum or Maximum shows the same text.
                case AggregationMode.Minimum:
                    return Resources.Enums.Minimum;
                case AggregationMode.Maximum:
                    return Resources.Enums.Maximum;
                default:
                    return parameter.ToString();
            }
        }

        /// <summary>
        /// Fourteen operators; the first twelve read the same entries as
        /// InjectionPropertyComparisonOperator, and only Between and NotBetween are specific to
        /// test conditions.
        /// </summary>
        public static string ToLocalizedString(this TestConditionComparisonOperator parameter)
        {
            switch (parameter)
            {
                // Because these keys are shared, changing for example the LessEqual text changes
                // both operator overloads.
                case TestConditionComparisonOperator.Equal:
                    return Resources.Enums.Equal;
                case TestConditionComparisonOperator.NotEqual:
                    return Resources.Enums.NotEqual;
                case TestConditionComparisonOperator.LessEqual:
                    return Resources.Enums.LessEqual;
                case TestConditionComparisonOperator.Less:
                    return Resources.Enums.Less;
                case TestConditionComparisonOperator.GreaterEqual:
                    return Resources.Enums.GreaterEqual;
                case TestConditionComparisonOperator.Greater:
                    return Resources.Enums.Greater;
                case TestConditionComparisonOperator.Contains:
                    return Resources.Enums.Contains;
                case TestConditionComparisonOperator.NotContain:
                    return Resources.Enums.NotContain;
                case TestConditionComparisonOperator.StartsWith:
                    return Resources.Enums.StartsWith;
                case TestConditionComparisonOperator.NotStartWith:
                    return Resources.Enums.NotStartWith;
                case TestConditionComparisonOperator.EndsWith:
                    return Resources.Enums.EndsWith;
                case TestConditionComparisonOperator.NotEndWith:
                    return Resources.Enums.NotEndWith;
                // Between and NotBetween are the only cases with no matching case in the injection
                // operator overload below.
                case TestConditionComparisonOperator.Between:
                    return Resources.Enums.Between;
                case TestConditionComparisonOperator.NotBetween:
                    return Resources.Enums.NotBetween;
                default:
                    return parameter.ToString();
            }
        }

        /// <summary>
        /// Has the same twelve cases and resource entries as the first twelve test-condition
        /// operators; it handles no range operators, so any further member shows its code name.
        /// </summary>
        public static string ToLocalizedString(this InjectionPropertyComparisonOperator parameter)
        {
            switch (parameter)
            {
                case InjectionPropertyComparisonOperator.Equal:
                    return Resources.Enums.Equal;
                case InjectionPropertyComparisonOperator.NotEqual:
                    return Resources.Enums.NotEqual;
                case InjectionPropertyComparisonOperator.LessEqual:
                    return Resources.Enums.LessEqual;
                case InjectionPropertyComparisonOperator.Less:
                    return Resources.Enums.Less;
                case InjectionPropertyComparisonOperator.GreaterEqual:
                    return Resources.Enums.GreaterEqual;
                case InjectionPropertyComparisonOperator.Greater:
                    return Resources.Enums.Greater;
                case InjectionPropertyComparisonOperator.Contains:
                    return Resources.Enums.Contains;
                case InjectionPropertyComparisonOperator.NotContain:
                    return Resources.Enums.NotContain;
                case InjectionPropertyComparisonOperator.StartsWith:
                    return Resources.Enums.StartsWith;
                case InjectionPropertyComparisonOperator.NotStartWith:
                    return Resources.Enums.NotStartWith;
                case InjectionPropertyComparisonOperator.EndsWith:
                    return Resources.Enums.EndsWith;
                case InjectionPropertyComparisonOperator.NotEndWith:
                    return Resources.Enums.NotEndWith;
                default:
                    return parameter.ToString();
            }
        }

        /// <summary>
        /// Four injection selection modes, each with its own entry; an unlisted mode shows its code
        /// name.
        /// </summary>
        public static string ToLocalizedString(this InjectionSpecificationMode parameter)
        {
            switch (parameter)
            {
                case InjectionSpecificationMode.AllInjections:
                    return Resources.Enums.AllInjections;
                case InjectionSpecificationMode.ByInjectionType:
                    return Resources.Enums.ByInjectionType;
                case InjectionSpecificationMode.ByProperty:
                    return Resources.Enums.ByProperty;
                case InjectionSpecificationMode.ByCustomCondition:
                    return Resources.Enums.ByCustomCondition;
                default:
                    return parameter.ToString();
            }
        }

        /// <summary>
        /// Two cases; any other IncomputableInterpretation value, including an undefined number,
        /// shows as its enum name or digits.
        /// </summary>
        public static string ToLocalizedString(this IncomputableInterpretation parameter)
        {
            switch (parameter)
            {
                case IncomputableInterpretation.Failed:
                    return Resources.Enums.Failed;
                case IncomputableInterpretation.Passed:
                    return Resources.Enums.Passed;
                default:
                    return parameter.ToString();
            }
        }
    }
}
