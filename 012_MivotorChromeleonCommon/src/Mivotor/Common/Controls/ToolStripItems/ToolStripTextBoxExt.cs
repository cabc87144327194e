using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    public class ToolStripTextBoxExt : ToolStripControlHost
    {
        public ToolStripTextBoxExt()
            : base(new Control())
        {
        }
    }
}
