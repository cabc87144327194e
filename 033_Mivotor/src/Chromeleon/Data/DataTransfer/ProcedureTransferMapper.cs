/*
 * Maps procedures to transfer records. The base mapper fills the common version fields, and this
 * class adds type and state when full data is requested. It also supplies the procedure's
 * description as the item comment.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer {
	using System;

	using Mivotor.Chromeleon.Data.Common;

	internal class ProcedureTransferMapper : ItemTransferMapper {

		#region internal Constructors

		internal ProcedureTransferMapper()
			: base(ItemTypeId.Procedure) {
		}

		#endregion

		#region public override Methods

		public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			DataItem dataItem = item as DataItem;

			ProcedureTransferData procTransferData =
				base.CreateVersionTransferData(item, versionInfo, fullData) as ProcedureTransferData;

			// Type is read through its Value, while State is copied as it stands.
			if (fullData) {
				ProcedureData procData = dataItem.BaseData as ProcedureData;
				procTransferData.Type = procData.Type.Value;
				procTransferData.State = procData.State;
			}

			return procTransferData;
		}

		protected override VersionTransferData CreateEmptyVersionTransferData() {
			return new ProcedureTransferData();
		}

		/// <summary>
		/// The item is expected to be a Procedure, and its data description becomes the comment.
		/// </summary>
		protected override string GetItemComment(IDataItem item) {
			Procedure procedure = item as Procedure;
			return procedure.Data.Description;
		}

		#endregion
	}
}
