/*
 * Builds transfer records for library spectrum items. The spectrum base mapper fills the shared
 * spectrum fields. When full data is requested, this class also copies the library-specific
 * descriptive fields from the item's LibrarySpectrumData.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	internal class LibrarySpectrumTransferMapper : SpectrumBaseTransferMapper
	{
		public LibrarySpectrumTransferMapper() : base(ItemTypeId.LibrarySpectrum)
		{ }

		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			DataItem concreteItem = item as DataItem;
			// The as-cast expects the object built by the base chain to be a
			// LibrarySpectrumTransferData, the type CreateEmptyVersionTransferData returns.
			LibrarySpectrumTransferData versionData = base.CreateVersionTransferData(item, versionInfo, fullData) as LibrarySpectrumTransferData;
			// Without full data, only what the base sets is returned, and the library fields keep
			// their defaults.
			if (fullData)
			{
				LibrarySpectrumData data = concreteItem.BaseData as LibrarySpectrumData;
				versionData.Title = data.Title;
				versionData.ExtremumCount = data.ExtremumCount;
				// Both dates come from the Ex variants of the data's date properties.
				versionData.AcquisitionDate = data.AcquisitionDateEx;
				versionData.ExtractDate = data.ExtractDateEx;
				versionData.ExtractUser = data.ExtractUser;
				versionData.OriginalInjectionUrl = data.OriginalInjectionUrl;
				versionData.KovatsIndex = data.KovatsIndex;
				versionData.RetentionIndex = data.RetentionIndex;
				versionData.DetectorSerialNumber = data.DetectorSerialNumber;
				versionData.Instrument = data.Instrument;
				versionData.InstrumentMethodName = data.InstrumentMethodName;
				versionData.SolventComposition = data.SolventComposition;
			}
			return versionData;
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			// Supplies the concrete record type that the cast in CreateVersionTransferData
			// expects.
			return new LibrarySpectrumTransferData();
		}
	}
}
