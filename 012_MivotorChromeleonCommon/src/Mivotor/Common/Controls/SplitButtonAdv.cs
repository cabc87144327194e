// Written from the callers in 038 (the run bar's sequence and instrument buttons).
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A button with a drop-down part at its right: a click on the button part raises Click, a click
    /// on the arrow shows the button's <see cref="Control.ContextMenuStrip"/> below it. Its tool tip
    /// text shows when the mouse rests on it.
    /// </summary>
    public class SplitButtonAdv : ButtonAdv
    {
        private const int ArrowWidth = 14;
        private readonly ToolTip m_ToolTip = new ToolTip();
        private string m_ToolTipText = string.Empty;

        public string ToolTipText
        {
            get { return m_ToolTipText; }
            set
            {
                m_ToolTipText = value ?? string.Empty;
                m_ToolTip.SetToolTip(this, m_ToolTipText);
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left && mevent.X >= Width - ArrowWidth && ContextMenuStrip != null)
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseUp(mevent);
        }

        protected override void OnClick(System.EventArgs e)
        {
            Point point = PointToClient(MousePosition);
            if (point.X >= Width - ArrowWidth && ContextMenuStrip != null)
                return;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            int x = Width - ArrowWidth / 2 - 3;
            int y = Height / 2 - 1;
            pevent.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                new[] { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_ToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
