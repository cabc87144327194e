/*
 * Edits a fluorescence spectrum filter by wrapping a SpectrumFilterControl. The parameter value is
 * the child's invariant filter description string, and SetContext gives the child the fluorescence
 * spectral field taken from the report context.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    internal partial class FluorescenceFilterControl : ParameterControl
    {
        public FluorescenceFilterControl()
        {
            this.InitializeComponent();
        }

        public override object Value
        {
            get { return m_SpectrumFilterControl.InvariantFilterDescription; }
            // Anything other than a string becomes null through the as cast.
            set { m_SpectrumFilterControl.InvariantFilterDescription = value as string; }
        }

        public override void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
            m_SpectrumFilterControl.SpectralField = ParameterEditorControlUtilities.TryGetSpectralField(context, DetectorType.Fluorescence);
        }
    }
}
