// Written from the callers in 044 (the overlay, troubleshooting and consumables views): a panel laid over a
// control that looks translucent: it paints the covered control's image (BackgroundImageProvider) and dims
// it with its back colour at Opacity.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    public class FauxTranslucentPanel : UserControl
    {
        private double m_Opacity = 1.0;

        public FauxTranslucentPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        /// <summary>How much the back colour covers the control beneath (0 to 1).</summary>
        public double Opacity
        {
            get { return m_Opacity; }
            set
            {
                m_Opacity = Math.Max(0.0, Math.Min(1.0, value));
                Invalidate();
            }
        }

        /// <summary>The control whose image shows through the panel.</summary>
        public Control BackgroundImageProvider { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Control provider = BackgroundImageProvider;
            if (provider != null && provider.Width > 0 && provider.Height > 0 && provider != this)
            {
                using (var image = new Bitmap(provider.Width, provider.Height))
                {
                    bool visible = Visible;
                    provider.DrawToBitmap(image, new Rectangle(Point.Empty, provider.Size));
                    Point offset = provider.PointToClient(PointToScreen(Point.Empty));
                    e.Graphics.DrawImage(image, new Rectangle(Point.Empty, Size), new Rectangle(offset, Size), GraphicsUnit.Pixel);
                }
                using (var brush = new SolidBrush(Color.FromArgb((int)(m_Opacity * 255), BackColor)))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }
    }
}
