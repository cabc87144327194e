using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Those methods are used by the <see cref="DataVaultServerController" /> (through the interface IDataVaultServerController) and
    /// the proxy object to change the configuration, dismount and mount data vault. It is called indirectly by the console application and
    /// called directly by the Admin service controller thread in the vaultysten service.
    /// </summary>
    internal interface IDataVaultServerServiceConfiguration
    {
        /// <summary>
        /// Method used to retrieve the instantiated configuration providers from the hosted Data services.
        /// </summary>
        DataVaultServiceConfiguration GetConfiguration();

        /// <summary>
        /// Update the settings of the datastorage service host objects. Note that currently many settings don't bear any
        /// effect until the service is restarted.
        /// </summary>
        void UpdateSettings(DataVaultServiceSettings settings);

        /// <summary>
        /// Called by the Chromeleon Console after changes in the configuration saved in the database (Proxy via IDataAdmin.DismountDatabase).
        /// This method reconfigures the default datasource and manages databases according to what's
        /// given in the configuration file and the existing config. It is the central method which manages the state how datavaults are present in Discovery.
        /// Eventually it will add / dismount databases.
        /// </summary>
        void Reconfigure();

        /// <summary>
        /// Reconfigures the DataVault with the specified configuration. Types of reconfiguration include:
        /// 1. No change to endpoints but a change of the database properties (includes making it visible to otehr applications etc).
        /// 2. Add or remove endpoints.
        /// </summary>
        /// <remarks>
        /// This method is called by the admin service interface only (as of 6.8).
        /// </remarks>
        void ReconfigureDataVault(DataItemInfo info, DataVaultConfiguration configuration);

        /// <summary>
        /// Called from the console (through proxy created with CreateProxyTransportDataStorageService) to change the data location
        /// of a datasource (based on its id). Dismounting will normally not cause an exception. The source location has to be valid.
        /// </summary>
        /// <remarks>
        /// This method is called by the admin service interface only.
        /// This method calls DataServiceHost.DismountDataStorage in DataSourceHost which will not throw,
        /// and DataServiceHost.MountDataStorage in DataSourceHost which might throw. This method must leave the
        /// DataSource in a valid state and (if Mount succeeded) update the configuration which will save
        /// the configuration in the Database to take effect at the next startup. Plus update the publication in Discovery.
        /// </remarks>
        /// <param name="info">Indicates the vault to be mounted. This must match the DataItemInfo contained in configuration
        /// but needs to be considered here because of unique scenarios where the classic data item manager will
        /// not map the ID to the service host reliably (i.e. forced recovery).</param>
        /// <param name="configuration">The configuration containing the attachments (path, name, host names etc.).</param>
        void MountDataVault(DataItemInfo info, DataVaultConfiguration configuration);

        /// <summary>
        /// Called from the Console and Db Service (through proxy created with CreateProxyTransportDataStorageService) to dismount an attachment from runtime configuration.
        /// The data storage will still be hosted but won't attempt to connect to the attachment.
        /// </summary>
        /// <remarks> This method is called by the admin service interface only.</remarks>
        void DismountDataVault(Guid id);
    }
}
