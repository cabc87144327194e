/*
 * Top-level query contract: a logical operator over a rule collection, a settable database source,
 * a report context, a validity flag and a switch for formula values.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public interface IQueryDataModel
    {
        LogicalOperator LogicalOperator { get; set; }
        IQueryRuleCollection QueryRuleCollection { get; }
        ISupportDataBaseQuery QueryDataSource { get; set; }
        InjectionQueryReportContext ReportContext { get; }
        bool IsValid { get; }
        bool AllowFormulaValues { get; set; }
    }
}
