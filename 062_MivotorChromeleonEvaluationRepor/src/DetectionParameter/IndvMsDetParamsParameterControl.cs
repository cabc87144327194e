/*
 * Lets the user pick which mass trace an individual MS detection parameter uses: the
 * quantification trace or a numbered confirmation trace. FillControls builds the combo box list
 * from the processing method's components and then selects the entry that matches the stored
 * parameters. GetValues keeps a reference to the parameter object, and the combo box's Validated
 * handler writes the user's choice back into it. Each item carries a key ("Quan" or a trace index)
 * apart from its display text, so lookup and parsing use only the key.
 */
#region Using directives

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
    public class IndvMsDetParamsParameterControl : BaseParameterEditorControl
    {
        public IndvMsDetParamsParameterControl()
        {
            InitializeComponent();
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            m_Parameters = parameters as IndvMsDetParamsParameters;
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            // set the comboboxitems
            m_TraceComboBox.Items.Clear();
            var processingMethod = ParameterEditorControlUtilities.TryGetProcessingMethod(Context);
            if (null != processingMethod && null != processingMethod.Components)
            {
                // The list length is the largest trace count over all components; for example,
                // components with 1 and 3 traces give maxcount 3.
                int maxcount = 0;
                foreach (Mivotor.Chromeleon.Data.IComponent component in processingMethod.Components)
                {
                    if (component.MassTraceExtractionSettings.MassTraceSettingsList.Count > maxcount)
                    {
                        maxcount = component.MassTraceExtractionSettings.MassTraceSettingsList.Count;
                    }
                }
                var comboboxItemQuan = new ComboboxItem("Quan", ComponentVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue);
                m_TraceComboBox.Items.Add(comboboxItemQuan);
                // Index 0 is the quan entry, so confirmation entries start at 1: maxcount 3 yields
                // Quan, 1, 2, while maxcount 0 or 1 yields only Quan.
                for (int i = 1; i < maxcount; i++)
                {
                    var comboboxItem = new ComboboxItem(i.ToString(CultureInfo.InvariantCulture), string.Format(ComponentVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, i));
                    m_TraceComboBox.Items.Add(comboboxItem);
                }
            }
            // The items must exist before the overload below runs, because selection looks them up
            // by key.
            base.FillControls(parameters);
            if (parameters is IndvMsDetParamsParameters indvMsDetParamsParameters)
            {
                FillControls(indvMsDetParamsParameters);
            }
        }
        /// <summary>
        /// When no item matches, for example with no processing method or a trace number beyond the
        /// current components, the stored choice is still shown as text even though no item is
        /// selected.
        /// </summary>
        private void FillControls(IndvMsDetParamsParameters parameters)
        {
            if (parameters.UseQuanTrace)
            {
                var comboboxItem = FindComboboxItemByValue(m_TraceComboBox, "Quan");
                if (null != comboboxItem)
                {
                    m_TraceComboBox.SelectedItem = comboboxItem;
                }
                else
                {
                    m_TraceComboBox.Text = DetectionParameterVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue;
                }
            }
            else
            {
                var comboboxItem = FindComboboxItemByValue(m_TraceComboBox, parameters.TraceNumber.ToString(CultureInfo.InvariantCulture));
                if (null != comboboxItem)
                {
                    m_TraceComboBox.SelectedItem = comboboxItem;
                }
                else
                {
                    m_TraceComboBox.Text = string.Format(DetectionParameterVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, parameters.TraceNumber);
                }
            }
        }

        /// <summary>
        /// Returns the first item whose key matches ignoring case, or null when none does.
        /// </summary>
        private ComboboxItem FindComboboxItemByValue(Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBox, string value)
        {
            foreach (ComboboxItem comboboxItem in comboBox.Items)
            {
                if (string.Equals(comboboxItem.Value, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return comboboxItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes back only when GetValues has supplied parameters and a real item is selected, so
        /// text shown by the fallback in FillControls leaves the parameters unchanged.
        /// </summary>
        private void OnTraceComboBox_Validated(object sender, EventArgs e)
        {
            if (null == m_Parameters)
                return;
            var comboboxItem = m_TraceComboBox.SelectedItem as ComboboxItem;
            if (null == comboboxItem)
                return;
            // "Quan" sets UseQuanTrace with TraceNumber 0; any other key is parsed, and a key that
            // fails to parse also leaves trace at 0.
            bool useQuan = false;
            int trace = 0;
            if (string.Equals(comboboxItem.Value, "Quan", StringComparison.InvariantCultureIgnoreCase))
            {
                useQuan = true;
            }
            else
            {
                int.TryParse(comboboxItem.Value, out trace);
            }
            m_Parameters.TraceNumber = trace;
            m_Parameters.UseQuanTrace = useQuan;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IndvMsDetParamsParameterControl));
            m_SeparatorLineTitle = new Mivotor.Common.Controls.SeparatorLine();
            m_TraceComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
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
            // m_TraceComboBox
            // 
            this.m_TraceComboBox.AllowNewText = false;
            resources.ApplyResources(this.m_TraceComboBox, "m_TraceComboBox");
            this.m_TraceComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TraceComboBox.DisplayMember = "DisplayValue";
            this.m_TraceComboBox.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_TraceComboBox.Name = "m_TraceComboBox";
            this.m_TraceComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_TraceComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_TraceComboBox.ValueMember = "Value";
            this.m_TraceComboBox.Validated += new System.EventHandler(OnTraceComboBox_Validated);
            // 
            // IndvMsDetParamsParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TraceComboBox);
            this.Controls.Add(this.m_SeparatorLineTitle);
            this.Name = "IndvMsDetParamsParameterControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_TraceComboBox)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// The combo box shows DisplayValue and uses Value as the key, as set by DisplayMember and
        /// ValueMember in InitializeComponent.
        /// </summary>
        private class ComboboxItem
        {
            public string DisplayValue { get; set; }
            public string Value { get; set; }
            public ComboboxItem(string value, string displayValue)
            {
                Value = value;
                DisplayValue = displayValue;
            }
        }
        private IContainer components;
        /// <summary>
        /// Null until GetValues receives an IndvMsDetParamsParameters, because the as-cast gives
        /// null for any other container type.
        /// </summary>
        private IndvMsDetParamsParameters m_Parameters;
        protected Mivotor.Common.Controls.SeparatorLine m_SeparatorLineTitle;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_TraceComboBox;
    }
}
