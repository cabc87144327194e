/*
 * Edits an IntensityParameters object inside a WinForms editor control. GetValues keeps a
 * reference to the object and words the two radio-button captions for relative or absolute
 * intensity. FillControls then copies the value type, ordinal and masses into the controls while
 * m_Binding is set. After that, radio, text and value-control events go through UpdateParameters,
 * which writes the control state straight back into that same stored object. Validation flags the
 * masses box when range mode is chosen but no mass could be parsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum
{
    /// <summary>
    /// Default editor control for intensity parameters.
    /// </summary>
    public class IntensityParameterEditor : BaseParameterEditorControl
    {
        #region private fields
        private IntensityParameters m_Parameters;
        /// <summary>
        /// True only while FillControls is pushing values into the controls; UpdateParameters
        /// checks it so the change events raised by those assignments don't write partly filled
        /// control state back into the parameters.
        /// </summary>
        private bool m_Binding;

        /// <summary>
        /// Used both to split typed masses and to join stored ones, so text such as "100.5;200"
        /// reads as two masses and is written back in the same form.
        /// </summary>
        private static readonly char s_ListSeparator = ';';
        #endregion

        #region constructors
        /// <summary>
        /// Instantiates a new instance of the <see cref="IntensityParameterEditor"/> class.
        /// </summary>
        public IntensityParameterEditor()
        {
            this.InitializeComponent();
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Raises the <see cref="Control.Load"/> event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The value-changed handler is attached here, at run time only, so the designer never
            // routes value changes into UpdateParameters.
            if (!this.DesignMode)
            {
                m_ComputeValuePropertiesControl.ValueChanged += this.OnValueChanged;
            }
            base.OnLoad(e);
        }
        #endregion

        #region BaseParameterEditorControl implementation
        /// <summary>
        /// Gets the values from the parameter container and stores it in the member variables.
        /// </summary>
        protected override void GetValues(IParameterContainer parameters)
        {
            // A container of another type leaves m_Parameters null; the captions then stay
            // unchanged and UpdateParameters skips every write.
            m_Parameters = parameters as IntensityParameters;
            if (m_Parameters == null)
            {
                return;
            }
            string valueText = m_Parameters.Relative
                ? MassSpectrumResources.RelativeIntensity_DisplayName
                : MassSpectrumResources.Intensity_DisplayName;
            // The chosen intensity name goes into both captions through the resource format
            // strings, formatted with the current culture.
            m_RadioButtonOrdinal.Text = string.Format(CultureInfo.CurrentCulture,
                MassSpectrumResources.ComputeOrdinalValue_Text, valueText);
            m_RadioButtonRange.Text = string.Format(CultureInfo.CurrentCulture,
                MassSpectrumResources.ComputeRangeValue_Text, valueText);
        }

        /// <summary>
        /// Fill the controls with the values of the parameter container.
        /// </summary>
        protected override void FillControls(IParameterContainer parameters)
        {
            var intensityParameters = parameters as IntensityParameters;
            try
            {
                // The finally block clears the flag even if a control setter throws, so later user
                // edits are not ignored for good.
                m_Binding = true;
                this.UpdateControls(intensityParameters);
            }
            finally
            {
                m_Binding = false;
            }
        }
        #endregion

        #region private methods
        private void OnTypeChanged(object sender, EventArgs e)
        {
            // UpdateParameters runs before the enabling, so the parameters reflect the new radio
            // state; ordinal settings are then usable only in ordinal mode and the masses box only
            // in range mode.
            this.UpdateParameters();
            m_ComputeValuePropertiesControl.Enabled = m_RadioButtonOrdinal.Checked;
            m_TextBoxMasses.Enabled = m_RadioButtonRange.Checked;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            this.UpdateParameters();
        }

        /// <summary>
        /// Handles Validating for the editor itself, both radio buttons and the masses box. In
        /// range mode the check runs when the whole editor validates or when the box holds text:
        /// text "abc" parses to no masses and cancels, while an empty box validated on its own
        /// passes.
        /// </summary>
        private void OnValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_RadioButtonRange.Checked && (sender == this || !string.IsNullOrEmpty(m_TextBoxMasses.Text)))
            {
                // Cancels only when parameters are bound and the parsed mass list is empty.
                e.Cancel = m_Parameters != null && !m_Parameters.Masses.Any();
            }

            if (e.Cancel)
            {
                m_ErrorProvider.SetError(m_TextBoxMasses, MassSpectrumResources.InvalidMass_Error);
            }
            else
            {
                // An empty message clears any error shown earlier beside the masses box.
                m_ErrorProvider.SetError(m_TextBoxMasses, string.Empty);
            }
        }

        /// <summary>
        /// Value type and ordinal are copied in every mode, but the mass list is rebuilt only in
        /// range mode, so in ordinal mode earlier masses stay in the parameters.
        /// </summary>
        private void UpdateParameters()
        {
            if (!m_Binding && m_Parameters != null)
            {
                m_Parameters.ValueType = m_ComputeValuePropertiesControl.ValueType;
                m_Parameters.ValueOrdinal = m_ComputeValuePropertiesControl.ValueOrdinal;

                if (m_RadioButtonRange.Checked)
                {
                    m_Parameters.Masses.Clear();
                    string[] textMasses = m_TextBoxMasses.Text.Split(s_ListSeparator);
                    foreach (string textMass in textMasses)
                    {
                        double mass;
                        // Entries that don't parse under the current culture are dropped silently:
                        // "100; x; 250.5" yields 100 and 250.5 where '.' is the decimal mark.
                        if (double.TryParse(textMass.Trim(), out mass))
                        {
                            m_Parameters.Masses.Add(mass);
                        }
                    }

                    // Any parsed mass forces the value type to Mass, which is the same test
                    // UpdateControls uses to pick range mode on the next fill.
                    if (m_Parameters.Masses.Any() && m_Parameters.ValueType != ComputeValueType.Mass)
                    {
                        m_Parameters.ValueType = ComputeValueType.Mass;
                    }
                }
            }
        }

        private void UpdateControls(IntensityParameters parameters)
        {
            m_ComputeValuePropertiesControl.ValueType = parameters.ValueType;
            m_ComputeValuePropertiesControl.ValueOrdinal = parameters.ValueOrdinal;
            m_TextBoxMasses.Text = parameters.Masses.ToDelimitedString(s_ListSeparator.ToString());
            // Range is checked exactly when the value type is Mass, and ordinal gets the opposite,
            // so exactly one radio button ends up checked.
            m_RadioButtonRange.Checked = parameters.ValueType == ComputeValueType.Mass;
            m_RadioButtonOrdinal.Checked = !m_RadioButtonRange.Checked;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox m_TextBoxMasses;
        private Syncfusion.Windows.Forms.Tools.AutoLabel autoLabel2;
        private System.Windows.Forms.Label label1;
        private ComputeValuePropertiesControl m_ComputeValuePropertiesControl;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonOrdinal;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonRange;
        private ErrorProvider m_ErrorProvider;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(IntensityParameterEditor));
            this.m_TextBoxMasses = new System.Windows.Forms.TextBox();
            this.autoLabel2 = new Syncfusion.Windows.Forms.Tools.AutoLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.m_ComputeValuePropertiesControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum.ComputeValuePropertiesControl();
            this.m_RadioButtonOrdinal = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_RadioButtonRange = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonOrdinal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonRange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_TextBoxMasses
            // 
            resources.ApplyResources(this.m_TextBoxMasses, "m_TextBoxMasses");
            this.m_TextBoxMasses.Name = "m_TextBoxMasses";
            this.m_TextBoxMasses.TextChanged += new System.EventHandler(this.OnValueChanged);
            this.m_TextBoxMasses.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            // 
            // autoLabel2
            // 
            this.autoLabel2.DX = 205;
            this.autoLabel2.DY = 3;
            resources.ApplyResources(this.autoLabel2, "autoLabel2");
            this.autoLabel2.LabeledControl = this.m_TextBoxMasses;
            this.autoLabel2.Name = "autoLabel2";
            this.autoLabel2.Position = Syncfusion.Windows.Forms.Tools.AutoLabelPosition.Left;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_ComputeValuePropertiesControl
            // 
            resources.ApplyResources(this.m_ComputeValuePropertiesControl, "m_ComputeValuePropertiesControl");
            this.m_ComputeValuePropertiesControl.Name = "m_ComputeValuePropertiesControl";
            // 
            // m_RadioButtonOrdinal
            // 
            resources.ApplyResources(this.m_RadioButtonOrdinal, "m_RadioButtonOrdinal");
            this.m_RadioButtonOrdinal.Name = "m_RadioButtonOrdinal";
            this.m_RadioButtonOrdinal.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadioButtonOrdinal.ThemesEnabled = false;
            this.m_RadioButtonOrdinal.CheckChanged += new System.EventHandler(this.OnTypeChanged);
            this.m_RadioButtonOrdinal.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            // 
            // m_RadioButtonRange
            // 
            resources.ApplyResources(this.m_RadioButtonRange, "m_RadioButtonRange");
            this.m_RadioButtonRange.Name = "m_RadioButtonRange";
            this.m_RadioButtonRange.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_RadioButtonRange.ThemesEnabled = false;
            this.m_RadioButtonRange.CheckChanged += new System.EventHandler(this.OnTypeChanged);
            this.m_RadioButtonRange.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // IntensityParameterEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RadioButtonRange);
            this.Controls.Add(this.m_RadioButtonOrdinal);
            this.Controls.Add(this.m_ComputeValuePropertiesControl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.autoLabel2);
            this.Controls.Add(this.m_TextBoxMasses);
            this.Name = "IntensityParameterEditor";
            this.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonOrdinal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonRange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion
    }
}
