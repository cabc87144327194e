/*
 * Loads and saves the data vault service configuration for a given data source user level.
 */
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Configuration
{
    internal interface IDataVaultServiceConfigurationManager
    {
        DataVaultServiceConfiguration Load(DataSourceUserLevel mainUserLevel);
        void Save(DataVaultServiceConfiguration configuration, DataSourceUserLevel userLevel);
    }
}
