/*
 * Peak criteria view model with five settable options: include identified peaks, unidentified
 * peaks or the component table, and custom condition text gated by UseCustomConditions.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal interface IPeakCriteriaViewModel : IViewModel
	{
		bool IncludeIdentifiedPeaks { get; set; }
		bool IncludeUnidentifiedPeaks { get; set; }
		bool IncludeComponentTable { get; set; }
		bool UseCustomConditions { get; set; }
		string CustomConditions { get; set; }
	}
}
