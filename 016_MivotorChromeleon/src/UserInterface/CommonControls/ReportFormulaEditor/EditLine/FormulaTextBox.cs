using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// A one-line editor of a report formula.
    /// </summary>
    public class FormulaTextBox : UserControl
    {
    }
}
