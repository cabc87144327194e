/*
 * Provides an editor control where a report formula's MS detection parameter picks a settings
 * source and a trace. There are two cases: a component to read from plus a trace, or only a trace
 * when the parameter already belongs to a component. GetValues keeps the parameter object under
 * whichever of the two parameter types it matches. FillControls rebuilds both combo boxes from the
 * Context's processing method and then selects the entries matching the stored values. The
 * Validated handlers write the user's choice back into the kept parameter object, so they have no
 * effect until GetValues has stored one.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
    public class MsDetectionParameterParameterControl : BaseParameterEditorControl
    {
        #region Variable Members

        /// <summary>
        /// Set by GetValues through an "as" cast, so it is null unless the parameter object is this
        /// MS detection type; OnComponentComboBox_Validated writes the component choice here.
        /// </summary>
        private MsDetectionParametersCategoryParameters m_Parameters;
        /// <summary>
        /// Also set by an "as" cast in GetValues; when non-null, OnTraceComboBox_Validated writes
        /// the trace choice here instead of into m_Parameters.
        /// </summary>
        private ComponentMsDetParamsCategoryParameters m_ComponentParameters;

        #endregion

        #region Internal Classes

        /// <summary>
        /// Combo box entry whose Value is the key stored in the parameters ("ProcessingMethod",
        /// "Selected", a component name, "Quan" or a trace number), while DisplayValue is the shown
        /// text bound through DisplayMember.
        /// </summary>
        private class ComboboxItem
        {
            public ComboboxItem(string value, string displayValue)
            {
                Value = value;
                DisplayValue = displayValue;
            }

            /// <summary>
            /// Component is kept so that picking this entry can rebuild the trace list from that
            /// component's mass traces; for the "Selected" entry it may be null when the Context
            /// yields no component.
            /// </summary>
            public ComboboxItem(string value, string displayValue, IComponent component)
            {
                Value = value;
                DisplayValue = displayValue;
                Component = component;
            }

            public string DisplayValue { get; set; }
            public string Value { get; set; }

            public IComponent Component { get; set; }
        }

        #endregion

        #region Construction

        public MsDetectionParameterParameterControl()
        {
            InitializeComponent();

            // Adds the MS detection icon that UpdateControls puts on components with individual MS
            // detection settings.
            m_ImageListIcons.Images.Add(DetectionParameterVariableResources.MsDetection_16x16);
            m_ComponentComboBox.ImageList = m_ImageListIcons;
        }

        #endregion

        #region Override

        /// <summary>
        /// Prepare data
        /// </summary>
        /// <param name="parameters"></param>
        protected override void GetValues(IParameterContainer parameters)
        {
            m_Parameters = parameters as MsDetectionParametersCategoryParameters;
            m_ComponentParameters = parameters as ComponentMsDetParamsCategoryParameters;
        }

        /// <summary>
        /// Fill controls
        /// </summary>
        /// <param name="parameters"></param>
        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            // The lists are rebuilt before any selection is made, so the Find and Select helpers
            // below search the current items.
            UpdateControls();

            MsDetectionParametersCategoryParameters detParams = parameters as MsDetectionParametersCategoryParameters;
            ComponentMsDetParamsCategoryParameters compDetParamsParameters = parameters as ComponentMsDetParamsCategoryParameters;

            if (detParams == null && compDetParamsParameters == null)
            {
                return;
            }

            // The component type is checked first, so it decides the layout whenever the parameter
            // object matches it.
            if (compDetParamsParameters != null)
            {
                // Component path is available
                FillControlsForComponentPath(compDetParamsParameters);
            }
            else
            {
                // MS_Detection path is available
                FillControlsForMsDetPath(detParams);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        ///Update combobox controls
        /// </summary>
        private void UpdateControls()
        {
            //
            // Component Box
            //
            m_ComponentComboBox.Items.Clear();

            // Get settings from processing method
            ComboboxItem item = new ComboboxItem("ProcessingMethod",
                                                            DetectionParameterVariableResources.MsDetectionSettings_ProcessingMethodSettings);
            // Index 0 stands for the processing method settings; EnDisableTraceControl and
            // FillControlsForMsDetPath rely on this fixed position.
            m_ComponentComboBox.Items.Add(item);

            // Get settings from actual component
            IComponent component = ParameterEditorControlUtilities.TryGetComponent(Context);
            item = new ComboboxItem("Selected", DetectionParameterVariableResources.MsDetectionSettings_CurrentComponentSettings, component);
            // Index 1 stands for the currently selected component, resolved from the Context here
            // and not from a name.
            m_ComponentComboBox.Items.Add(item);

            // Get settings from a component
            // INFO: All component from processing method
            if (Context != null)
            {
                IProcessingMethod processingMethod = ParameterEditorControlUtilities.TryGetProcessingMethod(Context);
                if (processingMethod != null && processingMethod.Components != null)
                {
                    // Components start after the two fixed entries, so the counter begins at
                    // Items.Count (2) and stays equal to the index of the item just added; for
                    // example, the third component is item 4.
                    int imageIndex = m_ComponentComboBox.Items.Count;

                    foreach (IComponent currentComponent in processingMethod.Components)
                    {
                        m_ComponentComboBox.Items.Add(new ComboboxItem(currentComponent.Name, currentComponent.Name, currentComponent));

                        // Only components with their own MS detection parameters get the icon;
                        // others keep the combo box's default image index.
                        if (Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.MsHelper.ExistsIndividualMsDetectionParameters(currentComponent))
                        {
                            m_ComponentComboBox.ItemsImageIndexes[imageIndex].ImageIndex = 0;
                        }

                        imageIndex++;
                    }

                    // The trace list is rebuilt only when a processing method with components is
                    // found; otherwise the trace box keeps its earlier items.
                    FillTraceList(processingMethod);
                }
            }
        }

        /// <summary>
        /// Fill the trace combo box
        /// </summary>
        /// <param name="component"></param>
        private void FillTraceList(IComponent component)
        {
            // Backup the selected item
            ComboboxItem selectedItem = m_TraceComboBox.SelectedItem as ComboboxItem;

            // Clear all trace numbers
            m_TraceComboBox.Items.Clear();

            // If no component is provided -> nothing to do
            if (component == null)
            {
                // Leaves the trace list empty, for example when the "ProcessingMethod" entry
                // (which has no component) is validated.
                return;
            }

            // Get the count of mass traces
            int traceCount = component.MassTraceExtractionSettings.MassTraceSettingsList.Count;

            // A quan peak is counted among the mass traces, so it gets its own entry and one fewer
            // confirmation entry; 4 traces with a quan peak give Quan, 1, 2, 3, and 4 traces
            // without one give 1 to 4.
            if (component.MassTraceExtractionSettings.QuanPeak != null)
            {
                // Quan peak
                m_TraceComboBox.Items.Add(new ComboboxItem("Quan",
                    DetectionParameterVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue));
                traceCount = traceCount - 1;
            }

            // Confirmation peaks
            for (int count = 1; count <= traceCount; count++)
            {
                // Values are invariant-culture numbers, so OnTraceComboBox_Validated can parse
                // them back into TraceNumber.
                m_TraceComboBox.Items.Add(new ComboboxItem(count.ToString(CultureInfo.InvariantCulture),
                    string.Format(DetectionParameterVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, count)));
            }

            // The earlier choice is restored only if an item with the same value still exists;
            // otherwise nothing is selected.
            if (selectedItem != null)
            {
                // Try to select the last selected item (exist in end)
                SelectComboboxItemByValue(m_TraceComboBox, selectedItem.Value);
            }
        }

        /// <summary>
        /// Builds a trace list that covers every component of the processing method. Unlike the
        /// component overload, it does not keep the earlier selection.
        /// </summary>
        private void FillTraceList(IProcessingMethod processingMethod)
        {
            // Clear all trace numbers
            m_TraceComboBox.Items.Clear();

            // If no processing method is provided -> nothing to do
            if (processingMethod == null || processingMethod.Components == null)
            {
                return;
            }

            // Get the count of mass traces
            // INFO: From all components get the highest trace value total number
            int traceCount = 0;
            // Takes the largest mass trace count over all components; for example, components with
            // 3 and 5 traces give 5.
            foreach (IComponent component in processingMethod.Components)
            {
                if (component.MassTraceExtractionSettings.MassTraceSettingsList.Count > traceCount)
                {
                    traceCount = component.MassTraceExtractionSettings.MassTraceSettingsList.Count;
                }
            }

            // Quan peak
            m_TraceComboBox.Items.Add(new ComboboxItem("Quan",
                DetectionParameterVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue));

            // Confirmation peaks
            for (int count = 1; count < traceCount; count++)
            {
                // The quan entry is always added and takes one slot, so with a maximum of 5 the
                // entries are Quan and 1 to 4; with no traces only Quan remains.
                m_TraceComboBox.Items.Add(new ComboboxItem(count.ToString(CultureInfo.InvariantCulture),
                    string.Format(DetectionParameterVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, count)));
            }
        }

        /// <summary>
        /// Set the visible state of the components combobox
        /// </summary>
        /// <param name="isVisible"></param>
        protected virtual void SetComponentVisibleState(bool isVisible)
        {
            if (isVisible)
            {
                m_ComponentComboBox.Visible = true;
            }
            else
            {
                m_ComponentComboBox.Visible = false;

                // With the component box hidden, the trace box moves into its place so no empty
                // gap is left above it.
                m_TraceComboBox.Location = m_ComponentComboBox.Location;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fill controls with parameters of a MS consumer (MS_Detection path)
        /// </summary>
        private void FillControlsForMsDetPath(MsDetectionParametersCategoryParameters detectionParameterParameters)
        {
            // Component box shows on this path because the MS detection parameters store which
            // component to read from.
            SetComponentVisibleState(true);
            //
            // Fill component
            //
            if (string.IsNullOrEmpty(detectionParameterParameters.Component))
            {
                // INFO: Take in this case the first combobox item
                m_ComponentComboBox.SelectedIndex = 0;
            }
            else if (string.Equals(detectionParameterParameters.Component, "Selected",
                StringComparison.InvariantCultureIgnoreCase))
            {
                // Selected
                m_ComponentComboBox.SelectedIndex = 1;

                // For "Selected", the actual component is only known at evaluation, so the trace
                // list offers the largest trace range of the processing method.
                FillTraceList(ParameterEditorControlUtilities.TryGetProcessingMethod(Context));
            }
            else
            {
                // Try to find the item
                ComboboxItem item = FindComboboxItemByValue(m_ComponentComboBox, detectionParameterParameters.Component);
                // Names are matched without regard to case; the first match wins.
                if (item != null)
                {
                    m_ComponentComboBox.SelectedItem = item;

                    FillTraceList(item.Component);
                }
                else
                {
                    // An unknown name is still shown as text so the stored value stays visible,
                    // though no item is selected.
                    m_ComponentComboBox.Text = detectionParameterParameters.Component;
                }
            }

            //
            // Fill trace number
            //
            if (detectionParameterParameters.UseQuanTrace)
            {
                // Quant peak
                ComboboxItem item = FindComboboxItemByValue(m_TraceComboBox, "Quan");
                // If the trace list has no "Quan" entry (for example it was cleared), the display
                // text is shown without a selected item.
                if (item != null)
                {
                    m_TraceComboBox.SelectedItem = item;
                }
                else
                {
                    m_TraceComboBox.Text = DetectionParameterVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue;
                }
            }
            else
            {
                // Confirmation peak
                ComboboxItem item = FindComboboxItemByValue(m_TraceComboBox, detectionParameterParameters.TraceNumber.ToString(CultureInfo.InvariantCulture));
                if (item != null)
                {
                    m_TraceComboBox.SelectedItem = item;
                }
                else
                {
                    m_TraceComboBox.Text = string.Format(DetectionParameterVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, detectionParameterParameters.TraceNumber);
                }
            }

            // Must run after the component selection above, because it reads the component box's
            // SelectedIndex.
            EnDisableTraceControl();
        }

        /// <summary>
        /// Find combobox item by value
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private ComboboxItem FindComboboxItemByValue(ComboBoxAdv comboBox, string value)
        {
            // All items added by this control are ComboboxItem, so the foreach cast holds; returns
            // null when nothing matches.
            foreach (ComboboxItem item in comboBox.Items)
            {
                if (string.Equals(item.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Select combobox item by value
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="value"></param>
        private void SelectComboboxItemByValue(ComboBoxAdv comboBox, string value)
        {
            // Leaves the current selection unchanged when no item has the value.
            foreach (ComboboxItem item in comboBox.Items)
            {
                if (string.Equals(value, item.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    comboBox.SelectedItem = item;

                    break;
                }
            }
        }

        /// <summary>
        /// En-/Disable the trace combobox control
        /// </summary>
        private void EnDisableTraceControl()
        {
            // Index 0 is the "ProcessingMethod" entry added first in UpdateControls.
            if (m_ComponentComboBox.SelectedIndex == 0) // Currently processing method was selected
            {
                // INFO: Disable trace since this works only for a component
                m_TraceComboBox.Enabled = false;
                return;
            }

            m_TraceComboBox.Enabled = true;
        }

        /// <summary>
        /// Fill controls with parameters of a component (MS_Component_DetectionParameters path)
        /// </summary>
        private void FillControlsForComponentPath(ComponentMsDetParamsCategoryParameters compDetParamsParameters)
        {
            // The parameter already belongs to a component, so only the trace is chosen, from the
            // list that UpdateControls built from the processing method.
            SetComponentVisibleState(false);

            //
            // Fill trace number
            //
            if (compDetParamsParameters.UseQuanTrace)
            {
                // Quan peak
                ComboboxItem item = FindComboboxItemByValue(m_TraceComboBox, "Quan");
                if (item != null)
                {
                    m_TraceComboBox.SelectedItem = item;
                }
                else
                {
                    m_TraceComboBox.Text = DetectionParameterVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue;
                }
            }
            else
            {
                // Confirmation peak
                ComboboxItem item = FindComboboxItemByValue(m_TraceComboBox, compDetParamsParameters.TraceNumber.ToString(CultureInfo.InvariantCulture));
                if (item != null)
                {
                    m_TraceComboBox.SelectedItem = item;
                }
                else
                {
                    m_TraceComboBox.Text = string.Format(DetectionParameterVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, compDetParamsParameters.TraceNumber);
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Handle selected indexed changed of the component control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnComponentComboBox_Validated(object sender, EventArgs e)
        {
            // Runs after the box loses focus and passes validation; free text that matches no item
            // gives no ComboboxItem and changes nothing.
            ComboboxItem componentItem = m_ComponentComboBox.SelectedItem as ComboboxItem;
            if (componentItem == null)
            {
                return;
            }

            // Rebuilds the trace list even for the component path, before the null check below;
            // the "ProcessingMethod" item has no component, so its list ends up empty.
            FillTraceList(componentItem.Component);

            if (m_Parameters == null)
            {
                return;
            }

            if (string.Equals(componentItem.Value, "Selected", StringComparison.InvariantCultureIgnoreCase))
            {
                // Replaces the list just built from the Context's component with the largest range
                // over the processing method, matching FillControlsForMsDetPath.
                FillTraceList(ParameterEditorControlUtilities.TryGetProcessingMethod(Context));
                m_Parameters.Component = "Selected";
            }
            else if (string.Equals(componentItem.Value, "ProcessingMethod", StringComparison.InvariantCultureIgnoreCase))
            {
                // The empty string is the stored form of the processing method choice;
                // FillControlsForMsDetPath maps it back to index 0.
                m_Parameters.Component = string.Empty;
            }
            else
            {
                // Component surely exist in combobox list
                m_Parameters.Component = m_ComponentComboBox.Text;
            }
        }

        /// <summary>
        /// Handle text changed of the component control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnComponentComboBox_TextChanged(object sender, EventArgs e)
        {
            // Text also changes when an item is selected in code, so enablement follows every
            // change of selection.
            EnDisableTraceControl();
        }

        /// <summary>
        /// Handle selected indexed changed of the trace number control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTraceComboBox_Validated(object sender, EventArgs e)
        {
            if (m_Parameters == null && m_ComponentParameters == null)
            {
                return;
            }

            // Nothing is written while no list item is selected, for example when only fallback
            // text is shown.
            ComboboxItem traceItem = m_TraceComboBox.SelectedItem as ComboboxItem;
            if (traceItem == null)
            {
                return;
            }

            bool quanTrace = false;
            int traceNo = 0;
            if (string.Equals(traceItem.Value, "Quan", StringComparison.InvariantCultureIgnoreCase))
            {
                // Quant Peak
                quanTrace = true;
            }
            else
            {
                // Confirmation peak
                int.TryParse(traceItem.Value, out traceNo);
            }

            // The component parameters take precedence, matching the order used in FillControls.
            if (m_ComponentParameters != null)
            {
                m_ComponentParameters.TraceNumber = traceNo;
                m_ComponentParameters.UseQuanTrace = quanTrace;
            }
            else if (m_Parameters != null)
            {
                m_Parameters.TraceNumber = traceNo;
                m_Parameters.UseQuanTrace = quanTrace;
            }
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components holds the image list, which InitializeComponent creates with this
                // container, so disposing it also releases the icons.
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsDetectionParameterParameterControl));
            this.m_SeparatorLineTitle = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComponentComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_ImageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.m_TraceComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceComboBox)).BeginInit();
            this.SuspendLayout();
            //
            // m_SeparatorLineTitle
            //
            resources.ApplyResources(this.m_SeparatorLineTitle, "m_SeparatorLineTitle");
            this.m_SeparatorLineTitle.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineTitle.Image = null;
            this.m_SeparatorLineTitle.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineTitle.Name = "m_SeparatorLineTitle";
            this.m_SeparatorLineTitle.TabStop = false;
            //
            // m_ComponentComboBox
            //
            this.m_ComponentComboBox.AllowNewText = false;
            resources.ApplyResources(this.m_ComponentComboBox, "m_ComponentComboBox");
            this.m_ComponentComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComponentComboBox.DisplayMember = "DisplayValue";
            this.m_ComponentComboBox.ImageList = this.m_ImageListIcons;
            this.m_ComponentComboBox.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_ComponentComboBox.Name = "m_ComponentComboBox";
            this.m_ComponentComboBox.Office2007ColorTheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ComponentComboBox.ShowImageInTextBox = true;
            this.m_ComponentComboBox.ShowImagesInComboListBox = true;
            this.m_ComponentComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_ComponentComboBox.ValueMember = "Value";
            this.m_ComponentComboBox.TextChanged += new System.EventHandler(this.OnComponentComboBox_TextChanged);
            this.m_ComponentComboBox.Validated += new System.EventHandler(this.OnComponentComboBox_Validated);
            //
            // m_ImageListIcons
            //
            this.m_ImageListIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.m_ImageListIcons, "m_ImageListIcons");
            this.m_ImageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            //
            // m_TraceComboBox
            //
            this.m_TraceComboBox.AllowNewText = false;
            resources.ApplyResources(this.m_TraceComboBox, "m_TraceComboBox");
            this.m_TraceComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TraceComboBox.DisplayMember = "DisplayValue";
            this.m_TraceComboBox.ImageList = this.m_ImageListIcons;
            this.m_TraceComboBox.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_TraceComboBox.Name = "m_TraceComboBox";
            this.m_TraceComboBox.Office2007ColorTheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_TraceComboBox.ShowImageInTextBox = true;
            this.m_TraceComboBox.ShowImagesInComboListBox = true;
            this.m_TraceComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_TraceComboBox.ValueMember = "Value";
            this.m_TraceComboBox.Validated += new System.EventHandler(this.OnTraceComboBox_Validated);
            //
            // MsDetectionParameterParameterControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TraceComboBox);
            this.Controls.Add(this.m_ComponentComboBox);
            this.Controls.Add(this.m_SeparatorLineTitle);
            this.Name = "MsDetectionParameterParameterControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceComboBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Private Vars

        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineTitle;
        private ComboBoxAdv m_ComponentComboBox;
        private ImageList m_ImageListIcons;
        private ComboBoxAdv m_TraceComboBox;

        #endregion
    }
}
