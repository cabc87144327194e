/*
 * Edits a start-to-end sub range with two numeric boxes, both kept inside a wavelength range
 * [MinimumWavelength, MaximumWavelength]. The start box may cover min to max - 1 and the end box
 * min + 1 to max. Whenever one box changes, the other box's allowed range is narrowed, so that
 * start stays at least one unit below end. The overall range comes from the spectrum's scan axis
 * when the context changes, and is 1 to 999 otherwise. FillControls copies SubRangeParameters into
 * the boxes and GetValues copies the displayed values back.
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
    internal class SubRangeParameterEditorControl : BaseParameterEditorControl
    {
        #region Constructor

        public SubRangeParameterEditorControl()
        {
            InitializeComponent();
            // The default range is applied before the ValueChanged handlers are attached, so this
            // setup does not run the clipping handlers or raise OnParameterChanged.
            SetDefaultWavelengthRange();

            m_StartNumericUpDown.ValueChanged += OnStartValueChanged;
            m_EndNumericUpDown.ValueChanged += OnEndValueChanged;
        }

        #endregion

        #region Event handler methods

        private void OnEndValueChanged(object sender, EventArgs e)
        {
            ClipRangeOfStartControlByEndValue();
            OnParameterChanged();
        }

        private void OnStartValueChanged(object sender, EventArgs e)
        {
            ClipRangeOfEndControlByStartValue();
            OnParameterChanged();
        }

        #endregion

        #region Wavelength range handling methods

        /// <summary>
        /// Lower bound of the whole wavelength range; the start box never goes below it and
        /// GetPreviousValue never returns less.
        /// </summary>
        private decimal MinimumWavelength { get; set; }

        private decimal MaximumWavelength { get; set; }

        private void ClipRangeOfEndControlByStartValue()
        {
            // Example: with start at 450.5 and a maximum of 999, the end box may range from 451.5
            // to 999; with start at 998.5 the end minimum is capped at 999.
            var min = GetNextValue(m_StartNumericUpDown.Value);
            var max = MaximumWavelength;
            SetRangeAndClampValue(m_EndNumericUpDown, min, max);
        }

        private void ClipRangeOfStartControlByEndValue()
        {
            // Mirror of the end-side clipping: with end at 300 and a minimum of 190, the start box
            // may range from 190 to 299.
            var max = GetPreviousValue(m_EndNumericUpDown.Value);
            var min = MinimumWavelength;
            SetRangeAndClampValue(m_StartNumericUpDown, min, max);
        }

        private decimal GetNextValue(decimal value)
        {
            return Math.Min(MaximumWavelength, value + 1);
        }

        private decimal GetPreviousValue(decimal value)
        {
            return Math.Max(MinimumWavelength, value - 1);
        }

        private void SetRangeAndClampValue(NumericUpDownExt control,
            decimal min, decimal max)
        {
            // Only the range is set here; anything done to the current value is left to
            // SetDecimalRange.
            control.SetDecimalRange(min, max);
        }

        #endregion

        #region Parameter conversion methods

        protected override void FillControls(IParameterContainer parameters)
        {
            // parameters must be a SubRangeParameters; any other type gives null from the as cast,
            // and the property access below then throws.
            var subRangeParameters = parameters as SubRangeParameters;
            // Reapplies the full range before the values are set, so limits narrowed by earlier
            // values do not block the new start and end; the mutual clipping is restored
            // afterwards.
            SetWavelengthRange(MinimumWavelength, MaximumWavelength);
            m_StartNumericUpDown.SafeSetValue(subRangeParameters.Start);
            m_EndNumericUpDown.SafeSetValue(subRangeParameters.End);
            ClipRangesMutually();
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            var subRangeParameters = parameters as SubRangeParameters;
            subRangeParameters.Start = m_StartNumericUpDown.GetDisplayedValue();
            subRangeParameters.End = m_EndNumericUpDown.GetDisplayedValue();
        }

        #endregion

        #region BaseParameterEditorControl override

        protected override void OnContextChanged()
        {
            var spectrum = ParameterEditorControlUtilities.TryGetSpectrum(Context, TriggerFormulaNode);
            // Fallback range used when no spectrum is found or its axis does not fit in a decimal.
            decimal min = 1, max = 999;
            if (spectrum != null)
            {
                var axis = spectrum.ScanAxis;
                try
                {
                    // The axis bounds are widened to whole numbers. Example: axis 190.3 to 400.2
                    // gives 190 to 401, so start ranges 190 to 400 and end ranges 191 to 401.
                    var axisMin = (decimal) Math.Floor(axis.Min);
                    var axisMax = (decimal) Math.Ceiling(axis.Max);
                    // Example: an axis of 200.0 to 200.0 gives 200 and 200, which becomes 200 to
                    // 201 so that start and end can still differ by one.
                    if (axisMin == axisMax)
                    {
                        // special case if the axis maximum is at a non-integral value
                        // we have to re-adjust the maximum because the user would
                        // not be able to see the maximum range
                        axisMax = axisMin + 1;
                    }
                    min = axisMin;
                    max = axisMax;
                }
                catch (OverflowException)
                {
                    // this will occur if axis.Min/Max exceeds decimal range
                    // in this case, just ignore it, as the failsafe values in
                    // min and max will be used
                }
            }

            SetWavelengthRange(min, max);
            // Clips start by end first, then end by the now clipped start, so both boxes respect
            // the new overall range.
            ClipRangesMutually();
        }

        private void SetDefaultWavelengthRange()
        {
            SetWavelengthRange((decimal)1, (decimal)999);
            ClipRangesMutually();
        }

        private void SetWavelengthRange(decimal min, decimal max)
        {
            MinimumWavelength = min;
            MaximumWavelength = max;
            m_StartNumericUpDown.Minimum = min;
            // The start maximum is one below the overall maximum and the end minimum one above the
            // overall minimum, leaving room for a range of at least one unit.
            m_StartNumericUpDown.Maximum = max - 1;
            m_EndNumericUpDown.Minimum = min + 1;
            m_EndNumericUpDown.Maximum = max;
        }

        private void ClipRangesMutually()
        {
            // Order matters: start is clipped by the current end value, then end is clipped by the
            // resulting start value.
            ClipRangeOfStartControlByEndValue();
            ClipRangeOfEndControlByStartValue();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubRangeParameterEditorControl));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.m_Label = new System.Windows.Forms.Label();
            this.m_StartNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_StartUnitLabel = new System.Windows.Forms.Label();
            this.m_ToLabel = new System.Windows.Forms.Label();
            this.m_EndNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_EndUnitLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_EndNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.m_Label);
            this.flowLayoutPanel1.Controls.Add(this.m_StartNumericUpDown);
            this.flowLayoutPanel1.Controls.Add(this.m_StartUnitLabel);
            this.flowLayoutPanel1.Controls.Add(this.m_ToLabel);
            this.flowLayoutPanel1.Controls.Add(this.m_EndNumericUpDown);
            this.flowLayoutPanel1.Controls.Add(this.m_EndUnitLabel);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // m_StartNumericUpDown
            // 
            this.m_StartNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_StartNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_StartNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_StartNumericUpDown.DecimalPlaces = 1;
            this.m_StartNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.m_StartNumericUpDown, "m_StartNumericUpDown");
            this.m_StartNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_StartNumericUpDown.Name = "m_StartNumericUpDown";
            this.m_StartNumericUpDown.VisualStyle = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            // 
            // m_StartUnitLabel
            // 
            resources.ApplyResources(this.m_StartUnitLabel, "m_StartUnitLabel");
            this.m_StartUnitLabel.Name = "m_StartUnitLabel";
            // 
            // m_ToLabel
            // 
            resources.ApplyResources(this.m_ToLabel, "m_ToLabel");
            this.m_ToLabel.Name = "m_ToLabel";
            // 
            // m_EndNumericUpDown
            // 
            this.m_EndNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_EndNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_EndNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_EndNumericUpDown.DecimalPlaces = 1;
            this.m_EndNumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.m_EndNumericUpDown, "m_EndNumericUpDown");
            this.m_EndNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_EndNumericUpDown.Name = "m_EndNumericUpDown";
            this.m_EndNumericUpDown.VisualStyle = ((Syncfusion.Windows.Forms.VisualStyle)(4));
            // 
            // m_EndUnitLabel
            // 
            resources.ApplyResources(this.m_EndUnitLabel, "m_EndUnitLabel");
            this.m_EndUnitLabel.Name = "m_EndUnitLabel";
            // 
            // SubRangeParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "SubRangeParameterEditorControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_EndNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        private FlowLayoutPanel flowLayoutPanel1;
        private Label m_Label;
        /// <summary>
        /// Start of the sub range; its allowed range is narrowed by the end box's value.
        /// </summary>
        private NumericUpDownExt m_StartNumericUpDown;
        private Label m_StartUnitLabel;
        private Label m_ToLabel;
        /// <summary>
        /// End of the sub range; its allowed range is narrowed by the start box's value.
        /// </summary>
        private NumericUpDownExt m_EndNumericUpDown;
        private Label m_EndUnitLabel;

        #endregion
    }
}
