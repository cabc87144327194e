/*
 * Routes replication requests to the engines the facade is given. Ordinary packages and replicate
 * commands go to a NetworkVaultTxpExecutor built for the data vault of their URL, download
 * packages go to the download engine, and saves and waits go to the x-vault engine. Instrument
 * controller operations are registered under the string form of a new OperationTaskId in a
 * lock-guarded dictionary. GetOperationStatus refreshes an operation's stored status from the
 * engine behind it and counts the outcome, and CleanupOperation removes the entry and tidies up
 * what the engine left. Upload work goes through an UploadEngineFacade that shares the x-vault
 * engine, the final upload engine and the statistic.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// What the transaction package execution service of this server does. Packages are executed
    /// on the network data vault they name (download packages by the download engine), x-vault
    /// packages are handed to the x-vault engine, and the upload, download and sync operations of
    /// instrument controllers are kept here by task id, their status coming from the engine that
    /// runs them.
    /// </summary>
    internal sealed class TxpExecutorFacade : ITxpExecutionFacade
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(TxpExecutorFacade));

        /// <summary>How often WaitForTxpExecution looks at the x-vault engine.</summary>
        private static readonly TimeSpan s_WaitPollInterval = TimeSpan.FromMilliseconds(200);

        private readonly Guid m_InstanceId = Guid.NewGuid();
        private readonly IXVaultEngine m_XVaultEngine;
        private readonly IDownloadTxpEngine m_DownloadEngine;
        private readonly IFinalUploadEngine m_FinalUploadEngine;
        private readonly IReplicationFactory m_Factory;
        private readonly IFacadeStatistic m_Statistic = new FacadeStatistic();
        private readonly IUploadEngineFacade m_UploadEngineFacade;
        /// <summary>
        /// Entries are keyed by OperationTaskId.ToString(), so a lookup only needs an id with the
        /// same string form. Every access takes a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, OperationTaskStatusBase> m_Operations = new Dictionary<string, OperationTaskStatusBase>();

        public TxpExecutorFacade(IXVaultEngine xVaultEngine, IDownloadTxpEngine downloadEngine, IFinalUploadEngine finalUploadEngine, IReplicationFactory factory)
        {
            if (xVaultEngine == null)
                throw new ArgumentNullException("xVaultEngine");
            if (downloadEngine == null)
                throw new ArgumentNullException("downloadEngine");
            if (finalUploadEngine == null)
                throw new ArgumentNullException("finalUploadEngine");
            if (factory == null)
                throw new ArgumentNullException("factory");
            m_XVaultEngine = xVaultEngine;
            m_DownloadEngine = downloadEngine;
            m_FinalUploadEngine = finalUploadEngine;
            m_Factory = factory;
            m_UploadEngineFacade = new UploadEngineFacade(xVaultEngine, finalUploadEngine, m_Statistic);
        }

        public Guid InstanceId
        {
            get { return m_InstanceId; }
        }

        public TxpExecutionResult Execute(TransactionPackage txp)
        {
            if (txp == null)
                throw new ArgumentNullException("txp");
            // Download packages bypass the network vault executor, and every other package is
            // executed on the data vault taken from its SequenceUri.
            if (txp.IsDownloadPackage)
                return m_DownloadEngine.Execute(txp);
            return CreateNetworkVaultExecutor(txp.SequenceUri).Execute(txp);
        }

        public ExtendedReplicateResult ReplicateTransactionPackages(ReplicateCommandData commandData)
        {
            if (commandData == null)
                throw new ArgumentNullException("commandData");
            // The executor is chosen by the item's redirected URL. A failed result gets a fault
            // carrying its error message, and a successful one gets a null fault.
            var result = CreateNetworkVaultExecutor(commandData.ItemId.RedirectedItemUrl).Execute(commandData);
            var fault = result.Successful ? null : new TxpExecutionServiceFault(result.ErrorMessage);
            return new ExtendedReplicateResult(result, fault);
        }

        public SaveTxpResult SaveTransactionPackage(SaveTxpCommandData commandData)
        {
            var result = new SaveTxpResult();
            // Failures are returned rather than thrown: Successful is false and ErrorMessage holds
            // the exception text. A null commandData also lands here, because reading its ItemId
            // fails inside the try, and the log then names a null item.
            try
            {
                m_XVaultEngine.Save(commandData.ItemId, commandData.Package);
                result.Successful = true;
            }
            catch (Exception ex)
            {
                s_Log.Error(string.Format("Saving transaction package for '{0}' failed.", commandData == null ? null : commandData.ItemId), ex);
                result.Successful = false;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Waits until the x-vault engine of the item has no package left to send, or has stopped
        /// on an error, or the time given has passed.
        /// </summary>
        public WaitForTxpExecutionResult WaitForTxpExecution(WaitForTxpExecutionCommandData commandData)
        {
            if (commandData == null)
                throw new ArgumentNullException("commandData");
            var result = new WaitForTxpExecutionResult();
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // The order of the checks decides the answer. An item the engine cannot operate on
                // counts as done at once, and Error wins over pending packages. The timeout is
                // only tested after a full look, so even a zero timeout reports success or error
                // when either holds. With a one-second timeout and a 200 ms poll, the engine is
                // asked about six times before TimeoutReached.
                if (!m_XVaultEngine.CanOperate(commandData.ItemId))
                {
                    result.State = WaitForResultState.Succeeded;
                    return result;
                }
                var information = m_XVaultEngine.GetInformation(commandData.ItemId);
                if (information.EngineState == EngineState.Error)
                {
                    result.State = WaitForResultState.UnknownError;
                    // LastEngineError may be null even in the Error state, and ErrorMessage then
                    // stays null.
                    result.ErrorMessage = information.LastEngineError == null ? null : information.LastEngineError.ErrorText;
                    return result;
                }
                if (information.PendingPackages == 0)
                {
                    result.State = WaitForResultState.Succeeded;
                    return result;
                }
                if (watch.Elapsed >= commandData.WaitForTimeout)
                {
                    result.State = WaitForResultState.TimeoutReached;
                    return result;
                }
                Thread.Sleep(s_WaitPollInterval);
            }
        }

        public OperationStatusResponse GetOperationStatus(OperationTaskId taskIdentifier)
        {
            var operation = FindOperation(taskIdentifier);
            if (operation == null)
                return new OperationStatusResponse { TaskIdentifier = taskIdentifier, OperationStatus = OperationStatus.UnknownOperation };

            OperationStatusResponse status;
            // The fresh status comes from whatever runs the operation. Uploads ask the upload
            // facade, passing the stored status. Downloads ask the download engine by task id.
            // Sync operations report what they stored.
            if (operation is UploadOperationTaskStatus)
                status = m_UploadEngineFacade.GetLastestOperationStatus(new UploadOperationStatus(operation.Status));
            else if (operation is DownloadOperationTaskStatus)
                status = m_DownloadEngine.GetOperationStatus(taskIdentifier);
            else
                status = operation.Status;

            // Every call that sees Done or Failed counts it in the statistic under the task's
            // internal guid.
            if (status.OperationStatus == OperationStatus.Done)
                m_Statistic.IncrementSuccessful(taskIdentifier.InternalGuid);
            else if (status.OperationStatus == OperationStatus.Failed)
                m_Statistic.IncrementFailed(taskIdentifier.InternalGuid, status.ErrorMessage);
            // An UnknownOperation answer is returned but not stored, so the entry keeps its last
            // known status for later calls and for CleanupOperation.
            if (status.OperationStatus != OperationStatus.UnknownOperation)
                operation.UpdateStatus(status);
            return status;
        }

        public bool IsValidTaskIdentifier(string taskIdentifier)
        {
            lock (m_Operations)
            {
                return taskIdentifier != null && m_Operations.ContainsKey(taskIdentifier);
            }
        }

        public OperationTaskId FinalUploadRequest(UploadOperationParams operationParams)
        {
            if (operationParams == null)
                throw new ArgumentNullException("operationParams");
            var taskId = new OperationTaskId();
            var operation = new UploadOperationTaskStatus(operationParams, taskId);
            // The operation is registered before the upload sequence is triggered, so a status
            // request that arrives during the trigger already finds it.
            AddOperation(taskId, operation);
            m_UploadEngineFacade.TriggerFinalUploadSequence(taskId.InternalGuid, ToTxpItemId(operation));
            return taskId;
        }

        public OperationTaskId DownloadRequestOfInstrumentController(DownloadOperationParams operationParams)
        {
            if (operationParams == null)
                throw new ArgumentNullException("operationParams");
            var taskId = new OperationTaskId();
            var operation = new DownloadOperationTaskStatus(operationParams, taskId);
            AddOperation(taskId, operation);
            // The download is counted and registered before the engine is asked, so both remain
            // even if the engine call throws.
            m_Statistic.IncrementDownload(taskId.InternalGuid, operationParams);
            m_DownloadEngine.DownloadRequestOfInstrumentController(operation);
            return taskId;
        }

        /// <summary>
        /// The x-vault engines replicate on their own, so a sync request is done when it is made.
        /// </summary>
        public OperationTaskId SyncRequestOfInstrumentController(SyncOperationParams operationParams)
        {
            if (operationParams == null)
                throw new ArgumentNullException("operationParams");
            var taskId = new OperationTaskId();
            AddOperation(taskId, new SyncOperationTaskStatus(operationParams, taskId));
            return taskId;
        }

        public bool CleanupOperation(OperationTaskId taskIdentifier)
        {
            // The entry is removed before any engine cleanup, so a failing cleanup leaves no entry
            // behind. A download is tidied up as an orphan only when its stored status is not
            // Done, and that status is only as fresh as the last GetOperationStatus call.
            var operation = FindOperation(taskIdentifier);
            if (operation == null)
                return false;
            lock (m_Operations)
            {
                m_Operations.Remove(taskIdentifier.ToString());
            }
            var upload = operation as UploadOperationTaskStatus;
            if (upload != null)
                m_UploadEngineFacade.CleanupUploadedSequence(ToTxpItemId(upload));
            var download = operation as DownloadOperationTaskStatus;
            if (download != null && download.Status.OperationStatus != OperationStatus.Done)
                m_DownloadEngine.CleanupDownloadedOrphanSequence(download);
            return true;
        }

        public bool CancelOperation(OperationTaskId taskIdentifier)
        {
            // Only upload operations can be cancelled, so unknown ids and download or sync
            // operations give false. A cancelled entry stays registered until CleanupOperation
            // removes it.
            var upload = FindOperation(taskIdentifier) as UploadOperationTaskStatus;
            if (upload == null)
                return false;
            bool cancelled = m_UploadEngineFacade.CancelUploadingSequence(ToTxpItemId(upload));
            if (cancelled)
                m_Statistic.IncrementCancelUpload(taskIdentifier.InternalGuid);
            return cancelled;
        }

        public ReplicationServerInfo GetReplicationServerInfo()
        {
            return new ReplicationServerInfo
            {
                ProductVersion = Brimerel.Chromeleon.ProductInfo.Version.ToString(),
                ReplicationVersion = typeof(TransactionPackage).Assembly.GetName().Version.ToString(),
                SupportedTransactionPackageVersion = Brimerel.Chromeleon.ProductInfo.Version.ToString(),
                OsVersion = Environment.OSVersion.ToString(),
                ComputerName = Environment.MachineName
            };
        }

        public bool RemoveRedirectInfo(TxpItemId txpItemId)
        {
            return new RemoveRedirectInfoExecutor(m_Factory.GetDataVaultServiceFacadeFactory()).Execute(txpItemId);
        }

        /// <summary>
        /// Sets the redirect info the package carries on its network data vault, unless the
        /// sequence there is redirected already; true when it is redirected to the package's
        /// x-vault sequence afterwards.
        /// </summary>
        public bool SetRedirectInfo(TransactionPackage txp)
        {
            if (txp == null)
                throw new ArgumentNullException("txp");
            var dataBaseAccess = m_Factory.CreateDataBaseAccess(txp.SequenceUri.GetDataVaultUrl());
            var check = new NetworkVaultRedirectInfoCheck(dataBaseAccess);
            // Only a sequence whose redirect info is still empty is written. An already redirected
            // sequence skips the save and is judged by the final check alone.
            if (check.CheckEmptyRedirectInfo(txp))
            {
                try
                {
                    // The package's own save command is saved with its current transaction set to
                    // empty strings and then committed. On failure the same data base access rolls
                    // back and false is returned without the final check.
                    txp.SaveCommand.SetCurrentTransaction(string.Empty, string.Empty);
                    dataBaseAccess.Save(txp.SaveCommand);
                    dataBaseAccess.CommitSave();
                }
                catch (Exception ex)
                {
                    s_Log.Error(string.Format("Setting the redirect info of '{0}' failed.", txp.SequenceUri), ex);
                    dataBaseAccess.Rollback();
                    return false;
                }
            }
            return check.CheckActiveRedirectInfo(txp);
        }

        public bool CleanupTempData(TxpItemId txpItemId)
        {
            // Always reports true, and an exception from Cleanup propagates to the caller.
            new NetworkVaultReplicationTempDataCleaner(txpItemId).Cleanup();
            return true;
        }

        public bool IsAlreadyUploading(TxpItemId txpItemId)
        {
            // The x-vault state is read only when that engine can operate on the item. Otherwise
            // the answer depends only on whether the final upload engine can operate on it.
            if (m_XVaultEngine.CanOperate(txpItemId) && m_XVaultEngine.GetInformation(txpItemId).EngineState == EngineState.Uploading)
                return true;
            return m_FinalUploadEngine.CanOperate(txpItemId);
        }

        public DataVaultProperties GetDataVaultProperties(Uri dataVaultUri)
        {
            return m_Factory.CreateDataBaseAccess(dataVaultUri).GetDataVaultProperties();
        }

        /// <summary>
        /// The packages of the x-vault sequence that its network data vault has executed, oldest
        /// first.
        /// </summary>
        public IList<Guid> GetUploadedTxp(TxpItemId txpItemId)
        {
            var dataBaseAccess = m_Factory.CreateDataBaseAccess(txpItemId.RedirectedItemUrl.GetDataVaultUrl());
            return dataBaseAccess.GetTransactionInfo(txpItemId.XVaultItemId).Select(info => info.TransactionId).ToList();
        }

        public Guid GetLastUploadedTxp(TxpItemId txpItemId)
        {
            // With no uploaded package this yields Guid.Empty.
            return GetUploadedTxp(txpItemId).LastOrDefault();
        }

        private NetworkVaultTxpExecutor CreateNetworkVaultExecutor(Uri itemUrl)
        {
            return new NetworkVaultTxpExecutor(itemUrl.GetDataVaultUrl(), m_Factory.GetDataVaultServiceFacadeFactory(), m_Factory);
        }

        private static TxpItemId ToTxpItemId(UploadOperationTaskStatus upload)
        {
            // The item id is rebuilt from the stored operation each time, so trigger, cleanup and
            // cancel of one upload all name the same item.
            return new TxpItemId(upload.ControllerVaultItemItemId, upload.ControllerVaultSequenceUrl, upload.RemoteSequenceUrl, upload.RemoteVaultItemId);
        }

        private void AddOperation(OperationTaskId taskId, OperationTaskStatusBase operation)
        {
            lock (m_Operations)
            {
                // Dictionary.Add throws ArgumentException for a key that is already present, so a
                // repeated task id fails the request before any engine is started.
                m_Operations.Add(taskId.ToString(), operation);
            }
        }

        private OperationTaskStatusBase FindOperation(OperationTaskId taskIdentifier)
        {
            // A null id is treated like an unknown one, so callers answer UnknownOperation or
            // false instead of throwing. The object found here is used by the callers outside the
            // lock.
            if (taskIdentifier == null)
                return null;
            lock (m_Operations)
            {
                OperationTaskStatusBase operation;
                return m_Operations.TryGetValue(taskIdentifier.ToString(), out operation) ? operation : null;
            }
        }
    }
}
