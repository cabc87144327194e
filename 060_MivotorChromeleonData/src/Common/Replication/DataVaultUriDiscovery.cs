/*
 * Resolves a data vault URI into DataVaultDiscoveryData by querying a discovery client in three
 * steps. First the host name gives host info, then the host plus the vault name gives vault info,
 * and finally the vault id gives the vault's data. Each step that yields nothing raises its own
 * exception, and any failure inside the lookup is logged at debug level with this instance's id
 * and then rethrown.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication
{
    using System;

    using Mivotor.Chromeleon.Data.Common.Exceptions;
    using Mivotor.Common.Utilities;

    using JetBrains.Annotations;

    using log4net;

    using static UriExtensions;

    public sealed class DataVaultUriDiscovery : IDataVaultUriDiscovery
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataVaultUriDiscovery));

        /// <summary>
        /// Each instance creates its own discovery client, and Id reports that client's instance
        /// id.
        /// </summary>
        public DataVaultUriDiscovery()
        {
            DataVaultServiceDataDiscoveryClient = new DataVaultServiceDataDiscoveryClient();
        }

        private IDataVaultServiceDataDiscoveryClient DataVaultServiceDataDiscoveryClient { get; }

        public Guid Id => DataVaultServiceDataDiscoveryClient.InstanceId;

        /// <summary>
        /// Retrieves the DataVault discovery data using the provided URI.
        /// </summary>
        /// <param name="dataVaultUri">The URI for the DataVault.</param>
        /// <returns>DataVault Information.</returns>
        /// <exception cref="UnknownDataVaultHostException">Host name can not be resolved.</exception>
        /// <exception cref="UnknownDataVaultNameException">Data Vault can not be found.</exception>
        public DataVaultDiscoveryData GetDataVaultDiscoveryData([NotNull] Uri dataVaultUri)
        {
            if (dataVaultUri == null)
            {
                throw new ArgumentNullException(nameof(dataVaultUri));
            }

            // This runs before the try block, so an exception thrown here is not logged below.
            var dataVaultName = dataVaultUri.ItemName();

            try
            {
                // The host is converted to a DNS-safe form before the lookup, and that converted
                // name is what appears in the unknown-host message.
                var dataVaultHostName = UriHelper.GetDnsSafeHostName(dataVaultUri.Host);
                var host = DataVaultServiceDataDiscoveryClient.GetHostInfoFromDiscovery(dataVaultHostName);
                if (host == null)
                {
                    throw new UnknownDataVaultHostException(
                        string.Format(
                            ErrorMessages
                                .DataVaultUriDiscovery_GetDataVaultDiscoveryData_Discovery_cannot_resolve_given_host_name___0__,
                            dataVaultHostName));
                }

                var dataVaultInfo =
                    DataVaultServiceDataDiscoveryClient.GetDataVaultInfoFromDiscovery(host, dataVaultName);
                if (dataVaultInfo == null)
                {
                    throw new UnknownDataVaultNameException(
                        string.Format(
                            ErrorMessages
                                .DataVaultUriDiscovery_GetDataVaultDiscoveryData_Discovery_cannot_resolve_given_data_vault_name__0_,
                            dataVaultUri));
                }

                // The data is looked up by the id taken from the vault info, not by the URI.
                if (!DataVaultServiceDataDiscoveryClient.TryGetDataVaultData(out var dataVaultData, dataVaultInfo.Id))
                {
                    throw new MissingDataVaultDataException(
                        string.Format(
                            ErrorMessages
                                .DataVaultUriDiscovery_GetDataVaultDiscoveryData_Discovery_cannot_provide_any_data_vault_data_for_given_URL___0__,
                            dataVaultUri));
                }

                return dataVaultData;
            }
            catch (Exception exception)
            {
                // Only the message text is logged, not the stack trace. The bare throw keeps the
                // original exception and its stack for the caller.
                s_Log.DebugFormat(
                    "[{0}] GetDataVaultDiscoveryData Exception=\"{1}\" Uri=\"{2}\"",
                    Id,
                    exception.Message,
                    dataVaultUri);

                throw;
            }
        }
    }
}
