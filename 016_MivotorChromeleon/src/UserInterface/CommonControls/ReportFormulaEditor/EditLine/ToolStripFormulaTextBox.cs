using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// A <see cref="FormulaTextBox"/> on a tool strip.
    /// </summary>
    public class ToolStripFormulaTextBox : ToolStripControlHost
    {
        public ToolStripFormulaTextBox()
            : base(new FormulaTextBox())
        {
        }
    }
}
