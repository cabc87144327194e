/*
 * Connects an AdductControl to an AdductParameters container in the report-formula parameter
 * editor. FillControls copies the container's AdductValue into the control, while m_Binding keeps
 * the ValueChanged this raises from being written back. GetValues only remembers the container;
 * after that, each control change is written into it by OnAdductChanged.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.Spectrum.Ms.Adducts;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
    public partial class AdductParameterEditor : BaseParameterEditorControl
    {
        private AdductParameters m_Parameters;
        private bool m_Binding = false;

        public AdductParameterEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler is attached only outside design mode, so the designer never writes into
        /// parameters.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                m_AdductControl.ValueChanged += OnAdductChanged;
            }

            base.OnLoad(e);
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            m_Binding = true;

            // A direct cast: any container other than AdductParameters throws here.
            AdductParameters adductParameters = (AdductParameters)parameters;
            m_AdductControl.AdductValue = adductParameters.AdductValue;

            m_Binding = false;
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            // Uses as, so a container of another type leaves m_Parameters null.
            this.m_Parameters = parameters as AdductParameters;
        }

        private void OnAdductChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                m_Parameters.AdductValue = m_AdductControl.AdductValue;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Make sure we unhook...
            if (disposing)
            {
                if (m_AdductControl != null)
                {
                    m_AdductControl.ValueChanged -= OnAdductChanged;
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
