/*
 * Turns sequence-engine events for one item into log messages and sends them to three places.
 * Replication progress and engine errors go to the injected IReplicationLogger. General errors and
 * diagnostics go to a static log4net logger. Stress-test messages go to a log4net logger named
 * "ReplicationStressTest" and are written only when its debug level is on. Every message is tied
 * to the item id given at construction, either the whole object or one of its vault ids or URLs.
 * LogPackagesCompleted and LogPackageCompleted write the same event to both the stress and the
 * replication outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class SequenceEngineLogger
    {
        /// <summary>
        /// The general logger takes its category from the SequenceEngineBasic type rather than from
        /// this class, so these messages are filed under the engine's category.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(SequenceEngineBasic));
        /// <summary>
        /// This logger is looked up by name, and every stress message is written at debug level
        /// only.
        /// </summary>
        private static readonly ILog s_StressTestLog = LogManager.GetLogger("ReplicationStressTest");

        private readonly IReplicationLogger m_ReplicationLogger;
        /// <summary>
        /// The item this logger reports on; some messages format the whole object, others only its
        /// XVaultItemId, NetVaultItemId or RedirectedItemUrl.
        /// </summary>
        private readonly TxpItemId m_itemId;

        internal SequenceEngineLogger(IReplicationLogger replicationLogger, TxpItemId itemId)
        {
            m_ReplicationLogger = replicationLogger;
            m_itemId = itemId;
        }

        /// <summary>
        /// Maps the flag to the action word in messages: true gives "Uploading" and false gives
        /// "Replication".
        /// </summary>
        private string GetActionName(bool uploading)
        {
            return uploading ? "Uploading" : "Replication";
        }

        /// <summary>
        /// Checking IsDebugEnabled first means the format arguments are never formatted while the
        /// stress log is off.
        /// </summary>
        private void LogStress(string format, params object[] args)
        {
            if (s_StressTestLog.IsDebugEnabled)
            {
                s_StressTestLog.DebugFormat(format, args);
            }
        }

        public void LogStressReplicateStart(bool upload, int packagesCount, int chunksCount)
        {
            // The uploader passes the length of the pending list for this call here, not the
            // overall pending count it gives the replication logger.
            LogStress("{0} '{1}' packages in '{2}' chunks for: '{3}'", GetActionName(upload), packagesCount, chunksCount, m_itemId.XVaultItemId);
        }

        public void LogStressPackagesFailed(bool upload, IList<Guid> executedPackages)
        {
            // Only the number of executed packages is written, not their ids.
            LogStress("{0} failed for: '{1}', executed packages: '{2}' - waiting for next iteration", GetActionName(upload), m_itemId.XVaultItemId, executedPackages.Count);
        }

        private void LogStressPackagesCompleted(TxpItemId itemId, ReplicateResult replicationResult)
        {
            // The item id comes from the caller here, not from m_itemId.
            LogStress("Replication completed for: '{0}'. Successful: '{1}', Committed Packages: '{2}'", itemId.XVaultItemId, replicationResult.Successful,
                      replicationResult.CommittedPackages.Count);
        }

        private void LogStressPackageCompleted(Guid committedPackage)
        {
            LogStress("Uploaded transaction package: '{0}' for '{1}'", committedPackage, m_itemId);
        }

        /// <summary>
        /// Single path for info messages to the injected replication logger.
        /// </summary>
        private void LogReplicationInfo(string format, params object[] args)
        {
            m_ReplicationLogger.InfoFormat(format, args);
        }

        public void LogReplicationInitializeEngine(bool startEngine)
        {
            LogReplicationInfo("Initializing sequence engine for: '{0}', Starting: '{1}'", m_itemId, startEngine);
        }

        public void LogReplicationStartReplicate(bool upload, int packagesCount, int chunksCount)
        {
            // When upload is true nothing is written here; the stress message from the same call
            // site still records the start.
            if (!upload)
            {
                LogReplicationInfo("{0} '{1}' immediate packages in '{2}' chunks", GetActionName(upload), packagesCount, chunksCount);
            }
        }

        public void LogReplicationFoundImmediate(ReplicationPackage replicationPackage)
        {
            LogReplicationInfo("Found immediate package '{0}' with trigger flag", replicationPackage.TransactionId);
        }

        public void LogReplicationFoundDeferred(TransactionPackage transactionPackage)
        {
            LogReplicationInfo("Found deferred package '{0}' which was transformed to an immediate one", transactionPackage.TransactionId);
        }

        public void LogReplicationMerging(TransactionPackage transactionPackage, ReplicationPackage immediateAncestor)
        {
            LogReplicationInfo("Merging: {0} to {1}", transactionPackage.TransactionId, immediateAncestor.TransactionId);
        }

        public void LogReplicationUploadPackagesStart(IList<ReplicationTransactionInfo> chunk)
        {
            // The transaction ids are joined with commas, so an empty chunk logs "Pending
            // packages: " with nothing after it.
            LogReplicationInfo("Pending packages: {0}", string.Join(",", chunk.Select(pp => pp.TransactionId)));
        }

        public void LogReplicationUploadPackageSave(IList<ReplicationPackage> replicationPackages)
        {
            LogReplicationInfo("Replicating packages: {0}", string.Join(",", replicationPackages.Select(pp => pp.TransactionId)));
        }

        private void LogReplicationPackagesCompleted(ReplicateResult replicationResult)
        {
            LogReplicationInfo("Replication completed. Successful: '{0}', Committed Packages: '{1}'",
                               replicationResult.Successful, replicationResult.CommittedPackages.Count);
        }

        private void LogReplicationPackageCompleted(Guid committedPackage)
        {
            LogReplicationInfo("Uploaded transaction package: '{0}'", committedPackage);
        }

        public void LogReplicationEngineFatalError(EngineErrorInfo engineError)
        {
            // The EngineErrorInfo object is passed as is, so its formatting is left to the
            // IReplicationLogger.
            m_ReplicationLogger.Fatal(engineError);
        }

        public void LogReplicationEngineError(EngineErrorInfo engineError)
        {
            m_ReplicationLogger.Error(engineError);
        }

        public void LogReplicationTransitioning(bool uploading)
        {
            m_ReplicationLogger.InfoFormat("Transitioning to '{0}'", GetActionName(uploading));
        }

        /// <summary>
        /// Equal intervals write nothing, so the error tracker can call this after every error and
        /// only real changes appear.
        /// </summary>
        public void LogReplicationIntervalChange(int oldInterval, int newInterval)
        {
            if (newInterval != oldInterval)
            {
                LogReplicationInfo("Wait interval changed in sequence engine for: '{0}', From: {1}, To: {2}", m_itemId, oldInterval, newInterval);
            }
        }

        public void LogGeneralRedirectInfoMissing()
        {
            s_Log.ErrorFormat("Failed to get redirect info for: '{0}'", m_itemId);
        }

        public void LogGeneralRedirectInfoWrong(IRedirectInfo redirectInfo)
        {
            // Puts redirect info and item ids side by side: original against NetVault and
            // redirected against XVault.
            s_Log.ErrorFormat(
                "It seems the redirect info is wrong. Original Item Id: '{0}' vs. Netvault Item Id: '{1}' and Redirected Item Id: '{2}' vs XVault Item Id: '{3}'",
                redirectInfo.OriginalItemId, m_itemId.NetVaultItemId, redirectInfo.RedirectedItemId,
                m_itemId.XVaultItemId);
        }

        public void LogGeneralNoSequence()
        {
            s_Log.ErrorFormat("It seems the item: '{0}' doesn't exist on the Xvault", m_itemId);
        }

        public void LogGeneralRedirectInfoError(Exception ex)
        {
            // The message is formatted first so the exception can be passed separately to Error
            // and logged with its details.
            s_Log.Error(string.Format("Failed to check the redirect info for: '{0}'", m_itemId), ex);
        }

        public void LogGeneralWaitCompleteError(Exception ex)
        {
            s_Log.Error("Failed to wait for the worker completion", ex);
        }

        public void LogGeneralDoWork()
        {
            s_Log.Debug("Engine DoWork");
        }

        public void LogGeneralCheckUnavailabilityStart()
        {
            s_Log.Debug("Retrieving data vault unavailability");
        }

        public void LogGeneralCheckUnavailabilityError(Exception ex)
        {
            // Logged only as a warning, and identified by the redirected item URL rather than an
            // item id.
            s_Log.Warn(string.Format("Failed to retrieve data vault unavailability for: '{0}'", m_itemId.RedirectedItemUrl), ex);
        }

        public void LogGeneralCheckUnavailabilityEnd()
        {
            s_Log.Debug("Data vault unavailability retrieved");
        }

        public void LogGeneralTransactionInfoMismatch(Guid xVaultImmediateId, TxpItemId itemId)
        {
            s_Log.ErrorFormat("Different transaction information between the xvault and the network data vault. Affected id: '{0}' for: '{1}'", xVaultImmediateId,
                              itemId.XVaultItemId);
        }

        public void LogGeneralUploadComplete(int packagesCount, int deferredCount)
        {
            s_Log.InfoFormat("Upload complete for: '{0}', ('{1}'). Total count of replication packages '{2}', thereof '{3}' deferred", m_itemId.XVaultItemId,
                             m_itemId.XVaultItemUrl, packagesCount, deferredCount);
        }

        public void LogGeneralActionFatalError(Exception ex, bool upload)
        {
            s_Log.Error(string.Format("An unknown fatal error occured during {0} for: '{1}'", GetActionName(upload), m_itemId.XVaultItemId), ex);
        }

        public void LogGeneralTransactionPackageMissing(List<ReplicationTransactionInfo> missingInStore)
        {
            // string.Join formats each ReplicationTransactionInfo with its ToString.
            s_Log.ErrorFormat("Transaction packages: '{0}' missing in store for: '{1}'", string.Join(",", missingInStore), m_itemId.XVaultItemId);
        }

        public void LogGeneralUploadPackageLoadError(Exception ex)
        {
            s_Log.Error(string.Format("Could not load/deserialize transaction package for: '{0}'", m_itemId.XVaultItemId), ex);
        }

        public void LogGeneralUploadPackageSaveError(Exception ex)
        {
            s_Log.Error(string.Format("Failed to upload and execute for: '{0}'", m_itemId.XVaultItemId), ex);
        }

        public void LogGeneralTriggerReplicateFailed(bool uploading, EngineErrorInfo lastError)
        {
            // lastError is formatted with its ToString; a null value prints as empty text.
            s_Log.WarnFormat("Trigger {0} failed for: '{1}'; Last error was: {2}", GetActionName(uploading), m_itemId, lastError);
        }

        /// <summary>
        /// The stress message names the item passed in, while the replication message names no
        /// item.
        /// </summary>
        public void LogPackagesCompleted(TxpItemId itemId, ReplicateResult replicationResult)
        {
            LogStressPackagesCompleted(itemId, replicationResult);
            LogReplicationPackagesCompleted(replicationResult);
        }

        public void LogPackageCompleted(Guid committedPackage)
        {
            // Each committed package is reported to both outputs; only the stress message adds the
            // item id.
            LogStressPackageCompleted(committedPackage);
            LogReplicationPackageCompleted(committedPackage);
        }
    }
}
