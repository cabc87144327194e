namespace Mivotor.Chromeleon.Data.Common.Replication
{
    using System;
    using System.Collections.Generic;

    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

    /// <summary>
    /// Provides method to communicate with xVault servers for replicating xVault sequences, this should be done through the
    /// upload queue of the service client which requires duplex connections.
    /// </summary>
    public interface IRemoteSequenceClientWcfExecutor
    {
        /// <summary>
        /// Gets the <see cref="TxpItemId"/> representing an unique identifier for transaction packages executed by this instance.
        /// </summary>
        TxpItemId TxpItemId { get; }

        /// <summary>
        /// Returns the id of the last transaction package that was executed by this executor.
        /// </summary>
        Guid GetLastUploadedTxp();

        /// <summary>
        /// Returns the ids of the transaction packages that were uploaded to the x-vault service.
        /// </summary>
        IList<Guid> GetUploadedTxp();

        /// <summary>
        /// Upload the given transaction packages with any potentially missing raw data and executes the transaction packages sequentially.
        /// </summary>
        /// <param name="replicationPackages">The transaction packages together with all potentially used raw data files that should uploaded to an x-vault service and executed sequentially.</param>
        ReplicateResult UploadRawDataAndExecute(IList<ReplicationPackage> replicationPackages);
    }
}
