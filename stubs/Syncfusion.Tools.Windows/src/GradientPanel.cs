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

        /// <summary>Whether the panel keeps its BackgroundColor under a theme (kept as set).</summary>
        public bool IgnoreThemeBackground { get; set; }

        public BrushInfo BackgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; Invalidate(); }
        }

        /// <summary>
        /// Border3DStyle and BorderSides are only stored; this panel's painting never reads them,
        /// unlike Syncfusion's GradientPanel, which draws its 3D border with them.
        /// </summary>
        public Border3DStyle Border3DStyle { get; set; } = Border3DStyle.Sunken;

        public Border3DSide BorderSides { get; set; } = Border3DSide.All;

        public Color BorderColor { get; set; }

        /// <summary>A flat border of this style drawn in BorderColor (None: no such border).</summary>
        public ButtonBorderStyle BorderSingle { get; set; } = ButtonBorderStyle.None;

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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BorderSingle != ButtonBorderStyle.None)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderColor, BorderSingle);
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

        private System.Windows.Forms.BorderStyle m_BorderAppearance = System.Windows.Forms.BorderStyle.None;

        /// <summary>The label's plain border: FixedSingle a line in BorderColor, Fixed3D the 3D border.</summary>
        public System.Windows.Forms.BorderStyle BorderAppearance
        {
            get { return m_BorderAppearance; }
            set { m_BorderAppearance = value; Invalidate(); }
        }

        public Color BorderColor { get; set; } = SystemColors.ControlDark;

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
            if (m_BorderAppearance == System.Windows.Forms.BorderStyle.FixedSingle)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderColor, ButtonBorderStyle.Solid);
            }
            else if (m_Border3D || m_BorderAppearance == System.Windows.Forms.BorderStyle.Fixed3D || base.BorderStyle != System.Windows.Forms.BorderStyle.None)
            {
                ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle, BorderSides);
            }
        }
    }
}
