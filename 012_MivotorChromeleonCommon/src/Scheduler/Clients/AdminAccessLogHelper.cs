namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// This class provides some methods that for simplified logging.
    /// </summary>
    public static class AdminAccessLogHelper
    {
        /// <summary>
        /// Stays null if the embedded log4net configuration is missing, which turns logging into a
        /// no-op.
        /// </summary>
        private static readonly LogProvider LogProvider;

        static AdminAccessLogHelper()
        {
            // The resource name must match the assembly's default namespace plus the file name, or
            // no logger is created.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Mivotor.Chromeleon.Common.Scheduler.log4netConfiguration.xml"))
            {
                if (stream != null)
                {
                    LogProvider = new LogProvider("SchedulerAdminAccess", stream);
                }
            }
        }

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="message">The message that is to be logged.</param>
        [Conditional("DEBUG")]
        [Conditional("AlwaysLog")]
        public static void LogInfo(string message)
        {
            if (LogProvider != null)
            {
                LogProvider.Log(message);
            }
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="exception">The exception that is to be logged.</param>
        [Conditional("DEBUG")]
        [Conditional("AlwaysLog")]
        public static void LogError(Exception exception)
        {
            if (LogProvider != null)
            {
                LogProvider.Log(exception);
            }
        }
    }
}
