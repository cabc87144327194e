/*
 * Turns an image into an in-memory EMF+ metafile whose frame is the image's pixel size and which
 * draws the image at that size. A 1×1 bitmap supplies the reference device context the Metafile
 * constructor needs. That context is released right after construction, before anything is drawn
 * into the metafile.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Mivotor.Common.Controls
{
    /// <summary>Conversions of pictures for the controls that draw them.</summary>
    public static class GraphicsHelper
    {
        /// <summary>A metafile that draws the image at its size (in pixels).</summary>
        public static Metafile ConvertToMetafile(Image image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            using (var reference = new Bitmap(1, 1))
            using (Graphics referenceGraphics = Graphics.FromImage(reference))
            {
                IntPtr hdc = referenceGraphics.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(new MemoryStream(), hdc, new Rectangle(0, 0, image.Width, image.Height), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
                }
                finally
                {
                    referenceGraphics.ReleaseHdc(hdc);
                }
                using (Graphics graphics = Graphics.FromImage(metafile))
                {
                    graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                }
                // The metafile is returned undisposed, so the caller owns it.
                return metafile;
            }
        }
    }
}
