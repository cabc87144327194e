using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.Client
{
    /// <summary>
    /// Introduced for replicating raw files to instruments.
    /// </summary>
    public interface IInstrumentsReplicationServiceClient
    {
        /// <summary>
        /// Provides information about the remote instrument server.
        /// </summary>
        /// <remarks>
        /// Throws an exception if communication fails (e.g. WCF message receive timeout was reached).
        /// </remarks>
        ReplicationServerInfo GetServerInfo();

        /// <summary>
        /// Returns true, if a task with the given talk identifier is currently running or has been run.
        /// </summary>
        /// <param name="taskIdentifier">The task identifier for which to return the result.</param>
        bool IsValidTaskIdentifier(string taskIdentifier);

        /// <summary>
        /// Provides detailed information about the operation indicated by the given operationTaskId.
        /// </summary>
        /// <param name="taskIdentifier">The task identifier for which to return the result.</param>
        OperationStatusResponse GetOperationStatus(OperationTaskId taskIdentifier);

        /// <summary>
        /// Synchronizes the the raw data meta information on the X-vault with the raw data meta information on the instrument server.
        /// </summary>
        /// <param name="parameters">The parameters that will be used for raw data file synchronization.</param>
        /// <returns>The ID of the synchronization operation.</returns>
        /// <exception cref="RawFileManagerBaseConfigurationMismatchException"/>
        string SynchronizeRawData(SyncOperationParams parameters);

        /// <summary>
        /// Returns a task identifier to identify the chromatography method
        /// which should be downloaded from a x-vault to its instrument server.
        /// </summary>
        /// <param name="downloadOperationParams">Information about the chromatography method instance and the remote x-vault.</param>
        string CreateDownload(DownloadOperationParams downloadOperationParams);

        /// <summary>
        /// Creates an upload of the given sequence to the remote x-vault.
        /// </summary>
        /// <param name="uploadOperationParams">Information about the sequence which shall be uploaded to the remote
        /// x-vault.</param>
        /// <returns>An operation id string which represents this upload operation.</returns>
        string CreateUpload(UploadOperationParams uploadOperationParams);

        /// <summary>
        /// Removes all information of a certain operation from the server's session.
        /// </summary>
        /// <param name="operationTaskId"> The operation task identifier. Cancels all underlying operations / sub-operations if the operation is currently running. </param>
        bool RemoveOperation(OperationTaskId operationTaskId);

        /// <summary>
        /// Cancels the underlying operations / sub-operations for the given operation which represents a currently running operation. Obsolete. Use <see cref="RemoveOperation(OperationTaskId)"/> instead
        /// </summary>
        /// <param name="operationTaskId">An operation id of a currently running operation for which all underlying operations / sub-operations shall be aborted.</param>
        void CancelOperation(OperationTaskId operationTaskId);

    }
}
