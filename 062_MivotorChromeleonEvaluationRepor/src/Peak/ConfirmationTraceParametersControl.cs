/*
 * Edits the confirmation trace number of a ConfirmationTraceParameters with one number box limited
 * to 1..100. FillControls shows the stored number, and GetValues writes the box's value back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    /// <summary>Editor of the confirmation trace number of <see cref="ConfirmationTraceParameters"/>.</summary>
    internal class ConfirmationTraceParametersControl : BaseParameterEditorControl
    {
        private readonly NumericUpDown m_TraceNoNumericUpDown;

        public ConfirmationTraceParametersControl()
        {
            var label = new Label { Text = "Confirmation trace number", AutoSize = true, Location = new Point(0, 3) };
            // Trace numbers offered run from 1 to 100; stored numbers are clamped into this range
            // when shown.
            m_TraceNoNumericUpDown = new NumericUpDown { Location = new Point(160, 0), Width = 60, Minimum = 1, Maximum = 100, Value = 1 };
            Controls.AddRange(new Control[] { label, m_TraceNoNumericUpDown });
            Size = new Size(230, 24);
            AttachEventHandlerToControls();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            // A direct cast, so any other parameter container throws an InvalidCastException here.
            var traceParameters = (ConfirmationTraceParameters) parameters;
            // A stored number outside the offered range shows as the nearest number of it.
            m_TraceNoNumericUpDown.Value = Math.Max(m_TraceNoNumericUpDown.Minimum, Math.Min(m_TraceNoNumericUpDown.Maximum, traceParameters.TraceNumber));
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            ((ConfirmationTraceParameters) parameters).TraceNumber = (int) m_TraceNoNumericUpDown.Value;
        }
    }
}
