using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
using Mivotor.Common.Controls.ProgressControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers
{
    /// <summary>
    /// The <see cref="BatchReportProgressNotifier"/> for printing.
    /// </summary>
    public class BatchPrintProgressNotifier : BatchReportProgressNotifier
    {
        #region Private Fields
        /// <summary>
        /// Counts the pages that still have to print; it goes up for each prepared sheet and down
        /// for each printed sheet.
        /// </summary>
        private int m_TotalNumberOfPages;
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchPrintProgressNotifier"/> class.
        /// </summary>
        /// <param name="progressDialog">See <see cref="BatchReportProgressNotifier.ProgressDialog"/>.</param>
        public BatchPrintProgressNotifier(IProgressDialog progressDialog)
            : base(progressDialog)
        {
        }
        #endregion

        /// <summary>
        /// Initializes the progress dialog (title, label, maximum value and progress) and the
        /// internal variables.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="label">The label.</param>
        /// <param name="maxProgressValue">The maximum progress value.</param>
        public override void InitializeProgress(string title, string label, int maxProgressValue)
        {
            base.InitializeProgress(title, label, maxProgressValue);
            // Reset after base initialization, so pages from an earlier run are not carried over.
            m_TotalNumberOfPages = 0;
        }

        /// <summary>
        /// Notifies that a sheet will be prepared with <paramref name="numberOfPages"/>.
        /// </summary>
        /// <param name="sheetName">The name of the sheet.</param>
        /// <param name="numberOfPages">The number of pages.</param>
        public override void NotifyPreparingSheet(string sheetName, int numberOfPages)
        {
            // Called once per sheet during preparation, before printing begins, so the running
            // total is complete by the time the first sheet prints.
            m_TotalNumberOfPages += numberOfPages;
        }

        /// <summary>
        /// Notifies about printing <paramref name="injInfo "/>.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="printerName">The name of the selected printer.</param>
        /// <param name="progressValue">The current progress value.</param>
        public virtual void NotifyPrintingInjection(BatchReportInjectionInfo injInfo, string printerName, int progressValue)
        {
            if (ProgressDialog != null)
            {
                var info = string.Format(Resources.ProgressPrintingInjection, injInfo.InjectionName, printerName);
                ProgressDialog.Line2 = info;
                BatchReportLog.Info(info);
                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }

        /// <summary>
        /// Notifies about printing <paramref name="sheetInfo"/> for <paramref name="injInfo"/>.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="sheetInfo">The sheet info.</param>
        /// <param name="progressValue">The current progress value.</param>
        public virtual void NotifyPrintingSheet(BatchReportInjectionInfo injInfo, BatchReportSheetInfo sheetInfo, int progressValue)
        {
            if (ProgressDialog != null)
            {
                // Subtracted only when a dialog exists, because the count is used only for Line3.
                // The value can go negative if the prepared and printed page counts disagree.
                m_TotalNumberOfPages -= sheetInfo.NumberOfPages;
                // Shows the pages left after this sheet, for example 12 prepared, 3 for this
                // sheet, 9 shown.
                ProgressDialog.Line3 = string.Format(Resources.ProgressNumberOfRemainingPages, m_TotalNumberOfPages);

                if (BatchReportLog.IsInfoEnabled)
                {
                    BatchReportLog.InfoFormat("Printing sheet '{0}' for injection '{1}'",
                                              sheetInfo.SheetName, injInfo.InjectionName);
                }

                UpdateProgressValue(progressValue, MaxProgressValue);
            }
        }

        /// <summary>
        /// Notifies about printing <paramref name="sheetInfo"/> for <paramref name="injInfo"/>.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="sheetInfo">The sheet info.</param>
        public virtual void NotifyPrintedSheet(BatchReportInjectionInfo injInfo, BatchReportSheetInfo sheetInfo)
        {
            // Only successes are recorded here; printing errors reach the log through other
            // notifications.
            ReportLog.AddLogItem(new SheetLogItem(sheetInfo.SheetName, injInfo.Injection, true, string.Empty));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Printed sheet '{0}' for injection '{1}'",
                                          sheetInfo.SheetName, injInfo.InjectionName);
            }
        }

        /// <summary>
        /// Notifies that the printing was finished.
        /// </summary>
        public virtual void NotifyPrintingFinished(BatchReportInfo reportInfo, string dataItemName)
        {
            string msg;
            if (!string.IsNullOrEmpty(dataItemName))
            {
                // The total page count comes from reportInfo, not from m_TotalNumberOfPages, which
                // should be zero by the end of the run.
                msg = string.Format(Resources.PrintingFinished, reportInfo.TotalNumberOfPages, dataItemName);
            }
            else
            {
                msg = string.Format(Resources.PrintingInjectionsFinished, reportInfo.TotalNumberOfPages);
            }

            ReportLog.AddLogItem(new LogItem(LogItemType.Info, msg));
            BatchReportLog.Info(msg);
        }

        /// <summary>
        /// Notifies that an electronic report was generated in the electronic report definition file.
        /// </summary>
        /// <param name="eReport">The generated electronic report.</param>
        public virtual void NotifyElectronicReportGenerated(IElectronicReport eReport)
        {
            var msg = string.Format(Resources.ElectronicReportGenerated, eReport.Name);

            ReportLog.AddLogItem(new LogItem(LogItemType.Info, msg));
            BatchReportLog.Info(msg);
        }

        /// <summary>
        /// Notifies that no electronic report was generated.
        /// </summary>
        /// <param name="noSheetsToFreeze">True, when no sheets were marked with the <see cref="nFreezeForElectronicReport"/> formula.</param>
        public virtual void NotifyNoElectronicReportGenerated(bool noSheetsToFreeze)
        {
            string msg;
            if (noSheetsToFreeze)
            {
                msg = Resources.NoElectronicReportGeneratedNoSheetsToFreeze;
            }
            else
            {
                msg = Resources.NoElectronicReportGenerated;
            }

            // Logged as an Error item, so the print log's HasError becomes true.
            ReportLog.AddLogItem(new LogItem(LogItemType.Error, msg));
            BatchReportLog.Error(msg);
        }

        /// <summary>
        /// Creates the report log.
        /// </summary>
        protected override ReportLog.ReportLog CreateReportLog()
        {
            return new PrintLog();
        }
    }
}
