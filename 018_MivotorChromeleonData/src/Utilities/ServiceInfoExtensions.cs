/*
 * Decides from a discovered service's ADO provider whether its data vault is multi-user. Oracle
 * providers count as multi-user. SQL Server counts unless its connection string is recognized as a
 * standard vault's. Any other provider does not count.
 */
using Mivotor.Chromeleon.Discovery.Interfaces;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Discovery.Client;

namespace Mivotor.Chromeleon.Data.Utilities
{
    public static class ServiceInfoExtensions
    {
        public static bool IsMultiUserVault(this ServiceInfo serviceInfo)
        {
            return IsMultiUserVault(serviceInfo.ConnectionString(), serviceInfo.IsConnectionStringEncrypted(), serviceInfo.AdoProvider(), serviceInfo.Host);
        }

        private static bool IsMultiUserVault(string discoveryDataConnectionString,
            bool? isConnectionStringEncrypted, string adoProvider, string hostName)
        {
            switch (adoProvider)
            {
                case "System.Data.SqlClient":
                    {
                        // A missing encryption flag is treated as false, so the connection string
                        // is checked as not encrypted.
                        bool isConnectionStringEncryptedBool = isConnectionStringEncrypted.GetValueOrDefault();
                        return !ConnectionStringManager.IsStandardDataVaultConnectionString(
                            discoveryDataConnectionString,
                            isConnectionStringEncryptedBool,
                            hostName);
                    }
                case "Oracle.ManagedDataAccess.Client":
                case "Oracle.DataAccess.Client":
                    return true;
            }
            // Unrecognized or null providers match no case and end up here.
            return false;
        }
    }
}
