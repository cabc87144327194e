/*
 * Sort and group view model, exposing the report context, a default-sort flag, a sort formula,
 * case-insensitive comparison of text results, and a setting that reports only the last row of
 * each group. A separate options interface tells whether grouping is enabled.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
	internal interface ISortAndGroupViewModel : IViewModel, IObjectWithChangeCommandTarget
	{
		IReportObject ReportContext { get; }

		bool UseDefaultSortOrder { get; set; }
		string SortFormula { get; set; }
		bool IgnoreCaseComparingTextResults { get; set; }
		bool ReportOnlyLastRowOfGroup { get; set; }

		void ShowSortAndGroupPropertiesDialog();
	}

	internal interface ISortAndGroupViewModelOptions
	{
		bool EnableGrouping { get; }
	}
}
