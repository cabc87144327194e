/*
 * Pairs a category entry with an XML document and a second, larger image, and exposes that
 * document as text. Both constructors store the same two values, and the second also passes a
 * description to the base; none of the values can change after construction.
 */
using System.Drawing;
using System.Xml;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    /// <summary>
    /// Class for Xml Template Item
    /// </summary>
    public class XmlTemplateItem : CategoryItem
    {
        internal XmlTemplateItem(string categoryId, string categoryName,
            string itemName, XmlDocument xmlData, Image image, Image largeImage)
            : base(categoryId, categoryName, itemName, image)
        {
            XmlData = xmlData;
            LargeImage = largeImage;
        }

        internal XmlTemplateItem(string categoryId, string categoryName,
            string itemName, XmlDocument xmlData, Image image, Image largeImage, string description)
            : base(categoryId, categoryName, itemName, image, description)
        {
            XmlData = xmlData;
            LargeImage = largeImage;
        }

        internal Image LargeImage
        {
            get;

            private set;
        }

        /// <summary>
        /// The associated Xml data
        /// </summary>
        public XmlDocument XmlData
        {
            get;

            private set;
        }

        /// <summary>
        /// The associated Xml string
        /// </summary>
        public string XmlString
        {
            get
            {
                // A null document yields an empty string rather than throwing, so callers can use
                // the text without a null check.
                if (XmlData == null)
                {
                    return string.Empty;
                }
                // OuterXml rebuilds the markup of the whole document on each read; the string is
                // not cached.
                return XmlData.OuterXml;
            }
        }
    }
}
