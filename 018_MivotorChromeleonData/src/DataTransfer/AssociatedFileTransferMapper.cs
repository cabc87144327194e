/*
 * Builds version transfer data for associated-file items: the base mapper fills the common version
 * fields, and with full data this class adds the shortcut path and, for files that are not
 * shortcuts, the file bytes.
 */
using System;

using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal class AssociatedFileTransferMapper : ItemTransferMapper
    {
        public AssociatedFileTransferMapper()
            : base(ItemTypeId.AssociatedFile)
        {
        }

        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            AssociatedFile assoc = item as AssociatedFile;
            // The base call creates its record through CreateEmptyVersionTransferData, which here
            // returns an AssociatedFileTransferData, so this cast yields that type.
            AssociatedFileTransferData result = base.CreateVersionTransferData(item, versionInfo, fullData) as AssociatedFileTransferData;

            if (fullData)
            {
                result.ShortcutPath = assoc.ShortcutPath;

                // A shortcut sends only its path with null content; any other file sends the bytes
                // from GetData.
                if (assoc.Shortcut)
                {
                    result.Content = null;
                }
                else
                {
                    byte[] content = assoc.GetData();
                    result.Content = content;
                }
            }

            return result;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new AssociatedFileTransferData();
        }
    }
}
