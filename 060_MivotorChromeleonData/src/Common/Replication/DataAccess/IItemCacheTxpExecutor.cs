/*
 * Transaction package executor whose changes are completed by an explicit commit or rollback.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    internal interface IItemCacheTxpExecutor : ITxpExecutor
    {
        void Commit();

        void Rollback();
    }
}
