/*
 * UnknownEnumValue is pinned to 0, so a default ColumnGrouping reads as unknown.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	public enum ColumnGrouping
	{
		UnknownEnumValue = 0,
		ByDataItem,
		ByReportVariable
	}
}
