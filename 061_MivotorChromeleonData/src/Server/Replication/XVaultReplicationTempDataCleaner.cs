/*
 * Asks the TxP execution service on the XVault item's host to delete the item's replication temp
 * data, but only when that server reports a product version above 7.2.5.0. An older server raises
 * NotSupportedException, which the catch then wraps like any other failure. Every exception except
 * a TxpExecutionServiceFault fault becomes a ReplicationServiceClientException carrying the
 * connection error message.
 */
#region Using Directives

using System;
using System.ServiceModel;

using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using ErrorMessages = Mivotor.Chromeleon.Data.Common.ErrorMessages;
using Version = System.Version;

#endregion

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    public class XVaultReplicationTempDataCleaner
    {
        
        private readonly TxpItemId m_TxpItemId;

        public XVaultReplicationTempDataCleaner(TxpItemId txpItemId)
        {
           
            m_TxpItemId = txpItemId;
        }

        public void Cleanup()
        {
            try
            {
                var client = TxpExecutionServiceClient.Create(m_TxpItemId.XVaultItemUrl.Host);
                ReplicationServerInfo serverInfo = client.GetServerInfo();
                // If the server returns no info, nothing is cleaned and no error is raised.
                if (serverInfo != null)
                {
                    Version remoteServerVersion = new Version(serverInfo.ProductVersion);
                    Version minCompatibleVersion = new Version(7, 2, 5, 0);

                    if (remoteServerVersion > minCompatibleVersion)
                        client.CleanupTempData(m_TxpItemId);
                    else
                        throw new NotSupportedException(string.Format("Replication temp data cleanup requires a higher Chromeleon Version on '{0}'.", m_TxpItemId.XVaultItemUrl.Host));
                }
            }
            catch (Exception exOrg)
            {
                // Service faults keep their own type so callers can read the fault details.
                if (exOrg is FaultException<TxpExecutionServiceFault>)
                    throw;
                throw new ReplicationServiceClientException(ErrorMessages.ConnectionError, exOrg);
            }
        }
    }
}
