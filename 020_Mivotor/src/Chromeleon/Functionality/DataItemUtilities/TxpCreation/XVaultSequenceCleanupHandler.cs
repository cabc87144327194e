/*
 * Accepts requests to remove an xVault sequence, reads the target Uri from the received bytes and
 * schedules a CleanupXVaultWorkflow for it, running such workflows one at a time in the
 * background. All state is static and guarded by s_CleanupLock, so every handler instance feeds
 * the same pending dictionary keyed by Uri and the same current-workflow slot. A request whose Uri
 * is already pending or current is dropped. A workflow is started only while no workflow is
 * current; its completion handler clears that slot and starts the next pending entry, so the queue
 * drains by chaining completions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler;
using log4net;
using System.IO;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.TxpCreation
{
    internal sealed class XVaultSequenceCleanupHandler : IXVaultSequenceCleanupHandler
    {
        /// <summary>
        /// Random per instance and used only to tag log lines, so messages from different handler
        /// instances can be told apart.
        /// </summary>
        private readonly Guid m_InstanceId = Guid.NewGuid();

        #region Fields (5)

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(XVaultSequenceCleanupHandler));

        /// <summary>
        /// Guards both the pending dictionary and s_currentXVaultWorkflow; Monitor locks are
        /// reentrant, so methods holding it may call others that take it again.
        /// </summary>
        private static readonly object s_CleanupLock = new object();
        /// <summary>
        /// The workflow started last and not yet completed, or null; LogAndStartAsync starts a new
        /// one only while this is null.
        /// </summary>
        private static CleanupXVaultWorkflow s_currentXVaultWorkflow;
        /// <summary>
        /// Pending workflows keyed by xVault Uri, so each Uri is held at most once; an entry leaves
        /// when it is dequeued for starting.
        /// </summary>
        private static readonly IDictionary<Uri, BackgroundWorker> s_CurrentlyQueuedCleanupRequests = new Dictionary<Uri, BackgroundWorker>();

        /// <summary>
        /// The lock covers only reading the reference; its one caller, TriggerNextCleanup, already
        /// runs under s_CleanupLock, which keeps its count, removal and start together.
        /// </summary>
        private static IDictionary<Uri, BackgroundWorker> CurrentlyQueuedCleanupRequests
        {
            get
            {
                lock (s_CleanupLock)
                {
                    return s_CurrentlyQueuedCleanupRequests;
                }
            }
        }
        #endregion

        /// <summary>
        /// Deserializes the Uri using the command's chunk-format flag; a null Uri yields an error
        /// result, otherwise the Uri is queued with isFailedDownload false and IsQueued reports
        /// EnqueueWorker's result, which is true on each path.
        /// </summary>
        public TxpCreationServiceResult ExecuteRemoveXVaultSequenceCommand(RemoveXVaultSequenceCommand removeXVaultSequenceCommand, byte[] bytesReceived)
        {
            TxpCreationServiceResult result = new TxpCreationServiceResult();

            var xVaultUri = SerializationHelper.ReadFromStream<Uri>(new MemoryStream(bytesReceived), removeXVaultSequenceCommand.IsUsingBinarySerializedChunks);
            if (null != xVaultUri)
            {
                var removeXVaultSequenceResult = new RemoveXVaultSequenceResult
                {
                    IsUsingBinarySerializedChunks = removeXVaultSequenceCommand.IsUsingBinarySerializedChunks
                };

                var successfullyQueued = EnqueueWorker(xVaultUri, false);
                removeXVaultSequenceResult.IsQueued = successfullyQueued;
                result.SetFinalResultHeader(removeXVaultSequenceResult, null);
            }
            else
            {
                result.SetToError(new TxpCreationServiceFault(Properties.Resources.XVaultSequenceCleanupHandler_Execute_No_sequence_url_in_removed_xVault_sequence_request_));
            }

            return result;
        }

        /// <summary>
        /// Same flow as the other overload, but queues the workflow with isFailedDownload set to
        /// true.
        /// </summary>
        public Mivotor.Chromeleon.Common.TxpCreation.Data.Commands.TxpCreationServiceResult ExecuteRemoveXVaultSequenceCommand(Mivotor.Chromeleon.Common.TxpCreation.Data.Commands.RemoveDownloadedXVaultSequenceCommand removeDownloadedXVaultSequenceCommand, byte[] bytesReceived)
        {
            TxpCreationServiceResult result = new TxpCreationServiceResult();

            var xVaultUri = SerializationHelper.ReadFromStream<Uri>(new MemoryStream(bytesReceived), removeDownloadedXVaultSequenceCommand.IsUsingBinarySerializedChunks);
            if (null != xVaultUri)
            {
                var removeXVaultSequenceResult = new RemoveXVaultSequenceResult
                {
                    IsUsingBinarySerializedChunks = removeDownloadedXVaultSequenceCommand.IsUsingBinarySerializedChunks
                };

                var successfullyQueued = EnqueueWorker(xVaultUri, true);
                removeXVaultSequenceResult.IsQueued = successfullyQueued;
                result.SetFinalResultHeader(removeXVaultSequenceResult, null);
            }
            else
            {
                result.SetToError(new TxpCreationServiceFault(Properties.Resources.XVaultSequenceCleanupHandler_Execute_No_sequence_url_in_removed_xVault_sequence_request_));
            }

            return result;
        }

        /// <summary>
        /// Returns true both when a new workflow goes to ProcessCleanupRequest, which always
        /// returns true, and when the Uri is already pending or current, so a duplicate is logged
        /// and skipped rather than reported as failed.
        /// </summary>
        private bool EnqueueWorker(Uri xVaultUri, bool isFailedDownload)
        {
            var isConnectedToHost = false;
            if (!IsAlreadyQueued(xVaultUri))
            {
                var backgroundWorker = CreateBackgroundWorker(xVaultUri, isFailedDownload);
                isConnectedToHost = ProcessCleanupRequest(backgroundWorker);
            }
            else
            {
                s_Log.DebugFormat("Instance [{0}] - Cleanup worker '{1}' already queued.", m_InstanceId, xVaultUri);

                // ignore this request and return 
                // true, because cleanup has been queued before and host can therefore be reached
                isConnectedToHost = true;
            }

            return isConnectedToHost;
        }

        private static bool IsAlreadyQueued(Uri xVaultUri)
        {
            lock (s_CleanupLock)
            {
                // Parsed as pending || (current != null && current Uri == xVaultUri), since &&
                // binds tighter than ||; Uri's == operator compares the Uri values, not
                // references.
                return
                        s_CurrentlyQueuedCleanupRequests.ContainsKey(xVaultUri) ||
                        s_currentXVaultWorkflow != null &&
                        s_currentXVaultWorkflow.XVaultUri == xVaultUri;
            }
        }

        /// <summary>
        /// Only constructs the workflow with its Uri and flag; nothing runs until LogAndStartAsync.
        /// </summary>
        private CleanupXVaultWorkflow CreateBackgroundWorker(Uri xVaultUri, bool isFaileDownload)
        {
            s_Log.InfoFormat("Instance [{0}] - Creating cleanup worker for '{1}'.", m_InstanceId, xVaultUri);

            var cleanupBackgroundWorker  = new CleanupXVaultWorkflow(xVaultUri, isFaileDownload);

            s_Log.InfoFormat("Instance [{0}] - Created cleanup worker for '{1}'.", m_InstanceId, xVaultUri);

            return cleanupBackgroundWorker;
        }

        /// <summary>
        /// The lock is released between IsAlreadyQueued and this add, which is why the inner
        /// EnqueueWorker checks the key again; KeepCleanupRunning then takes the lock itself.
        /// </summary>
        private static bool ProcessCleanupRequest(CleanupXVaultWorkflow cleanupWorkFlow)
        {
            lock (s_CleanupLock)
            {
                EnqueueWorker(s_CurrentlyQueuedCleanupRequests, cleanupWorkFlow);
            }
            KeepCleanupRunning();
            return true;
        }

        /// <summary>
        /// With no current workflow the next pending entry is started; with a busy one nothing is
        /// done here, since its completion handler starts the next entry.
        /// </summary>
        private static void KeepCleanupRunning()
        {
            lock (s_CleanupLock)
            {
                if (s_currentXVaultWorkflow == null)
                {
                    TriggerNextCleanup();
                    return;
                }

                if (s_currentXVaultWorkflow.IsBusy)
                {
                    return;
                }

                s_Log.Warn("Restarting cleanup job for '" + s_currentXVaultWorkflow.XVaultUri + "' from queue.");
                LogAndStartAsync(s_currentXVaultWorkflow);
                s_Log.Warn("Restarted cleanup job for '" + s_currentXVaultWorkflow.XVaultUri + "' from queue.");
            }
        }

        /// <summary>
        /// Runs when a started workflow finishes: under the lock it detaches the handler from that
        /// workflow, clears the current slot, then starts the next pending entry.
        /// </summary>
        private static void XVaultSequenceCleanupWorkflowRunWorkerCompleted(
            object sender,
            RunWorkerCompletedEventArgs e)
        {
            lock (s_CleanupLock)
            {
            var workflow = sender as CleanupXVaultWorkflow;
            if (workflow != null)
            {
                s_Log.Info("Cleanup of " + workflow.XVaultUri + " is completed.");
                workflow.RunWorkerCompleted -= XVaultSequenceCleanupWorkflowRunWorkerCompleted;
                s_currentXVaultWorkflow = null;
            }

            TriggerNextCleanup();
            }
        }


        /// <summary>
        /// Example: with two entries pending, one is dequeued and started and the method returns,
        /// leaving the other for the next completion. If Dequeue yields null, the loop tries again,
        /// and an empty dictionary ends it with a log line.
        /// </summary>
        private static void TriggerNextCleanup()
        {
            int count;
            do
            {
                count = CurrentlyQueuedCleanupRequests.Count;

                if (count <= 0)
                {
                    s_Log.Info("No XVault cleanups left.");
                    return;
                }

                s_Log.InfoFormat("{0} XVault cleanups left.", count);

                var nextCleanup = Dequeue(CurrentlyQueuedCleanupRequests);

                if (nextCleanup == null)
                {
                    continue;
                }

                LogAndStartAsync(nextCleanup);
                return;
            } while (count > 0);

        }
        /// <summary>
        /// Does nothing while a workflow is current. Setting the slot before RunWorkerAsync lets
        /// IsAlreadyQueued see the Uri at once; removing the handler before adding it keeps one
        /// subscription if the same object is started again.
        /// </summary>
        private static void LogAndStartAsync(CleanupXVaultWorkflow cleanupWorkFlow)
        {
            if (s_currentXVaultWorkflow == null)
            {
                s_currentXVaultWorkflow = cleanupWorkFlow;
                s_Log.DebugFormat("Cleanup job for '{0}' execution starting.", cleanupWorkFlow.XVaultUri);
                cleanupWorkFlow.RunWorkerCompleted -= XVaultSequenceCleanupWorkflowRunWorkerCompleted;
                cleanupWorkFlow.RunWorkerCompleted += XVaultSequenceCleanupWorkflowRunWorkerCompleted;
                cleanupWorkFlow.RunWorkerAsync();
                s_Log.DebugFormat("Cleanup job for '{0}' execution started.", cleanupWorkFlow.XVaultUri);
            }
        }

        /// <summary>
        /// Takes whichever entry the dictionary enumerates first, which Dictionary does not tie to
        /// insertion order, removes it and casts its worker, giving null when it is not a
        /// CleanupXVaultWorkflow. On an empty dictionary FirstOrDefault gives a pair with a null
        /// key, Remove throws ArgumentNullException, and the catch logs it and returns null.
        /// </summary>
        private static CleanupXVaultWorkflow Dequeue(IDictionary<Uri, BackgroundWorker> currentlyQueuedCleanupRequests)
        {
            try
            {
                var workerKeyValuePair = currentlyQueuedCleanupRequests.FirstOrDefault();
                s_Log.Info(string.Format("Dequeue cleanup job to be started for '{0}' from queue.", workerKeyValuePair.Key));
                currentlyQueuedCleanupRequests.Remove(workerKeyValuePair.Key);
                s_Log.Info(string.Format("Dequeued cleanup job to be started for '{0}' from queue.", workerKeyValuePair.Key));

                return workerKeyValuePair.Value as CleanupXVaultWorkflow;
            }
            catch (Exception exception)
            {
                s_Log.Error(exception);
            }
            return null;
        }

        /// <summary>
        /// Adds only when the Uri is absent, since Dictionary.Add throws on a duplicate key; the
        /// logged counts show the size before and after, for example [2] then [3].
        /// </summary>
        private static void EnqueueWorker(IDictionary<Uri, BackgroundWorker> currentlyQueuedCleanupRequests, CleanupXVaultWorkflow cleanupWorkFlow)
        {
            if (!currentlyQueuedCleanupRequests.ContainsKey(cleanupWorkFlow.XVaultUri))
            {
                var currentCount = currentlyQueuedCleanupRequests.Count;

                s_Log.Info(string.Format("Adding cleanup job for '{0}' to queue [{1}].", cleanupWorkFlow.XVaultUri, currentCount));
                currentlyQueuedCleanupRequests.Add(cleanupWorkFlow.XVaultUri, cleanupWorkFlow);
                currentCount = currentlyQueuedCleanupRequests.Count;
                s_Log.Info(string.Format("Added cleanup job for '{0}' to queue [{1}].", cleanupWorkFlow.XVaultUri, currentCount));
            }
        }
    }
}
