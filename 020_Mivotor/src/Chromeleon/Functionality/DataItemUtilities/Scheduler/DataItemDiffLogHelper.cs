/*
 * Logs messages and exceptions through one shared LogProvider, configured from an embedded log4net
 * XML resource that the static constructor loads once.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Provides easy access to a log provider instance.
    /// </summary>
    public static class DataItemDiffLogHelper
    {
        static readonly LogProvider LogProvider;

        static DataItemDiffLogHelper()
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.log4netConfiguration.xml"))
            {
                // If the resource is missing, the provider stays null and both log methods
                // silently do nothing.
                if (stream != null)
                {
                    LogProvider = new LogProvider("SchedulerDataItemDiff", stream);
                }
            }
        }

        /// <summary>
        /// Calls to these methods are compiled in only when the calling code defines DEBUG or
        /// AlwaysLog; otherwise the call and the evaluation of its argument are dropped.
        /// </summary>
        [Conditional("DEBUG")]
        [Conditional("AlwaysLog")]
        public static void LogInfo(string message)
        {
            if (LogProvider == null)
                return;
            LogProvider.Log(message);
        }

        [Conditional("DEBUG")]
        [Conditional("AlwaysLog")]
        public static void LogError(System.Exception exception)
        {
            if (LogProvider == null)
                return;
            LogProvider.Log(exception);
        }
    }
}
