/*
 * Creates SQL Server connections through the ADO.NET provider factory registered under the stored
 * provider name. Before that, it rewrites the connection string so pooling is on and, when asked,
 * a server name that names this machine becomes the local "." alias. ClearPool empties the pool of
 * the given connection.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// This class implements IAdoProviderHelper for native Microsoft SQL Server.
    /// </summary>
    internal sealed class MsSqlServerProviderHelper : IAdoProviderHelper
    {
        private readonly string m_ProviderName;

        public MsSqlServerProviderHelper(string providerName)
        {
            m_ProviderName = providerName;
        }

        #region Properties

        public string ProviderName
        {
            get { return m_ProviderName; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// If the factory lookup fails, this rethrows the exception that
        /// ProviderFactory.TryGetDbProviderFactory caught. The returned connection is not opened.
        /// </summary>
        public DbConnection CreateNewConnection(string connectionString, bool useLocalConnection)
        {
            string updatedString = GetUpdatedMsServerConnectionString(useLocalConnection, connectionString);

            DbProviderFactory providerFactory;
            System.Exception innerException;
            if (ProviderFactory.TryGetDbProviderFactory(ProviderName, out providerFactory, out innerException))
            {
                return ProviderFactory.GetNewConnection(providerFactory, updatedString);
            }
            throw innerException;
        }

        public void ClearPool(DbConnection connection)
        {
            // A connection of any other type becomes null through the as-cast before it reaches
            // SqlConnection.ClearPool.
            SqlConnection msConnection = connection as SqlConnection;
            SqlConnection.ClearPool(msConnection);
        }

        private static string GetUpdatedMsServerConnectionString(bool useLocalMsSqlServerConnection,
                                                          string decryptedString)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(decryptedString);

            // enforce pool usage
            if (builder.Pooling == false)
            {
                // The string is rebuilt only when a setting changes, so an input that already has
                // pooling on and is not remapped comes back unchanged.
                builder.Pooling = true;
                decryptedString = builder.ConnectionString;
            }

            // check if we need to replace the data source with local device
            if (useLocalMsSqlServerConnection)
            {
                string dataSource = builder.DataSource;
                const string instanceSeparator = @"\";
                // Splits off the instance name, so "DBHOST\SQLEXPRESS" gives "DBHOST" and
                // "SQLEXPRESS"; only the host part is tested against the local computer names.
                var parts = dataSource.Split(instanceSeparator[0]);

                if (parts.Length > 0 && Common.MachineNameHelper.IsLocalComputerName(parts[0]))
                {
                    // change server name to local request
                    parts[0] = ".";
                    // Rejoining keeps the instance, so "DBHOST\SQLEXPRESS" becomes ".\SQLEXPRESS",
                    // and a data source without a separator becomes ".".
                    dataSource = string.Join(instanceSeparator, parts);
                    builder.DataSource = dataSource;

                    decryptedString = builder.ConnectionString;
                }
            }
            return decryptedString;
        }

        #endregion
    }
}
