/*
 * Records the server name and id a DataVault is mounted on, with a copy constructor and an
 * IsDefault test for an unset instance.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Describes the server a DataVault is mounted on.
    /// </summary>
    [CmDataContract]
    public class DataVaultMountInfo
    {
        public DataVaultMountInfo()
        {
        }

        public DataVaultMountInfo(string serverName, Guid serverId)
        {
            ServerName = serverName;
            ServerId = serverId;
        }

        public DataVaultMountInfo(DataVaultMountInfo other)
        {
            ServerName = other.ServerName;
            ServerId = other.ServerId;
        }

        [CmDataMember]
        public string ServerName { get; private set; }

        [CmDataMember]
        public Guid ServerId { get; private set; }

        public bool IsDefault
        {
            // Default only when both are unset: the name is null or empty and the id is
            // Guid.Empty. A name of srv with an empty id is not default.
            get { return string.IsNullOrEmpty(ServerName) && ServerId == Guid.Empty; }
        }
    }
}
