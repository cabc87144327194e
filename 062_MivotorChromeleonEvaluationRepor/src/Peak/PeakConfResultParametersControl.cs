/*
 * Edits the trace number of a peak confirmation result parameter set, where 0 means all traces and
 * any other value picks one trace. One radio button selects all traces, and the other enables a
 * spinner for a single trace number. GetValues keeps the parameter object, and FillControls sets
 * the radio buttons and the spinner from its TraceNumber. The radio button handler and the
 * Validated handler write the choice back to that same object.
 */
using System;
using System.Windows.Forms;

using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public partial class PeakConfResultParametersControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Stays null until GetValues receives a PeakConfirmationResultParameters; while it is
        /// null, the handlers only update whether the spinner is enabled.
        /// </summary>
        private PeakConfirmationResultParameters m_Parameters;

        public PeakConfResultParametersControl()
        {
            InitializeComponent();
        }

        private void OnRadioButton_CheckChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, so it reads their current checked states
            // rather than the sender; the spinner is usable only in single-trace mode.
            m_TraceNoNumericUpDown.Enabled = m_TraceRadioButton.Checked;
            if (m_Parameters != null)
            {
                if (m_AllRadioButton.Checked)
                {
                    m_Parameters.TraceNumber = 0;
                }
                else
                {
                    m_Parameters.TraceNumber = (int)Math.Min(m_TraceNoNumericUpDown.Value, int.MaxValue);
                }
            }
        }

        private void OnTraceNoNumericUpDown_Validated(object sender, EventArgs e)
        {
            if (m_Parameters != null)
            {
                m_Parameters.TraceNumber = (int)Math.Min(m_TraceNoNumericUpDown.Value, int.MaxValue);
            }
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            base.GetValues(parameters);
            m_Parameters = parameters as PeakConfirmationResultParameters;
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            PeakConfirmationResultParameters derivedParameters = parameters as PeakConfirmationResultParameters;
            if (derivedParameters != null)
            {
                // A TraceNumber of 0 selects all traces; any other value selects single-trace mode
                // and is shown in the spinner.
                if (derivedParameters.TraceNumber == 0)
                {
                    m_AllRadioButton.Checked = true;
                }
                else
                {
                    m_TraceRadioButton.Checked = true;
                    // Values outside the spinner's range are clamped, so a negative TraceNumber
                    // such as -3 is shown as 1.
                    if (derivedParameters.TraceNumber < m_TraceNoNumericUpDown.Minimum)
                    {
                        m_TraceNoNumericUpDown.Value = m_TraceNoNumericUpDown.Minimum;
                    }
                    else if (derivedParameters.TraceNumber > m_TraceNoNumericUpDown.Maximum)
                    {
                        m_TraceNoNumericUpDown.Value = m_TraceNoNumericUpDown.Maximum;
                    }
                    else
                    {
                        m_TraceNoNumericUpDown.Value = derivedParameters.TraceNumber;
                    }
                }
            }
        }
    }
}
