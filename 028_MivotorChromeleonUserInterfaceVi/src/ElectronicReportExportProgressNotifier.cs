/*
 * Shows per-injection progress of an electronic report export in the export dialog handed to the
 * base class, guarding every dialog access against a null dialog. It also answers every overwrite
 * question itself, so the export runs without prompting the user.
 */
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    internal class ElectronicReportExportProgressNotifier : BatchExportProgressNotifier
    {
        public ElectronicReportExportProgressNotifier(IExportFileProgressDialog progressDialog)
            : base(progressDialog)
        { }

        public override void NotifyPreparingInjection(string injName, int progressValue)
        {
            // With no dialog the call does nothing: no text and no progress value are updated.
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = string.Format(Properties.Resources.ProgressPreparingInjectionReport, injName);
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }

        public override void NotifyExportingInjection(BatchReportInjectionInfo injInfo, string fileName, FileFormat fileFormat, int progressValue)
        {
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = string.Format(Properties.Resources.ProgressExportingInjectionReport, injInfo.InjectionName);
                // Line3 shows the target file through ReduceFileName, while Line2 names the
                // injection.
                ProgressDialog.Line3 = string.Format(Properties.Resources.ProgressExportingFile, ReduceFileName(fileName));
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }

        public override OverwriteFileResult AskForOverwritingFile(string fileName)
        {
            // The same fixed result is returned for every file name, without asking the user.
            return new OverwriteFileResult(true, true);
        }
    }
}
