/*
 * Settings a report table can query: its render mode, a layout mode flag, and whether a
 * table-relative row may be an additional footer row.
 */
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    public interface IReportEnvironmentSettings
    {
        ReportTableRenderMode RenderMode { get; }

        bool LayoutMode { get; }

        bool CanBeAdditionalFooterRow (IReportTable table, int relativeRow);
    }
}
