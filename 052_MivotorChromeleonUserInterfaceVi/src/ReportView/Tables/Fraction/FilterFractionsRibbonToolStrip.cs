/*
 * Keeps a drop-down in a ribbon strip in step with the channel selection of an integration report
 * table. FillChannelsComboBox always adds two fixed entries first, for the selected channel and
 * for all channels, then adds the current sample's channel names once a context helper is set.
 * UpdateAllControls reads the table properties status object, reached through the view model's
 * change command target, and selects the matching entry. OnComboBoxChannelsSelectedIndexChanged
 * goes the other way: it maps the chosen entry back to a TableChannelSelection and sends it as a
 * change command. The list is refilled when the context helper changes and re-synced when the base
 * class reports the status ids handled in UpdateControls.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Fraction
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
    using Mivotor.Common.LogicUtil.Commands;
    using Syncfusion.Windows.Forms.Tools;

    public partial class FilterFractionsRibbonToolStrip : RibbonToolStrip
    {
        #region private constants
        /// <summary>
        /// Marker values for the two fixed entries; FindItem and the selection handler compare them
        /// case-insensitively against ChannelItem.Value.
        /// </summary>
        private const string SelectedChannelValue = "selectedChannel";
        private const string AllChannelsValue = "allChannels";
        #endregion

        #region private variables
        private DataPresentationContextHelper m_ContextHelper;
        #endregion

        #region private types
        /// <summary>
        /// Because this is a value type, FindItem returns a nullable copy, and the combo box's
        /// lookup finds the stored entry by field-wise equality when SelectedItem is assigned.
        /// </summary>
        private struct ChannelItem
        {
            /// <summary>
            /// Text the combo box shows, because the constructor sets DisplayMember to this
            /// property name.
            /// </summary>
            public string DisplayValue { get; set; }
            /// <summary>
            /// Either one of the two marker constants or a real channel name, which is then used as
            /// the fixed channel.
            /// </summary>
            public string Value { get; set; }
        }
        #endregion

        #region Properties
        private IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return ViewModel == null ? null : ViewModel.ChangeCommandTarget;
            }
        }

        private IntegrationReportTableProperties TableProperties
        {
            get
            {
                // Null when there is no view model or command target, so callers must check before
                // use.
                return ChangeCommandTarget == null ? null : ChangeCommandTarget.QueryStatusObject<IntegrationReportTableProperties>("IntegrationTableProperties");
            }
        }
        #endregion

        #region Public properties
        public DataPresentationContextHelper ContextHelper
        {
            get
            {
                return m_ContextHelper;
            }
            set
            {
                // The list is rebuilt only when a different helper reference is assigned, so
                // assigning the same instance again does nothing.
                if (m_ContextHelper != value)
                {
                    m_ContextHelper = value;
                    FillChannelsComboBox();
                }
            }
        }
        #endregion

        #region constructor
        public FilterFractionsRibbonToolStrip()
        {
            InitializeComponent();
            // Set before the first fill so the entries show DisplayValue instead of the struct's
            // type name.
            m_ToolStripComboBoxChannels.ComboBox.DisplayMember = "DisplayValue";
            // ContextHelper is still null here, so only the two fixed entries are added.
            FillChannelsComboBox();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Fills the combobox containing the channel items.
        /// </summary>
        private void FillChannelsComboBox()
        {
            // remove the previous reference
            m_ToolStripComboBoxChannels.Items.Clear();

            {
                var item = new ChannelItem
                {
                    DisplayValue = Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL,
                    Value = SelectedChannelValue
                };
                m_ToolStripComboBoxChannels.Items.Add(item);
            }
            {
                var item = new ChannelItem
                {
                    DisplayValue = Resources.CHANNEL_SELECTION_DISPLAY_NAME_ALL_CHANNELS,
                    Value = AllChannelsValue
                };
                m_ToolStripComboBoxChannels.Items.Add(item);
            }

            // Without a context helper there is no sample to ask, so only the fixed entries
            // remain.
            if (ContextHelper != null)
            {
                var channelNames = ChannelHelpers.GetAvailableChannelNames(ContextHelper.CurrentSample);
                foreach (var channelName in channelNames)
                {
                    var item = new ChannelItem
                    {
                        DisplayValue = channelName,
                        Value = channelName
                    };
                    m_ToolStripComboBoxChannels.Items.Add(item);
                }
            }

            // Re-selects the entry that matches the current table settings, because clearing the
            // list removed the previous selection.
            UpdateAllControls();
        }

        /// <summary>
        /// Returns the first entry whose Value matches, ignoring case, or null when none does. The
        /// fixed entries come first, so a lookup of a marker value finds them.
        /// </summary>
        private ChannelItem? FindItem(string value)
        {
            foreach (var channel in from object item in m_ToolStripComboBoxChannels.Items select (ChannelItem)item)
            {
                if (String.Equals(channel.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return channel;
                }
            }
            return null;
        }

        private void ShowTableProperties(int pageIndex)
        {
            ReportTableExtensions.ShowTableProperties(ChangeCommandTarget, pageIndex);
        }
        #endregion

        #region RibbonToolStrip
        public override ToolStripEx ToolStrip { get { return toolStripExFilter; } }

        protected override void UpdateAllControls()
        {
            var statusObject = TableProperties;
            if (statusObject == null)
            {
                return;
            }

            // Each mode selects its matching entry. If no entry matches, for example a fixed
            // channel the current sample lacks, the selection is left as it is.
            switch (statusObject.ChannelSelection.Mode)
            {
                case TableChannelSelectionMode.SelectedChannel:
                    {
                        var item = FindItem(SelectedChannelValue);
                        if (item.HasValue)
                        {
                            m_ToolStripComboBoxChannels.SelectedItem = item.Value;
                        }
                        break;
                    }
                case TableChannelSelectionMode.AllChannels:
                    {
                        var item = FindItem(AllChannelsValue);
                        if (item.HasValue)
                        {
                            m_ToolStripComboBoxChannels.SelectedItem = item.Value;
                        }
                        break;
                    }
                case TableChannelSelectionMode.FixedChannel:
                    {
                        var item = FindItem(statusObject.ChannelSelection.FixedChannel);
                        if (item.HasValue)
                        {
                            m_ToolStripComboBoxChannels.SelectedItem = item.Value;
                        }
                        break;
                    }
            }
        }

        protected override void UpdateControls(string statusId)
        {
            // Only these two status ids trigger a refresh; any other id is ignored.
            switch (statusId)
            {
                case "TableProperties":
                case "CommandTargetListChanged":
                    UpdateAllControls();
                    break;
            }
        }

        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(m_ToolStripComboBoxChannels, "C");
        }
        #endregion

        #region private event handlers
        void OnToolStripFilterLauncherClick(object sender, EventArgs e)
        {
            ShowTableProperties(0);
        }

        /// <summary>
        /// Nothing is sent unless both a command target and a table properties object exist.
        /// </summary>
        void OnComboBoxChannelsSelectedIndexChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget == null)
            {
                return;
            }

            var statusObject = TableProperties;
            if (statusObject == null)
            {
                return;
            }

            TableChannelSelection selection;
            var selectedItem = (ChannelItem)m_ToolStripComboBoxChannels.SelectedItem;
            // The two markers map to their modes; any other value is taken as a channel name for
            // fixed-channel mode.
            if (String.Equals(selectedItem.Value, SelectedChannelValue, StringComparison.InvariantCultureIgnoreCase))
            {
                selection = new TableChannelSelection(TableChannelSelectionMode.SelectedChannel);
            }
            else if (String.Equals(selectedItem.Value, AllChannelsValue, StringComparison.InvariantCultureIgnoreCase))
            {
                selection = new TableChannelSelection(TableChannelSelectionMode.AllChannels);
            }
            else
            {
                selection = new TableChannelSelection(TableChannelSelectionMode.FixedChannel, selectedItem.Value);
            }
            // The current selection from the status object is passed along with the new one.
            ChangeCommandTarget.TryExecuteCommand(IntegrationReportTableCommands.BuildChangeTableChannelSelectionCommand(selection, statusObject.ChannelSelection));
        }
        #endregion
    }
}
