/*
 * Reads and writes the admin connection string in the data vault service configuration for a given
 * user level. Both operations load the configuration through one manager inside a MutexScope with
 * the same name and timeout, so a write's load, modify and save does not interleave with a read or
 * another write. A lock timeout is rethrown as a DataException that carries a resource message and
 * the original exception.
 */
using System.Data;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Properties;
using Mivotor.Common.Serialization;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Data.Configuration
{
    public class AdminConnectionStringConfiguration : IAdminConnectionStringConfiguration
    {
        /// <summary>
        /// How long to wait for the configuration mutex: 60000 ms, one minute, before giving up
        /// with a timeout.
        /// </summary>
        private const int MutexTimeoutMilliSeconds = 60000; // Let's be patient...
        private readonly IDataVaultServiceConfigurationManager m_ConfigurationManager;

        public AdminConnectionStringConfiguration()
        {
            var storage = new DataVaultServiceConfigurationStorage();
            m_ConfigurationManager = new DataVaultServiceConfigurationManager(storage, true);
        }

        public void Write(DataSourceUserLevel userLevel, string connectionString)
        {
            try
            {
                using (var scope = new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", MutexTimeoutMilliSeconds))
                {
                    // Load, change and save all happen inside the lock, so another writer cannot
                    // save between this load and the save below.
                    var configuration = m_ConfigurationManager.Load(userLevel);
                    if (configuration.AdminConnectionParameters == null)
                    {
                        // A configuration without admin parameters gets a fresh object, so the
                        // connection string has somewhere to be stored.
                        configuration.AdminConnectionParameters = new Chromeleon7AdminConnectionParameters();
                    }
                    configuration.AdminConnectionParameters.ConnectionString = connectionString;
                    m_ConfigurationManager.Save(configuration, userLevel);
                }
            }
            catch (MutexScopeTimeoutException e)
            {
                throw new DataException(DataVaultManagementResources.WriteAdminConnectionStringTimeout, e);
            }
        }

        public string Read(DataSourceUserLevel userLevel)
        {
            try
            {
                using (var scope = new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", MutexTimeoutMilliSeconds))
                {
                    var configuration = m_ConfigurationManager.Load(userLevel);
                    // A missing admin parameters object and a null connection string both yield
                    // string.Empty, so this method never returns null.
                    return configuration.AdminConnectionParameters != null ? (configuration.AdminConnectionParameters.ConnectionString ?? string.Empty) : string.Empty;
                }
            }
            catch (MutexScopeTimeoutException e)
            {
                throw new DataException(DataVaultManagementResources.ReadAdminConnectionStringTimeout, e);
            }
        }
    }
}
