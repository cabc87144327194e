/*
 * Declares data vault setup steps. Each step takes a log4net ILog, and three of them also take a
 * callback that receives a string and an IDataSource.
 */
using System;
using log4net;

namespace Mivotor.Chromeleon.Data.DataVaultManagementClient
{
    public interface ISetupDataVaultManagementClient
    {
        void CreateXVault( ILog logger, Action<string, IDataSource> dataSourceInfoLogger );
        void CreateDefaultDataVault( ILog logger, Action<string, IDataSource> dataSourceInfoLogger );
        void UpgradeSchemas( ILog logger, Action<string, IDataSource> dataSourceInfoLogger );
        void RunLocalSqlServerSecurityUpdate( ILog logger );
    }
}
