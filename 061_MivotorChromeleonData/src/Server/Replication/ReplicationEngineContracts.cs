using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Server;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// The sequence engines of one X-vault, one per item (XVaultEngine).
    /// </summary>
    internal interface IXVaultEngine
    {
        bool IsRunning { get; }

        void Run();

        Task StopAsync();

        Task StopAsync(TxpItemId itemId);

        Task CleanUpAsync(TxpItemId itemId);

        void Save(TxpItemId itemId, TransactionPackage package);

        bool Upload(TxpItemId itemId);

        bool Replicate(TxpItemId itemId);

        EngineInformation GetInformation(TxpItemId itemId);

        bool CanOperate(TxpItemId itemId);
    }

    /// <summary>
    /// The states of one final upload (FinalSequenceUploadEngine).
    /// </summary>
    public enum FinalSequenceUploadStatus
    {
        Instantiated,
        RemovingRedirectInfoOriginalSequence,
        RedirectInfoOriginalSequenceRemoved,
        RunningCleanupOfXVaultSequence,
        Completed,
        CleanupError,
        TemporaryError,
        FatalError,
        Cancelled
    }

    /// <summary>
    /// The final stage of one uploaded sequence (FinalSequenceUploadEngine).
    /// </summary>
    public interface IFinalSequenceUploadEngine
    {
        TxpItemId TxpItemId { get; }

        FinalSequenceUploadStatus Status { get; }

        string ErrorMessage { get; }

        void Start();

        void Finish();

        bool Cancel();

        void Retry();
    }

    /// <summary>
    /// The final upload engines, one per sequence (FinalUploadEngine).
    /// </summary>
    public interface IFinalUploadEngine
    {
        void Add(TxpItemId txpItemId);

        FinalSequenceUploadInformation GetInformation(TxpItemId txpItemId);

        bool CanOperate(TxpItemId txpItemId);

        void Cleanup(TxpItemId txpItemId);

        bool Cancel(TxpItemId txpItemId);

        void RetryIfStopped(TxpItemId txpItemId);
    }

    /// <summary>
    /// What a statistic entry counts.
    /// </summary>
    internal enum StatEntryType
    {
        Download,
        Upload
    }

    /// <summary>
    /// Download and upload counts of the execution facade (FacadeStatistic).
    /// </summary>
    internal interface IFacadeStatistic
    {
        void IncrementDownload(Guid taskid, DownloadOperationParams downloadOperationParams);

        void IncrementUpload(Guid taskid, TxpItemId txpItemId);

        void IncrementCancelUpload(Guid key);

        void IncrementFailed(Guid taskId, string errorMessage);

        void IncrementSuccessful(Guid taskId);

        void Track(Guid taskId, EngineInformation information);

        void TrackTimeRemoveRedirectInfo(Guid taskId);

        void TrackTimeRetryRemoveRedirectInfo(Guid taskId);
    }

    /// <summary>
    /// Routes an upload through the X-vault engine and the final upload engine (UploadEngineFacade).
    /// </summary>
    internal interface IUploadEngineFacade
    {
        void TriggerFinalUploadSequence(Guid taskId, TxpItemId txpItemId);

        OperationStatusResponse GetLastestOperationStatus(UploadOperationStatus operationStatus);

        void CleanupUploadedSequence(TxpItemId txpItemId);

        bool CancelUploadingSequence(TxpItemId txpItemId);

        void CleanupForRetry(TxpItemId txpItemId);
    }

    /// <summary>
    /// Removes the redirect info of a sequence (RemoveRedirectInfoExecutor).
    /// </summary>
    internal interface IRemoveRedirectInfoExecutor
    {
        bool Execute(TxpItemId commandData);
    }

    /// <summary>
    /// Downloads of sequences requested by instrument controllers (DownloadTxpEngine).
    /// </summary>
    internal interface IDownloadTxpEngine
    {
        void DownloadRequestOfInstrumentController(DownloadOperationTaskStatus downloadOperationTaskStatus);

        OperationStatusResponse GetOperationStatus(OperationTaskId operationTaskId);

        void CleanupDownloadedOrphanSequence(DownloadOperationTaskStatus download);

        TxpExecutionResult Execute(TransactionPackage txp);
    }

    /// <summary>
    /// What the transaction package execution service does on this server (TxpExecutorFacade); the
    /// command dispatcher hands each received command to it.
    /// </summary>
    internal interface ITxpExecutionFacade
    {
        Guid InstanceId { get; }

        TxpExecutionResult Execute(TransactionPackage txp);

        ExtendedReplicateResult ReplicateTransactionPackages(ReplicateCommandData commandData);

        SaveTxpResult SaveTransactionPackage(SaveTxpCommandData commandData);

        WaitForTxpExecutionResult WaitForTxpExecution(WaitForTxpExecutionCommandData commandData);

        OperationStatusResponse GetOperationStatus(OperationTaskId taskIdentifier);

        bool IsValidTaskIdentifier(string taskIdentifier);

        OperationTaskId FinalUploadRequest(UploadOperationParams operationParams);

        OperationTaskId DownloadRequestOfInstrumentController(DownloadOperationParams operationParams);

        OperationTaskId SyncRequestOfInstrumentController(SyncOperationParams operationParams);

        bool CleanupOperation(OperationTaskId taskIdentifier);

        bool CancelOperation(OperationTaskId taskIdentifier);

        ReplicationServerInfo GetReplicationServerInfo();

        bool RemoveRedirectInfo(TxpItemId txpItemId);

        bool SetRedirectInfo(TransactionPackage txp);

        bool CleanupTempData(TxpItemId txpItemId);

        bool IsAlreadyUploading(TxpItemId txpItemId);

        DataVaultProperties GetDataVaultProperties(Uri dataVaultUri);

        IList<Guid> GetUploadedTxp(TxpItemId txpItemId);

        Guid GetLastUploadedTxp(TxpItemId txpItemId);
    }
}
