namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging
{
    using System;

    using Mivotor.Chromeleon.Data.Common;

    using log4net;


    /// <summary>
    /// Thread-specific logging of issues encountered during an import operation.
    /// </summary>
    public static class ImportLog
    {
        #region Static Properties

        /// <summary>
        /// Gets or sets the current, thread-specific log target.
        /// </summary>
        /// <remarks>
        /// This should be <see langword="null"/> when there isn’t a dedicated log
        /// target for the currently executing thread.
        /// </remarks>
        public static IImportLogger Target
        {
            // Backed by a ThreadStatic field, so a value set here is seen only by the same thread.
            // Work moved to another thread sees null until set there.
            get { return s_Target; }
            set { s_Target = value; }
        }

        /// <summary>
        /// Gets the <see cref="ILog"/> instance that all log entries are written to.
        /// </summary>
        public static ILog Log4NetLog
        {
            get { return s_Log; }
        }

        /// <summary>
        /// Gets or sets the current, thread-specific data item that the logger should
        /// associate with any messages recorded.
        /// </summary>
        /// <remarks>
        /// This should be <see langword="null"/> when there isn’t a dedicated log
        /// target for the currently executing thread.
        /// </remarks>
        public static IDataItem CurrentItem
        {
            get { return s_CurrentItem; }
            set { s_CurrentItem = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true if log processing should continue, or false if the operation
        /// should be aborted.
        /// </summary>
        public static bool Progress()
        {
            // Without a target, processing always continues; only a target can request an abort.
            return s_Target == null || s_Target.Progress();
        }

        #endregion

        /// <summary>
        /// Records a log entry.  All entries are written to Log4Net.
        /// </summary>
        public static void Write(LogEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            // LogOnly issues skip the target, but every entry, including LogOnly, still reaches
            // log4net below.
            if ((s_Target != null) && (entry.Issue != ImportIssue.LogOnly))
            {
                s_Target.Write(entry);
            }

            WriteToLog4Net(entry);
        }

        /// <summary>
        /// Write the specified entry to the Log4Net log.
        /// </summary>
        /// <param name="entry">LogEntry to write</param>
        private static void WriteToLog4Net(LogEntry entry)
        {
            // Each level is checked before formatting so that disabled levels avoid building the
            // string.
            switch (entry.Severity)
            {
                case Severity.Info:
                    if (Log4NetLog.IsInfoEnabled)
                    {
                        Log4NetLog.Info(FormatEntryForLog(entry), entry.Exception);
                    }
                    break;
                case Severity.Warn:
                    if (Log4NetLog.IsWarnEnabled)
                    {
                        Log4NetLog.Warn(FormatEntryForLog(entry), entry.Exception);
                    }
                    break;
                case Severity.Error:
                    if (Log4NetLog.IsErrorEnabled)
                    {
                        Log4NetLog.Error(FormatEntryForLog(entry), entry.Exception);
                    }
                    break;
                case Severity.Fatal:
                    if (Log4NetLog.IsFatalEnabled)
                    {
                        Log4NetLog.Fatal(FormatEntryForLog(entry), entry.Exception);
                    }
                    break;
                // Known limitations are logged at Debug, so they are hidden under the usual Info
                // or higher settings.
                case Severity.KnownLimitation:
                    if (Log4NetLog.IsDebugEnabled)
                    {
                        Log4NetLog.Debug(FormatEntryForLog(entry), entry.Exception);
                    }
                    break;
                // Severities not listed are logged as errors so they are not silently lost.
                default:
                    if (Log4NetLog.IsErrorEnabled)
                    {
                        Log4NetLog.Error(FormatEntryForLog(entry), entry.Exception);
                    }
                    break;
            }
        }

        /// <summary>
        /// Format the specified log entry for logging.
        /// </summary>
        /// <param name="entry">LogEntry of issue to be logged</param>
        /// <returns>String formated for logging</returns>
        private static string FormatEntryForLog(LogEntry entry)
        {
            // When both Message and Details are empty this gives "location: " with nothing after
            // it.
            if (string.IsNullOrEmpty(entry.Message))
            {
                return string.Format("{0}: {1}", entry.GetLocationString(), entry.Details);
            }
            else if (string.IsNullOrEmpty(entry.Details))
            {
                return string.Format("{0}: {1}", entry.GetLocationString(), entry.Message);
            }

            return string.Format("{0}: {1}/{2}", entry.GetLocationString(), entry.Message, entry.Details);
        }

        /// <summary>
        /// Current, thread-specific log target.
        /// </summary>
        [ThreadStatic]
        private static IImportLogger s_Target;

        /// <summary>
        /// ThreadStatic fields are not initialised per thread, so each new thread starts with null
        /// here.
        /// </summary>
        [ThreadStatic]
        private static IDataItem s_CurrentItem;

        /// <summary>
        /// The logger is named after the connection adapter type, so import entries share that
        /// adapter's log4net configuration.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(Chromeleon6ConnectionAdapter)));
    }
}
