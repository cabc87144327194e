namespace Mivotor.Chromeleon.Data.SqlServer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A database on a database server, as listed from its catalog.
    /// </summary>
    public class SqlServerDatabase
    {
        /// <summary>
        /// Lower-case names of the server's own databases, which are never data vaults.
        /// </summary>
        public static readonly ICollection<string> SystemDatabases = new HashSet<string> { "master", "model", "msdb", "tempdb" };

        public string Name { get; set; }

        public DateTime CreateDate { get; set; }
    }
}
