using System;
using System.Text;
using Brimerel.Chromeleon.SystemStatusReport.Properties;
using System.IO;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    public class ReportsSummaryLog
    {
        private const char UnderlineChar = '=';

        private string m_LogFileName;

        /// <summary>
        /// Gets or sets the LogFileName name (full path).
        /// </summary>
        public string LogFileName
        {
            get 
            { 
                return m_LogFileName; 
            }
            set 
            { 
                m_LogFileName = value; 
            }
        }

        /// <summary>
        /// The folder must already exist; the permission check runs on the full log file path
        /// before anything is written.
        /// </summary>
        public ReportsSummaryLog(string reportsFolder)
        {
            m_LogFileName = System.IO.Path.Combine(reportsFolder, Resources.ReportsLog_Filename);

            // Since the log file is going to be written to by this process,
            // we need to ensure the user has rights to write the log file.
            FolderCreation.CheckFolderPermissions(m_LogFileName);
        }

        /// <summary>
        /// Logs the message to the Log File. Start's a new line on every log
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void Log(string message)
        {
            try
            {
                // On each messgae, create a new line
                string text = string.Format("{0}{1}", message, Environment.NewLine);

                // Each call opens, appends and closes the file, so nothing is held open between
                // messages and the file is created on first write.
                File.AppendAllText(m_LogFileName, text);
            }
            catch (Exception e)
            {
                // Write failures are reported but not rethrown, so report generation continues
                // even when the summary log cannot be written.
                ErrorLogging.LogError(e.Message);
            }
        }

        private void UnderLineLog(string message)
        {
            StringBuilder underline = new StringBuilder();
            underline.AppendLine(message);
            // The rule is as long as the message in characters, e.g. "Services" (8 chars) gets
            // "========" on the next line.
            underline.Append(UnderlineChar, message.Length);
            
            // Log the underlined message
            Log(underline.ToString());
        }

        private void OverLineLog(int length)
        {
            var overline = new StringBuilder();
            overline.Append(UnderlineChar, length);

            // Log the overlined message
            Log(overline.ToString());
        }

        /// <summary>
        /// Produces a banner: a rule line, the name, then a second rule of equal length, e.g.
        /// "===", "SQL", "===".
        /// </summary>
        public void OverandUnderLineLog(string reportName)
        {
            OverLineLog(reportName.Length);
            UnderLineLog(reportName);
        }

        /// <summary>
        /// Logs an empty line into the summary log file.
        /// </summary>
        public void LogNewline()
        {
            // An empty message still gets Environment.NewLine appended, so this writes exactly one
            // blank line.
            Log(string.Empty);
        }

        public void LogResult(bool success)
        {
            // Log the result to the Log File
            string result = string.Format("{0} {1}", Resources.ReportsLog_Result, (success) ? Resources.ReportsLog_Success : Resources.ReportsLog_Fail);
            Log(result);
        }

        public void LogResult(EventStatus status)
        {
            // Create a user readable string for the status
            // Only status.NotPresent needs a space inserted into its name.
            string eventStatus = status.ToString();
            switch (status)
            {
                case EventStatus.NotPresent:
                    // Index 3 splits "NotPresent" after "Not", giving "Not Present"; renaming that
                    // enum member would break this offset.
                    eventStatus = eventStatus.Insert(3, " ");
                    break;
            }

            // Log the result to the Log File
            string result = string.Format("{0} {1}", Resources.ReportsLog_Result, eventStatus);
            Log(result);
        }
    }
}
