using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Information about a data vault which can be retrieved using <see cref="IDataSourceHost.GetDataSourceInfo"/>.
    /// </summary>
    public interface IDataVaultInfo : IDataItemInfo
    {
        /// <summary>
        /// Gets the unique identity of the parent item if one exists.
        /// This is <c>Guid.Empty</c> for <see cref="IDataVault"/> objects and must be non-empty for any other objects.
        /// </summary>
        Guid ParentId { get; }

        /// <summary>
        /// Gets the name of the server (local or Chromeleon Server) that the data vault is running on.
        /// </summary>
        string ServerName { get; }
    }
}
