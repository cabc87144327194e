using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Drawing of images over others (such as the shortcut arrow over an item's icon).
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Draws the image at the left edge of the rectangle, at its top, middle or bottom, in its
        /// own size (clipped to the rectangle).
        /// </summary>
        public static void DrawImage(Graphics graphics, Rectangle rectangle, Image image, VerticalAlignment alignment)
        {
            int top = alignment == VerticalAlignment.Top ? rectangle.Top
                : alignment == VerticalAlignment.Center ? rectangle.Top + (rectangle.Height - image.Height) / 2
                : rectangle.Bottom - image.Height;
            var target = Rectangle.Intersect(rectangle, new Rectangle(rectangle.Left, top, image.Width, image.Height));
            graphics.DrawImage(image, target, new Rectangle(target.X - rectangle.Left, target.Y - top, target.Width, target.Height), GraphicsUnit.Pixel);
        }

        /// <summary>
        /// A new image of the image's size: the image with the overlay drawn over it at its left
        /// edge, at its top, middle or bottom.
        /// </summary>
        public static Image CreateImageOverlay(Image image, Image overlay, VerticalAlignment alignment = VerticalAlignment.Top)
        {
            if (image == null || overlay == null)
            {
                return image;
            }
            var result = new Bitmap(image.Width, image.Height);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                DrawImage(graphics, new Rectangle(0, 0, image.Width, image.Height), overlay, alignment);
            }
            return result;
        }
    }
}
