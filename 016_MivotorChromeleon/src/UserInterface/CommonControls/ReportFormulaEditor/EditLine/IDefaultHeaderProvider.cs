using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// Gives the header a column shows by default for its formula.
    /// </summary>
    public interface IDefaultHeaderProvider
    {
        string GetDefaultInjectionHeader(ReportFormula formula);

        string GetDefaultChannelHeader(ReportFormula formula);

        string GetDefaultComponentHeader(ReportFormula formula);
    }
}
