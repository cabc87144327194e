/*
 * Declares save, commit and rollback for a transaction, a setter for a DataVaultService instance,
 * and a flag about using a local instance.
 */
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal interface IItemCacheBasedTxpExecutor
    {
        SaveResult Save(TransactionProgressSettings progress);
        void Commit();
        void Rollback();

        bool UseLocalDataVaulServiceInstance { get; }
        void SetDataVaultServiceInstance(DataVaultService dataVaultService);
    }
}
