using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.SqlServer;
using log4net;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Creates, mounts, renames and updates the data vaults of this computer's data vault server.
    /// A standard data vault is a database of this computer's SQL Server in a folder of its own,
    /// reached with a login of its own; a multi-user data vault is a database on a network SQL
    /// Server or Oracle. The vaults are created and mounted on the host "localhost" of the
    /// current item cache.
    /// </summary>
    internal static class DataSourceMaintenance
    {
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataSourceMaintenance)));

        private const string LocalHostName = "localhost";

        /// <summary>The folder a new data vault of this name keeps its database and raw data in.</summary>
        public static string DataVaultFolderSuggestion(string dataVaultName)
        {
            if (string.IsNullOrEmpty(dataVaultName))
            {
                throw new StringArgumentNullOrEmptyException("dataVaultName");
            }
            return Path.Combine(ApplicationFolders.GetProductDataFolder(), Resources.FolderNameDataVaults, dataVaultName);
        }

        /// <summary>The connection parameters of a Chromeleon 7 data vault on a database of the given kind.</summary>
        public static DataVaultConnectionParameters CreateConnectionParameters(string connectionString, bool encrypted,
            IEnumerable<FileServerConfiguration> fileServers, DataVaultKind kind, string schemaName, string orgUnit, bool? isControllerVault)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            var parameters = new Chromeleon7DataVaultConnectionParameters
            {
                AdoProvider = kind == DataVaultKind.Oracle ? Data.Oracle.ManagedDataAccess : ProviderNames.MsSqlClient,
                ConnectionString = connectionString,
                Encrypted = encrypted,
                SchemaName = schemaName ?? string.Empty,
                IsControllerVault = isControllerVault ?? false,
                OrgUnit = orgUnit,
            };
            if (fileServers != null)
            {
                parameters.FileServers.AddRange(fileServers.Select(fileServer => new FileServerConfiguration(fileServer)));
            }
            return parameters;
        }

        /// <summary>Creates the controller vault (XVault) as a standard data vault.</summary>
        public static IDataSource CreateXVault()
        {
            return CreateStandardDataSource(DataVaultCreationParameters.DefaultForXVault(), true);
        }

        /// <summary>
        /// Creates a standard data vault: a new database of this computer's SQL Server in the
        /// vault's folder with a login of its own, the vault's schema, and network access to the
        /// SQL Server.
        /// </summary>
        public static IDataSource CreateAndShareStandardDataSource(CreateChromeleon7StandardDataVaultParameters parameters)
        {
            IDataSource dataSource = CreateStandardDataSource(parameters, false);
            EnableNetworkAccessToLocalStandardSqlServer();
            return dataSource;
        }

        /// <summary>
        /// Creates a multi-user data vault in an existing empty database of a network database
        /// server: the vault's schema, its raw data folder and its file servers.
        /// </summary>
        public static IDataSource CreateMultiUserDataSource(CreateChromeleon7MultiUserDataVaultParameters parameters)
        {
            CheckParameters(parameters);

            var connectionParameters = CreateConnectionParameters(parameters.ConnectionString, false, null,
                ToDataVaultKind(parameters.DataProvider), parameters.Schema, parameters.OrgUnit, false);
            return LocalHost.CreateDataSource(parameters.DataVaultName, connectionParameters,
                CreateSettings(parameters.Settings, parameters.RawFileRootPath));
        }

        /// <summary>Mounts a standard data vault of this computer's SQL Server and opens the SQL Server to the network.</summary>
        public static IDataSource MountAndShareStandardDataSource(MountChromeleon7StandardDataVaultParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            SqlServerInstance instance = GetLocalInstance();
            string adminConnectionString = SqlServerMaintenance.BuildWindowsAdminConnectionString(instance, null);
            string connectionString = CreateDatabaseLogin(instance, adminConnectionString, parameters.DatabaseName);

            IDataSource dataSource = Mount(CreateConnectionParameters(connectionString, true, null, DataVaultKind.Standard, string.Empty, null, false), parameters.IgnoreWrongServer);
            EnableNetworkAccessToLocalStandardSqlServer();
            return dataSource;
        }

        /// <summary>Mounts a multi-user data vault of a network database server.</summary>
        public static IDataSource MountMultiUserDataSource(MountChromeleon7MultiUserDataVaultParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            string connectionString = parameters.ConnectionString;
            if (parameters.DataProvider == MultiUserDataProvider.SqlServer && !string.IsNullOrEmpty(parameters.DatabaseName))
            {
                connectionString = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = parameters.DatabaseName }.ConnectionString;
            }

            return Mount(CreateConnectionParameters(connectionString, false, null, ToDataVaultKind(parameters.DataProvider),
                parameters.Schema, parameters.OrgUnit, false), parameters.IgnoreWrongServer);
        }

        /// <summary>Updates the schema of a data vault to the recent version.</summary>
        public static void UpdateSchema(IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }

            var manageable = dataVault as IManageableDataSource;
            if (manageable == null)
            {
                throw new ArgumentException(ErrorMessages.CannotMountOrUnmountLegacyDataVault, "dataVault");
            }
            manageable.UpdateSchema(null);
        }

        /// <summary>
        /// Renames a mounted data vault: it is dismounted, renamed in its database and mounted again
        /// under the new name.
        /// </summary>
        public static void RenameMountedDataVault(IDataSource dataVault, string newName)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new StringArgumentNullOrEmptyException("newName");
            }

            var host = (IDataSourceHost)dataVault.Parent;
            var connectionParameters = (DataVaultConnectionParameters)dataVault.ConnectionParameters.Clone();

            try
            {
                dataVault.Unmount(true);
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorRenameDataVaultDismountFailed, exception);
            }

            IDataSource mounted;
            try
            {
                mounted = host.MountDataSource(connectionParameters, true);
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorRenameDataVaultMountFailed, exception);
            }

            try
            {
                using (var scope = new CacheTransactionScope(CacheTransactionScopeLockingOption.None))
                {
                    mounted.Name = newName;
                    scope.Complete();
                }
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorRenameDataVaultFailed, exception);
            }

            try
            {
                mounted.Unmount(true);
                host.MountDataSource(connectionParameters, true);
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorRenameDataVaultAndMountFailed, exception);
            }
        }

        /// <summary>The databases of a network SQL Server in which a multi-user data vault can be created: those without a data vault schema.</summary>
        public static IList<SqlServerDatabase> GetCreatableMultiUserDatabases(string networkSqlServerConnectionString)
        {
            var mountable = new HashSet<string>(GetMountableMultiUserDatabases(networkSqlServerConnectionString).Select(database => database.Name),
                StringComparer.OrdinalIgnoreCase);
            return SqlServerMaintenance.GetDatabases(networkSqlServerConnectionString)
                .Where(database => !SqlServerDatabase.SystemDatabases.Contains(database.Name.ToLowerInvariant()) && !mountable.Contains(database.Name))
                .ToList();
        }

        /// <summary>The databases of a network SQL Server that hold a data vault.</summary>
        public static IList<SqlServerDatabase> GetMountableMultiUserDatabases(string networkSqlServerConnectionString)
        {
            return SqlServerMaintenance.GetDatabaseConnectInfos(LocalHost, networkSqlServerConnectionString)
                .Where(info => info.Item2 != null)
                .Select(info => info.Item1)
                .ToList();
        }

        /// <summary>The databases of this computer's SQL Server that hold a data vault.</summary>
        public static IList<SqlServerDatabase> GetMountableStandardDatabases()
        {
            string adminConnectionString = SqlServerMaintenance.BuildWindowsAdminConnectionString(GetLocalInstance(), null);
            return GetMountableMultiUserDatabases(adminConnectionString);
        }

        /// <summary>Lets other computers reach this computer's SQL Server (TCP/IP, browser service).</summary>
        public static void EnableNetworkAccessToLocalStandardSqlServer()
        {
            try
            {
                SqlServerMaintenance.EnableNetworkAccessToServer(SqlServerMaintenance.BuildWindowsAdminConnectionString(GetLocalInstance(), null));
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorDatasourceSharingFailed, exception);
            }
        }

        /// <summary>
        /// Makes sure this computer's SQL Server has the SQL login for administrative tasks and
        /// stores its connection for the data vault service. Returns whether it made a change.
        /// </summary>
        public static bool RunLocalSqlServerSecurityUpdate(ILog logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            SqlServerInstance instance;
            Exception exception = SqlServerMaintenance.TryGetConnectableLocalInstance(out instance);
            if (exception != null)
            {
                logger.Warn("RunLocalSqlServerSecurityUpdate: No local SQL Server to update.", exception);
                return false;
            }

            string adminConnectionString = SqlServerMaintenance.BuildWindowsAdminConnectionString(instance, null);
            KeyValuePair<string, string> login = SqlServerMaintenance.ConfigureSqlAdministratorsLogin(logger, adminConnectionString);
            string loginConnectionString = SqlServerMaintenance.BuildConnectionString(instance.Server, instance.Instance ?? string.Empty, null, login.Key, login.Value);
            new AdminConnectionStringConfiguration().Write(DataSourceUserLevel.AllUsers,
                LocalHost.EncryptConnectionString(loginConnectionString, ConnectionStringEncryption.DataVault));
            return true;
        }

        private static IDataSource CreateStandardDataSource(CreateChromeleon7StandardDataVaultParameters parameters, bool isControllerVault)
        {
            CheckParameters(parameters);

            string folder = parameters.DataVaultFolderPath;
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorCreateDataVaultFolderFailed, exception);
            }

            SqlServerInstance instance = GetLocalInstance();
            string adminConnectionString = SqlServerMaintenance.BuildWindowsAdminConnectionString(instance, null);
            string databaseName = SqlServerMaintenance.CreateUniqueDatabaseName(adminConnectionString, parameters.DataVaultName, folder);
            SqlServerMaintenance.CreateDatabase(adminConnectionString, databaseName, folder);
            string connectionString = CreateDatabaseLogin(instance, adminConnectionString, databaseName);

            var connectionParameters = CreateConnectionParameters(connectionString, true, null, DataVaultKind.Standard, string.Empty, null, isControllerVault);
            return LocalHost.CreateDataSource(parameters.DataVaultName, connectionParameters,
                CreateSettings(parameters.Settings, Path.Combine(folder, Resources.FolderNameRawFiles)));
        }

        /// <summary>
        /// Gives the database a login of its own and returns the (encrypted) connection string the
        /// data vault reaches it with.
        /// </summary>
        private static string CreateDatabaseLogin(SqlServerInstance instance, string adminConnectionString, string databaseName)
        {
            KeyValuePair<string, string> login;
            try
            {
                login = SqlServerMaintenance.ConfigureLoginForDatabase(adminConnectionString, databaseName);
            }
            catch (Exception exception)
            {
                throw new DataException(Resources.ErrorSetDatabaseAccessRightsFailedFormat, exception);
            }

            string connectionString = SqlServerMaintenance.BuildConnectionString(instance.Server, instance.Instance ?? string.Empty,
                databaseName, login.Key, login.Value);
            return LocalHost.EncryptConnectionString(connectionString, ConnectionStringEncryption.DataVault);
        }

        private static IDataSource Mount(DataVaultConnectionParameters connectionParameters, bool ignoreWrongServer)
        {
            IDataSourceHost host = LocalHost;
            IDataVaultInfo info = host.GetDataSourceInfo(connectionParameters);
            if (info == null)
            {
                throw new DatabaseSchemaException(ErrorMessages.SchemaNotFound);
            }

            if (host.DataSources.Any<IDataSource>(dataSource => string.Equals(dataSource.Name, info.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ErrorVaultAlreadyMountedFormat, info.Name));
            }

            if (!ignoreWrongServer && info.ParentId != Guid.Empty && info.ParentId != host.Id)
            {
                s_Log.WarnFormat("Mounting data vault \"{0}\" that was mounted on server \"{1}\".", info.Name, info.ServerName);
            }

            return host.MountDataSource(connectionParameters);
        }

        private static Chromeleon7DataVaultSettingsAndConfiguration CreateSettings(Chromeleon7DataVaultSettings settings, string fileRootPath)
        {
            var result = new Chromeleon7DataVaultSettingsAndConfiguration { FileRootPath = fileRootPath };
            if (settings != null)
            {
                result.SetAllSettings(settings);
            }
            return result;
        }

        private static void CheckParameters(CreateChromeleon7DataVaultParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Exception exception = parameters.CheckProperties();
            if (exception != null)
            {
                throw exception;
            }
        }

        private static DataVaultKind ToDataVaultKind(MultiUserDataProvider provider)
        {
            return provider == MultiUserDataProvider.Oracle ? DataVaultKind.Oracle : DataVaultKind.SqlServer;
        }

        private static SqlServerInstance GetLocalInstance()
        {
            SqlServerInstance instance;
            Exception exception = SqlServerMaintenance.TryGetConnectableLocalInstance(out instance);
            if (exception != null)
            {
                throw new DataException(exception.Message, exception);
            }
            return instance;
        }

        private static IDataSourceHost LocalHost
        {
            get
            {
                ItemCache.AssureCurrentExists();
                IDataSourceHost host = ItemCache.GetHost(LocalHostName);
                if (host == null)
                {
                    throw new InvalidOperationException(LocalHostName);
                }
                return host;
            }
        }
    }
}
