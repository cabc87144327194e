using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    /// <summary>
    /// Lists the incorrect formulas of a report and lets the user correct them.
    /// </summary>
    public class FormulaCheckDialog : Form
    {
    }
}
