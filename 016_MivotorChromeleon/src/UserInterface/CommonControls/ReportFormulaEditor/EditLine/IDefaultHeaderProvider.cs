namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// Gives the header a column shows by default for its formula.
    /// </summary>
    public interface IDefaultHeaderProvider
    {
    }
}
