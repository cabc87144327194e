using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>A table layout panel drawn double buffered (no flicker while its cells are resized).</summary>
    public class CustomTableLayoutPanel : TableLayoutPanel
    {
        public CustomTableLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
