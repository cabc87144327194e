/*
 * Disposable manager of transaction package stores keyed by item id: it enumerates stores found on
 * disk, saves, reads, lists and deletes packages, reports a store path, cleans up a store and
 * triggers the sequence engine.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    public interface ITxpStoreManager : IDisposable
    {
        IEnumerable<ItemStoreInfo> GetStoreInfosFromHardDisk();

        void SavePackage(TxpItemId itemId, TransactionPackage package);

        TransactionPackage ReadPackage(TxpItemId itemId, Guid txpId);

        string GetStorePath(TxpItemId itemId);

        IEnumerable<TxpFileInfo> GetAllPackageIds(TxpItemId itemId);

        void DeletePackage(TxpItemId itemId, Guid txpId);

        void CleanUpStore(TxpItemId itemId);

        void TriggerSequenceEngine(TxpItemId item);
    }
}
