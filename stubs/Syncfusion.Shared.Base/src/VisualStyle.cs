// Stand-in for the visual style and drawing types of Syncfusion.Shared.Base: the VisualStyle enumeration, the
// brush description BrushInfo (Syncfusion.Drawing) and the grid border style the calendar's grid lines take.
// The styles are kept as set; the plain Windows Forms controls draw with the system's look.
using System.Drawing;

namespace Syncfusion.Windows.Forms
{
    public enum VisualStyle
    {
        Default,
        Windows7,
        OutlookExpress,
        Office2007,
        Office2007Blue,
        Office2007Outlook,
        Office2007White,
        Office2010,
        Office2010Black,
        Metro,
        MetroLight,
        MetroLike,
        Office2016Colorful,
        OneNote2007,
        Office2007Black,
        Professional,
        Office2003,
    }
}

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridBorderStyle
    {
        None,
        Solid,
        Dashed,
        Dotted,
        Flat,
        /// <summary>A heavy line (drawn as a solid one of the border's weight).</summary>
        BoldTriple,
    }
}

namespace Syncfusion.Drawing
{
    public enum GradientStyle
    {
        None,
        Horizontal,
        Vertical,
        ForwardDiagonal,
        BackwardDiagonal,
        PathRectangle,
        PathEllipse,
    }

    /// <summary>A solid or two-color gradient fill.</summary>
    public class BrushInfo
    {
        /// <summary>An empty brush (fills nothing visible).</summary>
        public BrushInfo()
            : this(Color.Empty)
        {
        }

        public BrushInfo(Color color)
        {
            BackColor = color;
            ForeColor = color;
        }

        public BrushInfo(GradientStyle gradientStyle, Color foreColor, Color backColor)
        {
            GradientStyle = gradientStyle;
            ForeColor = foreColor;
            BackColor = backColor;
        }

        /// <summary>A gradient through the colors, from the first to the last.</summary>
        public BrushInfo(GradientStyle gradientStyle, Color[] colors)
            : this(gradientStyle, colors.Length > 0 ? colors[0] : Color.Empty, colors.Length > 0 ? colors[colors.Length - 1] : Color.Empty)
        {
        }

        /// <summary>Fills the rectangle with this brush: one color, or the gradient from ForeColor to BackColor.</summary>
        public void Fill(Graphics graphics, Rectangle bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            if (GradientStyle == GradientStyle.None || ForeColor == BackColor)
            {
                using (var brush = new SolidBrush(BackColor))
                {
                    graphics.FillRectangle(brush, bounds);
                }
                return;
            }
            float angle = GradientStyle == GradientStyle.Horizontal ? 0f
                : GradientStyle == GradientStyle.ForwardDiagonal ? 45f
                : GradientStyle == GradientStyle.BackwardDiagonal ? 135f : 90f;
            using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, ForeColor, BackColor, angle))
            {
                graphics.FillRectangle(brush, bounds);
            }
        }
        public GradientStyle GradientStyle { get; }

        public Color ForeColor { get; }

        public Color BackColor { get; }
    }
}
