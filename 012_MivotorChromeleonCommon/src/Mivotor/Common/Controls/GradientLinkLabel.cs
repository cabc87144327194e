using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Utilities;
using Syncfusion.Drawing;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A link label on a gradient background (written from the callers in 028): the whole text is the link,
    /// and a click on it raises <see cref="LinkClicked"/> with the label's text.
    /// </summary>
    public class GradientLinkLabel : LinkLabel
    {
        private BrushInfo m_BackgroundColor;

        public GradientLinkLabel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>The background brush (a color or a two-color gradient); null paints the plain background.</summary>
        public BrushInfo BackgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; Invalidate(); }
        }

        /// <summary>Raised when the link is clicked; the data is the label's text.</summary>
        public new event EventHandler<DataEventArgs<string>> LinkClicked;

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            if (LinkClicked != null)
                LinkClicked(this, new DataEventArgs<string>(Text));
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (m_BackgroundColor == null)
                base.OnPaintBackground(pevent);
            else
                m_BackgroundColor.Fill(pevent.Graphics, ClientRectangle);
        }
    }
}
