using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Interface for commands which deal with a cell range change operation.
    /// </summary>
    internal interface ICellRangeChangeCommand 
        : ISheetChangeCommand
    {
        /// <summary>
        /// Gets or sets the cell range.
        /// </summary>
        /// <value>The cell range.</value>
        CellRange Range { get; set; }

        /// <summary>
        /// Gets the number of rows that objects with text like ReportTables or ReportCharts are overlying.
        /// Autogrowing should not react to this limitation additionally.
        /// </summary>
        /// <value>The number of overlying rows.</value>
        int? NumberOfOverlyingReportTableRows { get; }
    }
}
