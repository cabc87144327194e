/*
 * Pairs an ImageList with a reverse index so each distinct Image is added only once, and later
 * requests for it return the index it already has.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Class <b>ImagesLookupContainer</b> is a container for an <see cref="ImageList"/> and a dictionary used
    /// to lookup the indices of the images in the image list.
    /// </summary>
    internal class ImagesLookupContainer
    {
        private readonly ImageList m_ImageList;

        /// <summary>
        /// Keys are Image objects, so lookups match by object instance.
        /// </summary>
        private readonly Dictionary<Image,int> m_ImageListIndexLookup;

        public ImagesLookupContainer()
        {
            m_ImageList = new ImageList();
            // A 32-bit depth keeps the alpha channel of the images that are added.
            m_ImageList.ColorDepth = ColorDepth.Depth32Bit;

            m_ImageListIndexLookup = new Dictionary<Image, int>();
        }

        public ImageList ImageList
        {
            get { return m_ImageList; }
        }

        public int LookupImageIndex(Image image)
        {
            // -1 tells the caller that there is no image.
            if (image == null)
            {
                return -1;
            }
            int imageIndex;
            if (m_ImageListIndexLookup.TryGetValue(image, out imageIndex))
            {
                return imageIndex;
            }
            else
            {
                // The new index is the count before the add, so the first image gets 0, the next
                // new image 1, and a repeat of the first returns 0 again.
                imageIndex = m_ImageList.Images.Count;
                m_ImageList.Images.Add(image);
                m_ImageListIndexLookup.Add(image, imageIndex);

                return imageIndex;
            }
        }

    }


}
