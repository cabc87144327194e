/*
 * Maps associated instruments to transfer records. It finds the instruments in a sequence
 * definition's data. It then copies each instrument's name and server name onto the version record
 * built by the base mapper.
 */
namespace Mivotor.Chromeleon.Data.DataTransfer {
	using System;
	using System.Collections;
	using System.Globalization;

	using Mivotor.Chromeleon.Data.Common;

	internal class AssociatedInstrumentTransferMapper : SimpleItemTransferMapper {

		#region internal Constructors

		internal AssociatedInstrumentTransferMapper()
			: base(ItemTypeId.AssociatedInstrument) {
		}

		#endregion

		#region public override Methods

		/// <summary>
		/// Only sequence definition data is accepted. Null raises ArgumentNullException, and any
		/// other data type raises ArgumentException naming the expected type.
		/// </summary>
		public override IList GetItemList(ItemData data) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			SequenceDefinitionData sequenceDefinitionData = data as SequenceDefinitionData;
			if (sequenceDefinitionData == null) {
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceDefinitionData)));
			}

			return sequenceDefinitionData.AssociatedInstruments;
		}

		public override SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem,
			ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn, long createTxnNumber, long invalidateTxnNumber) {
			// The base call fills the common version fields. The casts below expect that result to
			// be an AssociatedInstrumentTransferData and the item to be an AssociatedInstrument.
			SimpleVersionTransferData data = base.CreateVersionTransferData(simpleItem, createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
			AssociatedInstrumentTransferData associatedInstrumentTransferData = data as AssociatedInstrumentTransferData;
			AssociatedInstrument associatedInstrument = simpleItem as AssociatedInstrument;

			// Instrument and server name are the pair that AssociatedInstrumentList compares,
			// case-insensitively, to keep entries unique.
			associatedInstrumentTransferData.Instrument = associatedInstrument.InstrumentName;
			associatedInstrumentTransferData.Server = associatedInstrument.InstrumentServerName;

			return associatedInstrumentTransferData;
		}

		/// <summary>
		/// Supplies the concrete empty record type for associated instruments.
		/// </summary>
		protected override SimpleVersionTransferData CreateEmptyVersionTransferData() {
			return new AssociatedInstrumentTransferData();
		}

		#endregion
	}
}
