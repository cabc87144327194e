// Stand-in for Syncfusion.Windows.Forms.Tools.XPTaskBar and XPTaskBarBox (Syncfusion.Tools.Windows): a bar of
// boxes stacked from the top, each with a header (its Text) that collapses and expands the box's child
// panel of PreferredChildPanelHeight. Here panels laid out top-down; the animation settings are kept.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>The drawing styles of a task bar.</summary>
    public enum XPTaskBarStyle
    {
        Default,
        Office2007,
        Metro
    }

    public class XPTaskBar : Panel, ISupportInitialize
    {
        public XPTaskBar()
        {
            AutoScroll = true;
        }

        public int VerticalPadding { get; set; }

        public Office2007Theme Office2007ColorScheme { get; set; }

        public bool AutoPersistStates { get; set; }

        /// <summary>The colour of the bar's border (kept; the panel draws its BorderStyle).</summary>
        public Color BorderColor { get; set; }

        /// <summary>The accent colour of the metro style (kept).</summary>
        public Color MetroColor { get; set; }

        /// <summary>The drawing style of the bar (kept; the boxes draw one style here).</summary>
        public XPTaskBarStyle Style { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.SizeChanged += (sender, args) => PerformLayout();
            PerformLayout();
        }

        /// <summary>Stacks the boxes from the top, each as wide as the bar.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = VerticalPadding + AutoScrollPosition.Y;
            foreach (Control control in Controls)
            {
                if (!control.Visible)
                {
                    continue;
                }
                control.SetBounds(0, top, ClientSize.Width, control.Height);
                top += control.Height + VerticalPadding;
            }
            AutoScrollMinSize = new Size(0, top - AutoScrollPosition.Y);
            base.OnLayout(levent);
        }
    }

    public class XPTaskBarBox : Panel
    {
        public enum HeaderDirectionFormat
        {
            Down,
            Up,
        }

        private const int HeaderHeight = 24;
        private int m_PreferredChildPanelHeight = 100;
        private bool m_Collapsed;

        public XPTaskBarBox()
        {
            Padding = new Padding(0, HeaderHeight, 0, 0);
            UpdateHeight();
        }

        public int AnimationDelay { get; set; }

        public bool HitTaskBoxArea { get; set; }

        public bool ShowCollapseButton { get; set; } = true;

        public bool DrawFocusRect { get; set; }

        public bool ToggleByButton { get; set; }

        public HeaderDirectionFormat HeaderDirection { get; set; }

        public int PreferredChildPanelHeight
        {
            get { return m_PreferredChildPanelHeight; }
            set { m_PreferredChildPanelHeight = Math.Max(0, value); UpdateHeight(); }
        }

        public bool Collapsed
        {
            get { return m_Collapsed; }
            set
            {
                bool changed = m_Collapsed != value;
                m_Collapsed = value;
                UpdateHeight();
                if (changed)
                {
                    CollapsedStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Raised after the box collapsed or expanded.</summary>
        public event EventHandler CollapsedStateChanged;

        /// <summary>The font of the header's text (the box's font when none is given).</summary>
        public Font HeaderFont { get; set; }

        /// <summary>The index of the header's image in the bar's image list (-1: none).</summary>
        public int HeaderImageIndex { get; set; } = -1;

        /// <summary>The colour of the header under the mouse (kept).</summary>
        public Color HotTrackColor { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Dock = DockStyle.Fill;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var header = new Rectangle(0, 0, Width, HeaderHeight);
            using (var brush = new SolidBrush(SystemColors.ControlLight))
            {
                e.Graphics.FillRectangle(brush, header);
            }
            TextRenderer.DrawText(e.Graphics, Text, new Font(HeaderFont ?? Font, FontStyle.Bold), new Rectangle(4, 0, Width - 28, HeaderHeight),
                SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            if (ShowCollapseButton)
            {
                TextRenderer.DrawText(e.Graphics, m_Collapsed ? "\u25BC" : "\u25B2", Font, new Rectangle(Width - 24, 0, 20, HeaderHeight),
                    SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (ShowCollapseButton && e.Y < HeaderHeight && (!ToggleByButton || e.X >= Width - 24))
            {
                Collapsed = !Collapsed;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        private void UpdateHeight()
        {
            Height = HeaderHeight + (m_Collapsed ? 0 : m_PreferredChildPanelHeight);
        }
    }
}
