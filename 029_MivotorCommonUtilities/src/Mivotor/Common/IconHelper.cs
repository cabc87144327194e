/*
 * Static pass-through that returns the Icon produced by NativeMethods.GetIconFromExtension for an
 * extension, a link-overlay flag and a size flag.
 */
using System.Drawing;
using System.Runtime.InteropServices.ComTypes;

namespace Mivotor.Common
{
    public class IconHelper
    {
        public IconHelper()
        {

        }

        public static Icon GetIconFromExtension(string extension, bool linkOverlay, bool largeIcon)
        {
            return NativeMethods.GetIconFromExtension(extension, linkOverlay, largeIcon);
        }
    }
}
