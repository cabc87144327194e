// Written from the callers in 039 (the browse buttons of the sequence wizard's method page).
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A button with a drop-down part at its right: a click on the button part raises Click, a click on the
    /// arrow shows the button's <see cref="Control.ContextMenuStrip"/> below it.
    /// </summary>
    public class SplitButton : Button
    {
        private const int ArrowWidth = 14;

        private bool m_ArrowClicked;

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            m_ArrowClicked = mevent.Button == MouseButtons.Left && mevent.X >= Width - ArrowWidth && ContextMenuStrip != null;
            base.OnMouseDown(mevent);
        }

        protected override void OnClick(System.EventArgs e)
        {
            if (m_ArrowClicked)
            {
                m_ArrowClicked = false;
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (ContextMenuStrip == null)
                return;
            int x = Width - ArrowWidth;
            pevent.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 5);
            int middle = x + ArrowWidth / 2;
            int top = Height / 2 - 2;
            pevent.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                new[] { new Point(middle - 3, top), new Point(middle + 4, top), new Point(middle, top + 4) });
        }
    }
}
