using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.LogControl
{
    /// <summary>
    /// Shows the log of an electronic report's creation (written from the callers in 028): the print log of
    /// the batch print engine that rendered the report, grouped by injection or sheet.
    /// </summary>
    internal class ElectronicReportCreationLogDialog : PrintLogDialog
    {
        public ElectronicReportCreationLogDialog(PrintLog printLog)
            : base(printLog)
        {
            Text = Resources.ElectronicReportCreationLogDialogTitle;
        }
    }
}
