namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDetectionSettings
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
    using Mivotor.Common.LogicUtil.Commands;

    /// <summary>
    /// Control for the MsDetSettings properties.
    /// </summary>
    public partial class MsDetSettingsPropertiesControl : UserControl, IObjectWithChangeCommandTarget
    {
        #region Private Fields ******************************************************************

        /// <summary>
        /// The Environment Event Registration.
        /// </summary>
        readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;

        /// <summary>
        /// Holds the link to the change command target, will create a link as soon as an
        /// object is assigned to ChangeCommandTarget.
        /// </summary>
        ChangeCommandTargetLink m_CommandTarget;

        #endregion Private Fields ***************************************************************

        #region Public Constructors *************************************************************

        /// <summary>
        /// Constructor of the MsDetSettingsPropertiesControl.
        /// </summary>
        public MsDetSettingsPropertiesControl()
        {
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Add image at index '0'. We depend on this index when flagging items with individual settings.
            //
            m_ImageListIcons.Images.Add(Resources.MsDetection_16x16);

            // Assign the images to the comboboxes
            //
            m_ComboBoxSources.ImageList = m_ImageListIcons;
            // Both combo boxes share one image list, so image index 0 is the same icon in both.
            m_ComboBoxTraces.ImageList = m_ImageListIcons;

            // Register needed Environment events
            //
            m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
            // These handlers only fire once Environment is assigned in OnCommandTargetChanged.
            m_EnvironmentEventRegistration.OnSampleChanged += new EventHandler<SampleContextData.EventArgs>(Context_OnSampleChanged);
            m_EnvironmentEventRegistration.OnChannelChanged += new EventHandler<ChannelContextData.EventArgs>(Context_OnChannelChanged);
        }

        #endregion Public Constructors **********************************************************

        #region Private Properties **************************************************************

        /// <summary>
        /// Get the Environment.
        /// </summary>
        IDataPresentationEnvironment Environment
        {
            get
            {
                // Without a target there is no environment. The component lookups then find
                // nothing and only the fixed entries are listed.
                if (ChangeCommandTarget == null)
                {
                    return null;
                }
                return MsDetSettingsCommands.GetEnvironment(ChangeCommandTarget);
            }
        }

        /// <summary>
        /// Returns whether a trace is able to be selected in the combo box.
        /// </summary>
        bool IsTraceSelectable
        {
            get
            {
                // True only when the source text is none of the three fixed entries, which means a
                // component name or any other typed text. Comparison ignores case and culture.
                return
                    !string.Equals(m_ComboBoxSources.Text, Resources.MsDetSettings_ShowAllSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase) &&
                    !string.Equals(m_ComboBoxSources.Text, Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase) &&
                    !string.Equals(m_ComboBoxSources.Text, Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        #endregion Private Properties ***********************************************************

        #region IObjectWithChangeCommandTarget Members ******************************************

        /// <summary>
        /// Get, or set the change command target for this object.  The change command target will
        /// typically be either an IEditToolSite, a reference to a ICommandApplier object.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_CommandTarget == null ? null : m_CommandTarget.CommandTarget;
            }
            set
            {
                // The link is created once and the StatusChanged handler attached only then. Later
                // assignments retarget the same link, so the handler is never attached twice.
                if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
                }
                else
                {
                    m_CommandTarget.CommandTarget = value;
                }

                OnCommandTargetChanged();
            }
        }

        /// <summary>
        /// Called when the StatusChanged event on ChangeCommandTargetLink is fired.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The <see cref="StatusChangedEventArgs"/> instance containing the event data.</param>
        void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            UpdateUserInput();
        }

        /// <summary>
        /// Called when the ChangeCommandTarget property changes.
        /// </summary>
        protected void OnCommandTargetChanged()
        {
            // Redirects sample and channel events to the environment of the new target.
            // Environment is null when there is no target.
            m_EnvironmentEventRegistration.Environment = Environment;

            // The source list is rebuilt before UpdateUserInput sets the text, so the shown source
            // and the trace lookup refer to the current components.
            UpdateShowSettingsControls();

            UpdateUserInput();
        }

        #endregion IObjectWithChangeCommandTarget Members ***************************************

        #region Private Methods *****************************************************************

        /// <summary>
        /// Called, when the sample has changed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            // A new sample can bring a different chromatogram and processing method, so the
            // component list and trace list are rebuilt.
            UpdateShowSettingsControls();
            UpdateUserInput();
        }

        /// <summary>
        /// Called, when the channel has changed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            // Same reasoning as for a sample change: the component list and trace list are
            // rebuilt.
            UpdateShowSettingsControls();
            UpdateUserInput();
        }

        /// <summary>
        /// Called when source combo box finished editing.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void OnComboBoxSources_Validated(object sender, EventArgs e)
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);

            if (string.Equals(m_ComboBoxSources.Text, Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                // Stored source keys differ from the displayed resource texts. This mapping must
                // stay the mirror of the one in UpdateUserInput. A command is only issued when the
                // value actually changes.
                if (!string.Equals(properties.ShownSource, "GeneralSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, "GeneralSettings");
                }
            }
            else if (string.Equals(m_ComboBoxSources.Text, Resources.MsDetSettings_ShowAllSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.Equals(properties.ShownSource, "AllSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, "AllSettings");
                }
            }
            else if (string.Equals(m_ComboBoxSources.Text, Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.Equals(properties.ShownSource, "Current Component", StringComparison.InvariantCultureIgnoreCase))
                {
                    MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, "Current Component");
                }
            }
            else if (!string.Equals(properties.ShownSource, m_ComboBoxSources.Text, StringComparison.InvariantCultureIgnoreCase))
            {
                // Sets the shown component		
                MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, m_ComboBoxSources.Text);
            }
        }

        /// <summary>
        /// Called when the trace combo box finished editing.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void OnComboBoxTraces_Validated(object sender, EventArgs e)
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);
            Pair<string, string> traceItem = (Pair<string, string>)m_ComboBoxTraces.SelectedItem;
            // SelectedItem is null when no entry is selected. In that case no command is sent.
            if (traceItem != null)
            {
                // A command is only issued when the selected trace differs from the stored one.
                if (!string.Equals(properties.ShownTrace, traceItem.Second))
                {
                    MsDetSettingsCommands.SetShownTrace(ChangeCommandTarget, traceItem.Second);
                }
            }
        }

        /// <summary>
        /// Called when the combo box text part has changed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        void OnComboBoxSources_TextChanged(object sender, EventArgs e)
        {
            // Also fires when UpdateUserInput assigns Text, because the trace list and the panel
            // visibility depend on the selected source.
            FillTraceComboBox();
            UpdateTracesUserInput();
            UpdateControlsVisibility();
        }

        /// <summary>
        /// Update the ShowSettingsOf targets list.
        /// </summary>
        void UpdateShowSettingsControls()
        {
            // Remove entries
            m_ComboBoxSources.Items.Clear();

            // Fill in elements
            m_ComboBoxSources.Items.Add(Resources.MsDetSettings_ShowAllSettings_ListEntry);
            // The fixed entries come first and in this order; component entries are appended after
            // them.
            m_ComboBoxSources.Items.Add(Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry);
            m_ComboBoxSources.Items.Add(Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry);

            // Fill in components using UI view of any component
            //
            if (Environment != null)
            {
                DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(Environment.Context);
                if ((contextHelper.CurrentChromatogram != null) && (contextHelper.CurrentChromatogram.ProcessingMethod != null) &&
                    (contextHelper.CurrentChromatogram.ProcessingMethod.Components != null))
                {
                    int index = m_ComboBoxSources.Items.Count;
                    foreach (IComponent component in contextHelper.CurrentChromatogram.ProcessingMethod.Components)
                    {
                        m_ComboBoxSources.Items.Add(component.Name);

                        // If the component has some personal settings, then flag it with an icon
                        if (HasComponentIndividualSettings(component))
                        {
                            // Component entries start after the three fixed entries, so index
                            // begins at 3 and stays in step with Items. ImageIndex 0 is the
                            // detection icon added in the constructor.
                            m_ComboBoxSources.ItemsImageIndexes[index].ImageIndex = 0;
                        }

                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Check if the given component has a general context and a personal one.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <returns></returns>
        bool HasComponentIndividualSettings(IComponent component)
        {
            // Consider a noted component as personal if it has at least one personal
            // mass trace setting.
            IMassTraceSettingsList massTraceSettingsList = component.MassTraceExtractionSettings.MassTraceSettingsList;
            // A component counts as individual if any of its traces does not use default
            // detection. An empty list gives false.
            return massTraceSettingsList.Any(trace => trace.UseDefaultDetection == false);
        }

        /// <summary>
        /// Updates the added controls dependent on the actual target and if it is a valid
        /// control.
        /// </summary>
        void UpdateUserInput()
        {
            // Valid item in ComboTarget ?
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);
            if (properties != null)
            {
                if (string.Equals(properties.ShownSource, "AllSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxSources.Text = Resources.MsDetSettings_ShowAllSettings_ListEntry;
                }
                else if (string.Equals(properties.ShownSource, "GeneralSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxSources.Text = Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry;
                }
                else if (string.Equals(properties.ShownSource, "Current Component", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxSources.Text = Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry;
                }
                else
                {
                    // A component name is shown as stored. If no component has that name, the
                    // trace list keeps only the 'All traces' entry.
                    m_ComboBoxSources.Text = properties.ShownSource;
                }                
            }

            // Fill the trace combo boxes
            FillTraceComboBox();

            // Update user input
            UpdateTracesUserInput();

            // Update control visibility
            UpdateControlsVisibility();
        }

        /// <summary>
        /// Updates the controls visibility dependent on the current state.
        /// </summary>
        void UpdateControlsVisibility()
        {
            // The trace panel is shown only when a component is chosen as source.
            if (!IsTraceSelectable)
            {
                m_PanelTraceSettings.Visible = false;
            }
            else
            {
                m_PanelTraceSettings.Visible = true;
            }
        }

        /// <summary>
        /// Fills the traces combo box.
        /// </summary>
        void FillTraceComboBox()
        {
            // Clear all items
            m_ComboBoxTraces.Items.Clear();

            // Add 'All' element
            m_ComboBoxTraces.Items.Add(new Pair<string, string>(Resources.MsDetSettings_ShowAllTracesSettings_ListEntry, "AllTraces"));

            // Get the component
            IComponent component = FindComponentByName(m_ComboBoxSources.Text);
            // Fixed entries and unknown names find no component, which leaves only the 'All
            // traces' entry.
            if (component == null)
            {
                return;
            }

            // Add 'Quant. Peak'
            if (component.MassTraceExtractionSettings.QuanPeak != null)
            {
                m_ComboBoxTraces.Items.Add(new Pair<string, string>(Resources.MsDetSettings_QuantificationTraceSettings, "Quan"));
                if (component.MassTraceExtractionSettings.QuanPeak.UseDefaultDetection == false)
                {
                    // The 'All traces' entry is always at index 0, so the quantification entry
                    // just added is at index 1.
                    m_ComboBoxTraces.ItemsImageIndexes[1].ImageIndex = 0;
                }
            }

            // Add 'Conf. Peak(s)'
            int confirmationImageCounter = m_ComboBoxTraces.Items.Count;
            // Confirmation numbering starts at 1 and only advances for non-quan traces.
            int confirmationCount = 1;
            foreach (IMassTraceSettings confirmationTrace in component.MassTraceExtractionSettings.MassTraceSettingsList)
            {
                // The settings list can hold the quantification trace as well. It is matched by
                // reference and skipped so it is not listed twice or counted as a confirmation
                // trace.
                if (confirmationTrace != component.MassTraceExtractionSettings.QuanPeak)
                {
                    // The stored value is the 1-based position among confirmation traces, e.g. the
                    // second non-quan trace gets "2". It does not depend on the trace's position
                    // in the settings list.
                    m_ComboBoxTraces.Items.Add(new Pair<string, string>(string.Format(Resources.MsDetSettings_ConfirmationTraceSettings, confirmationCount.ToString(System.Globalization.CultureInfo.CurrentCulture)), confirmationCount.ToString(System.Globalization.CultureInfo.CurrentCulture)));
                    confirmationCount++;

                    if (confirmationTrace.UseDefaultDetection == false)
                    {
                        // confirmationImageCounter began at the item count before confirmation
                        // traces, which is 1 without a quan entry and 2 with one, so it tracks the
                        // index of the entry just added.
                        m_ComboBoxTraces.ItemsImageIndexes[confirmationImageCounter].ImageIndex = 0;
                    }
                    confirmationImageCounter++;
                }
            }
        }

        /// <summary>
        /// Finds the component with the given name using the ProcessingMethod of the UI flavor
        /// currently available.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        IComponent FindComponentByName(string name)
        {
            // Get the components
            if (Environment != null)
            {
                DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(Environment.Context);
                if ((contextHelper.CurrentChromatogram != null) && (contextHelper.CurrentChromatogram.ProcessingMethod != null) &&
                    (contextHelper.CurrentChromatogram.ProcessingMethod.Components != null))
                {
                    IComponentList components = contextHelper.CurrentChromatogram.ProcessingMethod.Components;
                    foreach (IComponent component in components)
                    {
                        // The name match ignores case, and the first matching component is
                        // returned.
                        if (string.Equals(component.Name, name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return component;
                        }
                    }
                }
            }

            // Returned when there is no environment, chromatogram, processing method or matching
            // component.
            return null;
        }

        /// <summary>
        /// Updates the user input for the trace combo box.
        /// </summary>
        void UpdateTracesUserInput()
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);
            if (properties != null && IsTraceSelectable == true)
            {
                // The lookup ignores case. When the stored trace is not in the list, null is
                // assigned as the selection.
                Pair<string, string> item = FindTraceItemByValue(properties.ShownTrace);
                m_ComboBoxTraces.SelectedItem = item;
            }
            else
            {
                // Index 0 always exists, because FillTraceComboBox adds 'All traces' before
                // anything else.
                m_ComboBoxTraces.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Finds the trace item by value in the trace combo box.
        /// </summary>
        /// <param name="value">The value.</param>
        Pair<string, string> FindTraceItemByValue(string value)
        {
            // Only Pair items are ever added to this list, so the cast in the loop holds.
            foreach (Pair<string, string> item in m_ComboBoxTraces.Items)
            {
                if (string.Equals(item.Second, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        #endregion Private Methods **************************************************************
    }
}
