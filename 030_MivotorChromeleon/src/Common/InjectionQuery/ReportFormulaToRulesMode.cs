/*
 * Five modes with explicit values 0 to 4, fixed against reordering.
 */
namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public enum ReportFormulaToRulesMode
    {
        Result = 0,
        InjectionSql = 1,
        InjectionQuerySql = 2,
        Component = 3,
        ResultRulesWithRightHandFormulas = 4
    }
}
