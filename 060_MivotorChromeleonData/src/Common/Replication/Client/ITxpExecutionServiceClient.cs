using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    public interface ITxpExecutionServiceClient : IRetryOnCorruptedChannel
    {
        /// <summary>
        /// Provides information about the remote x-vault server.
        /// </summary>
        /// <remarks>
        /// Throws an exception if communication fails (e.g. WCF message receive timeout was reached).
        /// </remarks>
        ReplicationServerInfo GetServerInfo();

        /// <summary>
        /// Executes the given transmit transaction package on the remote x-vault server.
        /// </summary>
        TxpExecutionServiceResult ExecuteTransmitTxpCommand(TransactionPackage txp);

        /// <summary>
        /// Executes a propagate (save) operation with the given item id.
        /// </summary>
        /// <param name="txpItemId"> Item id the item to save. </param>
        /// <param name="package">The transaction package </param>
        /// <exception cref="DataBaseException">if communication fails (e.g. WCF message receive timeout was reached).</exception>
        SaveTxpResult SaveTransactionPackage(TxpItemId txpItemId, TransactionPackage package);

        /// <summary>
        /// Provide information about the given remote x-vault.
        /// </summary>
        DataVaultProperties GetDataVaultProperties(Uri dataVaultUri);

        /// <summary>
        /// Downloads the uploaded file of the remote x-vault.
        /// </summary>
        TxpExecutionServiceResult Download(TransactionPackage txp, Uri url, bool useBinary);

        /// <summary>
        /// Wait for a transaction package identified by the given transaction package id is executed on the server indefinitely.
        /// </summary>
        WaitForTxpExecutionResult WaitForTxpExecution(TxpItemId txpItemId, Guid transactionPackage);

        /// <summary>
        /// Waits for a transaction package identified by the given id is executed on the server or within the specified timeout.
        /// </summary>
        [UsedImplicitly]
        WaitForTxpExecutionResult WaitForTxpExecution(TxpItemId txpItemId, Guid transactionPackage, TimeSpan waitForTimeout);

        /// <summary>
        /// Removes the x-vault redirect info for the given item id from <see cref="IXVaultRedirectInfo"/>.
        /// </summary>
        /// <returns>True, if the <see cref="IXVaultRedirectInfo"/> was coherent. Otherwise false</returns>
        bool RemoveRedirectInfo(TxpItemId txpItemId);

        /// <summary>
        /// Provides detailed information about the operation indicated by the given  <paramref name="taskIdentifier"/>.
        /// </summary>
        /// <param name="taskIdentifier">The task identifier for which to return the result.</param>
        OperationStatusResponse GetOperationStatus(OperationTaskId taskIdentifier);

        /// <summary>
        /// Returns a task identifier to identify the chromatography method
        /// which should be downloaded from an x-vault to its instrument server.
        /// </summary>
        /// <param name="parameters">Parameters of the item to download.</param>
        [UsedImplicitly]
        OperationTaskId GetDownloadOperationId(DownloadOperationParams parameters);

        /// <summary>
        /// Returns a task identifier to identify the sequence which should
        /// be uploaded to an xVault server.
        /// </summary>
        /// <param name="parameters">Parameters of the item to upload.</param>
        [UsedImplicitly]
        OperationTaskId GetUploadOperationId(UploadOperationParams parameters);

        /// <summary>
        /// Synchronizes the the raw file data meta information from the source instrument server to an x-vault server.
        /// </summary>
        /// <param name="parameters">The paramters which shall be used for raw file synchronization.</param>
        OperationTaskId SynchronizeRawData(SyncOperationParams parameters);

        /// <summary>
        /// Obsolete. Use remove operation or cancel operation instead.
        /// </summary>
        void CancelOperation(OperationTaskId operationTaskId);

        /// <summary>
        /// Obsolete. Use remove operation.
        /// </summary>
        bool RemoveOperation(OperationTaskId operationTaskId);

        /// <summary>
        /// Returns true, if a task with the given talk identifier is currently running or has been run.
        /// </summary>
        /// <param name="taskIdentifier">The task identifier for which to return the result.</param>
        bool IsValidTaskIdentifier(string taskIdentifier);

        /// <summary>
        /// Returns the Id of the last executed upload transaction package with a given transaction package id.
        /// </summary>
        Guid GetLastUploadedTxp(TxpItemId txpItemId);

        /// <summary>
        /// Returns the Id of the executed upload transaction packages that has not yet been cleaned up.
        /// </summary>
        IList<Guid> GetUploadedTxp(TxpItemId txpItemId);

        /// <summary>
        /// Explicitly retransfers/replicates a list of given transaction packages.
        /// </summary>
        ReplicateResult ReplicateTransactionPackages(TxpItemId txpItemId, IList<ReplicationPackage> packages);

        /// <summary>
        /// Cleans up temporary retransferred data of the given item from some storages.
        /// </summary>
        CleanUpTempDataResult CleanupTempData(TxpItemId txpItemId);

    }
}
