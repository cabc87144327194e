/*
 * Sends an email notification after a batch export. SendEmail starts SendEmailWorker on a
 * thread-pool task. The worker builds the recipient list from the settings and the sequence's
 * creator and last modifier, picks a subject from the report log's outcome, and builds an HTML
 * body. One instance remembers which log items it has already mailed, so repeated calls with a
 * growing log only list the new items.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using log4net;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Properties;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ProgressNotifiers
{
    internal class EmailNotificationHelper
    {
        static readonly ILog s_Log = LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName(typeof(EmailNotificationHelper)));

        /// <summary>
        /// Grows for the life of the instance and is compared with List.Contains. An item goes into
        /// this list as soon as a body is built, whether or not the email is then sent.
        /// </summary>
        private readonly List<LogItem> m_ItemsAlreadyReported = new List<LogItem>();

        internal void SendEmail(IExportSettings exportSettings, ISequence sequence, ReportLog.ReportLog reportLog)
        {
            try
            {
                // The task is not awaited, so this catch only covers starting it. Failures inside
                // the worker are logged by the worker's own catch.
                if ((exportSettings != null) && (exportSettings.NotificationSettings != null))
                    Task.Run(() => SendEmailWorker(exportSettings.NotificationSettings, sequence, reportLog));
            }
            catch (Exception ex)
            {
                s_Log.ErrorFormat("An error occurred starting email notification task: {0}", ex);
            }
        }

        internal void SendEmailWorker(NotificationReportSettings ns, ISequence sequence, ReportLog.ReportLog reportLog)
        {
            try
            {
                if (ns.NotificationsEnabled)
                {
                    // generate email recipients
                    var recipients = GenerateEmailRecipients(ns, sequence);

                    // if there are any recipients
                    if (!string.IsNullOrEmpty(recipients))
                    {
                        // send notification
                        var user = LogonData.LoggedOnUser;
                        // With no logged-on user, the command gets Guid.Empty as its org unit.
                        var orgId = user?.OrgUnit ?? Guid.Empty;

                        // The subject falls back to the name "Injection" when there is no
                        // sequence. Arguments are evaluated left to right, so the subject is built
                        // before the body marks the items as reported.
                        var command = new EmailNotificationCommand(orgId, recipients, GenerateEmailSubject(sequence != null ? sequence.Name : "Injection", reportLog), GenerateEmailBody(sequence, reportLog));

                        LogonData.SendEmailNotification(command);
                    }
                }
            }
            catch (Exception ex)
            {
                s_Log.ErrorFormat("An error occurred sending notification email: {0}", ex);
            }
        }

        private string GenerateEmailRecipients(NotificationReportSettings settings, ISequence sequence)
        {
            var recipients = string.Empty;

            if (!string.IsNullOrEmpty(settings.NotifyExportedRecipient))
            {
                recipients = Common.Notifications.EmailNotificationHelper.AppendEmailOrUserList(recipients, settings.NotifyExportedRecipient);
            }

            if (settings.IncludeCreator)
            {
                // The creator is added only when the log entry's user is a UserData with a
                // non-empty email address. Otherwise the creator is skipped silently.
                var user = sequence?.CreationLogEntry?.User as UserData;

                if ((user != null) && !string.IsNullOrEmpty(user.EmailAddress))
                {
                    recipients = Common.Notifications.EmailNotificationHelper.AppendEmailOrUserList(recipients, user.EmailAddress);
                }
            }

            if (settings.IncludeModifier)
            {
                var user = sequence?.LastUpdateLogEntry?.User as UserData;

                if ((user != null) && !string.IsNullOrEmpty(user.EmailAddress))
                {
                    recipients = Common.Notifications.EmailNotificationHelper.AppendEmailOrUserList(recipients, user.EmailAddress);
                }
            }

            return recipients;
        }

        private string GenerateEmailSubject(string sequenceName, ReportLog.ReportLog reportLog)
        {
            // Cancellation wins over errors. A log with an error and a Warning whose message is
            // UserCancelledReporting gets ExportCancelled. Without that warning it gets
            // ExportHasErrors if HasError is set, otherwise ExportWasSuccess. The sequence name
            // fills the format placeholder.
            return String.Format((reportLog.LogItems.Any(item => item.LogItemType == LogItemType.Warning && item.Message == Resources.UserCancelledReporting))
                ? Resources.ExportCancelled
                : (reportLog.HasError ? Resources.ExportHasErrors : Resources.ExportWasSuccess), sequenceName);
        }

        private string GenerateEmailBody(ISequence sequence, ReportLog.ReportLog reportLog)
        {
            var itemsToReport = new List<LogItem>();

            foreach (var logItem in reportLog.LogItems)
            {
                if (!m_ItemsAlreadyReported.Contains(logItem))
                {
                    itemsToReport.Add(logItem);
                    m_ItemsAlreadyReported.Add(logItem);
                }
            }

            var sb = new StringBuilder();

            // If every item was already mailed, the body is empty. Sequence metadata is only
            // written when there is at least one new item.
            if (itemsToReport.Count > 0 && sequence != null)
            {
                AddSequenceMetaData(sb, sequence);
            }

            foreach (var logItem in itemsToReport)
            {
                var fileItem = logItem as FileLogItem;

                if (fileItem != null)
                {
                    // A file item becomes one line: the format name, then a link if there is a
                    // file name, then ": " and the message if both exist. For example, a PDF with
                    // a file and a message gives ExportingTo(PDF), link, ": message", "<br>".
                    sb.AppendFormat(Resources.ExportingTo, fileItem.FileFormat.GetFileFormatName());

                    if (!string.IsNullOrEmpty(fileItem.FileName))
                    {
                        sb.AppendFormat(Resources.ExportFileHtmlLink, fileItem.FileName);
                    }

                    if (!string.IsNullOrEmpty(fileItem.Message))
                    {
                        if (!string.IsNullOrEmpty(fileItem.FileName))
                            sb.Append(": ");
                        sb.Append(fileItem.Message);
                    }
                    sb.Append("<br>");
                }
                else if ((logItem.LogItemType != LogItemType.Info) && !string.IsNullOrEmpty(logItem.Message))
                {
                    sb.Append(logItem.Message);
                    sb.Append("<br>");
                }
            }

            return sb.ToString();
        }

        private void AddSequenceMetaData(StringBuilder sb, ISequence sequence)
        {
            try
            {
                sb.AppendFormat(Resources.EmailBodySequenceExported, sequence.Url, sequence.Name);
                if (sequence.CreationLogEntry != null)
                {
                    // A null user here throws. The catch below then logs it and keeps whatever
                    // metadata was already appended.
                    sb.AppendFormat(Resources.EmailBodySequenceCreated, sequence.CreationLogEntry.StartTime, sequence.CreationLogEntry.User.Name);
                }

                if (sequence.LastUpdateLogEntry != null)
                {
                    // If it is the first time created the StartTime is just created date 
                    var startTime = sequence.LastUpdateLogEntry.StartTime;
                    // A StartTime of DateTimeOffset.MinValue is treated as having no modification,
                    // so no "modified" line is written.
                    if (startTime != DateTimeOffset.MinValue)
                        sb.AppendFormat(Resources.EmailBodySequenceModified, startTime, sequence.LastUpdateLogEntry.User.Name);
                }
            }
            catch (Exception ex)
            {
                s_Log.ErrorFormat("An error occurred retrieving sequence data: {0}", ex);
            }
        }
    }
}
