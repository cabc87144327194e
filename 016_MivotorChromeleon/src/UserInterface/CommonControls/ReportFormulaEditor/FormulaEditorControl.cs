using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// The editor of a report formula and its format inside <see cref="FormulaEditorDialog"/>.
    /// Not yet written: its members follow from 047's callers (work in progress of 047).
    /// </summary>
    public class FormulaEditorControl : UserControl
    {
    }
}
