// Stand-in for Syncfusion.Drawing.BrushPaint (Syncfusion.Shared.Base): fills a rectangle with a BrushInfo.
using System.Drawing;

namespace Syncfusion.Drawing
{
    public static class BrushPaint
    {
        public static void FillRectangle(Graphics graphics, Rectangle bounds, BrushInfo brush)
        {
            if (brush != null)
            {
                brush.Fill(graphics, bounds);
            }
        }
    }
}
