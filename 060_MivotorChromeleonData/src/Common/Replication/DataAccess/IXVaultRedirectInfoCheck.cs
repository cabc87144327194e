/*
 * Checks for active redirect info, given either a transaction package or an item id.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

    public interface IXVaultRedirectInfoCheck
    {
        bool CheckActiveRedirectInfo(TransactionPackage txp);

        bool CheckActiveRedirectInfo(TxpItemId txpItemId);
    }
}
