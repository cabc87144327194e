using System;
using System.Collections.Generic;
using System.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    /// <summary>
    /// A data vault in its own schema of this machine's PostgreSQL database (made by
    /// .ci/postgres-setup); CHROMELEON_PG_CONNECTION names another server. The schema is dropped
    /// on dispose.
    /// </summary>
    internal sealed class PostgreSqlVault : IDisposable
    {
        private const string Provider = "Npgsql";

        public PostgreSqlVault()
        {
            string server = Environment.GetEnvironmentVariable("CHROMELEON_PG_CONNECTION")
                ?? "Host=localhost;Port=5432;Database=chromeleon;Username=chromeleon;Password=chromeleon";
            SchemaName = "vault_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // Enlist=false: the vault's own transactions only; a test before may leave an ambient
            // System.Transactions transaction on the runner's thread (Mono's WCF client does).
            ConnectionString = server + ";Search Path=" + SchemaName + ",public;Enlist=false";
            ExecuteAsOwner("CREATE SCHEMA " + SchemaName);
        }

        public string SchemaName { get; }

        public string ConnectionString { get; }

        /// <summary>A command manager on a new open connection, as the data vault service builds it.</summary>
        public CommandManager Connect()
        {
            var connectionManager = new ConnectionManager(Provider, ConnectionString, "PgVault", false, SchemaName);
            m_Connections.Add(connectionManager);
            connectionManager.Open();
            return new CommandManager(connectionManager, new ConnectionMetadata(connectionManager));
        }

        /// <summary>Makes the vault's schema the way the data source mapper does.</summary>
        public CommandManager Create()
        {
            CommandManager commandManager = Connect();
            new SchemaManager(commandManager).CreateSchema();
            commandManager.ConnectionMetadata.ReloadSchema(commandManager.ConnectionManager);
            return commandManager;
        }

        /// <summary>
        /// Rolls back and closes the vault's connections, which may hold locks, then drops it. The idle connections
        /// that the process's pools keep (the test's and the in-process server's, a pool for each vault's connection
        /// string) are closed as well: otherwise those of ended vaults add up to the server's connection limit.
        /// </summary>
        public void Dispose()
        {
            m_Connections.ForEach(connection => connection.Dispose());
            ExecuteAsOwner("DROP SCHEMA " + SchemaName + " CASCADE");
            Npgsql.NpgsqlConnection.ClearAllPools();
        }

        private readonly List<ConnectionManager> m_Connections = new List<ConnectionManager>();

        private void ExecuteAsOwner(string sql)
        {
            using (DbConnection connection = DbProviderFactories.GetFactory(Provider).CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
