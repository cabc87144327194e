/*
 * Maps procedure samples to transfer records, adding the injection count to the fields filled by
 * the sample base mapper.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer {
	using System;

	using Mivotor.Chromeleon.Data.Common;

	internal class ProcedureSampleTransferMapper : SampleBaseTransferMapper {

		#region internal Constructors

		internal ProcedureSampleTransferMapper()
			: base(ItemTypeId.ProcedureSample) {
		}

		#endregion

		#region public override Methods

		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			// The DataItem cast is only used in the full-data branch, where its BaseData is
			// expected to be ProcedureSampleData.
			DataItem dataItem = item as DataItem;

			ProcedureSampleTransferData procSampleTransferData =
				base.CreateVersionTransferData(item, versionInfo, fullData) as ProcedureSampleTransferData;

			// Only full-data requests read the sample data. The injection count is taken through
			// UncheckedValue and cast to int?.
			if (fullData) {
				ProcedureSampleData procSampleData = dataItem.BaseData as ProcedureSampleData;
				procSampleTransferData.NumberOfInjections = (int?)procSampleData.NumberOfInjections.UncheckedValue;
			}

			return procSampleTransferData;
		}

		protected override VersionTransferData CreateEmptyVersionTransferData() {
			return new ProcedureSampleTransferData();
		}

		#endregion
	}
}
