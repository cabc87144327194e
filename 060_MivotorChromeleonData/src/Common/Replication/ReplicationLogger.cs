using System;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    /// <summary>
    /// Provides access to a logging facility per replication item.
    /// </summary>
    /// <remarks>
    /// The logging facility is temporary activated during a replication run. The log is stored
    /// in the replication store.
    /// </remarks>
    internal class ReplicationLogger : IReplicationLogger
    {
        #region fields

        /// <summary>Cache object to allow syncing access to fields below.</summary>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Enable">ReplicationLogger.Enable</seealso>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Disable">ReplicationLogger.Disable</seealso>
        private readonly object m_ConfigSync = new object();

        /// <summary>Indicates if the object was disposed (true) or not (false).</summary>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Dispose(System.Boolean)">ReplicationLogger.Dispose</seealso>
        private bool m_Disposed;

        /// <summary>The current logging interface, which is null when logging is disabled.</summary>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Enable">ReplicationLogger.Enable</seealso>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Disable">ReplicationLogger.Disable</seealso>
        private ILog m_Logger;

        /// <summary>The current logging repository, which is null when logging is disabled.</summary>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Enable">ReplicationLogger.Enable</seealso>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Disable">ReplicationLogger.Disable</seealso>
        private ILoggerRepository m_Repository;

        /// <summary>Id of the replication item.</summary>
        private readonly TxpItemId m_ItemId;

        /// <summary>Log repository identifier of this instance and used as config file.</summary>
        /// <devdoc>
        /// <para>
        /// The log4net repository is shared by all instances which are not defined. To create
        /// a seperate repository for this instance an identifier is required. The seperate
        /// repository allows to configure and track the logging separetly for each instance.
        /// The content of the configured stream is also used to cache the replication log configuration.
        /// </para>
        /// </devdoc>
        private readonly string m_RepositoryId = Guid.NewGuid().ToString();

        /// <summary>Reference to the store manager.</summary>
        private readonly ITxpStoreManager m_StoreManager;

        /// <summary>Indicates if the logging facility is enabled (true) or not (false).</summary>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Enable">ReplicationLogger.Enable</seealso>
        /// <seealso cref="Mivotor.Chromeleon.Data.Common.Replication.ReplicationLogger.Disable">ReplicationLogger.Disable</seealso>
        private bool m_Enabled;

        #endregion

        #region public members

        /// <summary>Constructor.</summary>
        /// <param name="itemId">Id of the item.</param>
        /// <param name="storeManager">Store manager implementation to be utilized.</param>
        /// <returns>No result.</returns>
        public ReplicationLogger(TxpItemId itemId, ITxpStoreManager storeManager)
        {
            // The store path is not resolved here; Enable asks the store manager for it each time
            // logging is switched on.
            m_ItemId = itemId;
            m_StoreManager = storeManager;
        }

        /// <summary>Enables logging for the replication instance.</summary>
        /// <returns>No result.</returns>
        public void Enable()
        {
            // This is the same lock taken by PerformLog and Disable. Monitor locks are re-entrant,
            // so PerformLog can call Enable while it already holds the lock.
            lock (m_ConfigSync)
            {
                // Every log call passes through here, so the configuration is built once and then
                // kept until Disable.
                if (m_Enabled)
                {
                    // logger already enabled
                    return;
                }

                // determine the replication log path
                string activeWorkInProgressStorePath
                    = m_StoreManager.GetStorePath(m_ItemId);
                // The log file is named after the item inside the item's store path. For example,
                // store path C:\Store\A and XVaultItemId 42 give C:\Store\A\42.log. The path goes
                // into ThreadContext before Configure runs below. Thread context values are
                // visible only to the thread that set them, so configuring must happen on this
                // same thread.
                string replicationLogPath = Path.Combine(activeWorkInProgressStorePath,
                    string.Format("{0}.log", m_ItemId.XVaultItemId));

                // pass along the replication log path for log4Net configuration (see ReplicationLogger.config)
                ThreadContext.Properties["ReplicationLogPath"] = replicationLogPath;

                // look for existing logging repository
                m_Repository = LogManager.GetAllRepositories()
                    .FirstOrDefault(r => string.Equals(r.Name, m_RepositoryId,
                        StringComparison.OrdinalIgnoreCase));

                // The repository outlives Disable, so a later Enable finds it again by this
                // instance's GUID name. log4net refuses to create a second repository under a name
                // that already exists.
                if (m_Repository == null)
                {
                    // create an new one
                    m_Repository = LogManager.CreateRepository(m_RepositoryId);
                }
                else
                {
                    // Drops the configuration left from the previous enabled period before the
                    // configuration resource is applied again.
                    m_Repository.ResetConfiguration();
                }

                // obtain the configuration stream
                Stream configStream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream(typeof (ReplicationLogger), "ReplicationLogger.config");

                //  configure the logging infrastructure
                XmlConfigurator.Configure(m_Repository, configStream);

                // create a logger for this instance
                m_Logger = LogManager.GetLogger(m_RepositoryId, typeof (ReplicationLogger));

                // enable flag
                m_Enabled = true;
            }
        }

        /// <summary>Disables logging for the replication instance.</summary>
        /// <returns>No result.</returns>
        public void Disable()
        {
            // Disable waits for any log action in progress to finish, so appenders are never
            // closed in the middle of a write.
            lock (m_ConfigSync)
            {
                // Disabling twice does nothing, which lets Dispose call Disable without checking
                // the state first.
                if (!m_Enabled)
                {
                    // logger already disabled
                    return;
                }

                // The repository and m_Logger are kept after disabling, so the next Enable reuses
                // the repository under the same name.
                if (m_Repository != null)
                {
                    // flush and close the appenders
                    foreach (IAppender appender in m_Repository.GetAppenders())
                    {
                        // Closing the appenders flushes pending output and releases the log file
                        // held in the replication store.
                        appender.Close();
                    }

                    // clean repository
                    m_Repository.ResetConfiguration();
                }

                // A later log call re-enables logging and resolves the store path again through
                // the store manager.
                m_Enabled = false;
            }
        }
        #endregion

        #region implementation of IDisposable

        /// <summary>Releases the consumed resources.</summary>
        /// <returns>No result.</returns>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the unmanaged and maybe the consumed managed resources.</summary>
        /// <param name="disposing">True to release managed and unmanaged resources; false to release only unmanaged resources.</param>
        /// <returns>No result.</returns>
        protected virtual void Dispose(Boolean disposing)
        {
            // Only the first Dispose call has any effect.
            if (!m_Disposed)
            {
                // With disposing false only the flag is set, and the logging repository is left
                // untouched.
                if (disposing)
                {
                    // "Dispose" can be called concurrently, therefore this instance has to
                    // be disabled synchronized.
                    Disable();
                }

                // Only Dispose reads this flag; the logging members do not check it.
                m_Disposed = true;
            }
        }

        #endregion
        #region implementation of ILog

        /// <summary>
        /// Writes the exception data and log information with level DEBUG.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <param name="exception">Exception to be logged.</param>
        /// <returns>No result.</returns>
        public void Debug(Object message, Exception exception)
        {
            // The write is wrapped in a lambda so that PerformLog can enable logging and hold the
            // lock while it runs. Every logging member below follows the same pattern.
            PerformLog(() => m_Logger.Debug(message, exception));
        }

        /// <summary>
        /// Writes the log information with level DEBUG.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <returns>No result.</returns>
        public void Debug(Object message)
        {
            // log4net renders the message object while the lock is held, so a slow ToString delays
            // other log calls and Disable.
            PerformLog(() => m_Logger.Debug(message));
        }

        /// <summary>
        /// Writes the log information with level DEBUG.
        /// </summary>
        /// <param name="provider">Format provider to be used if format string supports it.</param>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void DebugFormat(IFormatProvider provider, String format, params object[] args)
        {
            // The format string and arguments are passed on unchanged. log4net formats them only
            // when the DEBUG level is enabled in the configuration.
            PerformLog(() => m_Logger.DebugFormat(provider, format, args));
        }

        /// <summary>
        /// Writes the log information with level DEBUG.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <param name="arg2">Variable for 3rd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void DebugFormat(String format, object arg0, object arg1, object arg2)
        {
            PerformLog(() => m_Logger.DebugFormat(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes the log information with level DEBUG.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void DebugFormat(String format, object arg0, object arg1)
        {
            PerformLog(() => m_Logger.DebugFormat(format, arg0, arg1));
        }

        /// <summary>
        /// Writes the log information with level DEBUG.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void DebugFormat(String format, object arg0)
        {
            PerformLog(() => m_Logger.DebugFormat(format, arg0));
        }

        /// <summary>
        /// Writes the log information with level DEBUG.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void DebugFormat(String format, params object[] args)
        {
            PerformLog(() => m_Logger.DebugFormat(format, args));
        }

        /// <summary>
        /// Writes the exception data and log information with level ERROR.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <param name="exception">Exception to be logged.</param>
        /// <returns>No result.</returns>
        public void Error(Object message, Exception exception)
        {
            PerformLog(() => m_Logger.Error(message, exception));
        }

        /// <summary>
        /// Writes the log information with level ERROR.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <returns>No result.</returns>
        public void Error(Object message)
        {
            PerformLog(() => m_Logger.Error(message));
        }

        /// <summary>
        /// Writes the log information with level ERROR.
        /// </summary>
        /// <param name="provider">Format provider to be used if format string supports it.</param>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void ErrorFormat(IFormatProvider provider, String format, params object[] args)
        {
            PerformLog(() => m_Logger.ErrorFormat(provider, format, args));
        }

        /// <summary>
        /// Writes the log information with level ERROR.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <param name="arg2">Variable for 3rd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void ErrorFormat(String format, object arg0, object arg1, object arg2)
        {
            PerformLog(() => m_Logger.ErrorFormat(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes the log information with level ERROR.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void ErrorFormat(String format, object arg0, object arg1)
        {
            PerformLog(() => m_Logger.ErrorFormat(format, arg0, arg1));
        }

        /// <summary>
        /// Writes the log information with level ERROR.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void ErrorFormat(String format, object arg0)
        {
            PerformLog(() => { });
            m_Logger.ErrorFormat(format, arg0);
        }

        /// <summary>
        /// Writes the log information with level ERROR.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void ErrorFormat(String format, params object[] args)
        {
            PerformLog(() => m_Logger.ErrorFormat(format, args));
        }

        /// <summary>
        /// Writes the exception data and log information with level FATAL.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <param name="exception">Exception to be logged.</param>
        /// <returns>No result.</returns>
        public void Fatal(Object message, Exception exception)
        {
            PerformLog(() => m_Logger.Fatal(message, exception));
        }

        /// <summary>
        /// Writes the log information with level FATAL.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <returns>No result.</returns>
        public void Fatal(Object message)
        {
            PerformLog(() => m_Logger.Fatal(message));
        }

        /// <summary>
        /// Writes the log information with level LEVEL_FATAL.
        /// </summary>
        /// <param name="provider">Format provider to be used if format string supports it.</param>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void FatalFormat(IFormatProvider provider, String format, params object[] args)
        {
            PerformLog(() => m_Logger.FatalFormat(provider, format, args));
        }

        /// <summary>
        /// Writes the log information with level FATAL.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <param name="arg2">Variable for 3rd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void FatalFormat(String format, object arg0, object arg1, object arg2)
        {
            PerformLog(() => m_Logger.FatalFormat(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes the log information with level FATAL.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void FatalFormat(String format, object arg0, object arg1)
        {
            PerformLog(() => m_Logger.FatalFormat(format, arg0, arg1));
        }

        /// <summary>
        /// Writes the log information with level FATAL.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void FatalFormat(String format, object arg0)
        {
            PerformLog(() => m_Logger.FatalFormat(format, arg0));
        }

        /// <summary>
        /// Writes the log information with level FATAL.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void FatalFormat(String format, params object[] args)
        {
            PerformLog(() => m_Logger.FatalFormat(format, args));
        }

        /// <summary>
        /// Writes the exception data and log information with level INFO.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <param name="exception">Exception to be logged.</param>
        /// <returns>No result.</returns>
        public void Info(Object message, Exception exception)
        {
            PerformLog(() => m_Logger.Info(message, exception));
        }

        /// <summary>
        /// Writes the log information with level INFO.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <returns>No result.</returns>
        public void Info(Object message)
        {
            PerformLog(() => m_Logger.Info(message));
        }

        /// <summary>
        /// Writes the log information with level INFO.
        /// </summary>
        /// <param name="provider">Format provider to be used if format string supports it.</param>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void InfoFormat(IFormatProvider provider, String format, params object[] args)
        {
            PerformLog(() => m_Logger.InfoFormat(provider, format, args));
        }

        /// <summary>
        /// Writes the log information with level INFO.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <param name="arg2">Variable for 3rd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void InfoFormat(String format, object arg0, object arg1, object arg2)
        {
            PerformLog(() => m_Logger.InfoFormat(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes the log information with level INFO.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void InfoFormat(String format, object arg0, object arg1)
        {
            PerformLog(() => m_Logger.InfoFormat(format, arg0, arg1));
        }

        /// <summary>
        /// Writes the log information with level INFO.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void InfoFormat(String format, object arg0)
        {
            PerformLog(() => m_Logger.InfoFormat(format, arg0));
        }

        /// <summary>
        /// Writes the log information with level INFO.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void InfoFormat(String format, params object[] args)
        {
            PerformLog(() => m_Logger.InfoFormat(format, args));
        }

        /// <summary>
        /// Is the debug log level enabled for this logger.
        /// </summary>
        public Boolean IsDebugEnabled
        {
            get
            {
                var result = false;
                // The lambda runs synchronously inside PerformLog, so result holds the logger's
                // answer before it is returned. The false default is never returned, because an
                // exception from Enable propagates instead. Asking for the level enables logging
                // even when nothing is written afterwards.
                PerformLog(() => result = m_Logger.IsDebugEnabled);
                return result;
            }
        }

        /// <summary>
        /// Is the error log level enabled for this logger.
        /// </summary>
        public Boolean IsErrorEnabled
        {
            get
            {
                var result = false;
                // Same pattern as IsDebugEnabled: querying the level enables logging.
                PerformLog(() => result = m_Logger.IsErrorEnabled);
                return result;
            }
        }

        /// <summary>
        /// Is the fatal log level enabled for this logger.
        /// </summary>
        public Boolean IsFatalEnabled
        {
            get
            {
                var result = false;
                PerformLog(() => result = m_Logger.IsFatalEnabled);
                return result;
            }
        }

        /// <summary>
        /// Is the info log level enabled for this logger.
        /// </summary>
        public Boolean IsInfoEnabled
        {
            get
            {
                var result = false;
                PerformLog(() => result = m_Logger.IsInfoEnabled);
                return result;
            }
        }

        /// <summary>
        /// Is the warn log level enabled for this logger.
        /// </summary>
        public Boolean IsWarnEnabled
        {
            get
            {
                var result = false;
                PerformLog(() => result = m_Logger.IsWarnEnabled);
                return result;
            }
        }

        /// <summary>
        /// Writes the exception data and log information with level WARN.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <param name="exception">Exception to be logged.</param>
        /// <returns>No result.</returns>
        public void Warn(Object message, Exception exception)
        {
            PerformLog(() => m_Logger.Warn(message, exception));
        }

        /// <summary>
        /// Writes the log information with level WARN.
        /// </summary>
        /// <param name="message">Log message to be written.</param>
        /// <returns>No result.</returns>
        public void Warn(Object message)
        {
            PerformLog(() => m_Logger.Warn(message));
        }

        /// <summary>
        /// Writes the log information with level WARN.
        /// </summary>
        /// <param name="provider">Format provider to be used if format string supports it.</param>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void WarnFormat(IFormatProvider provider, String format, params object[] args)
        {
            PerformLog(() => m_Logger.WarnFormat(provider, format, args));
        }

        /// <summary>
        /// Writes the log information with level WARN.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <param name="arg2">Variable for 3rd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void WarnFormat(String format, object arg0, object arg1, object arg2)
        {
            PerformLog(() => m_Logger.WarnFormat(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Writes the log information with level WARN.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for 1st formatter of the format string.</param>
        /// <param name="arg1">Variable for 2nd formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void WarnFormat(String format, object arg0, object arg1)
        {
            PerformLog(() => m_Logger.WarnFormat(format, arg0, arg1));
        }

        /// <summary>
        /// Writes the log information with level WARN.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="arg0">Variable for formatter of the format string.</param>
        /// <returns>No result.</returns>
        public void WarnFormat(String format, object arg0)
        {
            PerformLog(() => m_Logger.WarnFormat(format, arg0));
        }

        /// <summary>
        /// Writes the log information with level WARN.
        /// </summary>
        /// <param name="format">Format string to create the log message.</param>
        /// <param name="args">Variables used in the format string.</param>
        /// <returns>No result.</returns>
        public void WarnFormat(String format, params object[] args)
        {
            PerformLog(() => m_Logger.WarnFormat(format, args));
        }

        /// <summary>
        /// Die ILogger-Schnittstelle dieser Instanz.
        /// </summary>
        public log4net.Core.ILogger Logger
        {
            get
            {
                log4net.Core.ILogger logger = null;
                // Logging is enabled first, so the returned logger belongs to this instance's own
                // repository.
                PerformLog(() => logger = m_Logger.Logger);
                return logger;
            }
        }
        #endregion

        #region private members

        /// <summary>Performs a log action synchronized.</summary>
        /// <param name="action">Action which sould be performed locked agains "Enable" and "Disable" calls.</param>
        /// <returns>No result.</returns>
        private void PerformLog(Action action)
        {
            // The lock is held across Enable and the action, so Disable cannot close the appenders
            // between enabling and writing.
            lock (m_ConfigSync)
            {
                // Every log call enables logging on demand, so callers never need to call Enable
                // first. A log call after Disable opens the log again.
                Enable();
                // m_Logger is set here, because Enable either assigns it or throws before the
                // action runs.
                action();
            }
        }
        #endregion
    }
}
