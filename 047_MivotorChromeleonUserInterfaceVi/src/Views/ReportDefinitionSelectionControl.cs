/*
 * Lets the user pick a report definition and a channel for a set of injections, and raises one
 * event per combo box when the user changes it. Initialize fills both lists from each injection's
 * parent sequence, plus a batch injection query when the collection is of that type, and
 * preselects the preferred entry. It sets m_Initializing while doing so, so code-driven changes do
 * not raise the public events. OnSelectedIndexChanged records each combo's last index, which the
 * BindingContextChanged handlers restore. In multiple-sequence mode both lists start with a
 * default entry and are disabled, and the getters report that entry as null. The browse button
 * adds a definition picked in an object picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views {
    public partial class ReportDefinitionSelectionControl : UserControl {

        public event EventHandler ReportDefinitionSelectionChanged;
        public event EventHandler ChannelSelectionChanged;

        /// <summary>
        /// Kept for the browse button, which does nothing while this is null or empty.
        /// </summary>
        private IEnumerable<IInjection> m_InjectionCollection;
        /// <summary>
        /// Static, so every instance of the control shares the last picked URI as the picker's
        /// starting location.
        /// </summary>
        private static Uri m_PreviousSelectedUri;
        /// <summary>
        /// Last index seen in OnSelectedIndexChanged. It is put back when the binding context
        /// changes.
        /// </summary>
        private int m_SelectedReportIndex;
        private int m_SelectedChannelIndex;
        /// <summary>
        /// While true, OnSelectedIndexChanged still records indices but raises no events.
        /// </summary>
        private bool m_Initializing;

        public ReportDefinitionSelectionControl() {
            InitializeComponent();
            comboBoxReportDefinition.BindingContextChanged += OnReportBindingContextChanged;
            comboBoxChannel.BindingContextChanged += OnChannelBindingContextChanged;

            //default showing separator line
            ShowSeparatorLine = true;
        }

        private void OnReportBindingContextChanged(object sender, EventArgs e) {
            // Guarded so that restoring the index raises no ReportDefinitionSelectionChanged. The
            // channel handler below has no such guard.
            m_Initializing = true;
            if (comboBoxReportDefinition.Items.Count > 0) {
                comboBoxReportDefinition.SelectedIndex = m_SelectedReportIndex;
            }

            m_Initializing = false;

        }

        private void OnChannelBindingContextChanged(object sender, EventArgs e) {
            if (comboBoxChannel.Items.Count > 0) {
                comboBoxChannel.SelectedIndex = m_SelectedChannelIndex;
            }
        }

        public IReportDefinition SelectedReportDefinition {
            get {
                ReportDefinitionWrapper reportWrapper =
                    comboBoxReportDefinition.SelectedItem as ReportDefinitionWrapper;
                if (reportWrapper == null) { return null; }
                // The default entry holds no definition, and callers see it as "no specific
                // definition".
                if (reportWrapper.m_DisplayName.
                        Equals(Resources.DefaultReportDefinition)) { return null; }
                return reportWrapper.m_ReportDefinition;
            }
            set {
                // Initializing status is used to prevent the changed event 
                // fire when changed by code    
                m_Initializing = true;
                // A null value selects the default entry. Any other value is matched by reference.
                // If nothing matches, the current selection stays as it was.
                foreach (ReportDefinitionWrapper reportWrapper
                                                in comboBoxReportDefinition.Items) {
                    if ((value == null &&
                            reportWrapper.m_DisplayName.
                                Equals(Resources.DefaultReportDefinition)) ||
                                (reportWrapper.m_ReportDefinition == value)) {
                        comboBoxReportDefinition.SelectedItem = reportWrapper;
                        break;
                    }
                }
                m_Initializing = false;
            }
        }

        public bool IsReportSelected {
            get {
                // Also true when the default entry is selected, even though
                // SelectedReportDefinition then returns null.
                return (comboBoxReportDefinition.SelectedItem == null) ? false : true;
            }
        }

        public string SelectedChannel {
            get {
                string selectedChannel = comboBoxChannel.SelectedItem as string;
                // The combo shows localized names, so the chosen text is mapped back to its
                // invariant name.
                if (selectedChannel == Resources.DefaultChannel) { return null; }
                return ChannelHelper.TryGetChannelInvariantName(selectedChannel);
            }
            set {
                // Unlike the report definition setter, this one does not set m_Initializing.
                if (value == null) {
                    comboBoxChannel.SelectedItem = Resources.DefaultChannel;
                } else {
                    comboBoxChannel.SelectedItem = ChannelHelper.TryGetChannelLocalizedName(value);
                }
            }
        }

        public bool ShowSeparatorLine {
            get {
                return this.separatorLineRDFAndChannel.Visible;
            }
            set {
                this.separatorLineRDFAndChannel.Visible = value;
            }
        }

        public void Initialize(IEnumerable<IInjection> injectionCollection) {
            // Single-sequence mode: both lists are enabled and the preferred entries are
            // preselected.
            Initialize(injectionCollection, false);
        }

        public void Initialize(IEnumerable<IInjection> injectionCollection,
                                                       bool isMultipleSequences) {
            m_InjectionCollection = injectionCollection;
            // Mark as initializing
            m_Initializing = true;
            // Both lists are refilled under one initializing span, so neither refill raises an
            // event.
            FillReportDefinitionList(injectionCollection, isMultipleSequences);
            FillChannelList(injectionCollection, isMultipleSequences);
            m_Initializing = false;
        }

        public void ClearSelection() {
            // Guarded so that clearing the selection raises no ReportDefinitionSelectionChanged.
            m_Initializing = true;
            // Clear the selected report definition item; Selected item will be changed to
            // default report definition after the printer layout is reinitialized for new injections
            comboBoxReportDefinition.SelectedItem = null;
            m_Initializing = false;
        }

        public void ShowReportError(string error) {
            // A null or empty message removes every error the provider shows.
            if (!string.IsNullOrEmpty(error)) {
                errorProvider.SetError(buttonBrowse, error);
            } else {
                errorProvider.Clear();
            }
        }

        private void FillReportDefinitionList(IEnumerable<IInjection> injectionCollection,
                                                                     bool isMultipleSequences) {
            // In multiple-sequence mode the default entry goes in at index 0 and selectedIndex
            // stays 0, so the default is what gets selected.
            comboBoxReportDefinition.Items.Clear();
            comboBoxReportDefinition.Enabled = !isMultipleSequences;
            buttonBrowse.Enabled = !isMultipleSequences;
            int selectedIndex = 0;
            if (isMultipleSequences) {
                ReportDefinitionWrapper item = new ReportDefinitionWrapper();
                item.m_DisplayName = Resources.DefaultReportDefinition;
                comboBoxReportDefinition.Items.Add(item);
            }
            foreach (IInjection injection in injectionCollection) {
                // Injections whose parent is not a sequence contribute no definitions.
                ISequence sequence = injection.Parent as ISequence;
                if (sequence != null) {
                    foreach (IReportDefinition reportDefinition in sequence.ReportDefinitions) {
                        // Injections of the same sequence add each definition only once, because
                        // AddReportDefinition deduplicates by reference. A definition whose parent
                        // is not this sequence is shown by its URI.
                        int index = AddReportDefinition(comboBoxReportDefinition,
                            reportDefinition, (reportDefinition.Parent != sequence));
                        if (!isMultipleSequences
                            && sequence.PreferredReportDefinitionName == reportDefinition.Name) {
                            selectedIndex = index;
                        }
                    }
                    IReportDefinition reportDefinition2 = sequence.PreferredReportDefinition;
                    // The preferred definition is shown only if the user has access to it. It also
                    // overrides the name match. If it is A and already listed, the existing index
                    // 0 becomes the selection.
                    if (reportDefinition2 != null && AccessCheck.HasAccess(reportDefinition2)) {
                        int index = AddReportDefinition(comboBoxReportDefinition,
                            reportDefinition2, (reportDefinition2.Parent != sequence));
                        if (!isMultipleSequences) {
                            selectedIndex = index;
                        }
                    }
                }
            }
            BatchReporting.BatchReportInjectionCollection batchReportInjectionCollection =
                injectionCollection as BatchReporting.BatchReportInjectionCollection;
            if (batchReportInjectionCollection != null
                && batchReportInjectionCollection.InjectionQuery != null) {
                foreach (IReportDefinition reportDefinition in batchReportInjectionCollection.InjectionQuery.ReportDefinitions) {
                    int index = AddReportDefinition(comboBoxReportDefinition,
                        reportDefinition, (reportDefinition.Parent != batchReportInjectionCollection.InjectionQuery));
                    if (!isMultipleSequences
                        && batchReportInjectionCollection.InjectionQuery.PreferredReportDefinitionName == reportDefinition.Name) {
                        selectedIndex = index;
                    }
                }
                IReportDefinition reportDefinition2 = batchReportInjectionCollection.InjectionQuery.PreferredReportDefinition;
                if (reportDefinition2 != null && AccessCheck.HasAccess(reportDefinition2)) {
                    selectedIndex = AddReportDefinition(comboBoxReportDefinition,
                    reportDefinition2, (reportDefinition2.Parent != batchReportInjectionCollection.InjectionQuery));
                }
            }
            // Guards the indexer when no definitions were found. selectedIndex is then still 0.
            if (comboBoxReportDefinition.Items.Count > 0) {
                comboBoxReportDefinition.SelectedItem = comboBoxReportDefinition.Items[selectedIndex];
            }
        }

        private static int AddReportDefinition(ComboBoxAdv comboBox, IReportDefinition reportDefinition,
                                                                   bool isExternal) {
            // Reference comparison. Re-adding a listed definition returns its current index
            // instead of a new one.
            foreach (ReportDefinitionWrapper item in comboBox.Items) {
                if (item.m_ReportDefinition == reportDefinition) {
                    return comboBox.Items.IndexOf(item);
                }
            }
            var wrapper = new ReportDefinitionWrapper();
            if (isExternal) {
                // The escaped URI is unescaped for display, so "%20" in the path shows as a space.
                wrapper.m_DisplayName = Uri.UnescapeDataString(reportDefinition.Url.AbsoluteUri);
            } else {
                wrapper.m_DisplayName = reportDefinition.Name;
            }
            wrapper.m_ReportDefinition = reportDefinition;
            // Items.Add returns the index of the new entry, which the caller may use as the
            // selection.
            return comboBox.Items.Add(wrapper);
        }

        private void FillChannelList(IEnumerable<IInjection> injectionCollection,
                                                             bool isMultipleSequences) {
            // Mirrors the report definition list: in multiple-sequence mode there is a default
            // entry at index 0, the combo is disabled, and no preselection is made.
            comboBoxChannel.Items.Clear();
            comboBoxChannel.Enabled = !isMultipleSequences;
            int selectedIndex = 0;
            if (isMultipleSequences) {
                comboBoxChannel.Items.Add(Resources.DefaultChannel);
            }
            if (injectionCollection.Any()) {
                // Safe after the Any() check. Only the first injection's preferred channel decides
                // the preselection.
                IInjection injection = injectionCollection.FirstOrDefault();
                foreach (string channelInvariantName in ChannelHelper.GetAvailableInvariantChannelNames(injectionCollection)) {
                    string channelLocalizedName = ChannelHelper.TryGetChannelLocalizedName(channelInvariantName);
                    // Deduplicated by localized name. Two invariant names that map to the same
                    // text appear once.
                    if (!comboBoxChannel.Items.Contains(channelLocalizedName)) {
                        int index = comboBoxChannel.Items.Add(channelLocalizedName);
                        // The comparison is case-insensitive against the invariant name.
                        if (!isMultipleSequences && string.Equals(channelInvariantName, injection.GetResolvedPreferredChannel(), StringComparison.OrdinalIgnoreCase)) {
                            selectedIndex = index;
                        }
                    }
                }
            }
            if (comboBoxChannel.Items.Count > 0) {
                comboBoxChannel.SelectedItem = comboBoxChannel.Items[selectedIndex];
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e) {
            // Count() enumerates the whole collection.
            if ((m_InjectionCollection == null) || (m_InjectionCollection.Count() == 0)) { return; }

            using (var dialog = new CommonControls.ObjectPicker.ObjectPickerDialog()) {
                // The first time, the picker opens at the first injection's parent. After a
                // successful pick, it opens at the last picked URI.
                if (m_PreviousSelectedUri == null) {
                    IInjection injection = m_InjectionCollection.FirstOrDefault();
                    dialog.InitialUrl = injection.Parent.Url;
                } else {
                    dialog.InitialUrl = m_PreviousSelectedUri;
                }
                dialog.AddFilter(Data.Common.ItemTypeId.ReportDefinition);
                dialog.PickMode = CommonControls.ObjectPicker.PickMode.Pick;
                dialog.PickButtonText = Resources.ObjectPicker_Select;
                dialog.Title = Resources.ObjectPicker_Select;

                // Only the first selected URL is used, even if several are returned.
                if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedUrls.Count > 0) {
                    Uri selectedUri = dialog.SelectedUrls[0];
                    IDataItem selectedDataItem;
                    // A URI that the item cache cannot resolve produces an error message, and the
                    // list is left unchanged.
                    if (Data.ItemCache.TryGetItem(selectedUri, out selectedDataItem)) {
                        IReportDefinition selectedReportDefinition = selectedDataItem as IReportDefinition;
                        //Check if item already exists in the combo box and select that item.
                        ReportDefinitionWrapper selectedItem = null;
                        foreach (ReportDefinitionWrapper comboWrapper in comboBoxReportDefinition.Items) {
                            // Compared by Url rather than by reference. The default entry, which
                            // has no definition, is skipped.
                            if (comboWrapper.m_ReportDefinition != null
                                    && comboWrapper.m_ReportDefinition.Url.Equals(
                                                            selectedReportDefinition.Url)) {
                                selectedItem = comboWrapper;
                                break;
                            }
                        }
                        if (selectedItem == null) {
                            // Display text matches how AddReportDefinition shows external
                            // definitions: the unescaped absolute URI.
                            selectedItem = new ReportDefinitionWrapper();
                            selectedItem.m_DisplayName =
                                Uri.UnescapeDataString(selectedReportDefinition.Url.AbsoluteUri);
                            selectedItem.m_ReportDefinition = selectedReportDefinition;
                            comboBoxReportDefinition.Items.Add(selectedItem);
                        }
                        // Not wrapped in m_Initializing, so this selection is not suppressed.
                        comboBoxReportDefinition.SelectedItem = selectedItem;
                        // Stored only after a pick that the cache resolved.
                        m_PreviousSelectedUri = dialog.SelectedUrls[0];
                    } else {
                        MessageBox.Show(string.Format(Resources.SelectedReportTemplateDoesNotExist, selectedUri), Resources.SelectReportTemplate_WindowTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e) {
            if (sender == comboBoxReportDefinition) {
                // This is workaround for a bug in Syncfusion grid control: the selected item is
                // reset to index 0 if the combo box control is disabled while it's in focus.
                // After enable the combo box again, the grid will still use this wrong index
                // to get the selected item
                m_SelectedReportIndex = comboBoxReportDefinition.SelectedIndex;

                if (!m_Initializing && (ReportDefinitionSelectionChanged != null)) {
                    ReportDefinitionSelectionChanged(this, e);
                }
            } else if (sender == comboBoxChannel) { 
                //  This is workaround for a bug in Syncfusion grid control: the selected item is
                // reset to index 0 if the combo box control is disabled while it's in focus.
                // After enable the combo box again, the grid will still use this wrong index
                // to get the selected item
                m_SelectedChannelIndex = comboBoxChannel.SelectedIndex;
                if (!m_Initializing && (ChannelSelectionChanged != null)) {
                    ChannelSelectionChanged(this, e);
                }

            }

        }

        #region Private class
        /// <summary>
        /// The combo displays ToString(), which is the display name. The default entry's
        /// m_ReportDefinition stays null.
        /// </summary>
        private class ReportDefinitionWrapper {
            public string m_DisplayName;
            public IReportDefinition m_ReportDefinition;
            public override string ToString() {
                return m_DisplayName;
            }
        } 
        #endregion
    }
}
