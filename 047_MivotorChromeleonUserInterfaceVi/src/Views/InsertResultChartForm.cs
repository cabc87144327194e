using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The dialog that inserts a result chart into the report template (the insertion tab opens it).
    /// Not yet written: its members follow from InsertionTab's calls (work in progress).
    /// </summary>
    internal class InsertResultChartForm : Form
    {
    }
}
