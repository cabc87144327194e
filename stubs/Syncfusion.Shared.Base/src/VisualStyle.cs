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
    }
}

namespace Syncfusion.Drawing
{
    public enum GradientStyle
    {
        None,
        Horizontal,
        Vertical,
    }

    /// <summary>A solid or two-color gradient fill.</summary>
    public class BrushInfo
    {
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

        public GradientStyle GradientStyle { get; }

        public Color ForeColor { get; }

        public Color BackColor { get; }
    }
}
