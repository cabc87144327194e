// Stand-in for Syncfusion.Windows.Forms.Tools.GradientPanel and GradientLabel (Syncfusion.Tools.Windows):
// a panel and a label whose background is a BrushInfo (a color or a two-color gradient) with a 3D border.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Tools
{
    public class GradientPanel : Panel, ISupportInitialize
    {
        private BrushInfo m_BackgroundColor;

        public GradientPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public BrushInfo BackgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; Invalidate(); }
        }

        public Border3DStyle Border3DStyle { get; set; } = Border3DStyle.Sunken;

        public Border3DSide BorderSides { get; set; } = Border3DSide.All;

        public Color BorderColor { get; set; }

        public Office2007Theme Office2007ColorSchema { get; set; }

        public bool ThemesEnabled { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_BackgroundColor == null)
            {
                base.OnPaintBackground(e);
                return;
            }
            m_BackgroundColor.Fill(e.Graphics, ClientRectangle);
        }
    }

    public class GradientLabel : Label
    {
        private BrushInfo m_BackgroundColor;

        public BrushInfo BackgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; Invalidate(); }
        }

        public Border3DSide BorderSides { get; set; } = Border3DSide.All;

        public Border3DStyle Border3DStyle { get; set; } = Border3DStyle.Etched;

        private bool m_Border3D;

        /// <summary>The 3D border drawn on the sides BorderSides names.</summary>
        public new Border3DStyle BorderStyle
        {
            get { return Border3DStyle; }
            set
            {
                Border3DStyle = value;
                m_Border3D = true;
                Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (m_BackgroundColor == null)
            {
                base.OnPaintBackground(e);
            }
            else
            {
                m_BackgroundColor.Fill(e.Graphics, ClientRectangle);
            }
            if (m_Border3D || base.BorderStyle != System.Windows.Forms.BorderStyle.None)
            {
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle, BorderSides);
            }
        }
    }
}
