// Stand-in for Syncfusion.Windows.Forms.Office2007Form (Syncfusion.Shared.Base): the themed form base
// class. Here it is a plain Windows Forms Form; the theme properties callers set are kept and ignored
// for drawing.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class Office2007Form : Form
    {
    }
}
