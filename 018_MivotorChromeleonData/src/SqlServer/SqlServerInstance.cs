namespace Mivotor.Chromeleon.Data.SqlServer
{
    using System;

    /// <summary>
    /// A database server instance: the machine and the instance name on it. The default instance
    /// has an empty name or MSSQLSERVER and is reached by the machine name alone.
    /// </summary>
    public class SqlServerInstance
    {
        private const string DefaultInstanceName = "MSSQLSERVER";

        public string Server { get; set; }

        public string Instance { get; set; }

        public Version Version { get; set; }

        public bool IsDefaultInstance
        {
            get { return string.IsNullOrEmpty(Instance) || string.Equals(Instance, DefaultInstanceName, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Returns the data source name: "server" for the default instance, else "server\instance".
        /// </summary>
        public override string ToString()
        {
            return IsDefaultInstance ? Server : Server + @"\" + Instance;
        }
    }
}
