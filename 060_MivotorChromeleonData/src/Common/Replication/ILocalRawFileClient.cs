namespace Mivotor.Chromeleon.Data.Common.Replication
{
    using System;
    using System.IO;

    using Mivotor.Chromeleon.Data.Common.RawFileService;

    /// <summary>
    /// Allows access to the remote raw file service of an x-vault.
    /// </summary>
    /// <remarks>
    /// Use the <see cref="ReplicationFramework"/> factory methods to create instances of this interface. The methods
    /// will ensure that the returned interface is also capable of handling adoption tasks.
    /// </remarks>
    public interface ILocalRawFileClient : IRawFileClient, IDisposable
    {
        /// <summary>
        /// Acquires a local 'replication lock' on the given source.
        /// </summary>
        /// <param name="dataSourceName">
        /// Name of the data source on which to acquire the file on in the local x-vault. May not be null/empty.
        /// </param>
        /// <param name="transactionId">The transaction id to use.</param>
        /// <returns>
        /// The acquired 'replication lock'.
        /// </returns>
        /// <remarks>
        /// The lock is 'released' by calling <see cref="ReplicationLock.Dispose"/>.
        /// </remarks>
        ReplicationLock AcquireReplicationLock(string dataSourceName, Guid transactionId);

        /// <summary>
        /// Acquires a local 'replication lock' on the given source with an additional retry strategy.
        /// </summary>
        /// <param name="dataSourceName">
        /// Name of the data source on which to acquire the file on in the local x-vault. May not be null/empty.
        /// </param>
        /// <param name="transactionId">The transaction id to use.</param>
        /// <param name="retries">
        /// The maximum number of retries in case the lock already exists.
        /// </param>
        /// <param name="retryWait">
        /// The delay between each retry.
        /// </param>
        /// <returns>
        /// The acquired 'replication lock'.
        /// </returns>
        /// <remarks>
        /// The lock is 'released' by calling <see cref="ReplicationLock.Dispose"/>.
        /// </remarks>
        ReplicationLock AcquireReplicationLock(string dataSourceName, Guid transactionId, int retries, TimeSpan retryWait);

        /// <summary>
        /// Adds a file with the contents of the given stream to the local raw file collection.
        /// </summary>
        /// <param name="file">The id of the file.</param>
        /// <param name="data">The data to add.</param>
        /// <param name="transactionId">The transaction id to use.</param>
        void AddFileData(FileIdentification file, Stream data, ref Guid transactionId);
    }
}
