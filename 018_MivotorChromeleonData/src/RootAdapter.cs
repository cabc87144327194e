/*
 * Acts as the adapter for the root of a data item graph, whose only children are data source hosts
 * found through a data vault discovery client. LoadChildren asks that client for the server list.
 * LoadChild resolves a host name to a server identification and hands it to the shared ItemCache.
 * CreateChildAdapter builds a DataSourceHostAdapter from a discovered or derived address. Host
 * names whose lookup failed are kept in a static, lock-guarded collection shared by every
 * instance, so later LoadChild calls for them rethrow the stored exception until the entry
 * expires.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Properties;
using ErrorMessages = Mivotor.Chromeleon.Data.Common.ErrorMessages;


namespace Mivotor.Chromeleon.Data
{
    internal class RootAdapter : IParentAdapter
    {
        /// <summary>
        /// A cache is required. The discovery client is built once from the cache's instance id and
        /// unit-test flag, and it lives as long as the adapter.
        /// </summary>
        public RootAdapter(ItemCache cache)
        {
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            this.m_Cache = cache;
            this.m_DataVaultServiceDiscoveryClient = new DataVaultServiceDataDiscoveryClient(this.m_Cache.InstanceId, cache.IsUnitTestInternal);
        }

        public ItemCache Cache
        {
            get
            {
                return m_Cache;
            }
        }

        public IEnumerable<DataItemInfo> LoadChildren(IParentItem parent)
        {
            if(parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            if (!(parent is IRootItem))
            {
                throw new InvalidItemTypeException(parent.GetType());
            }

            Tracing.Adapter.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 4001, "Operation='{0}', Parent='{1}'", "LoadChildren", parent);
            // Starting from an empty list means unit-test and setup caches get no children and
            // never contact the discovery service.
            IEnumerable<DataItemInfo> serverIds = new List<DataItemInfo>();
            try
            {
                if (!this.Cache.IsUnitTestInternal && !this.Cache.IsSetupInternal)
                {
                    serverIds = m_DataVaultServiceDiscoveryClient.GetDataVaultServers();
                }
                return serverIds;
            }
            catch(Exception exception)
            {
                // The failure is logged with the cache id and the current stack trace, then
                // rethrown unchanged, so callers see the original exception.
                Log.ErrorFormat("[{0}] LoadChildren\r\n{1}", this.Cache.CacheId, exception.ExtendedMessage(Environment.StackTrace));
                throw;
            }
        }

        public IDataItem LoadChild(Type type, string name, IParentItem parent)
        {
            if(type == null)
            {
                throw new ArgumentNullException("type");
            }

            if(name == null)
            {
                throw new ArgumentNullException("name");
            }

            if(parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            if (type != typeof (IDataSourceHost))
            {
                throw new InvalidItemTypeException(type);
            }

            if (!(parent is IRootItem))
            {
                throw new InvalidItemTypeException(parent.GetType());
            }

            // An empty name is let through even though it fails the name test. Any other invalid
            // name raises an IOException built from the resource format.
            if (!DataItemArgumentTester.IsValidItemName(name) && name != String.Empty)
            {
                throw new System.IO.IOException(string.Format(Resources.ErrorInvalidItemNameFormat, name));
            }

            Tracing.Adapter.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 4001, "Operation='{0}', Parent='{1}', Name='{2}'", "LoadChild", parent, name);

            // Checking the failure collection before any remote call makes a recently failed host
            // fail again at once with the stored exception, until its entry expires.
            var exception = GetFailedDataSourceHostException(name);
            if (exception != null)
            {
                throw exception;
            }

            DataItemInfo itemId;
            try
            {
                itemId = GetServerIdentification(name);
                Log.DebugFormat("[{0}] LoadChild Name=\"{1}\" ActualName=\"{2}\" Id=\"{3}\"", this.Cache.CacheId, name, itemId.Name, itemId.Id);
            }
            catch (Exception e)
            {
                // Recording the failure before rethrowing is what lets the check above
                // short-circuit the next call for the same name.
                AddToFailedDataSourceHosts(name, e);

                Log.ErrorFormat("[{0}] LoadChild Name=\"{2}\"\r\n{1}", this.Cache.CacheId, e.ExtendedMessage(Environment.StackTrace), name);
                throw;
            }

            int relativeId = m_DataVaultServiceDiscoveryClient.GetOrCreateRelativeId(itemId.Id);

            // The interface type comes from the known-type table keyed by the returned TypeId.
            // Because the result is cast with "as", a cached item that is not an IDataSourceHost
            // yields null rather than an exception.
            Type itemType = ItemTypeCollection.KnownTypes[itemId.TypeId].InterfaceType;
            return this.Cache.GetItem(itemId.Id, itemId.CopiedId, parent.VersionTransactionNumber, itemId.Name, parent, itemType, relativeId, ParentChildRelationType.IdleConnection) as IDataSourceHost;
        }

        public void LoadData(IDataItem item)
        {
            if(item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (!(item is IRootItem))
            {
                throw new InvalidItemTypeException(item.GetType());
            }

            // Beyond validation and tracing there is nothing to load, since the root item carries
            // no data of its own.
            Tracing.Adapter.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 4001, "Operation='{0}', Item='{1}'", "LoadData", item);
        }

        /// <summary>
        /// Prefetch capability is not supported for pre-existing data systems.  Although the object model supports prefetch,
        /// the Chromatography Data System returns a flat data graph so that only the Root item has children.  The data item
        /// graph is no longer hierarchal and therefore prefetch is not supported.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="children"></param>
        public virtual void LoadPreFetchedData(IParentItem parent, IList<IDataItem> children)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Matches LoadPreFetchedData throwing NotSupportedException. Callers that check this flag
        /// first never reach that method.
        /// </summary>
        public virtual bool CanPrefetchData
        {
            get { return false; }
        }

        /// <summary>
        /// No audit trail entries
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item)
        {
            // A new empty list is returned on each call, so callers may modify it freely.
            return new List<IItemAuditTrailEntry>();
        }

        /// <summary>
        /// No Cm6 history
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item)
        {
            return new List<ICm6HistoryEntry>();
        }

        public IConnectionAdapter CreateChildAdapter(DataItemInfo item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.TypeId != ItemTypeId.DataSourceHost)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemType, item.TypeId));
            }

            // The address is looked up in two steps. First the discovery data for the item id is
            // tried, but not during setup. If that gives nothing, the public address derived from
            // the host name is used.
            string address = null;
            DataVaultServerDiscoveryData discoveryData;
            if (!Cache.IsSetupInternal && 
                m_DataVaultServiceDiscoveryClient.TryGetDataVaultServerDiscoveryData(out discoveryData, item.Id))
            {
                address = discoveryData.Address;
            }

            if (address == null)
            {
                address = DataServiceAddressBuilder.GetPublicAddress(item.Name);
            }

            // Reading LocalDataServiceId may make a server identification call to localhost the
            // first time it is used.
            bool localIds = (item.Id == LocalDataServiceId);
            string serviceAddress = address;
            
            // An adapter is created when an address was found, or when the item is the local data
            // service even without an address. Otherwise a DataAdapterException naming the host is
            // thrown.
            if (!string.IsNullOrEmpty(address) || localIds)
            {
                Log.DebugFormat("[{0}] CreateChildAdapter Host=\"{1}\" PublicAddress=\"{2}\" InternalService=\"{3}\"", this.Cache.CacheId, item.Name, serviceAddress, localIds);
                return new DataSourceHostAdapter(this.Cache, serviceAddress, localIds);
            }

            string errorMessage = string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateDataSourceAdapterNoAddress, item.Name);
            throw new DataAdapterException(errorMessage);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only a flag is set and nothing is released, so repeated Dispose calls have no
            // further effect.
            if (!this.m_Disposed)
            {
                this.m_Disposed = true;
            }
        }

        private Guid LocalDataServiceId
        {
            get
            {
                // Guid.Empty marks "not fetched yet". If GetServerIdentification throws, the field
                // stays empty and the next read retries the lookup.
                if (this.m_LocalDataServiceId == Guid.Empty)
                {
                    var serverIds = GetServerIdentification("localhost");
                    this.m_LocalDataServiceId = serverIds.Id;
                }

                return this.m_LocalDataServiceId;
            }
        }

        private bool IsLocalHost(string hostName)
        {
            // The host name is wrapped in a URI only so that Uri.IsLoopback can recognise loopback
            // names and addresses. The machine's own DNS name also counts as local, compared
            // case-insensitively.
            Uri uri = new UriBuilder("chrom", hostName).Uri;
            return uri.IsLoopback || string.Equals(hostName, System.Net.Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase);
        }

        private Exception GetFailedDataSourceHostException(string name)
        {
            lock (FailedHosts)
            {
                // Lower-casing with the invariant culture makes lookups case-insensitive and
                // matches the keys written by AddToFailedDataSourceHosts.
                name = name.ToLower(CultureInfo.InvariantCulture);
                if (FailedHosts.Contains(name))
                {
                    var failedHost = FailedHosts[name];
                    // Expired entries are removed lazily on lookup. Returning null lets the caller
                    // try the remote lookup again.
                    if (failedHost.HasExpired)
                    {
                        FailedHosts.Remove(name);
                        return null;
                    }
                    return failedHost.Exception;
                }
                return null;
            }
        }

        private void AddToFailedDataSourceHosts(string name, Exception exception)
        {
            name = name.ToLower(CultureInfo.InvariantCulture);
            lock (FailedHosts)
            {
                // Any existing entry is removed first, so only the latest exception is stored for
                // a name.
                if (FailedHosts.Contains(name))
                {
                    FailedHosts.Remove(name);
                }
                
                FailedHosts.Add(new FailedDataSourceHost(name, exception));
            }
        }

        private static FailedDataSourceHostCollection FailedHosts
        {
            get
            {
                return RootAdapter.s_FailedHosts;
            }
        }

        private DataItemInfo GetServerIdentification(string hostName)
        {
            string serviceAddress;
            if (IsLocalHost(hostName))
            {
                // Local hosts get an empty service address instead of a derived public one.
                serviceAddress = string.Empty;
            }
            else
            {
                serviceAddress = DataServiceAddressBuilder.GetPublicAddress(hostName);
            }

            // A new client is created on each call, so every identification is a fresh remote
            // query.
            DataServerServiceClient dataServerServiceClient = new DataServerServiceClient(serviceAddress);

            return dataServerServiceClient.GetServerIdentification();
        }

        private static log4net.ILog Log
        {
            get { return RootAdapter.s_Log; }
        }

        private readonly ItemCache m_Cache;
        /// <summary>
        /// A single static logger is shared by all instances and reached through the Log property.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(RootAdapter)));
        private bool m_Disposed;
        private Guid m_LocalDataServiceId = Guid.Empty;

        // A list of local IDataSourceHosts has been created that did not exist when the application was deployed.  This makes it
        //  difficult to remove a data source host from the name resolver dll, so this collection avoids many unnecessary lookups
        //  to IDataVaultHost1.IDataVaultService.GetServerIdentity
        private static readonly FailedDataSourceHostCollection s_FailedHosts = new FailedDataSourceHostCollection();
        /// <summary>
        /// Used for server listing, relative ids and discovery data, all keyed by server id.
        /// </summary>
        private readonly IDataVaultServiceDataDiscoveryClient m_DataVaultServiceDiscoveryClient;
    }
}
