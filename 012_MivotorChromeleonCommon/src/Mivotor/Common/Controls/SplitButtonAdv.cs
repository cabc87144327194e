// Written from the callers in 044 (queue start, report setup, consumables approval): a button with an arrow part
// that opens its ContextMenuStrip below it; a click on the rest raises Click.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    public class SplitButtonAdv : Button
    {
        private const int ArrowWidth = 16;
        private readonly ToolTip m_ToolTip = new ToolTip();
        private string m_ToolTipText;

        public string ToolTipText
        {
            get { return m_ToolTipText; }
            set
            {
                m_ToolTipText = value;
                m_ToolTip.SetToolTip(this, value);
            }
        }

        /// <summary>The colour scheme of the Office 2007 look the button belongs to (kept for its form; drawn as a plain button).</summary>
        public Syncfusion.Windows.Forms.Office2007Theme Office2007ColorScheme { get; set; }

        /// <summary>Whether the button shows its focus rectangle when it has the focus.</summary>
        public bool KeepFocusRectangle { get; set; } = true;

        protected override bool ShowFocusCues
        {
            get { return KeepFocusRectangle && base.ShowFocusCues; }
        }

        private bool IsOnArrow(Point location)
        {
            return location.X >= Width - ArrowWidth;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && ContextMenuStrip != null && IsOnArrow(e.Location))
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            Point location = PointToClient(Cursor.Position);
            if (ContextMenuStrip != null && IsOnArrow(location) && ClientRectangle.Contains(location))
                return;
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ContextMenuStrip == null)
                return;
            int x = Width - ArrowWidth;
            ControlPaint.DrawBorder3D(e.Graphics, x, 4, 1, Height - 8, Border3DStyle.Etched, Border3DSide.Left);
            var middle = new Point(x + ArrowWidth / 2, Height / 2);
            using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                e.Graphics.FillPolygon(brush, new[] { new Point(middle.X - 3, middle.Y - 1), new Point(middle.X + 4, middle.Y - 1), new Point(middle.X, middle.Y + 3) });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_ToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
