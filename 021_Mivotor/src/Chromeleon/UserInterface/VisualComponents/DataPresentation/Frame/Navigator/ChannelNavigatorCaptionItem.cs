/*
 * Builds the caption item of a channel navigator, whose sub-items are one ChannelNavigatorItem per
 * channel gathered from all injections, optionally narrowed by a case-insensitive filter string
 * and followed by an optional add-channel item. Context events, user-profile changes, property
 * changes of the main data item and quantitation mass trace changes either rebuild the sub-items
 * through ReloadAllChannelItems or only refresh their state through SyncWithContext. The filter
 * text is shown in a box among the tail controls and edited through an in-place editor that a
 * click creates; each real change of FilterString rebuilds the list and rewrites the caption with
 * visible and total counts. The context and user-profile handlers attached in the constructor are
 * detached in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.WeakEvents;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	public class ChannelNavigatorCaptionItem : NavigatorCaptionItem
	{
		bool m_SaveButtonsEnabled;
		bool m_OverlayButtonsEnabled;
		DataItemObserver m_MainItemObserver;
		QuantitationMassTraceObserver m_QuantitationMassTraceObserver;
		FixedOverlayCaptionItem m_FixedOverlayItem;
		RichListBoxItemFilterTextBox m_FilterBox;
		FilterTextBoxInplaceEditor m_FilterTextBoxInplaceEditor;
		/// <summary>
		/// Starts as null; FilteredChannelDataList treats null and empty alike as no filter.
		/// </summary>
		string m_FilterString;
		AddChannelNavigatorItem m_AddChannelNavigatorItem;


		public string FilterString
		{
			get { return m_FilterString; }
			set
			{
				// The comparison ignores case, so changing "tic" to "TIC" neither rebuilds the
				// list nor updates the box text.
				if (!string.Equals(m_FilterString, value, StringComparison.InvariantCultureIgnoreCase))
				{
					m_FilterString = value;
					if (m_FilterBox != null)
						m_FilterBox.Text = value;

					ReloadAllChannelItems();
				}
			}
		}

		public ChannelNavigatorCaptionItem(IDataPresentationEnvironment environment, bool saveButtonsEnabled, bool overlayButtonsEnabled)
			: this(environment, saveButtonsEnabled, overlayButtonsEnabled, false, false)
		{}

		public ChannelNavigatorCaptionItem(IDataPresentationEnvironment environment, bool saveButtonsEnabled, bool overlayButtonsEnabled, bool filterTextBoxEnabled, bool addChannelItemEnabled)
			: base(environment)
		{
			Environment.Context.OnChannelChanged += Context_OnChannelChanged;
			Environment.Context.OnSampleChanged += Context_OnSampleChanged;
			Environment.Context.OnSampleListChanged += Context_OnSampleListChanged;
			Environment.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;
			Common.UserProfiles.UserProfiles.PropertyChanged += UserProfiles_PropertyChanged;
			// The main item is the current injection query if there is one, otherwise the current
			// sequence; when both are null no observer is created, so main-item property changes
			// are never handled.
			var dataItem = ContextHelper.CurrentInjectionQuery ?? (IDataItem)ContextHelper.CurrentSequence;
			if(dataItem != null)
			{
				m_MainItemObserver = new DataItemObserver(dataItem);
				m_MainItemObserver.RegisterAnyPropertyChangeHandler(CurrentMainItem_PropertyChanged);
			}
			// Created with the sample current at construction and retargeted later by the sample
			// and sample-list handlers.
			m_QuantitationMassTraceObserver = new QuantitationMassTraceObserver(ContextHelper.CurrentSample);
			m_QuantitationMassTraceObserver.QuantitationMassTraceChanged += ProcessingMethod_QuantitationMassTraceChanged;

			Text = Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR;
			m_SaveButtonsEnabled = saveButtonsEnabled;
			m_OverlayButtonsEnabled = overlayButtonsEnabled;
			if (filterTextBoxEnabled)
			{
				m_FilterBox = new RichListBoxItemFilterTextBox();
				// FilterString is still null at this point.
				m_FilterBox.Text = FilterString;
				m_FilterBox.Font = ItemFont;
				TailControls.Add(m_FilterBox);
			}

			if (addChannelItemEnabled)
			{
				// Created once here and reused by every later LoadChannelItems call.
				m_AddChannelNavigatorItem = new AddChannelNavigatorItem(environment, this);
				m_AddChannelNavigatorItem.Font = ItemFont;
			}

			// Runs last because LoadChannelItems reads the button flags and the add-channel item
			// set above.
			LoadChannelItems();
		}

		void Context_OnSampleListChanged(object sender, Frame.ContextData.SampleListContextData.EventArgs e)
		{
			// An empty sample list that arrives while the sequence is reloading is skipped,
			// leaving the items as they were.
			if (!e.SampleListData.Samples.Any() && ContextHelper.IsSequenceReloading)
				return;

			m_QuantitationMassTraceObserver.UpdateProcessingMethod(ContextHelper.CurrentSample);
			ReloadAllChannelItems();
		}

		void Context_OnOtherDataObjectChanged(object sender, Frame.ContextData.OtherContextData.EventArgs e)
		{
			// Overlay data only refreshes item state, signal extraction parameters rebuild the
			// items, and any other id is ignored.
			if (e.Id == "ChromatogramOverlayData")
				SyncWithContext();

			if (e.Id == "SignalExtractionParametersData")
				ReloadAllChannelItems();
		}

		void Context_OnSampleChanged(object sender, Frame.ContextData.SampleContextData.EventArgs e)
		{
			m_QuantitationMassTraceObserver.UpdateProcessingMethod(e.SampleContextData.Sample);
			SyncWithContext();
		}

		void Context_OnChannelChanged(object sender, Frame.ContextData.ChannelContextData.EventArgs e)
		{
			SyncWithContext();
		}

		void CurrentMainItem_PropertyChanged(IDataItem dataItem, PropertyChangedEventArgs args)
		{
			// An "Injections" change rebuilds only when the channel count no longer matches the
			// item count; otherwise, and for every other property, item states are just refreshed.
			if (args.PropertyName == "Injections" && AnySignalAddedOrRemoved(dataItem))
			{
				ReloadAllChannelItems();
				return;
			}

			SyncWithContext();
		}

		void FixedOverlayItem_ExternalOverlaysChanged(object sender, EventArgs e)
		{
			ReloadAllChannelItems();
		}

		void ProcessingMethod_QuantitationMassTraceChanged(object sender, EventArgs e)
		{
			ReloadAllChannelItems();

			// After the rebuild, if no MS quantitation traces are specified but the MS quan
			// channel is current, the current channel is switched to MS TIC.
			var quanChannelSelected = !m_QuantitationMassTraceObserver.HasAnyMsQuantitationTracesSpecified &&
			                      Channel.Equals(ContextHelper.CurrentChannel, Channel.MS_QUAN_Channel);
			if (quanChannelSelected)
				ContextHelper.CurrentChannel = Channel.MS_TIC_Channel;
		}

		void UserProfiles_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Common.UserProfiles.UserProfiles.PropertyServiceMode)
				ReloadAllChannelItems();
		}

		void m_FilterTextBoxInplaceEditor_FilterChanged(object sender, EventArgs e)
		{
			FilterString = m_FilterTextBoxInplaceEditor.FilterTextBoxControl.Text;
		}

		/// <summary>
		/// After registration, every ExternalOverlaysChanged from that item rebuilds the channel
		/// list.
		/// </summary>
		internal void RegisterExternalOverlayItem(FixedOverlayCaptionItem fixedOverlayItem)
		{
			m_FixedOverlayItem = fixedOverlayItem;
			m_FixedOverlayItem.ExternalOverlaysChanged += FixedOverlayItem_ExternalOverlaysChanged;
		}

		/// <summary>
		/// Only sequences can report a change. It compares counts alone: with 3 items and 4
		/// filtered channels it returns true, but removing one signal and adding another leaves the
		/// count equal and returns false. Filtering here also rewrites the caption text and the
		/// invalid-filter flag.
		/// </summary>
		bool AnySignalAddedOrRemoved(IDataItem dataItem)
		{
			var sequence = dataItem as ISequence;

			if (sequence == null)
				return false;

			var currentChannelData = FilteredChannelDataList(ChannelData.GetChannelDataListFromAllInjections(ContextHelper, Environment));

			var currentItemCount = SubItems.OfType<ChannelNavigatorItem>().Count();
			var requiredItemCount = currentChannelData.Count;

			return currentItemCount != requiredItemCount;
		}

		void LoadChannelItems()
		{
			ClearAndDisposeSubItems();
			var channelDataList = FilteredChannelDataList(ChannelData.GetChannelDataListFromAllInjections(ContextHelper, Environment));
			foreach (var channelData in channelDataList)
			{
				var item = new ChannelNavigatorItem(Environment, channelData, m_SaveButtonsEnabled, m_OverlayButtonsEnabled, this);
				item.Font = ItemFont;
				SubItems.Add(item);
			}

			if (m_AddChannelNavigatorItem != null)
			{
				// The add-channel item is reused across reloads. Its owner (the list box) is reset before it is
				// added again, and it always comes after the channel items.
				m_AddChannelNavigatorItem.Owner = null;
				m_AddChannelNavigatorItem.Font = ItemFont;
				SubItems.Add(m_AddChannelNavigatorItem);
			}

			// The freshly created items get their state from the current context.
			SyncWithContext();
		}

		/// <summary>
		/// Besides filtering by a case-insensitive substring of DisplayName, it sets the caption
		/// and the invalid-filter flag. Example: 2 of 5 channels match, so the caption is formatted
		/// with 2 and 5; 0 of 5 match, so the flag is set; 0 of 0 leaves it clear; 5 of 5 shows the
		/// plain caption.
		/// </summary>
		List<ChannelData> FilteredChannelDataList(List<ChannelData> channelList)
		{
			var filter = !string.IsNullOrEmpty(FilterString);
			if (filter)
			{
				var totalItemCount = channelList.Count;
				var filteredItems = channelList
					.Where(channelData => channelData.DisplayName.Contains(FilterString, StringComparison.InvariantCultureIgnoreCase))
					.ToList();
				var visibleItemCount = filteredItems.Count;
				if(visibleItemCount < totalItemCount)
					Text = string.Format(Properties.Resources.FORMATTER_FILTERED_ITEMS, Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR, visibleItemCount, totalItemCount);
				else
					Text = Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR;    
				SetInvalidFilterText(visibleItemCount == 0 && totalItemCount > 0);
				return filteredItems;
			}

			Text = Properties.Resources.NAME_CAPTION_CHANNEL_NAVIGATOR;
			SetInvalidFilterText(false);
			return channelList;
		}

		/// <summary>
		/// Pushes the flag to the in-place editor and the filter box, each only if it exists.
		/// </summary>
		private void SetInvalidFilterText(bool invalidFilterText)
		{
			if(m_FilterTextBoxInplaceEditor != null)
				m_FilterTextBoxInplaceEditor.InvalidFilterText = invalidFilterText;
			if(m_FilterBox != null)
				m_FilterBox.InvalidFilterText = invalidFilterText;
		}

		void ReloadAllChannelItems()
		{
			// preserve scroll position
			var topIndex = Owner != null ? Owner.TopIndex : 0;
			CloseGroup();
			LoadChannelItems();
			OpenGroup();
			if (Owner != null)
				Owner.TopIndex = topIndex;
		}

		void SyncWithContext()
		{
			// Only channel items are updated; the add-channel item is skipped by the type filter.
			foreach (var item in SubItems.OfType<ChannelNavigatorItem>())
			{
				if (item != null)
					item.UpdateState();
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (m_FilterBox != null)
				m_FilterBox.Font = ItemFont;

			SyncWithContext();
		}

		protected override void OnItemClicked(RichListBoxItemEventArgs e)
		{
			base.OnItemClicked(e);

			if (e.Action == RichListBoxItemEventArgs.ActionType.ButtonClick &&
			    m_FilterBox != null &&
			    e.Control == m_FilterBox)
			{
				// A click on the filter icon clears a non-empty filter; a click on the icon with
				// no filter set, or anywhere else on the box, opens the editor.
				if (m_FilterBox.PositionInsideFilterIcon(e.Mouse.Location) && !string.IsNullOrEmpty(FilterString))
				{
					// the clicked mouse position is over the filter icon: because a filter is set, the edit box will act like
					// the "Clear Text" CancelButton in the inplace Edit Control
					ResetFilter();
				}
				else
				{
					// the filter edit box is clicked, try to create a TextBox to allow instant editing
					CreateFilterTextBoxInplaceEditor(m_FilterBox);
				}
			}
		}

		void ResetFilter()
		{
			FilterString = string.Empty;
		}

		void CreateFilterTextBoxInplaceEditor(RichListBoxItemFilterTextBox filterBox)
		{
			// The editor is created lazily on the first click and reused, so FilterChanged is
			// subscribed only once.
			if (m_FilterTextBoxInplaceEditor == null)
			{
				m_FilterTextBoxInplaceEditor = new FilterTextBoxInplaceEditor(filterBox, this);
				m_FilterTextBoxInplaceEditor.FilterChanged += m_FilterTextBoxInplaceEditor_FilterChanged;
			}
			m_FilterTextBoxInplaceEditor.ShowParameterValueEditControl(Owner);                                                                 
		}
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed check makes a second Dispose call do nothing.
			if (!IsDisposed)
			{
				if (disposing)
				{
					Common.UserProfiles.UserProfiles.PropertyChanged -= UserProfiles_PropertyChanged;
					Environment.Context.OnChannelChanged -= Context_OnChannelChanged;
					Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
					Environment.Context.OnSampleListChanged -= Context_OnSampleListChanged;
					Environment.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
					// The observer is disposed only on an explicit dispose, together with the
					// handler removals.
					m_QuantitationMassTraceObserver.Dispose();
				}

				base.Dispose(disposing);
			}
		}
	}
}
