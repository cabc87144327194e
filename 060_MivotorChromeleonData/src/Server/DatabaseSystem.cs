namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Identifier for database systems supported by Chromeleon
    /// </summary>
    public enum DatabaseSystem
    {
        /// <summary>
        /// We can't recognized the database system
        /// </summary>
        Unknown,
        /// <summary>
        /// Microsoft SQL Server
        /// </summary>
        SqlServer,
        /// <summary>
        /// Oracle DBMS
        /// </summary>
        Oracle,
        /// <summary>
        /// PostgreSQL, in place of SQL Server or Oracle
        /// </summary>
        PostgreSql
    }
}
