/*
 * Declares the report category for system suitability test definitions: one lazily built
 * description that ties each identifier a report formula may use for a test's settings to its
 * localized name, header, value type and help topic. The constructor registers every variable
 * once. The definition report object returns this instance as its Description and uses its
 * case-insensitive lookup to turn a requested identifier into one of the constants below.
 * Identifiers added with AddKnownVariableIdentifier get no description of their own. The report
 * object has a switch case for each of them that shares the computation of a described partner,
 * such as aggregate with statistics.
 */
using System;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.SystemSuitabilityTest
{
    public class SystemSuitabilityTestDefinitionReportCategory
        : ReportCategory
    {
        // ======================================================================
        // CLASS MEMBERS.

        public const string NumberId = "number";

        public const string NameId = "name";

        /// <summary>
        /// Each constant with the Cm6 prefix is registered only as a known identifier. It is an
        /// alternative spelling that the report object computes in the same case as the unprefixed
        /// constant declared right after it.
        /// </summary>
        public const string Cm6SampleConditionId = "sample_condition";

        public const string InjectionConditionId = "injection_condition";

        public const string Cm6TestConditionId = "test_condition";

        public const string EvalFormulaId = "eval_formula";

        public const string Cm6AggregateId = "aggregate";

        public const string StatisticsId = "statistics";

        public const string OperatorId = "operator";

        public const string Cm6CompareValueId = "value";

        public const string ReferenceValueId = "reference_value";

        public const string ChannelId = "channel";

        public const string Cm6PeakId = "peak";

        public const string PeakConditionId = "peak_condition";

        public const string NotAvailableId = "n_a";

        public const string Cm6MinAggregationCountId = "agg_min_smps";

        public const string StatisticsMinInjectionsId = "statistics_min_injections";

        public const string Cm6MaxAggregationCountId = "agg_max_smps";

        public const string StatisticsMaxInjectionsId = "statistics_max_injections";

        public const string RoundDigitsId = "round_digits";


        public const string NumberOfPassActionsId = "pass_actions_count";

        public const string NumberOfFailActionsId = "fail_actions_count";

        public const string PassActionListId = "pass_action_list";

        public const string FailActionListId = "fail_action_list";



        // From generic category pattern.

        private static SystemSuitabilityTestDefinitionReportCategory m_NeutralInstance;

        /// <summary>
        /// Private, so the only instance is the one NeutralInstance creates and caches. The
        /// overloads given sstProperties or testProperties plus a property name describe a variable
        /// through that type's globalized property information instead of explicit resource
        /// strings.
        /// </summary>
        private SystemSuitabilityTestDefinitionReportCategory()
            : base(SystemSuitabilityTestVariableResources.NAME_SST_DEFINITIONS_CATEGORY, HelpTopicId.RepVar_SSTDefinition)
        {
            var sstProperties = new GlobalizedPropertyAttributeInfo(typeof(Mivotor.Chromeleon.Data.SystemSuitabilityTest));
            var testProperties = new GlobalizedPropertyAttributeInfo(typeof(TestCondition));
            var aggregateProperties = new GlobalizedPropertyAttributeInfo(typeof(Aggregation));

            // The test number is numeric; the report object yields the test's one-based position
            // in its list, so the first test reports 1.
            AddVariableDescription(NumberId,
                                   SystemSuitabilityTestVariableResources.NUMBER, SystemSuitabilityTestVariableResources.NUMBER_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTDefinition_number);

            // From SystemSuitabilityTest.
            AddStringVariableDescription(sstProperties, "Name", NameId, HelpTopicId.RepVar_SSTDefinition_name);
            AddKnownVariableIdentifier(Cm6SampleConditionId);
            AddStringVariableDescription(sstProperties, "InjectionSpecification", InjectionConditionId, HelpTopicId.RepVar_SSTDefinition_injection_condition);

            // From TestCondition.
            AddKnownVariableIdentifier(Cm6TestConditionId);
            AddStringVariableDescription(testProperties, "TestValueFormula", EvalFormulaId, HelpTopicId.RepVar_SSTDefinition_eval_formula);
            AddKnownVariableIdentifier(Cm6AggregateId);
            AddStringVariableDescription(testProperties, "Aggregation", StatisticsId, HelpTopicId.RepVar_SSTDefinition_statistics);
            AddStringVariableDescription(testProperties, "Operator", OperatorId, HelpTopicId.RepVar_SSTDefinition_operator);
            AddKnownVariableIdentifier(Cm6CompareValueId);
            // Takes zero or one parameter described by ReferenceValueFormulaParameters. With no
            // argument the report object uses "1st", and "2nd" yields a formula only when the
            // operator needs two reference values.
            AddStringVariableDescription(ReferenceValueId, SystemSuitabilityTestVariableResources.REFERENCE_VALUE_FORMULA, SystemSuitabilityTestVariableResources.REFERENCE_VALUE_FORMULA_HEADER,
                                         CreateAutoParameterDescription(0, 1, typeof(ReferenceValueFormulaParameters)), HelpTopicId.RepVar_SSTDefinition_reference_value);

            AddStringVariableDescription(sstProperties, "ChannelSpecification", ChannelId, HelpTopicId.RepVar_SSTDefinition_channel);
            AddKnownVariableIdentifier(Cm6PeakId);
            AddStringVariableDescription(sstProperties, "PeakSpecification", PeakConditionId, HelpTopicId.RepVar_SSTDefinition_peak_condition);
            AddStringVariableDescription(sstProperties, "IncomputableInterpretation", NotAvailableId, HelpTopicId.RepVar_SSTDefinition_not_available);

            AddKnownVariableIdentifier(Cm6MinAggregationCountId);
            // The minimum and maximum injection counts are read from the condition's aggregation
            // in the report object and are empty for unconditional tests.
            AddVariableDescription(StatisticsMinInjectionsId, SystemSuitabilityTestVariableResources.MINIMUM_NUMBER_OF_INJECTIONS, SystemSuitabilityTestVariableResources.MINIMUM_NUMBER_OF_INJECTIONS_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTDefinition_statistics_min_injections);

            AddKnownVariableIdentifier(Cm6MaxAggregationCountId);
            AddVariableDescription(StatisticsMaxInjectionsId, SystemSuitabilityTestVariableResources.MAXIMUM_NUMBER_OF_INJECTIONS, SystemSuitabilityTestVariableResources.MAXIMUM_NUMBER_OF_INJECTIONS_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTDefinition_statistics_max_injections);

            // Registered as a number from TestCondition's NumberOfDecimalPlaces property, yet the
            // report object returns the string "Off" when no non-negative digit count is set.
            AddVariableDescription(testProperties, "NumberOfDecimalPlaces", RoundDigitsId, ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTDefinition_round_digits);


            // The two action counts are numeric variables, while the two action lists registered
            // after them are strings whose both text arguments are a quoted empty string.
            AddVariableDescription(NumberOfPassActionsId, SystemSuitabilityTestVariableResources.NUMBER_OF_IRC_PASS_ACTIONS, SystemSuitabilityTestVariableResources.NUMBER_OF_IRC_PASS_ACTIONS_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTDefinition_irc_number_pass_actions);

            AddVariableDescription(NumberOfFailActionsId, SystemSuitabilityTestVariableResources.NUMBER_OF_IRC_FAIL_ACTIONS, SystemSuitabilityTestVariableResources.NUMBER_OF_IRC_FAIL_ACTIONS_HEADER,
                                   ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.RepVar_SSTDefinition_irc_number_fail_actions);

            AddVariableDescription(PassActionListId, SystemSuitabilityTestVariableResources.PASS_ACTION_LIST, SystemSuitabilityTestVariableResources.PASS_ACTION_LIST_HEADER,
                                   ReportValue.ValueType.String, "\"\"", "\"\"", NoParameters, HelpTopicId.RepVar_SSTDefinition_irc_pass_action_list);

            AddVariableDescription(FailActionListId, SystemSuitabilityTestVariableResources.FAIL_ACTION_LIST, SystemSuitabilityTestVariableResources.FAIL_ACTION_LIST_HEADER,
                                   ReportValue.ValueType.String, "\"\"", "\"\"", NoParameters, HelpTopicId.RepVar_SSTDefinition_irc_fail_action_list);
        }
        /// <summary>
        /// Builds the category when the field is still null and returns the cached object after
        /// that. Both the report object's Description and IsKnownIdentifier go through it.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (m_NeutralInstance == null)
                {
                    m_NeutralInstance = new SystemSuitabilityTestDefinitionReportCategory();
                }
                return m_NeutralInstance;
            }
        }


        /// <summary>
        /// True only when the shared instance's lookup returns a non-null id for the given text.
        /// </summary>
        public static bool IsKnownIdentifier(string id)
        {
            return ((SystemSuitabilityTestDefinitionReportCategory)NeutralInstance).TryGetIdCaseInsensitively(id) != null;
        }
    }
}
