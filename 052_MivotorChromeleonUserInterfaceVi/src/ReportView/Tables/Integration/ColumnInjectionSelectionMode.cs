/*
 * Three injection selection modes for a column; AllInjections is the default, 0.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	internal enum ColumnInjectionSelectionMode
	{
		AllInjections,
		SelectedInjection,
		FirstInjectionWithIdentifiedPeak
	}
}
