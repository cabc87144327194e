namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    using System;
    using System.Collections.Generic;

    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Server;

    /// <summary>
    /// Allows access to an x-vault database.
    /// </summary>
    /// <remarks>
    /// Use the <see cref="ReplicationFramework"/> factory methods to create instances of this interface.
    /// </remarks>
    public interface IDataBaseAccess : IDisposable
    {
        /// <summary>
        /// Mark a transaction as completed.
        /// </summary>
        /// <param name="deferred">false if the change should be committed directly</param>
        void UpdateReplicationTransaction(Guid txnId, bool deferred);

        /// <summary>
        /// The URL of the x-vault that is managed by this instance.
        /// </summary>
        Uri DataVaultUri { get; }

        /// <summary>
        /// Checks whether the given object id exists.
        /// </summary>
        bool ItemExists(Guid itemId);

        /// <summary>
        /// Returns the information about whether and in which sequence an sequence item is mounted.
        /// </summary>
        /// <param name="transactionPackage">The transaction package which contains the data.</param>
        IDictionary<Guid, Guid> GetSourceItemIdTargetItemIdMap(TransactionPackage transactionPackage);

        /// <summary>
        /// Returns the information about transaction infos originated from the sequence item.
        /// </summary>
        IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId);

        /// <summary>
        /// Gets the information about the recent transaction infos originated from the sequence item.
        /// </summary>
        IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid startId);

        /// <summary>
        /// Returns true, if any entry exists with the given transaction id.
        /// </summary>
        bool ReplicationTransactionExists(Guid txnId);

        /// <summary>
        /// Resolves the id of the item with the given URI. The item does not have to exist yet.
        /// </summary>
        Guid GetId(Uri originalSequenceUri);

        /// <summary>
        /// Redirect information stored for the local sequence item.
        /// </summary>
        IRedirectInfo GetRedirectInfo(Guid localSequenceItemId);

        /// <summary>
        /// Gets all raw file ids of raw files that are referenced in the database
        /// </summary>
        IDictionary<Guid, string> GetRawFileIds(IDictionary<Guid, ItemTypeId> itemsOfInterest);

        /// <summary>
        /// The most recent update information of the sequence item.
        /// </summary>
        LastItemUpdates GetLastItemUpdates(Guid sequenceItemId);

        /// <summary>
        /// Executes a delete or update statement on all entities of the item.
        /// </summary>
        SaveResult Save(SaveCommand saveCommand);

        /// <summary>
        /// Discards the changes of the transaction opened by BeginTransaction. Call Commit or
        /// Rollback, not both.
        /// </summary>
        void Rollback();

        /// <summary>
        /// Makes the transaction opened by BeginTransaction permanent. It is the counterpart of
        /// Rollback and ends that transaction.
        /// </summary>
        void Commit();

        /// <summary>
        /// A separate operation from Commit; calling one is not documented to perform the other.
        /// </summary>
        void CommitSave();

        /// <summary>
        /// Removes the replication transaction records kept for the x-vault sequence item.
        /// Afterwards GetTransactionInfo may return less for that item.
        /// </summary>
        void CleanupReplicationTransactions(Guid xVaultSequenceItemId);

        /// <summary>
        /// Properties of the x-vault this instance manages, the one at DataVaultUri.
        /// </summary>
        DataVaultProperties GetDataVaultProperties();

        /// <summary>
        /// Begins an explicit database transaction.
        /// </summary>
        /// <remarks>
        /// Must be followed either by <see cref="IDataBaseAccess.Commit"/> or <see cref="IDataBaseAccess.Rollback"/>,
        /// depending on the outcome of the operation.
        /// </remarks>
        void BeginTransaction();
    }
}
