using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList;
using Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest
{
    /// <summary>
    /// Runs one system suitability test case for injections: a test is executed for an injection its
    /// injection specification accepts (and, where it aggregates, once enough injections are there to
    /// aggregate), once for the injection or, where its formulas need a peak, once for each peak it selects.
    /// The test value is computed in the context of the injection, channel or peak, aggregated over the
    /// aggregated injections, rounded, and compared with the reference values; a value that cannot be
    /// computed gives the incomputable outcome the test asks for.
    /// </summary>
    public class TestCaseRunner
    {
        private const string NotAcceptedReason = "The injection does not meet the injection condition.";
        private const string UnconditionalReason = "The test is unconditional.";
        private const string TooFewInjectionsFormat = "{0} injection(s) to aggregate, at least {1} required.";
        private const string NoChannelReason = "The channel of the test is not found.";
        private const string NotComparableReason = "The test value cannot be compared with the reference value.";

        private readonly IFormulaEvaluator m_Evaluator;
        private readonly TestCaseEvaluationData m_Data;

        public TestCaseRunner(IFormulaEvaluator evaluator, ISystemSuitabilityTest test)
        {
            m_Evaluator = evaluator;
            m_Data = new TestCaseEvaluationData(evaluator, test);
        }

        public ISystemSuitabilityTest Test => m_Data.Test;

        /// <summary>
        /// The results of the test for the injection: one for the injection, or one for each peak the
        /// test selects; a single not executed result where the test is not run for the injection.
        /// </summary>
        public IEnumerable<TestCaseResult> EnumerateResults(IInjection injection, bool ignoreInjectionSpecification)
        {
            TestCaseResult notExecuted = GetNotExecutedResultOrNull(injection, ignoreInjectionSpecification);
            if (notExecuted != null)
            {
                yield return notExecuted;
                yield break;
            }
            if (!m_Data.RequiresPeak)
            {
                yield return Run(injection, null);
                yield break;
            }
            IChromatogram chromatogram = GetChromatogramOrNull(injection);
            if (chromatogram == null)
            {
                yield return Incomputable(injection, null, NoChannelReason);
                yield break;
            }
            bool hasPeak = false;
            foreach (IPeak peak in Test.PeakSpecification.SelectPeaks(m_Evaluator, chromatogram))
            {
                hasPeak = true;
                yield return Run(injection, peak);
            }
            if (!hasPeak)
            {
                yield return Incomputable(injection, null, SystemSuitabilityTestVariableResources.ERR_NO_PEAK);
            }
        }

        /// <summary>
        /// The result of the test for the injection and the given peak of it.
        /// </summary>
        public TestCaseResult GetResultOfPeak(IInjection injection, IPeak peak)
        {
            return GetNotExecutedResultOrNull(injection, false) ?? Run(injection, m_Data.RequiresPeak ? peak : null);
        }

        /// <summary>
        /// The report object the formulas of the test are computed in for an injection: the peak that
        /// matches <paramref name="basePeak"/> where the test needs a peak, else the chromatogram of the
        /// test's channel where it needs a channel, else the injection.
        /// </summary>
        public IReportObject CreateReportContext(IInjection injection, IPeak basePeak)
        {
            if (m_Data.RequiresChannel)
            {
                IChromatogram chromatogram = GetChromatogramOrNull(injection);
                if (chromatogram != null)
                {
                    if (m_Data.RequiresPeak && basePeak != null)
                    {
                        IPeak peak = Test.PeakSpecification.GetPeakSelector(m_Evaluator, basePeak)(chromatogram);
                        if (peak != null)
                            return m_Evaluator.CreateContext(peak);
                    }
                    return m_Evaluator.CreateContext(chromatogram);
                }
            }
            return m_Evaluator.CreateContext(injection);
        }

        private TestCaseResult GetNotExecutedResultOrNull(IInjection injection, bool ignoreInjectionSpecification)
        {
            if (!ignoreInjectionSpecification && !Test.InjectionSpecification.IsSatisfiedBy(m_Evaluator, injection))
                return NotExecuted(injection, null, NotAcceptedReason);
            if (Test.IsUnconditional)
                return NotExecuted(injection, null, UnconditionalReason);
            return null;
        }

        private TestCaseResult Run(IInjection injection, IPeak peak)
        {
            ITestCondition condition = Test.Condition;
            IAggregation aggregation = condition.Aggregation;
            IReportObject context = CreateReportContext(injection, peak);
            ReportValue testValue;
            List<ReportValue> aggregatedValues = null;
            if (aggregation.Mode == AggregationMode.None)
            {
                testValue = m_Evaluator.Evaluate(context, condition.TestValueFormula);
            }
            else
            {
                List<IInjection> injections = aggregation.Collect(m_Evaluator, injection);
                double? minimum = aggregation.MinimumNumberOfInjections.Value;
                if (minimum.HasValue && injections.Count < minimum.Value)
                {
                    return NotExecuted(injection, peak,
                        string.Format(CultureInfo.CurrentCulture, TooFewInjectionsFormat, injections.Count, minimum.Value));
                }
                aggregatedValues = injections
                    .Select(aggregated => m_Evaluator.Evaluate(CreateReportContext(aggregated, peak), condition.TestValueFormula))
                    .ToList();
                testValue = Aggregate(aggregation.Mode, aggregatedValues);
            }
            testValue = Round(testValue, condition.NumberOfDecimalPlaces.Value);

            ReportValue reference1 = m_Evaluator.Evaluate(context, condition.CompareValueFormula1);
            ReportValue reference2 = ReportValueComparer.RequiresTwoReferenceValues(condition.Operator)
                ? m_Evaluator.Evaluate(context, condition.CompareValueFormula2)
                : null;
            bool? isPassed = ReportValueComparer.Compare(testValue, condition.Operator, reference1, reference2);
            if (isPassed == null)
            {
                ReportValue error = new[] { testValue, reference1, reference2 }.FirstOrDefault(value => value != null && value.IsError);
                return new TestCaseResult(Test, injection, peak, Outcome.Incomputable(Test.IncomputableInterpretation),
                    testValue, aggregatedValues, reference1, reference2,
                    error != null ? error.Error.Message : NotComparableReason);
            }
            return new TestCaseResult(Test, injection, peak, isPassed.Value ? Outcome.Passed : Outcome.Failed,
                testValue, aggregatedValues, reference1, reference2, null);
        }

        private static ReportValue Aggregate(AggregationMode mode, IList<ReportValue> values)
        {
            switch (mode)
            {
                case AggregationMode.Average:
                    return values.Average();
                case AggregationMode.Range:
                    return values.Range();
                case AggregationMode.RelativeRange:
                    return values.RelativeRange();
                case AggregationMode.StandardDeviation:
                    return values.StandardDeviation();
                case AggregationMode.RelativeStandardDeviation:
                case AggregationMode.CoefficientOfVariation:
                    return values.RelativeStandardDeviation();
                case AggregationMode.Minimum:
                    return values.Min();
                case AggregationMode.Maximum:
                    return values.Max();
                default:
                    return ReportUtilities.Error(mode.ToLocalizedString());
            }
        }

        /// <summary>
        /// A number rounded to the decimal places of the test condition; a negative or unset number of
        /// places leaves it as it is.
        /// </summary>
        private static ReportValue Round(ReportValue value, double? decimalPlaces)
        {
            if (!value.IsNumeric || !decimalPlaces.HasValue || decimalPlaces.Value < 0)
                return value;
            int places = Math.Min(15, (int)decimalPlaces.Value);
            return new ReportValue(Math.Round(value.NumericValue, places, MidpointRounding.AwayFromZero));
        }

        private IChromatogram GetChromatogramOrNull(IInjection injection)
        {
            ISignal signal = Test.ChannelSpecification.SelectSignal(injection);
            return signal == null ? null : signal.Chromatogram;
        }

        private TestCaseResult NotExecuted(IInjection injection, IPeak peak, string reason)
        {
            return new TestCaseResult(Test, injection, peak, Outcome.NotExecuted, null, null, null, null, reason);
        }

        private TestCaseResult Incomputable(IInjection injection, IPeak peak, string reason)
        {
            return new TestCaseResult(Test, injection, peak, Outcome.Incomputable(Test.IncomputableInterpretation),
                null, null, null, null, reason);
        }
    }
}
