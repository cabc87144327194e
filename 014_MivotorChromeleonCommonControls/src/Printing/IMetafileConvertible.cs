/*
 * Contract for rendering an object into a metafile of a given size.
 */
using System.Drawing.Imaging;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    public interface IMetafileConvertible
    {
        Metafile ConvertToMetafile(int width, int height);
    }
}
