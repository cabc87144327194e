using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>A menu item with a check box that a click checks or clears (three states when set).</summary>
    public class ToolStripCheckBoxMenuItem : ToolStripMenuItem
    {
        public ToolStripCheckBoxMenuItem()
        {
            CheckOnClick = true;
        }
    }
}
