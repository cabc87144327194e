/*
 * Manages the lifetime of every service host that one data vault server process runs, and keeps
 * the shared data vault configuration in step with them. Opening builds server hosts first and
 * then one host per certificate version for each data vault this process is responsible for, gives
 * each one its endpoints, and opens them. If any step fails, everything opened so far is torn
 * down. Mount, dismount, reconfigure, settings and downtime calls load the configuration under a
 * named global mutex, change it, save it, and then open, close or re-publish the affected hosts.
 * Nearly all work runs under one monitor lock, which can be re-entered, so nested locked helpers
 * don't deadlock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Chromeleon.Data.RawFileServer.Server;
using Mivotor.Chromeleon.Data.Server.Properties;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Common.Utilities;
using log4net;
using DataVaultUnavailability = Mivotor.Chromeleon.Common.DataVaultUnavailability;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Handles all service hosts belonging to a certain data vault server instance (Data Access Service Process) by creating
    /// an instance of this class and calling the "OpenAllHosts" method.
    /// </summary>
    internal sealed class DataVaultServerController : IDataVaultServerController, IDataVaultServerServiceConfiguration, IDataVaultServerHostsExtensions, IDataVaultServerHostsDowntime,
                                                      IDataVaultServerHostsPublisher
    {
        /// <summary>
        /// Loads and saves the data vault service configuration. Loads always go through
        /// GetConfiguration, which uses the hosts controller's data source user level.
        /// </summary>
        private readonly Configuration.IDataVaultServiceConfigurationManager m_ConfigurationManager;
        /// <summary>
        /// Owns the real host operations (open, close, endpoints, discovery) and the Hosts list.
        /// This class decides when those operations run and in what order.
        /// </summary>
        private readonly IDataVaultServerHostsController m_DataVaultServerHostsController;
        /// <summary>
        /// Cache for the creator array, filled on first use by DataServiceHostCreatorList. A null
        /// result is not cached, so it is fetched again each time until one is returned.
        /// </summary>
        private IDataServiceHostCreator[] m_Creators;
        /// <summary>
        /// Monitor object behind SyncRoot. Every public member locks it, so mount, dismount,
        /// reconfigure and open/close calls on one instance run one at a time.
        /// </summary>
        private readonly object m_SyncRoot = new object();
        /// <summary>
        /// Three minutes, i.e. 180000 ms. This is the wait limit for the configuration mutex in the
        /// methods that change the configuration.
        /// </summary>
        private readonly int m_DefaultMutexScopeTimeoutInMilliseconds = (int) (TimeSpan.FromMinutes(3).TotalMilliseconds);
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof (DataVaultServerController)));

        /// <summary>
        /// Both dependencies are required. The debug log line already calls into the hosts
        /// controller through InstanceId, so the null checks must come before it.
        /// </summary>
        internal DataVaultServerController(Configuration.IDataVaultServiceConfigurationManager dataVaultServiceConfigurationManager,
                                           IDataVaultServerHostsController dataVaultServerHostsController)
        {
            if (dataVaultServiceConfigurationManager == null)
            {
                throw new ArgumentNullException("dataVaultServiceConfigurationManager");
            }
            if (dataVaultServerHostsController == null)
            {
                throw new ArgumentNullException("dataVaultServerHostsController");
            }
            m_ConfigurationManager = dataVaultServiceConfigurationManager;
            m_DataVaultServerHostsController = dataVaultServerHostsController;

            Log.DebugFormat("[{0}] DataVaultServerController", InstanceId);
        }

        #region IDataVaultServerController Members

        /// <inheritdoc/>
        public string HostName
        {
            // Delegates to the hosts controller under the lock. HostName also becomes the display
            // name of the server item built in CreateDataVaultServerServiceHostList.
            get
            {
                lock (SyncRoot)
                {
                    return m_DataVaultServerHostsController.HostName;
                }
            }
        }

        /// <inheritdoc/>
        public List<IDataServiceHost> Hosts
        {
            // Returns the hosts controller's list itself. This class adds and removes entries
            // through this property, for example in InitializeEndpointsAddToHostList and
            // InternalCloseAllHosts.
            get
            {
                lock (SyncRoot)
                {
                    return m_DataVaultServerHostsController.Hosts;
                }
            }
        }

        #endregion

        #region IDataVaultServerHostsController Members

        /// <inheritdoc/>
        public void OpenAllHosts(params string[] args)
        {
            // A caller passing the discovery domain-changed marker makes every host force
            // publication from the database. Null or other arguments open the hosts normally.
            bool fromDiscovery = args != null && args.Contains(DiscoveryLocation.DomainChanged);
            lock (SyncRoot)
            {
                // The raw file server host is started here (skip flag false), unlike in
                // Reconfigure.
                OpenAllDataVaultServerHosts(fromDiscovery, false);
            }
        }

        /// <inheritdoc/>
        public void CloseAllHosts(ReasonForClosing reason)
        {
            Log.DebugFormat("[{0}] CloseAllHosts Reason=\"{1}\"", InstanceId, reason);
            lock (SyncRoot)
            {
                // Closing with no hosts registered counts as a misuse and throws, whereas
                // InternalCloseAllHosts simply returns in that case.
                if (!HostsAreOpen)
                {
                    throw new InvalidOperationException(string.Format(ErrorMessages.HostsNotOpened, HostName));
                }
                // The closing reason is recorded and the raw file server host is shut down before
                // the data service hosts are closed and removed from Hosts.
                m_DataVaultServerHostsController.SetReasonForClosing(reason);
                m_DataVaultServerHostsController.ShutDownRawFileServerHost();
                InternalCloseAllHosts();
            }
        }

        /// <inheritdoc/>
        public DataVaultServiceConfiguration GetConfiguration()
        {
            lock (SyncRoot)
            {
                // Every call reloads the configuration from the manager, at the user level the
                // hosts controller reports, so callers always get a fresh copy to edit and save.
                var userLevel = m_DataVaultServerHostsController.GetDataSourceUserLevel();
                var configuration = ConfigurationManager.Load(userLevel);
                return configuration;
            }
        }

        /// <inheritdoc/>
        public bool RegisterInDiscovery(IDataServiceHost host, bool forcePublishFromDatabase)
        {
            // Returns the controller's success flag. UpdateSettings and SetUnavailability treat
            // false as a warning rather than an error.
            lock (SyncRoot)
            {
                return m_DataVaultServerHostsController.RegisterInDiscovery(host, forcePublishFromDatabase);
            }
        }

        /// <inheritdoc/>
        public string GetBaseAddress()
        {
            lock (SyncRoot)
            {
                return m_DataVaultServerHostsController.GetBaseAddress();
            }
        }

        /// <inheritdoc/>
        public bool DeregisterFromDiscovery(IDataServiceHost dataServiceHost)
        {
            lock (SyncRoot)
            {
                return m_DataVaultServerHostsController.DeregisterFromDiscovery(dataServiceHost);
            }
        }

        #endregion

        #region IDataVaultServerServiceConfiguration Members

        /// <inheritdoc/>
        public void MountDataVault(DataItemInfo info, DataVaultConfiguration configuration)
        {
            // Computed before the lock. It is only used when this process is not responsible for
            // non-public or legacy sources, where unit-test vaults may not be mounted.
            var isUnitTestDataVault = ConfigurationFilter.IsUnitTestDataVault(configuration);
            // Legacy data vaults can't be mounted at run time. This is checked by adapter name
            // before any lock or mutex is taken.
            if (configuration.ConnectionParameters.ConnectionAdapter == "Chromeleon6Legacy")
            {
                throw new ArgumentException(ErrorMessages.CannotMountOrUnmountLegacyDataVault);
            }

            lock (SyncRoot)
            {
                // A process that is responsible for non-public or legacy sources skips this check
                // and may mount unit-test vaults.
                if (!m_DataVaultServerHostsController.IsResponsibleForNonPublicDataVaultsOrLegacyDataSources())
                {
                    if (isUnitTestDataVault)
                    {
                        throw new InvalidOperationException();
                    }
                }

                // The named mutex is held from the configuration load until the save, so other
                // users of the same mutex name can't change the configuration in between.
                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", m_DefaultMutexScopeTimeoutInMilliseconds))
                {
                    var configurationToUpdate = GetConfiguration();

                    // Both the id and the name must be new. The name comparison ignores case, so
                    // mounting "Vault1" fails when "VAULT1" already exists.
                    if (configurationToUpdate.DataVaultConfigurations.Any(dv => dv.Id == info.Id))
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.DataSourceIdAlreadyMounted, info.Id));
                    }
                    if (configurationToUpdate.DataVaultConfigurations.Any(dv => String.Equals(dv.Name, info.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.DataSourceNameAlreadyMounted, info.Name));
                    }

                    // At most one controller vault may exist. A second Chromeleon 7 vault marked
                    // as controller is rejected with a bare InvalidOperationException.
                    var chromeleon7ConnectionParameters = configuration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
                    if ((chromeleon7ConnectionParameters != null) && chromeleon7ConnectionParameters.IsControllerVault)
                    {
                        if (configurationToUpdate.DataVaultConfigurations.Any(dv => (dv.ConnectionParameters is Chromeleon7DataVaultConnectionParameters)
                                                                                    && ((Chromeleon7DataVaultConnectionParameters)dv.ConnectionParameters).IsControllerVault))
                        {
                            throw new InvalidOperationException();
                        }
                    }

                    // Relative ids already used by the open hosts are reserved up front, so the
                    // hosts built for the new vault get ids that don't collide with them.
                    var existingReservedRelativeIds = GetExistingReservedRelativeIds(m_DataVaultServerHostsController.Hosts);
                    // The adapter decides the host kind: a Chromeleon 7 database vault gets one
                    // host per creator, and any adapter other than the two known ones throws
                    // NotSupportedException.
                    var hostList = CreateDataVaultServiceHostList(info, configuration, existingReservedRelativeIds);
                    // If OpenHost fails with an inner DuplicatePublicationException, the exception
                    // is swallowed for that host and the remaining hosts are still opened. Any
                    // other exception propagates, so the remaining hosts are not opened and the
                    // configuration is not saved.
                    try
                    {
                        foreach (var host in hostList)
                        {
                            // A newly mounted vault is always published from the database. Each
                            // host is given its endpoints and added to Hosts before it is opened.
                            host.ForcePublishFromDb = true;
                            InitializeEndpointsAddToHostList(host);
                            try
                            {
                                m_DataVaultServerHostsController.OpenHost(host);
                            }
                            catch (Exception openEx)
                            {
                                if (!(openEx.InnerException is DuplicatePublicationException))
                                {
                                    throw;
                                }
                            }
                        }

                        // The configuration is saved only after every new host has been handled,
                        // and at the user level of the mounted vault's own connection parameters.
                        configurationToUpdate.DataVaultConfigurations.Add(configuration);
                        ConfigurationManager.Save(configurationToUpdate, configuration.ConnectionParameters.UserLevel);
                    }
                    catch (Exception MyEx)
                    {
                        if (!(MyEx.InnerException is DuplicatePublicationException))
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void DismountDataVault(Guid id)
        {
            // Order matters here: the configuration entry is removed and saved under the mutex
            // first, and only after the mutex is released are the hosts closed.
            lock (SyncRoot)
            {
                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", m_DefaultMutexScopeTimeoutInMilliseconds))
                {
                    var config = GetConfiguration();
                    // An unknown id is rejected before anything changes. So is a legacy adapter,
                    // because legacy vaults can't be removed this way.
                    var dataVaultConfiguration = config.DataVaultConfigurations.FirstOrDefault(dv => dv.Id == id);
                    if (dataVaultConfiguration == null)
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotRemoveDataSourceConfiguration, id));
                    }
                    if (dataVaultConfiguration.ConnectionParameters.ConnectionAdapter == "Chromeleon6Legacy")
                    {
                        throw new InvalidOperationException(ErrorMessages.CannotMountOrUnmountLegacyDataVault);
                    }

                    // The entry is saved back at the removed vault's own user level, not at the
                    // process's data source user level.
                    var userLevel = dataVaultConfiguration.ConnectionParameters.UserLevel;
                    config.DataVaultConfigurations.Remove(dataVaultConfiguration);
                    ConfigurationManager.Save(config, userLevel);
                }

                // If no host of this vault is open, an ArgumentException follows even though the
                // configuration change has already been saved.
                var hostsToClose = GetAllDataVaultServiceHostsOfId(id);
                if (hostsToClose.Count == 0)
                {
                    // not found
                    throw new ArgumentException();
                }

                // retrieve name before closing the Dataservicehost instances
                var name = hostsToClose.First().DataItemInfo.Name;

                // For each host of the vault: the host is closed, its discovery publication is
                // withdrawn when it has a publisher, and it is removed from Hosts.
                foreach (var host in hostsToClose)
                {
                    m_DataVaultServerHostsController.CloseHost(host);
                    if (host.GetPublisher() != null)
                    {
                        host.Unpublish();
                    }
                    Hosts.Remove(host);
                }

                // The raw file server module is notified with the vault's name and false. The name
                // was read from the first host before any host was closed.
                RawFileServerCoreModule.Instance.InstallDatasource(new InstallDatasourceCommand(name, false));
            }
        }

        /// <summary>
        /// Replaces a mounted vault's configuration entry with a new one, then rebuilds its hosts:
        /// the old ones are closed and new ones are built and opened from the new configuration.
        /// </summary>
        public void ReconfigureDataVault(DataItemInfo info, DataVaultConfiguration newConfiguration)
        {
            if (info == null) throw new ArgumentNullException("info");
            if (newConfiguration == null) throw new ArgumentNullException("newConfiguration");

            if (newConfiguration.ConnectionParameters.ConnectionAdapter == "Chromeleon6Legacy")
            {
                throw new ArgumentException(ErrorMessages.CannotChangeConnParamLegacyDataVault);
            }
            // Only applies when this process is not responsible for non-public or legacy sources.
            // In that case unit-test legacy data sources are refused.
            var isUnitTestLegacyDataSource = ConfigurationFilter.IsUnitTestLegacyDataSource(newConfiguration);

            lock (SyncRoot)
            {
                if (!m_DataVaultServerHostsController.IsResponsibleForNonPublicDataVaultsOrLegacyDataSources())
                {
                    if (isUnitTestLegacyDataSource)
                    {
                        throw new InvalidOperationException();
                    }
                }

                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", m_DefaultMutexScopeTimeoutInMilliseconds))
                {
                    var configurationToUpdate = GetConfiguration();

                    // The vault must already be mounted. Its old entry is kept until the
                    // controller-vault and user-level checks pass.
                    var updatedConfiguration =
                        configurationToUpdate.DataVaultConfigurations.FirstOrDefault(dv => dv.Id == info.Id);
                    if (updatedConfiguration == null)
                    {
                        throw new InvalidOperationException();
                    }

                    var newChromeleon7ConnectionParameters = newConfiguration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
                    if ((newChromeleon7ConnectionParameters != null) && newChromeleon7ConnectionParameters.IsControllerVault)
                    {
                        // The controller-vault uniqueness check leaves out the vault being
                        // reconfigured, so a vault that is already the controller can keep that
                        // flag.
                        if (configurationToUpdate.DataVaultConfigurations.Any(
                            dv =>
                            dv.Id != info.Id && (dv.ConnectionParameters is Chromeleon7DataVaultConnectionParameters) &&
                            ((Chromeleon7DataVaultConnectionParameters) dv.ConnectionParameters).IsControllerVault))
                        {
                            throw new InvalidOperationException();
                        }
                    }

                    //Reconfigure is intended solely to apply the change from being controller to not being controller or vise versa.
                    //It is currently not supported to change the user level of the data vault.
                    var userLevelDifferent = updatedConfiguration.ConnectionParameters.UserLevel !=
                                             newConfiguration.ConnectionParameters.UserLevel;
                    if (userLevelDifferent)
                        throw new InvalidOperationException();


                    // The old entry is removed and the new one added, so the vault appears once in
                    // the saved configuration. The save uses the process's data source user level.
                    configurationToUpdate.DataVaultConfigurations.Remove(updatedConfiguration);
                    configurationToUpdate.DataVaultConfigurations.Add(newConfiguration);

                    ConfigurationManager.Save(configurationToUpdate, m_DataVaultServerHostsController.GetDataSourceUserLevel());

                    var dataVaultInfoId = info.Id;
                    // Hosts are looked up only after the save. If none is open, an exception
                    // follows even though the new configuration has already been written.
                    var allDataVaultServiceHostsOfId = GetAllDataVaultServiceHostsOfId(dataVaultInfoId);
                    if (allDataVaultServiceHostsOfId.Count == 0)
                    {
                        throw new InvalidOperationException();
                    }

                    // The old hosts are removed from Hosts before the reserved ids are collected,
                    // so their relative ids are free for the new hosts.
                    foreach (var host in allDataVaultServiceHostsOfId)
                    {
                        m_DataVaultServerHostsController.CloseHost(host);
                        Hosts.Remove(host);
                    }

                    var existingReservedRelativeIds = GetExistingReservedRelativeIds(m_DataVaultServerHostsController.Hosts);
                    var hostList = CreateDataVaultServiceHostList(info, newConfiguration, existingReservedRelativeIds);

                    // Unlike MountDataVault, these hosts keep their default ForcePublishFromDb,
                    // and any OpenHost exception, including a duplicate publication, propagates.
                    foreach (var host in hostList)
                    {
                        InitializeEndpointsAddToHostList(host);
                        m_DataVaultServerHostsController.OpenHost(host);
                    }
                }
            }
        }

        /// <summary>
        /// Closes and reopens every host to pick up a changed configuration. The raw file server
        /// host is left alone because the skip flag is true, and the database-publish flag is
        /// false.
        /// </summary>
        public void Reconfigure()
        {
            lock (SyncRoot)
            {
                InternalCloseAllHosts();
                OpenAllDataVaultServerHosts(false, true);
            }
        }

        /// <summary>
        /// Saves the load-balancing flag and then re-publishes the server item to discovery, so the
        /// new setting reaches it.
        /// </summary>
        public void UpdateSettings(DataVaultServiceSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            lock (SyncRoot)
            {
                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", m_DefaultMutexScopeTimeoutInMilliseconds))
                {
                    var config = GetConfiguration();
                    config.LoadBalancingEnabled = settings.LoadBalancingEnabled;
                    ConfigurationManager.Save(config, m_DataVaultServerHostsController.GetDataSourceUserLevel());

                    // A DataVaultServerServiceHost is preferred and a DataServerServiceHost is the
                    // fallback. If neither is in Hosts, the method throws after the configuration
                    // has already been saved.
                    var host = Hosts.FirstOrDefault(host1 => host1 is DataVaultServerServiceHost) ?? Hosts.FirstOrDefault(host1 => host1 is DataServerServiceHost);
                    if (host == null)
                    {
                        throw new InvalidOperationException("There was no service host for the current data vault server available.");
                    }

                    // The server host's item id is used to choose the host that is registered
                    // again with discovery.
                    var dataServiceHostToUpdateDiscovery = GetDataServiceHostToUpdateDiscovery(host.DataItemInfo.Id);

                    //The Discoveryservice is restarted everytime the LoadBalanceService config got changed since its part of the ServerItemSettings
                    //this causes the registration to fail until the discoveryservice is available again. To prevent any unnecessary errors, the registration
                    //might fail here, but assuming the service will be restarted the new config will be published again
                    if (m_DataVaultServerHostsController.RegisterInDiscovery(dataServiceHostToUpdateDiscovery, false) == false)
                    {
                        Log.Warn($"Loadbalancing settings have not been published. - Latest data vault configuration settings of [{dataServiceHostToUpdateDiscovery}] have not been published by {InstanceId}.");
                    }
                }
            }
        }

        /// <summary>
        /// Stores or clears the downtime schedule of one data vault and re-publishes that vault's
        /// host so discovery sees the change.
        /// </summary>
        public void SetUnavailability(Interfaces.Configuration.DataVaultUnavailability unavailability)
        {
            if (unavailability == null)
                throw new ArgumentNullException("unavailability");

            lock (SyncRoot)
            {
                // This is the reverse of the mount check: a process responsible for non-public or
                // legacy sources may not set unavailability at all.
                if (IsResponsibleForNonPublicDataVaultsOrLegacyDataSources)
                {
                    throw new InvalidOperationException();
                }

                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", m_DefaultMutexScopeTimeoutInMilliseconds))
                {
                    var configuration = GetConfiguration();
                    // The vault must be mounted and must not be a controller vault.
                    // AssertUnavailabilityIsSupported throws for controller vaults.
                    var dataVault = configuration.DataVaultConfigurations.FirstOrDefault(dv => dv.Id == unavailability.Id);
                    if (dataVault == null)
                    {
                        throw new InvalidOperationException();
                    }

                    AssertUnavailabilityIsSupported(dataVault);

                    // Any earlier entry for this id is removed first, so there is at most one
                    // entry per vault. A null schedule therefore just removes the downtime.
                    var existingUnavailability = configuration.DataVaultUnavailabilitySettings.FirstOrDefault(u => u.Id == unavailability.Id);
                    if (existingUnavailability != null)
                    {
                        configuration.DataVaultUnavailabilitySettings.Remove(existingUnavailability);
                    }
                    if (unavailability.Schedule != null)
                    {
                        configuration.DataVaultUnavailabilitySettings.Add(unavailability);
                    }

                    // Saved at the user level of the vault's own connection parameters. Afterwards
                    // discovery is updated through the host picked by
                    // GetDataServiceHostToUpdateDiscovery.
                    ConfigurationManager.Save(configuration, dataVault.ConnectionParameters.UserLevel);
                    var dataServiceHostToUpdateDiscovery = GetDataServiceHostToUpdateDiscovery(unavailability.Id);
                    if (dataServiceHostToUpdateDiscovery == null)
                    {
                        throw new InvalidOperationException();
                    }

                    //The Discoveryservice is restarted everytime the LoadBalanceService config got changed since its part of the ServerItemSettings
                    //this causes the registration to fail until the discoveryservice is available again. To prevent any unnecessary errors, the registration
                    //might fail here, but assuming the service will be restarted the new config will be published again
                    if (m_DataVaultServerHostsController.RegisterInDiscovery(dataServiceHostToUpdateDiscovery, forcePublishFromDatabase: false) == false)
                    {
                        Log.Warn($"Downtime settings have not been published. Latest data vault configuration settings of [{dataServiceHostToUpdateDiscovery}] have not been published by {InstanceId}.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored entry for the vault, or null when there is none. Unlike
        /// GetUnavailability, it neither checks that the vault is mounted nor rejects controller
        /// vaults.
        /// </summary>
        public Interfaces.Configuration.DataVaultUnavailability ReadUnavailability(DataItemInfo info)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            lock (SyncRoot)
            {
                // 60 * 3 * 1000 = 180000 ms, the same three minutes as the instance default.
                const int mutexTimeout = 60 * 3 * 1000;
                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", mutexTimeout))
                {
                    var config = GetConfiguration();

                    return config.DataVaultUnavailabilitySettings.FirstOrDefault(u => u.Id == info.Id);
                }
            }
        }

        /// <summary>
        /// Returns the stored entry or a new unsaved entry with an empty schedule. The vault must
        /// be mounted and must not be a controller vault.
        /// </summary>
        public Interfaces.Configuration.DataVaultUnavailability GetUnavailability(Guid dataVaultId)
        {
            lock (SyncRoot)
            {
                const int mutexTimeout = 60 * 3 * 1000;
                using (new MutexScope("Global\\Mivotor.Chromeleon.DataServiceConfigurationMutex", mutexTimeout))
                {
                    var configuration = GetConfiguration();

                    var dataVault = configuration.DataVaultConfigurations.FirstOrDefault(dv => dv.Id == dataVaultId);
                    if (dataVault == null)
                    {
                        throw new InvalidOperationException();
                    }
                    AssertUnavailabilityIsSupported(dataVault);

                    // The default entry exists only for the caller and is not added to the
                    // configuration or saved.
                    var result = configuration.DataVaultUnavailabilitySettings.FirstOrDefault(u => u.Id == dataVaultId);
                    if (result == null)
                    {
                        result = new Interfaces.Configuration.DataVaultUnavailability
                        {
                            Id = dataVaultId,
                            // DCmd 12215: Just the system administrator shall schedule a download time only within an editable time range
                            // The idea is that instead of passing null we pass an "empty" schedule. However we don't set an EditableTimeRange
                            // here, because otherwise we would create a new object every time the client settings page is opened, planning
                            // for a download would be allowed for all data vaults and this info cannot be saved because the config filter
                            // would filter out these new objects.
                            Schedule = DataVaultUnavailability.UnavailabilitySchedule.CreateEmptySchedule()
                        };
                    }

                    return result;
                }
            }
        }

        #endregion

        private static log4net.ILog Log => s_Log;

        /// <summary>
        /// Asks the hosts controller on every access. The value is used only as a prefix in log
        /// messages.
        /// </summary>
        private string InstanceId
        {
            get
            {
                lock (SyncRoot)
                {
                    var instanceId = m_DataVaultServerHostsController.GetInstanceId();
                    return instanceId;
                }
            }
        }

        #region Properties

        private Configuration.IDataVaultServiceConfigurationManager ConfigurationManager
        {
            get
            {
                lock (SyncRoot)
                {
                    return m_ConfigurationManager;
                }
            }
        }

        /// <summary>
        /// Wraps the controller's call under the lock. OpenAllDataVaultServerHosts and
        /// SetUnavailability use it to decide which kinds of vault this process serves.
        /// </summary>
        private bool IsResponsibleForNonPublicDataVaultsOrLegacyDataSources
        {
            get
            {
                lock (SyncRoot)
                {
                    var isResponsibleForNonPublicDataVaultsOrLegacyDataSources =
                        m_DataVaultServerHostsController.IsResponsibleForNonPublicDataVaultsOrLegacyDataSources();
                    return isResponsibleForNonPublicDataVaultsOrLegacyDataSources;
                }
            }
        }

        /// <summary>
        /// True as soon as Hosts has any entry, whether or not those hosts have actually been
        /// opened.
        /// </summary>
        private bool HostsAreOpen
        {
            get
            {
                lock (SyncRoot)
                {
                    var hostsAreOpen = Hosts.Count > 0;
                    return hostsAreOpen;
                }
            }
        }

        /// <summary>
        /// Lazily fetched creators, each of which builds one kind of host per vault. When the
        /// controller returns null, callers fall back to building a single default host themselves.
        /// </summary>
        private IDataServiceHostCreator[] DataServiceHostCreatorList
        {
            get
            {
                // The cached array is returned without taking the lock. Only the first fetch is
                // timed and logged.
                if (m_Creators != null)
                    return m_Creators;

                Stopwatch stopWatch;
                lock (SyncRoot)
                {
                    stopWatch = new Stopwatch();
                    stopWatch.Start();
                    m_Creators = m_DataVaultServerHostsController.GetDataServiceHostCreatorList();
                    stopWatch.Stop();
                    Log.DebugFormat("GetDataServiceHostCreatorList - took {0} seconds.", stopWatch.Elapsed.TotalSeconds);
                }
                return m_Creators;
            }
        }

        #endregion

        #region IDataVaultServerController

        /// <summary>
        /// Exposes one DataItemInfo per data vault, even though each vault has several hosts.
        /// </summary>
        ICollection<DataItemInfo> IDataVaultServerController.DataSourceInfos
        {
            get
            {
                lock (SyncRoot)
                {
                    //Every data vault consists of four wcf endpoints since the support of Utc and IBasic7ExService.
                    //The 2 UTC endpoints are per certificate, hence we need to distinct on data items (ids of data vaults)
                    var ids = new Dictionary<Guid, DataItemInfo>();
                    // Only data vault hosts count. The first host seen for an id supplies the
                    // info, and later hosts with the same id are skipped.
                    foreach (var item in Hosts)
                    {
                        if (item is IDataVaultServiceHost && !ids.ContainsKey(item.DataItemInfo.Id))
                        {
                            ids.Add(item.DataItemInfo.Id, item.DataItemInfo as DataItemInfo);
                        }
                    }
                    return new List<DataItemInfo>(ids.Values);
                }
            }
        }

        #endregion

        private object SyncRoot => m_SyncRoot;

        /// <summary>
        /// Collects the relative ids already used by hosts so new hosts avoid them. Hosts whose
        /// info is not a DataItemInfo are ignored.
        /// </summary>
        private static IList<int> GetExistingReservedRelativeIds(System.Collections.Generic.IReadOnlyList<IDataServiceHost> dataServiceHosts)
        {
            IDictionary<Guid, int> idRelativeIdDictionary = new Dictionary<Guid, int>();
            // One relative id is kept per item id, taken from the first host seen. Other relative
            // ids of the same vault from later creators are not included.
            foreach (var dataServiceHost in dataServiceHosts)
            {
                var dataItemInfo = dataServiceHost.DataItemInfo as DataItemInfo;
                if (dataItemInfo != null && !idRelativeIdDictionary.ContainsKey(dataItemInfo.Id))
                {
                    idRelativeIdDictionary.Add(dataItemInfo.Id, dataItemInfo.RelativeId);
                }
            }
            // Returned as a new list, because the callers add to it while reserving further ids.
            var idList = idRelativeIdDictionary.Values.ToList();
            return idList;
        }

        /// <summary>
        /// Throws for Chromeleon 7 controller vaults, which have no downtime schedule. Any other
        /// connection parameters pass.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private static void AssertUnavailabilityIsSupported(DataVaultConfiguration configuration)
        {
            var controllerConfiguration = configuration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
            if ((controllerConfiguration != null) && controllerConfiguration.IsControllerVault)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Builds all hosts, gives them endpoints, opens them, optionally starts the raw file
        /// server host, and cleans discovery of vaults that no longer exist. Any failure closes
        /// every host and rethrows.
        /// </summary>
        private void OpenAllDataVaultServerHosts(bool forcePublishFromDb, bool skipRawFileServerHost)
        {
            Log.DebugFormat("[{0}] OpenAllHosts", InstanceId);

            lock (SyncRoot)
            {
                // Opening twice is refused. Reconfigure calls InternalCloseAllHosts first to empty
                // Hosts.
                if (HostsAreOpen)
                {
                    throw new InvalidOperationException(ErrorMessages.HostsAlreadyOpened);
                }

                // The host objects are built from a freshly loaded configuration: server hosts
                // come first, then the data vault hosts this process is responsible for.
                var dataSourceServiceHosts = CreateDataServiceHostList(IsResponsibleForNonPublicDataVaultsOrLegacyDataSources);
                // The closing reason is reset before any host opens, so a reason left over from an
                // earlier close doesn't carry into the new run.
                m_DataVaultServerHostsController.SetReasonForClosing(ReasonForClosing.None);
                try
                {
                    // initialize endpoints
                    foreach (var item in dataSourceServiceHosts)
                    {
                        // Every host gets the caller's publish flag and is added to Hosts by
                        // InitializeEndpointsAddToHostList. Hosts therefore lists the new hosts in
                        // the order they were built.
                        item.ForcePublishFromDb = forcePublishFromDb;
                        InitializeEndpointsAddToHostList(item);
                    }

                    // The log level depends on the count. Two or more hosts means at least one
                    // vault host besides the server host. Exactly one host is only logged as a
                    // warning when this process serves regular vaults. No hosts is logged as an
                    // error.
                    if (Hosts.Count >= 1)
                    {
                        if (Hosts.Count >= 2)
                        {
                            Log.Info($"{InstanceId}: There is at least one local data vault service host.");
                        }
                        else
                        {
                            if (!m_DataVaultServerHostsController.IsResponsibleForNonPublicDataVaultsOrLegacyDataSources())
                            {
                                Log.Warn($"{InstanceId}: There is no data vault service host.");
                            }
                        }
                    }
                    else
                    {
                        Log.Error($"{InstanceId}:There are no service hosts at all.");
                    }

                    var stopWatch = new Stopwatch();
                    stopWatch.Start();
                    // Hosts are opened in list order, with the index logged as the host's number.
                    // A duplicate-publication inner exception is tolerated for that host, and any
                    // other exception goes to the rollback below.
                    for (var i = 0; i < Hosts.Count; i++)
                    {
                        var host = Hosts[i];
                        try
                        {
                            m_DataVaultServerHostsController.OpenHost(host);
                            if (host.DataItemInfo != null)
                            {
                                Log.Debug($"{InstanceId} Is opeing host - Name: '{host.DataItemInfo.Name}' ID: '{host.DataItemInfo.Id}' as number: '{i}'");
                            }
                        }
                        catch (Exception MyEx)
                        {
                            if (!(MyEx.InnerException is DuplicatePublicationException))
                            {
                                throw;
                            }
                        }
                    }
                    stopWatch.Stop();
                    Log.DebugFormat("Opening all wcf hosts - took {0} seconds.", stopWatch.Elapsed.TotalSeconds);

                    // Reconfigure passes true here, so the raw file server host stays as it was.
                    // Only the first open starts it.
                    if (!skipRawFileServerHost)
                    {
                        stopWatch.Reset();
                        stopWatch.Start();
                        m_DataVaultServerHostsController.StartupRawFileServerHost();
                        stopWatch.Stop();
                        Log.WarnFormat("Opening rawfile server wcf host - took {0} seconds.", stopWatch.Elapsed.TotalSeconds);
                    }

                    stopWatch.Reset();
                    stopWatch.Start();
                    // Runs after all hosts are open, so discovery entries for vaults that no
                    // longer exist are removed.
                    m_DataVaultServerHostsController.CleanUpNonExistingDataVaultsInDiscovery();
                    stopWatch.Stop();
                    Log.DebugFormat("CleanUpNonExistingDataVaultsInDiscovery - took {0} seconds.", stopWatch.Elapsed.TotalSeconds);

                    // Hosts can only be empty here if nothing was built. That case throws, and the
                    // catch below then logs it.
                    if (HostsAreOpen)
                    {
                        Log.Info($"{InstanceId} Service Hosts successfully started.");
                    }
                    else
                    {
                        throw new InvalidOperationException("There is no service host started at all.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("exception in OpenAllHosts", ex);
                    // Rollback walks backwards so that RemoveAt doesn't shift entries not yet
                    // visited. Faulted hosts are aborted, open hosts are closed, and each host is
                    // removed even if shutting it down throws.
                    for (var i = Hosts.Count - 1; i >= 0; i--)
                    {
                        var host = Hosts[i];
                        try
                        {
                            if (host.State == System.ServiceModel.CommunicationState.Faulted)
                            {
                                host.Abort();
                            }
                            else if (host.State != System.ServiceModel.CommunicationState.Closed)
                            {
                                host.Close();
                            }
                        }
                        catch (Exception shutDownException)
                        {
                            Log.Error($"Data Vault Server [{InstanceId}] - Emergency shutdown failure.", shutDownException);
                        }
                        Hosts.RemoveAt(i);
                    }
                    // The original exception is rethrown after cleanup, and Hosts is empty by
                    // then.
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the configuration once and builds the server hosts and the vault hosts from it.
        /// </summary>
        private IEnumerable<IDataServiceHost> CreateDataServiceHostList(bool isResponsableForNonPublicDataVaultsOrLegacyDataSources)
        {
            lock (SyncRoot)
            {
                var configuration = GetDataVaultServerServiceConfiguration();
                var dataVaultServerServiceHostList = CreateDataVaultServerServiceHostList(configuration);
                var dataVaultServiceHostList = CreateDataVaultServiceHostList(configuration, isResponsableForNonPublicDataVaultsOrLegacyDataSources);

                // The loaded configuration's vault list is cleared only after both host lists have
                // been built from it.
                configuration.DataVaultConfigurations.Clear();

                // Server hosts go first and vault hosts second. OpenAllDataVaultServerHosts relies
                // on that order when it counts hosts. A null sub-list is skipped.
                var dataVaultServerHostList = new List<IDataServiceHost>();
                if (dataVaultServerServiceHostList != null)
                {
                    dataVaultServerHostList.AddMany(dataVaultServerServiceHostList);
                }
                if (dataVaultServiceHostList != null)
                {
                    dataVaultServerHostList.AddMany(dataVaultServiceHostList.ToArray());
                }
                return dataVaultServerHostList;
            }
        }

        /// <summary>
        /// Takes the vault list and the server id from the configuration. Any failure is logged and
        /// rethrown.
        /// </summary>
        private IList<IDataServiceHost> CreateDataVaultServiceHostList(DataVaultServiceConfiguration dataVaultServerServiceConfiguration, bool isResponsibleForNonPublicDataVaultsOrLegacyDataSources)
        {
            try
            {
                var dataVaultConfigurations = dataVaultServerServiceConfiguration.DataVaultConfigurations;
                var serverId = dataVaultServerServiceConfiguration.Id;
                return CreateDataVaultServiceHostList(dataVaultConfigurations, isResponsibleForNonPublicDataVaultsOrLegacyDataSources, serverId);
            }
            catch (Exception ex)
            {
                Log.Error("Error creating list of Data Vault Service Host instances", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds hosts for the vaults this process is responsible for. It checks names, assigns
        /// relative ids, and compares the number of hosts made with the number expected.
        /// </summary>
        private IList<IDataServiceHost> CreateDataVaultServiceHostList(IList<DataVaultConfiguration> dataVaultConfigurations, bool isResponsibleForNonPublicDataVaultsOrLegacyDataSources, Guid serverId)
        {
            var hostList = new List<IDataServiceHost>();
            var reservedIds = new List<int>();

            // Counts the vaults this process accepted. Further down it is turned into the expected
            // number of hosts.
            int overAllCtr = 0;
            foreach (var configuration in dataVaultConfigurations)
            {
                // Unit-test vaults and unit-test legacy sources are grouped with legacy sources,
                // so they are hosted only by the process responsible for non-public or legacy
                // sources.
                var isLegacyDs = ConfigurationFilter.IsLegacyDataSource(configuration) ||
                                    ConfigurationFilter.IsUnitTestDataVault(configuration) ||
                                    ConfigurationFilter.IsUnitTestLegacyDataSource(configuration);

                var id = configuration.Id;
                var connectionAdapter = configuration.ConnectionParameters.ConnectionAdapter;
                // A relative id is reserved for every configuration, including ones skipped below,
                // so later configurations can't receive that id.
                var relativeDataVaultId = CreateRelativeDataVaultId(id, reservedIds, connectionAdapter);

                // Keeps a vault only when its legacy status matches this process's responsibility.
                // Regular vaults go to one kind of process and legacy or unit-test vaults to the
                // other.
                if (isResponsibleForNonPublicDataVaultsOrLegacyDataSources == isLegacyDs)
                {
                    overAllCtr++;
                    // A name with characters not allowed in file names, or one that fails
                    // ValidateItemName, throws, and that stops the build for every vault.
                    var invalidFileNameChars = Path.GetInvalidFileNameChars();
                    if (configuration.Name.IndexOfAny(invalidFileNameChars) != -1)
                        throw new ArgumentException(Common.Properties.Resources.NameContainsInvalidCharacters);

                    var datanameCheckResult = DataItemArgumentTester.ValidateItemName(configuration.Name, false);

                    if (!datanameCheckResult.Successful)
                        throw new ArgumentException(datanameCheckResult.Message);

                    // The vault's id is used for both id arguments, the server's id becomes
                    // ParentId, and the relative id computed above is kept only if no creator
                    // replaces it.
                    var info = new DataItemInfo(id, id, ItemTypeId.DataVault, configuration.Name)
                    {
                        RelativeId = relativeDataVaultId,
                        ParentId = serverId,
                    };

                    // When creators exist, each one replaces info.RelativeId with a freshly
                    // reserved id before it builds its host.
                    var dataServiceHostList = CreateDataVaultServiceHostList(info, configuration, reservedIds);
                    hostList.AddMany(dataServiceHostList);
                }
            }
            // When the host count equals the configuration count, the list is returned without the
            // expected-count check.
            if (hostList.Count == dataVaultConfigurations.Count)
            {
                return hostList;
            }
            // Regular vaults are expected to have one host per certificate version. With 3 vaults
            // and 2 versions, 6 hosts are expected. Legacy hosting expects one host per vault.
            // The versions themselves: the enum's other members are further names for them and their union.
            int noOfIdentities = new[] { TransportSecurityCertificateVersion.V1, TransportSecurityCertificateVersion.V2 }.Length;
            // Legacy processes expect one host per accepted vault. Regular processes expect two
            // per vault, one for each certificate version in the array.
            overAllCtr = isResponsibleForNonPublicDataVaultsOrLegacyDataSources ? overAllCtr : overAllCtr * noOfIdentities;

            // Only a surplus of hosts is logged. Fewer hosts than expected passes silently.
            if (overAllCtr < hostList.Count)
            {
                s_Log.Warn($"Created number Service Hosts is higher than the expected numnber of hosts to be started. Number of created hosts:{hostList.Count} Number of hosts that should be started:{overAllCtr}");
            }
            return hostList;
        }

        /// <summary>
        /// Gives the host its endpoints and then adds it to Hosts, so a host whose endpoint setup
        /// throws is never listed. A null host is ignored.
        /// </summary>
        private void InitializeEndpointsAddToHostList(IDataServiceHost dataSourceHost)
        {
            lock (SyncRoot)
            {
                if (dataSourceHost == null)
                    return;

                var stopWatch = new Stopwatch();
                stopWatch.Start();
                m_DataVaultServerHostsController.InitializeEndpoints(dataSourceHost);
                Hosts.Add(dataSourceHost);
                stopWatch.Stop();
                Log.DebugFormat("InitializeEndpointsAddToHostList of {1} -  took {0} seconds.", stopWatch.Elapsed.TotalSeconds, dataSourceHost.DataItemInfo.Name);
            }
        }

        /// <summary>
        /// Reserves a relative id that is unique among reservedIds. The unshifted value is the one
        /// recorded in reservedIds.
        /// </summary>
        private static int CreateRelativeDataVaultId(Guid dataVaultId, ICollection<int> reservedIds, string connectionAdapter)
        {
            var relativeDataVaultId = RelativeIdGenerator.CreateRelativeId(dataVaultId, reservedIds, ItemTypeId.DataVault);
            reservedIds.Add(relativeDataVaultId);
            // Legacy ids are shifted by 100000. For example, a generated 7 is reserved as 7 but
            // returned as 100007.
            if (connectionAdapter == "Chromeleon6Legacy")
                relativeDataVaultId += 100000;
            return relativeDataVaultId;
        }

        /// <summary>
        /// Loads the configuration and times the load. A failure is logged here and rethrown
        /// unchanged.
        /// </summary>
        private DataVaultServiceConfiguration GetDataVaultServerServiceConfiguration()
        {
            try
            {
                lock (SyncRoot)
                {
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();
                    var configuration = GetConfiguration();
                    stopwatch.Stop();
                    Log.DebugFormat("GetConfiguration - took {0} seconds", stopwatch.Elapsed.TotalSeconds);
                    return configuration;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error loading data vault server service configuration", ex);
                throw;
            }
        }

        /// <summary>
        /// The server item uses the configuration id as its id and HostName as its name. Its
        /// relative id is generated with no reserved ids.
        /// </summary>
        private IList<IDataServiceHost> CreateDataVaultServerServiceHostList(DataVaultServiceConfiguration serverConfiguration)
        {
            try
            {
                lock (SyncRoot)
                {
                    var info = new DataItemInfo(serverConfiguration.Id, serverConfiguration.Id, ItemTypeId.DataVaultServer, HostName);
                    info.RelativeId = RelativeIdGenerator.CreateRelativeId(info.Id, new int[0], ItemTypeId.DataVaultServer);

                    var creators = DataServiceHostCreatorList;

                    // Without creators, a single DataServerServiceHost is built directly for this
                    // controller.
                    if (creators == null)
                        return new List<IDataServiceHost> { new DataServerServiceHost(this, info) };

                    return GetDataVaultServerHostList(creators, info);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error creating data vault server service host", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds one server host per creator, all from the same server info.
        /// </summary>
        private IList<IDataServiceHost> GetDataVaultServerHostList(System.Collections.Generic.IReadOnlyList<IDataServiceHostCreator> creators, DataItemInfo serverInfo)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            IList<IDataServiceHost> dataServiceHostList = new List<IDataServiceHost>();
            foreach (var creator in creators)
            {
                // The relative id is generated again with an empty reserved set before each
                // creator, so no id is excluded and earlier server hosts don't reserve anything.
                serverInfo.RelativeId = RelativeIdGenerator.CreateRelativeId(serverInfo.Id, new int[0], ItemTypeId.DataVaultServer);
                var dataServiceHost = creator.CreateDataServerServiceHost(this, serverInfo);
                dataServiceHostList.Add(dataServiceHost);
            }
            stopwatch.Stop();

            Log.DebugFormat("GetDataVaultServerHostList - took {0} seconds.", stopwatch.Elapsed.TotalSeconds);
            return dataServiceHostList;
        }

        /// <summary>
        /// Closes and removes every host, from last to first. Unlike CloseAllHosts, it sets no
        /// closing reason, touches no raw file server host, and does nothing when Hosts is empty.
        /// </summary>
        private void InternalCloseAllHosts()
        {
            lock (SyncRoot)
            {
                if (!HostsAreOpen)
                {
                    return;
                }
                for (var i = Hosts.Count - 1; i >= 0; i--)
                {
                    var dataSourceServiceHost = Hosts[i];
                    m_DataVaultServerHostsController.CloseHost(dataSourceServiceHost);
                    Hosts.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Collects the data vault hosts in Hosts whose item id matches; there is one per creator.
        /// Returns an empty list when none match.
        /// </summary>
        private IList<IDataVaultServiceHost> GetAllDataVaultServiceHostsOfId(Guid dataVaultHostId)
        {
            lock (SyncRoot)
            {
                var list = new List<IDataVaultServiceHost>();
                foreach (var host in Hosts)
                {
                    var dvdsh = host as IDataVaultServiceHost;
                    if ((dvdsh != null) && (dvdsh.DataItemInfo.Id == dataVaultHostId))
                    {
                        list.Add(dvdsh);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Returns the first host that has a publisher and the given item id. If none matches, the
        /// loop ends on the last host in Hosts, and the result is null only when Hosts is empty.
        /// </summary>
        private IDataServiceHost GetDataServiceHostToUpdateDiscovery(Guid itemId)
        {
            lock (SyncRoot)
            {
                IDataServiceHost dataServiceHostToUpdateDiscovery = null;
                foreach (var host in Hosts)
                {
                    dataServiceHostToUpdateDiscovery = host;
                    if (host.GetPublisher() != null && host.DataItemInfo.Id == itemId) break;
                }
                return dataServiceHostToUpdateDiscovery;
            }
        }

        /// <summary>
        /// Picks the host type from the connection adapter name. Each creator adds one host, and
        /// with no creators a single default host of that type is built.
        /// </summary>
        private IList<IDataServiceHost> CreateDataVaultServiceHostList(DataItemInfo info, DataVaultConfiguration configuration, ICollection<int> reservedIds)
        {
            var creators = DataServiceHostCreatorList;
            switch (configuration.ConnectionParameters.ConnectionAdapter)
            {
                case "Chromeleon7Database":
                    return creators != null ? GetDataVaultHostList(creators, info, configuration, reservedIds, "Chromeleon7Database") : new List<IDataServiceHost> { new DataSourceServiceHost(this, info, configuration) };
                case "Chromeleon6Legacy":
                    return creators != null ? GetLegacyDataSourceList(creators, info, configuration, reservedIds, "Chromeleon6Legacy") : new List<IDataServiceHost> { new LegacyDataSourceServiceHost(this, info, configuration) };
                default:
                    // Any adapter name other than the Chromeleon 7 database and Chromeleon 6
                    // legacy names is rejected with its name in the message.
                    throw new NotSupportedException(string.Format(Resource.ErrorConnectionAdapterNotSupported, configuration.ConnectionParameters.ConnectionAdapter));
            }
        }

        /// <summary>
        /// Builds one legacy data source host per creator. Each host is built after info.RelativeId
        /// has been set to a newly reserved, shifted id.
        /// </summary>
        private IList<IDataServiceHost> GetLegacyDataSourceList(System.Collections.Generic.IReadOnlyList<IDataServiceHostCreator> creatorList, DataItemInfo info, DataVaultConfiguration configuration, ICollection<int> reservedIds, string connectionAdapter)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var dataServiceHostList = new List<IDataServiceHost>();
            foreach (var creator in creatorList)
            {
                // Reserving before each creator means two creators consume two ids for the same
                // vault. GetExistingReservedRelativeIds later keeps only the first of these.
                info.RelativeId = CreateRelativeDataVaultId(info.Id, reservedIds, connectionAdapter);
                var dataServiceHost = creator.CreateLegacyDataSourceServiceHost(this, info, configuration);
                dataServiceHostList.Add(dataServiceHost);
            }
            stopwatch.Stop();

            Log.DebugFormat("GetLegacyDataSourceList of {1} - took {0} seconds.", stopwatch.Elapsed.TotalSeconds, info.Name);
            return dataServiceHostList;
        }

        /// <summary>
        /// Builds one data vault host per creator, one for each certificate version. Each host is
        /// built after info.RelativeId has been set to a newly reserved id.
        /// </summary>
        private IList<IDataServiceHost> GetDataVaultHostList(System.Collections.Generic.IReadOnlyList<IDataServiceHostCreator> creatorList, DataItemInfo info, DataVaultConfiguration configuration, ICollection<int> reservedIds, string connectionAdapter)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var dataServiceHostList = new List<IDataServiceHost>();
            foreach (var creator in creatorList)
            {
                // Each creator's host gets its own reserved relative id. The id is added to
                // reservedIds, so hosts of vaults built after this one skip it.
                info.RelativeId = CreateRelativeDataVaultId(info.Id, reservedIds, connectionAdapter);
                var dataServiceHost = creator.CreateDataVaultServiceHost(this, info, configuration);
                dataServiceHostList.Add(dataServiceHost);
            }
            stopwatch.Stop();

            Log.DebugFormat("GetDataVaultHostList of {1} - took {0} seconds.", stopwatch.Elapsed.TotalSeconds, info.Name);
            return dataServiceHostList;
        }
    }
}
