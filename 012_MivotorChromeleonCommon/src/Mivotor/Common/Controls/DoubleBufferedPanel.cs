using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A panel that paints through a buffer, so that it does not flicker while it or its children are redrawn.
    /// </summary>
    public class DoubleBufferedPanel : Panel
    {
        public DoubleBufferedPanel()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }
    }
}
