/*
 * Wraps the xvault IDataBaseAccess so that every query and update runs through ExecuteWrapper.
 * There, a SqlException becomes a temporary engine error the engine can retry, while any other
 * exception passes through unchanged. Dispose disposes the wrapped database access, so this object
 * owns it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class SequenceEngineXVaultDataAccess : IDisposable
    {
        private readonly IDataBaseAccess m_XVaultDatabaseAccess;

        public SequenceEngineXVaultDataAccess(IDataBaseAccess xvaultDatabaseAccess)
        {
            m_XVaultDatabaseAccess = xvaultDatabaseAccess;
        }

        public IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId)
        {
            return ExecuteWrapper(() => m_XVaultDatabaseAccess.GetTransactionInfo(itemId));
        }

        public IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid startId)
        {
            return ExecuteWrapper(() => m_XVaultDatabaseAccess.GetRecentTransactionInfo(itemId, startId));
        }

        public IRedirectInfo GetRedirectInfo(Guid localSequenceItemId)
        {
            return ExecuteWrapper(() => m_XVaultDatabaseAccess.GetRedirectInfo(localSequenceItemId));
        }

        public bool ItemExists(Guid itemId)
        {
            return ExecuteWrapper(() => m_XVaultDatabaseAccess.ItemExists(itemId));
        }

        public void UpdateReplicationTransaction(Guid txnId, bool deferred)
        {
            ExecuteWrapper(() =>
            {
                m_XVaultDatabaseAccess.UpdateReplicationTransaction(txnId, deferred);
                // The dummy return value lets this void update use the generic ExecuteWrapper.
                return true;
            });
        }

        public void Dispose()
        {
            m_XVaultDatabaseAccess.Dispose();
        }

        private TResult ExecuteWrapper<TResult>(Func<TResult> action)
        {
            try
            {
                return action();
            }
            catch (SqlException ex)
            {
                throw SequenceEngineBasic.TemporaryEngineException.XVaultDatabaseAccessFailed(ex);
            }
        }
    }
}
