namespace Mivotor.Chromeleon.Data
{
    using System;
    using Mivotor.Chromeleon.Data.Common;

    /// <summary>
    /// Identifies a data vault: its id and name, the id of its host and the server it lives on.
    /// As the item info of a data source it also serves to mount the vault on a host.
    /// </summary>
    public class DataVaultInfo : DataItemInfo, IDataVaultInfo
    {
        public DataVaultInfo(Guid id, string name, Guid parentId, string serverName)
            : base(id, id, ItemTypeId.DataSource, name, parentId)
        {
            ServerName = serverName;
        }

        public string ServerName { get; private set; }
    }
}
