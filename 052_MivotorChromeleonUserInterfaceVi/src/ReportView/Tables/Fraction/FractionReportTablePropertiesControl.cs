/*
 * Lets the user choose which channels a fraction report table shows, using a drop-down with two
 * fixed entries (selected channel and all channels) followed by one entry for each channel name of
 * the current sample. The control reads the table's channel selection from the
 * IntegrationTableProperties status object of a change command target. UpdateAllControls brings
 * the combo in line with that selection whenever the target, the context helper or a relevant
 * status changes. When the user picks an entry, it is sent back as a change-channel-selection
 * command that carries both the new and the old selection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Fraction
{
    partial class FractionReportTablePropertiesControl : UserControl, IObjectWithChangeCommandTarget
    {
        /// <summary>
        /// These are the values of the two fixed entries, while channel entries use their own name
        /// as their value; both FindItem and the selection handler compare them ignoring case.
        /// </summary>
        private const string SelectedChannelValue = "selectedChannel";
        private const string AllChannelsValue = "allChannels";

        /// <summary>
        /// Is null until ChangeCommandTarget is first set; after that the same link is kept and
        /// only its target is swapped.
        /// </summary>
        private ChangeCommandTargetLink m_CommandTarget;
        private DataPresentationContextHelper m_ContextHelper;

        #region private types

        //------------
        // ChannelItem
        //------------
        private struct ChannelItem
        {
            /// <summary>
            /// This is the text shown in the combo, bound through DisplayMember; for channel
            /// entries it equals Value.
            /// </summary>
            public string DisplayValue { get; set; }
            public string Value { get; set; }
        }
        #endregion

        #region public properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                if (m_CommandTarget == null)
                    return null;
                else
                    return m_CommandTarget.CommandTarget;
            }
            set
            {
                // The first assignment creates the link and subscribes once; later assignments
                // replace only the target and keep that single subscription.
                if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTargetStatusChanged;
                }
                else
                    m_CommandTarget.CommandTarget = value;
                // Resyncs the combo with the properties of the new target.
                OnCommandTargetChanged();
            }
        }

        public DataPresentationContextHelper ContextHelper
        {
            get
            {
                return m_ContextHelper;
            }
            set
            {
                // Refills only on a real change, because filling rebuilds the whole item list from
                // the current sample.
                if (m_ContextHelper != value)
                {
                    m_ContextHelper = value;
                    FillChannelsComboBox();
                }
            }
        }

        IntegrationReportTableProperties TableProperties
        {
            get
            {
                // Returns null when no link exists; otherwise it returns the status object queried
                // from the target.
                if (m_CommandTarget == null)
                    return null;
                else
                    return m_CommandTarget.QueryStatusObject<IntegrationReportTableProperties>("IntegrationTableProperties");
            }
        }

        #endregion

        //-----------------------------------
        // FractionReportTablePropertiesControl
        //-----------------------------------
        public FractionReportTablePropertiesControl()
        {
            InitializeComponent();

            // With no ContextHelper yet, only the two fixed entries are added; channel names
            // arrive when a helper is assigned.
            FillChannelsComboBox();
        }

        //------------------
        // FillChannelsComboBox
        //------------------
        private void FillChannelsComboBox()
        {
            // Clearing first stops repeated fills from duplicating entries.
            m_ComboBoxChannels.Items.Clear();

            var item = new ChannelItem();
            item.DisplayValue = Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL;
            item.Value = SelectedChannelValue;
            m_ComboBoxChannels.Items.Add(item);

            item = new ChannelItem();
            item.DisplayValue = Resources.CHANNEL_SELECTION_DISPLAY_NAME_ALL_CHANNELS;
            item.Value = AllChannelsValue;
            m_ComboBoxChannels.Items.Add(item);

            if (ContextHelper != null)
            {
                // For a sample with channels A and B the list becomes: selected channel, all
                // channels, A, B.
                var channelNames = ChannelHelpers.GetAvailableChannelNames(ContextHelper.CurrentSample);

                foreach (string channelName in channelNames)
                {
                    item = new ChannelItem();
                    item.DisplayValue = channelName;
                    item.Value = channelName;
                    m_ComboBoxChannels.Items.Add(item);
                }
            }

            // Reselects the stored setting after the rebuild.
            UpdateAllControls();
        }

        #region update methods

        //---------------------
        // UpdateAllControls
        //---------------------
        private void UpdateAllControls()
        {
            IntegrationReportTableProperties tableProps = TableProperties;

            // With no target or no properties the combo is left unchanged.
            if (tableProps == null)
                return;

            switch (tableProps.ChannelSelection.Mode)
            {
                case TableChannelSelectionMode.SelectedChannel:
                    {
                        ChannelItem? item = FindItem(SelectedChannelValue);

                        if (item != null)
                            m_ComboBoxChannels.SelectedItem = item;
                    }
                    break;
                case TableChannelSelectionMode.AllChannels:
                    {
                        ChannelItem? item = FindItem(AllChannelsValue);

                        if (item != null)
                            m_ComboBoxChannels.SelectedItem = item;
                    }
                    break;
                case TableChannelSelectionMode.FixedChannel:
                    {
                        // A fixed channel that is not in the current list finds no item, so the
                        // combo keeps its current selection.
                        ChannelItem? item = FindItem(tableProps.ChannelSelection.FixedChannel);

                        if (item != null)
                            m_ComboBoxChannels.SelectedItem = item;
                    }
                    break;
            }
        }

        //-----------
        // FindItem
        //-----------
        private ChannelItem? FindItem(string value)
        {
            foreach (var obj in m_ComboBoxChannels.Items)
            {
                // The cast relies on every item being a ChannelItem, which holds for the items
                // FillChannelsComboBox adds.
                var item = (ChannelItem)obj;

                if (string.Equals(item.Value, value, StringComparison.InvariantCultureIgnoreCase))
                    return item;
            }

            // The nullable return lets callers tell "not found" apart from a default struct.
            return null;
        }

        //-----------------------------
        // OnCommandTargetStatusChanged
        //-----------------------------
        private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only these two status ids trigger a resync; all other ids are ignored.
            switch (e.StatusId)
            {
                case "TableProperties":
                case "CommandTargetListChanged":
                    UpdateAllControls();
                    break;
            }
        }

        //--------------------------
        // OnCommandTargetChanged
        //--------------------------
        private void OnCommandTargetChanged()
        {
            UpdateAllControls();
        }

        //-----------------------------------
        // OnComboBoxChannelsSelectedValueChanged
        //-----------------------------------
        private void OnComboBoxChannelsSelectedValueChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget == null)
                return;

            IntegrationReportTableProperties tableProps = TableProperties;

            if (tableProps == null)
                return;

            TableChannelSelection channelSelection;
            var item = (ChannelItem)m_ComboBoxChannels.SelectedItem;

            // Maps the picked item back to a mode: the two fixed values become their modes, and
            // any other value is treated as a fixed channel name.
            if (string.Equals(item.Value, SelectedChannelValue, StringComparison.InvariantCultureIgnoreCase))
                channelSelection = new TableChannelSelection(TableChannelSelectionMode.SelectedChannel);
            else if (string.Equals(item.Value, AllChannelsValue, StringComparison.InvariantCultureIgnoreCase))
                channelSelection = new TableChannelSelection(TableChannelSelectionMode.AllChannels);
            else
                channelSelection = new TableChannelSelection(TableChannelSelectionMode.FixedChannel, item.Value);

            // The current selection from the properties is passed as the old value next to the new
            // one.
            ChangeCommandTarget.TryExecuteCommand(IntegrationReportTableCommands.BuildChangeTableChannelSelectionCommand(
             channelSelection, tableProps.ChannelSelection));
        }
        #endregion
    }
}
