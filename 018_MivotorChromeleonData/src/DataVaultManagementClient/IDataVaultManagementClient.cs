/*
 * Declares management operations on data vaults: mounting, dismounting, creating, upgrading,
 * renaming and reconfiguring. Each of these takes a user comment as its first argument. Three
 * queries list the SQL Server databases that can be created or mounted.
 */
using System.Collections.Generic;
using System.Security;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.DataItems;
using Mivotor.Chromeleon.Data.SqlServer;

namespace Mivotor.Chromeleon.Data.DataVaultManagementClient
{
    public interface IDataVaultManagementClient
    {
        void MountStandardDataVault(string userComment, MountChromeleon7StandardDataVaultParameters parameters);

        void MountMultiUserDataVault(string userComment, MountChromeleon7MultiUserDataVaultParameters parameters);

        void DismountDataVault(string userComment, IDataSource dataVault);

        void CreateMultiUserDataVault(string userComment, CreateChromeleon7MultiUserDataVaultParameters parameters);

        void CreateStandardDataVault(string userComment, CreateChromeleon7StandardDataVaultParameters creationParameters);

        void UpgradeSchema(string userComment, IDataSource dataVault);
        void RenameDataVault(string userComment, IDataSource dataVault, string newName);

        /// <summary>
        /// Takes the whole list of file server configurations together with orgUnit in a single
        /// call.
        /// </summary>
        void UpdateMultiUserDataVaultConfiguration(string userComment, IDataSource dataVault, IList<FileServerConfiguration> fileServers, string orgUnit);

        IList<SqlServerDatabase> GetCreatableMultiUserDatabases(string networkSqlServerConnectionString);
        IList<SqlServerDatabase> GetMountableMultiUserDatabases(string networkSqlServerConnectionString);
        /// <summary>
        /// Unlike the two multi-user queries, this query for standard databases takes no connection
        /// string.
        /// </summary>
        IList<SqlServerDatabase> GetMountableStandardDatabases();
    }

}
