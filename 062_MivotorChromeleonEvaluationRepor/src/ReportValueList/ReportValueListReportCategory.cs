/*
 * Describes the statistics a report formula can ask of a value list: nine numeric variables, each
 * registered under a lowercase identifier with a display name, a unit and a help topic. A single
 * description instance is built lazily and shared. ReportValueListReportObject returns it as its
 * Description and switches on these same identifier constants to compute each value.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportValueList
{
    /// <summary>
    /// Report category of a list of values (e.g. the statistics of a system suitability test): count, minimum,
    /// maximum, average, sum, range and standard deviation of its numbers, the last two also relative.
    /// </summary>
    public class ReportValueListReportCategory : ReportCategory
    {
        /// <summary>
        /// These are the identifiers a formula uses. ReportValueListReportObject compares the
        /// looked-up identifier with these exact constants, so renaming one changes both the
        /// description and the lookup.
        /// </summary>
        public const string AverageId = "average";
        public const string CountId = "count";
        public const string MaximumId = "maximum";
        public const string MinimumId = "minimum";
        public const string RangeId = "range";
        public const string RelativeRangeId = "rel_range";
        public const string StandardDeviationId = "stdev";
        public const string RelativeStandardDeviationId = "rel_stdev";
        public const string SumId = "sum";

        private static ReportValueListReportCategory s_NeutralInstance;

        /// <summary>
        /// The constructor is private, so the only instance is the one NeutralInstance creates.
        /// </summary>
        private ReportValueListReportCategory()
            : base("Value List", HelpTopicId.RepVar_ReportValueList)
        {
            // Every variable takes no parameters and uses the general format. Only the two
            // relative variables carry a percent unit.
            AddNumber(AverageId, "Average", "\"\"", HelpTopicId.RepVar_ReportValueList_average);
            AddNumber(CountId, "Count", "\"\"", HelpTopicId.RepVar_ReportValueList_count);
            AddNumber(MaximumId, "Maximum", "\"\"", HelpTopicId.RepVar_ReportValueList_maximum);
            AddNumber(MinimumId, "Minimum", "\"\"", HelpTopicId.RepVar_ReportValueList_minimum);
            AddNumber(RangeId, "Range", "\"\"", HelpTopicId.RepVar_ReportValueList_range);
            AddNumber(RelativeRangeId, "Relative Range", "\"%\"", HelpTopicId.RepVar_ReportValueList_rel_range);
            AddNumber(StandardDeviationId, "Standard Deviation", "\"\"", HelpTopicId.RepVar_ReportValueList_stdev);
            AddNumber(RelativeStandardDeviationId, "Relative Standard Deviation", "\"%\"", HelpTopicId.RepVar_ReportValueList_rel_stdev);
            AddNumber(SumId, "Sum", "\"\"", HelpTopicId.RepVar_ReportValueList_sum);
        }

        private void AddNumber(string id, string name, string unit, HelpTopicId helpTopic)
        {
            AddVariableDescription(id, name, name, ReportValue.ValueType.Number, unit, Constants.GeneralFormat, NoParameters, helpTopic);
        }

        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // The instance is created on first access, and every later access returns the same
                // one.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new ReportValueListReportCategory();
                }

                return s_NeutralInstance;
            }
        }
    }
}
