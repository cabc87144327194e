/*
 * Stores custom raw items by extending the raw data item storage with version-level file id and
 * file hash columns.
 */
using System.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Contains all database statements for reading and writing CustomRawItems.
    /// </summary>
    internal class CustomRawItemStorage : RawDataItemStorage
    {
        public CustomRawItemStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility)
            : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
        {
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.CustomRawItemFileIdColumn, "RawFileId"));
            VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.CustomRawItemFileHashColumn, "RawFileHash"));
        }

        public override ItemTypeId ItemType => ItemTypeId.CustomRawItem;

        /// <summary>
        /// Hands the version bindings a CustomRawItemTransferData to fill, instead of a generic
        /// version object.
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new CustomRawItemTransferData();
        }

        /// <summary>
        /// Points the base raw storage at the custom raw item file id column, which is the same
        /// column bound to RawFileId above.
        /// </summary>
        protected override DataColumn FileIdColumn => DatabaseSchema.CustomRawItemFileIdColumn;
    }
}
