using System.Drawing;

namespace Mivotor.Chromeleon.CommonControls.Printing
{
    /// <summary>
    /// Every GridCell can implement this interface to provide image information for the appropriate cell
    /// </summary>
    public interface IImageCell
    {
        /// <summary>
        /// returns the image for the corresponding row/col position
        /// </summary>
        Image GetImage(int rowIndex, int colIndex);    
    }
}
