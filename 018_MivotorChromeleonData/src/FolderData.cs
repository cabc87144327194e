/*
 * Folder item data that adds no fields of its own, so it only passes construction and copying on
 * to its lockable base.
 */
namespace Mivotor.Chromeleon.Data
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// ItemData for a folder.
    /// </summary>
    [CmDataContract]
    public class FolderData : LockableItemData
    {
        public FolderData(DataItem item)
            : base(item)
        {
        }

        internal FolderData(FolderData data, DataItem item)
            : base(data, item)
        {
        }

        /// <summary>
        /// Returns a FolderData, not a base type, built from this instance but attached to newItem.
        /// </summary>
        internal override ItemData Copy(DataItem newItem)
        {
            return new FolderData(this, newItem);
        }
    }
}
