using System;
using System.Linq;
using System.Xml;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Information normally required to restore the item.
    /// </summary>
    class RestoreItem
    {
        /// <summary>
        /// The xml node corresponding to the data item in the xmlfile
        /// </summary>
        public XmlNode Node { get; set; }

        /// <summary>
        /// Checked against null in the constructor, but the setter can still set null later.
        /// </summary>
        public Uri DestUri { get; set; }

        public RestoreItem(Uri destUri, XmlNode node)
        {
            if (destUri == null)
            {
                throw new ArgumentNullException("destUri");
            }

            // The node may be null; only the destination is required.
            Node = node;
            DestUri = destUri;
        }
    }

    /// <summary>
    /// Class encapsulating a collection of <see cref="RestoreItem"/> being restored.
    /// </summary>
    class RestoreItems : System.Collections.Generic.List<RestoreItem>
    {
        #region List Tweaks

        internal void Add(Uri destinationUri, XmlNode node)
        {
            Add(new RestoreItem(destinationUri, node));
        }

        internal bool Contains(Uri testUri)
        {
            // Compares with Uri.Equals, which ignores the fragment and the case of the scheme and
            // host, and walks the whole list on every call.
            return this.Any(restoreInfo => restoreInfo.DestUri.Equals(testUri));
        }
        #endregion
    }
}
