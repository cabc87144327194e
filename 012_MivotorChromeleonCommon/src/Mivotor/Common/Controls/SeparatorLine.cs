/*
 * Draws a divider: an optional image, then optional text, then a horizontal line at half the
 * control's height across the remaining width. Changing the line color, image or text repaints it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A horizontal line that separates groups of controls, headed by an optional image and text.
    /// </summary>
    public class SeparatorLine : Control
    {
        private Color m_LineColor = Color.LightGray;
        private Image m_Image;

        public SeparatorLine()
        {
            // ResizeRedraw repaints on every resize, so the line always reaches the right edge.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            TabStop = false;
        }

        /// <summary>The color of the line.</summary>
        public Color LineColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; Invalidate(); }
        }

        /// <summary>The image drawn before the text, or null.</summary>
        [DefaultValue(null)]
        public Image Image
        {
            get { return m_Image; }
            set { m_Image = value; Invalidate(); }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var left = 0;
            if (m_Image != null)
            {
                e.Graphics.DrawImage(m_Image, left, (Height - m_Image.Height) / 2, m_Image.Width, m_Image.Height);
                // Parts are laid out left to right with 3 pixels between them. A 16-pixel image
                // puts the text at 19, and text 40 wide then starts the line at 62.
                left += m_Image.Width + 3;
            }
            if (!string.IsNullOrEmpty(Text))
            {
                var textSize = TextRenderer.MeasureText(e.Graphics, Text, Font);
                TextRenderer.DrawText(e.Graphics, Text, Font, new Point(left, (Height - textSize.Height) / 2), ForeColor);
                left += textSize.Width + 3;
            }
            // The line is drawn only when the image and text leave room for it.
            if (left < Width)
            {
                using (var pen = new Pen(m_LineColor))
                {
                    e.Graphics.DrawLine(pen, left, Height / 2, Width, Height / 2);
                }
            }
        }
    }
}
