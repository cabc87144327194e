/*
 * Edits a StatusLogParameters object: one combo box picks how the status log is located (by status
 * log number, by retention time, or by component), and only the matching value control is shown.
 * GetValues stores the parameter object, and FillControls copies its values into the controls and
 * builds the component and field lists from the current Context. After that, each control's change
 * handler writes its value straight back into the stored parameters, and most handlers also
 * rebuild the field list via UpdateFields. All handlers do nothing to the parameters until
 * GetValues has supplied them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    /// <summary>
    /// The editor control for <see cref="StatusLogParameters"/>.
    /// </summary>
    public partial class StatusLogPropertiesControl : Mivotor.Common.ReportFormula.Editor.BaseParameterEditorControl
    {
        #region Private/Protected Fields

        /// <summary>
        /// Set by GetValues and written by every change handler; while it is null the handlers
        /// change only the controls.
        /// </summary>
        private StatusLogParameters m_Parameters;

        // internal type used to represent the selection types in a combo box.
        internal class SelectionType
        {
            private readonly string m_Value;
            private readonly StatusLogParameters.SelectionType m_Type;

            public string Value
            {
                get { return m_Value; }
            }

            public StatusLogParameters.SelectionType Type
            {
                get { return m_Type; }
            }

            public SelectionType(StatusLogParameters.SelectionType type, string value)
            {
                m_Type = type;
                m_Value = value;
            }
        }

        // used to trim leading and trailing spaces and colons
        private readonly char[] m_TrimChars = new char[] { ' ', ':' };
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusLogPropertiesControl"/> class.
        /// </summary>
        public StatusLogPropertiesControl()
        {
            InitializeComponent();

            // The value controls start hidden, and FillControls or the selection type handler
            // shows the one that fits.
            HideSelectionValueControls();

            var itemList = new List<SelectionType>
            {
                new SelectionType(StatusLogParameters.SelectionType.StatusLogNumber, MassSpectrometryVariableResources.StatusLog_SelectionType_StatusLogNumber),
                new SelectionType(StatusLogParameters.SelectionType.RetentionTime,   MassSpectrometryVariableResources.StatusLog_SelectionType_RetentionTime),
                new SelectionType(StatusLogParameters.SelectionType.Component,       MassSpectrometryVariableResources.StatusLog_SelectionType_Component),
            };
            // If setting the data source raises SelectedIndexChanged, the handler returns early
            // because m_Parameters is still null here.
            m_ComboBoxSelectionType.DataSource   = itemList;
            m_ComboBoxSelectionType.DisplayMember = "Value";
        }

        #endregion

        #region Private Protected Methods

        protected override void GetValues(IParameterContainer parameters)
        {
            // A direct cast, so a container of any other type throws InvalidCastException here,
            // unlike FillControls, which uses "as" and returns.
            m_Parameters = (StatusLogParameters)parameters;
        }

        /// <summary>
        /// Fills controls of the control with the value of the given parameter container.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void FillControls(IParameterContainer parameters)
        {
            StatusLogParameters parms = parameters as StatusLogParameters;
            if (parms == null)
            {
                return;
            }

            // Only the control for the stored type is made visible, and the selection type combo
            // is pointed at the matching item from FindItem.
            switch (parms.StatusLogSelectionType)
            {
                case StatusLogParameters.SelectionType.StatusLogNumber:
                    m_NumericUpDown_StatusLogNumber.Visible = true;
                    m_ComboBoxSelectionType.SelectedItem = FindItem(StatusLogParameters.SelectionType.StatusLogNumber);
                    // A scan number of 0 or below is not copied, so the up-down keeps its current
                    // value, which is at least its minimum of 1.
                    if (parms.StatusLogSelectionScanNo > 0)
                    {
                        m_NumericUpDown_StatusLogNumber.Value = parms.StatusLogSelectionScanNo;
                    }
                    break;
                case StatusLogParameters.SelectionType.RetentionTime:
                    m_TextBox_RetentionTime.Visible = true;
                    m_LabelRetTimeUnit.Visible = true;
                    m_ComboBoxSelectionType.SelectedItem = FindItem(StatusLogParameters.SelectionType.RetentionTime);
                    // Formatted with the current culture, which matches the culture-default
                    // double.TryParse in the handlers; for example, 2.5 shows as "2,5" under a
                    // German culture and parses back the same way.
                    m_TextBox_RetentionTime.Text = parms.StatusLogSelectionRetentionTime.ToString( CultureInfo.CurrentCulture);
                    break;
                case StatusLogParameters.SelectionType.Component:
                    m_ComboBox_Component.Visible = true;
                    m_ComboBoxSelectionType.SelectedItem = FindItem(StatusLogParameters.SelectionType.Component);
                    m_ComboBox_Component.Text = parms.StatusLogSelectionPeak;
                    break;
            }

            // Initialize the component combobox...
            var processingMethod = ParameterEditorControlUtilities.TryGetProcessingMethod(Context);
            if (processingMethod != null && processingMethod.Components != null)
            {
                // Replacing DataSource can change the combo's text, so the name written in the
                // switch above is saved here and restored after the list is rebuilt.
                string prevComponentName = m_ComboBox_Component.Text;

                var items = new List<string> { MassSpectrometryVariableResources.StatusLog_SelectedComponent };
                foreach (var comp in processingMethod.Components)
                {
                    var component = (Mivotor.Chromeleon.Data.Component) comp;
                    items.Add(component.Name);
                }
                // The localized "selected component" entry is sorted along with the component
                // names, so it is not necessarily first.
                items.Sort();

                m_ComboBox_Component.DataSource = items;
                m_ComboBox_Component.Text = prevComponentName;
            }

            // Initialize/update the Status Log fields list combobox...
            UpdateFields();
            // Restored after UpdateFields, which keeps the text that was there before, so the
            // stored field name wins.
            m_ComboBox_Fields.Text = parms.StatusLogField;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // Refills with the stored parameters so the component and field lists follow the new
            // context; if GetValues has not run yet, FillControls gets null and returns.
            FillControls(m_Parameters);
        }

        private void OnComboBoxFieldsSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Parameters != null)
            {
                m_Parameters.StatusLogField = m_ComboBox_Fields.Text;
            }
        }

        private void OnComboBoxComponentSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFields();
            if (m_Parameters != null)
            {
                // The localized entry is compared case-insensitively and stored as the fixed
                // string "Selected" rather than as its display text.
                if (string.Equals(m_ComboBox_Component.Text,
                    MassSpectrometryVariableResources.StatusLog_SelectedComponent,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    m_Parameters.StatusLogSelectionPeak = "Selected";
                }
                else
                {
                    m_Parameters.StatusLogSelectionPeak = m_ComboBox_Component.Text;
                }

                // UpdateFields ran first, so the field text copied here is the value it kept after
                // rebuilding the list.
                m_Parameters.StatusLogField = m_ComboBox_Fields.Text;
            }
        }

        private void OnTextBoxRetentionTimeTextChanged(object sender, EventArgs e)
        {
            UpdateFields();
            double val;
            // Text that does not parse leaves the stored retention time and field unchanged, but
            // the field list is still rebuilt above.
            if (m_Parameters != null && double.TryParse(m_TextBox_RetentionTime.Text, out val))
            {
                m_Parameters.StatusLogSelectionRetentionTime = val;
                m_Parameters.StatusLogField = m_ComboBox_Fields.Text;
            }
        }

        private void OnNumericUpDownStatusLogNumberValueChanged(object sender, EventArgs e)
        {
            UpdateFields();
            if (m_Parameters != null)
            {
                    // The designer limits the up-down to 1 through 999999, so the decimal always
                    // fits in an int.
                    m_Parameters.StatusLogSelectionScanNo = (int) m_NumericUpDown_StatusLogNumber.Value;
                    m_Parameters.StatusLogField = m_ComboBox_Fields.Text;
            }
        }

        private void OnComboBoxSelectionTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = m_ComboBoxSelectionType.SelectedItem as SelectionType;
            if (selectedItem == null || m_Parameters == null)
            {
                return;
            }

            // Hides every value control so that only the one for the new selection is shown below.
            HideSelectionValueControls();

            if (selectedItem.Type == StatusLogParameters.SelectionType.Component)
            {
                m_ComboBox_Component.Visible = true;
                m_Parameters.StatusLogSelectionType = StatusLogParameters.SelectionType.Component;

                if (string.Equals(m_ComboBox_Component.Text, 
                    MassSpectrometryVariableResources.StatusLog_SelectedComponent,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    m_Parameters.StatusLogSelectionPeak = "Selected";
                }
                else
                {
                    m_Parameters.StatusLogSelectionPeak = m_ComboBox_Component.Text;
                }
            }
            else if (selectedItem.Type == StatusLogParameters.SelectionType.RetentionTime)
            {
                m_TextBox_RetentionTime.Visible = true;
                m_LabelRetTimeUnit.Visible = true;
                double val;
                // The stored selection type switches to RetentionTime only when the text box holds
                // a parsable number; otherwise the retention time controls are shown but the
                // parameters keep their previous type.
                if (Double.TryParse(m_TextBox_RetentionTime.Text, out val))
                {
                    m_Parameters.StatusLogSelectionType = StatusLogParameters.SelectionType.RetentionTime;
                    m_Parameters.StatusLogSelectionRetentionTime = val;
                }
            }
            else if (selectedItem.Type == StatusLogParameters.SelectionType.StatusLogNumber)
            {
                m_NumericUpDown_StatusLogNumber.Visible = true;
                m_Parameters.StatusLogSelectionType = StatusLogParameters.SelectionType.StatusLogNumber;
                m_Parameters.StatusLogSelectionScanNo = (int)m_NumericUpDown_StatusLogNumber.Value;
            }
        }

        /// <summary>
        /// Updates the Status Log fields list combobox.
        /// </summary>
        private void UpdateFields()
        {
            // Clearing the items can reset the text, so the current entry is saved and put back on
            // each exit path.
            string prevSelText = m_ComboBox_Fields.Text;

            m_ComboBox_Fields.Items.Clear();

            var injection = ParameterEditorControlUtilities.TryGetInjection(Context);
            // With no injection or no MS raw items there are no fields to list; the list stays
            // empty and only the text is restored.
            if (injection == null || injection.MSRawItems.Count < 1)
            {
                m_ComboBox_Fields.Text = prevSelText;
                return;
            }

            // Only the status log of the first raw item is used to list field names.
            var statusLog = injection.MSRawItems[0].GetStatusLog();

            for (int i = 0; i < statusLog.HeaderItems.Length; ++i)
            {
                if (statusLog.HeaderItems[i] != null)
                {
                    string hdrlbl = statusLog.HeaderItems[i].Label;
                    // Only leading and trailing spaces and colons are removed, so a label such as
                    // " Source Voltage (kV):" becomes "Source Voltage (kV)"; the designer sets the
                    // combo to Sorted, so the names appear alphabetically.
                    hdrlbl = hdrlbl.Trim(m_TrimChars);
                    m_ComboBox_Fields.Items.Add(hdrlbl);
                }
            }

            m_ComboBox_Fields.Text = prevSelText;
        }

        private void HideSelectionValueControls()
        {
            m_ComboBox_Component.Visible = false;
            m_LabelRetTimeUnit.Visible = false;
            m_TextBox_RetentionTime.Visible = false;
            m_NumericUpDown_StatusLogNumber.Visible = false;
        }

        private SelectionType FindItem(StatusLogParameters.SelectionType type)
        {
            // A linear search over the combo's items; returns null when no item has the type,
            // which leaves the combo with no selection.
            foreach (SelectionType item in m_ComboBoxSelectionType.Items)
            {
                if ( item.Type == type)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
	}
}
