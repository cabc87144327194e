// Lets the data vault run on PostgreSQL in place of SQL Server or Oracle: the database's size and
// size limit.
namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Obtains and stores information about the PostgreSQL database
    /// (size, size limitation, etc)
    /// </summary>
    internal class PostgreSqlOverNpgsqlInformation : DatabaseInformation
    {
        #region constructors

        public PostgreSqlOverNpgsqlInformation(ConnectionManager connectionManager)
        {
            ConnectionManager = connectionManager;
        }
        #endregion

        #region DatabaseInformation overrides

        public override bool GetIsSizeLimitedEdition()
        {
            // PostgreSQL has no size-limited edition.
            return false;
        }

        public override long GetEditionDatabaseSizeLimit()
        {
            return -1;
        }

        public override long GetUsedDatabaseSize()
        {
            var command = ConnectionManager.CreateCommand(-1);
            command.CommandText = "SELECT pg_database_size(current_database())";
            return (long)command.ExecuteScalar();
        }
        #endregion

        private ConnectionManager ConnectionManager { get; set; }
    }
}
