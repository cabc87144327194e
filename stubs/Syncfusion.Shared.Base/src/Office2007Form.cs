// Stand-in for Syncfusion.Windows.Forms.Office2007Form (Syncfusion.Shared.Base): the themed form base
// class. Here it is a plain Windows Forms Form.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class Office2007Form : Form
    {
    }
}
