using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
    /// <summary>
    /// The dialog that edits a report formula.
    /// </summary>
    public class FormulaEditorDialog : Form
    {
    }
}
