/*
 * Connects an OutputOptionControl to an OutputFormatParameters container. FillControls copies the
 * container's option into the control, with m_Binding keeping the resulting ValueChanged from
 * being written back; afterwards, control changes are written into the container last passed to
 * GetValues.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    public partial class OutputFormatParameterEditor : BaseParameterEditorControl
    {
        private OutputFormatParameters m_Parameters;
        private bool m_Binding = false;

        public OutputFormatParameterEditor()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                // Attached only at run time, never in the designer.
                m_OutputOptionControl.ValueChanged += OnOutputOptionChanged;
            }

            base.OnLoad(e);
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            m_Binding = true;

            var outputFormatParameters = (OutputFormatParameters)parameters;
            m_OutputOptionControl.OutputFormatOption = outputFormatParameters.OutputFormatOption;

            m_Binding = false;
        }

        /// <summary>
        /// Unlike FillControls, this accepts any container: one of another type leaves m_Parameters
        /// null and nothing is written. A matching container receives the control's current option
        /// at once, so it is up to date even if the user changed nothing.
        /// </summary>
        protected override void GetValues(IParameterContainer parameters)
        {
            this.m_Parameters = parameters as OutputFormatParameters;
            if (m_Parameters != null)
            {
                m_Parameters.OutputFormatOption = m_OutputOptionControl.OutputFormatOption;
            }
        }

        private void OnOutputOptionChanged(object sender, EventArgs e)
        {
            // Skips writes while FillControls is setting the control and before any container has
            // been captured.
            if (!m_Binding && m_Parameters != null)
            {
                m_Parameters.OutputFormatOption = m_OutputOptionControl.OutputFormatOption;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Make sure we unhook...
            if (disposing)
            {
                if (m_OutputOptionControl != null)
                {
                    m_OutputOptionControl.ValueChanged -= OnOutputOptionChanged;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
