using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Used to control access to all configured data services hosted by the DataVault Server or Chromeleon Console
    /// executable.
    /// </summary>
    internal interface IDataVaultServerHostsController :
        IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// Gets the name of this host to be used when logging
        /// </summary>
        string HostName { get; }

        /// <summary>
        /// Provides a reference to the data service hosts
        /// </summary>
        List<IDataServiceHost> Hosts { get; }

        /// <summary>
        /// Gets the base address which the selected endpoint is using and where its host is listening.
        /// </summary>
        /// <returns>The base address the WCF backend is using.</returns>
        string GetBaseAddress();

        /// <summary>
        /// Gets the user level that governs access to the hosted data sources.
        /// </summary>
        DataSourceUserLevel GetDataSourceUserLevel();

        /// <summary>
        /// Opens the internal host's endpoints through the official endpoint protocol, even for
        /// in-process tools.
        /// </summary>
        void InitializeEndpoints(IDataServiceHost serverHost);

        /// <summary>
        /// Removes discovery entries of data vaults that no longer exist, so clients stop resolving
        /// them.
        /// </summary>
        void CleanUpNonExistingDataVaultsInDiscovery();

        /// <summary>
        /// Open and close one host without changing the rest of the hosts list.
        /// </summary>
        void CloseHost(IDataServiceHost host);

        void OpenHost(IDataServiceHost host);

        bool IsResponsibleForNonPublicDataVaultsOrLegacyDataSources();

        string GetInstanceId();

        void StartupRawFileServerHost();

        void ShutDownRawFileServerHost();

        /// <summary>
        /// Must be set before hosts close, since closing code reads the reason.
        /// </summary>
        void SetReasonForClosing(ReasonForClosing reasonForClosing);

        /// <summary>
        /// Returns one creator per supported service type, used to build the hosts.
        /// </summary>
        IDataServiceHostCreator[] GetDataServiceHostCreatorList();
    }
}
