/*
 * Reuses the inherited peak selection editor unchanged and only swaps the description and
 * closest-peak texts.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
	public partial class TubePeakSelectionControl : PeakSelectionControl
	{
		/// <summary>
		/// The base constructor has already applied its designer texts, so the texts set here
		/// replace them.
		/// </summary>
		public TubePeakSelectionControl() : base()
		{
			InitializeComponent();

			m_PeakDescriptionLabel.Text = FractionVariableResources.TubePeakSelectionControl_MultiplePeaksText;
			this.m_ClosestRadioButton.Text = FractionVariableResources.TubePeakSelectionControl_ClosesRadioButtonText;
		}

	}
}
