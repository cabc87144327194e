using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    public class ToolStripNumericUpDownExt : ToolStripControlHost
    {
        public ToolStripNumericUpDownExt()
            : base(new Control())
        {
        }
    }
}
