/*
 * Internal, read-only counterpart to four IQueryDataModel members: the logical operator, data
 * source, report context and formula permission.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    internal interface IQueryParent
    {
        LogicalOperator LogicalOperator { get; }
        ISupportDataBaseQuery QueryDataSource { get; }
        InjectionQueryReportContext ReportContext { get; }
        bool AllowFormulaValues { get; }
    }
}
