using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Asks a remote data vault which data layer version it runs.
    /// </summary>
    internal sealed class DataVaultUriServerClient : IDataVaultUriServerClient
    {
        #region Constructors

        public DataVaultUriServerClient()
        {
            // Each instance gets a new random id.
            Id = Guid.NewGuid();
        }

        #endregion Constructors

        #region Fields & Properties

        private static readonly Configuration.DataVaultServiceConfigurationConverter s_ServiceConfigurationConverter =
            new Configuration.DataVaultServiceConfigurationConverter();
        
        [JetBrains.Annotations.UsedImplicitly]
        public Guid Id { get; private set; }

        #endregion Fields & Properties

        #region Methods

        /// <summary>
        /// Binding behaviors seem not to support Endpoint.Contract.ContractVersion.
        /// Hence, we read the version of the data vault data layer by reading the
        /// properties of the referred DSValueData and grab the service configuration from there.
        /// As an alternative, we could do a call to GetValidationSummary. The client should
        /// then compare the (major, minor, build, revision[optional]) and determine whether
        /// the client should use async or syn steps.
        /// </summary>
        public Version GetDataVaultDataLayerVersion(Uri requestedDataVaultUrl)
        {
            // Gets the vault's own item id, then loads its data set to read the version
            // properties.
            var client = new DataServiceClient.LoadBalancedOpenDataServerServiceClient(requestedDataVaultUrl);
            var referenceToSelfDataItemInfo = client.GetServerIdentification();
            var dataVaultServiceId = referenceToSelfDataItemInfo.Id;

            var dataSet = client.LoadData(dataVaultServiceId);

            // Older versions don't have the properties table:
            if (!dataSet.Tables.Contains("PROPERTIES"))
            {
                // A vault without a PROPERTIES table is taken to be 7.0.0.180.
                return new Version(7,
                                   0,
                                  0,
                                  180);
            }

            var propertyTable = dataSet.Tables["PROPERTIES"];

            var vaultVersion = s_ServiceConfigurationConverter.GetVersionFromDataTable(propertyTable);
            return vaultVersion;
        }

        #endregion Methods
    }
}
