/*
 * UnknownEnumValue is 0, so a default TableInjectionSelectionMode reads as unknown.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal enum TableInjectionSelectionMode
	{
		UnknownEnumValue = 0,
		SelectedInjection,
		SummaryInjections
	}
}
