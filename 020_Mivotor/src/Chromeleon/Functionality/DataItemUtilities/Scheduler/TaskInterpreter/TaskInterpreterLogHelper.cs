using System.Reflection;
using System.Transactions;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.TaskInterpreter
{
    /// <summary>
    /// Handles all the logging requirements for the scheduler task interpreter
    /// </summary>
    public static class TaskInterpreterLogHelper
    {
        /// <summary>
        /// A simple logger that will log scheduler task interpreter events to file
        /// </summary>
        private static readonly LogProvider LogProvider;

        /// <summary>
        /// Without the embedded configuration resource no provider is created, and every log call
        /// below becomes a no-op.
        /// </summary>
        static TaskInterpreterLogHelper()
        {
            using (
                var resourceStream =
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        "Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.log4netConfiguration.xml"))
            {
                if (resourceStream != null)
                {
                    LogProvider = new LogProvider("SchedulerTaskInterpreter", resourceStream);
                }
            }
        }

        /// <summary>
        /// Logs and information string to file
        /// </summary>
        /// <param name="message">Information message to be logged</param>
        public static void LogInfo(string message)
        {
            if (LogProvider == null)
                return;
            LogProvider.Log(message);
        }

        /// <summary>
        /// Logs an exception to file
        /// </summary>
        /// <param name="exception">Exception that will be logged</param>
        public static void LogError(System.Exception exception)
        {
            if (LogProvider == null)
                return;
            LogProvider.Log(exception);
        }

        /// <summary>
        /// Completes the scope and returns a commit message with a UTC timestamp in the "u" format;
        /// the caller has to log the message itself.
        /// </summary>
        internal static string CompleteAndLogScope(string message, TransactionScope scope)
        {
            // Argument {1} comes first, so the message precedes the timestamp, as in "Commit x
            // 2000-01-01 00:00:00Z".
            string completeMsg =
                string.Format("Commit {1} {0}", System.DateTime.Now.ToUniversalTime().ToString("u"), message);
            scope.Complete();
            return completeMsg;
        }
    }
}
