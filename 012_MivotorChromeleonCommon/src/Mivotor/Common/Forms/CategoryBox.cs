/*
 * Paints a title strip across the top of a panel, with bold text, an optional collapse arrow at
 * the right end and an optional round help mark to its left, and lays children out below that
 * strip through DisplayRectangle. Painting and click hit-testing use the same bounds properties,
 * so each icon is clicked where it is drawn. Collapsing records the current height, shrinks the
 * panel to the strip, hides every child and raises CollapsedChanged. Expanding restores the
 * recorded height and shows the children again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Mivotor.Common.Forms
{
    /// <summary>
    /// A titled box that can be collapsed to its title: a click on the collapse icon (the right end of
    /// the title) collapses or expands it, a click on the help icon beside it raises <see cref="HelpClicked"/>.
    /// </summary>
    public class CategoryBox : Panel
    {
        /// <summary>
        /// Side of both square icons, in pixels; TitleHeight never goes below it.
        /// </summary>
        private const int IconSize = 16;

        private bool m_Collapsed;
        private int m_ExpandedHeight;

        public CategoryBox()
        {
            // ResizeRedraw is needed because the icons are placed from the right edge, so any
            // width change moves them.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            DrawCollapseIcon = true;
            // Until the first collapse this holds the height at construction; ExpandedHeight reads
            // the live Height while expanded anyway.
            m_ExpandedHeight = Height;
        }

        public event EventHandler CollapsedChanged;

        public event EventHandler HelpClicked;

        /// <summary>Shown collapsed (only its title).</summary>
        public bool Collapsed
        {
            get { return m_Collapsed; }
            set
            {
                // Setting the current value again does nothing, so no event is raised and the
                // stored expanded height is not overwritten.
                if (m_Collapsed == value)
                    return;
                // The height must be saved before Height changes below; on expanding, the value
                // saved here is put back.
                if (value)
                    m_ExpandedHeight = Height;
                m_Collapsed = value;
                Height = value ? CollapsedHeight : m_ExpandedHeight;
                foreach (Control child in Controls)
                    child.Visible = !value;
                Invalidate();
                EventHandler handler = CollapsedChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>The height of the box when it is expanded.</summary>
        public int ExpandedHeight
        {
            get { return m_Collapsed ? m_ExpandedHeight : Height; }
        }

        /// <summary>The height of the box when it is collapsed: its title.</summary>
        public int CollapsedHeight
        {
            get { return TitleHeight; }
        }

        public bool CollapseIconPointsDown { get; set; }

        public bool DrawCollapseIcon { get; set; }

        public bool DrawHelpIcon { get; set; }

        /// <summary>The tool tip of the help icon.</summary>
        public string HelpString { get; set; }

        public Office2007Theme Office2007ColorSchema { get; set; }

        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle client = ClientRectangle;
                // Client area minus the title strip, with the height clamped at zero, so docked
                // and anchored children stay below the title; while collapsed the height is zero.
                return new Rectangle(client.Left, client.Top + TitleHeight, client.Width, Math.Max(0, client.Height - TitleHeight));
            }
        }

        private int TitleHeight
        {
            // At least the icon size, plus 3 pixels above and below: with a 13-pixel font it is 16
            // + 6 = 22, and the icons sit at (22 - 16) / 2 = 3 from the top.
            get { return Math.Max(IconSize, Font.Height) + 6; }
        }

        private Rectangle CollapseIconBounds
        {
            get { return new Rectangle(ClientSize.Width - IconSize - 3, (TitleHeight - IconSize) / 2, IconSize, IconSize); }
        }

        private Rectangle HelpIconBounds
        {
            get
            {
                Rectangle collapse = CollapseIconBounds;
                // Sits next to the collapse icon with a 3-pixel gap, or in its place when that
                // icon is not drawn: at a client width of 200 the collapse icon starts at x 181
                // and the help icon at 162.
                return new Rectangle(DrawCollapseIcon ? collapse.Left - IconSize - 3 : collapse.Left, collapse.Top, IconSize, IconSize);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var title = new Rectangle(0, 0, ClientSize.Width, TitleHeight);
            e.Graphics.FillRectangle(SystemBrushes.Control, title);
            // The text always stops at the help icon's left edge, even when the help icon is not
            // drawn, and is cut with an ellipsis.
            TextRenderer.DrawText(e.Graphics, Text, new Font(Font, FontStyle.Bold), new Rectangle(4, 0, HelpIconBounds.Left - 4, TitleHeight),
                ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (DrawCollapseIcon)
            {
                // With CollapseIconPointsDown false the arrow points down while expanded and up
                // while collapsed; setting it true swaps the two.
                bool pointsDown = m_Collapsed == CollapseIconPointsDown;
                ControlPaint.DrawScrollButton(e.Graphics, CollapseIconBounds, pointsDown ? ScrollButton.Down : ScrollButton.Up, ButtonState.Flat);
            }
            if (DrawHelpIcon)
            {
                Rectangle help = HelpIconBounds;
                e.Graphics.DrawEllipse(SystemPens.ControlDarkDark, help.X, help.Y, help.Width - 1, help.Height - 1);
                TextRenderer.DrawText(e.Graphics, "?", Font, help, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Hit-testing uses the same bounds as painting, and an icon that is not drawn takes no
            // clicks.
            if (DrawCollapseIcon && CollapseIconBounds.Contains(e.Location))
            {
                Collapsed = !Collapsed;
            }
            else if (DrawHelpIcon && HelpIconBounds.Contains(e.Location))
            {
                EventHandler handler = HelpClicked;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }
    }
}
