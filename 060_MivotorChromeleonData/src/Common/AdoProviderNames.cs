namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Provider name strings used throughout the server specific connection strings to use.
    /// </summary>
    public static class AdoProviderNames
    {
        /// <summary>
        /// The provider name for Microsoft SQL Server.
        /// </summary>
        public const string SqlClientProviderName = "System.Data.SqlClient";
        /// <summary>
        /// GetHelper switches on these exact strings.
        /// </summary>
        public const string OracleManagedProviderName = "Oracle.ManagedDataAccess.Client";
        public const string OracleProviderName = "Oracle.DataAccess.Client";
    }
}
