using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// This interfacmes the database access for the contract of the flags
    /// concering the server- database-infrastructure
    /// </summary>
    public interface IDataVaultServiceFacade : IDisposable
    {
        /// <summary>
        /// Properties of the x-vault at DataVaultUri.
        /// </summary>
        DataVaultProperties GetDataVaultProperties();

        /// <summary>
        /// Loads the current children of the sequence item. The ItemTypeId selects the item type to
        /// read.
        /// </summary>
        ICollection<ChildTransferData> LoadCurrentChildren(Guid sequenceItemId, ItemTypeId sequence);

        SaveResult Save(SaveCommand saveCommand);

        void UpdateReplicationTransaction(Guid txnId, bool deferred);

        bool ItemExists(Guid itemId);

        /// <summary>
        /// Together with Rollback, ends the transaction begun by BeginTransaction.
        /// </summary>
        void Commit();

        void CommitSave();

        void Rollback();

        Guid GetId(Uri uri);

        IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid lastKnownTransactionId);

        IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId);

        /// <summary>
        /// Id of the item's latest transaction info. It can serve as the last known id passed to
        /// GetRecentTransactionInfo.
        /// </summary>
        Guid GetLastTransactionInfo(Guid itemId);

        /// <summary>
        /// Deletes all transaction infos of the item, not only the recent ones.
        /// </summary>
        void DeleteTransactionInfos(Guid itemId);

        Uri DataVaultUri { get; }

        IRedirectInfo GetRedirectInfo(Guid sequenceItemId);

        bool ReplicationTransactionExists(Guid txnId);

        /// <summary>
        /// Gets all raw file ids of raw files that are referenced in the database
        /// </summary>
        IDictionary<Guid, string> GetRawFileIds(IDictionary<Guid, ItemTypeId> items);

        LastItemUpdates GetLastItemUpdates(Guid sequenceItemId);

        /// <summary>
        /// Begins an endlicit database transaction.
        /// </summary>
        /// <remarks>
        /// Must be followed either by <see cref="IDataBaseAccess.Commit"/> or <see cref="IDataBaseAccess.Rollback"/>,
        /// depending on the outcome of the operation.
        /// </remarks>
        void BeginTransaction();

    }
}
