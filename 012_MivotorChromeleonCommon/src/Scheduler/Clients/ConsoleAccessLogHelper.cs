/*
 * Provides debug-only logging for the scheduler console client, configured from a log4net XML
 * resource embedded in the executing assembly. The static constructor tries once to build a
 * LogProvider from that resource. If the resource is missing, the provider stays null, both
 * logging methods do nothing, and the assembly's resource names are written to debug output
 * instead.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using Mivotor.Common.Utilities;

    public static class ConsoleAccessLogHelper
    {
        private static readonly LogProvider LogProvider;

        static ConsoleAccessLogHelper()
        {
            // The stream is disposed when this using block ends, so LogProvider gets it only for
            // the duration of its constructor call.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Mivotor.Chromeleon.Common.Scheduler.log4netConfiguration.xml"))
            {
                if (stream != null)
                {
                    LogProvider = new LogProvider("SchedulerConsoleAccess", stream);
                }
                else
                {
                    // helpful debugging code
                    string[] files = Assembly.GetExecutingAssembly().GetManifestResourceNames();
                    foreach (string file in files)
                    {
                        Debug.WriteLine(file);
                    }
                }
            }
        }

        /// <summary>
        /// Because of the Conditional attributes, the compiler removes calls to this method from
        /// callers built without DEBUG or AlwaysLog defined, and the argument expressions are then
        /// not evaluated either.
        /// </summary>
        [Conditional("DEBUG")]
        [Conditional("AlwaysLog")]
        public static void LogInfo(string message)
        {
            // LogProvider is null when the configuration resource was not found by the static
            // constructor.
            if (LogProvider != null)
            {
                LogProvider.Log(message);
            }
        }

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
