/*
 * Edits the trace number of a peak confirmation ratio parameter set through a single spinner.
 * GetValues keeps a reference to the parameter object, FillControls copies its trace number into
 * the spinner after clamping it to the spinner's range, and the Validated handler writes the
 * spinner value back to that same object.
 */
using System;
using System.Windows.Forms;

using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    public partial class PeakConfRatioParametersControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Stays null until GetValues receives a PeakConfirmationRatioParameters; while it is null
        /// the Validated handler writes nothing.
        /// </summary>
        private PeakConfirmationRatioParameters m_Parameters;

        public PeakConfRatioParametersControl()
        {
            InitializeComponent();
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            base.GetValues(parameters);
            m_Parameters = parameters as PeakConfirmationRatioParameters;
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            PeakConfirmationRatioParameters derivedParameters = parameters as PeakConfirmationRatioParameters;
            if (derivedParameters != null)
            {
                // Clamps into the spinner's range: a stored TraceNumber of 0 is below the minimum
                // of 1, so the spinner shows 1, while the parameter keeps 0 until the spinner is
                // validated.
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

        private void OnTraceNoNumericUpDown_Validated(object sender, EventArgs e)
        {
            if (m_Parameters != null)
            {
                // The designer range allows only whole numbers from 1 but goes beyond the int
                // range, so the value is capped before the cast.
                m_Parameters.TraceNumber = (int)Math.Min(m_TraceNoNumericUpDown.Value, int.MaxValue);
            }
        }
    }
}
