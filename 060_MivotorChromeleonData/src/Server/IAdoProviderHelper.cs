using System.Data.Common;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Helper Class for specifying common ADO.dotNet code deviations
    /// </summary>
    public interface IAdoProviderHelper
    {
        /// <summary>
        /// Database provider name for which this helper can provide deviant ADO.NET code
        /// </summary>
        string ProviderName { get; }

        /// <summary>
        /// Provides a connection to the data vault
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="useLocalConnection"> if true, the connection is for modifying data vault specific settings (like mounted data vaults)</param>
        /// <returns>a open <see cref="DbConnection"/></returns>
        DbConnection CreateNewConnection (string connectionString, bool useLocalConnection);

        /// <summary>
        /// Clears the database connection pool to flush out inactive pooled connections
        /// </summary>
        void ClearPool (DbConnection connection);
    }
}
