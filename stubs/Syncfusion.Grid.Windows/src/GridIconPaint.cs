// Stand-in for Syncfusion.Windows.Forms.Grid.GridIconPaint (Syncfusion.Grid.Windows): paints an icon bitmap
// centered in a button, its black pixels in the color given (the icon's foreground).
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;

namespace Syncfusion.Windows.Forms.Grid
{
    public class GridIconPaint
    {
        /// <summary>The icons of the assembly are its resources under the prefix.</summary>
        public GridIconPaint(string resourcePrefix, Assembly assembly)
        {
            m_ResourcePrefix = resourcePrefix;
            m_Assembly = assembly;
        }

        // Kept for the icons looked up by name, which no caller here paints.
        private readonly string m_ResourcePrefix;
        private readonly Assembly m_Assembly;

        public void PaintIcon(Graphics g, Rectangle bounds, Point offset, Bitmap bitmap, Color color)
        {
            if (g == null || bitmap == null)
            {
                return;
            }
            var target = new Rectangle(
                bounds.Left + (bounds.Width - bitmap.Width) / 2 + offset.X,
                bounds.Top + (bounds.Height - bitmap.Height) / 2 + offset.Y,
                bitmap.Width, bitmap.Height);
            using (var attributes = new ImageAttributes())
            {
                attributes.SetRemapTable(new[] { new ColorMap { OldColor = Color.Black, NewColor = color } });
                g.DrawImage(bitmap, target, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
