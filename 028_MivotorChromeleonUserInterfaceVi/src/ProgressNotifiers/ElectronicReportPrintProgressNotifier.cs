/*
 * Shows per-injection progress of printing electronic reports in the dialog handed to the base
 * class, guarding every dialog access against a null dialog. The preparing step and the printing
 * step both rewrite Line2 and then advance progress against MaxProgressValue.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.ProgressNotifiers
{
    internal class ElectronicReportPrintProgressNotifier : BatchPrintProgressNotifier
    {
        public ElectronicReportPrintProgressNotifier(IProgressDialog progressDialog)
            : base(progressDialog)
        { }

        public override void NotifyPreparingInjection(string injName, int progressValue)
        {
            // With no dialog the call does nothing, including no progress update.
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = string.Format(Properties.Resources.ProgressPreparingInjectionReport, injName);
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }

        public override void NotifyPrintingInjection(BatchReportInjectionInfo injInfo, string printerName, int progressValue)
        {
            if (ProgressDialog != null)
            {
                // Line2 names both the injection and the printer it is sent to.
                ProgressDialog.Line2 = string.Format(Properties.Resources.ProgressPrintingInjectionReport, injInfo.InjectionName, printerName);
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }
    }
}
