namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Filters the connection string.
    /// </summary>
    internal interface IConnectionStringFilter
    {
        /// <summary>
        /// Returns the filtered connection string for the given ADO.NET provider; localConnection
        /// marks a connection to a local server.
        /// </summary>
        string Apply(string adoProvider, string connectionString, bool localConnection);
    }
}
