/*
 * Collects diagnostic files and snapshots from the machine into a fresh folder under the user's
 * documents and logs every step to a summary log. A fixed list of Report entries pairs each title
 * with a sub folder and a copy or snapshot routine. GetSystemStatusReports walks that list in
 * order, runs the reports the context marks as required, and raises a summary event before and
 * after each one. Those events reach OnUpdateSummary, which prints to the console when not
 * interactive, or updates the summary list of the two-page wizard, where generation runs on a
 * worker thread. SetRequiredReportFiles lets a text file choose the reports before generation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Brimerel.Chromeleon.SystemStatusReport.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    /// <summary>
    /// The system status report wizard: the reports page chooses the reports, the summary page shows them
    /// being generated. Built with interactive false it shows nothing, and the command line drives the same
    /// report generation, the summary going to the console.
    /// </summary>
    public class SystemStatusReportWizard : Office2007Form
    {
        /// <summary>
        /// One report: its title (the key of the required reports), the sub folder of the reports folder it
        /// writes to, and the work that fills it.
        /// </summary>
        private sealed class Report
        {
            /// <summary>
            /// Run receives the summary log and the full target folder, which is the reports folder
            /// joined with SubFolder, and returns the report's status.
            /// </summary>
            public Report(string title, string subFolder, Func<ReportsSummaryLog, string, EventStatus> run)
            {
                Title = title;
                SubFolder = subFolder;
                Run = run;
            }

            public string Title { get; }
            public string SubFolder { get; }
            public Func<ReportsSummaryLog, string, EventStatus> Run { get; }
        }

        /// <summary>
        /// Shared with the reports page. It holds the required reports, the folders, the audit
        /// trail days, the summary log and the error flag.
        /// </summary>
        private readonly SystemStatusReportWizardContext m_Context;
        /// <summary>
        /// Built once in the constructor. Its order is the order in which reports run and appear in
        /// the log.
        /// </summary>
        private readonly List<Report> m_Reports;
        private WizardControl m_Wizard;
        private ReportsPage m_ReportsPage;
        private ListView m_SummaryList;
        /// <summary>
        /// Holds one image per EventStatus name, so a list item's ImageKey can be set straight from
        /// the status.
        /// </summary>
        private readonly AnimatedImageList m_StatusImages = new AnimatedImageList();

        public SystemStatusReportWizard(bool interactive)
        {
            // Set first, before any report work can log an error.
            ErrorLogging.Interactive = interactive;
            m_Context = new SystemStatusReportWizardContext
            {
                Interactive = interactive,
                BaseReportsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Resources.ReportsFolder_TopFolder),
                InstrumentAuditTrailDays = 7,
                RequiredReports = ReportsPage.PopulateRequiredReportsList()
            };
            // The sub folder name joins a fixed prefix, the machine name and the start time to the
            // second, so each wizard instance writes to its own folder. Every run of the same
            // instance reuses that folder.
            m_Context.ReportsFolder = Path.Combine(m_Context.BaseReportsFolder,
                Resources.ReportsFolder_SubFolderBase + Environment.MachineName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            m_Context.UpdateSummary += OnUpdateSummary;
            m_Reports = CreateReports();

            // Without interaction no controls are built, so m_SummaryList stays null and summaries
            // go to the console.
            if (interactive)
            {
                InitializeWizard();
            }
        }

        /// <summary>
        /// The folder the reports and the summary log are written to.
        /// </summary>
        public string ReportsFolder
        {
            get { return m_Context.ReportsFolder; }
        }

        /// <summary>
        /// Selects the reports named in the file, one report title a line; blank lines and lines starting
        /// with '#' are skipped, unknown names are reported.
        /// </summary>
        public void SetRequiredReportFiles(string path)
        {
            // Starts from the full list of report titles with every entry switched off, so only
            // the reports named in the file end up required.
            var reports = ReportsPage.PopulateRequiredReportsList();
            var titles = reports.Keys.ToList();
            titles.ForEach(title => reports[title] = false);

            // Every line is counted, blank and comment lines too, so an error names the line as it
            // stands in the file, counting from 1.
            int lineNumber = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                lineNumber++;
                string name = line.Trim();
                if (name.Length == 0 || name.StartsWith("#"))
                    continue;

                // Titles match ignoring case, and naming a report twice just sets it true twice.
                string title = titles.FirstOrDefault(item => string.Equals(item, name, StringComparison.CurrentCultureIgnoreCase));
                // An unknown name is logged and skipped, and the remaining lines are still read.
                if (title == null)
                    ErrorLogging.LogError(string.Format(Resources.ReportsLog_FileInWrongFormat, lineNumber, path, name));
                else
                    reports[title] = true;
            }
            // The whole selection is replaced only after the file has been read. File.ReadAllLines
            // throws for a missing or unreadable file before this point, which leaves the previous
            // selection in place.
            m_Context.RequiredReports = reports;
        }

        /// <summary>
        /// Generates the required reports into the reports folder and writes the summary log.
        /// </summary>
        public void GetSystemStatusReports()
        {
            // Error state is reset so a second run of the same instance starts clean.
            m_Context.ClearErrors();
            m_Context.HasErrors = false;
            try
            {
                // If the folder or the log cannot be created, nothing is generated: the error is
                // logged, HasErrors is set, and the method returns without raising any summary
                // events.
                FolderCreation.CreateFolder(ReportsFolder);
                m_Context.LogFile = new ReportsSummaryLog(ReportsFolder);
            }
            catch (Exception e)
            {
                m_Context.HasErrors = true;
                ErrorLogging.LogError(string.Format(Resources.ReportsLog_UnableToGetReports, e.Message));
                return;
            }

            ReportsSummaryLog log = m_Context.LogFile;
            WriteHeader(log);
            // With no report required, a note is logged and shown, but the loop below still runs
            // and records every report as not requested.
            if (!m_Context.RequiredReports.Values.Any(required => required))
            {
                log.Log(Resources.ReportsLog_NoReportsSpecified);
                m_Context.OnUpdateSummary(new SSREventArgs(null, EventStatus.NotRequested, Resources.ReportsLog_NoReportsSpecified));
            }

            foreach (Report report in m_Reports)
            {
                bool required;
                // A report missing from the dictionary leaves required false and is treated as not
                // requested.
                m_Context.RequiredReports.TryGetValue(report.Title, out required);
                log.OverandUnderLineLog(report.Title);

                // Starts as NotRequested so that a skipped report still gets a result line and a
                // summary entry.
                EventStatus status = EventStatus.NotRequested;
                if (required)
                {
                    m_Context.OnUpdateSummary(new SSREventArgs(report.Title, EventStatus.Executing, string.Format(Resources.Summary_Executing, report.Title)));
                    try
                    {
                        // An exception thrown by a report, for example from Directory.GetFiles on
                        // a folder it cannot read, is caught here and turns that report into
                        // Failed. The remaining reports still run.
                        status = report.Run(log, Path.Combine(ReportsFolder, report.SubFolder));
                    }
                    catch (Exception e)
                    {
                        log.Log(string.Format("{0} {1}", Resources.ReportsLog_Error, e.Message));
                        status = EventStatus.Failed;
                    }
                }

                // Only Failed counts as an error; NotPresent, such as for a missing source folder,
                // does not.
                m_Context.HasErrors |= status == EventStatus.Failed;
                log.LogResult(status);
                log.LogNewline();
                // This second event for the report replaces its Executing entry in the summary
                // list, keyed by the title.
                m_Context.OnUpdateSummary(new SSREventArgs(report.Title, status, string.Format("{0}: {1}", report.Title, StatusText(status))));
            }

            // A final warning points to the log file when any report has failed.
            if (m_Context.HasErrors)
            {
                m_Context.OnUpdateSummary(new SSREventArgs(null, EventStatus.Failed, string.Format(Resources.Summary_WarningMessage, log.LogFileName)));
            }
        }

        private static string StatusText(EventStatus status)
        {
            switch (status)
            {
                case EventStatus.Succeeded:
                    return Resources.ReportsLog_Success;
                case EventStatus.Failed:
                    return Resources.ReportsLog_Fail;
                case EventStatus.NotRequested:
                    return Resources.ReportsLog_NotRequested;
                case EventStatus.NotPresent:
                    // Adds a space to the enum name for display: "NotPresent" with a space
                    // inserted at index 3 becomes "Not Present".
                    return status.ToString().Insert(3, " ");
                default:
                    return status.ToString();
            }
        }

        private void WriteHeader(ReportsSummaryLog log)
        {
            log.OverandUnderLineLog(string.Format(Resources.ReportsLog_TitleVersion, ApplicationFolders.SsrFileVersion()));
            log.Log(string.Format("{0} {1} {2}", Resources.ReportsLog_Product, ApplicationFolders.ProductName, ApplicationFolders.ProductVersion()));
            log.Log(string.Format("{0} {1}", Resources.ReportsLog_Computer, Environment.MachineName));
            log.Log(string.Format("{0} {1}", Resources.ReportsLog_User, Environment.UserName));
            log.Log(string.Format("{0} {1}", Resources.ReportsLog_OS, Environment.OSVersion));
            log.Log(string.Format("{0} {1}", Resources.ReportsLog_DateTime, DateTime.Now));
            log.Log(string.Format("{0} {1}", Resources.ReportsLog_Folder, ReportsFolder));
            log.LogNewline();
        }

        private void OnUpdateSummary(object sender, SSREventArgs e)
        {
            // On the console, Executing events are skipped, so each report prints one line with
            // its result.
            if (!m_Context.Interactive)
            {
                if (e.Status != EventStatus.Executing)
                    Console.WriteLine(e.Message);
                return;
            }

            // Events that arrive after the form is gone, or before the list exists, are dropped.
            if (m_SummaryList == null || m_SummaryList.IsDisposed)
                return;
            // Generation runs on a worker thread, so the call is posted back to the list's UI
            // thread and handled there by this same method.
            if (m_SummaryList.InvokeRequired)
            {
                m_SummaryList.BeginInvoke(new Action(() => OnUpdateSummary(sender, e)));
                return;
            }

            // Report events are keyed by report name, so each report keeps a single row. Events
            // without a report name, such as the final warning, are keyed by their message and
            // shown with a blank first column.
            string key = e.ReportName ?? e.Message;
            // The string indexer returns null for a missing key, and Add then creates the row
            // under that key.
            ListViewItem item = m_SummaryList.Items[key] ?? m_SummaryList.Items.Add(key, e.ReportName ?? string.Empty, null);
            item.ImageKey = e.Status.ToString();
            // A new row has only its first column, so the result column is added once.
            if (item.SubItems.Count < 2)
                item.SubItems.Add(string.Empty);
            // While a report is executing, its row shows the progress message. Afterwards, report
            // rows show the status text and other rows show the message itself.
            item.SubItems[1].Text = e.Status == EventStatus.Executing ? e.Message : (e.ReportName == null ? e.Message : StatusText(e.Status));
            item.EnsureVisible();
        }

        #region Reports

        private List<Report> CreateReports()
        {
            // The product data folder is read once here and captured by the copy routines below.
            string dataFolder = ApplicationFolders.GetProductDataFolder();
            // Most reports copy files. For example, the cache report copies everything under the
            // data folder's Cache folder, sub folders included, while the root files report takes
            // only the top level of the data folder.
            return new List<Report>
            {
                new Report(Resources.ReportsPage_RootFilesTitle, Path.Combine(Resources.Reports_DataFiles, Resources.Reports_DataFiles_RootFolder),
                    (log, target) => CopyFiles(log, dataFolder, "*", SearchOption.TopDirectoryOnly, target)),
                new Report(Resources.ReportsPage_CacheFilesTitle, Resources.Reports_CacheFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, "Cache"), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_InstrumentFilesTitle, Resources.Reports_InstrConfigFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, Resources.InstrumentFolderName), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_LogFilesTitle, Resources.Reports_LogFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, "Logs"), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_IQFilesTitle, Resources.Reports_IQFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, "IQ"), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_AddInFilesTitle, Resources.Reports_AddinsFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, "AddIns"), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_SchedulerFilesTitle, Resources.Reports_SchedulerFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, "Scheduler"), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_DataVaultConfigFileTitle, Resources.Reports_DataVaultsFiles,
                    (log, target) => CopyFiles(log, Path.Combine(dataFolder, "DataVaults"), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_EventLogFilesTitle, Resources.Reports_EventLogs, WriteEventLogs),
                new Report(Resources.ReportsPage_FirewallFilesTitle, Resources.Reports_Firewall,
                    (log, target) => CopyFiles(log, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), Resources.FirewallLog_W7DefaultPath),
                        Resources.FirewallLog_DefaultFilename, SearchOption.TopDirectoryOnly, target)),
                new Report(Resources.ReportsPageServicesSnaphotFileTitle, Resources.Reports_Services, WriteServicesSnapshot),
                new Report(Resources.ReportsPage_SQLErrorFilesTitle, Resources.Reports_SQL,
                    (log, target) => CopyFiles(log, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft SQL Server"),
                        "ERRORLOG*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_AgilentICFTitle, Resources.Reports_AgilentICFFiles,
                    (log, target) => CopyFiles(log, Path.Combine(ApplicationFolders.GetApplicationDataFolder(), Resources.ReportsLog_AgilentICFDir), "*", SearchOption.AllDirectories, target)),
                new Report(Resources.ReportsPage_SetupLogsTitle, Resources.Reports_SetupLogs,
                    (log, target) => CopyFiles(log, Path.GetTempPath(), "*Setup*.log", SearchOption.TopDirectoryOnly, target)),
                new Report(Resources.ReportsPage_AuditTrailsTitle, Resources.Reports_InstrumentAuditTrails, CopyInstrumentAuditTrails),
            };
        }

        /// <summary>
        /// Copies the matching files of the source folder (keeping their relative paths) into the target
        /// folder; NotPresent when the source folder does not exist, Failed when a file could not be copied.
        /// </summary>
        private static EventStatus CopyFiles(ReportsSummaryLog log, string sourceFolder, string pattern, SearchOption option, string targetFolder,
            Func<FileInfo, bool> filter = null)
        {
            // A missing source folder is not an error: it gives NotPresent and copies nothing.
            if (!Directory.Exists(sourceFolder))
            {
                log.Log(string.Format(Resources.ReportsLog_FolderDoesNotExist, sourceFolder));
                return EventStatus.NotPresent;
            }

            int copied = 0, failed = 0;
            // Directory.GetFiles lists all matches first. An exception from it leaves this method
            // and is caught by the caller as a failed report.
            foreach (string file in Directory.GetFiles(sourceFolder, pattern, option))
            {
                // Files rejected by the filter are neither copied nor counted.
                if (filter != null && !filter(new FileInfo(file)))
                    continue;
                // The relative path keeps the folder structure. With source \Data\Logs and file
                // \Data\Logs\A\x.log, the remainder A\x.log is placed under the target folder.
                string target = Path.Combine(targetFolder, file.Substring(sourceFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                try
                {
                    // Target folders are created per file, so a source without matches leaves no
                    // target folder.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Existing target files are overwritten, so a rerun into the same folder
                    // replaces earlier copies.
                    File.Copy(file, target, true);
                    log.Log(string.Format(Resources.ReportsLog_FileCopied, file));
                    copied++;
                }
                catch (Exception e)
                {
                    log.Log(string.Format(Resources.ReportsLog_FileNotCopied, file, e.Message));
                    failed++;
                }
            }

            // Copying nothing still succeeds. A single failed file makes the report Failed even
            // when other files were copied.
            log.Log(copied == 0 ? Resources.ReportsLog_ZeroFilesCopied : string.Format(Resources.ReportsLog_NumFilesCopied, copied));
            if (failed > 0)
            {
                log.Log(string.Format(Resources.ReportsLog_FilesNotCopied, failed));
                return EventStatus.Failed;
            }
            return EventStatus.Succeeded;
        }

        private static EventStatus WriteEventLogs(ReportsSummaryLog log, string targetFolder)
        {
            // The target folder is created up front, since each event log writes its own file
            // there.
            Directory.CreateDirectory(targetFolder);
            var status = EventStatus.Succeeded;
            // The Application and System logs are written one after the other. A failure in one is
            // logged and does not stop the other, but it makes the report Failed.
            foreach (var eventLog in new[] { Tuple.Create(Resources.EventLog_Application, Resources.EventLog_ApplicationFile), Tuple.Create(Resources.EventLog_System, Resources.EventLog_SystemFile) })
            {
                string file = Path.Combine(targetFolder, eventLog.Item2);
                try
                {
                    // Each entry becomes one tab-separated line of time, type, source, instance id
                    // and message. The whole log is built in memory before the file is written.
                    var text = new StringBuilder();
                    using (var source = new EventLog(eventLog.Item1))
                    {
                        foreach (EventLogEntry entry in source.Entries)
                            text.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}", entry.TimeGenerated, entry.EntryType, entry.Source, entry.InstanceId, entry.Message).AppendLine();
                    }
                    File.WriteAllText(file, text.ToString());
                    log.Log(string.Format(Resources.EventLog_Created, eventLog.Item1, file));
                }
                catch (Exception e)
                {
                    log.Log(string.Format(Resources.EventLog_NotCreated, eventLog.Item1, e.Message));
                    status = EventStatus.Failed;
                }
            }
            return status;
        }

        private static EventStatus WriteServicesSnapshot(ReportsSummaryLog log, string targetFolder)
        {
            string file = Path.Combine(targetFolder, Resources.ServicesStatus_Filename);
            try
            {
                var text = new StringBuilder(Resources.ServicesStatus_FileHeader).AppendLine();
                // Services are sorted by service name, and each controller is disposed as soon as
                // its line is read.
                foreach (ServiceController service in ServiceController.GetServices().OrderBy(item => item.ServiceName))
                {
                    using (service)
                        text.AppendFormat("{0}\t{1}\t{2}\t{3}", service.ServiceName, service.DisplayName, service.Status, service.StartType).AppendLine();
                }
                // The folder and file are written only after all services have been read, so any
                // failure leaves no partial snapshot.
                Directory.CreateDirectory(targetFolder);
                File.WriteAllText(file, text.ToString());
                log.Log(string.Format(Resources.ReportsLog_FileCreated, file));
                return EventStatus.Succeeded;
            }
            catch (Exception e)
            {
                log.Log(string.Format(Resources.ReportsLog_ServiceStatusFailed, e.Message));
                return EventStatus.Failed;
            }
        }

        /// <summary>
        /// Copies the instrument audit trails of the last days; the audit trails are read only by a logged
        /// on user.
        /// </summary>
        private EventStatus CopyInstrumentAuditTrails(ReportsSummaryLog log, string targetFolder)
        {
            try
            {
                // Without a logged-on user the report fails at once, and an exception from the
                // logon check also counts as Failed.
                if (!LogonData.IsLoggedOn)
                {
                    log.Log(Resources.ReportsLog_AuditTrailFailed_NoAccess);
                    return EventStatus.Failed;
                }
            }
            catch (Exception e)
            {
                log.Log(string.Format(Resources.ReportsLog_AuditTrailNoAccessWithException, e.Message));
                return EventStatus.Failed;
            }

            // Only .audit files under the instrument folder that were last written within the
            // chosen number of days are copied. With 7 days, a file written 8 days ago is skipped.
            DateTime since = DateTime.Now.AddDays(-m_Context.InstrumentAuditTrailDays);
            return CopyFiles(log, Path.Combine(ApplicationFolders.GetProductDataFolder(), Resources.InstrumentFolderName), "*.audit",
                SearchOption.AllDirectories, targetFolder, file => file.LastWriteTime >= since);
        }

        #endregion

        #region Wizard

        private void InitializeWizard()
        {
            Text = Resources.ReportsLog_Title;
            Icon = Resources.SSR;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(560, 480);

            m_ReportsPage = new ReportsPage();
            ((ISsrWizardControl)m_ReportsPage).Initialize(m_Context);
            var reportsPage = new WizardControlPage();
            reportsPage.Controls.Add(m_ReportsPage);

            // One image is registered for each EventStatus under its name, matching the ImageKey
            // set in OnUpdateSummary.
            foreach (EventStatus status in Enum.GetValues(typeof(EventStatus)))
            {
                m_StatusImages.AddImage(status.ToString(), StatusImage(status));
            }
            m_SummaryList = new ListView { Dock = DockStyle.Fill, View = View.Details, SmallImageList = m_StatusImages.ImageList, FullRowSelect = true };
            m_SummaryList.Columns.Add(Resources.PageTitle_Reports, 220);
            m_SummaryList.Columns.Add(Resources.ReportsLog_Result, 300);
            var summaryPage = new WizardControlPage { Title = Resources.PageTitle_Summary, Description = Resources.PageDescription_Summary };
            summaryPage.Controls.Add(m_SummaryList);

            m_Wizard = new WizardControl { Dock = DockStyle.Fill };
            // The reports page comes first. The Next handler moves on to the summary page and
            // starts generation.
            m_Wizard.WizardPages = new[] { reportsPage, summaryPage };
            m_Wizard.NextButton_Click += OnGenerateReports;
            // Finish and Cancel both simply close the form.
            m_Wizard.FinishButton_Click += (sender, e) => Close();
            m_Wizard.CancelButton_Click += (sender, e) => Close();
            Controls.Add(m_Wizard);
        }

        private static System.Drawing.Image StatusImage(EventStatus status)
        {
            switch (status)
            {
                case EventStatus.Requested: return Resources.SSRStatusRequested;
                case EventStatus.NotRequested: return Resources.SSRStatusNotRequested;
                case EventStatus.Executing: return Resources.SSRStatusExecuting;
                case EventStatus.Succeeded: return Resources.SSRStatusFinished;
                case EventStatus.NotPresent: return Resources.SSRStatusInfo;
                case EventStatus.Cancelled: return Resources.SSRStatusWarning;
                // Failed, and any status not listed, get the failure image.
                default: return Resources.SSRStatusFailed;
            }
        }

        /// <summary>
        /// Entering the summary page starts the generation on a worker thread; Back and Finish wait for it.
        /// </summary>
        private void OnGenerateReports(object sender, EventArgs e)
        {
            // A non-positive selection keeps the current number of days, which is 7 unless it was
            // changed earlier.
            int days = ReportsPage.InstrumentAuditTrailDaysSelected();
            if (days > 0)
                m_Context.InstrumentAuditTrailDays = days;
            // The list is cleared so a repeated run shows only its own events.
            m_SummaryList.Items.Clear();
            // Back and Finish stay disabled until the worker finishes, so the user cannot return
            // to the reports page or finish mid-run.
            m_Wizard.BackButton.Enabled = m_Wizard.FinishButton.Enabled = false;
            // The status images update only while generation runs.
            m_StatusImages.ResumeUpdating();
            var worker = new Thread(() =>
            {
                GetSystemStatusReports();
                // BeginInvoke on the form re-enables the buttons on the UI thread after all
                // reports are done.
                BeginInvoke(new Action(() =>
                {
                    m_StatusImages.PauseUpdating();
                    m_Wizard.BackButton.Enabled = m_Wizard.FinishButton.Enabled = true;
                }));
            }) { IsBackground = true };
            worker.Start();
        }

        #endregion
    }
}
