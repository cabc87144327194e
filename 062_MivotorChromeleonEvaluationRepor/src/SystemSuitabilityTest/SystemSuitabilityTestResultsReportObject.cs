/*
 * Exposes the results of one system suitability test as a report object whose variables are read
 * by identifier. GetValue maps the identifier to its canonical spelling and dispatches to a
 * compute method; most of these return an empty string when the test is unconditional. Test
 * results come from a TestCaseRunner that is created lazily from the query and the custom formula
 * source of the base or aggregated injection. Because that runner is cached, the injection
 * properties should be set before the first value that needs it is read. A static
 * ComputeTestResult overload gives the worst outcome of all tests of a processing method for one
 * injection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.SystemSuitabilityTest;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
	public class SystemSuitabilityTestResultsReportObject : ReportObjectBase
	{
		/// <summary>
		/// Built on first access to Runner and then reused, so the formula source it captured stays
		/// fixed even if the injection properties change afterwards.
		/// </summary>
		private TestCaseRunner m_Runner;

		private readonly IInjectionQueryDataItem m_Query;

		/// <summary>
		/// Neither argument is checked here; a null test case is reported later as ERR_NO_TEST by
		/// GetDefaultValue and GetValueOrNull.
		/// </summary>
		public SystemSuitabilityTestResultsReportObject(ISystemSuitabilityTest testCase, IInjectionQueryDataItem query)
		{
			TestCase = testCase;
			m_Query = query;
		}

		/// <summary>
		/// Gets the system suitability test to investigate.
		/// </summary>
		public ISystemSuitabilityTest TestCase { get; }

		/// <summary>
		/// Gets the test runner for this investigation.
		/// </summary>
		private TestCaseRunner Runner => m_Runner ??
		                                 (m_Runner = new TestCaseRunner(new FormulaEvaluator(m_Query, CustomFormulaSource),
			                                 TestCase));

		/// <summary>
		/// Gets or sets the "parent" injection.
		/// </summary>
		public IInjection BaseInjection { get; set; }

		/// <summary>
		/// Gets or sets the "parent" peak.
		/// </summary>
		public IPeak BasePeak { get; set; }

		/// <summary>
		/// Gets or sets the peak to aggregate.
		/// </summary>
		public IPeak AggregatedPeak { get; set; }

		/// <summary>
		/// Gets or sets the injection to aggregate.
		/// </summary>
		public IInjection AggregatedInjection { get; set; }

		/// <summary>
		/// Gets the custom formula source.
		/// </summary>
		private ICustomFormulaSource CustomFormulaSource
		{
			// BaseInjection wins over AggregatedInjection. The as-cast yields null when the
			// processing method does not implement ICustomFormulaSource, the same result as when
			// neither injection is set.
			get
			{
				if (BaseInjection != null)
				{
					return BaseInjection.ProcessingMethod as ICustomFormulaSource;
				}

				if (AggregatedInjection != null)
				{
					return AggregatedInjection.ProcessingMethod as ICustomFormulaSource;
				}

				return null;
			}
		}

		public override IReportObjectDescription Description => SystemSuitabilityTestResultsReportCategory.NeutralInstance;

		public override ReportValue GetDefaultValue()
		{
			// The error is produced only when TestCase is null, with ERR_NO_TEST as its message.
			return GetNoObjectOrNoDefaultValueError(TestCase == null, SystemSuitabilityTestVariableResources.ERR_NO_TEST);
		}

		public override ReportValue GetValue(String identifier, IReportVariableArguments arguments)
		{
			// A null result means the identifier matched no case, which becomes an
			// unknown-variable error for the "sstResult" object.
			ReportValue value = GetValueOrNull(identifier, arguments);
			if (value == null)
			{
				value = UnknownVariableError("sstResult", identifier);
			}

			return value;
		}

		/// <summary>
		/// Returns null only for identifiers outside the switch, so callers can tell unknown
		/// variables apart from real errors. The test case is checked before the injection, so when
		/// both are missing the error is ERR_NO_TEST.
		/// </summary>
		internal ReportValue GetValueOrNull(String identifier, IReportVariableArguments arguments)
		{
			if (TestCase == null)
			{
				return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_TEST);
			}

			if (BaseInjection == null)
			{
				return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_INJECTION);
			}

			// The cast relies on Description returning the category's NeutralInstance; an
			// identifier such as "AGG_Average" comes back as "agg_average" and so matches a case.
			String idCaseInsensitively = ((SystemSuitabilityTestResultsReportCategory)Description).GetIdCaseInsensitively(identifier);
			switch (idCaseInsensitively)
			{
				case "statistics":
					return ComputeStatistics();
				// Each agg_ identifier applies its own aggregate to the AggregatedValues of a
				// single test case result, chosen by GetFirstTestCaseResultOrResultOfBasePeak.
				case "agg_average":
					return ComputeAggregationResult(values => values.Average());
				case "agg_number_real":
					return ComputeAggregationResult(values => values.CountNumbers());
				case "agg_maximum":
					return ComputeAggregationResult(values => values.Max());
				case "agg_minimum":
					return ComputeAggregationResult(values => values.Min());
				case "agg_range":
					return ComputeAggregationResult(values => values.Range());
				case "agg_rel_range":
					return ComputeAggregationResult(values => values.RelativeRange());
				case "agg_rsd":
					return ComputeAggregationResult(values => values.RelativeStandardDeviation());
				case "agg_std":
					return ComputeAggregationResult(values => values.StandardDeviation());
				// Paired labels are aliases that share one computation.
				case "smp_result":
				case "injection_eval_result":
					return ComputeInjectionEvaluationResult();
				case "sample_cond_result":
				case "injection_match":
					return ComputeInjectionCondition();
				case "peak_valuation":
				case "peak_result":
					return ComputePeakResult();
				case "value_result":
				case "reference_value":
					return ComputeReferenceValue(arguments);
				case "result":
					return ComputeResult();
				case "test_cond_result":
				case "eval_result":
					return ComputeEvaluationResult();
				case "message":
					return ComputeMessage();
				default:
					return null;
			}
		}

		private ReportValue ComputeStatistics()
		{
			// An unconditional test produces no aggregated values, so an empty string is returned
			// instead of an error.
			if (!TestCase.IsUnconditional)
			{
				TestCaseResult testCaseResult = GetFirstTestCaseResultOrResultOfBasePeak();
				if (testCaseResult == null)
				{
					return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_TESTS_EXECUTED);
				}

				return new ReportValue(new ReportValueListReportObject(testCaseResult.AggregatedValues));
			}
			else
			{
				return new ReportValue(String.Empty);
			}
		}

		/// <summary>
		/// Unlike most variables this ignores IsUnconditional and bypasses the runner, checking the
		/// injection specification against BaseInjection with a new evaluator.
		/// </summary>
		private ReportValue ComputeInjectionCondition()
		{
			var evaluator = new FormulaEvaluator(m_Query, CustomFormulaSource);
			var isSatisfied = TestCase.InjectionSpecification.IsSatisfiedBy(evaluator, BaseInjection);
			var reportObject = TestCaseResult.GetInjectionConditionString(isSatisfied);
			return new ReportValue(reportObject);
		}

		private ReportValue ComputeReferenceValue(IReportVariableArguments arguments)
		{
			if (!TestCase.IsUnconditional)
			{
				// At most one argument is accepted. With none it defaults to "1st", so an empty
				// argument list evaluates CompareValueFormula1 for BaseInjection.
				if (arguments.Count > 1)
				{
					return InvalidParameterCountError(1);
				}

				String referenceValueIndex =
					ReportUtilities.GetStringEnumArgument(arguments, 0, "1st");

				ITestCondition testCondition = TestCase.Condition;
				switch (referenceValueIndex)
				{
					case "1st":
						return EvaluateFormulaForInjection(BaseInjection, testCondition.CompareValueFormula1);
					case "2nd":
						// "2nd" is only valid for operators that compare against two reference
						// values; for other operators the call yields
						// ERR_NO_SECOND_REFERENCE_VALUE.
						if (ReportValueComparer.RequiresTwoReferenceValues(testCondition.Operator))
						{
							return EvaluateFormulaForInjection(BaseInjection, testCondition.CompareValueFormula2);
						}
						else
						{
							String message = SystemSuitabilityTestVariableResources.ERR_NO_SECOND_REFERENCE_VALUE;
							return ReportUtilities.Error(message);
						}

					default:
						return InvalidParameterValueError(referenceValueIndex);
				}
			}
			else
			{
				return new ReportValue(String.Empty);
			}
		}

		/// <summary>
		/// Gets the values of <paramref name="selector" /> of the results of the test case, if the test case is conditional, otherwise an empty value.
		/// </summary>
		private ReportValue ComputeAggregationResult(Func<IEnumerable<ReportValue>, ReportValue> selector)
		{
			if (!TestCase.IsUnconditional)
			{
				TestCaseResult testCaseResult = GetFirstTestCaseResultOrResultOfBasePeak();
				if (testCaseResult == null)
				{
					return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_TESTS_EXECUTED);
				}

				return selector(testCaseResult.AggregatedValues);
			}
			else
			{
				return new ReportValue(String.Empty);
			}
		}

		private ReportValue ComputeInjectionEvaluationResult()
		{
			ReportValue value;
			// AggregatedPeak takes precedence over AggregatedInjection. A peak is evaluated in its
			// own PeakReportContext, an injection through the runner's context together with
			// BasePeak. When neither is set, the error is carried as a FormulaEvaluationException
			// value rather than a ReportUtilities error.
			if (AggregatedPeak != null)
			{
				value = EvaluateFormulaForPeak(AggregatedPeak, TestCase.Condition.TestValueFormula, m_Query,
					CustomFormulaSource);
			}
			else if (AggregatedInjection != null)
			{
				value = EvaluateFormulaForInjection(AggregatedInjection, TestCase.Condition.TestValueFormula);
			}
			else
			{
				value =
					new ReportValue(new FormulaEvaluationException(SystemSuitabilityTestVariableResources
						.ERROR_NO_PEAK_OR_AGGREGATED_INJECTION));
			}

			return value;
		}

		/// <summary>
		/// Static, so it uses the query and formula source passed in rather than the cached runner.
		/// </summary>
		private static ReportValue EvaluateFormulaForPeak(IPeak peak, IFormulaString formula, IInjectionQueryDataItem query,
			ICustomFormulaSource customFormulaSource)
		{
			var reportContext = new PeakReportContext(peak, query, customFormulaSource);
			var evaluator = new FormulaEvaluator(query, customFormulaSource);
			return evaluator.Evaluate(reportContext, formula);
		}

		private ReportValue EvaluateFormulaForInjection(IInjection injection, IFormulaString formula)
		{
			// The runner builds the context from the injection and BasePeak, which may be null.
			IReportObject reportContext = Runner.CreateReportContext(injection, BasePeak);
			return new FormulaEvaluator(m_Query, CustomFormulaSource).Evaluate(reportContext, formula);
		}

		private ReportValue ComputeEvaluationResult()
		{
			if (!TestCase.IsUnconditional)
			{
				TestCaseResult testCaseResult = GetFirstTestCaseResultOrResultOfBasePeak();
				if (testCaseResult == null)
				{
					return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_TESTS_EXECUTED);
				}

				return testCaseResult.TestValue;
			}
			else
			{
				return new ReportValue(String.Empty);
			}
		}

		private TestCaseResult GetFirstTestCaseResultOrResultOfBasePeak()
		{
			// With a base peak, the result belongs to that peak rather than to whichever result
			// comes first.
			if (BasePeak != null)
			{
				return Runner.GetResultOfPeak(BaseInjection, BasePeak);
			}

			// Without a base peak only the first result is used, so aggregated values and the test
			// value for a per-peak test come from whichever peak the runner enumerates first;
			// null is returned if the runner yields no result.
			return Runner.EnumerateResults(BaseInjection, false).FirstOrDefault();
		}

		private ReportValue ComputePeakResult()
		{
			if (!TestCase.IsUnconditional)
			{
				if (BasePeak == null)
				{
					String message = SystemSuitabilityTestVariableResources.ERR_NO_PEAK;
					return ReportUtilities.Error(message);
				}

				// The outcome of the base peak's own result is reported as the name of its Outcome
				// value.
				TestCaseResult testCaseResult = Runner.GetResultOfPeak(BaseInjection, BasePeak);
				return ToReportValue(testCaseResult.Outcome);
			}
			else
			{
				return new ReportValue(String.Empty);
			}
		}

		private ReportValue ComputeResult()
		{
			if (!TestCase.IsUnconditional)
			{
				// All results of the base injection are considered, and the worst one decides the
				// reported outcome.
				IEnumerable<TestCaseResult> results = Runner.EnumerateResults(BaseInjection, false);
				return ComputeTestResult(results);
			}
			else
			{
				return new ReportValue(String.Empty);
			}
		}

		private ReportValue ComputeMessage()
		{
			var message = String.Empty;
			// IsUnconditional is not checked here; when no result exists the message stays an
			// empty string.
			var result = Runner.EnumerateResults(BaseInjection, false).WorstOrNull();
			if (result != null)
			{
				message = result.GetMessage();
			}

			return new ReportValue(message);
		}

		/// <summary>
		/// Computes the resulting Outcome of the specified injection for the specified processing method.
		/// </summary>
		public static ReportValue ComputeTestResult(IInjection injection, IProcessingMethod method, IInjectionQueryDataItem query,
			ICustomFormulaSource customFormulaSource)
		{
			// The injection is checked before the method, so when both are null the error is
			// ERR_NO_INJECTION.
			if (injection == null)
			{
				return ReportUtilities.Error(ProcessingMethodVariableResources.ERR_NO_INJECTION);
			}

			if (method == null)
			{
				return ReportUtilities.Error(ProcessingMethodVariableResources.ERR_NO_PROCESSING_METHOD);
			}


			// TestRunner covers every test of the processing method, not just one test case as the
			// instance runner does.
			var runner = new TestRunner(new FormulaEvaluator(query, customFormulaSource), method.SystemSuitabilityTests);
			IEnumerable<TestCaseResult> results = runner.EnumerateResults(injection);
			return ComputeTestResult(results);
		}

		/// <summary>
		/// Computes the report value corresponding to the worst of the specified test case results.
		/// </summary>
		private static ReportValue ComputeTestResult(IEnumerable<TestCaseResult> results)
		{
			// An empty result sequence gives null here and so ERR_NO_TESTS_EXECUTED. With one
			// passing and one failing result, the worse of the two outcomes is reported.
			TestCaseResult worstResult = results.WorstOrNull();
			if (worstResult != null)
			{
				return ToReportValue(worstResult.Outcome);
			}
			else
			{
				return ReportUtilities.Error(SystemSuitabilityTestVariableResources.ERR_NO_TESTS_EXECUTED);
			}
		}

		private static ReportValue ToReportValue(Outcome outcome)
		{
			// The report shows the enum member name, as produced by ToString.
			return new ReportValue(outcome.ToString());
		}
	}
}
