// Written from the callers in 044: an icon button that shows another icon, a brighter draw and a larger font
// while the mouse is over it.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Mivotor.Common.Controls
{
    public class RolloverButton : Control
    {
        public enum OutlineDrawingStyle
        {
            None,
            Shadow,
        }

        public enum RoundingRadius
        {
            RR3,
            Midium,
            Large,
        }

        /// <summary>
        /// True between mouse enter and mouse leave; OnPaint uses it to pick the icon, opacity,
        /// background and text size.
        /// </summary>
        private bool m_MouseOver;

        public RolloverButton()
        {
            // With UserPaint the button is drawn only by OnPaint; double buffering keeps the
            // repaints on enter and leave from flickering.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            // Both opacities start at 100, so the icon is drawn fully opaque until they are
            // changed.
            DrawOpacity_Active = 100;
            DrawOpacity_Inactive = 100;
            // Selectable by default, so a click gives the button the focus.
            Selectable = true;
        }

        public Icon IconMouseOff { get; set; }

        public Icon IconMouseOver { get; set; }

        public BrushInfo BackgroundColorActive { get; set; }

        public BrushInfo BackgroundColorInactive { get; set; }

        public BrushInfo BackgroundColorSelected { get; set; }

        public OutlineDrawingStyle BorderOutlineStyle { get; set; }

        public RoundingRadius RoundRadius { get; set; }

        public int BorderWidth_Active { get; set; }

        public int BorderWidth_Inactive { get; set; }

        public int BorderWidth_Selected { get; set; }

        /// <summary>The opacity (percent) the icon is drawn with while the mouse is over the button.</summary>
        public byte DrawOpacity_Active { get; set; }

        public byte DrawOpacity_Inactive { get; set; }

        /// <summary>How much larger the text is while the mouse is over the button.</summary>
        public int FontRolloverSizeIncrease { get; set; }

        public Color ForeColor_Selected { get; set; }

        /// <summary>Whether the button takes the focus when clicked.</summary>
        public bool Selectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_MouseOver = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_MouseOver = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            BrushInfo background = m_MouseOver ? BackgroundColorActive : BackgroundColorInactive;
            // A missing fill is skipped, and so is one whose back color is fully transparent
            // (alpha 0).
            if (background != null && background.BackColor.A > 0)
                background.Fill(e.Graphics, ClientRectangle);
            // The mouse-over icon is used only when it is set; otherwise the normal icon serves
            // both states.
            Icon icon = m_MouseOver && IconMouseOver != null ? IconMouseOver : IconMouseOff;
            if (icon != null)
            {
                // Scales the icon's alpha by the opacity percent: 60 draws it at 0.6 of its alpha,
                // and 100 leaves it unchanged.
                var matrix = new ColorMatrix { Matrix33 = (m_MouseOver ? DrawOpacity_Active : DrawOpacity_Inactive) / 100f };
                using (var attributes = new ImageAttributes())
                using (Bitmap bitmap = icon.ToBitmap())
                {
                    attributes.SetColorMatrix(matrix);
                    // Centres the icon: a 32-pixel icon in a button 40 pixels wide starts at x =
                    // 4.
                    var target = new Rectangle((Width - bitmap.Width) / 2, (Height - bitmap.Height) / 2, bitmap.Width, bitmap.Height);
                    e.Graphics.DrawImage(bitmap, target, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            if (!string.IsNullOrEmpty(Text))
            {
                // A font is made and disposed on each paint. While the mouse is over the button
                // its size grows by FontRolloverSizeIncrease, so 9 becomes 11 with an increase of
                // 2.
                using (var font = new Font(Font.FontFamily, Font.Size + (m_MouseOver ? FontRolloverSizeIncrease : 0), Font.Style))
                    TextRenderer.DrawText(e.Graphics, Text, font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            // Called last, so Paint event handlers draw over the button.
            base.OnPaint(e);
        }
    }
}
