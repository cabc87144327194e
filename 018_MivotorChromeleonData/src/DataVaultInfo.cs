namespace Mivotor.Chromeleon.Data
{
    using System;

    /// <summary>
    /// Identifies a data vault: its id and name, the id of its host and the server it lives on.
    /// </summary>
    public class DataVaultInfo : IDataVaultInfo
    {
        public DataVaultInfo(Guid id, string name, Guid parentId, string serverName)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            ServerName = serverName;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public Guid ParentId { get; private set; }

        public string ServerName { get; private set; }
    }
}
