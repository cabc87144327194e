using System;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface implemented by the controller data vault data adapter that can
    /// also create and manage the data providers that it contains.
    /// </summary>
    internal interface IDataSourceHostAdapter : IParentAdapter, IConnectionAdapter
    {
        /// <summary>
        /// Gets information about an existing data provider.
        /// </summary>
        DataVaultInfo GetDataSourceInfo(DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Create a new data source (data database or file system data directory).
        /// </summary>
        void CreateDataSource(DataItemInfo info, DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Mount (but not upgrade) an existing data source.
        /// </summary>
        void MountDataSource(DataItemInfo info, DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Unmount an existing mounted data source.
        /// </summary>
        void UnmountDataSource(DataItemInfo info);

        /// <summary>
        /// Update the connection details of an existing data source.
        /// </summary>
        void ReconfigureDataSource(DataItemInfo info, DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Identify whether a mounted data source is the Controller's preferred Data Vault
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="isControllerVault"><c>True</c> if data source is Controller's preferred Data Vault</param>
        /// <returns><c>True</c> if data source is identified as a mounted data source</returns>
        bool TryGetIsControllerVault(IDataSource dataSource, out bool isControllerVault);

        /// <summary>
        /// Gets the connection adapter for a mounted data source.
        /// </summary>
        IConnectionAdapter CreateChildAdapter(DataItemInfo item, DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Full reconfiguration of all mounted data sources.
        /// </summary>
        /// <param name="legacyOnly">
        /// <c>True</c> if the Data Service is unreachable and replication is not active
        /// so the system falls back to a legacy only reconfiguration
        /// </param>
        void Reconfigure(bool legacyOnly);

        /// <summary>
        /// Updates Data Service settings.
        /// </summary>
        void UpdateSettings(DataVaultServiceSettings settings);

        /// <summary>
        /// Gets the current unavailability settings of the data vault.
        /// </summary>
        UnavailabilitySchedule GetUnavailability(DataItemInfo info, DataVaultConnectionParameters connectionParameters);

        /// <summary>
        /// Sets how often ChromTalk should try contacting the remote Data Vault.
        /// </summary>
        void SetUnavailability(DataItemInfo info, DataVaultConnectionParameters connectionParameters,
            UnavailabilitySchedule unavailability);

        /// <summary>
        /// Gets how often ChromTalk should try contacting the remote Data Vault.
        /// </summary>
        /// <param name="dataSource">The Data Vault.</param>
        /// <param name="unavailability">The unavailability.</param>
        bool TryGetUnavailability(IDataSource dataSource, out UnavailabilitySchedule unavailability);

        /// <summary>
        /// Loads the version of the given item.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists",
            Justification = "Performance")]
        void LoadVersion(IDataItem item);

        /// <summary>
        /// Builds connection parameters for the named data vault on the given server; skipDiscovery
        /// skips looking it up.
        /// </summary>
        DataVaultConnectionParameters GetConnectionParameters(Guid serverId, Guid dataVaultId, string dataVaultName,
            bool skipDiscovery);
    }
}
