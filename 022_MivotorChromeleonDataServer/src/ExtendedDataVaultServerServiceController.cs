using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Adds a trace event before forwarding each call to the wrapped controller. Configuration is
    /// the only thing it answers itself, with the instance it was given.
    /// </summary>
    internal class ExtendedDataVaultServerServiceController : IDataVaultServerController, IDataVaultServerServiceConfiguration, IDataVaultServerHostsExtensions, IDataVaultServerHostsDowntime, IDataVaultServerHostsPublisher
    {
        private readonly IDataVaultServerController m_DataVaultServerServiceController;
        private readonly DataVaultServiceConfiguration m_DataVaultServiceConfiguration;


        public ExtendedDataVaultServerServiceController(DataVaultServiceConfiguration dataVaultServiceConfiguration, IDataVaultServerController dataVaultServerServiceController)
        {
            m_DataVaultServiceConfiguration = dataVaultServiceConfiguration;
            m_DataVaultServerServiceController = dataVaultServerServiceController;
        }

        #region Implementation of IDataVaultServerHostsExtensions

        public string HostName
        {
            get
            {
                ExtendedServiceControllerEvents.Write.GetHostName(this.GetType().FullName);

                return m_DataVaultServerServiceController.HostName;
            }
        }

        /// <summary>
        /// Gets the configuration of the entire service.
        /// </summary>
        /// <returns>The read-out configuration.</returns>
        public DataVaultServiceConfiguration GetConfiguration()
        {
            ExtendedServiceControllerEvents.Write.GetConfiguration(GetType().FullName);

            // Returns the configuration given to the constructor, not the wrapped controller's
            // configuration, so later changes made through UpdateSettings do not show up here.
            return m_DataVaultServiceConfiguration;
        }

        /// <summary>
        /// Updates the service settings with input configuration.
        /// </summary>
        /// <param name="settings">The settings to update.</param>
        public void UpdateSettings(DataVaultServiceSettings settings)
        {
            // A null settings object is dropped silently and never forwarded.
            if (settings != null)
            {
                ExtendedServiceControllerEvents.Write.UpdateSettings(GetType().FullName, settings.ToString());

                m_DataVaultServerServiceController.UpdateSettings(settings);
            }
        }


        /// <summary>
        /// This method should only be used for unit test purpose. Reconfigure a Data Vault with given configuration.
        /// </summary>
        /// <param name="info">The information object of the data vault to reconfigure.</param>
        /// <param name="configuration">The data vault configuration to set.</param>
        public void ReconfigureDataVault(DataItemInfo info, DataVaultConfiguration configuration)
        {
            // Only the configuration is null-checked, so a null info with a non-null configuration
            // throws on info.ToString().
            if (configuration != null)
            {
                ExtendedServiceControllerEvents.Write.ReconfigureDataSource(GetType().FullName, info.ToString(), configuration.ToString());

                m_DataVaultServerServiceController.ReconfigureDataVault(info, configuration);
            }
        }


        public void Reconfigure()
        {
            ExtendedServiceControllerEvents.Write.Reconfigure(GetType().FullName);

            m_DataVaultServerServiceController.Reconfigure();
        }

        /// <summary>
        /// This method should only be used for unit test purpose. Mount a Data Vault.
        /// </summary>
        /// <param name="info">The information object of the Data Vault to mount.</param>
        /// <param name="configuration">The data vault configuration to mount.</param>
        public void MountDataVault(DataItemInfo info, DataVaultConfiguration configuration)
        {
            // Unlike reconfigure, a mount needs both arguments to be non-null. Otherwise the call
            // is skipped without an error.
            if ((configuration != null) && (info != null))
            {
                ExtendedServiceControllerEvents.Write.MountDataSource(GetType().FullName, info.ToString(), configuration.ToString());

                m_DataVaultServerServiceController.MountDataVault(info, configuration);
            }
        }

        /// <summary>
        /// This method should only be used for unit test purpose. Dismount an existing Data Vault.
        /// </summary>
        /// <param name="id">The Data Vault's ID.</param>
        public void DismountDataVault(Guid id)
        {
            ExtendedServiceControllerEvents.Write.UnmountDataSource(GetType().FullName, id);

            m_DataVaultServerServiceController.DismountDataVault(id);
        }

        /// <summary>
        /// Gets the message, why the Data Vault is unavailable.
        /// </summary>
        /// <param name="info">The information object of the data vault to read out the unavailability.</param>
        /// <returns>The unavailability object.</returns>
        public DataVaultUnavailability ReadUnavailability(DataItemInfo info)
        {
            // The null check only skips the trace. A null argument is still forwarded, so the
            // inner controller decides what happens with it. The same holds for the other
            // forwarding methods below.
            if (info != null)
            {
                ExtendedServiceControllerEvents.Write.ReadUnavailability(GetType().FullName, info.ToString());
            }

            return m_DataVaultServerServiceController.ReadUnavailability(info);
        }

        /// <summary>
        /// This method is only called by the data vault hosts.
        /// Internal use only!  Gets the message, why the Data Vault is unavailable.
        /// </summary>
        /// <param name="dataVaultId">The data vault id to read out the unavailability.</param>
        /// <returns>The unavailability object.</returns>
        public DataVaultUnavailability GetUnavailability(Guid dataVaultId)
        {
            ExtendedServiceControllerEvents.Write.GetUnavailability(GetType().FullName, dataVaultId);

            return m_DataVaultServerServiceController.GetUnavailability(dataVaultId);
        }

        /// <summary>
        /// Internal use only!  Sets the message, why the Data Vault is unavailable.
        /// </summary>
        /// <param name="unavailability">The unavailability object.</param>
        public void SetUnavailability(DataVaultUnavailability unavailability)
        {
            if (unavailability != null)
            {
                ExtendedServiceControllerEvents.Write.SetUnavailability(GetType().FullName, unavailability.ToString());
            }

            m_DataVaultServerServiceController.SetUnavailability(unavailability);
        }

        /// <summary>
        /// Internal use only! Refreshes Discovery publication of the given service host.
        /// </summary>
        /// <param name="host">The data service host to register in discovery.</param>
        /// <param name="forcePublishFromDatabase">Indicates if the hosts data will be taken from the database or from the instance</param>
        /// <returns>True on success, otherwise false.</returns>
        public bool RegisterInDiscovery(IDataServiceHost host, bool forcePublishFromDatabase)
        {
            if (host != null)
            {
                ExtendedServiceControllerEvents.Write.GetOnline(GetType().FullName, host.ToString(), forcePublishFromDatabase);
            }

            return m_DataVaultServerServiceController.RegisterInDiscovery(host, forcePublishFromDatabase);
        }

        /// <summary>
        /// Internal use only! Deregisters the given service host in Discovery.
        /// </summary>
        /// <param name="dataServiceHost">The data service host to deregister.</param>
        /// <returns>True on success, otherwise false.</returns>
        public bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost)
        {
            if (dataServiceHost != null)
            {
                ExtendedServiceControllerEvents.Write.GetOffline(GetType().FullName, dataServiceHost.ToString());
            }

            return m_DataVaultServerServiceController.DeregisterFromDiscovery(dataServiceHost);
        }

        /// <summary>
        /// Gets the base address of this service host. This is in sum with the service hosts name the full qualified endpoint to this service.
        /// </summary>
        /// <returns>Returns the full qualified string of the address.</returns>
        public string GetBaseAddress()
        {
            ExtendedServiceControllerEvents.Write.GetBaseAddress(GetType().FullName);

            return m_DataVaultServerServiceController.GetBaseAddress();
        }

        /// <summary>
        /// Get a copy of the hosts list.
        /// </summary>
        public List<IDataServiceHost> Hosts
        {
            get
            {
                ExtendedServiceControllerEvents.Write.GetHosts(GetType().FullName);

                // Returns whatever list the inner controller returns, with no extra copy made
                // here.
                return m_DataVaultServerServiceController.Hosts;
            }
        }

        /// <summary>
        /// Gets a collection of DataItemInfo objects representing all hosted data sources.
        /// </summary>
        public ICollection<DataItemInfo> DataSourceInfos
        {
            get
            {
                ExtendedServiceControllerEvents.Write.GetDataSourceInfos(GetType().FullName);

                return m_DataVaultServerServiceController.DataSourceInfos;
            }
        }

        /// <summary>
        /// Open all hosts current containing.
        /// </summary>
        public void OpenAllHosts(string[] args)
        {
            if (args != null)
            {
                // Null args are only left out of the trace and are still passed on.
                ExtendedServiceControllerEvents.Write.OpenAllHosts(GetType().FullName, string.Join(",", args));
            }

            m_DataVaultServerServiceController.OpenAllHosts(args);
        }

        /// <summary>
        /// Close all hosts containing.
        /// </summary>
        public void CloseAllHosts(ReasonForClosing reasonForClosing)
        {
            ExtendedServiceControllerEvents.Write.CloseAllHosts(GetType().FullName, reasonForClosing.ToString());

            m_DataVaultServerServiceController.CloseAllHosts(reasonForClosing);
        }

        #endregion
    }
}
