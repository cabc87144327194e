/*
 * Orders tree list nodes for the save dialog. Null nodes sort before all others, and nodes with
 * null tags sort next. Otherwise each tag yields an item type, the types are ranked by
 * TypePriority, and ties are broken by a natural comparison of each node's first subitem text.
 */
using System.Collections;
using Mivotor.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	/// <summary>
	/// Comparer to determine the sorting order shown in the save dialog
	/// </summary>
	internal class SaveDialogSorter : IComparer {
		public int Compare(object x, object y) {
			LidorSystems.IntegralUI.Lists.TreeListViewNode listX = x as LidorSystems.IntegralUI.Lists.TreeListViewNode;
			LidorSystems.IntegralUI.Lists.TreeListViewNode listY = y as LidorSystems.IntegralUI.Lists.TreeListViewNode;

			// Reference equality also returns 0 when both arguments are null or neither is a node,
			// since both casts then give null.
			if (listX == listY) return 0;
			if (listX == null) return -1;
			if (listY == null) return 1;

			object tagX = listX.Tag;
			object tagY = listY.Tag;
			if (tagX == null && tagY == null) return 0;
			if (tagX == null) return -1;
			if (tagY == null) return 1;

			Data.Common.ItemTypeId typeX = Data.Common.ItemTypeId.None;
			Data.Common.ItemTypeId typeY = Data.Common.ItemTypeId.None;

			// A tag that is neither a group nor an info keeps None, which maps to priority 11, so
			// it sorts last.
			if (tagX is FrameTransactionGroup) {
				typeX = ((FrameTransactionGroup)tagX).CommonItemType;
			}
			if (tagY is FrameTransactionGroup) {
				typeY = ((FrameTransactionGroup)tagY).CommonItemType;
			}

			if (tagX is FrameTransactionInfo) {
				typeX = GetItemType((FrameTransactionInfo)tagX);
			}

			if (tagY is FrameTransactionInfo) {
				typeY = GetItemType((FrameTransactionInfo)tagY);
			}

			// Example: an Instrument node (priority 0) against a Sequence node (priority 1) gives
			// -1, so instruments come first. Priorities stay between 0 and 11, so the subtraction
			// cannot overflow.
			int typeComparison = TypePriority(typeX) - TypePriority(typeY);
			if (typeComparison == 0) {
				// A node without subitems compares as an empty name.
				string objNameX = listX.SubItems.Count > 0 ? listX.SubItems[0].Text : string.Empty;
				string objNameY = listY.SubItems.Count > 0 ? listY.SubItems[0].Text : string.Empty;
				return CompareName(objNameX, objNameY);
			}
			return typeComparison;
		}

		private static Data.Common.ItemTypeId GetItemType(FrameTransactionInfo tagX) {
			var X = tagX as FrameTransactionInfo;
			Data.IDataItem masterObj = X.MasterDataItem;
			// The master data item's own type wins when there is one; otherwise the info's common
			// type is used.
			return masterObj?.GetItemTypeId() ?? X.CommonItemType;
		}

		private static int CompareName(string x, string y) {
			return Mivotor.Common.Utilities.StringExtensions.NaturalCompare(x, y);
		}

		private static int TypePriority(Data.Common.ItemTypeId id) {
			switch (id) {

				case Data.Common.ItemTypeId.Instrument: return 0;
				case Data.Common.ItemTypeId.Sequence: return 1;

				case Data.Common.ItemTypeId.ProcessingMethod: return 2;
				case Data.Common.ItemTypeId.ReportDefinition: return 3;
				case Data.Common.ItemTypeId.InstrumentMethod: return 4;
				case Data.Common.ItemTypeId.DataPresentationLayout: return 5;
				// Priorities 6, 7 and 10 (the queues and columns of another version) have no item
				// type here.

				case Data.Common.ItemTypeId.SpectraLibrary: return 8;
				case Data.Common.ItemTypeId.LibrarySpectrum: return 9;

				default: return 11;
			}
		}
	}
}
