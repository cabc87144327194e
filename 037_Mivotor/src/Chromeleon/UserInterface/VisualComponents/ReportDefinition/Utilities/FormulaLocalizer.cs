using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// Translates report formulas between the invariant form they are stored in and the form of the current
    /// culture (decimal and list separators) they are shown and edited in.
    /// </summary>
    public static class FormulaLocalizer
    {
        public static string GetLocalizedFormula(string invariantFormula)
        {
            var formula = new ReportFormula(ReportFormula.CreateCurrentThreadParserLocalization());
            formula.InvariantFormula = invariantFormula ?? string.Empty;
            return formula.Formula;
        }

        public static string GetInvariantFormula(string localizedFormula)
        {
            return new ReportFormula(ReportFormula.CreateCurrentThreadParserLocalization(), localizedFormula ?? string.Empty).InvariantFormula;
        }
    }
}
