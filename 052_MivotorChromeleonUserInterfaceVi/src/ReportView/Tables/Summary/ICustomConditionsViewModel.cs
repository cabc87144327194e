/*
 * Custom-conditions view model holding the conditions as an XML string, and getting or creating a
 * database query support object for the current injection list.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	internal interface ICustomConditionsViewModel : IViewModel
	{
		string CustomConditionsXml { get; set; }
		ISupportDataBaseQuery GetOrCreateSupportDataBaseQueryForCurrentInjectionList();
	}
}
