using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Configuration
{
    /// <summary>
    /// Loads and saves the data vault service configuration of a user level through its storage.
    /// A level without a configuration file gets a new, empty configuration.
    /// </summary>
    internal class DataVaultServiceConfigurationManager : IDataVaultServiceConfigurationManager
    {
        private const string RootName = "DataVaultServiceConfiguration";

        private static readonly Type[] s_KnownTypes =
        {
            typeof(DataVaultServiceConfiguration), typeof(DataVaultConfiguration), typeof(DataVaultUnavailability),
            typeof(Chromeleon7DataVaultConnectionParameters), typeof(LegacyDataVaultConnectionParameters),
            typeof(Chromeleon7AdminConnectionParameters)
        };

        private readonly IDataVaultServiceConfigurationStorage m_Storage;

        /// <param name="storage">Where the configuration files are kept.</param>
        /// <param name="inProcess">True when a client process (not the data vault service) uses the configuration; unused here.</param>
        public DataVaultServiceConfigurationManager(IDataVaultServiceConfigurationStorage storage, bool inProcess)
        {
            if (storage == null)
                throw new ArgumentNullException("storage");

            m_Storage = storage;
        }

        public DataVaultServiceConfiguration Load(DataSourceUserLevel mainUserLevel)
        {
            if (!m_Storage.FileExists(mainUserLevel))
                return new DataVaultServiceConfiguration(Guid.NewGuid());

            var reader = new CmDataReader(m_Storage.LoadDocument(mainUserLevel), s_KnownTypes);
            var configuration = reader.Source.ReadKnownObject<DataVaultServiceConfiguration>(RootName, true);
            // A vault's user level is not in the file: it is the level of the file the vault is kept in (Save's level).
            foreach (var dataVault in configuration.DataVaultConfigurations)
                dataVault.ConnectionParameters.UserLevel = mainUserLevel;
            return configuration;
        }

        public void Save(DataVaultServiceConfiguration configuration, DataSourceUserLevel userLevel)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            var writer = new CmDataWriter();
            writer.Target.WriteObject(RootName, configuration);
            m_Storage.SaveDocument(writer.XmlDocument, userLevel);
        }
    }
}
