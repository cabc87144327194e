namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// The dot separated identifiers of a formula around a text position (e.g. peak.area).
    /// </summary>
    public class DotSeparatedIdentifierList
    {
    }
}
