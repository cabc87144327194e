using System;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    /// <summary>
    /// Class for XmlTemplate Button Click Event Args
    /// </summary>
    public class XmlTemplateButtonClickedEventArgs : EventArgs
    {
        /// <summary>
        /// The Xml Template Item
        /// </summary>
        public XmlTemplateItem Item
        {
            get;

            private set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xmlTemplateItem"></param>
        public XmlTemplateButtonClickedEventArgs(XmlTemplateItem xmlTemplateItem)
        {
            // The item is stored as passed, including null; the private setter keeps it fixed for
            // every handler of the click.
            Item = xmlTemplateItem;
        }
    }
}
