using System;


namespace Mivotor.Chromeleon.Data
{
    

    /// <summary>
    /// Data class to share information about an audit trail entry's relation.
    /// </summary>
    public class SharedItemAuditTrailEntryRelation
    {
        /// <summary>
        /// Creates a new <see cref="SharedItemAuditTrailEntryRelation"/> object
        /// with no number.
        /// </summary>
        /// <param name="item">The related item.</param>
        /// <param name="relativePath">The relative path of the item.</param>
        public SharedItemAuditTrailEntryRelation(IDataItem item, string relativePath)
            : this(item, relativePath, -1)
        {
        }

        /// <summary>
        /// Creates a new <see cref="SharedItemAuditTrailEntryRelation"/> object
        /// with the given number.
        /// </summary>
        /// <param name="item">The related item.</param>
        /// <param name="relativePath">The relative path of the item.</param>
        /// <param name="number">The number of the relation audit trail entry.</param>
        public SharedItemAuditTrailEntryRelation(IDataItem item, string relativePath, int number)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (relativePath == null)
            {
                throw new ArgumentNullException("relativePath");
            }

            m_Item = item;
            m_RelativePath = relativePath;
            m_Number = number;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">The relation to copy.</param>
        public SharedItemAuditTrailEntryRelation(SharedItemAuditTrailEntryRelation other)
        {
            // Copies the fields directly, skipping the null checks; a null argument throws
            // NullReferenceException.
            m_Item = other.m_Item;
            m_Number = other.m_Number;
            m_RelativePath = other.m_RelativePath;
        }

        /// <summary>
        /// The related item.
        /// </summary>
        public IDataItem Item
        {
            get
            {
                return m_Item;
            }
        }

        /// <summary>
        /// The number of the relation audit trail entry.
        /// </summary>
        public int Number
        {
            get
            {
                return m_Number;
            }
            set
            {
                m_Number = value;
            }
        }

        /// <summary>
        /// The relative path of the related item.
        /// </summary>
        public string RelativePath
        {
            get
            {
                return m_RelativePath;
            }
        }

        /// <summary>
        /// Creates the relation path between two given item URLs.
        /// </summary>
        /// <param name="itemUrl">The URL of the related item (e.g. /LC/1/1).</param>
        /// <param name="relatedItemUrl">The URL of the other item (e.g. /LC/1).</param>
        /// <returns>The relative path of the related item (e.g 1 with the example URLs given above).</returns>
        public static string CreateRelationPath(Uri itemUrl, Uri relatedItemUrl)
        {
            string relativePath;
            // Compares the full URI strings, scheme included, without regard to case. Example:
            // "/LC/1/1" under "/LC/1" gives "1".
            string localPath = itemUrl.ToString();
            string relatedPath = relatedItemUrl.ToString();;
            // This is a plain prefix test, so "/LC/10" under "/LC/1" gives "0". An unrelated URL
            // is returned whole.
            if (localPath.StartsWith(relatedPath, StringComparison.InvariantCultureIgnoreCase))
            {
                string substring = localPath.Substring(relatedPath.Length);
                relativePath = substring.TrimStart(new char[] { '/' });
            }
            else
            {
                relativePath = localPath;
            }

            return relativePath;
        }

        private readonly IDataItem m_Item;
        private int m_Number;
        private readonly string m_RelativePath;
    }
}
