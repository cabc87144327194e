/*
 * Edits one optional time in minutes: a check box turns the time on, and a number field holds it.
 * FillControls loads an OptionalTimeParameterDescription and keeps it, and GetValues writes the
 * time back or clears it. A context change resets the field's limits to the chromatogram and shows
 * the kept time again.
 */
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    /// <summary>
    /// Editor for the optional time of <see cref="OptionalTimeParameterDescription"/>: a check box that
    /// switches the time on, and the time, limited to the time range of the chromatogram of the context.
    /// </summary>
    internal class OptionalTimeParameterEditorControl : BaseParameterEditorControl
    {
        private readonly CheckBox m_HasTimeCheckBox;
        private readonly NumericUpDownExt m_TimeNumericUpDown;
        private OptionalTimeParameterDescription m_EditedParameters;

        public OptionalTimeParameterEditorControl()
            : this("Retention time")
        {
        }

        /// <summary>
        /// Protected so derived editors can label the check box with another time name; the public
        /// constructor passes "Retention time".
        /// </summary>
        protected OptionalTimeParameterEditorControl(string timeName)
        {
            m_HasTimeCheckBox = new CheckBox { Text = timeName, AutoSize = true, Location = new Point(0, 3) };
            m_TimeNumericUpDown = new NumericUpDownExt { Location = new Point(120, 0), Width = 80, Maximum = 999, DecimalPlaces = 3, Increment = 0.1m };
            var unitLabel = new Label { Text = "min", AutoSize = true, Location = new Point(205, 3) };
            Controls.AddRange(new Control[] { m_HasTimeCheckBox, m_TimeNumericUpDown, unitLabel });
            Size = new Size(240, 24);

            m_HasTimeCheckBox.CheckedChanged += (s, e) => m_TimeNumericUpDown.Enabled = m_HasTimeCheckBox.Checked;
            // The field stays disabled until FillControls or the check box turns it on.
            m_TimeNumericUpDown.Enabled = false;
            AttachEventHandlerToControls();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            // The parameters are kept so OnContextChanged can restore the time. A null Time leaves
            // the field's old number in place.
            m_EditedParameters = (OptionalTimeParameterDescription) parameters;
            m_HasTimeCheckBox.Checked = m_EditedParameters.Time.HasValue;
            if (m_EditedParameters.Time.HasValue)
                m_TimeNumericUpDown.SafeSetValue(m_EditedParameters.Time.Value);
            m_TimeNumericUpDown.Enabled = m_HasTimeCheckBox.Checked;
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            ((OptionalTimeParameterDescription) parameters).Time = m_HasTimeCheckBox.Checked ? m_TimeNumericUpDown.GetDisplayedValue() : null;
        }

        protected override void OnContextChanged()
        {
            // The time offered lies in the time range of the chromatogram; the shown time is kept.
            ParameterEditorControlUtilities.SetMinMaxToTimeRangeOfChromatogram(Context, m_TimeNumericUpDown);
            // Only a stored time is restored; with none, the field is left as the new limits leave
            // it.
            if (m_EditedParameters != null && m_EditedParameters.Time.HasValue)
                m_TimeNumericUpDown.SafeSetValue(m_EditedParameters.Time.Value);
        }
    }
}
