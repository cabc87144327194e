/*
 * Lets the user choose which channels an integration report table uses: one channel (or the
 * selected-channel special case), several fixed channels, or the channels of chosen detectors. The
 * nested view model keeps the available, displayed and selected channel and detector lists, and
 * raises PropertyChanged when they change. The dialog's handler copies each change into the combo
 * box, radio buttons and checked list boxes. User edits flow the other way: a control event
 * updates the view model, then sends a change command built from its TableChannelSelection. A
 * depth counter marks when the handler is itself changing controls, so control events fired during
 * that sync are not treated as user input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    internal class IntegrationReportTableChannelDialog : IntegrationReportTablePropertiesDialog
    {
        /// <summary>
        /// The three modes match the three radio buttons; UpdateMode checks and enables exactly one
        /// button and its control per mode.
        /// </summary>
        internal enum RadioMode
        {
            SingleChannel,
            MultipleChannels,
            MultipleDetectors
        }

        internal class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// These strings are only event keys, matched in ViewModel_PropertyChanged; they need
            /// not equal the property names, e.g. SelectedFixedChannel raises "FixedChannel".
            /// </summary>
            public const string PropertySelectedFixedChannel = "FixedChannel";
            public const string PropertyAllAvailableChannels = "AllAvailableChannels";
            public const string PropertyAvailableEvaluationChannels = "AvailableEvaluationChannels";
            public const string PropertyAvailableEvaluationDetectors = "AvailableEvaluationDetectors";
            public const string PropertyDisplayedEvaluationChannels = "DisplayedEvaluationChannels";
            public const string PropertyDisplayedEvaluationDetectors = "DisplayedEvaluationDetectors";
            public const string PropertySelectedEvaluationChannels = "SelectedEvaluationChannels";
            public const string PropertySelectedEvaluationDetectors = "SelectedEvaluationDetectors";
            public const string PropertySelectedRadioMode = "SelectedRadioMode";

            private RadioMode m_SelectedRadioMode;

            public RadioMode SelectedRadioMode
            {
                get => m_SelectedRadioMode;
                set
                {
                    if (m_SelectedRadioMode != value)
                    {
                        m_SelectedRadioMode = value;

                        OnPropertyChanged(PropertySelectedRadioMode);
                    }
                }
            }
            /// <summary>
            /// Derived from SelectedRadioMode and raising no events of their own; exactly one of
            /// the three is true for any defined mode.
            /// </summary>
            public bool IsSingleChannelChecked => SelectedRadioMode == RadioMode.SingleChannel;
            public bool IsMultipleChannelsChecked => SelectedRadioMode == RadioMode.MultipleChannels;
            public bool IsDetectorsChecked => SelectedRadioMode == RadioMode.MultipleDetectors;

            public IEnumerable<string> AllAvailableChannels
            {
                get => m_AllAvailableChannels;
                set => RaiseEventIfChanged(ref m_AllAvailableChannels, value, PropertyAllAvailableChannels);
            }

            public IEnumerable<string> AvailableEvaluationChannels
            {
                get => m_AvailableEvaluationChannels;
                set
                {
                    // The displayed list is recomputed only when the available list really
                    // changed, as judged by the order-sensitive, case-insensitive comparison in
                    // RaiseEventIfChanged.
                    if (RaiseEventIfChanged(ref m_AvailableEvaluationChannels, value, PropertyAvailableEvaluationChannels))
                    {
                        // We update the DisplayedEvaluationChannels together with available channels here,
                        // to avoid an intermediate wrong state. It seems to cause severe problems if the DisplayedEvaluationChannels didn't
                        // contain one of the selected channels.
                        DisplayedEvaluationChannels = SortedUnion(m_AvailableEvaluationChannels, m_SelectedEvaluationChannels);
                    }
                }
            }

            /// <summary>
            /// Only recomputed inside this class, always as the sorted union of available and
            /// selected channels, so a selected channel that is no longer available still gets a
            /// row in the list box.
            /// </summary>
            public IEnumerable<string> DisplayedEvaluationChannels
            {
                get => m_DisplayedEvaluationChannels;
                private set => RaiseEventIfChanged(ref m_DisplayedEvaluationChannels, value, PropertyDisplayedEvaluationChannels);
            }

            public IEnumerable<string> SelectedEvaluationChannels
            {
                get => m_SelectedEvaluationChannels;
                set
                {
                    // ToList keeps the caller's instance when it is already a List<string>, and
                    // copies arrays and other sequences.
                    var newList = ToList(value);

                    if (!AreEqual(m_SelectedEvaluationChannels, newList))
                    {
                        // The field is set before DisplayedEvaluationChannels is recomputed, so
                        // the Displayed handler already sees the new selection when it rechecks
                        // items. The Selected event then follows, after the list is rebuilt.
                        m_SelectedEvaluationChannels = newList;

                        DisplayedEvaluationChannels = SortedUnion(m_AvailableEvaluationChannels, m_SelectedEvaluationChannels);

                        OnPropertyChanged(PropertySelectedEvaluationChannels);
                    }
                }
            }

            public IEnumerable<string> AvailableEvaluationDetectors
            {
                get => m_AvailableEvaluationDetectors;
                set
                {
                    // Same pattern as the channels: the displayed detectors are the sorted union
                    // of available and selected detectors, recomputed only on a real change.
                    if (RaiseEventIfChanged(ref m_AvailableEvaluationDetectors, value, PropertyAvailableEvaluationDetectors))
                    {
                        DisplayedEvaluationDetectors = SortedUnion(m_AvailableEvaluationDetectors, m_SelectedEvaluationDetectors);
                    }
                }
            }

            public IEnumerable<string> DisplayedEvaluationDetectors
            {
                get => m_DisplayedEvaluationDetectors;
                private set => RaiseEventIfChanged(ref m_DisplayedEvaluationDetectors, value, PropertyDisplayedEvaluationDetectors);
            }

            public IEnumerable<string> SelectedEvaluationDetectors
            {
                get => m_SelectedEvaluationDetectors;
                set
                {
                    var newList = ToList(value);

                    if (!AreEqual(m_SelectedEvaluationDetectors, newList))
                    {
                        m_SelectedEvaluationDetectors = newList;

                        DisplayedEvaluationDetectors = SortedUnion(m_AvailableEvaluationDetectors, m_SelectedEvaluationDetectors);

                        OnPropertyChanged(PropertySelectedEvaluationDetectors);
                    }
                }
            }

            public string SelectedFixedChannel
            {
                get => m_SelectedFixedChannel;
                set
                {
                    // Uses ordinal string inequality, so "UV_1" to "uv_1" counts as a change here,
                    // unlike the case-insensitive list comparisons.
                    if (m_SelectedFixedChannel != value)
                    {
                        m_SelectedFixedChannel = value;

                        OnPropertyChanged(PropertySelectedFixedChannel);
                    }
                }
            }

            /// <summary>
            /// Converts between the dialog state and the stored table selection, and is used both
            /// to load properties and to build the command sent on user edits.
            /// </summary>
            public TableChannelSelection TableChannelSelection
            {
                get
                {
                    switch (SelectedRadioMode)
                    {
                        case IntegrationReportTableChannelDialog.RadioMode.SingleChannel:

                            // An empty fixed channel stands for the special combo entry whose
                            // value is string.Empty (see GetSingleChannelSpecialCases), so it maps
                            // to SelectedChannel mode with no channel names.
                            return string.IsNullOrEmpty(SelectedFixedChannel) ? new TableChannelSelection(TableChannelSelectionMode.SelectedChannel, new string[0])
                                                                              : new TableChannelSelection(SelectedFixedChannel);

                        case IntegrationReportTableChannelDialog.RadioMode.MultipleChannels:
                            return new TableChannelSelection(TableChannelSelectionMode.MultipleFixedChannels, SelectedEvaluationChannels.ToArray());

                        case IntegrationReportTableChannelDialog.RadioMode.MultipleDetectors:
                            return new TableChannelSelection(TableChannelSelectionMode.ChannelsOfDetectors, SelectedEvaluationDetectors.ToArray());

                        default:
                            throw EnumHelper.NotSupportedEnumerationValueException(SelectedRadioMode);
                    }
                }
                set
                {
                    // Only the data of the incoming mode is written; the other modes' selections
                    // keep their earlier values, so the getter still returns them if the user
                    // switches back. Each case writes the data before the radio mode, so the list
                    // boxes are updated before UpdateMode enables them.
                    switch (value.Mode)
                    {
                        case TableChannelSelectionMode.SelectedChannel:
                            SelectedFixedChannel = string.Empty;
                            SelectedRadioMode = IntegrationReportTableChannelDialog.RadioMode.SingleChannel;
                            break;
                        case TableChannelSelectionMode.FixedChannel:
                            SelectedFixedChannel = value.FixedChannel;
                            SelectedRadioMode = IntegrationReportTableChannelDialog.RadioMode.SingleChannel;
                            break;
                        case TableChannelSelectionMode.MultipleFixedChannels:
                            SelectedEvaluationChannels = value.FixedChannels;
                            SelectedRadioMode = IntegrationReportTableChannelDialog.RadioMode.MultipleChannels;
                            break;
                        case TableChannelSelectionMode.ChannelsOfDetectors:
                            SelectedEvaluationDetectors = value.Detectors;
                            SelectedRadioMode = IntegrationReportTableChannelDialog.RadioMode.MultipleDetectors;
                            break;
                        default: // Should never happen
                            SelectedFixedChannel = string.Empty;
                            SelectedRadioMode = IntegrationReportTableChannelDialog.RadioMode.SingleChannel;
                            break;
                    }
                }
            }

            public void LoadChannelsAndDetectors(IChannelProvider channelProvider)
            {
                // Case-insensitive sets drop duplicates and keep the first spelling, e.g. "UV_1"
                // then "uv_1" yields one entry "UV_1". Several evaluation channels of one detector
                // give one detector entry.
                var allChannels = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                var evaluationChannels = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                var evaluationDetectors = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

                foreach (ChannelInfo channel in channelProvider.GetAvailableChannels())
                {
                    allChannels.Add(channel.Name);

                    if (channel.IsEvaluationChannel)
                    {
                        evaluationChannels.Add(channel.Name);
                        evaluationDetectors.Add(channel.DetectorDevice);
                    }
                }

                // Each HashSet is copied into a list by ToList. The events for all channels,
                // evaluation channels and detectors then fire only where the content or order
                // differs from the current list.
                AllAvailableChannels = allChannels;
                AvailableEvaluationChannels = evaluationChannels;
                AvailableEvaluationDetectors = evaluationDetectors;
            }

            /// <summary>
            /// Raises events even when nothing changed, so the controls are refreshed after a
            /// reload. The two Displayed handlers repopulate the lists and recheck them against the
            /// current available lists, so the Available events need not be raised here.
            /// </summary>
            public void ForceUpdate()
            {
                OnPropertyChanged(PropertySelectedFixedChannel);
                OnPropertyChanged(PropertyDisplayedEvaluationChannels);
                OnPropertyChanged(PropertySelectedEvaluationChannels);
                OnPropertyChanged(PropertyDisplayedEvaluationDetectors);
                OnPropertyChanged(PropertySelectedEvaluationDetectors);
                OnPropertyChanged(PropertyAllAvailableChannels);
                OnPropertyChanged(PropertySelectedRadioMode);
            }

            public void LoadProperties(IntegrationReportTableProperties properties)
            {
                // A null properties object leaves the current selection and radio mode unchanged.
                if (properties != null)
                {
                    TableChannelSelection = properties.ChannelSelection;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            /// <summary>
            /// Returns the same instance for a List&lt;string&gt;, so the stored field may share
            /// that list with the caller; other sequences are copied.
            /// </summary>
            public static List<string> ToList(IEnumerable<string> enumerable)
                => enumerable as List<string> ?? enumerable.ToList();

            /// <summary>
            /// Replaces the field and raises the event only on a real change, and returns true so
            /// callers can update dependent lists. The comparison is order-sensitive but ignores
            /// case: ["A","B"] to ["B","A"] is a change, ["uv"] to ["UV"] is not, and in that case
            /// the old list and its spelling stay.
            /// </summary>
            private bool RaiseEventIfChanged(ref List<string> oldList, IEnumerable<string> newEnumerable, string propertyName)
            {
                var newList = ToList(newEnumerable);

                var isChanged = AreEqual(oldList, newList) == false;

                if (isChanged)
                {
                    oldList = newList;

                    OnPropertyChanged(propertyName);
                }

                return isChanged;
            }

            internal static bool AreEqual(List<string> first, List<string> other)
                => first.SequenceEqual(other, StringComparer.InvariantCultureIgnoreCase);

            /// <summary>
            /// The union keeps the first spelling it meets, and a is read before b.
            /// a=["UV_2","UV_10"] and b=["uv_2","MS"] give ["UV_2","UV_10","MS"] before sorting.
            /// The result is then sorted in natural order (digit runs as numbers).
            /// </summary>
            public static List<string> SortedUnion(List<string> a, List<string> b)
            {
                // Union also removes duplicates within a single list, e.g. a=["UV","uv"] and b=[]
                // give ["UV"].
                var result = a.Union(b, StringComparer.InvariantCultureIgnoreCase).ToList();

                result.Sort((x, y) => x.NaturalCompare(y));

                return result;
            }

            List<string> m_AllAvailableChannels = new List<string>();
            List<string> m_AvailableEvaluationChannels = new List<string>();
            List<string> m_AvailableEvaluationDetectors = new List<string>();
            List<string> m_DisplayedEvaluationChannels = new List<string>();
            List<string> m_DisplayedEvaluationDetectors = new List<string>();
            List<string> m_SelectedEvaluationDetectors = new List<string>();
            List<string> m_SelectedEvaluationChannels = new List<string>();
            string m_SelectedFixedChannel = string.Empty;
        }

        readonly ViewModel m_ViewModel = new ViewModel();
        IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Incremented while ViewModel_PropertyChanged runs. Nonzero means a control change came
        /// from code, not from the user.
        /// </summary>
        int m_ViewModelPropertyChangedDepth = 0;

        public IntegrationReportTableChannelDialog()
        {
            InitializeComponent();

            m_ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // CheckItems sets image index 0 on items missing from the available list and -1 on the
            // others; this adds the NotAvailable image to each list box for that use.
            m_ChannelListBox.ImageList.Images.Add(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.NotAvailable);
            m_DetectorListBox.ImageList.Images.Add(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.NotAvailable);

            BindingContext = new BindingContext();
        }

        public bool IsUserInteraction => m_ViewModelPropertyChangedDepth == 0;

        IDataPresentationEnvironment Environment
        {
            get => m_Environment;
            // The handler is detached from the old context before the new one is stored, so sample
            // changes of a replaced environment no longer reload the lists, and reassigning the
            // same environment does not attach it twice.
            set
            {
                if (m_Environment != null)
                {
                    m_Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                }

                m_Environment = value;

                if (m_Environment != null)
                {
                    m_Environment.Context.OnSampleChanged += Context_OnSampleChanged;
                }
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The counter goes up at the start and down in finally, so an exception in a handler
            // cannot leave it above zero and silence all later user input. Setting Checked,
            // TextValue or item check states below raises control events that must see this
            // nonzero count.
            try
            {
                m_ViewModelPropertyChangedDepth++;

                switch (e.PropertyName)
                {
                    case ViewModel.PropertyAllAvailableChannels:
                        this.comboBoxFixedChannel.PopulateWithChannels(GetSingleChannelSpecialCases(), m_ViewModel.AllAvailableChannels);

                        break;
                    case ViewModel.PropertyAvailableEvaluationChannels:
                        CheckChannelItems(m_ChannelListBox, m_ViewModel.SelectedEvaluationChannels, m_ViewModel.AvailableEvaluationChannels);
                        break;
                    case ViewModel.PropertyDisplayedEvaluationChannels:
                        // Clearing and refilling the list loses check states and images, so the
                        // items are checked again right after.
                        PopulateListView(m_ChannelListBox, m_ViewModel.DisplayedEvaluationChannels);

                        CheckChannelItems(m_ChannelListBox, m_ViewModel.SelectedEvaluationChannels, m_ViewModel.AvailableEvaluationChannels);

                        break;
                    case ViewModel.PropertyAvailableEvaluationDetectors:
                        CheckDetectorItems(m_DetectorListBox, m_ViewModel.SelectedEvaluationDetectors, m_ViewModel.AvailableEvaluationDetectors);
                        break;
                    case ViewModel.PropertyDisplayedEvaluationDetectors:
                        PopulateListView(m_DetectorListBox, m_ViewModel.DisplayedEvaluationDetectors);

                        CheckDetectorItems(m_DetectorListBox, m_ViewModel.SelectedEvaluationDetectors, m_ViewModel.AvailableEvaluationDetectors);
                        break;
                    case ViewModel.PropertySelectedRadioMode:
                        UpdateMode();

                        break;
                    case ViewModel.PropertySelectedEvaluationChannels:
                        CheckChannelItems(m_ChannelListBox, m_ViewModel.SelectedEvaluationChannels, m_ViewModel.AvailableEvaluationChannels);
                        break;
                    case ViewModel.PropertySelectedEvaluationDetectors:
                        CheckDetectorItems(m_DetectorListBox, m_ViewModel.SelectedEvaluationDetectors, m_ViewModel.AvailableEvaluationDetectors);
                        break;
                    case ViewModel.PropertySelectedFixedChannel:
                        this.comboBoxFixedChannel.TextValue = m_ViewModel.SelectedFixedChannel;
                        break;
                }
            }
            finally
            {
                m_ViewModelPropertyChangedDepth--;
            }
        }

        private IEnumerable<SpecialCaseComboBox.SpecialCase> GetSingleChannelSpecialCases()
        {
            // The single special combo entry; its value string.Empty is what the
            // TableChannelSelection getter maps to SelectedChannel mode.
            yield return new SpecialCaseComboBox.SpecialCase(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CHANNEL_SELECTION_DISPLAY_NAME_SELECTED_CHANNEL,
                                                    string.Empty);
        }

        private void UpdateMode()
        {
            // Each radio button is checked and its control enabled only for its own mode. The
            // CheckChanged events this raises run while the depth counter is nonzero, so they do
            // not send commands.
            this.m_SingleChannelRadioButton.Checked = m_ViewModel.IsSingleChannelChecked;
            this.comboBoxFixedChannel.Enabled = m_ViewModel.IsSingleChannelChecked;

            var isChannelSelection = m_ViewModel.IsMultipleChannelsChecked;
            this.m_MultipleChannelsRadioButton.Checked = isChannelSelection;
            this.m_ChannelListBox.Enabled = isChannelSelection;

            var isDetectorSelection = m_ViewModel.IsDetectorsChecked;
            m_DetectorRadioButton.Checked = isDetectorSelection;
            this.m_DetectorListBox.Enabled = isDetectorSelection;
        }

        void PopulateListView(Mivotor.Common.Controls.CheckedListBox listBox, IEnumerable<string> newItemLabels)
        {
            listBox.Items.Clear();

            foreach (var item in newItemLabels)
            {
                // Null or empty names get no row. Channel rows show localized names, which
                // CheckChannelItems turns back into invariant names for matching.
                if (string.IsNullOrEmpty(item) == false)
                {
                    listBox.Items.Add(new CheckedListBoxItem(ProcessingMethodUtilities.TryGetChannelLocalizedName(item)));
                }
            }
        }

        protected override void OnCommandTargetChanged()
        {
            // Order matters: the environment comes first so sample changes are followed, then the
            // available lists, then the stored selection, and finally ForceUpdate pushes every
            // value to the controls.
            Environment = TryGetEnvironment();

            m_ViewModel.LoadChannelsAndDetectors(GetChannelProvider());

            m_ViewModel.LoadProperties(this.TableProperties);

            m_ViewModel.ForceUpdate();
        }

        private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // Only the available lists are reloaded; selections stay, and selected entries that
            // are no longer available remain displayed with the NotAvailable image.
            m_ViewModel.LoadChannelsAndDetectors(GetChannelProvider());
        }

        private IChannelProvider GetChannelProvider()
        {
            // Falls back to a NullChannelProvider, so LoadChannelsAndDetectors is given a provider
            // object even without a "ChannelProvider" status object.
            return this.ChangeCommandTarget.QueryStatusObject<IChannelProvider>("ChannelProvider") ?? new NullChannelProvider();
        }

        protected override void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.CommandTarget_StatusChanged(sender, e);

            // A "TableProperties" change reloads only the selection; "CommandTargetListChanged"
            // reloads the environment, the available lists and the selection.
            if (e.StatusId == "TableProperties")
            {
                m_ViewModel.LoadProperties(TableProperties);
            }
            else if (e.StatusId == "CommandTargetListChanged")
            {
                OnCommandTargetChanged();
            }
        }

        void CheckDetectorItems(Mivotor.Common.Controls.CheckedListBox checkedListBox, IEnumerable<string> checkedItems, IEnumerable<string> availableItems)
        {
            // Detector rows show the detector name unchanged, so no conversion is needed for
            // matching.
            CheckItems(checkedListBox, checkedItems, availableItems, str => str);
        }

        void CheckChannelItems(Mivotor.Common.Controls.CheckedListBox checkedListBox, IEnumerable<string> checkedItems, IEnumerable<string> availableItems)
        {
            CheckItems(checkedListBox, checkedItems, availableItems, ProcessingMethodUtilities.TryGetChannelInvariantName);
        }


        /// <summary>
        /// For each row, the shown text is converted to its invariant form and matched, ignoring
        /// case, against the selected and available lists. Example: selected ["UV_3"] and available
        /// ["UV_1"] display ["UV_1","UV_3"]; UV_3 is checked with image 0, UV_1 is unchecked with
        /// no image.
        /// </summary>
        void CheckItems(Mivotor.Common.Controls.CheckedListBox checkedListBox, IEnumerable<string> checkedItems, IEnumerable<string> availableItems, Func<string, string> convertToInvariantText)
        {
            var items = checkedListBox.Items;


            for (int i = 0; i < items.Count; i++)
            {
                var localizedText = items[i].Text;

                var invariantText = convertToInvariantText(localizedText);

                items[i].IsChecked = checkedItems.Any((c) => string.Equals(c, invariantText, StringComparison.CurrentCultureIgnoreCase));

                var channelIsAvailable = availableItems.Any((c) => string.Equals(c, invariantText, StringComparison.CurrentCultureIgnoreCase));

                (items[i] as CheckedListBoxItem).ImageIndex = channelIsAvailable ? -1 : 0;
            }

            // Forces a repaint so the new check states and images are shown.
            checkedListBox.Invalidate();
        }

        void SendChangeTableChannelSelectionCommand()
        {
            // Commands are sent only for user edits and only while table properties exist; the
            // selection is read from the view model after the caller has updated it.
            if (IsUserInteraction)
            {
                var properties = this.TableProperties;

                if (properties != null)
                {
                    TryExecuteCommand(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration.IntegrationReportTableCommands.BuildChangeTableChannelSelectionCommand(m_ViewModel.TableChannelSelection, properties));
                }
            }
        }

        private void comboBoxFixedChannel_ValueChangeCommitted(object sender, EventArgs e)
        {
            if (IsUserInteraction)
            {
                // The combo text is wrapped in a selection and passed through the view model
                // setter, which sets the fixed channel and radio mode from that selection's mode.
                m_ViewModel.TableChannelSelection = new TableChannelSelection(comboBoxFixedChannel.TextValue);
                SendChangeTableChannelSelectionCommand();
            }
        }

        private void SingleChannelRadioButton_CheckChanged(object sender, EventArgs e)
        {
            OnRadioButtonCheckedChanged(this.m_SingleChannelRadioButton, RadioMode.SingleChannel);
        }

        void MultipleChannelsRadioButton_CheckChanged(object sender, EventArgs e)
        {
            OnRadioButtonCheckedChanged(this.m_MultipleChannelsRadioButton, RadioMode.MultipleChannels);
        }

        private void DetectorRadioButton_CheckChanged(object sender, EventArgs e)
        {
            OnRadioButtonCheckedChanged(this.m_DetectorRadioButton, RadioMode.MultipleDetectors);
        }

        private void OnRadioButtonCheckedChanged(Syncfusion.Windows.Forms.Tools.RadioButtonAdv rb, RadioMode radioMode)
        {
            // CheckChanged also fires on the button being unchecked; only the newly checked button
            // sets the mode and sends a command.
            if (rb.Checked)
            {
                if (IsUserInteraction)
                {
                    m_ViewModel.SelectedRadioMode = radioMode;
                    SendChangeTableChannelSelectionCommand();
                }
            }
        }

        private void m_ChannelListBox_ItemChecked(object sender, ListBoxItemCheckedEventArgs e)
        {
            if (IsUserInteraction)
            {
                // Checking an item switches to that list's mode first. The whole selection is then
                // read back from the checked rows, with localized names converted to invariant
                // names, so the model holds the full set rather than the single toggled item.
                m_ViewModel.SelectedRadioMode = RadioMode.MultipleChannels;
                m_ViewModel.SelectedEvaluationChannels = m_ChannelListBox.Items
                                                                  .Where((item) => item.IsChecked)
                                                                  .Select((item) => ProcessingMethodUtilities.TryGetChannelInvariantName(item.Text)).ToArray();

                SendChangeTableChannelSelectionCommand();
            }
        }

        private void m_DetectorListBox_ItemChecked(object sender, ListBoxItemCheckedEventArgs e)
        {
            if (IsUserInteraction)
            {
                m_ViewModel.SelectedRadioMode = RadioMode.MultipleDetectors;
                // Detector rows need no name conversion; their text is stored as is.
                m_ViewModel.SelectedEvaluationDetectors = m_DetectorListBox.Items
                                                                  .Where((item) => item.IsChecked)
                                                                  .Select((item) => item.Text).ToArray();

                SendChangeTableChannelSelectionCommand();
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration.IntegrationReportTableChannelDialog));
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_DescriptionLabel = new System.Windows.Forms.Label();
            this.m_DetectorListBox = new Mivotor.Common.Controls.CheckedListBox();
            this.m_ChannelListBox = new Mivotor.Common.Controls.CheckedListBox();
            this.m_DetectorRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_MultipleChannelsRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.comboBoxFixedChannel = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_SingleChannelRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_ChannelsLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_DetectorRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MultipleChannelsRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxFixedChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SingleChannelRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.m_DescriptionLabel);
            this.formBackgroundPanel1.Controls.Add(this.m_DetectorListBox);
            this.formBackgroundPanel1.Controls.Add(this.m_ChannelListBox);
            this.formBackgroundPanel1.Controls.Add(this.m_DetectorRadioButton);
            this.formBackgroundPanel1.Controls.Add(this.m_MultipleChannelsRadioButton);
            this.formBackgroundPanel1.Controls.Add(this.comboBoxFixedChannel);
            this.formBackgroundPanel1.Controls.Add(this.m_SingleChannelRadioButton);
            this.formBackgroundPanel1.Controls.Add(this.m_ChannelsLabel);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Unknown;
            // 
            // m_DescriptionLabel
            // 
            resources.ApplyResources(this.m_DescriptionLabel, "m_DescriptionLabel");
            this.m_DescriptionLabel.Name = "m_DescriptionLabel";
            // 
            // m_DetectorListBox
            // 
            resources.ApplyResources(this.m_DetectorListBox, "m_DetectorListBox");
            this.m_DetectorListBox.BackColor = System.Drawing.Color.White;
            this.m_DetectorListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_DetectorListBox.HighlightColor = System.Drawing.SystemColors.Highlight;
            this.m_DetectorListBox.HighlightTextColor = System.Drawing.Color.White;
            this.m_DetectorListBox.Name = "m_DetectorListBox";
            this.m_DetectorListBox.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_DetectorListBox.ToolTipOnSelectedIndexOnly = false;
            this.m_DetectorListBox.ItemChecked += new System.EventHandler<Mivotor.Common.Controls.ListBoxItemCheckedEventArgs>(this.m_DetectorListBox_ItemChecked);
            // 
            // m_ChannelListBox
            // 
            resources.ApplyResources(this.m_ChannelListBox, "m_ChannelListBox");
            this.m_ChannelListBox.BackColor = System.Drawing.Color.White;
            this.m_ChannelListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_ChannelListBox.HighlightColor = System.Drawing.SystemColors.Highlight;
            this.m_ChannelListBox.HighlightTextColor = System.Drawing.Color.White;
            this.m_ChannelListBox.Name = "m_ChannelListBox";
            this.m_ChannelListBox.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_ChannelListBox.ToolTipOnSelectedIndexOnly = false;
            this.m_ChannelListBox.ItemChecked += new System.EventHandler<Mivotor.Common.Controls.ListBoxItemCheckedEventArgs>(this.m_ChannelListBox_ItemChecked);
            // 
            // m_DetectorRadioButton
            // 
            resources.ApplyResources(this.m_DetectorRadioButton, "m_DetectorRadioButton");
            this.m_DetectorRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.m_DetectorRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_DetectorRadioButton.Name = "m_DetectorRadioButton";
            this.m_DetectorRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Unknown;
            this.m_DetectorRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_DetectorRadioButton.ThemesEnabled = false;
            this.m_DetectorRadioButton.CheckChanged += new System.EventHandler(this.DetectorRadioButton_CheckChanged);
            // 
            // m_MultipleChannelsRadioButton
            // 
            resources.ApplyResources(this.m_MultipleChannelsRadioButton, "m_MultipleChannelsRadioButton");
            this.m_MultipleChannelsRadioButton.BackColor = System.Drawing.Color.Transparent;
            this.m_MultipleChannelsRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_MultipleChannelsRadioButton.Name = "m_MultipleChannelsRadioButton";
            this.m_MultipleChannelsRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Unknown;
            this.m_MultipleChannelsRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_MultipleChannelsRadioButton.ThemesEnabled = false;
            this.m_MultipleChannelsRadioButton.CheckChanged += new System.EventHandler(this.MultipleChannelsRadioButton_CheckChanged);
            // 
            // comboBoxFixedChannel
            // 
            resources.ApplyResources(this.comboBoxFixedChannel, "comboBoxFixedChannel");
            this.comboBoxFixedChannel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.comboBoxFixedChannel.Name = "comboBoxFixedChannel";
            this.comboBoxFixedChannel.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Unknown;
            this.comboBoxFixedChannel.Style = Syncfusion.Windows.Forms.VisualStyle.Professional;
            this.comboBoxFixedChannel.TextValue = null;
            this.comboBoxFixedChannel.TrimLeadingWhitespace = true;
            this.comboBoxFixedChannel.TrimTrailingWhitespace = true;
            this.comboBoxFixedChannel.ValueChangeCommitted += new System.EventHandler(this.comboBoxFixedChannel_ValueChangeCommitted);
            // 
            // m_SingleChannelRadioButton
            // 
            this.m_SingleChannelRadioButton.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_SingleChannelRadioButton, "m_SingleChannelRadioButton");
            this.m_SingleChannelRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_SingleChannelRadioButton.Name = "m_SingleChannelRadioButton";
            this.m_SingleChannelRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Unknown;
            this.m_SingleChannelRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_SingleChannelRadioButton.ThemesEnabled = false;
            this.m_SingleChannelRadioButton.CheckChanged += new System.EventHandler(this.SingleChannelRadioButton_CheckChanged);
            // 
            // m_ChannelsLabel
            // 
            this.m_ChannelsLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_ChannelsLabel, "m_ChannelsLabel");
            this.m_ChannelsLabel.Name = "m_ChannelsLabel";
            // 
            // IntegrationReportTableChannelDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "IntegrationReportTableChannelDialog";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_DetectorRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MultipleChannelsRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxFixedChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SingleChannelRadioButton)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private FormBackgroundPanel formBackgroundPanel1;
        private System.Windows.Forms.Label m_ChannelsLabel;
        private SpecialCaseComboBox comboBoxFixedChannel;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_DetectorRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_MultipleChannelsRadioButton;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_SingleChannelRadioButton;
        private Mivotor.Common.Controls.CheckedListBox m_ChannelListBox;
        private Mivotor.Common.Controls.CheckedListBox m_DetectorListBox;
        private System.Windows.Forms.Label m_DescriptionLabel;
    }
}
