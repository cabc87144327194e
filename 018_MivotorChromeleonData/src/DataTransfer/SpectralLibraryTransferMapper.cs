/*
 * Maps spectral library items for transfer. The version data is the base result typed as
 * SpectralLibraryTransferData, and the item comment is taken from the library's title.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer
{
	using System;
	using Common;

	internal class SpectralLibraryTransferMapper : ItemTransferMapper
	{
		public SpectralLibraryTransferMapper() : base(ItemTypeId.SpectraLibrary)
		{
		}

		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo,
			bool fullData)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			var itemTrans = base.CreateVersionTransferData(item, versionInfo, fullData) as SpectralLibraryTransferData;
			return itemTrans;
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new SpectralLibraryTransferData();
		}
		protected override string GetItemComment(IDataItem item)
		{
			// Only SpectraLibrary items are expected here; for any other item the cast yields
			// null.
			var speclib = item as SpectraLibrary;
			return speclib.Data.Title;
		}

	}// class
} // NSP
