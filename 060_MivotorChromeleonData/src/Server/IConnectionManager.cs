namespace Mivotor.Chromeleon.Data.Server
{
    using System;
    using System.Data;

    /// <summary>
    /// Interface for connection management classes, providing a common base
    /// that can be used independently of the actual data source
    /// being accessed.
    /// </summary>
    internal interface IConnectionManager : IDisposable
    {
        /// <summary>
        /// Opens the database connection.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes the database connection and frees all resources.
        /// </summary>
        void Close();

        /// <summary>
        /// Clears the connection pool, closing all open connections with the
        /// database.
        /// </summary>
        void ClearPool();

        /// <summary>
        /// Start a transaction.
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        void Commit();

        /// <summary>
        /// Rolls back the current transaction.
        /// </summary>
        void Rollback();

        /// <summary>
        /// Gets the connection string optionally using a secret stub for the database password.
        /// </summary>
        /// <param name="includePasswordStub">
        /// Whether a stub is included in place of the password.
        /// </param>
        /// <returns>
        /// The connection string.
        /// </returns>
        string GetSafeConnectionString(bool includePasswordStub = false);

        /// <summary>
        /// Creates a database command object based on the connection.
        /// </summary>
        /// <returns>
        /// A new command object.
        /// </returns>
        IDbCommand CreateCommand();

        /// <summary>
        /// Gets the version of the connected database server.
        /// </summary>
        string ServerVersion { get; }

        /// <summary>
        /// Gets the name of the current database.
        /// </summary>
        string Database { get; }

        /// <summary>
        /// Gets a value indicating the connection is open.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Gets a value indicating whether a transaction is pending.
        /// </summary>
        bool IsTransactionPending { get; }

        /// <summary>
        /// Gets the tag of the connection.
        /// </summary>
        string Tag { get; }

        /// <summary>
        /// Gets a unique identifier for the connection.
        /// </summary>
        string ConnectionId { get; }

        /// <summary>
        /// Gets the ADO.NET provider of the connection.
        /// </summary>
        string AdoProvider { get; }
    };
}
