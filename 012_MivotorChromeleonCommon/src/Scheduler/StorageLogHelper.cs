/*
 * Logs scheduler storage errors and messages through a LogProvider configured from an embedded
 * log4net XML resource. If that resource is missing, the provider stays null and every log call
 * does nothing.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal static class StorageLogHelper
    {
        private static readonly LogProvider LogProvider;
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        static StorageLogHelper()
        {
            // read the embedded log4net configuration xml          
            var assembly = Assembly.GetExecutingAssembly();
            // The name must match the full manifest name of the embedded resource, including the
            // namespace prefix.
            using (var stream = assembly.GetManifestResourceStream("Mivotor.Chromeleon.Common.Scheduler.log4netConfiguration.xml"))
            {
                if (stream != null)
                {
                    LogProvider = new LogProvider("SchedulerStorage", stream);
                }
                else
                {
                    var resources = assembly.GetManifestResourceNames();
                    foreach (var resource in resources)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Calls to these methods are compiled in only when the calling code is built with DEBUG or
        /// AlwaysLog defined; otherwise the call and its argument expressions are dropped
        /// completely.
        /// </summary>
        [Conditional("AlwaysLog")]
        [Conditional("DEBUG")]
        public static void LogInfo(string message)
        {
            if (LogProvider != null) {                
                LogProvider.Log(message);
            }
        }

        [Conditional("DEBUG")]
        [Conditional("AlwaysLog")]
        public static void LogError(Exception exception)
        {
            if (LogProvider != null) { 
                LogProvider.Log(exception);
            }
        }
    }
}
