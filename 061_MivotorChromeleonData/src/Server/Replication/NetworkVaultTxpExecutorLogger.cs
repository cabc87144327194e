/*
 * Writes log4net messages for the stages of transaction package replication: file locks, reading
 * triggered packages from the temp store, raw file and database transactions with their commits
 * and rollbacks, and bulk runs. Each internal method fills a fixed message template, usually
 * starting with FormatID and the package's transaction id, and passes it to LogDebug, LogWarn or
 * LogError. Those helpers format the text and prepend the base information built once in the
 * constructor. They also catch exceptions, so a bad template does not reach the caller. The base
 * information is fixed per instance, so one logger object always carries the same instance id,
 * item id, vault address and machine name.
 */
using System;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class NetworkVaultTxpExecutorLogger : IDisposable
    {
        /// <summary>
        /// The logger is obtained for NetworkVaultTxpExecutor rather than for this class, so
        /// entries appear under the executor's logger name; the static field is shared by all
        /// instances.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof (NetworkVaultTxpExecutor));
        /// <summary>
        /// Prefix built once in the constructor and added to every message by AddBaseInformation;
        /// it does not change afterwards.
        /// </summary>
        private readonly string m_BaseInformation;

        internal NetworkVaultTxpExecutorLogger(Guid instanceId, TxpItemId txpItemId, Uri netVaultUri)
        {
            // Guid.ToString() uses the hyphenated format, so Substring(0, 5) keeps the first five
            // hex digits: 3f2a9c1e-... gives 3f2a9. The result reads like "3f2a9 <vault uri>
            // <machine name> <item id>".
            m_BaseInformation =  string.Format("{0} {1} {2} {3}", instanceId.ToString().Substring(0, 5), netVaultUri, Environment.MachineName, txpItemId);
        }

        internal void LogObsoleteUseOfExecuteMethod()
        {
            LogDebug("This method \"NetworkVaultTxpExecutor.Execute\" should be no longer called - instead the bulk replication should be used \"ExtendedReplicateResult Execute(ReplicateCommandData cmdData)\"");
        }

        #region IDisposable

        /// <summary>
        /// Dispose releases nothing, since the instance holds only an immutable string and the
        /// log4net logger is static.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region RawFileServer

        #region file lock

        /// <summary>
        /// This overload, with no package, is used for the bulk run; the package overload below
        /// adds the transaction id prefix.
        /// </summary>
        internal void LogFileLockAcquired()
        {
            LogDebug("Bulk replication - Acquired file lock.");
        }

        internal void LogFileLockAcquired(TransactionPackage txp)
        {
            LogDebug("{0} Acquired file lock.", FormatID(txp.TransactionId));
        }

        internal void LogFileLockReleased(TransactionPackage txp)
        {
            LogDebug("{0} Released file lock.", FormatID(txp.TransactionId));
        }

        internal void LogFileLockReleased()
        {
            LogDebug("Bulk replication - Released file lock.");
        }

        #endregion

        /// <summary>
        /// The exception goes to log4net alongside the message, so its details are recorded in the
        /// error entry.
        /// </summary>
        internal void LogTransactionPackageExecutionError(Exception exception, TransactionPackage txp)
        {
            LogError(exception, "{0} Failed to execute transaction package.", FormatID(txp.TransactionId));
        }
        #endregion

        #region NetworkVault

        /// <summary>
        /// count is printed as the number of packages in the bulk replication.
        /// </summary>
        internal void LogBeginExecuteReplicateCommand(int count)
        {
            LogDebug("Begin execution of bulk replication. Number of packages: {0}", count);
        }

        /// <summary>
        /// triggerOnly is printed as True or False after the transaction prefix.
        /// </summary>
        internal void LogBeginGetTransactionPackageToBeExecuted(Guid currentTransactionId, bool triggerOnly)
        {
            LogDebug("{0} Reading triggered transaction package from disk ..., XVault triggered: {1}", FormatID(currentTransactionId), triggerOnly);
        }

        internal void LogReadingTransactionPackageFromDiskError(Exception exception)
        {
            LogError(exception, "Failed to read (deserialize) the transaction package from the temp store");
        }

        internal void LogTemporaryTriggeredTransactionPackageByteError(Exception exception, Guid transactionId)
        {
            // Written at warning level rather than error, matching the message, which calls the
            // failure temporary.
            LogWarn("{0} Temporary error while loading the transaction package from the temp store. ", FormatID(transactionId));
        }

        public void LogMissingTriggeredTransactionPackage(Guid transactionId, System.IO.FileNotFoundException fileNotFoundException)
        {
            LogError(fileNotFoundException, "{0} Missing triggered transaction package.", FormatID(transactionId));
        }

        internal void LogEndGetTransactionPackageToBeExecuted(Guid currentTransactionId, bool triggerOnly)
        {
            LogDebug("{0} Successfully read triggered transaction package from disk, XVault triggered: {1}", FormatID(currentTransactionId), triggerOnly);
        }

        internal void LogBeginExecution(TransactionPackage txp, bool viaXvaultTrigger)
        {
            LogDebug("{0} Begin execution of transaction package, XVault triggered: {1}", FormatID(txp.TransactionId), viaXvaultTrigger);
        }

        internal void LogIsAlreadyCommittedCheck(TransactionPackage txp)
        {
             LogDebug("{0} Checking if package is already committed ...", FormatID(txp.TransactionId));
        }

        /// <summary>
        /// Written when a package is ignored as already committed; the flag records whether XVault
        /// triggered it.
        /// </summary>
        internal void LogIsAlreadyCommittedPackage(TransactionPackage txp, bool isXVaultTriggered)
        {
            LogDebug("{0} Ignoring already committed package, XVault triggered: {1}", FormatID(txp.TransactionId), isXVaultTriggered);
        }

        internal void LogBeginCheckRedirectInfo(TransactionPackage txp)
        {
            LogDebug("{0} Begin check: if sequence is still redirected.", FormatID(txp.TransactionId));
        }

        internal void LogEndCheckRedirectInfo(TransactionPackage txp)
        {
            LogDebug("{0} End check: sequence is still redirected.", FormatID(txp.TransactionId));
        }

        internal void LogGetItemIdMapFromDatabase(TransactionPackage txp)
        {
            LogDebug("{0} Updating item id map ...", FormatID(txp.TransactionId));
        }

        internal void LogStartRawFileTransaction(TransactionPackage txp)
        {
            LogDebug("{0} OPEN RAW FILE TRANSACTION Executing raw file part ...", FormatID(txp.TransactionId));
        }

        /// <summary>
        /// Guid.Empty is taken to mean that no raw file transaction was started, so that case gets
        /// its own message without an id.
        /// </summary>
        internal void LogProgressRawFileTransaction(TransactionPackage txp, Guid rawFileTransaction)
        {
            if (rawFileTransaction != Guid.Empty)
            {
                LogDebug("{0} - STARTED RAW FILE TRANSACTION '{1}'", FormatID(txp.TransactionId), rawFileTransaction);
            }
            else
            {
                LogDebug("{0} - NO RAW FILE TRANSACTION STARTED", FormatID(txp.TransactionId));
            }
        }

        internal void LogAdaptSaveCommand(TransactionPackage txp)
        {
            LogDebug("{0} Adapting Database SaveCommand ...", FormatID(txp.TransactionId));
        }

        internal void LogOpenDatabaseTransaction(TransactionPackage txp)
        {
            LogDebug("{0} OPEN DATABASE TRANSACTION Saving Database SaveCommand ...", FormatID(txp.TransactionId));
        }

        internal void LogDatabaseTransactionStarted(TransactionPackage txp)
        {
            LogDebug("{0} STARTED DATABASE TRANSACTION ", FormatID(txp.TransactionId));
        }

        internal void LogDatabaseTransactionError(TransactionPackage txp, Exception exception)
        {
            // The XVault flag comes from txp.TriggerOnly on the package itself, while the other
            // methods take it as a parameter.
            LogError(exception, "{0} DATABASE TRANSACTION ERROR, XVault triggered: {1} - Database transaction execution error occurred", FormatID(txp.TransactionId), txp.TriggerOnly);
        }

        /// <summary>
        /// Same Guid.Empty split as above: a known raw file transaction is named by its id,
        /// otherwise the text speaks of an open raw file transaction.
        /// </summary>
        internal void LogDeleteDeletedRawFiles(TransactionPackage txp, Guid rawFileTransaction)
        {
            if (rawFileTransaction != Guid.Empty)
            {
                LogDebug("{0} RAW FILE TRANSACTION '{1}' Deleting raw files that have been deleted within current transaction.", FormatID(txp.TransactionId), rawFileTransaction);
            }
            else
            {
                LogDebug("{0} OPEN RAW FILE TRANSACTION Deleting raw files that have been deleted within current transaction.", FormatID(txp.TransactionId));
            }
        }

        internal void LogCommittingRawfileTransaction(TransactionPackage txp, Guid rawFileTransaction)
        {
            LogDebug("{0} COMMITTING RAW FILE TRANSACTION '{1}'", FormatID(txp.TransactionId), rawFileTransaction);
        }

        internal void LogRawFileServerTransactionCommitted(TransactionPackage txp, Guid rawFileTransaction)
        {
            LogDebug("{0} RAW FILE TRANSACTION '{1}' COMMITTED", FormatID(txp.TransactionId), rawFileTransaction);
        }

        internal void LogCommittingDatabaseTransaction(TransactionPackage txp)
        {
            LogDebug("{0} COMMITTING DATABASE TRANSACTION.", FormatID(txp.TransactionId));
        }

        internal void LogDatabaseTransactionCommitted(TransactionPackage txp)
        {
            LogDebug("{0} COMMITTED DATABASE TRANSACTION.", FormatID(txp.TransactionId));
        }

        internal void LogStoreTriggeredTransactionPackageResultOnDisk(TransactionPackage txp)
        {
            LogDebug("{0} Store the txp result on disk.", FormatID(txp.TransactionId));
        }

        internal void LogStoreTriggerTransactionPackageResultError(TransactionPackage txp, Exception exception)
        {
            const string storeId = "C8349945-B05F-4961-977C-4B141694AAE2";
            // Rebuilds a relative path only for the message text. It joins the sequence item id,
            // the fixed store id and the transaction id with extension .rtmp, using the platform
            // separator; on Windows that gives "<item>\<store id>\<txid>.rtmp". No file is read or
            // written here.
            string messFileName = txp.XVaultSequenceItemId.ToString() + System.IO.Path.DirectorySeparatorChar + storeId + System.IO.Path.DirectorySeparatorChar + txp.TransactionId + ".rtmp";
            LogError(exception, "{0} ERROR Failed to store the txp result on disk in temp store '~{1}'.", FormatID(txp.TransactionId), messFileName);
        }

        /// <summary>
        /// Raw file rollback messages carry the raw file transaction id, while database rollback
        /// messages carry only the package id.
        /// </summary>
        internal void LogBeginRawFileTransactionRollback(TransactionPackage txp, Guid rawFileTransaction)
        {
            LogDebug("{0} ROLLBACK RAW FILE TRANSACTION '{1}'", FormatID(txp.TransactionId), rawFileTransaction);
        }

        internal void LogRawFileTransactionRollbackCompleted(TransactionPackage txp, Guid rawFileTransaction)
        {
            LogDebug("{0} COMPLETED ROLLBACK RAW FILE TRANSACTION '{1}'", FormatID(txp.TransactionId), rawFileTransaction);
        }

        internal void LogBeginDatabaseTransactionRollback(TransactionPackage txp)
        {
            LogDebug("{0} ROLLBACK DATABASE TRANSACTION.", FormatID(txp.TransactionId));
        }

        internal void LogDatabaseTransactionRollbackCompleted(TransactionPackage txp)
        {
            LogDebug("{0} COMPLETED ROLLBACK DATABASE TRANSACTION.", FormatID(txp.TransactionId));
        }

        /// <summary>
        /// Written when the database transaction had already been rolled back automatically, so no
        /// explicit rollback is recorded.
        /// </summary>
        internal void LogDatabaseTransactionRollbackAlreadyDone(TransactionPackage txp)
        {
            LogDebug("{0} AUTO ROLLBACK DATABASE TRANSACTION ALREADY DONE.", FormatID(txp.TransactionId));
        }

        /// <summary>
        /// Reports how many of the bulk run's packages committed before the failure, e.g. 3 of 5,
        /// against the transaction id the caller supplies.
        /// </summary>
        internal void LogBulkReplicationFailureInfo(Guid transactionId, int committedPackagesCount, int replicationPackagesCount)
        {
            LogDebug("{0} Bulk replication failed. {1} of {2} have been committed successfully.", FormatID(transactionId), committedPackagesCount, replicationPackagesCount);
        }

        internal void LogEndExecution(TransactionPackage txp, bool isXVaultTriggered)
        {
            LogDebug("{0} Finished transaction package execution., XVault triggered: {1}", FormatID(txp.TransactionId), isXVaultTriggered);
        }

        internal void LogReplicateCommandExecutionError(Exception exception, ReplicateCommandData cmdData, bool triggerOnly, Guid currentTransactionId)
        {
            // An empty current id means no package had been selected when the command failed, so
            // the message names the bulk run instead. In both branches triggerOnly adds
            // "-triggered only" or nothing.
            if (currentTransactionId != Guid.Empty)
            {
                LogError(exception, "{0} {1} Replication Command execution failed.", FormatID(currentTransactionId), triggerOnly ? "-triggered only" : string.Empty);
            }
            else
            {
                LogError(exception, "Bulk replication failed '{0} {1}.", "No package selected.", triggerOnly ? "-triggered only" : string.Empty);
            }
        }

        internal void LogEndExecuteReplicateCommand(TxpExecutionServiceFault txpExecutionServiceFault)
        {
            // The fault is written through its ToString, inside quotes.
            LogDebug("Bulk replication finished with Service Fault '{0}'", txpExecutionServiceFault);
        }

        #endregion

        /// <summary>
        /// Produces the prefix that puts the transaction id at the start of every per-package
        /// message.
        /// </summary>
        private static string FormatID(Guid transactionId)
        {
            return string.Format("TXP TRANSACTION '{0}", transactionId);
        }

        /// <summary>
        /// Formats first, then prefixes the base information, then logs at error level with the
        /// exception attached. A null template raises ArgumentNullException. A placeholder index at
        /// or beyond the argument count raises FormatException, e.g. "{2}" with two arguments. Both
        /// are replaced by a fixed warning without base information. Any other exception inside the
        /// try is swallowed, so a logging failure there does not reach the caller.
        /// </summary>
        private void LogError(Exception exception, string message, params object[] args)
        {
            try
            {
                s_Log.Error(AddBaseInformation(string.Format(message, args)), exception);
            }
            catch (ArgumentNullException)
            {
                s_Log.Warn("Error while logging - format is null");
            }
            catch (FormatException)
            {
                s_Log.Warn("Error while logging - format is invalid. or The index of a format item is not zero.");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same guard pattern as LogError, at debug level and without an exception. string.Format
        /// runs before log4net is called, so the text is built even when debug output is disabled.
        /// </summary>
        private void LogDebug(string message, params object[] args)
        {
            try
            {
                s_Log.Debug(AddBaseInformation(string.Format(message, args)));
            }
            catch (ArgumentNullException)
            {
                s_Log.Warn("Error while logging - format is null");
            }
            catch (FormatException)
            {
                s_Log.Warn("Error while logging - format is invalid. or The index of a format item is not zero.");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same guard pattern at warning level; the fallback warnings in the catch blocks go to the
        /// same logger but lie outside the try.
        /// </summary>
        private void LogWarn(string message, params object[] args)
        {
            try
            {
                s_Log.Warn(AddBaseInformation(string.Format(message, args)));
            }
            catch (ArgumentNullException)
            {
                s_Log.Warn("Error while logging - format is null");
            }
            catch (FormatException)
            {
                s_Log.Warn("Error while logging - format is invalid. or The index of a format item is not zero.");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins base information and message with " - ", e.g. "3f2a9 &lt;uri&gt; &lt;machine&gt;
        /// &lt;item&gt; - TXP TRANSACTION '&lt;id&gt; Acquired file lock."
        /// </summary>
        private string AddBaseInformation(string message)
        {
            return string.Format("{0} - {1}", m_BaseInformation, message);
        }
    }
}
