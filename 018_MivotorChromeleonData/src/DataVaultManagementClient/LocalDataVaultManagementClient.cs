using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Configuration.AuditTrail;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.SqlServer;

namespace Mivotor.Chromeleon.Data.DataVaultManagementClient
{
    /// <summary>
    /// Client for the DataVaultManagement which uses direct calls to DataAccess to execute against local SQL.
    /// This client should *only* be used in Chromeleon7 standalone mode (i.e. no service).
    /// </summary>
    public class LocalDataVaultManagementClient : IDataVaultManagementClient
    {
        /// <summary>
        /// Never null once constructed, so every operation can write its record without checking.
        /// </summary>
        private readonly IDataVaultAdminAuditTrailWriter m_AuditTrailWriter;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LocalDataVaultManagementClient(IDataVaultAdminAuditTrailWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            m_AuditTrailWriter = writer;
        }

        /// <summary>
        /// Mount the shared standard Data Vault.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="parameters">Configuration properties.</param>
        public void MountStandardDataVault(string userComment, MountChromeleon7StandardDataVaultParameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");

            // The record is written only after the mount succeeds. A failed mount throws and
            // leaves no record.
            IDataSource dataSource = DataSourceMaintenance.MountAndShareStandardDataSource(parameters);
            Chromeleon7DataVaultConfigurationInfo dataSourceConfigurationInfo = dataSource.CreateAuditTrailInfo();
            // The standard vault records a null org unit. The multi-user mount records the org
            // unit from its parameters.
            m_AuditTrailWriter.WriteChromeleon7MountRecord(userComment, dataSource.Name, dataSourceConfigurationInfo, null);
        }

        /// <summary>
        /// Mount an existing Multi-User Data Vault.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="parameters">Configuration properties.</param>
        public void MountMultiUserDataVault(string userComment, MountChromeleon7MultiUserDataVaultParameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");

            IDataSource dataSource = DataSourceMaintenance.MountMultiUserDataSource(parameters);
            Chromeleon7DataVaultConfigurationInfo dataSourceConfigurationInfo = dataSource.CreateAuditTrailInfo();
            m_AuditTrailWriter.WriteChromeleon7MountRecord(userComment, dataSource.Name, dataSourceConfigurationInfo, parameters.OrgUnit);
        }

        /// <summary>
        /// Dismount a Data Vault without permanantly deleting its configuration.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="dataVault">Data Vault (mounted) to dismount.</param>
        public void DismountDataVault(string userComment, IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            // Only Chromeleon 7 vaults can be dismounted here.
            if (dataVault.Type == DataSourceType.Chromeleon6)
            {
                throw new ArgumentException("Must be a Chromeleon 7 data vault", "dataVault");
            }
            // Checked before the org unit is read and before anything is unmounted, so a refused
            // dismount writes no record.
            dataVault.VerifyChromeleon7VaultCanBeDismounted(true);

            // Read before Unmount so that both dismount records carry the org unit the vault had
            // while it was still mounted.
            string orgUnit = dataVault.OrgUnit;
            try
            {
                dataVault.Unmount(false);
            }
            catch (MountInfoException)
            {
                m_AuditTrailWriter.WriteDismountRecord(userComment, dataVault.Name, orgUnit);
                throw;
            }
            m_AuditTrailWriter.WriteDismountRecord(userComment, dataVault.Name, orgUnit);
        }

        /// <summary>
        /// Update the Data Vault schema.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="dataVault">Data Vault (mounted) to update.</param>
        public void UpgradeSchema(string userComment, IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }

            // A schema upgrade needs the CreateDataVault privilege. The check runs before anything
            // is read or changed.
            AccessCheck.CheckPrivilege(dataVault, "CreateDataVault");

            // Captured before UpdateSchema so it can be compared with the version read afterwards.
            Version previousSchemaVersion = dataVault.PresentSchemaVersion;
            DataSourceMaintenance.UpdateSchema(dataVault);
            Version currentSchemaVersion = dataVault.PresentSchemaVersion;
            // Version compares by value, so a record is written only when the schema actually
            // moved, for example from 7.2 to 7.3. If UpdateSchema throws, nothing is recorded.
            if (currentSchemaVersion != previousSchemaVersion)
            {
                m_AuditTrailWriter.WriteUpdateSchemaRecord(userComment, dataVault.Name,
                    previousSchemaVersion.ToString(), currentSchemaVersion.ToString(), dataVault.OrgUnit);
            }
        }

        /// <summary>
        /// Rename a mounted Data Vault.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="dataVault">Data Vault (mounted) to be renamed.</param>
        /// <param name="newName">The new name.</param>
        public void RenameDataVault(string userComment, IDataSource dataVault, string newName)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new StringArgumentNullOrEmptyException("newName");
            }

            // Saved before the rename because the record takes the new name from dataVault.Name
            // once the rename has run.
            string originalName = dataVault.Name;

            DataSourceMaintenance.RenameMountedDataVault(dataVault, newName);

            m_AuditTrailWriter.WriteRenameRecord(userComment, originalName, dataVault.Name, dataVault.OrgUnit);
        }

        /// <summary>
        /// Create a local, named multi-user Data Vault.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="parameters">Configuration properties.</param>
        public void CreateMultiUserDataVault(string userComment, CreateChromeleon7MultiUserDataVaultParameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");

            IDataSource dataSource = DataSourceMaintenance.CreateMultiUserDataSource(parameters);
            // The record takes the name from the parameters, not from the created data source.
            m_AuditTrailWriter.WriteCreateMultiUserDataVaultRecord(userComment,
                parameters.DataVaultName, dataSource.CreateAuditTrailInfo(), parameters.OrgUnit);
        }

        /// <summary>
        /// Create, connect, and share the named standard Data Vault.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="parameters">Configuration properties.</param>
        public void CreateStandardDataVault(string userComment, CreateChromeleon7StandardDataVaultParameters parameters)
        {
            if (parameters == null) throw new ArgumentNullException("parameters");

            // Creation and sharing happen in one call, and the audit record follows only if that
            // call returns.
            IDataSource dataSource = DataSourceMaintenance.CreateAndShareStandardDataSource(parameters);
            m_AuditTrailWriter.WriteCreateStandardDataVaultRecord(userComment,
                parameters.DataVaultName, dataSource.CreateAuditTrailInfo());
        }

        /// <summary>
        /// Update the configuration of a Multi-User Data Vault.
        /// </summary>
        /// <param name="userComment">Comment for Administrative Audit Trail.</param>
        /// <param name="dataVault">Data Vault (mounted) to update.</param>
        /// <param name="fileServers">The new File Servers.</param>
        /// <param name="orgUnit">The new Org Unit.</param>
        public void UpdateMultiUserDataVaultConfiguration(string userComment, IDataSource dataVault, IList<FileServerConfiguration> fileServers, string orgUnit)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            if (fileServers == null)
            {
                throw new ArgumentNullException("fileServers");
            }

            MultiUserDataVaultConfiguration oldConfiguration = dataVault.GetMultiUserDataVaultConfiguration();

            // Edits a copy so that the vault's parameters change only through
            // SetConnectionParameters, and the old configuration read above stays as it was.
            Chromeleon7DataVaultConnectionParameters clonedParameters = dataVault.GetConnectionParameters(true).Clone() as Chromeleon7DataVaultConnectionParameters;
            // The given list replaces the file servers entirely. An empty list leaves none, and
            // orgUnit is applied even when null.
            clonedParameters.FileServers.Clear();
            clonedParameters.FileServers.AddRange(fileServers);
            clonedParameters.OrgUnit = orgUnit;
            dataVault.SetConnectionParameters(clonedParameters);

            MultiUserDataVaultConfiguration newConfiguration = dataVault.GetMultiUserDataVaultConfiguration();

            // No record is written when the new configuration equals the old one, so a call that
            // changes nothing leaves no trace.
            if (!(oldConfiguration).Equals(newConfiguration))
            {
                this.m_AuditTrailWriter.WriteMultiUserDataVaultConfigurationRecord(userComment,
                    dataVault.Name, oldConfiguration, newConfiguration);
            }
        }

        /// <summary>
        /// Determines the list of local named multi-user Data Vaults that can be created.
        /// </summary>
        /// <param name="networkSqlServerConnectionString">SQL Server connection string for network SQL Server.</param>
        /// <returns>List of SQL Server databases.</returns>
        public IList<SqlServerDatabase> GetCreatableMultiUserDatabases(string networkSqlServerConnectionString)
        {
            // Empty or null connection strings are rejected before any database is queried.
            if (string.IsNullOrEmpty(networkSqlServerConnectionString))
            {
                throw new StringArgumentNullOrEmptyException("networkSqlServerConnectionString");
            }

            return DataSourceMaintenance.GetCreatableMultiUserDatabases(networkSqlServerConnectionString);
        }

        /// <summary>
        /// Get the list of Multi-User databases that can be mounted.
        /// </summary>
        /// <param name="networkSqlServerConnectionString">SQL Server connection string for network SQL Server.</param>
        /// <returns>List of SQL Server databases.</returns>
        public IList<SqlServerDatabase> GetMountableMultiUserDatabases(string networkSqlServerConnectionString)
        {
            if (string.IsNullOrEmpty(networkSqlServerConnectionString))
            {
                throw new StringArgumentNullOrEmptyException("networkSqlServerConnectionString");
            }

            return DataSourceMaintenance.GetMountableMultiUserDatabases(networkSqlServerConnectionString);
        }

        /// <summary>
        /// Get the list of Standard databases that can be mounted.
        /// </summary>
        /// <returns>List of SQL Server databases.</returns>
        public IList<SqlServerDatabase> GetMountableStandardDatabases()
        {
            return DataSourceMaintenance.GetMountableStandardDatabases();
        }
    }
}
