/*
 * Shows an optional time range as a check box plus start and end number fields in minutes, laid
 * out at fixed pixel positions. FillControls copies a range parameter object into the fields and
 * remembers it, and GetValues copies the fields back. The base editor calls the
 * IParameterContainer overloads, which only cast and forward. When the context changes, the field
 * limits are reset to the chromatogram and the remembered range is shown again.
 */
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// Editor for the optional time range of <see cref="OptionalRangeParameters"/>: a check box
    /// that switches the range on, and its start and end time, limited to the time range of the
    /// chromatogram of the context. Other editors embed it for their range part.
    /// </summary>
    internal class OptionalRangeParameterEditorControl : BaseParameterEditorControl
    {
        private readonly CheckBox m_HasRangeCheckBox;
        private readonly NumericUpDownExt m_StartNumericUpDown;
        private readonly NumericUpDownExt m_EndNumericUpDown;

        public OptionalRangeParameterEditorControl()
        {
            m_HasRangeCheckBox = new CheckBox { Text = "Time range", AutoSize = true, Location = new Point(0, 3) };
            // The maximum of 999 holds only until the context sets the chromatogram's limits.
            m_StartNumericUpDown = new NumericUpDownExt { Location = new Point(100, 0), Width = 80, Maximum = 999 };
            var separatorLabel = new Label { Text = "-", AutoSize = true, Location = new Point(185, 3) };
            m_EndNumericUpDown = new NumericUpDownExt { Location = new Point(200, 0), Width = 80, Maximum = 999 };
            var unitLabel = new Label { Text = "min", AutoSize = true, Location = new Point(285, 3) };
            Controls.AddRange(new Control[] { m_HasRangeCheckBox, m_StartNumericUpDown, separatorLabel, m_EndNumericUpDown, unitLabel });
            Size = new Size(320, 24);

            // The number fields follow the check box. UpdateEnabled runs once here, so the fields
            // start disabled while a new check box is unchecked.
            m_HasRangeCheckBox.CheckedChanged += (s, e) => UpdateEnabled();
            UpdateEnabled();
            AttachEventHandlerToControls();
        }

        /// <summary>The parameters the embedding editor edits; the range part of them is shown here.</summary>
        public OptionalRangeParameters EditedParameters { get; set; }

        /// <summary>
        /// Start and end always share the same decimal places and increment; the getters read the
        /// start field only.
        /// </summary>
        public int DecimalPlaces
        {
            get { return m_StartNumericUpDown.DecimalPlaces; }
            set
            {
                m_StartNumericUpDown.DecimalPlaces = value;
                m_EndNumericUpDown.DecimalPlaces = value;
            }
        }

        public decimal Increment
        {
            get { return m_StartNumericUpDown.Increment; }
            set
            {
                m_StartNumericUpDown.Increment = value;
                m_EndNumericUpDown.Increment = value;
            }
        }

        public void FillControls(OptionalRangeParameters parameters)
        {
            // The parameters are kept so OnContextChanged can restore the range after the limits
            // move.
            EditedParameters = parameters;
            m_HasRangeCheckBox.Checked = parameters.HasRange;
            // With no range, the number fields keep whatever they showed before and are only
            // disabled.
            if (parameters.HasRange)
            {
                m_StartNumericUpDown.SafeSetValue(parameters.Start);
                m_EndNumericUpDown.SafeSetValue(parameters.End);
            }
            UpdateEnabled();
        }

        public void GetValues(OptionalRangeParameters parameters)
        {
            parameters.HasRange = m_HasRangeCheckBox.Checked;
            // Start and End are written even when the range is off, taking the displayed numbers.
            parameters.Start = m_StartNumericUpDown.GetDisplayedValue();
            parameters.End = m_EndNumericUpDown.GetDisplayedValue();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            // A container of any other type makes the cast throw.
            FillControls((OptionalRangeParameters) parameters);
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            GetValues((OptionalRangeParameters) parameters);
        }

        protected override void OnContextChanged()
        {
            // The range offered is the time range of the chromatogram; the shown range is kept.
            ParameterEditorControlUtilities.SetMinMaxToTimeRangeOfChromatogram(Context, m_StartNumericUpDown, m_EndNumericUpDown);
            // Restoring after the limits change puts the stored start and end back into fields
            // whose range has just moved. Nothing is restored when no range is stored.
            if (EditedParameters != null && EditedParameters.HasRange)
            {
                m_StartNumericUpDown.SafeSetValue(EditedParameters.Start);
                m_EndNumericUpDown.SafeSetValue(EditedParameters.End);
            }
        }

        private void UpdateEnabled()
        {
            m_StartNumericUpDown.Enabled = m_HasRangeCheckBox.Checked;
            m_EndNumericUpDown.Enabled = m_HasRangeCheckBox.Checked;
        }
    }
}
