/*
 * Checks the redirect info state for transaction packages and item ids, testing whether it is
 * empty or active, including checks before and after a redirection is removed.
 */
namespace Mivotor.Chromeleon.Data.Server.Replication
{
    using Mivotor.Chromeleon.Data.Common.Replication;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

    public interface INetworkVaultRedirectInfoCheck
    {
        bool CheckEmptyRedirectInfo(TransactionPackage txp);

        bool CheckActiveRedirectInfo(TransactionPackage txp);

        bool CheckEmptyRedirectInfoAfterRemovalRedirection(TxpItemId txpItemId);

        bool CheckActiveRedirectInfoBeforeRemovingRedirection(TxpItemId txpItemId);
    }
}
