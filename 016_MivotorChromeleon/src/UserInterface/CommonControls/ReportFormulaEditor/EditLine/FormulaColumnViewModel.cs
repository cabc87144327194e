namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// Mediates between the edit lines of a table column's formulas (value, header, unit).
    /// </summary>
    public class FormulaColumnViewModel
    {
    }
}
