/*
 * Coordinates uploading a sequence across two engines: an XVault engine that uploads transaction
 * packages, and a final upload engine that afterwards removes redirect information from the
 * original sequence. Triggering, status queries and cancellation consult the XVault engine first
 * and the final upload engine after it; an XVault state of Completed hands the item over to the
 * final engine. A status report is built in two passes: progress and a state mapping from the
 * XVault engine, then an override from the final engine's status while the result is still
 * pending. A user's cancellation of an uploading item is kept in a set of item ids, so the next
 * status report can say cancelled by user.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal sealed class UploadEngineFacade : IUploadEngineFacade
    {
        private readonly IXVaultEngine m_XVaultEngine;
        private readonly IFinalUploadEngine m_FinalUploadEngine;
        private readonly IFacadeStatistic m_Statistic;

        public UploadEngineFacade(IXVaultEngine xVaultEngine, IFinalUploadEngine finalUploadEngine, IFacadeStatistic statistic)
        {
            m_XVaultEngine = xVaultEngine;
            m_FinalUploadEngine = finalUploadEngine;
            m_Statistic = statistic;
            m_CancelledSequenceXVaultEngine = new HashSet<Guid>();
        }

        public void TriggerFinalUploadSequence(Guid taskId, TxpItemId txpItemId)
        {
            // A null id does nothing and is not counted.
            if (null == txpItemId)
            {
                return;
            }
            // Counted before any engine check, so every non-null trigger is counted, even one that
            // is skipped below.
            m_Statistic.IncrementUpload(taskId, txpItemId);

            if (m_XVaultEngine.CanOperate(txpItemId))
            {
                var xVaultEngineInformation = m_XVaultEngine.GetInformation(txpItemId);
                // Uploading and Completed are left alone; any other state, such as Stopped, Error
                // or Replicating, starts the upload again and records the snapshot taken before
                // that call.
                switch (xVaultEngineInformation.EngineState)
                {
                    case EngineState.Uploading:
                    case EngineState.Completed:
                        s_Log.DebugFormat("{0} skipped upload - XVault engine state was: '{1}'.", txpItemId, xVaultEngineInformation.EngineState);
                        return;

                    default:
                        m_XVaultEngine.Upload(txpItemId);
                        m_Statistic.Track(taskId, xVaultEngineInformation);
                        s_Log.DebugFormat("{0} triggered upload - XVault engine state was: '{1}'.", txpItemId, xVaultEngineInformation.EngineState);
                        return;
                }
            }

            // An item the final engine does not know is added and its removal time tracked; a
            // known item is only retried if stopped, and the retry time is tracked.
            if (!m_FinalUploadEngine.CanOperate(txpItemId))
            {
                m_FinalUploadEngine.Add(txpItemId);
                m_Statistic.TrackTimeRemoveRedirectInfo(taskId);
                s_Log.DebugFormat("{0} is added to the final upload engine.", txpItemId);
            } else
            {
                m_FinalUploadEngine.RetryIfStopped(txpItemId);
                m_Statistic.TrackTimeRetryRemoveRedirectInfo(taskId);
                s_Log.DebugFormat("{0} is already handled by the final upload engine.", txpItemId);
            }
        }

        public OperationStatusResponse GetLastestOperationStatus(UploadOperationStatus operationStatus)
        {
            OperationStatusResponse final = null;

            // The item id is rebuilt from the fields of the caller's status.
            var txpItemId = new TxpItemId(operationStatus.XVaultItemItemId, operationStatus.XVaultUrl, operationStatus.OriginalUrl, operationStatus.RemoteVaultItemId);

            if (m_XVaultEngine.CanOperate(txpItemId))
            {
                var xVaultEngineInformation = m_XVaultEngine.GetInformation(txpItemId);
                // The XVault-based status is computed for every state, so progress and error text
                // are always refreshed while that engine knows the item.
                var xVaultEngineStatus = UpdateUploadStatusBasedOnXVaultEngine(operationStatus, xVaultEngineInformation, txpItemId);

                // Only Completed involves the final engine. On the first query after completion,
                // the final engine does not know the item yet, so the query itself adds it and
                // still returns the XVault-based Pending status.
                switch (xVaultEngineInformation.EngineState)
                {
                    case EngineState.Completed:
                        // XVault engine done - but final upload engine already known?
                        if (m_FinalUploadEngine.CanOperate(txpItemId))
                        {
                            // remainder status handled by final upload engine
                            var finalInformation = m_FinalUploadEngine.GetInformation(txpItemId);
                            final = UpdateUploadStatusBasedOnFinalUploadEngine(xVaultEngineStatus, finalInformation);
                        } else
                        {
                            m_Statistic.TrackTimeRemoveRedirectInfo(operationStatus.TaskIdentifier.InternalGuid);
                            m_FinalUploadEngine.Add(txpItemId);
                            s_Log.DebugFormat("{0} is added to the final upload engine (after XVault engine is completed).", txpItemId);
                        }

                        break;
                }

                // final is null unless the item is Completed and already known to the final
                // engine.
                return final ?? xVaultEngineStatus;
            }

            // remainder status handled by final upload engine
            var finishInformation = m_FinalUploadEngine.GetInformation(txpItemId);
            final = UpdateUploadStatusBasedOnFinalUploadEngine(operationStatus, finishInformation);

            return final;
        }

        /// <summary>
        /// Returns before the background work below finishes, so failures of those steps are
        /// visible only in the log.
        /// </summary>
        public void CleanupUploadedSequence(TxpItemId txpItemId)
        {
            if (null == txpItemId)
            {
                return;
            }

            try
            {
                // A failure here is logged and does not stop the final engine cleanup or the temp
                // store cleanup.
                m_XVaultEngine.CleanUpAsync(txpItemId);
            } catch (Exception e)
            {
                s_Log.Error(string.Format("Cleanup of TXP folder '{0}' failed.", txpItemId.XVaultItemId), e);
            }
            // On the background task, final engine cleanup runs first and temp store cleanup
            // second, each with its own catch so one failure does not skip the other.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    m_FinalUploadEngine.Cleanup(txpItemId);
                } catch (Exception e)
                {
                    s_Log.Error(string.Format("Cleanup of XVault folder '{0}' failed.", txpItemId.XVaultItemId), e);
                }

                try
                {
                    var cleaner = TempStoreCleanupClient.Create(txpItemId.XVaultItemUrl, txpItemId.XVaultItemId);
                    cleaner.Cleanup();
                } catch (Exception e)
                {
                    s_Log.Error(string.Format("Cleanup of temp raw data folder '{0}' failed.", txpItemId.XVaultItemId), e);
                }
            });
        }

        /// <summary>
        /// Returns true when a stop was requested or the item is already cancelled, the final
        /// engine's Cancel result for the states listed below, and false for null or any other
        /// case.
        /// </summary>
        public bool CancelUploadingSequence(TxpItemId txpItemId)
        {
            if (null != txpItemId)
            {
                if (m_XVaultEngine.CanOperate(txpItemId))
                {
                    var xVaultEngineInformation = m_XVaultEngine.GetInformation(txpItemId);
                    switch (xVaultEngineInformation.EngineState)
                    {
                        case EngineState.Stopped:
                        case EngineState.Error:
                        case EngineState.Replicating:
                        case EngineState.Completed:
                            // In these states there is nothing to stop, so any earlier mark is
                            // dropped and control falls through to the final engine check.
                            CleanupXVaultEngineCancellationRequest(txpItemId);
                            break;

                        // StopAsync only runs while the engine state is Uploading. The mark
                        // records that the user asked, so a later status report can say cancelled
                        // by user.
                        case EngineState.Uploading:
                            m_XVaultEngine.StopAsync(txpItemId);
                            RememberXVaultEngineCancellationRequest(txpItemId);
                            return true;
                    }
                }

                if (m_FinalUploadEngine.CanOperate(txpItemId))
                {
                    var finalInformation = m_FinalUploadEngine.GetInformation(txpItemId);
                    // RedirectInfoOriginalSequenceRemoved, TemporaryError and any other unlisted
                    // status fall through to return false.
                    switch (finalInformation.Status)
                    {
                        case FinalSequenceUploadStatus.Instantiated:
                        case FinalSequenceUploadStatus.RemovingRedirectInfoOriginalSequence:
                        case FinalSequenceUploadStatus.FatalError:
                            return m_FinalUploadEngine.Cancel(txpItemId);
                        case FinalSequenceUploadStatus.Cancelled:
                            return true;
                    }
                }
            }
            return false;
        }

        private void RememberXVaultEngineCancellationRequest(TxpItemId txpItemId)
        {
            // The set holds each item id at most once, however often cancel is called.
            lock (s_CancelledLock)
            {
                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (!m_CancelledSequenceXVaultEngine.Contains(txpItemId.XVaultItemId))
                {
                    m_CancelledSequenceXVaultEngine.Add(txpItemId.XVaultItemId);
                }
            }
        }

        /// <summary>
        /// Returns true only when a mark existed and removes it, so the cancelled-by-user message
        /// is reported once per request.
        /// </summary>
        private bool CleanupXVaultEngineCancellationRequest(TxpItemId txpItemId)
        {
            lock (s_CancelledLock)
            {
                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                if (m_CancelledSequenceXVaultEngine.Contains(txpItemId.XVaultItemId))
                {
                    m_CancelledSequenceXVaultEngine.Remove(txpItemId.XVaultItemId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cleans up only the final engine state; the XVault engine data and temp store are left
        /// for a retry.
        /// </summary>
        public void CleanupForRetry(TxpItemId txpItemId)
        {
            if (null != txpItemId)
            {
                m_FinalUploadEngine.Cleanup(txpItemId);
            }
        }

        /// <summary>
        /// Worked progress example: with Max 10 and 3 pending packages, Current is 7 of 10; with
        /// Max -1 (total unknown) and 4 pending, Current is 0 of 4.
        /// </summary>
        private UploadOperationStatus UpdateUploadStatusBasedOnXVaultEngine(UploadOperationStatus operationStatus, EngineInformation engineInformation, TxpItemId txpItemId)
        {
            // update progress based on pending package count
            var current = 0;
            var max = operationStatus.Max;
            if (operationStatus.Max != -1)
            {
                // known total amount of packages
                current = operationStatus.Max - engineInformation.PendingPackages;
            } else
            {
                max = engineInformation.PendingPackages;
            }
            var currentResult = new UploadOperationStatus(operationStatus)
            {
                Current = current,
                Max = max
            };
            // The last engine error text is copied whatever the state, so even a Pending result
            // can carry a message.
            if (null != engineInformation.LastEngineError)
            {
                currentResult.ErrorMessage = engineInformation.LastEngineError.ErrorText;
            }

            switch (engineInformation.EngineState)
            {
                case EngineState.Stopped:
                    // Any state not listed in this switch keeps the status copied from the caller.
                    currentResult.OperationStatus = OperationStatus.Failed;
                    break;

                case EngineState.Replicating:
                    // This lock is taken again inside CleanupXVaultEngineCancellationRequest on
                    // the same thread; C# locks are re-entrant, so this does not deadlock.
                    lock (s_CancelledLock)
                    {
                        if (CleanupXVaultEngineCancellationRequest(txpItemId))
                        {
                            currentResult.OperationStatus = OperationStatus.Failed;
                            currentResult.ErrorMessage = Resources.UploadEngineFacade_UpdateUploadStatusBasedOnXVaultEngine_Cancelled_by_user;
                        } 
                        else
                        {
                            currentResult.OperationStatus = OperationStatus.Pending;
                        }

                    }
                    break;

                // Uploading and Completed still count as Running, because the final stage decides
                // the end result.
                case EngineState.Uploading:
                case EngineState.Completed:
                    currentResult.OperationStatus = OperationStatus.Pending;
                    break;

                // Error always means Failed; the message becomes cancelled by user only when a
                // cancel mark was present, replacing the engine's error text.
                case EngineState.Error:
                    currentResult.OperationStatus = OperationStatus.Failed;
                    if (CleanupXVaultEngineCancellationRequest(txpItemId))
                    {
                        currentResult.ErrorMessage = Resources.UploadEngineFacade_UpdateUploadStatusBasedOnXVaultEngine_Cancelled_by_user;
                    }
                    break;
            }
            return currentResult;
        }

        /// <summary>
        /// Only a Pending input is refined. Removed becomes Done, Cancelled and FatalError become
        /// Failed with the final engine's message, and TemporaryError stays Pending with that
        /// message. Any other final status, or a non-Pending input, returns the given status
        /// unchanged.
        /// </summary>
        private static OperationStatusResponse UpdateUploadStatusBasedOnFinalUploadEngine(UploadOperationStatus operationStatus, [NotNull] FinalSequenceUploadInformation finalSequenceUploadInformation)
        {
            if (finalSequenceUploadInformation == null) throw new ArgumentNullException("finalSequenceUploadInformation");
            OperationStatusResponse finalOperationStatus;
            switch (operationStatus.OperationStatus)
            {
                case OperationStatus.Pending:
                    finalOperationStatus = new OperationStatusResponse(operationStatus);
                    switch (finalSequenceUploadInformation.Status)
                    {
                        case FinalSequenceUploadStatus.RedirectInfoOriginalSequenceRemoved:
                            finalOperationStatus.OperationStatus = OperationStatus.Done;
                            return finalOperationStatus;
                        case FinalSequenceUploadStatus.Cancelled:
                            finalOperationStatus.OperationStatus = OperationStatus.Failed;
                            finalOperationStatus.ErrorMessage = finalSequenceUploadInformation.ErrorMessage;
                            return finalOperationStatus;
                        case FinalSequenceUploadStatus.TemporaryError:
                            finalOperationStatus.OperationStatus = OperationStatus.Pending;
                            finalOperationStatus.ErrorMessage = finalSequenceUploadInformation.ErrorMessage;
                            return finalOperationStatus;
                        case FinalSequenceUploadStatus.FatalError:
                            finalOperationStatus.OperationStatus = OperationStatus.Failed;
                            finalOperationStatus.ErrorMessage = finalSequenceUploadInformation.ErrorMessage;
                            return finalOperationStatus;
                    }
                    break;
            }
            return operationStatus;
        }

        /// <summary>
        /// Each instance has its own set, but the lock below is static and so shared by all
        /// instances.
        /// </summary>
        private readonly HashSet<Guid> m_CancelledSequenceXVaultEngine;
        private static readonly object s_CancelledLock = new object();
        private static readonly log4net.ILog s_Log = LogManager.GetLogger(typeof (UploadEngineFacade));
    }
}
