using System;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Obtains and stores information about the database
    /// (size, size limitation, etc)
    /// </summary>
    internal abstract class DatabaseInformation
    {
        #region constructors

        protected DatabaseInformation()
        {}
        #endregion

        #region abstract methods

        /// <summary>
        /// These are per-database queries about edition size limits. An implementation may return
        /// -1 when it has no value.
        /// </summary>
        public abstract bool GetIsSizeLimitedEdition();
        public abstract long GetEditionDatabaseSizeLimit();

        /// <summary>
        /// GetUsedDatabaseSize sums data size and indexes size without taking the row store 
        /// overhead into account. I.e. the value returned is not correct for row stores.
        /// </summary>
        /// <returns>Size of the data and tables in the database in bytes</returns>
        public abstract long GetUsedDatabaseSize();

        #endregion

        #region factory

        /// <summary>
        /// Selection is by DatabaseSystem, not by provider name. The Oracle variant takes no
        /// connection because it queries nothing.
        /// </summary>
        public static DatabaseInformation CreateInformation(ConnectionManager connectionManager, DatabaseAttributes attributes)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");
            if (attributes == null)
                throw new ArgumentNullException("attributes");

            switch (attributes.DatabaseSystem)
            {
                case DatabaseSystem.SqlServer:
                    return new SqlServerOverSqlClientInformation(connectionManager, attributes);
                case DatabaseSystem.Oracle:
                    return new OracleOverOdpInformation();
                case DatabaseSystem.PostgreSql:
                    return new PostgreSqlOverNpgsqlInformation(connectionManager);
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion
    }
}
