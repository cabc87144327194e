/*
 * Creates transfer data for chromatogram versions. When full data is requested, the base result is
 * extended with the chromatogram data's XML and modified-status flags.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.Chromatogram;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	class ChromatogramTransferMapper : ItemTransferMapper
	{
		public ChromatogramTransferMapper()
			: base( ItemTypeId.Chromatogram )
		{
		}

		public override VersionTransferData CreateVersionTransferData( IDataItem item,
			IDataItemVersionInfo versionInfo, bool fullData )
		{
			// A null item is rejected before any cast, so the base method never receives null.
			if ( item == null )
				throw new System.ArgumentNullException( "item" );

			var dataItem = item as DataItem;

			var td = base.CreateVersionTransferData( item, versionInfo, fullData ) as ChromatogramTransferData;
			// Without full data, the base result is returned without XML or flags.
			if ( fullData )
			{
				var chmData = dataItem.BaseData as ChromatogramData;
				td.XmlData = GetXmlData( chmData );
				// The modified status enum is stored as its integer value.
				td.ModifiedFlags = (int) chmData.ModifiedStatus;
			}

			return td;
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new ChromatogramTransferData();
		}

		private string GetXmlData( ChromatogramData data )
		{
			return data.GetValidXmlData();
		}
	}
}
