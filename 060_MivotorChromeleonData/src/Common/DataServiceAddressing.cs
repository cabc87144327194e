// Addresses of the data vault services and the kinds of data vault connection parameters; no
// file declared them. The client (018) and the data vault server (022) both build the addresses
// here, so both sides agree.
using System;
using System.Globalization;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>Addresses of the data server service of a host and of the data vault services on it.</summary>
    public static class DataServiceAddressBuilder
    {
        /// <summary>The port of the data services.</summary>
        public const int DataServicePort = 1325;

        /// <summary>The base address of the data services a host publishes ("net.tcp://host:1325/").</summary>
        public static string GetPublicAddress(string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentException("A host name is required.", "hostName");
            }
            return new UriBuilder(Uri.UriSchemeNetTcp, hostName, DataServicePort).Uri.ToString();
        }

        /// <summary>The address of a data vault's service below the base address of its server.</summary>
        public static string GetAddressForDataVault(string serverAddress, string dataVaultName)
        {
            if (serverAddress == null)
            {
                throw new ArgumentNullException("serverAddress");
            }
            if (string.IsNullOrEmpty(dataVaultName))
            {
                throw new ArgumentException("A data vault name is required.", "dataVaultName");
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}", serverAddress.TrimEnd('/'), Uri.EscapeDataString(dataVaultName));
        }
    }

    /// <summary>The kinds of data vault connection parameters, by where the vault is served.</summary>
    public static class ConnectionParameterFilter
    {
        /// <summary>
        /// Whether a data server serves the vault publicly: a Chromeleon 7 vault on this machine's
        /// own SQL Server, as a standard data vault connects to it (the test the connection
        /// manager makes). Vaults with a connection to another database server (network vaults)
        /// and legacy vaults are reached through the internal service.
        /// </summary>
        public static bool IsPublicDataVaultConnectionParameter(Chromeleon7DataVaultConnectionParameters connectionParameters)
        {
            return connectionParameters != null
                && connectionParameters.AdoProvider == Server.ProviderNames.MsSqlClient
                && !string.IsNullOrEmpty(connectionParameters.ConnectionString)
                && ConnectionStringManager.IsStandardDataVaultConnectionString(connectionParameters.ConnectionString, connectionParameters.Encrypted);
        }

        /// <summary>
        /// Whether the parameters are those a unit test data vault may have: a Chromeleon 7 vault
        /// that no data server serves publicly (its database is not this computer's own standard
        /// one), so the program serves it in its own process.
        /// </summary>
        public static bool IsChromeleon7UnitTestConnectionParameter(DataVaultConnectionParameters connectionParameters)
        {
            var chromeleon7Parameters = connectionParameters as Chromeleon7DataVaultConnectionParameters;
            return chromeleon7Parameters != null && !IsPublicDataVaultConnectionParameter(chromeleon7Parameters);
        }

        /// <summary>Whether the parameters are those of a legacy data vault.</summary>
        public static bool IsLegacyDataSourceConnectionParameter(DataVaultConnectionParameters connectionParameters)
        {
            return connectionParameters is LegacyDataVaultConnectionParameters;
        }
    }
}
