/*
 * Reads and writes a connection string per data source user level.
 */
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Configuration
{
    public interface IAdminConnectionStringConfiguration
    {
        void Write(DataSourceUserLevel userLevel, string connectionString);
        string Read(DataSourceUserLevel userLevel);
    }
}
