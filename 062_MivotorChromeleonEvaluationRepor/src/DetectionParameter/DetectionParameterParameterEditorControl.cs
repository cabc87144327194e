using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
    /// <summary>
    /// Editor for the optional time of a detection parameter variable (<see cref="OptionalTimeParameterDescription"/>):
    /// a check box that asks for the value in effect at a retention time, and that time, limited to the time
    /// range of the chromatogram of the context. Unchecked, the variable reports the value at the start.
    /// </summary>
    internal class DetectionParameterParameterEditorControl : BaseParameterEditorControl
    {
        private readonly CheckBox m_HasTimeCheckBox;
        private readonly NumericUpDownExt m_TimeNumericUpDown;
        private OptionalTimeParameterDescription m_Parameters;

        public DetectionParameterParameterEditorControl()
        {
            m_HasTimeCheckBox = new CheckBox { Text = "At retention time", AutoSize = true, Location = new Point(0, 3) };
            m_TimeNumericUpDown = new NumericUpDownExt { Location = new Point(130, 0), Width = 80, Maximum = 999, DecimalPlaces = 3, Increment = 0.05m };
            var unitLabel = new Label { Text = "min", AutoSize = true, Location = new Point(215, 3) };
            Controls.AddRange(new Control[] { m_HasTimeCheckBox, m_TimeNumericUpDown, unitLabel });
            Size = new Size(260, 24);

            m_HasTimeCheckBox.CheckedChanged += (s, e) => m_TimeNumericUpDown.Enabled = m_HasTimeCheckBox.Checked;
            m_TimeNumericUpDown.Enabled = false;
            AttachEventHandlerToControls();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            m_Parameters = (OptionalTimeParameterDescription) parameters;
            m_HasTimeCheckBox.Checked = m_Parameters.Time.HasValue;
            if (m_Parameters.Time.HasValue)
            {
                m_TimeNumericUpDown.SafeSetValue(m_Parameters.Time.Value);
            }
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            ((OptionalTimeParameterDescription) parameters).Time = m_HasTimeCheckBox.Checked ? m_TimeNumericUpDown.GetDisplayedValue() : null;
        }

        protected override void OnContextChanged()
        {
            // The times offered are those of the chromatogram; a time already set is kept.
            ParameterEditorControlUtilities.SetMinMaxToTimeRangeOfChromatogram(Context, m_TimeNumericUpDown);
            if (m_Parameters != null && m_Parameters.Time.HasValue)
            {
                m_TimeNumericUpDown.SafeSetValue(m_Parameters.Time.Value);
            }
        }
    }
}
