/*
 * Uploads an item's pending transaction packages from the local store to the remote sequence, one
 * chunk at a time. ReplicatePackages first checks that every pending package is in the store and
 * then splits the list with ReplicationHelper. For each chunk, UploadPackages merges deferred
 * packages into the immediate package after them and sends the result through the remote executor.
 * It then deletes each committed package from the store, together with the packages merged into
 * it. The last committed id is cached and returned by GetLastUploadedTxp without asking the remote
 * side again. Failures are raised as EngineException or TemporaryEngineException, and promoted
 * deferred packages are marked non-deferred through SequenceEngineXVaultDataAccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Server;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class SequenceEnginePackageUploader
    {
        private readonly SequenceEngineLogger m_Logger;

        private readonly SequenceEngineXVaultDataAccess m_XVaultDatabaseAccess;
        private readonly ITxpStoreManager m_TxpStoreManager;
        private readonly TxpItemId m_ItemId;

        private readonly IRemoteSequenceClientWcfExecutor m_RemoteClient;

        /// <summary>
        /// Guid.Empty means "not known yet". It is filled either by the remote query or by the last
        /// committed package of an upload.
        /// </summary>
        private Guid m_LastUploadedTxp = Guid.Empty;

        public SequenceEnginePackageUploader(TxpItemId itemId, SequenceEngineXVaultDataAccess xvaultDatabaseAccess, ITxpStoreManager txpStoreManager, SequenceEngineLogger logger, IReplicationFactory factory)
        {
            m_Logger = logger;
            m_XVaultDatabaseAccess = xvaultDatabaseAccess;
            m_TxpStoreManager = txpStoreManager;
            m_ItemId = itemId;
            // One remote executor is created per uploader and bound to this item id.
            m_RemoteClient = factory.CreateRemoteSequenceClientWcfExecutor(m_ItemId);
        }

        public Guid GetLastUploadedTxp()
        {
            // If the remote side itself reports Guid.Empty, nothing is cached and every call
            // queries again.
            if (m_LastUploadedTxp != Guid.Empty)
            {
                return m_LastUploadedTxp;
            }

            Guid lastUploadedTxpId;
            if (!m_RemoteClient.TryGetLastUploadedTxp(out lastUploadedTxpId))
            {
                // A failed remote query is a temporary error, so the engine can retry later.
                throw SequenceEngineBasic.TemporaryEngineException.RetrieveRemoteTransactionInformationFailed();
            }

            m_LastUploadedTxp = lastUploadedTxpId;
            return m_LastUploadedTxp;
        }

        /// <summary>
        /// Unlike GetLastUploadedTxp, this asks the remote side on every call.
        /// </summary>
        public IList<Guid> GetUploadedTxp()
        {
            IList<Guid> uploadedTxp;

            if (!m_RemoteClient.TryGetUploadedTxp(out uploadedTxp))
            {
                throw SequenceEngineBasic.TemporaryEngineException.RetrieveRemoteTransactionInformationFailed();
            }

            return uploadedTxp;
        }

        /// <summary>
        ///     Replicates the given <paramref name="pendingPackages" />.
        /// </summary>
        /// <returns>IDs of replicated packages and the remaining pending count.</returns>
        public SequenceEngineReplicateResult ReplicatePackages(List<ReplicationTransactionInfo> pendingPackages, bool upload, int pendingPackagesCount)
        {
            // Maps each stored package id to its SizeOnDisk; only the keys are used below, as a
            // lookup.
            var packagesInStore = m_TxpStoreManager.GetAllPackageIds(m_ItemId).ToDictionary(ti => ti.Id, ti => ti.SizeOnDisk);
            var missingInStore = pendingPackages.Where(pp => !packagesInStore.ContainsKey(pp.TransactionId)).ToList();

            // A single missing package fails the whole call before anything is uploaded, and it is
            // raised as a non-temporary EngineException.
            if (missingInStore.Count > 0)
            {
                m_Logger.LogGeneralTransactionPackageMissing(missingInStore);
                throw new SequenceEngineBasic.EngineException(
                    new EngineErrorInfo(EngineError.TransactionPackagesMissingInStore,
                                        ReplicationFrameworkErrorType.GeneralReplicationError, null));
            }

            var chunks = ReplicationHelper.GetTxpIdChunks(pendingPackages);
            var result = new SequenceEngineReplicateResult(pendingPackagesCount);

            if (chunks.Count > 0)
            {
                m_Logger.LogReplicationStartReplicate(upload, pendingPackagesCount, chunks.Count);
                m_Logger.LogStressReplicateStart(upload, pendingPackages.Count, chunks.Count);

                // Chunks are uploaded in order. An exception from one chunk stops the loop and the
                // result built so far is lost, although packages committed by earlier chunks have
                // already been deleted from the store.
                foreach (var chunk in chunks)
                {
                    var executedPackages = UploadPackages(upload, chunk);

                    result.ReplicatePackages.AddRange(executedPackages);

                    // The pending count goes down by the number of committed packages, clamped at
                    // zero.
                    DecrementPendingPackages(result, executedPackages.Count);
                }
            }

            return result;
        }

        public void MarkAsInvalid()
        {
            // Delegates to the store manager, which marks this item's whole store as invalid.
            m_TxpStoreManager.MarkStoreAsInvalid(m_ItemId);
        }

        private void DecrementPendingPackages(SequenceEngineReplicateResult result, int count)
        {
            int newPendingCount = result.PendingPackagesCount - count;
            // Example: PendingPackagesCount 3 with 5 executed gives -2, which is stored as 0.
            result.PendingPackagesCount = newPendingCount >= 0 ? newPendingCount : 0;
        }

        private IList<Guid> UploadPackages(bool upload, IList<ReplicationTransactionInfo> chunk)
        {
            if (chunk == null)
            {
                throw new ArgumentNullException("chunk");
            }

            var executedPackages = new List<Guid>();

            m_Logger.LogReplicationUploadPackagesStart(chunk);

            // An empty chunk is still logged, but returns without calling the remote side.
            if (chunk.Count == 0)
            {
                return executedPackages;
            }

            var replicationPackages = new List<ReplicationPackage>();
            // Filled by the merge step. It maps each uploaded package id to the ids of the
            // deferred packages merged into it, and DeleteWithDeferred uses it later.
            Dictionary<Guid, List<Guid>> mergeInfo = null;
            try
            {
                replicationPackages.AddRange(MergeAndGetTransacationPackages(chunk, out mergeInfo));
            }
            catch (Exception ex)
            {
                m_Logger.LogGeneralUploadPackageLoadError(ex);
                // Any failure while reading or merging packages, including store reads, is
                // reported as a deserialization error.
                throw new SequenceEngineBasic.EngineException(new EngineErrorInfo(EngineError.CouldntDeserializeTransactionPackage, ReplicationFrameworkErrorType.GeneralReplicationError, ex));
            }

            try
            {
                m_Logger.LogReplicationUploadPackageSave(replicationPackages);

                foreach (var rp in replicationPackages)
                {
                    if (rp.TransactionPackage != null)
                    {
                        SaveCommand.LogCommand(rp.TransactionPackage.SaveCommand, "Replication", SaveCommand.LogOptions.All);
                    }
                }

                var result = m_RemoteClient.UploadRawDataAndExecute(replicationPackages);

                m_Logger.LogPackagesCompleted(m_ItemId, result);

                // Committed packages are handled before Successful is checked. A partial upload
                // therefore still updates the cache and deletes its committed packages before the
                // failure below is thrown.
                if (result.CommittedPackages.Count > 0)
                {
                    // The last id in CommittedPackages is taken as the newest uploaded package.
                    m_LastUploadedTxp = result.CommittedPackages.Last();

                    foreach (var committedPackage in result.CommittedPackages)
                    {
                        executedPackages.Add(committedPackage);
                        m_Logger.LogPackageCompleted(committedPackage);
                    }

                    DeleteWithDeferred(result.CommittedPackages, mergeInfo);
                }

                if (!result.Successful)
                {
                    m_Logger.LogStressPackagesFailed(upload, executedPackages);

                    // IsFatalError decides whether the failure is raised as a fatal
                    // EngineException or a temporary one.
                    if (result.IsFatalError)
                    {
                        throw SequenceEngineBasic.EngineException.UploadPackageFatalFailed(result);
                    }

                    throw SequenceEngineBasic.TemporaryEngineException.UploadPackageFailed(result);
                }
            }
            catch (SequenceEngineBasic.EngineException)
            {
                throw;
            }
            catch (Exception ex)
            {
                m_Logger.LogGeneralUploadPackageSaveError(ex);
                throw SequenceEngineBasic.TemporaryEngineException.UploadPackageFailedUnknown(ex);
            }

            return executedPackages;
        }

        /// <summary>
        /// Builds the list of packages to send from a chunk. Each deferred entry is folded into the
        /// nearest immediate entry after it, walking backward until a non-deferred entry is
        /// reached. Example with [D1, D2, I3] where I3 is not trigger-only: I3 absorbs D2 and then
        /// D1, the result is [I3], and mergeInfo[I3] is [D2, D1]. If I3 is trigger-only, D2 is
        /// promoted to immediate and absorbs D1, the result is [D2, I3], and mergeInfo[D2] is [D1].
        /// Deferred entries at the end of a chunk with no immediate entry after them produce
        /// nothing.
        /// </summary>
        private List<ReplicationPackage> MergeAndGetTransacationPackages(IList<ReplicationTransactionInfo> chunk, out Dictionary<Guid, List<Guid>> mergeInfo)
        {
            mergeInfo = new Dictionary<Guid, List<Guid>>();

            var replicationPackages = new List<ReplicationPackage>();

            for (int i = 0; i < chunk.Count; i++)
            {
                var currentId = chunk[i];
                // Deferred entries are skipped at their own index; a later immediate entry picks
                // them up.
                if (!currentId.Deferred)
                {
                    mergeInfo[currentId.TransactionId] = new List<Guid>();
                    // merge and get
                    var transactionPackage = m_TxpStoreManager.ReadPackage(m_ItemId, currentId.TransactionId);

                    // Clears the flag so the package is sent as immediate.
                    if (transactionPackage.SaveCommand != null && transactionPackage.SaveCommand.DeferredReplication)
                    {
                        transactionPackage.SaveCommand.DeferredReplication = false;
                    }

                    var rp = new ReplicationPackage(transactionPackage);

                    // A trigger-only package takes no merges itself. Instead, the deferred package
                    // just before it becomes the immediate carrier for the earlier deferred ones.
                    if (rp.TriggerOnly)
                    {
                        m_Logger.LogReplicationFoundImmediate(rp);

                        ReplicationPackage immediatelyPreceedingPackage = null;
                        int immediatePreceedingIndex = i - 1;
                        if (immediatePreceedingIndex >= 0)
                        {
                            var preceedingPackage = chunk[immediatePreceedingIndex];
                            if (preceedingPackage.Deferred)
                            {
                                var immediatePackage = m_TxpStoreManager.ReadPackage(m_ItemId, chunk[immediatePreceedingIndex].TransactionId);
                                // The preceding deferred package is promoted by clearing its flag,
                                // and it gets its own mergeInfo entry.
                                immediatePackage.SaveCommand.DeferredReplication = false;

                                immediatelyPreceedingPackage = new ReplicationPackage(immediatePackage);
                                mergeInfo[immediatelyPreceedingPackage.TransactionId] = new List<Guid>();

                                m_Logger.LogReplicationFoundDeferred(immediatePackage);
                            }
                        }

                        if (immediatelyPreceedingPackage != null)
                        {
                            // Starts just before the promoted package and stops at the first
                            // non-deferred entry.
                            for (int j = immediatePreceedingIndex - 1; j >= 0; j--)
                            {
                                var anotherCurrentId = chunk[j];
                                if (!anotherCurrentId.Deferred)
                                {
                                    break;
                                }

                                var deferredPackage = m_TxpStoreManager.ReadPackage(m_ItemId, chunk[j].TransactionId);

                                m_Logger.LogReplicationMerging(deferredPackage, immediatelyPreceedingPackage);
                                immediatelyPreceedingPackage.TransactionPackage.MergeDeferredTransactionPackage(deferredPackage);

                                mergeInfo[immediatelyPreceedingPackage.TransactionId].Add(deferredPackage.TransactionId);
                            }

                            replicationPackages.Add(immediatelyPreceedingPackage);

                            // Records in the xvault database that the promoted transaction is no
                            // longer deferred.
                            m_XVaultDatabaseAccess.UpdateReplicationTransaction(immediatelyPreceedingPackage.TransactionId, false);
                        }

                        // The promoted package is added before the trigger package, so it is sent
                        // first.
                        replicationPackages.Add(rp);
                    }
                    else
                    {
                        // Walks back from just before this entry, merging each deferred package
                        // into it until a non-deferred entry is reached.
                        for (int j = i - 1; j >= 0; j--)
                        {
                            var anotherCurrentId = chunk[j];
                            if (!anotherCurrentId.Deferred)
                            {
                                break;
                            }

                            var deferredPackage = m_TxpStoreManager.ReadPackage(m_ItemId, chunk[j].TransactionId);

                            m_Logger.LogReplicationMerging(deferredPackage, rp);
                            rp.TransactionPackage.MergeDeferredTransactionPackage(deferredPackage);

                            mergeInfo[rp.TransactionId].Add(deferredPackage.TransactionId);
                        }

                        replicationPackages.Add(rp);
                    }
                }
            }

            return replicationPackages;
        }

        /// <summary>
        /// Deletes each committed package and every deferred package merged into it. Example:
        /// committed [I3] with mergeInfo[I3] = [D2, D1] deletes I3, D2 and D1 from the store.
        /// </summary>
        private void DeleteWithDeferred(IList<Guid> idsToDelete, Dictionary<Guid, List<Guid>> mergeInfo)
        {
            var deletedIds = new List<Guid>();
            deletedIds.AddRange(idsToDelete);
            List<Guid> mergedIds;

            foreach (var idToDelete in idsToDelete)
            {
                if (mergeInfo.TryGetValue(idToDelete, out mergedIds))
                {
                    deletedIds.AddRange(mergedIds);
                }
            }

            foreach (var deletedId in deletedIds)
            {
                m_TxpStoreManager.DeletePackage(m_ItemId, deletedId);
            }
        }
    }
}
