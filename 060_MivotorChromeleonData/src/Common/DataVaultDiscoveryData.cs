/*
 * Extends the discovered-item record with a vault's database access details, organisational unit,
 * versions and file server list.
 */
using System;
using Mivotor.Chromeleon.Data.Configuration;
using System.Collections.Generic;


namespace Mivotor.Chromeleon.Data.Common
{
    public class DataVaultDiscoveryData : DataItemDiscoveryData
    {
        public DataVaultDiscoveryData()
        {
            // The list is created here and its setter is private, so outside code adds servers to
            // this list rather than replacing it.
            FileServers = new List<FileServerConfiguration>();
        }

        public bool IsControllerVault { get; set; }
        public string AdoProvider { get; set; }
        public string ConnectionString { get; set; }
        public bool? IsConnectionStringEncrypted { get; set; }
        public string SchemaName { get; set; }
        public List<FileServerConfiguration> FileServers { get; private set; }
        public string OrgUnit { get; set; }
        public Version DataLayerVersion { get; set; }
        public Version DatabaseSchemaVersion { get; set; }

        /// <summary>
        /// Being internal, only code in this assembly can read or set it.
        /// </summary>
        internal string ServerName { get; set; }
    }
}
