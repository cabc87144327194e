/*
 * Shows the channels of the current injection query or sequence as sub-items of a navigator
 * caption, either as a flat list or grouped under group captions. LoadChannelItems is the only
 * path that builds the list: it filters the channel data, groups it, creates the items and then
 * calls SyncWithContext, which refreshes the state of the existing items without rebuilding them.
 * Context, user-profile, observer and overlay events choose between a full rebuild through
 * ReloadAllChannelItems and the cheaper SyncWithContext. The filter box, its in-place editor and
 * the group split button feed FilterString and the grouping fields, and each change to these
 * triggers a rebuild.
 */
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.WeakEvents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public class GroupableChannelNavigatorCaptionItem : NavigatorCaptionItem
    {
        /// <summary>
        /// Passed unchanged to every ChannelNavigatorItem created in CreateGroupSubItems.
        /// </summary>
        bool m_SaveButtonsEnabled;
        bool m_OverlayButtonsEnabled;
        DataItemObserver m_MainItemObserver;
        QuantitationMassTraceObserver m_QuantitationMassTraceObserver;

        /// <summary>
        /// Grouping is applied only while this is false. m_GroupingOption remembers which grouping
        /// to use when grouping is switched back on.
        /// </summary>
        bool m_NoGrouping;
        GroupingOptions m_GroupingOption;
        RichListBoxItemSplitButton m_GroupButton;
        ContextMenuStrip m_GroupButtonDropDownMenu;
        ToolStripMenuItem m_GroupButtonMenuItemGroupNone;
        ToolStripMenuItem m_GroupButtonMenuItemGroupByDetector;
        FixedOverlayCaptionItem m_FixedOverlayItem;

        /// <summary>
        /// Null when the constructor gets filterTextBoxEnabled false, so every use of it is
        /// null-checked.
        /// </summary>
        RichListBoxItemFilterTextBox m_FilterBox;
        FilterTextBoxInplaceEditor m_FilterTextBoxInplaceEditor;
        string m_FilterString;

        /// <summary>
        /// The same instance is appended again on every rebuild instead of being recreated.
        /// </summary>
        AddChannelNavigatorItem m_AddChannelNavigatorItem;

        public string FilterString
        { 
            get { return m_FilterString; }
            set
            {
                // The comparison ignores case, so a change in letter case alone, such as "uv" to
                // "UV", neither updates the box nor rebuilds the list.
                if (!string.Equals(m_FilterString, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_FilterString = value;
                    if (m_FilterBox != null)
                    {
                        m_FilterBox.Text = value;
                    }
                    ReloadAllChannelItems();
                }
            } 
        }

        public GroupableChannelNavigatorCaptionItem(IDataPresentationEnvironment environment, bool saveButtonsEnabled, bool overlayButtonsEnabled, bool filterTextBoxEnabled, bool addChannelItemEnabled)
            : base(environment)
        {
            Environment.Context.OnChannelChanged += Context_OnChannelChanged;
            Environment.Context.OnSampleChanged += Context_OnSampleChanged;
            Environment.Context.OnSampleListChanged += Context_OnSampleListChanged;
            Environment.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;
            UserProfiles.PropertyChanged += UserProfiles_PropertyChanged;

            // The injection query takes precedence over the sequence. The observer is created only
            // if one of them exists, so later code must not assume m_MainItemObserver is set.
            var mainItem = ContextHelper.CurrentInjectionQuery ?? (IDataItem)ContextHelper.CurrentSequence;
            if (mainItem != null)
            {
                m_MainItemObserver = new DataItemObserver(mainItem);
                m_MainItemObserver.RegisterAnyPropertyChangeHandler(CurrentMainItem_PropertyChanged);
            }

            // Each event subscribed here is unsubscribed in Dispose.
            m_QuantitationMassTraceObserver = new QuantitationMassTraceObserver(ContextHelper.CurrentSample);
            m_QuantitationMassTraceObserver.QuantitationMassTraceChanged += ProcessingMethod_QuantitationMassTraceChanged;

            Text = Resources.NAME_CAPTION_CHANNEL_NAVIGATOR;
            m_SaveButtonsEnabled = saveButtonsEnabled;
            m_OverlayButtonsEnabled = overlayButtonsEnabled;

            if (filterTextBoxEnabled)
            {
                m_FilterBox = new RichListBoxItemFilterTextBox();
                m_FilterBox.Text = FilterString;
                m_FilterBox.Font = ItemFont;
                TailControls.Add(m_FilterBox);
            }

            // The list starts ungrouped, but with GroupByDetector remembered, so the first toggle
            // groups by detector.
            m_NoGrouping = true;
            m_GroupingOption = GroupingOptions.GroupByDetector;
            m_GroupButton = new RichListBoxItemSplitButton(Resources.Group_16x16);
            m_GroupButton.SplitterWidth = 12;
            m_GroupButton.Enabled = true;
            m_GroupButton.Height = 16;
            m_GroupButton.Width = 30;
            // Needs m_GroupButton to be assigned first, because UpdateGroupingButton dereferences
            // it without a null check.
            UpdateGroupingButton();
            TailControls.Add(m_GroupButton);

            UpdateGroupingButton();

            // Must be created before LoadChannelItems, since CreateGroupSubItems appends this item
            // while building the list.
            if(addChannelItemEnabled)
            {
                m_AddChannelNavigatorItem = new AddChannelNavigatorItem(environment, this);
                m_AddChannelNavigatorItem.Font = ItemFont;
            }

            LoadChannelItems();
        }

        void Context_OnSampleListChanged(object sender, SampleListContextData.EventArgs e)
        {
            // An empty sample list while the sequence is reloading is ignored, so the list is not
            // rebuilt for a transient empty state.
            if (!e.SampleListData.Samples.Any() && ContextHelper.IsSequenceReloading)
            {
                return;
            }
            m_QuantitationMassTraceObserver.UpdateProcessingMethod(ContextHelper.CurrentSample);
            ReloadAllChannelItems();
        }

        void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            // A change to overlay data only affects the state of existing items, so
            // SyncWithContext is used. A change to extraction parameters can change the set of
            // channels, so the list is rebuilt.
            if (e.Id == "ChromatogramOverlayData")
            {
                SyncWithContext();
            }
            if (e.Id == "SignalExtractionParametersData")
            {
                ReloadAllChannelItems();
            }
        }

        void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // As in the sample-list handler, a null sample during a sequence reload is skipped.
            if ((e.SampleContextData.Sample == null) && ContextHelper.IsSequenceReloading)
            {
                return;
            }
            m_QuantitationMassTraceObserver.UpdateProcessingMethod(e.SampleContextData.Sample);
            SyncWithContext();
        }

        void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            SyncWithContext();
        }

        void CurrentMainItem_PropertyChanged(IDataItem dataItem, PropertyChangedEventArgs args)
        {
            // A rebuild happens only when the Injections property changes and the signal count
            // differs. Every other property change refreshes item state.
            if (args.PropertyName == "Injections" && AnySignalAddedOrRemoved(dataItem))
            {
                ReloadAllChannelItems();
            }
            else
            {
                SyncWithContext();
            }
        }

        void ProcessingMethod_QuantitationMassTraceChanged(object sender, EventArgs e)
        {
            // The list is rebuilt first. If no MS quantitation traces remain and the MS
            // quantitation channel is current, the context is moved to the TIC channel.
            ReloadAllChannelItems();
            var switchToTicChannel = !m_QuantitationMassTraceObserver.HasAnyMsQuantitationTracesSpecified && Channel.Equals(ContextHelper.CurrentChannel, Channel.MS_QUAN_Channel);
            if(switchToTicChannel)
            {
                ContextHelper.CurrentChannel = Channel.MS_TIC_Channel;
            }
        }

        void FixedOverlayItem_ExternalOverlaysChanged(object sender, EventArgs e)
        {
            ReloadAllChannelItems();
        }

        void UserProfiles_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UserProfiles.PropertyServiceMode)
            {
                ReloadAllChannelItems();
            }
        }

        void m_FilterTextBoxInplaceEditor_FilterChanged(object sender, EventArgs e)
        {
            FilterString = m_FilterTextBoxInplaceEditor.FilterTextBoxControl.Text;
        }

        void GroupButtonDropDownMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Syncs the check marks with the current state each time the menu opens: "none" is
            // checked when ungrouped, and "by detector" is checked when grouping is on with the
            // detector option.
            m_GroupButtonMenuItemGroupNone.Checked = m_NoGrouping;
            m_GroupButtonMenuItemGroupByDetector.Checked =
                !m_NoGrouping && m_GroupingOption == GroupingOptions.GroupByDetector;
        }

        void GroupButtonMenuItemGroupNone_Click(object sender, EventArgs e)
        {
            if (!m_NoGrouping)
            {
                m_NoGrouping = true;
                UpdateGroupingButton();
                ReloadAllChannelItems();
            }
        }

        void GroupButtonMenuItemGroupByDetector_Click(object sender, EventArgs e)
        {
            // Acts when grouping is off or a different option is remembered; otherwise the click
            // does nothing.
            if (m_GroupingOption != GroupingOptions.GroupByDetector || m_NoGrouping)
            {
                m_NoGrouping = false;
                m_GroupingOption = GroupingOptions.GroupByDetector;
                UpdateGroupingButton();
                ReloadAllChannelItems();
            }
        }

        internal void RegisterExternalOverlayItem(FixedOverlayCaptionItem fixedOverlayItem)
        {
            // The handler lets a change to external overlays trigger a rebuild of the channel
            // list.
            m_FixedOverlayItem = fixedOverlayItem;
            m_FixedOverlayItem.ExternalOverlaysChanged += FixedOverlayItem_ExternalOverlaysChanged;
        }

        bool AnySignalAddedOrRemoved(IDataItem dataItem)
        {
            ISequence sequence = dataItem as ISequence;
            if (sequence == null)
            {
                return false;
            }
            // Compares counts only. For example, 5 ChannelNavigatorItems directly in SubItems
            // against 6 filtered channels returns true. Items nested under group captions are not
            // counted.
            var allChannels = FilteredChannelDataList(ChannelData.GetChannelDataListFromAllInjections(ContextHelper, Environment));
            int currentNumberOfSignals = SubItems.OfType<ChannelNavigatorItem>().Count();
            return !(currentNumberOfSignals == allChannels.Count);
        }

        void LoadChannelItems()
        {
            // The existing sub-items are discarded first, so every load builds the list from
            // scratch.
            ClearAndDisposeSubItems();

            // Filtering also updates the caption Text and the invalid-filter flag as a side
            // effect.
            List<ChannelData> allChannels = FilteredChannelDataList(ChannelData.GetChannelDataListFromAllInjections(ContextHelper, Environment));

            ChannelDataGroup rootGroup = null;
            // Ungrouped mode, or the None option, yields a flat root group. If neither branch
            // matches, rootGroup stays null.
            if (m_NoGrouping || m_GroupingOption == GroupingOptions.None)
            {
                rootGroup = ChannelDataGroup.FlatChannelDataGroup(allChannels);
            }
            else if (m_GroupingOption == GroupingOptions.GroupByDetector)
            {
                rootGroup = ChannelDataGroup.ChannelDataGroupedByDetector(allChannels);
            }

            SubItems = CreateGroupSubItems(this, rootGroup);
            
            SyncWithContext();
        }

        List<ChannelData> FilteredChannelDataList(List<ChannelData> channelList)
        {
            if (!string.IsNullOrEmpty(FilterString))
            {
                int unfilteredCount = channelList.Count;

                // A case-insensitive substring match on each channel's DisplayName.
                var filteredChannelList = channelList.Where(channelData => channelData.DisplayName.Contains(FilterString, StringComparison.InvariantCultureIgnoreCase)).ToList();

                var filteredCount = filteredChannelList.Count;
                // The caption shows the counts only when the filter actually removes channels. For
                // example, with 10 channels and 3 matches, the resource format receives the name,
                // 3 and 10.
                if(filteredCount < unfilteredCount)
                {
                    Text = string.Format(Resources.FORMATTER_FILTERED_ITEMS, Resources.NAME_CAPTION_CHANNEL_NAVIGATOR, filteredCount, unfilteredCount);
                }
                else
                {
                    Text = Resources.NAME_CAPTION_CHANNEL_NAVIGATOR;
                }
                // The filter is marked invalid only when it hides every channel. For example, 0
                // matches out of 10 gives true, while 0 out of 0 gives false.
                SetInvalidFilterText(filteredCount == 0 && unfilteredCount > 0);
                return filteredChannelList;
            }
            Text = Resources.NAME_CAPTION_CHANNEL_NAVIGATOR;
            SetInvalidFilterText(false);
            return channelList;
        }

        /// <summary>
        /// Keeps the in-place editor and the filter box showing the same invalid state; either may
        /// be null.
        /// </summary>
        void SetInvalidFilterText(bool invalidFilterText)
        {
            if (m_FilterTextBoxInplaceEditor != null)
            {
                m_FilterTextBoxInplaceEditor.InvalidFilterText = invalidFilterText;
            }
            if (m_FilterBox != null)
            {
                m_FilterBox.InvalidFilterText = invalidFilterText;
            }
        }

        List<IRichListBoxItem> CreateGroupSubItems(NavigatorCaptionItem parent, ChannelDataGroup group)
        {
            var subItems = new List<IRichListBoxItem>();

            // A group of groups becomes one caption per inner group, each filled recursively. A
            // leaf group becomes one ChannelNavigatorItem per channel.
            if (group.IsGroupOfGroups)
            {
                foreach (var innerGroup in group.Groups)
                {
                    var item = new ChannelNavigatorGroupCaptionItem(parent);

                    // For example, an inner group with Text "UV" and 3 channels gets the caption
                    // "UV - 3".
                    var text = string.Format("{0} - {1}", innerGroup.Text, innerGroup.ChannelCount);

                    item.Text = text;
                    item.Font = this.Font;
                    item.SubItems = CreateGroupSubItems(item, innerGroup); //recursion;

                    subItems.Add(item);
                }
            }
            else
            {
                foreach (var channelData in group.Channels)
                {
                    var item = new ChannelNavigatorItem(Environment, channelData, m_SaveButtonsEnabled, m_OverlayButtonsEnabled, parent);
                    item.Font = ItemFont;
                    subItems.Add(item);
                }
            }

            // The add-channel item goes at the level that holds group captions, and when ungrouped
            // it goes into every list built, so it appears after the last group or channel.
            if (group.IsGroupOfGroups || m_NoGrouping)
            {
                if (m_AddChannelNavigatorItem != null)
                {
                    subItems.Add(m_AddChannelNavigatorItem);
                }
            }

            return subItems;
        }

        void ReloadAllChannelItems()
        {
            // The owner's scroll position is saved and restored around the rebuild so the view
            // does not jump. An expanded caption is collapsed before the reload and expanded again
            // afterwards.
            int scrollOffset = Owner != null ? Owner.TopIndex : 0;

            bool wasOpen = IsGroupOpen;
            if (wasOpen)
            {
                CloseGroup();
            }
            LoadChannelItems();
            if (wasOpen)
            {
                OpenGroup();
            }

            if (Owner != null)
            {
                Owner.TopIndex = scrollOffset;
            }
        }

        void SyncWithContext()
        {
            // Visits the direct sub-items and the items one level under each group caption. Items
            // nested any deeper are not updated here.
            foreach (IRichListBoxItem item in SubItems)
            {
                var channelItem = item as ChannelNavigatorItem;
                if (channelItem != null)
                {
                    channelItem.UpdateState();
                }
                else if (item is ChannelNavigatorGroupCaptionItem)
                {
                    foreach (var subitem in item.SubItems)
                    {
                        var subitemChannelItem = subitem as ChannelNavigatorItem;
                        if (subitemChannelItem != null)
                        {
                            subitemChannelItem.UpdateState();
                        }
                    }
                }
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (m_FilterBox != null)
            {
                // The filter box uses ItemFont and the top-level group captions use Font, matching
                // the fonts they were given when created. Channel items are not reassigned here.
                m_FilterBox.Font = ItemFont;
            }
            foreach (var item in SubItems.OfType<ChannelNavigatorGroupCaptionItem>())
            {
                item.Font = Font;
            }
            SyncWithContext();
        }

        protected override void OnItemClicked(RichListBoxItemEventArgs e)
        {
            base.OnItemClicked(e);
            // Only MouseDown is handled. Other actions are left to the base class.
            if (e.Action == RichListBoxItemEventArgs.ActionType.MouseDown)
            {
                if(m_GroupButton != null && e.Control == m_GroupButton)
                {
                    // A press inside the split part opens the grouping menu; a press anywhere else
                    // on the button toggles grouping.
                    if(m_GroupButton.PositionIsInsideSplitButton(e.Mouse.Location))
                    {
                        ShowGroupButtonDropDownMenu();
                    }
                    else
                    {
                        ToggleGrouping();
                    }
                }
                else if (m_FilterBox != null && e.Control == m_FilterBox)
                {
                    // Pressing the filter icon clears a non-empty filter. Any other press,
                    // including on the icon while the filter is empty, opens the in-place editor.
                    if(m_FilterBox.PositionInsideFilterIcon(e.Mouse.Location) && !string.IsNullOrEmpty(FilterString))
                    {
                        ResetFilter();
                    }
                    else
                    {
                        CreateFilterTextBoxInplaceEditor(m_FilterBox);
                    }
                }
            }
        }

        void ResetFilter()
        {
            FilterString = string.Empty;
        }

        private void CreateFilterTextBoxInplaceEditor(RichListBoxItemFilterTextBox filterBox)
        {
            // The editor is created once and reused, so its FilterChanged handler is attached only
            // once. It writes the edited text back into FilterString.
            if (m_FilterTextBoxInplaceEditor == null)
            {
                m_FilterTextBoxInplaceEditor = new FilterTextBoxInplaceEditor(filterBox, this);
                m_FilterTextBoxInplaceEditor.FilterChanged += new System.EventHandler<System.EventArgs>(m_FilterTextBoxInplaceEditor_FilterChanged);
            }
            m_FilterTextBoxInplaceEditor.ShowParameterValueEditControl(Owner);
        }

        void ShowGroupButtonDropDownMenu()
        {
            if (m_GroupButton == null)
            {
                return;
            }
            // The item rectangle is in owner coordinates and the button's DrawRectangle is
            // relative to the item. For example, an item at (0, 40) with the button at (200, 2,
            // 30, 16) places the menu at (200, 58), just below the button.
            int itemIndex = base.Owner.Items.IndexOf(this);
            Rectangle itemBounds = Owner.GetItemRectangle(itemIndex);
            Rectangle controlBounds = m_GroupButton.DrawRectangle;
            GroupButtonDropDownMenu.Show(
                Owner,
                new Point(itemBounds.X + controlBounds.X, itemBounds.Y + controlBounds.Y + controlBounds.Height),
                ToolStripDropDownDirection.BelowRight);
        }

        public ContextMenuStrip GroupButtonDropDownMenu
        {
            get
            {
                // The menu and its two items are created on first access. The Opening handler sets
                // their check marks each time the menu is shown.
                if (m_GroupButtonDropDownMenu == null)
                {
                    m_GroupButtonDropDownMenu = new ContextMenuStrip();
                    m_GroupButtonDropDownMenu.Opening += new System.ComponentModel.CancelEventHandler(GroupButtonDropDownMenu_Opening);

                    m_GroupButtonMenuItemGroupNone = new ToolStripMenuItem(Resources.MENU_ITEM_UNGROUP);
                    m_GroupButtonMenuItemGroupNone.Click += new System.EventHandler(GroupButtonMenuItemGroupNone_Click);
                    m_GroupButtonDropDownMenu.Items.Add(m_GroupButtonMenuItemGroupNone);

                    m_GroupButtonMenuItemGroupByDetector = new ToolStripMenuItem(Resources.MENU_ITEM_GROUP_BY_DETECTOR);
                    m_GroupButtonMenuItemGroupByDetector.Click += new System.EventHandler(GroupButtonMenuItemGroupByDetector_Click);
                    m_GroupButtonDropDownMenu.Items.Add(m_GroupButtonMenuItemGroupByDetector);
                }
                return m_GroupButtonDropDownMenu;
            }
        }

        void ToggleGrouping()
        {
            // Only the on/off flag flips. m_GroupingOption is kept, so switching grouping back on
            // restores the last chosen grouping.
            m_NoGrouping = !m_NoGrouping;
            UpdateGroupingButton();
            ReloadAllChannelItems();
        }

        void UpdateGroupingButton()
        {
            // The tooltip names the action a click would take: "group by detector" while
            // ungrouped, and "ungroup" while grouped. The grouped state gets filled colors, so the
            // button looks pressed.
            if (m_NoGrouping)
            {
                m_GroupButton.FrameColorEnabled = Color.Transparent;
                m_GroupButton.BackgroundColorEnabled = Color.Transparent;
                m_GroupButton.FrameColorHovered = Color.FromArgb(116, 160, 125);
                m_GroupButton.BackgroundColorHovered = Color.FromArgb(190, 225, 249);
                m_GroupButton.ToolTipText = Resources.MENU_ITEM_GROUP_BY_DETECTOR;
            }
            else
            {
                m_GroupButton.FrameColorEnabled = Color.FromArgb(104, 200, 255);
                m_GroupButton.BackgroundColorEnabled = Color.FromArgb(159, 208, 253);
                m_GroupButton.FrameColorHovered = Color.FromArgb(64, 141, 251);
                m_GroupButton.BackgroundColorHovered = Color.FromArgb(102, 190, 255);
                m_GroupButton.ToolTipText = Resources.MENU_ITEM_UNGROUP;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed guard makes repeated calls do nothing. Managed cleanup undoes the
            // constructor's subscriptions and releases the observer and the lazily created menu.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    Environment.Context.OnChannelChanged -= Context_OnChannelChanged;
                    Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                    Environment.Context.OnSampleListChanged -= Context_OnSampleListChanged;
                    Environment.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
                    UserProfiles.PropertyChanged -= UserProfiles_PropertyChanged;

                    m_QuantitationMassTraceObserver.Dispose();

                    if (m_GroupButtonDropDownMenu != null)
                    {
                        m_GroupButtonDropDownMenu.Dispose();
                        m_GroupButtonDropDownMenu = null;
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Selects the grouping used by LoadChannelItems when m_NoGrouping is false.
        /// </summary>
        enum GroupingOptions
        {
            None,
            GroupByDetector
        }
    }
}
