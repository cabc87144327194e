using System;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Reads the redirect info of a sequence in the database of its network data vault: before a
    /// sequence is redirected to an x-vault it has none, while it is redirected the info names the
    /// x-vault's copy of the sequence.
    /// </summary>
    public class NetworkVaultRedirectInfoCheck : INetworkVaultRedirectInfoCheck
    {
        private readonly IDataBaseAccess m_DataBaseAccess;

        public NetworkVaultRedirectInfoCheck(IDataBaseAccess dataBaseAccess)
        {
            if (dataBaseAccess == null)
                throw new ArgumentNullException("dataBaseAccess");
            m_DataBaseAccess = dataBaseAccess;
        }

        public bool CheckEmptyRedirectInfo(TransactionPackage txp)
        {
            if (txp == null)
                throw new ArgumentNullException("txp");
            return m_DataBaseAccess.GetRedirectInfo(txp.NetVaultSequenceItemId) == null;
        }

        public bool CheckActiveRedirectInfo(TransactionPackage txp)
        {
            if (txp == null)
                throw new ArgumentNullException("txp");
            var info = m_DataBaseAccess.GetRedirectInfo(txp.NetVaultSequenceItemId);
            return info != null && info.RedirectedItemId == txp.XVaultSequenceItemId;
        }

        public bool CheckEmptyRedirectInfoAfterRemovalRedirection(TxpItemId txpItemId)
        {
            if (txpItemId == null)
                throw new ArgumentNullException("txpItemId");
            return m_DataBaseAccess.GetRedirectInfo(txpItemId.NetVaultItemId) == null;
        }

        public bool CheckActiveRedirectInfoBeforeRemovingRedirection(TxpItemId txpItemId)
        {
            if (txpItemId == null)
                throw new ArgumentNullException("txpItemId");
            var info = m_DataBaseAccess.GetRedirectInfo(txpItemId.NetVaultItemId);
            return info != null && info.RedirectedItemId == txpItemId.XVaultItemId;
        }
    }
}
