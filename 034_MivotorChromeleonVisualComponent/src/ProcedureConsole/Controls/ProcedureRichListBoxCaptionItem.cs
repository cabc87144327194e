/*
 * Caption rows that head a group of procedure items, labelled by data vault, by procedure state,
 * or by a tag or type string. On mouse-down a caption records whether the list's selected
 * procedure item is one of its sub-items. When its group then closes, the selection moves to the
 * nearest procedure item outside it, found by FindNearestSubItemIndex.
 */
using System;
using System.ComponentModel;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

namespace Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureConsole.Controls
{
	public class ProcedureRichListBoxCaptionItem : OutlookStyleRichListBoxCaptionItem
	{
		private bool m_SubItemSelected;

		public ProcedureRichListBoxCaptionItem(Uri dataVaultUri)
		{
			if (dataVaultUri == null)
				throw new ArgumentNullException("dataVaultUri");

			DataVaultUri = dataVaultUri;
			// Local hosts show only the vault name; remote ones show HOST/name, for example
			// LAB/Vault1.
			Text = UriHelper.IsHostLocal(DataVaultUri.Host) ? DataVaultUri.ItemName() : String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}/{1}", DataVaultUri.Host.ToUpper(), DataVaultUri.ItemName());
		}

		public ProcedureRichListBoxCaptionItem(ProcedureState state)
		{
			State = state;
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(ProcedureState));
			Text = converter.ConvertTo(state, typeof(string)) as string;
			// An unrecognized state is captioned with the CaptionItemNone resource text instead of
			// the converter's text.
			if (State == ProcedureState.UnknownEnumValue)
				Text = Resources.CaptionItemNone;
		}

		public ProcedureRichListBoxCaptionItem(string tagOrType)
		{
			if (tagOrType == null)
				throw new ArgumentNullException("tagOrType");

			ProcedureTag = tagOrType;
			Text = tagOrType;
		}

		public Uri DataVaultUri { get; private set; }
		public ProcedureState State { get; private set; }
		public IStringValue Type { get; private set; }
		public string ProcedureTag { get; private set; }

		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
			if (e.Action == RichListBoxItemEventArgs.ActionType.MouseDown)
			{
				ProcedureRichListBox listBox = Owner as ProcedureRichListBox;
				// Captured before the base click handling can collapse the group, so the close
				// handler knows whether the selection lay inside it.
				m_SubItemSelected = SubItems.Contains(listBox.SelectedProcedureItem);
				base.OnItemClicked(e);
			}
		}

		protected override void OnIsGroupOpenChanged(EventArgs e)
		{
			base.OnIsGroupOpenChanged(e);
			if (!IsGroupOpen)
			{
				if (m_SubItemSelected)
				{
					int index = FindNearestSubItemIndex();
					// When no procedure item is found, the caption's own index comes back, so the
					// caption itself becomes selected.
					if (index != Owner.SelectedIndex && index >= 0 && index < Owner.Items.Count)
						Owner.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// Searches backward for the closest procedure item, then forward no farther than that
		/// distance, capped at the list end. Example: a caption at 5 and a procedure item at 3 give
		/// endIndex 7, so only index 6 is tested forward; an item there wins at distance 1 against
		/// 2. Equal distances favor the earlier item.
		/// </summary>
		private int FindNearestSubItemIndex()
		{
			int selectedIndex = Owner.Items.IndexOf(this);
			int prevIndex;
			bool prevStop = false;
			for (prevIndex = selectedIndex - 1; prevIndex >= 0; prevIndex--)
			{
				if (Owner.Items[prevIndex] is ProcedureRichListBoxItem)
				{
					prevStop = true;
					break;
				}
			}

			int endIndex = prevStop ? selectedIndex + (selectedIndex - prevIndex) : Owner.Items.Count;
			if (endIndex > Owner.Items.Count)
				endIndex = Owner.Items.Count;

			int nextIndex;
			bool nextStop = false;
			for (nextIndex = selectedIndex + 1; nextIndex < endIndex; nextIndex++)
			{
				if (Owner.Items[nextIndex] is ProcedureRichListBoxItem)
				{
					nextStop = true;
					break;
				}
			}

			if (prevStop && nextStop)
			{
				if (selectedIndex - prevIndex > nextIndex - selectedIndex)
					return nextIndex;

				return prevIndex;
			}

			if (prevStop)
				return prevIndex;

			if (nextStop)
				return nextIndex;

			return selectedIndex;
		}
	}
}
