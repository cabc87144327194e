/*
 * Loads the associated-instrument rows of a sequence definition. Two columns fill InstrumentName
 * and InstrumentServerName. GetItemList points the base mapper at the owning
 * SequenceDefinitionData's AssociatedInstruments list, and NewItem supplies AssociatedInstrument
 * objects. SequenceDefinitionMapper registers one instance of this mapper in its
 * SimpleItemMappers.
 */
using System;
using System.Globalization;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
	internal class AssociatedInstrumentMapper : SimpleItemMapper
	{
		public AssociatedInstrumentMapper(DbConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(IAssociatedInstrument))
		{
			this.ColumnBindings.Add(
			  new SimpleColumnBinding(DatabaseSchema.AssociatedInstrumentInstrumentNameColumn, "InstrumentName"));
			this.ColumnBindings.Add(
			  new SimpleColumnBinding(DatabaseSchema.AssociatedInstrumentInstrumentServerNameColumn, "InstrumentServerName"));
		}

		public override System.Collections.IList GetItemList(ItemData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Only sequence definition data carries associated instruments, so any other ItemData
			// type is rejected with an ArgumentException rather than returning an empty list.
			var sequenceDefinitionData = data as SequenceDefinitionData;
			if (sequenceDefinitionData == null)
			{
				throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceDefinitionData)));
			}

			return sequenceDefinitionData.AssociatedInstruments;
		}

		protected override ISimpleItem NewItem(Guid id, Guid copiedId, int relativeId)
		{
			return new AssociatedInstrument(id, copiedId, relativeId);
		}

		protected override void SetItemData(object item, System.Collections.Generic.IDictionary<System.Data.DataColumn, object> resultRow)
		{
			base.SetItemData(item, resultRow);

			// ItemLoaded runs only after the base call has copied the row's bound columns. Items
			// that do not implement ISimpleItemHelper are left as filled.
			var sequenceDefinition = item as ISimpleItemHelper;
			if (sequenceDefinition != null)
			{
				sequenceDefinition.ItemLoaded();
			}
		}
	}
}
