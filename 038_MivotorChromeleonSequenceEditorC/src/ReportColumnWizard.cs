using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Lets the user pick report variables (formulas) to show as report columns of the injection table.
    /// Written from the callers in 038. Shell: its members are still to be written (see 038's report).
    /// </summary>
    internal class ReportColumnWizard : Form
    {
    }
}
