namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The default header of a column: the name of the variable its formula calls.
    /// </summary>
    public class DefaultHeaderProviderBase
    {
    }
}
