using System.Text;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
using Mivotor.Common.Controls.ProgressControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers
{
    /// <summary>
    /// The <see cref="BatchReportProgressNotifier"/> for exporting.
    /// </summary>
    public class BatchExportProgressNotifier : BatchReportProgressNotifier
    {
        #region Private Readonly Fields
        /// <summary>
        /// Held as the export-specific dialog type so the overwrite prompt can be reached; the base
        /// class keeps the same object as ProgressDialog.
        /// </summary>
        private readonly IExportFileProgressDialog m_ExportFileProgressDialog;
        #endregion

        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchExportProgressNotifier"/> class.
        /// </summary>
        /// <param name="progressDialog">See <see cref="BatchReportProgressNotifier.ProgressDialog"/>.</param>
        public BatchExportProgressNotifier(IExportFileProgressDialog progressDialog)
            : base(progressDialog)
        {
            m_ExportFileProgressDialog = progressDialog;
        }
        #endregion

        /// <summary>
        /// Asks the user whether he wants to overwrite an existing file.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        public virtual OverwriteFileResult AskForOverwritingFile(string fileName)
        {
            // Without a dialog there is nobody to ask, so the fallback below answers with both
            // flags false.
            if (m_ExportFileProgressDialog != null)
            {
                return m_ExportFileProgressDialog.AskForOverwritingFile(fileName);
            }

            // Both flags are false; what they mean is decided by OverwriteFileResult and by the
            // export code reading it.
            return new OverwriteFileResult(false, false);
        }

        /// <summary>
        /// Notifies about exporting <paramref name="injInfo"/> to <paramref name="fileName"/>.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="fileName">The name of the file to which the injection will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="progressValue">The current progress value.</param>
        public virtual void NotifyExportingInjection(BatchReportInjectionInfo injInfo, string fileName, FileFormat fileFormat,
                                                     int progressValue)
        {
            if (ProgressDialog != null)
            {
                // Line2 names the injection and Line3 the target file, shortened so a long path
                // still fits the dialog.
                ProgressDialog.Line2 = string.Format(Resources.ProgressExportingInjection, injInfo.InjectionName);
                ProgressDialog.Line3 = string.Format(Resources.ProgressExportingFile, ReduceFileName(fileName));
                UpdateProgressValue(progressValue, MaxProgressValue);

                // The level check skips building the format arguments when info logging is off.
                if (BatchReportLog.IsInfoEnabled)
                {
                    // The log gets the full file name, not the shortened one shown in the dialog.
                    BatchReportLog.InfoFormat("Exporting injection '{0}' to '{1}'", injInfo.InjectionName, fileName);
                }
            }
        }

        /// <summary>
        /// Notifies about exporting <paramref name="injection"/> to <paramref name="fileName"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="fileName">The name of the file to which the injection will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="progressValue">The current progress value.</param>
        public virtual void NotifyExportingInjection(IInjection injection, string fileName, FileFormat fileFormat,
                                                     int progressValue)
        {
            // This overload does the same as the one taking BatchReportInjectionInfo, but reads
            // the name straight from the injection.
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = string.Format(Resources.ProgressExportingInjection, injection.Name);
                ProgressDialog.Line3 = string.Format(Resources.ProgressExportingFile, ReduceFileName(fileName));
                UpdateProgressValue(progressValue, MaxProgressValue);

                if (BatchReportLog.IsInfoEnabled)
                {
                    BatchReportLog.InfoFormat("Exporting injection '{0}' to '{1}'", injection.Name, fileName);
                }
            }
        }

        /// <summary>
        /// Notifies about executing the external <paramref name="programName"/> for <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="programName">The name of the program.</param>
        /// <param name="progressValue">The current progress value.</param>
        public void NotifyExecutingProgram(IInjection injection, string programName, int progressValue)
        {
            // Like the other progress notifications, nothing is logged when there is no dialog.
            if (ProgressDialog != null)
            {
                // Here the order is swapped from the export notifications: Line2 holds the program
                // and Line3 the injection.
                ProgressDialog.Line2 = string.Format(Resources.ProgressExecutingProgram, ReduceFileName(programName));
                ProgressDialog.Line3 = string.Format(Resources.ProgressExecutingWithInjection, injection.Name);
                UpdateProgressValue(progressValue, MaxProgressValue);

                if (BatchReportLog.IsInfoEnabled)
                {
                    BatchReportLog.InfoFormat("Executing program '{0}' for injection '{1}'", programName, injection.Name);
                }
            }
        }

        /// <summary>
        /// Notifies about waiting for PDF converter.
        /// </summary>
        public void NotifyWaitingForPdfConverter()
        {
            if (ProgressDialog != null)
            {
                // The converter name is passed as a format argument, so the resource text holds
                // only a placeholder for it.
                string infoTxt = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.WaitingForPdfConverter, "Chromeleon 7 PDF Converter");
                ProgressDialog.Line2 = infoTxt;
                // Clears Line3 so that text from the previous step does not stay next to the
                // waiting message.
                ProgressDialog.Line3 = string.Empty;
                // Logged without an IsInfoEnabled check, because the string is already built for
                // the dialog.
                BatchReportLog.Info(infoTxt);
            }
        }

        /// <summary>
        /// Notifies about time out for waiting for PDF converter.
        /// </summary>
        public void NotifyWaitingForPdfConverterTimeout()
        {
            // Goes through NotifyError, so the timeout is recorded like any other error.
            NotifyError(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.WaitingForPdfConverterTimeoutLine, "Chromeleon 7 PDF Converter"));
        }

        /// <summary>
        /// Notifies about exporting <paramref name="fileName"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="fileName">The name of the file to which the injection will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        public virtual void NotifyExportedInjection(IInjection injection, string fileName, FileFormat fileFormat)
        {
            // Records a success with an empty message; this overload leaves ConcatenateFiles
            // false.
            ReportLog.AddLogItem(new FileLogItem(fileName, fileFormat, injection, true, string.Empty));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Injection '{0}' was exported to '{1}'", injection.Name, fileName);
            }
        }

        /// <summary>
        /// Notifies about exporting <paramref name="fileName"/>. Indicates, whether the injections will be concatenated.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="fileName">The name of the file to which the injection will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        public virtual void NotifyExportedInjection(IInjection injection, string fileName, FileFormat fileFormat, bool concatenateFiles)
        {
            // The concatenateFiles flag is stored so the summary can group items by the
            // concatenated target file.
            ReportLog.AddLogItem(new FileLogItem(fileName, fileFormat, injection, true, string.Empty, concatenateFiles));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Injection '{0}' was exported to '{1}'", injection.Name, fileName);
            }
        }

        /// <summary>
        /// Notifies about exporting <paramref name="fileName"/>. Indicates, whether the injections will be concatenated.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="fileName">The name of the file to which the injection will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="concatenateFiles">true, when the resulting injections will be concatenated</param>
        public virtual void NotifyExportedInjection(BatchReportInjectionInfo injInfo, string fileName, FileFormat fileFormat, bool concatenateFiles)
        {
            // The log item keeps injInfo.Injection, while the application log uses
            // injInfo.InjectionName.
            ReportLog.AddLogItem(new FileLogItem(fileName, fileFormat, injInfo.Injection, true, string.Empty, concatenateFiles));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Injection '{0}' was exported to '{1}'", injInfo.InjectionName, fileName);
            }
        }

        /// <summary>
        /// Notifies about exporting <paramref name="fileName"/>.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="fileName">The name of the file to which the injection will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        public virtual void NotifyExportedInjection(BatchReportInjectionInfo injInfo, string fileName, FileFormat fileFormat)
        {
            ReportLog.AddLogItem(new FileLogItem(fileName, fileFormat, injInfo.Injection, true, string.Empty));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Injection '{0}' was exported to '{1}'", injInfo.InjectionName, fileName);
            }
        }

        /// <summary>
        /// Notifies about exporting <paramref name="sheetInfo"/> to <paramref name="fileName"/>.
        /// </summary>
        /// <param name="injInfo">The injection info.</param>
        /// <param name="sheetInfo">The sheet info.</param>
        /// <param name="fileName">The name of the file to which the sheet will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        public virtual void NotifyExportedSheet(BatchReportInjectionInfo injInfo, BatchReportSheetInfo sheetInfo,
                                                string fileName, FileFormat fileFormat)
        {
            // A sheet success is recorded as a FileSheetLogItem, so the summary can show both the
            // sheet and the file.
            ReportLog.AddLogItem(new FileSheetLogItem(sheetInfo.SheetName, fileName, fileFormat, injInfo.Injection, true, string.Empty));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Sheet '{0}' was exported for injection '{1}' to '{2}'",
                                          sheetInfo.SheetName, injInfo.InjectionName, fileName);
            }
        }

        /// <summary>
        /// Notifies about exporting <paramref name="signalName"/> of <paramref name="injection"/> to <paramref name="fileName"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="signalName">The name of the signal.</param>
        /// <param name="fileName">The name of the file to which the signal will be exported.</param>
        /// <param name="fileFormat">The format of the file.</param>
        public virtual void NotifyExportedSignal(IInjection injection, string signalName, string fileName, FileFormat fileFormat)
        {
            // Signal successes keep the signal name in FileSignalLogItem alongside the file.
            ReportLog.AddLogItem(new FileSignalLogItem(signalName, fileName, fileFormat, injection, true, string.Empty));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("Signal '{0}' of injection '{1}' was exported to '{2}'", signalName, injection.Name, fileName);
            }
        }

        /// <summary>
        /// Notifies about executing the external <paramref name="programName"/> for <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="programName">The name of the program.</param>
        public virtual void NotifyExecutedProgram(IInjection injection, string programName)
        {
            // The program name is stored in the FileName slot of ExternalProgramLogItem.
            ReportLog.AddLogItem(new ExternalProgramLogItem(programName, injection, true, string.Empty));
            if (BatchReportLog.IsInfoEnabled)
            {
                BatchReportLog.InfoFormat("External program '{0}' was executed for injection '{1}'", programName, injection.Name);
            }
        }

        /// <summary>
        /// Notifies that the exporting was finished.
        /// </summary>
        public virtual void NotifyExportingFinished(string dataItemName)
        {
            string msg;
            // The choice of text depends only on HasError, so one failed item anywhere in the run
            // gives the "with errors" text.
            if (ReportLog.HasError)
            {
                // With a null or empty data item name, the generic injection-level text is used
                // instead.
                if (!string.IsNullOrEmpty(dataItemName))
                {
                    msg = string.Format(Resources.ExportingFinishedWithErrors, dataItemName);
                }
                else
                {
                    msg = Resources.ExportingInjectionsFinishedWithErrors;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(dataItemName))
                {
                    msg = string.Format(Resources.ExportingFinished, dataItemName);
                }
                else
                {
                    msg = Resources.ExportingInjectionsFinished;
                }
            }

            // The closing message is added as an Info item, so it never sets HasError.
            ReportLog.AddLogItem(new LogItem(LogItemType.Info, msg));
            BatchReportLog.Info(msg);
        }

        /// <summary>
        /// Notifies that an error occurs while exporting <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="errorMessage">The error message.</param>
        public void NotifyExportInjectionError(IInjection injection, FileFormat fileFormat, string errorMessage)
        {
            // The message is built before the dialog check, because the application log needs it
            // even when there is no dialog.
            var msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ExportingInjectionError, injection.Name, errorMessage);
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = msg;
                ProgressDialog.Line3 = string.Empty;
            }

            // The file name is left empty because no file was written; the error message goes into
            // the item's message.
            ReportLog.AddLogItem(new FileLogItem(string.Empty, fileFormat, injection, false, errorMessage));
            BatchReportLog.Error(msg);
        }

        /// <summary>
        /// Notifies that an error occurs when exporting <paramref name="signalName"/> of <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="signalName">The name of the signal.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="errorMessage">The error message.</param>
        public virtual void NotifyExportSignalError(IInjection injection, string signalName, FileFormat fileFormat, string errorMessage)
        {
            var msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ExportingSignalError, injection.Name, signalName, errorMessage);
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = msg;
                ProgressDialog.Line3 = string.Empty;
            }

            // Keeps the signal name with an empty file name, so the summary can still say which
            // signal failed.
            ReportLog.AddLogItem(new FileSignalLogItem(signalName, string.Empty, fileFormat, injection, false, errorMessage));
            BatchReportLog.Error(msg);
        }

        /// <summary>
        /// Notifies that an error occurs when exporting <paramref name="sheetName"/> of <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="sheetName">The name of the sheet.</param>
        /// <param name="fileFormat">The format of the file.</param>
        /// <param name="errorMessage">The error message.</param>
        public virtual void NotifyExportSheetError(IInjection injection, string sheetName, FileFormat fileFormat, string errorMessage)
        {
            var msg = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ExportingSheetError, injection.Name, sheetName, errorMessage);
            if (ProgressDialog != null)
            {
                ProgressDialog.Line2 = msg;
                ProgressDialog.Line3 = string.Empty;
            }

            // Keeps the sheet name with an empty file name; false makes this an Error item.
            ReportLog.AddLogItem(new FileSheetLogItem(sheetName, string.Empty, fileFormat, injection, false, errorMessage));
            BatchReportLog.Error(msg);
        }

        /// <summary>
        /// Notifies that an error occurs when executing <paramref name="programName"/> for <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="programName">The name of the program.</param>
        /// <param name="errorMessage">The error message.</param>
        public virtual void NotifyExecutingProgramError(IInjection injection, string programName, string errorMessage)
        {
            if (ProgressDialog != null)
            {
                // The dialog shows the short text with only the program name, while the full error
                // goes into the report log and the application log.
                ProgressDialog.Line2 = string.Format(Resources.ExecutingProgramErrorShort, programName);
                ProgressDialog.Line3 = string.Empty;
            }

            ReportLog.AddLogItem(new ExternalProgramLogItem(programName, injection, false, errorMessage));
            BatchReportLog.ErrorFormat("An error occurred during executing program '{0}' for injection '{1}': {2}",
                                       programName, injection.Name, errorMessage);
        }

        /// <summary>
        /// Reduces the size of the <paramref name="fileName"/> for displaying it in the progress dialog.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>The modified file name string.</returns>
        protected string ReduceFileName(string fileName)
        {
            // Names over 50 characters become 27 + "..." + 20 = 50 characters. A 60-character path
            // keeps characters 0–26 and the last 20. A null name throws here.
            if (fileName.Length > 50)
            {
                var result = new StringBuilder(fileName.Substring(0, 27));
                result.Append("...");
                result.Append(fileName.Substring(fileName.Length - 20));

                return result.ToString();
            }

            return fileName;
        }

        /// <summary>
        /// Creates the report log.
        /// </summary>
        protected override ReportLog.ReportLog CreateReportLog()
        {
            // Each notifier builds its own log type; the export run collects its items in an
            // ExportLog.
            return new ExportLog();
        }
    }
}
