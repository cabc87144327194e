/*
 * Produces formula text, optionally culture-invariant, against a report-object context.
 */
using Reporting=Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Common.InjectionQuery.SpectraMatch
{
    public interface ISupportFormula
    {
        string ToFormula(bool cultureInvariant, Reporting.IReportObject context);
    }
}
