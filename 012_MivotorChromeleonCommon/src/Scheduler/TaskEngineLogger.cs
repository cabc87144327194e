/*
 * Static front over one log4net logger named after this class. Each logging method takes a
 * unitTest flag and writes nothing when it is true; otherwise it passes the text to the matching
 * log4net level.
 */
using System;
using log4net;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public static class TaskEngineLogger
    {   
        static readonly ILog s_Logger = LogManager.GetLogger(typeof (TaskEngineLogger));

        public static bool IsDebugEnabled
        {
            get { return s_Logger.IsDebugEnabled; }
        }

        public static void LogInfo(string message, bool unitTest)
        {
            if (!unitTest)
            {
                s_Logger.Info(message);
            }
        }

        public static void LogDebug(string message, bool unitTest)
        {
            if (!unitTest)
            {
                s_Logger.Debug(message);
            }
        }

        public static void LogError(Exception exception, bool unitTest)
        {
            if (!unitTest)
            {
                // Errors are logged with an empty message, so all the detail comes from the
                // exception.
                s_Logger.Error(string.Empty, exception);
            }
        }

        public static void LogWarn(string message, bool unitTest)
        {
            if (!unitTest)
            {
                s_Logger.Warn(message);
            }
        }
    }
}
