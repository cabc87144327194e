/*
 * Maps subfolders for transfer through the securable item mapper, filling a FolderTransferData for
 * the item and a plain VersionTransferData for each version.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer
{
	using Mivotor.Chromeleon.Data.Common;

	internal class SubFolderTransferMapper : SecurableItemTransferMapper
	{
		public SubFolderTransferMapper() : base(ItemTypeId.SubFolder)
		{
		}

		protected override ItemTransferData CreateEmptyItemTransferData()
		{
			return new FolderTransferData();
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new VersionTransferData();
		}
	}
}
