/*
 * Declares the report category for system suitability test results: one lazily built description
 * listing the identifiers a report formula may use for a test's outcome, with their localized
 * names, headers, value types and help topics. The constructor registers each identifier once.
 * Each Cm6-prefixed identifier up to smp_result is registered just before a described variable.
 * The eight agg identifiers come in a block with no described variable among them. The
 * NeutralInstance property is the only way to obtain the category.
 */
using System;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    public class SystemSuitabilityTestResultsReportCategory
        : ReportCategory
    {
        // ======================================================================
        // CLASS MEMBERS.

        public const string Cm6SampleConditionResultId = "sample_cond_result";

        public const string InjectionConditionId = "injection_match";

        public const string ResultId = "result";

        public const string Cm6TestValueId = "test_cond_result";

        public const string EvalResultId = "eval_result";

        public const string Cm6ReferenceValueId = "value_result";

        /// <summary>
        /// The texts reference_value and statistics also appear in the definition category, but
        /// here they are registered in a separate category with their own descriptions.
        /// </summary>
        public const string ReferenceValueId = "reference_value";

        public const string Cm6PeakTextResultId = "peak_valuation";

        public const string PeakResultId = "peak_result";

        public const string Cm6SmpResultId = "smp_result";

        public const string InjectionEvalResultId = "injection_eval_result";

        public const string Cm6AggregationAverageId = "agg_average";

        public const string Cm6AggregationStdDevId = "agg_std";

        public const string Cm6AggregationRsdId = "agg_rsd";

        public const string Cm6AggregationRangeId = "agg_range";

        public const string Cm6AggregationRelRangeId = "agg_rel_range";

        public const string Cm6AggregationMinId = "agg_minimum";

        public const string Cm6AggregationMaxId = "agg_maximum";

        public const string Cm6AggregationCountId = "agg_number_real";

        public const string MessageId = "message";

        public const string StatisticsId = "statistics";

        // From generic category pattern.

        private static SystemSuitabilityTestResultsReportCategory m_NeutralInstance;

        /// <summary>
        /// Private, so only NeutralInstance builds it.
        /// </summary>
        private SystemSuitabilityTestResultsReportCategory()
            : base(SystemSuitabilityTestVariableResources.NAME_SST_RESULTS_CATEGORY, HelpTopicId.RepVar_SSTResults)
        {
            // Added without a description, directly before injection_match and result, the two
            // string variables for the injection match and overall result.
            AddKnownVariableIdentifier(Cm6SampleConditionResultId);
            AddStringVariableDescription(InjectionConditionId, SystemSuitabilityTestVariableResources.INJECTION_CONDITION, SystemSuitabilityTestVariableResources.INJECTION_CONDITION_HEADER, HelpTopicId.RepVar_SSTResults_injection_match);
            AddStringVariableDescription(ResultId, SystemSuitabilityTestVariableResources.RESULT, SystemSuitabilityTestVariableResources.RESULT_HEADER, HelpTopicId.RepVar_SSTResults_result);
            AddKnownVariableIdentifier(Cm6TestValueId);
            AddStringVariableDescription(EvalResultId, SystemSuitabilityTestVariableResources.EVAL_RESULT, SystemSuitabilityTestVariableResources.EVAL_RESULT_HEADER, HelpTopicId.RepVar_SSTResults_eval_result);
            AddKnownVariableIdentifier(Cm6ReferenceValueId);
            // Numeric with "0.000" where the definition category's numeric variables pass "0". It
            // takes zero or one parameter described by ReferenceValueParameters rather than the
            // definition category's ReferenceValueFormulaParameters.
            AddVariableDescription(ReferenceValueId, SystemSuitabilityTestVariableResources.REFERENCE_VALUE, SystemSuitabilityTestVariableResources.REFERENCE_VALUE_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0.000", CreateAutoParameterDescription(0, 1, typeof(ReferenceValueParameters)), HelpTopicId.RepVar_SSTResults_reference_value);
            AddKnownVariableIdentifier(Cm6PeakTextResultId);
            AddStringVariableDescription(PeakResultId, SystemSuitabilityTestVariableResources.PEAK_RESULT, SystemSuitabilityTestVariableResources.PEAK_RESULT_HEADER, HelpTopicId.RepVar_SSTResults_peak_result);
            AddKnownVariableIdentifier(Cm6SmpResultId);
            // The per-injection evaluation result is also numeric with "0.000".
            AddVariableDescription(InjectionEvalResultId, SystemSuitabilityTestVariableResources.INJECTION_EVAL_RESULT, SystemSuitabilityTestVariableResources.INJECTION_EVAL_RESULT_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0.000", NoParameters, HelpTopicId.RepVar_SSTResults_injection_eval_result);
            // These eight identifiers are registered only as known identifiers; no described
            // variable in this category is registered with them.
            AddKnownVariableIdentifier(Cm6AggregationAverageId);
            AddKnownVariableIdentifier(Cm6AggregationStdDevId);
            AddKnownVariableIdentifier(Cm6AggregationRsdId);
            AddKnownVariableIdentifier(Cm6AggregationRangeId);
            AddKnownVariableIdentifier(Cm6AggregationRelRangeId);
            AddKnownVariableIdentifier(Cm6AggregationMaxId);
            AddKnownVariableIdentifier(Cm6AggregationMinId);
            AddKnownVariableIdentifier(Cm6AggregationCountId);
            AddStringVariableDescription(MessageId, SystemSuitabilityTestVariableResources.MESSAGE, SystemSuitabilityTestVariableResources.MESSAGE_HEADER, HelpTopicId.RepVar_SSTResults_message);
            // Passes ReportValueListReportCategory.NeutralInstance where the other numeric
            // registrations pass a value type, and uses a quoted empty string as its header
            // instead of a resource.
            AddVariableDescription(StatisticsId, SystemSuitabilityTestVariableResources.STATISTICS, "\"\"", ReportValueListReportCategory.NeutralInstance,
                                   "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTResults_statistics);
        }
        /// <summary>
        /// Creates the category when the field is still null and returns the cached one after that.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (m_NeutralInstance == null)
                {
                    m_NeutralInstance = new SystemSuitabilityTestResultsReportCategory();
                }
                return m_NeutralInstance;
            }
        }
    }
}
