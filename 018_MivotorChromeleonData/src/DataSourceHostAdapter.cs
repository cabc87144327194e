/*
 * Connects a data source host (a server) to its data vaults. It loads the host's version, settings
 * and org unit, lists the host's vaults, and builds a connection adapter for each vault. It also
 * mounts, unmounts, reconfigures and sets unavailability on vaults through the matching server
 * service. Up to two server service clients can exist at once: a public one built from an address,
 * and an internal one for non-public or legacy vaults. A discovery client is always present. Most
 * reads try discovery data first and fall back to a server service call when discovery has nothing
 * usable. Unit-test mode routes through the internal client, and setup mode skips discovery. Child
 * adapters are registered in the shared item cache by vault id, so repeated creation for the same
 * id returns the first adapter.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using log4net;
    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.DataVaultUnavailability;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Replication;
    using Mivotor.Chromeleon.Data.Configuration;
    using Mivotor.Common.Utilities;
    using Mivotor.Chromeleon.Data.Interfaces.Configuration;

    /// <summary>
    /// Every mode check below (IsUnitTestInternal, IsSetupInternal, IsSdkInternal,
    /// IsServerInternal, IsSchedulerInternal) reads flags of the Cache inherited from
    /// BaseConnectionAdapter, so one adapter instance behaves differently depending on the process
    /// mode that cache reports.
    /// </summary>
    internal class DataSourceHostAdapter : BaseConnectionAdapter, IDataSourceHostAdapter
    {
        #region Private Static Fields

        /// <summary>
        /// Shared by all instances and reached through the Log property at the end of the class;
        /// several messages are only formatted when debug logging is enabled.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(DataSourceHostAdapter)));

        /// <summary>
        /// The converters are stateless helpers shared by all instances and read through the
        /// ConfigurationConverter and ServiceConfigurationConverter properties.
        /// </summary>
        private static readonly DataVaultConfigurationConverter s_ConfigurationConverter = new DataVaultConfigurationConverter();

        private static readonly DataVaultServiceConfigurationConverter s_ServiceConfigurationConverter = new DataVaultServiceConfigurationConverter();

        #endregion

        #region Private Fields

        //
        // For normal application we have client for public data vault service only.
        // Public data vaults are all data sources except legacy or network data sources which
        // contain a remote connection to SQL Server.
        //
        // For legacy or network data sources it is beside data source list always necessary to
        // list all data sources on a server which is usually an administrative task (for example
        // showing data sources of computer in Software Center). This requires an internal call
        // to a the server vault service.
        //
        // DataSourceHostAdapter.PublicDataVaultServiceClient: Service for common public data vaults like XVault
        // DataSourceHostAdapter.NonPublicOrLegacyDataVaultServiceClient: Service for internal stuff like administration or legacy data sources
        //
        // Example: Server>DataSourceGroup>XVault>DataSource
        //

        private readonly DataServerServiceClient m_PublicDataServerServiceClient;

        /// <summary>
        /// Stays null unless the constructor was asked for the internal service, so every use below
        /// checks it for null or accepts an exception when it is missing.
        /// </summary>
        private readonly DataServerServiceClient m_NonPublicOrLegacyDataServerServiceClient;

        /// <summary>
        /// Always created, whichever service clients exist, so discovery lookups never need a null
        /// check.
        /// </summary>
        private readonly IDataVaultServiceDataDiscoveryClient m_DataVaultServiceDataDiscoveryClient;

        #endregion

        public DataSourceHostAdapter(ItemCache cache, string publicAddress, bool useInternalService)
            : base(cache)
        {
            // An empty address counts as no address here, the same as null.
            if (string.IsNullOrEmpty(publicAddress) && !useInternalService)
            {
                // Something is wrong, we cannot have for example addresses string null or string.Empty for both!
                throw new ArgumentException();
            }

            if (!string.IsNullOrEmpty(publicAddress))
            {
                m_PublicDataServerServiceClient = new DataServerServiceClient(publicAddress);
            }

            if (useInternalService)
            {
                // The internal client is built with an empty address rather than a URI.
                m_NonPublicOrLegacyDataServerServiceClient = new DataServerServiceClient(string.Empty);
            }

            // Discovery is keyed by the cache's instance id and told whether this is a unit-test
            // cache.
            m_DataVaultServiceDataDiscoveryClient = new DataVaultServiceDataDiscoveryClient(cache.InstanceId, cache.IsUnitTestInternal);
        }

        /// <summary>
        /// Fills the host item's StoredTypeVersion, Settings and OrgUnit. Unit-test mode is tested
        /// first, so it uses the internal client even when a public client also exists. Outside
        /// unit tests a public client is mandatory; an internal client alone is not enough and ends
        /// in DataAdapterException.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (!(item is DataSourceHost))
            {
                throw new InvalidItemTypeException(item.GetType());
            }

            // Unit-test mode reads straight from the service and never tries discovery.
            if (Cache.IsUnitTestInternal)
            {
                // Unit Test DAccess only
                LoadDataFromService(item, m_NonPublicOrLegacyDataServerServiceClient);
            }
            else if (m_PublicDataServerServiceClient != null)
            {
                // loaded stays false in setup mode, so setup always falls through to the public
                // service.
                bool loaded = false;
                if (!Cache.IsSetupInternal)
                {
                    // No need for discovery during Setup.
                    loaded = LoadDataFromDiscovery(item);
                }

                // Discovery returns false when it holds no server data for this host id; the
                // service call then supplies the same three values.
                if (!loaded)
                {
                    LoadDataFromService(item, m_PublicDataServerServiceClient);
                }
            }
            else
            {
                // Normal application MUST have public service set only!
                throw new DataAdapterException();
            }
        }

        /// <summary>
        /// Uses the same client routing as LoadData but never consults discovery, and only writes
        /// StoredTypeVersion, leaving Settings and OrgUnit untouched.
        /// </summary>
        public void LoadVersion(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (!(item is DataSourceHost))
            {
                throw new InvalidItemTypeException(item.GetType());
            }

            Tracing.Adapter.TraceEvent(TraceEventType.Verbose, 4001, "Operation='{0}', Item='{1}'", "LoadVersion", item);

            if (Cache.IsUnitTestInternal)
            {
                // Unit Test DAccess only
                LoadVersionFromService(item, m_NonPublicOrLegacyDataServerServiceClient);
            }
            else if (m_PublicDataServerServiceClient != null)
            {
                // Normal application
                LoadVersionFromService(item, m_PublicDataServerServiceClient);
            }
            else
            {
                // Normal application MUST have public service set only!
                throw new DataAdapterException();
            }
        }

        /// <summary>
        /// Builds the vault list in two blocks: the internal service's vaults, sorted, followed by
        /// the public vaults, sorted. Two passes then remove duplicates, and in both passes an
        /// earlier entry beats a later one. So an internal or legacy vault always survives over a
        /// public entry that clashes with it.
        /// </summary>
        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem parentItem)
        {
            if (parentItem == null)
            {
                throw new ArgumentNullException("parentItem");
            }

            IDataSourceHost host = parentItem as IDataSourceHost;
            if (host == null)
            {
                throw new InvalidItemTypeException(parentItem.GetType());
            }

            // The list may end up empty when neither source reports any vault; callers receive an
            // empty list rather than null.
            var result = new List<DataItemInfo>();

            // SDK processes never list internal vaults, and neither does an adapter that has no
            // internal client.
            if (!Cache.IsSdkInternal && m_NonPublicOrLegacyDataServerServiceClient != null)
            {
                result.AddRange(GetDataVaultListFromDataVaultService(parentItem.Id, m_NonPublicOrLegacyDataServerServiceClient));
            }

            // This sort runs before the public list is appended, so it orders only the internal
            // block; the public block is sorted on its own below.
            result.Sort((d0, d1) => StringComparer.OrdinalIgnoreCase.Compare(d0.Name, d1.Name));

            List<DataItemInfo> publicDataVaults = GetPublicDataVaultList(parentItem, host);

            // Sort to make sure we always get the same order, no matter if discovery is used or not.                            
            publicDataVaults.Sort((d0, d1) => StringComparer.OrdinalIgnoreCase.Compare(d0.Name, d1.Name));

            result.AddRange(publicDataVaults);

            // Remove double entries (XVault normal mode and X3x when converted XVault or when this process is in XVault mode)
            // Double in ID -> keep name (published in LegacyMonitoring mode)
            // Double in name different ID -> When XVault became a try convert XVault (and CM6 is in XVault mode):
            //   Change of ID is no problem since the other instances keep the old vaults.
            //   But: XVault name is ID based and not name based (lock file and cache files) -> keep ID
            for (int i = 0; i < result.Count; i++)
            {
                DataItemInfo dataItemInfo = result[i];
                // k starts after i, so each pair is compared once and only later entries are ever
                // removed.
                for (int k = i + 1; k < result.Count; k++)
                {
                    DataItemInfo itemToCompare = result[k];

                    // Pass 1 drops later entries that share an Id with an earlier entry but differ
                    // in name (case-sensitive). The earlier entry wins, so a non-public or legacy
                    // vault, added before the public list, is kept over its public twin. Later
                    // entries with the same Id and the same name are dropped too, without logging.
                    if (dataItemInfo.Id == itemToCompare.Id)
                    {
                        if (!dataItemInfo.Name.Equals(itemToCompare.Name))
                        {
                            Log.ErrorFormat(CultureInfo.CurrentCulture, "[{0}] LoadChildren: \"Duplicate data vault id\" Id=\"{1}\" Name1=\"{2}\" Name2=\"{3}\"", Cache.CacheId, dataItemInfo.Id, dataItemInfo.Name, itemToCompare.Name);
                        }

                        // Decrementing k after RemoveAt makes the loop's ++k land on the element
                        // that slid into slot k. For example, with entries [A, B, C] all sharing
                        // one Id and i = 0, B is removed at k = 1, k drops to 0 and rises to 1,
                        // and C, now at slot 1, is removed next.
                        result.RemoveAt(k);
                        --k;
                    }
                }
            }

            // The second pass runs after every same-Id twin is gone. It drops a later entry whose
            // name matches an earlier one ignoring case but whose Id differs. For example,
            // "Vault1" with Id a from the internal block and "VAULT1" with Id b from the public
            // block leave only Id a, with an error logged.
            for (int i = 0; i < result.Count; i++)
            {
                DataItemInfo dataItemInfo = result[i];
                for (int k = i + 1; k < result.Count; k++)
                {
                    DataItemInfo itemToCompare = result[k];

                    if (string.Equals(dataItemInfo.Name, itemToCompare.Name, StringComparison.OrdinalIgnoreCase) && dataItemInfo.Id != itemToCompare.Id)
                    {
                        Log.ErrorFormat(CultureInfo.CurrentCulture, "[{0}] LoadChildren: \"Duplicate data vault name\" Name=\"{1}\" Id1=\"{2}\" Id2=\"{3}\"", Cache.CacheId, dataItemInfo.Name, dataItemInfo.Id, itemToCompare.Id);
                        result.RemoveAt(k);
                        --k;
                    }
                }
            }

            return result;
        }       
        
        /// <summary>
        /// Returns the public vaults of the host as a list that the caller can sort and extend.
        /// Outside setup and unit-test mode the list comes from discovery. Otherwise it comes from
        /// a server service: the internal one in unit-test mode, the public one in setup mode.
        /// </summary>
        private List<DataItemInfo> GetPublicDataVaultList(IParentItem parentItem, IDataSourceHost host)
        {
            //
            // Decision if discovery is used or not:
            //   Setup -> no discovery.
            //   UnitTestDAccess -> going via DataVaultServices
            //

            bool useDiscovery = !Cache.IsSetupInternal && !Cache.IsUnitTestInternal;

            // In unit-test mode the internal client is used even though the list is treated as the
            // public one.
            DataServerServiceClient dataServiceClient = Cache.IsUnitTestInternal ? this.m_NonPublicOrLegacyDataServerServiceClient : this.m_PublicDataServerServiceClient;

            IEnumerable<DataItemInfo> dataVaultInfoList = GetDataItemInfoList(parentItem, useDiscovery, dataServiceClient);

            // The copy turns any enumerable into a List so it can be sorted by the caller and
            // extended by the fallback below.
            var dataVaultInfoList2 = new List<DataItemInfo>(dataVaultInfoList);

            // Failback when discovery is not available
            if (host.IsLocalHost && dataVaultInfoList2.Count == 0 && m_PublicDataServerServiceClient != null && !Cache.IsUnitTestInternal)
            {
                // In edit mode this may happen during migration - after migration or in case of error.
                if (Cache.IsServerInternal || Cache.IsSchedulerInternal)
                {
                    // The message names the source that came back empty: discovery or the server
                    // service.
                    Log.ErrorFormat(useDiscovery 
                    ? "[{0}] GetDataVaultListFromDiscovery \"Empty list for local host returned\"" 
                    : "[{0}] GetDataVaultListFromDataVaultService \"Empty list for local host returned\"", Cache.CacheId);
                    // Only server and scheduler processes take this fallback; other processes keep
                    // the empty list. When useDiscovery was false (setup mode), the same public
                    // service is simply asked a second time. The re-query is appended to the
                    // still-empty list, so it becomes the whole result.
                    dataVaultInfoList2.AddRange(GetDataVaultListFromDataVaultService(parentItem.Id, m_PublicDataServerServiceClient));
                }
            }

            return dataVaultInfoList2;
        }

        /// <summary>
        /// Only selects the source; the dataServerServiceClient argument is ignored when discovery
        /// is used.
        /// </summary>
        private IEnumerable<DataItemInfo> GetDataItemInfoList(IParentItem parentItem, bool useDiscovery, Common.DataServiceClient dataServerServiceClient)
        {
            IEnumerable<DataItemInfo> dataVaultInfoList;

            if (useDiscovery)
            {
                dataVaultInfoList = GetDataVaultListFromDiscovery(parentItem);
            }
            else
            {
                // Going via server service if discovery is not used.
                dataVaultInfoList = GetDataVaultListFromDataVaultService(parentItem.Id, dataServerServiceClient);
            }

            return dataVaultInfoList;
        }

        /// <summary>
        /// LoadItemAuditTrail is not supported, returns an empty list.
        /// </summary>
        public override IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item)
        {
            return new List<IItemAuditTrailEntry>();
        }

        /// <summary>
        /// Like the audit trail, CM6 history is not kept for a host; each call gets a new empty
        /// list.
        /// </summary>
        public override IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item)
        {
            return new List<ICm6HistoryEntry>();
        }

        /// <summary>
        /// Returns the cached adapter for the vault id when one exists. Otherwise it finds the
        /// vault's service address and connection parameters, creates an adapter through
        /// AdapterFactory and registers it in the cache. Discovery is tried first, and the server
        /// service fills in whatever discovery could not supply. Address and parameters are
        /// resolved independently, so a discovery address can be paired with parameters loaded from
        /// the service.
        /// </summary>
        public IConnectionAdapter CreateChildAdapter(DataItemInfo item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Only data sources can be children of a host; any other type id is rejected before
            // the cache is touched.
            if (item.TypeId != ItemTypeId.DataSource)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemType, item.TypeId.ToString()));
            }

            IConnectionAdapter newChildAdapter = Cache.GetAdapter(item.Id);

            if (newChildAdapter == null)
            {
                string address = null;
                DataVaultConnectionParameters newChildConnectionParameters = null;

                // Discovery is used only outside setup and unit-test mode, and only when its
                // record carries the same name as the item, compared ignoring case. A renamed
                // vault therefore counts as not discovered, and both address and parameters come
                // from the server service.
                if (!this.Cache.IsSetupInternal && !this.Cache.IsUnitTestInternal &&
                    m_DataVaultServiceDataDiscoveryClient.TryGetDataVaultData(out DataVaultDiscoveryData data, item.Id) &&
                    string.Equals(item.Name, data.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (Log.IsDebugEnabled)
                    {
                        // The connection string is never logged; the fixed HiddenConnectionString
                        // placeholder is written in its place.
                        Log.DebugFormat("[{0}] CreateChildAdapter.FromDiscovery Host=\"{1}\" Name=\"{2}\" Id=\"{3}\" XVault=\"{4}\" AdoProvider=\"{5}\" ConnectionString=\"{6}\" Schema=\"{7}\" FileServers={8} OrgUnit=\"{9}\"",
                            Cache.CacheId, this.HostName, item.Name, item.Id, data.IsControllerVault, data.AdoProvider, HiddenConnectionString, data.SchemaName, GetFileServersForDebug(data.FileServers), data.OrgUnit);
                    }

                    // An empty address from discovery makes the branch below look the vault up on
                    // the server services instead.
                    address = data.Address;
                    // This is null when the discovery record lacks any required connection field;
                    // parameters are then loaded from the service below.
                    newChildConnectionParameters = GetConnectionParametersFromDiscoveryData(data);
                }

                DataSourceServiceClient dataVaultServiceClient;
                if (string.IsNullOrEmpty(address))
                {
                    // Searches the servers' vault lists for the id and throws DataAdapterException
                    // when no server lists the vault.
                    dataVaultServiceClient = GetDataVaultServiceClient(item.ParentId, item.Id, item.Name);
                }
                else
                {
                    dataVaultServiceClient = new DataSourceServiceClient(new Uri(address));
                }

                if (newChildConnectionParameters == null)
                {
                    // Throws DataAdapterException when the service's answer has no CONFIGURATION
                    // table.
                    newChildConnectionParameters = this.LoadConnectionParameters(dataVaultServiceClient, item.Id);

                    if (Log.IsDebugEnabled)
                    {
                        // Only Chromeleon 7 parameters carry the extra fields logged here; other
                        // parameter types are logged by name and id only.
                        if (newChildConnectionParameters is Chromeleon7DataVaultConnectionParameters)
                        {
                            Chromeleon7DataVaultConnectionParameters c7NewChildConnectionParameters = (Chromeleon7DataVaultConnectionParameters)newChildConnectionParameters;
                            Log.DebugFormat("[{0}] CreateChildAdapter.FromService Host=\"{1}\" Name=\"{2}\" Id=\"{3}\" XVault=\"{4}\" AdoProvider=\"{5}\" ConnectionString=\"{6}\" Schema=\"{7}\" FileServers={8} OrgUnit=\"{9}\"",
                                Cache.CacheId, this.HostName, item.Name, item.Id, c7NewChildConnectionParameters.IsControllerVault, c7NewChildConnectionParameters.AdoProvider, HiddenConnectionString, c7NewChildConnectionParameters.SchemaName, GetFileServersForDebug(c7NewChildConnectionParameters.FileServers), c7NewChildConnectionParameters.OrgUnit);
                        }
                        else
                        {
                            Log.DebugFormat("[{0}] CreateChildAdapter.FromService Host=\"{1}\" Name=\"{2}\" Id=\"{3}\"",
                                Cache.CacheId, this.HostName, item.Name, item.Id);
                        }
                    }
                }

                newChildAdapter = AdapterFactory.CreateAdapter(newChildConnectionParameters, this, item, dataVaultServiceClient);
                // Registering under the vault id makes later calls for the same id return this
                // adapter at the cache lookup above.
                Cache.AddAdapter(item.Id, newChildAdapter);
            }

            return newChildAdapter;
        }

        /// <summary>
        /// Builds the service client for one vault. It finds which server service lists the vault,
        /// then derives the vault's client from that server's address.
        /// </summary>
        private DataSourceServiceClient GetDataVaultServiceClient(Guid serverId, Guid dataVaultId, string dataVaultName)
        {
            DataSourceServiceClient newDataVaultServiceClient;

            DataServerServiceClient serverOfDataVault = this.GetServerOfDataVault(serverId, dataVaultId);
            if (serverOfDataVault == null)
            {
                // No server service listed the vault id under this server id.
                throw new DataAdapterException(string.Format( CultureInfo.CurrentCulture, ErrorMessages.DataVaultNotFound, dataVaultName, dataVaultId, this.HostName));
            }

            string serverAddress = serverOfDataVault.Address;
            
            // A server client without an address leads to a client identified only by the vault
            // name; one with an address leads to a URI built from that address and the vault name.
            if (string.IsNullOrEmpty(serverAddress))
            {
                //
                // Old Community Databse
                //
                newDataVaultServiceClient = new DataSourceServiceClient(dataVaultName);
            }
            else
            {
                string dataSourceaddress = DataServiceAddressBuilder.GetAddressForDataVault(serverAddress, dataVaultName);
                newDataVaultServiceClient = new DataSourceServiceClient(new Uri(dataSourceaddress));
            }

            return newDataVaultServiceClient;
        }

        /// <summary>
        /// Asks the vault's own service for its data-source record and converts it into connection
        /// parameters. A result without a CONFIGURATION table is treated as an invalid
        /// configuration.
        /// </summary>
        private DataVaultConnectionParameters LoadConnectionParameters(DataSourceServiceClient dataVaultServiceClient, Guid dataVaultId)
        {
            DataSet configurationData = dataVaultServiceClient.LoadData(dataVaultId, ItemTypeId.DataSource);

            if (!configurationData.Tables.Contains("CONFIGURATION"))
            {
                throw new DataAdapterException(ErrorMessages.InvalidDataVaultConfiguration);
            }

            DataVaultConfiguration newChildConfiguration = ConfigurationConverter.FromDataSet(configurationData);
            return newChildConfiguration.ConnectionParameters;
        }

        /// <summary>
        /// Resolves connection parameters without creating an adapter or touching the cache. It
        /// uses the same discovery-then-service order as CreateChildAdapter, but the caller decides
        /// through skipDiscovery whether discovery may be used, and setup or unit-test mode is not
        /// checked here.
        /// </summary>
        public DataVaultConnectionParameters GetConnectionParameters(Guid serverId, Guid dataVaultId, string dataVaultName, bool skipDiscovery)
        {
            DataVaultConnectionParameters newChildConnectionParameters = null;

            if (!skipDiscovery && 
                m_DataVaultServiceDataDiscoveryClient.TryGetDataVaultData(out DataVaultDiscoveryData data, dataVaultId) &&
                string.Equals(dataVaultName, data.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                newChildConnectionParameters = GetConnectionParametersFromDiscoveryData(data);
            }

            if (newChildConnectionParameters == null)
            {
                DataSourceServiceClient dataVaultServiceClient = GetDataVaultServiceClient(serverId, dataVaultId, dataVaultName);
                newChildConnectionParameters = this.LoadConnectionParameters(dataVaultServiceClient, dataVaultId);
            }

            return newChildConnectionParameters;
        }

        /// <summary>
        /// Creates an adapter from parameters the caller already has, so neither discovery nor the
        /// servers' vault lists are consulted. The server client is chosen from the parameters'
        /// public or non-public kind.
        /// </summary>
        public IConnectionAdapter CreateChildAdapter(DataItemInfo item, DataVaultConnectionParameters connectionParameters)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            if (item.TypeId != ItemTypeId.DataSource)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemType, item.TypeId.ToString()));
            }

            IConnectionAdapter newChildAdapter = Cache.GetAdapter(item.Id);

            if (newChildAdapter == null)
            {
                // Throws InvalidOperationException when the kind of client the parameters call for
                // was not created by the constructor.
                DataServerServiceClient dataServerServiceClient = GetAppropriateDataServerServiceClient(connectionParameters);

                string address = dataServerServiceClient.Address;
                DataSourceServiceClient dataVaultServiceClient;
                if (string.IsNullOrEmpty(address))
                {
                    //
                    // Old Community Databse
                    //
                    dataVaultServiceClient = new DataSourceServiceClient(item.Name);
                }
                else
                {
                    string dataSourceaddress = DataServiceAddressBuilder.GetAddressForDataVault(address, item.Name);
                    dataVaultServiceClient = new DataSourceServiceClient(new Uri(dataSourceaddress));
                }

                newChildAdapter = AdapterFactory.CreateAdapter(connectionParameters, this, item, dataVaultServiceClient);
                Cache.AddAdapter(item.Id, newChildAdapter);
            }

            return newChildAdapter;
        }

        /// <summary>
        /// Identifies the data source behind a set of connection parameters before it is mounted. A
        /// throwaway adapter is built with a fresh random Guid and a placeholder name; it is never
        /// added to the cache.
        /// </summary>
        public DataVaultInfo GetDataSourceInfo(DataVaultConnectionParameters connectionParameters)
        {
            DataSourceServiceClient dataVaultServiceClient = new DataSourceServiceClient("NewDataSource");
            Guid dataSourceId = Guid.NewGuid();
            DataItemInfo item = new DataItemInfo(dataSourceId, dataSourceId, ItemTypeId.DataSource, "NewDataSource");
            IDataSourceAdapter connectionAdapter = AdapterFactory.CreateAdapter(connectionParameters, this, item, dataVaultServiceClient) as IDataSourceAdapter;
            if (connectionAdapter == null)
            {
                // AdapterFactory returned nothing, or an adapter that cannot report data-source
                // identification, for the adapter type named in the parameters.
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidDataSourceAdapter, connectionParameters.ConnectionAdapter));
            }

            DataVaultInfo info = connectionAdapter.GetDataSourceIdentification();
            if (info != null)
            {
                // Copies the identification into a new DataVaultInfo instead of returning the
                // adapter's own object; null from the adapter yields null here.
                return new DataVaultInfo(info.Id, info.Name, info.ParentId, info.ServerName);
            }

            return null;
        }

        /// <summary>
        /// Creating a data source is the same server call as mounting one.
        /// </summary>
        public void CreateDataSource(DataItemInfo info, DataVaultConnectionParameters connectionParameters)
        {
            this.MountDataSource(info, connectionParameters);
        }

        #region Mount / Unmount
        
        /// <summary>
        /// Packs the item's id and name with the parameters into a configuration DataSet and hands
        /// it to the server client chosen by the parameters' public or non-public kind.
        /// </summary>
        public void MountDataSource(DataItemInfo info, DataVaultConnectionParameters connectionParameters)
        {
            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            DataVaultConfiguration config = new DataVaultConfiguration(info.Id, info.Name, connectionParameters);
            DataSet dataSet = ConfigurationConverter.ToDataSet(config);
            DataServerServiceClient dataServerServiceClient = GetAppropriateDataServerServiceClient(connectionParameters);
            dataServerServiceClient.MountDataSource(info, dataSet);
        }

        /// <summary>
        /// Unlike mounting, the server client is found by checking which server lists the vault id
        /// under info.ParentId; when neither does, DataAdapterException is thrown.
        /// </summary>
        public void UnmountDataSource(DataItemInfo info)
        {
            DataServerServiceClient client = this.GetServerOfDataVault(info.ParentId, info.Id);
            if (client == null)
            {
                throw new DataAdapterException();
            }

            client.UnmountDataSource(info.Id);
        }

        #endregion

        #region Reconfigure / Update

        /// <summary>
        /// Same packing and client choice as MountDataSource; only the server call differs.
        /// </summary>
        public void ReconfigureDataSource(DataItemInfo info, DataVaultConnectionParameters connectionParameters)
        {
            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            DataVaultConfiguration config = new DataVaultConfiguration(info.Id, info.Name, connectionParameters);
            DataSet dataSet = ConfigurationConverter.ToDataSet(config);
            DataServerServiceClient dataServerServiceClient = GetAppropriateDataServerServiceClient(connectionParameters);
            dataServerServiceClient.ReconfigureDataSource(info, dataSet);       
        }

        /// <summary>
        /// With legacyOnly true only the internal client is reconfigured; with false both are, the
        /// internal one first. A missing client is skipped silently.
        /// </summary>
        public void Reconfigure(bool legacyOnly)
        {
            if (m_NonPublicOrLegacyDataServerServiceClient != null)
            {
                // Reconfigure internal service always!
                m_NonPublicOrLegacyDataServerServiceClient.Reconfigure();
            }

            if (m_PublicDataServerServiceClient != null)
            {
                if (!legacyOnly)
                {
                    // Reconfigure public service only if allowed!
                    m_PublicDataServerServiceClient.Reconfigure();
                }
            }
        }

        /// <summary>
        /// Sends the settings as a one-table DataSet to exactly one service at most: the internal
        /// client in unit-test mode, the public client otherwise. If the matching client is absent,
        /// nothing is sent.
        /// </summary>
        public void UpdateSettings(DataVaultServiceSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            DataSet dataSet = new DataSet();
            DataTable dataTable = ServiceConfigurationConverter.ToDataTable(settings);
            dataSet.Tables.Add(dataTable);

            if (m_NonPublicOrLegacyDataServerServiceClient != null && Cache.IsUnitTestInternal)
            {
                m_NonPublicOrLegacyDataServerServiceClient.UpdateSettings(dataSet);
            }

            if (m_PublicDataServerServiceClient != null && !Cache.IsUnitTestInternal)
            {
                m_PublicDataServerServiceClient.UpdateSettings(dataSet);
            }
        }
        #endregion

        /// <summary>
        /// The return value tells whether isControllerVault can be relied on. Non-Chromeleon 7
        /// sources answer true with false, since they are never controller vaults. A Chromeleon 7
        /// source without discovery data answers false, with a warning logged.
        /// </summary>
        public bool TryGetIsControllerVault(IDataSource dataSource, out bool isControllerVault)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            if (dataSource.Type == DataSourceType.Chromeleon7)
            {
                if (m_DataVaultServiceDataDiscoveryClient.TryGetDataVaultData(out DataVaultDiscoveryData data, dataSource.Id))
                {
                    isControllerVault = data.IsControllerVault;
                    return true;
                }

                isControllerVault = false;
                s_Log.Warn(string.Format("Could not retrieve data vault discovery data for data vault named '{0}' with ID '{1}' to check if it is a XVault or not.", dataSource.Name, dataSource.Id));
                return false;
            }

            // No XVault in any other case
            isControllerVault = false;
            return true;
        }

        /// <summary>
        /// Gets the unavailability schedule of a data vault from discovery.
        /// </summary>
        public bool TryGetUnavailability(IDataSource dataSource, out UnavailabilitySchedule unavailability)
        {
            // Discovery returning null makes the method return false.
            unavailability = m_DataVaultServiceDataDiscoveryClient.GetDataVaultUnavailability(new SimpleDataItemInfo(dataSource.Id, dataSource.Name));
            return unavailability != null;
        }

        /// <summary>
        /// A null schedule is sent as a DataSet with no tables, while a schedule is sent as one
        /// table. The server client is chosen by the parameters' public or non-public kind.
        /// </summary>
        public void SetUnavailability(DataItemInfo info, DataVaultConnectionParameters connectionParameters, UnavailabilitySchedule unavailability)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            DataSet dataSet = new DataSet();

            if (unavailability != null)
            {
                DataTable dataTable = unavailability.ToDataTable();
                dataSet.Tables.Add(dataTable);
            }

            DataServerServiceClient dataServerServiceClient = GetAppropriateDataServerServiceClient(connectionParameters);
            dataServerServiceClient.SetUnavailability(info, dataSet);
        }

        /// <summary>
        /// Returns null when the service returns no DataSet. When the DataSet lacks an
        /// UNAVAILABILITY table, null is passed to UnavailabilitySchedule.FromDataTable and its
        /// result is returned.
        /// </summary>
        public UnavailabilitySchedule GetUnavailability(DataItemInfo info, DataVaultConnectionParameters connectionParameters)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            DataServerServiceClient dataServerServiceClient = GetAppropriateDataServerServiceClient(connectionParameters);
            DataSet dataSet = dataServerServiceClient.GetUnavailability(info);
            if (dataSet == null)
            {
                return null;
            }

            DataTableCollection dataTables     = dataSet.Tables;
            DataTable          unavailabilityTable = null;
            if (dataTables.Contains("UNAVAILABILITY"))
            {
                unavailabilityTable = dataSet.Tables["UNAVAILABILITY"];
            }

            UnavailabilitySchedule unavailability = UnavailabilitySchedule.FromDataTable(unavailabilityTable);
            return unavailability;
        }

        /// <summary>
        /// Parameters that are not Chromeleon 7 parameters reach the filter as null after the
        /// as-cast. Whichever client the filter's answer selects must exist, or
        /// InvalidOperationException is thrown.
        /// </summary>
        private DataServerServiceClient GetAppropriateDataServerServiceClient(DataVaultConnectionParameters connectionParameters)
        {
            Chromeleon7DataVaultConnectionParameters c7ConnectionParameters = connectionParameters as Chromeleon7DataVaultConnectionParameters;
            bool isPublicConnectionParameter = ConnectionParameterFilter.IsPublicDataVaultConnectionParameter(c7ConnectionParameters);
            DataServerServiceClient dataServerServiceClient;
            if (isPublicConnectionParameter)
            {
                dataServerServiceClient = m_PublicDataServerServiceClient;
            }
            else
            {
                dataServerServiceClient = m_NonPublicOrLegacyDataServerServiceClient;
            }

            if (dataServerServiceClient == null)
            {
                throw new InvalidOperationException();
            }

            return dataServerServiceClient;
        }

        /// <summary>
        /// Gets the data vaults of the given server from the data server service.
        /// </summary>
        private IEnumerable<DataItemInfo> GetDataVaultListFromDataVaultService(Guid parentId, Common.DataServiceClient dataServerServiceClient)
        {
            Log.DebugFormat("[{0}] GetDataVaultListFromDataVaultService HostId=\"{1}\"", Cache.CacheId, parentId);
            // Each call is a fresh service round trip; the children are then logged one by one at
            // debug level.
            ICollection<DataItemInfo> dataItemInfoCollection = dataServerServiceClient.GetChildren(parentId);

            foreach (DataItemInfo item in dataItemInfoCollection)
            {
                Log.DebugFormat("[{0}] GetDataVaultListFromDataVaultService Name=\"{1}\" Id=\"{2}\"", Cache.CacheId, item.Name, item.Id);
            }

            return dataItemInfoCollection;
        }

        /// <summary>
        /// Only the host's id and name are handed to discovery, wrapped in a SimpleDataItemInfo.
        /// </summary>
        private IEnumerable<DataItemInfo> GetDataVaultListFromDiscovery(IParentItem host)
        {
            return m_DataVaultServiceDataDiscoveryClient.GetDataVaultListFromDiscovery(new SimpleDataItemInfo(host.Id, host.Name), false);
        }

        /// <summary>
        /// Asks the internal service first, so a vault id listed by both services resolves to the
        /// internal client. This can cost up to two service round trips. Returns null when neither
        /// lists the id or no client exists.
        /// </summary>
        private DataServerServiceClient GetServerOfDataVault(Guid serverId, Guid dataSourceId)
        {
            if (this.m_NonPublicOrLegacyDataServerServiceClient != null)
            {
                IEnumerable<DataItemInfo> dataSourceInfoList = GetDataVaultListFromDataVaultService(serverId, this.m_NonPublicOrLegacyDataServerServiceClient);

                DataItemInfo dataSource = dataSourceInfoList.FirstOrDefault(child => child.Id == dataSourceId);

                if (dataSource != null)
                {
                    return this.m_NonPublicOrLegacyDataServerServiceClient;
                }
            }

            if (this.m_PublicDataServerServiceClient != null)
            {
                IEnumerable<DataItemInfo> dataSourceInfoList = GetDataVaultListFromDataVaultService(serverId, this.m_PublicDataServerServiceClient);

                DataItemInfo dataSource = dataSourceInfoList.FirstOrDefault(child => child.Id == dataSourceId);

                if (dataSource != null)
                {
                    return this.m_PublicDataServerServiceClient;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the item's type id through ItemTypeCollection.KnownTypes, keyed by its runtime
        /// type; LoadData has already ensured that the type is DataSourceHost.
        /// </summary>
        private void LoadDataFromService(IDataItem item, DataServerServiceClient serviceClient)
        {
            DataSet dataSet = serviceClient.LoadData(item.Id, ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId);

            DataSourceHost dataSourceHost = item as DataSourceHost;
            if (!dataSet.Tables.Contains("PROPERTIES"))
            {
                // The TypeVersion of 7.0.0.180 is for backwards compatibility.
                dataSourceHost.Data.StoredTypeVersion = new Version(7, 0, 0, 180);
                // Without a PROPERTIES table, load balancing is reported as disabled and the org
                // unit as empty.
                dataSourceHost.Data.Settings = new DataVaultServiceSettings(false);
                dataSourceHost.Data.OrgUnit = string.Empty;
                Log.DebugFormat("[{0}] LoadDataFromService Name=\"{1}\" Id=\"{2}\"", Cache.CacheId, item.Name, item.Id);
            }
            else
            {
                DataTable newProperties = dataSet.Tables["PROPERTIES"];

                dataSourceHost.Data.StoredTypeVersion = ServiceConfigurationConverter.GetVersionFromDataTable(newProperties);
                dataSourceHost.Data.Settings = ServiceConfigurationConverter.GetSettingsFromDataTable(newProperties);
                dataSourceHost.Data.OrgUnit = ServiceConfigurationConverter.GetOrgUnitFromTable(newProperties);
                Log.DebugFormat("[{0}] LoadDataFromService Name=\"{1}\" Id=\"{2}\" Version=\"{3}\" LoadBalancing=\"{4}\" OrgUnit=\"{5}\"", Cache.CacheId, item.Name, item.Id, dataSourceHost.Data.StoredTypeVersion, dataSourceHost.Data.Settings.LoadBalancingEnabled, dataSourceHost.Data.OrgUnit);
            }
        }

        /// <summary>
        /// Applies the same PROPERTIES rule as LoadDataFromService but writes only the version.
        /// </summary>
        private void LoadVersionFromService(IDataItem item, DataServerServiceClient serviceClient)
        {
            DataSet dataSet = serviceClient.LoadData(item.Id, ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId);

            DataSourceHost dataSourceHost = item as DataSourceHost;
            if (!dataSet.Tables.Contains("PROPERTIES"))
            {
                // The TypeVersion of 7.0.0.180 is for backwards compatibility.
                dataSourceHost.Data.StoredTypeVersion = new Version(7, 0, 0, 180);
            }
            else
            {
                DataTable newProperties = dataSet.Tables["PROPERTIES"];
                dataSourceHost.Data.StoredTypeVersion = ServiceConfigurationConverter.GetVersionFromDataTable(newProperties);
            }
        }

        /// <summary>
        /// Returns false and leaves the item untouched when discovery has no server data for the
        /// item's id, so LoadData can fall back to the service.
        /// </summary>
        private bool LoadDataFromDiscovery(IDataItem item)
        {
            if (m_DataVaultServiceDataDiscoveryClient.TryGetDataVaultServerDiscoveryData(out DataVaultServerDiscoveryData data, item.Id))
            {
                DataSourceHost dataSourceHost = item as DataSourceHost;
                dataSourceHost.Data.StoredTypeVersion = data.Version;
                dataSourceHost.Data.Settings = new DataVaultServiceSettings(data.LoadBalancingEnabled);
                dataSourceHost.Data.OrgUnit = data.OrgUnit;
                Log.DebugFormat("[{0}] LoadDataFromDiscovery Name=\"{1}\" Id=\"{2}\" Version=\"{3}\" LoadBalancing=\"{4}\" OrgUnit=\"{5}\"", Cache.CacheId, item.Name, item.Id, data.Version, data.LoadBalancingEnabled, data.OrgUnit);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null unless discovery supplied all five connection fields, and callers take null
        /// as a cue to ask the service. AdoProvider and ConnectionString must be non-empty, while
        /// SchemaName may be empty but not null. The built parameters are always shared-user-level
        /// with remote connections enabled.
        /// </summary>
        private DataVaultConnectionParameters GetConnectionParametersFromDiscoveryData(DataVaultDiscoveryData data)
        {
            // Discovery must provide correct connection information
            if (!string.IsNullOrEmpty(data.AdoProvider) && !string.IsNullOrEmpty(data.ConnectionString) && 
                 data.IsConnectionStringEncrypted != null && data.SchemaName != null && data.FileServers != null)
            {
                var connectionParameters = new Chromeleon7DataVaultConnectionParameters
                {
                    UserLevel = DataSourceUserLevel.Shared,
                    RemoteConnections = true,
                    IsControllerVault = data.IsControllerVault,
                    AdoProvider = data.AdoProvider,
                    ConnectionString = data.ConnectionString,
                    Encrypted = data.IsConnectionStringEncrypted.Value,
                    SchemaName = data.SchemaName,
                };
                // File servers are added to the new parameters' own FileServers collection, since
                // that property is not set in the initializer.
                connectionParameters.FileServers.AddMany(data.FileServers);
                connectionParameters.OrgUnit = data.OrgUnit;
                return connectionParameters;
            }

            return null;
        }

        #region private property HostName

        /// <summary>
        /// Used only in log and error messages; prefers the public client's host name and falls
        /// back to the internal one, or to an empty string when neither exists.
        /// </summary>
        private string HostName
        {
            get
            {
                if (this.m_PublicDataServerServiceClient != null)
                {
                    return this.m_PublicDataServerServiceClient.HostName;
                }

                if (this.m_NonPublicOrLegacyDataServerServiceClient != null)
                {
                    return this.m_NonPublicOrLegacyDataServerServiceClient.HostName;
                }

                return String.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Written into debug logs wherever a connection string would appear.
        /// </summary>
        private const string HiddenConnectionString = "<hidden>";

        private static DataVaultConfigurationConverter ConfigurationConverter
        {
            get { return s_ConfigurationConverter; }
        }

        private static DataVaultServiceConfigurationConverter ServiceConfigurationConverter
        {
            get { return s_ServiceConfigurationConverter; }
        }

        /// <summary>
        /// Formats file server addresses for debug logs. For example, two servers with addresses
        /// "a" and "b" give ("a", "b"), and an empty sequence gives ().
        /// </summary>
        private static string GetFileServersForDebug(IEnumerable<FileServerConfiguration> fileServers)
        {
            string suffix = string.Empty;
            foreach (FileServerConfiguration fileServer in fileServers)
            {
                if (suffix.Length != 0)
                {
                    suffix += ", ";
                }
                suffix += "\"" + fileServer.Address + "\"";
            }
            return "(" + suffix + ")";
        }

        private static ILog Log
        {
            get { return s_Log; }
        }
    }
}
