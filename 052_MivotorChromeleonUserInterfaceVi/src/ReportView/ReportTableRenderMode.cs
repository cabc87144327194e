/*
 * The three modes that IReportEnvironmentSettings.RenderMode can report.
 */
using Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    public enum ReportTableRenderMode { Normal, ShowFormulas, FormattedSerialization }
}
