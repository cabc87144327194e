/*
 * Internal holder for two version values: the data layer version and the database schema version.
 */
namespace Mivotor.Chromeleon.Data.Common.Replication
{
    using System;

    internal class DataVaultData
    {
        public DataVaultData()
        {
        }

        public Version DataLayerVersion { get; set; }

        public Version DatabaseSchemaVersion { get; set; }
    }
}
