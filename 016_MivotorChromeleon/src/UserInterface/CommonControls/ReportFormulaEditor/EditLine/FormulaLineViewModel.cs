namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The state of one formula edit line: its text, the caret and what the formula names there.
    /// </summary>
    public class FormulaLineViewModel
    {
    }
}
