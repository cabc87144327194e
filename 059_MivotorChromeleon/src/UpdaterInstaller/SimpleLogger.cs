/*
 * Appends timestamped, severity-tagged lines carrying the current process ID to a named log file
 * in a shared folder under the common application data directory. The folder is fixed once by the
 * static constructor. Each instance fixes its file name and process ID at construction, and every
 * call opens, appends to and closes the file.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.UpdaterInstaller
{
    // Customized simple logger to include the enclosing process ID
    public class SimpleLogger
    {
        public enum Severity
        {
            Info,
            Error,
            Warning,
        }

        static SimpleLogger()
        {
            m_LogFolderName = string.Format(@"{0}\Mivotor\Chromeleon\Log\",
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        }

        public SimpleLogger(string logFileName)
        {
            // The name gets a .log suffix inside LogFolderName; for example, Updater becomes
            // Updater.log.
            m_Filename = string.Format(@"{0}{1}.log", m_LogFolderName, logFileName);
            m_ProcessId = Process.GetCurrentProcess().Id;
        }

        #region Properties

        public static string LogFolderName
        {
            get { return m_LogFolderName; }
        }

        #endregion // Properties

        #region Utilities

        public void ErrorFormat(string message, params object[] args)
        {
            Log(Severity.Error, message, args);
        }

        public void InfoFormat(string message, params object[] args)
        {
            Log(Severity.Info, message, args);
        }

        public void WarningFormat(string message, params object[] args)
        {
            Log(Severity.Warning, message, args);
        }

        #endregion // Utilities

        #region Implementation

        /// <summary>
        /// Produces lines shaped like "&lt;timestamp&gt; [&lt;process ID&gt;] Error:
        /// &lt;message&gt;". Any failure, such as a missing folder, a locked file or a message
        /// whose braces do not match its arguments, is swallowed and the entry is lost. The method
        /// is virtual, so a subclass can send entries elsewhere.
        /// </summary>
        protected virtual void Log(Severity severity, string message, params object[] args)
        {
            try
            {
                using (var writer = File.AppendText(m_Filename))
                {
                    var sb = new StringBuilder(DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss:fff"));
                    sb.AppendFormat(" [{2}] {0}: {1}\r\n", severity, string.Format(message, args), m_ProcessId);

                    writer.Write(sb.ToString());
                }
            }
            catch { }
        }

        #endregion // Implementation

        #region Attributes

        protected static readonly string m_LogFolderName;
        protected readonly string m_Filename;
        protected readonly int m_ProcessId;

        #endregion // Attributes
    }
}
