/*
 * Lets the user choose which mass-spec detection settings a report table shows: all settings, the
 * general processing-method settings, the current component, or one named component, plus one of
 * that component's traces. Choices are written to the change command target through
 * MsDetSettingsCommands only when they differ from the stored properties. Stored values use fixed
 * keys ("AllSettings", "GeneralSettings", "Current Component", "AllTraces", "Quan", or a number),
 * and the combo boxes show localized text, so each direction maps one to the other. A status
 * change on the command target, or a sample or channel change, rebuilds the source list first and
 * then reselects from the stored properties.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsDetectionSettings
{
    public partial class MsDetSettingsRibbonTabs : ReportTableRibbon
    {
        #region member variables

        /// <summary>
        /// Stays null until ChangeCommandTarget is first assigned; its StatusChanged event drives
        /// the refresh.
        /// </summary>
        ChangeCommandTargetLink m_CommandTarget;
        /// <summary>
        /// Sample and channel events reach the handlers below only after the ChangeCommandTarget
        /// setter assigns its Environment.
        /// </summary>
        readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;

        #endregion

        #region ctor
        public MsDetSettingsRibbonTabs()
        {
            InitializeComponent();

            // Setup ComboBox
            m_ComboBoxShownTrace.ComboBox.DisplayMember = "First";
            // Trace items are Pair<string, string>: First is the localized text shown, Second is
            // the stored key ("AllTraces", "Quan" or a confirmation trace number).
            m_ComboBoxShownTrace.ComboBox.ValueMember = "Second";

            printerLayoutReportTablePropertiesMenuItem.Image = Properties.Resources.TableProperties_32x32;
            m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
            m_EnvironmentEventRegistration.OnSampleChanged += Context_OnSampleChanged;
            m_EnvironmentEventRegistration.OnChannelChanged += Context_OnChannelChanged;
        }
        #endregion

        #region events

        /// <summary>
        /// Opens the same table properties as the printer layout menu item.
        /// </summary>
        void OnToolStripDisplaySettings_LauncherClick(object sender, EventArgs e)
        {
            ChangeCommandTarget.ShowTableProperties(0);
        }

        void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // UpdateControls clears and refills the source items, so it must run before
            // UpdateUserInput sets the text that should match them.
            UpdateControls();
            UpdateUserInput();
        }

        void Context_OnChannelChanged(object sender, Frame.ContextData.ChannelContextData.EventArgs e)
        {
            UpdateControls();
            UpdateUserInput();
        }

        void Context_OnSampleChanged(object sender, Frame.ContextData.SampleContextData.EventArgs e)
        {
            UpdateControls();
            UpdateUserInput();
        }

        void OnComboBoxShownSource_Validated(object sender, EventArgs e)
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);
            // Maps the localized fixed entries back to their stored keys. For example, choosing
            // the processing-method entry stores "GeneralSettings", and nothing is written if that
            // is already the stored value.
            if(string.Equals(m_ComboBoxShownSource.ComboBox.Text, Properties.Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                if(!string.Equals(properties.ShownSource, "GeneralSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, "GeneralSettings");
                }
                return;
            }

            if(string.Equals(m_ComboBoxShownSource.ComboBox.Text, Properties.Resources.MsDetSettings_ShowAllSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                if(!string.Equals(properties.ShownSource, "AllSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, "AllSettings");
                }
                return;
            }

            if (string.Equals(m_ComboBoxShownSource.ComboBox.Text, Properties.Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.Equals(properties.ShownSource, "Current Component", StringComparison.InvariantCultureIgnoreCase))
                {
                    MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, "Current Component");
                }
                return;
            }

            // Any other text is taken as a component name and stored as typed, compared without
            // case.
            if(!string.Equals(properties.ShownSource, m_ComboBoxShownSource.ComboBox.Text, StringComparison.InvariantCultureIgnoreCase))
            {
                MsDetSettingsCommands.SetShownSource(ChangeCommandTarget, m_ComboBoxShownSource.ComboBox.Text);
            }
        }

        /// <summary>
        /// Refreshes only the trace list and its visibility while the text changes; the choice
        /// reaches the command target only in OnComboBoxShownSource_Validated.
        /// </summary>
        void OnComboBoxShownSource_TextChanged(object sender, EventArgs e)
        {
            FillTraceComboBox();
            UpdateTracesUserInput();
            UpdateControlsVisibility();
        }

        void OnComboBoxShownTrace_Validated(object sender, EventArgs e)
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);

            // SelectedItem is null when nothing is selected. The key is compared here with case,
            // unlike the source comparisons.
            Pair<string, string> tagValuePair = (Pair<string, string>)m_ComboBoxShownTrace.ComboBox.SelectedItem;
            if(tagValuePair != null && !string.Equals(properties.ShownTrace, tagValuePair.Second))
            {
                MsDetSettingsCommands.SetShownTrace(ChangeCommandTarget, tagValuePair.Second);
            }
        }

        void OnTablePropertiesItemClick(object sender, EventArgs e)
        {
            ChangeCommandTarget.ShowTableProperties(0);
        }

        #endregion

        #region methods

        public override RibbonPanelMergeContainer TableRibbonPanel
        {
            get
            {
                // The designer-built container whose tool strip holds the label and both combo
                // boxes.
                return ribbonPanelMergeContainer;
            }
        }

        protected override void InitAcceleratorKeys(Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(TabItem, "TD");
        }

        public override IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_CommandTarget == null ? null : m_CommandTarget.CommandTarget;
            }

            set
            {
                // The first assignment creates the link and subscribes StatusChanged once. Later
                // assignments retarget the same link, so that handler is never added twice.
                if (m_CommandTarget == null)
                {
                    m_CommandTarget = new ChangeCommandTargetLink(value);
                    m_CommandTarget.StatusChanged += OnCommandTarget_StatusChanged;
                }
                else if (value != m_CommandTarget)
                {
                    m_CommandTarget.CommandTarget = value;
                }
                else
                {
                    // Returns early and skips the refresh below.
                    return;
                }

                // Set before the refresh so that UpdateControls and FindComponentByName can read
                // the current chromatogram through Environment.
                m_EnvironmentEventRegistration.Environment = Environment;
                UpdateControls();
                UpdateUserInput();
                InitAcceleratorKeys();
            }
        }

        public override Syncfusion.Windows.Forms.Tools.XPMenus.BarItems PrinterLayoutContextMenuItems
        {
            // Returns the popup's items, which hold the table properties entry.
            get { return popupMenuPrinterLayout.ParentBarItem.Items; }
        }
        #endregion

        #region helper methods

        void UpdateControls()
        {
            // Rebuilt on every refresh. The three fixed entries are always indices 0 to 2,
            // followed by the names of the current processing method's components.
            m_ComboBoxShownSource.ComboBox.Items.Clear();

            // Hard coded entries (they may not be changed for localization)
            m_ComboBoxShownSource.ComboBox.Items.Add(Properties.Resources.MsDetSettings_ShowAllSettings_ListEntry);
            m_ComboBoxShownSource.ComboBox.Items.Add(Properties.Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry);
            m_ComboBoxShownSource.ComboBox.Items.Add(Properties.Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry);

            // The rest are equal to component names
            if(Environment != null)
            {
                Frame.DataPresentationContextHelper contextHelper = new Frame.DataPresentationContextHelper(Environment.Context);
                if (contextHelper.CurrentChromatogram != null &&
                    contextHelper.CurrentChromatogram.ProcessingMethod != null &&
                    contextHelper.CurrentChromatogram.ProcessingMethod.Components != null)
                {
                    foreach (IComponent c in contextHelper.CurrentChromatogram.ProcessingMethod.Components)
                    {
                        // Requires every component to be the concrete Component type, or the cast
                        // throws.
                        Component mscomponent = (Component)c;
                        m_ComboBoxShownSource.ComboBox.Items.Add(mscomponent.Name);
                    }
                }
            }
        }
        void UpdateUserInput()
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);
            // With no properties the source text stays as it was, but the trace list is still
            // refilled and reselected.
            if(properties != null)
            {
                if(string.Equals(properties.ShownSource, "AllSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxShownSource.ComboBox.Text = Properties.Resources.MsDetSettings_ShowAllSettings_ListEntry;
                }
                else if (string.Equals(properties.ShownSource, "GeneralSettings", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxShownSource.ComboBox.Text = Properties.Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry;
                }
                else if (string.Equals(properties.ShownSource, "Current Component", StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxShownSource.ComboBox.Text = Properties.Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry;
                }
                else
                {
                    // Any other value is a component name and is shown as it is.
                    m_ComboBoxShownSource.ComboBox.Text = properties.ShownSource;
                }
            }

            // Fill Trace ComboBox with the corresponding values and then set the user 
            // input
            FillTraceComboBox();
            UpdateTracesUserInput();
            UpdateControlsVisibility();
        }
        void UpdateTracesUserInput()
        {
            MsDetSettingsProperties properties = MsDetSettingsCommands.GetProperties(ChangeCommandTarget);
            // FillTraceComboBox must run first, because it guarantees index 0 is the all-traces
            // entry chosen for null properties or "AllTraces".
            if (properties == null || properties.ShownTrace == "AllTraces")
            {
                m_ComboBoxShownTrace.SelectedIndex = 0;
                return;
            }

            //find index to select
            for (int i = 1; i < m_ComboBoxShownTrace.Items.Count; i++)
            {
                // The loop starts at 1, skipping the all-traces entry. "Quan" matches index 1, and
                // "2" matches the second confirmation trace at index 3. If nothing matches, the
                // selection is left as it is.
                Pair<String, String> pair = (Pair<String, String>)m_ComboBoxShownTrace.Items[i];
                if(String.Equals(pair.Second, properties.ShownTrace, StringComparison.InvariantCultureIgnoreCase))
                {
                    m_ComboBoxShownTrace.SelectedIndex = i;
                    return;
                }
            }
        }

        void FillTraceComboBox()
        {
            // Index 0 maps to "AllTraces" and index 1 to "Quan"; confirmation traces follow from
            // index 2.
            m_ComboBoxShownTrace.Items.Clear();

            //fix entries
            m_ComboBoxShownTrace.Items.Add(new Pair<string, string>(
                Properties.Resources.MsDetSettings_ShowAllTracesSettings_ListEntry, "AllTraces"));
            m_ComboBoxShownTrace.Items.Add(new Pair<string, string>(
                Properties.Resources.MsDetSettings_QuantificationTraceSettings, "Quan"));

            //add trace entries
            IComponent component = FindComponentByName(m_ComboBoxShownSource.Text);
            // The fixed source entries and unknown names find no component, so only the two fixed
            // trace entries remain.
            if (component == null)
                return;
            
            // Confirmation traces are numbered from 1 and skip the quantification peak. For
            // settings [A, Q, B] with Q as QuanPeak, A becomes "1" at index 2 and B becomes "2" at
            // index 3.
            int i = 1;
            foreach(IMassTraceSettings traceSettings in component.MassTraceExtractionSettings.MassTraceSettingsList)
            {
                if(traceSettings != component.MassTraceExtractionSettings.QuanPeak)
                {
                    m_ComboBoxShownTrace.Items.Add(new Pair<string,string>
                        (string.Format(Properties.Resources.MsDetSettings_ConfirmationTraceSettings, i.ToString(CultureInfo.CurrentCulture)),i.ToString(CultureInfo.CurrentCulture)));
                    i++;
                }
            } 
        }
        /// <summary>
        /// Returns the first component whose name matches without case in the current
        /// chromatogram's processing method. It returns null when there is no environment,
        /// chromatogram, method or component list, or no match.
        /// </summary>
        IComponent FindComponentByName(string name)
        {
            if(Environment != null)
            {
                Frame.DataPresentationContextHelper contextHelper = new Frame.DataPresentationContextHelper(Environment.Context);
                if (contextHelper.CurrentChromatogram != null &&
                    contextHelper.CurrentChromatogram.ProcessingMethod != null &&
                    contextHelper.CurrentChromatogram.ProcessingMethod.Components != null)
                {
                    IComponentList componentList = contextHelper.CurrentChromatogram.ProcessingMethod.Components;

                    foreach (IComponent component in componentList)
                    {
                        if (String.Equals(component.Name, name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return component;
                        }
                    }
                }
            }
            return null;
        }
        void UpdateControlsVisibility()
        {
            // The trace choice applies only to a named component, so the combo is hidden for any
            // of the three localized fixed entries.
            if(string.Equals(m_ComboBoxShownSource.Text, Properties.Resources.MsDetSettings_ShowAllSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(m_ComboBoxShownSource.Text, Properties.Resources.MsDetSettings_ShowCurrentComponentSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(m_ComboBoxShownSource.Text, Properties.Resources.MsDetSettings_ShowProcessingMethodSettings_ListEntry, StringComparison.InvariantCultureIgnoreCase))
            {
                m_ComboBoxShownTrace.Visible = false;
            }
            else
            {
                m_ComboBoxShownTrace.Visible = true;
            }
        }
        #endregion

        #region dispose

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which the printer layout popup menu was created
            // with.
            if(disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}
