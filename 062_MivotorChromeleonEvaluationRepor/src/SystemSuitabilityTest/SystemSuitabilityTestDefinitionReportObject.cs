/*
 * Evaluates the report variables that describe one system suitability test taken from a list.
 * GetValue passes the identifier to GetValueOrNull. That method first rejects a missing test, then
 * normalizes the identifier through the shared definition category and switches to one Compute
 * method per variable. An identifier that matches no case comes back as null and becomes an
 * unknown-variable error. Most Compute methods return an empty string for unconditional tests and
 * read Test.Condition only otherwise. The query and custom formula source are held only to build a
 * formula evaluator when deciding whether a channel or peak applies.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    public class SystemSuitabilityTestDefinitionReportObject
        : ReportObjectBase
    {
        // ======================================================================
        // LIFECYCLE.

        public SystemSuitabilityTestDefinitionReportObject(ISystemSuitabilityTestList tests, ISystemSuitabilityTest test,
                                                           IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
        {
            // No argument is checked here. A null test is reported on each value request, and a
            // null list only when the number is requested.
            Tests = tests;
            Test = test;
            CustomFormulaSource = customFormulaSource;
            Query = query;
        }

        // ======================================================================
        // IReportObject IMPLEMENTATION.

        public override IReportObjectDescription Description
        {
            get
            {
                // Every instance shares the single definition category, so GetValueOrNull can cast
                // it back to that type for the identifier lookup.
                return SystemSuitabilityTestDefinitionReportCategory.NeutralInstance;
            }
        }

        // ======================================================================
        // PUBLIC.

        /// <summary>
        /// The SST list.
        /// </summary>
        public ISystemSuitabilityTestList Tests { get; private set; }

        /// <summary>
        /// The SST.
        /// </summary>
        public ISystemSuitabilityTest Test { get; private set; }

        /// <summary>
        /// Used together with Query only to build the FormulaEvaluator in ComputeChannel and
        /// ComputePeakCondition.
        /// </summary>
        protected ICustomFormulaSource CustomFormulaSource { get; set; }

        protected IInjectionQueryDataItem Query { get; set; }

        /// <summary>
        /// Passes the base helper whether the test is missing, along with the no-test message.
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            return GetNoObjectOrNoDefaultValueError(Test == null, SystemSuitabilityTestVariableResources.ERR_NO_TEST);
        }

        /// <summary>
        /// Turns a null from GetValueOrNull into an unknown-variable error tagged "sst" with the
        /// requested identifier. Errors produced inside GetValueOrNull are returned unchanged.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            ReportValue result = GetValueOrNull(identifier, arguments);
            if (result == null)
            {
                result = UnknownVariableError("sst", identifier);
            }
            return result;
        }

        // ======================================================================
        // PRIVATE.

        internal ReportValue GetValueOrNull(string identifier, IReportVariableArguments arguments)
        {
            // Checked before the identifier lookup, so with no test even an unknown identifier
            // yields the no-test error rather than null.
            if (Test == null)
            {
                return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_TEST);
            }

            // Maps the requested spelling onto a category constant; a result that matches no case
            // below falls to the default and returns null.
            string id = ((SystemSuitabilityTestDefinitionReportCategory)Description).GetIdCaseInsensitively(identifier);
            // A Cm6 spelling and its unprefixed partner share each case, so both identifiers give
            // identical values.
            switch (id)
            {
                // From SystemSuitabilityTest.
                case SystemSuitabilityTestDefinitionReportCategory.Cm6AggregateId:
                case SystemSuitabilityTestDefinitionReportCategory.StatisticsId:
                    return ComputeStatistics();
                case SystemSuitabilityTestDefinitionReportCategory.ChannelId:
                    return ComputeChannel();
                case SystemSuitabilityTestDefinitionReportCategory.Cm6CompareValueId:
                case SystemSuitabilityTestDefinitionReportCategory.ReferenceValueId:
                    return ComputeReferenceValue(arguments);
                case SystemSuitabilityTestDefinitionReportCategory.Cm6SampleConditionId:
                case SystemSuitabilityTestDefinitionReportCategory.InjectionConditionId:
                    return ComputeInjectionCondition();
                case SystemSuitabilityTestDefinitionReportCategory.Cm6MaxAggregationCountId:
                case SystemSuitabilityTestDefinitionReportCategory.StatisticsMaxInjectionsId:
                    return ComputeStatisticsMaxInjections();
                case SystemSuitabilityTestDefinitionReportCategory.Cm6MinAggregationCountId:
                case SystemSuitabilityTestDefinitionReportCategory.StatisticsMinInjectionsId:
                    return ComputeStatisticsMinInjections();
                case SystemSuitabilityTestDefinitionReportCategory.NameId:
                    return ComputeName();
                case SystemSuitabilityTestDefinitionReportCategory.NotAvailableId:
                    return ComputeNotAvailable();
                case SystemSuitabilityTestDefinitionReportCategory.NumberId:
                    return ComputeNumber();
                case SystemSuitabilityTestDefinitionReportCategory.OperatorId:
                    return ComputeOperator();
                case SystemSuitabilityTestDefinitionReportCategory.Cm6PeakId:
                case SystemSuitabilityTestDefinitionReportCategory.PeakConditionId:
                    return ComputePeakCondition();
                case SystemSuitabilityTestDefinitionReportCategory.RoundDigitsId:
                    return ComputeRoundDigits();
                case SystemSuitabilityTestDefinitionReportCategory.Cm6TestConditionId:
                case SystemSuitabilityTestDefinitionReportCategory.EvalFormulaId:
                    return ComputeTestCondition();
                case SystemSuitabilityTestDefinitionReportCategory.PassActionListId:
                    return ComputePassActionList();
                case SystemSuitabilityTestDefinitionReportCategory.FailActionListId:
                    return ComputeFailActionList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unconditional tests report an empty string; otherwise the condition's aggregation is
        /// formatted by ToString below.
        /// </summary>
        private ReportValue ComputeStatistics()
        {
            if (!Test.IsUnconditional)
            {
                return new ReportValue(ToString(Test.Condition.Aggregation));
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Off yields just the localized mode name. Each of the seven statistical modes fills a
        /// template with the localized mode and the minimum and maximum number of injections,
        /// adding the aggregated injection condition as a fourth value when
        /// UseAggregatedInjectionCondition is set. For example, Mean with limits 3 and 6 and the
        /// flag off fills the plain template with Mean's localized name, 3 and 6. Any other mode
        /// throws instead of returning text.
        /// </summary>
        private static string ToString(IAggregation aggregation)
        {
            AggregationMode mode = aggregation.Mode;
            switch (mode)
            {
                case AggregationMode.Off:
                    return mode.ToLocalizedString();
                case AggregationMode.Mean:
                case AggregationMode.StandardDeviation:
                case AggregationMode.RelativeStandardDeviation:
                case AggregationMode.Range:
                case AggregationMode.RelativeRange:
                case AggregationMode.Maximum:
                case AggregationMode.Minimum:
                    if (aggregation.UseAggregatedInjectionCondition)
                    {
                        return String.Format(CultureInfo.CurrentCulture, SystemSuitabilityTestVariableResources.AGGREGATE_DESCRIPTION_WITH_INJECTION_CONDITION_TEMPLATE,
                                             mode.ToLocalizedString(), aggregation.MinimumNumberOfInjections,
                                             aggregation.MaximumNumberOfInjections, aggregation.AggregatedInjectionCondition);
                    }
                    else
                    {
                        return String.Format(CultureInfo.CurrentCulture, SystemSuitabilityTestVariableResources.AGGREGATE_DESCRIPTION_TEMPLATE,
                                             mode.ToLocalizedString(), aggregation.MinimumNumberOfInjections,
                                             aggregation.MaximumNumberOfInjections);
                    }
                default:
                    throw EnumHelper.NotSupportedEnumerationValueException(mode);
            }
        }

        /// <summary>
        /// Builds evaluation data from a fresh FormulaEvaluator over the query and custom formulas
        /// plus the test. It returns the channel specification text only when that data says a
        /// channel is required; otherwise the result stays empty.
        /// </summary>
        private ReportValue ComputeChannel()
        {
            string result = string.Empty;
            if (new TestCaseEvaluationData(new FormulaEvaluator(Query, CustomFormulaSource), Test).RequiresChannel)
            {
                result = Test.ChannelSpecification.ToString();
            }
            return new ReportValue(result);
        }

        private ReportValue ComputeReferenceValue(IReportVariableArguments arguments)
        {
            if (!Test.IsUnconditional)
            {
                // At most one argument is allowed; two or more yield the parameter-count error,
                // built with 1.
                if (arguments.Count > 1)
                {
                    return InvalidParameterCountError(1);
                }

                // A missing first argument defaults to "1st", so reference_value with no parameter
                // returns the first compare formula.
                string number = ReportUtilities.GetStringEnumArgument(arguments, 0, "1st");
                ITestCondition condition = Test.Condition;
                switch (number)
                {
                    case "1st":
                        return ToReportValue(condition.CompareValueFormula1);
                    case "2nd":
                        // If the operator needs only one reference value, asking for "2nd" gives
                        // an empty string rather than an error.
                        if (ReportValueComparer.RequiresTwoReferenceValues(condition.Operator))
                        {
                            return ToReportValue(condition.CompareValueFormula2);
                        }
                        else
                        {
                            return new ReportValue(String.Empty);
                        }
                    // Any other text, for example "3rd", yields an invalid-value error built from
                    // the given text.
                    default:
                        return InvalidParameterValueError(number);
                }
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        private ReportValue ComputeInjectionCondition()
        {
            // Not gated on IsUnconditional, so unconditional tests also report their injection
            // specification.
            return new ReportValue(Test.InjectionSpecification.ToString());
        }

        /// <summary>
        /// Hands the nullable maximum to CreateReportValue under the statistics_max_injections id,
        /// even when the request used the agg_max_smps spelling. Unconditional tests give an empty
        /// string.
        /// </summary>
        private ReportValue ComputeStatisticsMaxInjections()
        {
            if (!Test.IsUnconditional)
            {
                double? value = Test.Condition.Aggregation.MaximumNumberOfInjections.Value;
                return ReportUtilities.CreateReportValue(value, this, SystemSuitabilityTestDefinitionReportCategory.StatisticsMaxInjectionsId);
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Mirrors the maximum case, always passing the statistics_min_injections id, also for
        /// agg_min_smps requests.
        /// </summary>
        private ReportValue ComputeStatisticsMinInjections()
        {
            if (!Test.IsUnconditional)
            {
                double? value = Test.Condition.Aggregation.MinimumNumberOfInjections.Value;
                return ReportUtilities.CreateReportValue(value, this, SystemSuitabilityTestDefinitionReportCategory.StatisticsMinInjectionsId);
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Returns the one-based position of the test in its list: index 0 gives 1, index 4 gives
        /// 5. A missing list yields the no-tests error.
        /// </summary>
        private ReportValue ComputeNumber()
        {
            if (Tests == null)
            {
                return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_SST_TESTS);
            }

            int index = Tests.IndexOf(Test);
            // A test absent from the list (IndexOf gives -1) yields a value wrapping a
            // FormulaEvaluationException rather than a number.
            if (index == -1)
            {
                return new ReportValue(new FormulaEvaluationException());
            }

            return new ReportValue(index + 1);
        }

        /// <summary>
        /// Unconditional tests give an empty string; otherwise the localized
        /// IncomputableInterpretation text.
        /// </summary>
        private ReportValue ComputeNotAvailable()
        {
            if (!Test.IsUnconditional)
            {
                return new ReportValue(Test.IncomputableInterpretation.ToLocalizedString());
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Returns the test's name without an unconditional check.
        /// </summary>
        private ReportValue ComputeName()
        {
            return new ReportValue(Test.Name.Value);
        }

        private ReportValue ComputeOperator()
        {
            if (!Test.IsUnconditional)
            {
                return new ReportValue(Test.Condition.Operator.ToLocalizedString());
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Same pattern as ComputeChannel, gated on RequiresPeak and returning the peak
        /// specification text.
        /// </summary>
        private ReportValue ComputePeakCondition()
        {
            string result = string.Empty;
            if (new TestCaseEvaluationData(new FormulaEvaluator(Query, CustomFormulaSource), Test).RequiresPeak)
            {
                result = Test.PeakSpecification.ToString();
            }
            return new ReportValue(result);
        }

        private ReportValue ComputeRoundDigits()
        {
            if (Test.IsUnconditional)
            {
                return new ReportValue(string.Empty);
            }

            // A missing decimal-place count becomes -1, so it falls into the Off branch below.
            double digits = Test.Condition.NumberOfDecimalPlaces.Value ?? -1;
            // A count that is not at least zero within the epsilon tolerance is shown as the text
            // "Off" instead of a number. For example, null becomes -1 and gives "Off", while 2
            // gives the number 2.
            if (!NumericExtensions.EpsilonGreaterOrEqual(digits, 0))
            {
                return new ReportValue("Off");
            }
            return new ReportValue(digits);
        }

        /// <summary>
        /// Returns the localized test value formula text. It is empty for unconditional tests or
        /// when the formula is null.
        /// </summary>
        private ReportValue ComputeTestCondition()
        {
            if (!Test.IsUnconditional)
            {
                return ToReportValue(Test.Condition.TestValueFormula);
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Reads the pass actions through the concrete SystemSuitabilityTest type. Unlike the fail
        /// list, it returns them for unconditional tests too.
        /// </summary>
        private ReportValue ComputePassActionList()
        {
            var test = Test as Mivotor.Chromeleon.Data.SystemSuitabilityTest;
            return new ReportValue(test.PassActions.ToString());
        }

        /// <summary>
        /// Fail actions are reported only for conditional tests; unconditional tests give an empty
        /// string.
        /// </summary>
        private ReportValue ComputeFailActionList()
        {
            var test = Test as Mivotor.Chromeleon.Data.SystemSuitabilityTest;
            if (!test.IsUnconditional)
            {
                return new ReportValue(test.FailActions.ToString());
            }
            else
            {
                return new ReportValue(string.Empty);
            }
        }

        /// <summary>
        /// Shared by the formula-valued variables: a null formula becomes an empty string,
        /// otherwise its localized formula text.
        /// </summary>
        private ReportValue ToReportValue(IFormulaString formulaString)
        {
            string result = (formulaString != null) ? formulaString.LocalizedFormula : string.Empty;
            return new ReportValue(result);
        }
    }
}
