/*
 * Edits a single wavelength with one numeric box. FillControls and GetValues copy the value
 * between the box and WavelengthParameters. When the context changes, the box range follows the
 * spectrum's scan axis if one is found and that axis fits in a decimal; otherwise it falls back to
 * 1 to 999.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    internal class WavelengthParameterEditorControl : BaseParameterEditorControl
    {
        #region Constructor

        public WavelengthParameterEditorControl()
        {
            InitializeComponent();
            AttachEventHandlerToControls();
        }

        #endregion

        #region BaseParameterEditorControl override

        protected override void FillControls(IParameterContainer parameters)
        {
            // parameters must be a WavelengthParameters; any other type gives null from the as
            // cast, and the next line then throws.
            var wavelengthParameters = parameters as WavelengthParameters;
            numericUpDown.SafeSetValue(wavelengthParameters.Wavelength);
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            var wavelengthParameters = parameters as WavelengthParameters;
            wavelengthParameters.Wavelength = numericUpDown.GetDisplayedValue();
        }

        protected override void OnContextChanged()
        {
            var spectrum = ParameterEditorControlUtilities.TryGetSpectrum(Context, TriggerFormulaNode);
            // Remains false when there is no spectrum or SetRange overflows, and in both cases the
            // fallback range below is used.
            bool rangeSet = false;
            if (spectrum != null)
            {
                try
                {
                    numericUpDown.SetRange(spectrum.ScanAxis);
                    rangeSet = true;
                }
                catch (OverflowException)
                {
                    // this will occur if axis.Min/Max exceeds decimal range
                    // in this case, just ignore it, as the failsafe values
                    // will be used
                }
            }

            if (!rangeSet)
            {
                // Same 1 to 999 fallback that the sub range editor uses.
                numericUpDown.SetDecimalRange(1, 999);
            }
        }

        #endregion

        #region Disposing code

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
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WavelengthParameterEditorControl));
            this.unitLabel = new System.Windows.Forms.Label();
            this.wavelengthLabel = new System.Windows.Forms.Label();
            this.numericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // unitLabel
            // 
            resources.ApplyResources(this.unitLabel, "unitLabel");
            this.unitLabel.Name = "unitLabel";
            // 
            // wavelengthLabel
            // 
            resources.ApplyResources(this.wavelengthLabel, "wavelengthLabel");
            this.wavelengthLabel.Name = "wavelengthLabel";
            // 
            // numericUpDown
            // 
            resources.ApplyResources(this.numericUpDown, "numericUpDown");
            this.numericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.numericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.numericUpDown.DecimalPlaces = 1;
            this.numericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.VisualStyle = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            // 
            // WavelengthParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.unitLabel);
            this.Controls.Add(this.wavelengthLabel);
            this.Controls.Add(this.numericUpDown);
            this.Name = "WavelengthParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Label unitLabel;
        private Label wavelengthLabel;
        private NumericUpDownExt numericUpDown;

        #endregion
    }
}
