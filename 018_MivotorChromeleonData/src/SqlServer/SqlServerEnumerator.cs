namespace Mivotor.Chromeleon.Data.SqlServer
{
    using System.Linq;
    using System.Net;

    /// <summary>
    /// Finds the SQL Server instances of this machine.
    /// </summary>
    internal static class SqlServerEnumerator
    {
        /// <summary>
        /// The instance a local data vault most likely uses: the first SQL Server instance the
        /// registry lists for this machine, else the default instance of this host.
        /// </summary>
        public static SqlServerInstance GuessedLocalInstance
        {
            get
            {
                return SqlServerMaintenance.GetLocalInstancesFromRegistry().FirstOrDefault()
                    ?? new SqlServerInstance { Server = Dns.GetHostName() };
            }
        }
    }
}
