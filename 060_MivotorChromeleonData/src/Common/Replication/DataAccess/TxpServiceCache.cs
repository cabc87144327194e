namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    using log4net;

    using System;
    using System.Runtime.Caching;
    using System.Threading;

    using JetBrains.Annotations;

    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Common.Replication.Client;
    using Mivotor.Chromeleon.Data.Server.Replication;
    using Mivotor.Common.Utilities;
    using System.Collections.Generic;

    /// <summary>
    /// Caching is done here for all states which do not change on service side.
    /// The states could be changed while the application is running but it is not
    /// scenario which is planned in near future. 
    /// 
    /// During Caching we use shared cache as a basis which is available everywhere.
    /// You can run into problems if you change data base aliases or shuffle data vaults
    /// around. 
    /// </summary>
    public sealed class TxpServiceCache : ITxpServiceCache
    {
        /// <summary>
        /// Every cached kind shares this one store. Keys are built as "prefix-value" strings, so
        /// entries of different kinds are kept apart only by their prefix.
        /// </summary>
        private readonly ObjectCache m_CacheInstance;

        /// <summary>
        /// Maps a transaction pack item id to its own item id map. The outer dictionary is guarded
        /// by m_SequenceMapListLock; the inner maps are read after that lock is released.
        /// </summary>
        [NotNull]
        private readonly IDictionary<Guid, IDictionary<Guid, Guid>> m_SequenceMapList;

        /// <summary>
        /// This lock is used to prevent several Add calls for item id item 
        /// id maps at the same time. This is necessary as a caller of this service
        /// may want to increase an already existing mapping list. 
        /// </summary>
        private readonly ReaderWriterLockSlim m_MemoryCacheLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Protects against multiple access to <see cref="m_SequenceMapList"/>.
        /// </summary>
        private readonly object m_SequenceMapListLock = new object();

        /// <summary>
        /// Data vault properties are not changed over time so caching them isn't dangerous. 
        /// Key to access properties in cache by key, might be updated because M$
        /// doesn't support reading cached data by given key pattern. 
        /// </summary>
        private readonly string m_DvPropsCacheKeyPrefix = "dvProps";

        /// <summary>
        /// Flags if a data vault supports the sequence planning.
        /// </summary>
        private readonly string m_SupportsReplicatedSequencesPrefix = "dvSupportsReplication";

        /// <summary>
        /// Prefix for last known operation statuses. Unlike the data vault entries, these expire at
        /// a fixed time rather than on a sliding basis.
        /// </summary>
        private readonly string m_OperationStatusPrefix = "taskOperationStatus";

        /// <summary>
        /// Constructs and caches cache key from data vault uri
        /// </summary>
        private readonly string m_DvDiscoveryCacheKeyPrefix = "dvDiscoveryData";

        /// <summary>
        /// Constructs a cache based on the default memory cache and an item id map list
        /// whose entries time out.
        /// </summary>
        public TxpServiceCache()
            : this(MemoryCache.Default, new ConcurrentTimeoutDictionary<Guid, IDictionary<Guid, Guid>>(new SimpleDateTimeProvider(), ReplicationSettings.Default.ItemIdItemIdTimeout))
        {
        }

        /// <summary>
        /// Lets the caller supply the cache and the map list, for example a private cache in tests.
        /// Both must be non-null.
        /// </summary>
        internal TxpServiceCache([NotNull] ObjectCache cacheInstance, [NotNull] IDictionary<Guid, IDictionary<Guid, Guid>> sequenceMapList)
        {
            if (cacheInstance == null)
            {
                throw new ArgumentNullException("cacheInstance");
            }
            if (sequenceMapList == null)
            {
                throw new ArgumentNullException("sequenceMapList");
            }
            m_MemoryCacheLock.EnterWriteLock();
            try
            {
                s_Log.DebugFormat("New Memory cache instance created.");
                m_CacheInstance = cacheInstance;
            }
            finally
            {
                m_MemoryCacheLock.ExitWriteLock();
            }
            lock (m_SequenceMapListLock)
            {
                m_SequenceMapList = sequenceMapList;
            }
        }

        [NotNull] private static readonly ILog s_Log = LogManager.GetLogger(typeof (TxpServiceCache));

        /// <summary>
        /// Removes the item id item id mapping for the given sequence item id
        /// from the cache.
        /// </summary>
        /// <param name="sequenceItemId">Unique id of a transaction pack item which has been executed on the service side.
        /// Could be sequence item id, batch item id or any other transaction pack item id.</param>
        public void RemoveCachedItemIdItemIdMap(Guid sequenceItemId)
        {
            lock (m_SequenceMapListLock)
            {
                // Removing an id that has no mapping does nothing.
                if (m_SequenceMapList.ContainsKey(sequenceItemId))
                {
                    m_SequenceMapList.Remove(sequenceItemId);
                }
            }
        }

        /// <summary>
        /// Gets cached <see cref="DataVaultProperties"/> for given data vault uri or requests
        /// them via replication service client and add a key-value tuple to <see cref="ObjectCache"/>.
        /// </summary>
        /// <param name="dataVaultUrl">Uri for the data vault in question</param>
        /// <returns>The data vault properties or null (in case of Exception)</returns>
        [CanBeNull]
        public DataVaultProperties GetOrAddCachedDataVaultProperties([NotNull] Uri dataVaultUrl)
        {
            if (dataVaultUrl == null)
            {
                throw new ArgumentNullException("dataVaultUrl");
            }
            DataVaultProperties dataVaultProperties = null;
            // Construct cache key from url request
            string cacheKey = string.Format("{0}-{1}", m_DvPropsCacheKeyPrefix, dataVaultUrl);
            // Try to reuse last known value before
            if (m_CacheInstance.Contains(cacheKey))
            {
                m_MemoryCacheLock.EnterReadLock();
                try
                {
                    s_Log.DebugFormat("Reading cache key '{0}'", cacheKey);
                    CacheItem cacheItem = m_CacheInstance.GetCacheItem(cacheKey);
                    // A value of another type under this key counts as a miss and leads to a new
                    // request.
                    dataVaultProperties = cacheItem != null ? cacheItem.Value as DataVaultProperties : null;
                }
                finally
                {
                    m_MemoryCacheLock.ExitReadLock();
                }
                // Return the content if found (Cached data vault properties *should* never be null)
                if (dataVaultProperties != null)
                {
                    s_Log.DebugFormat("Return cached data vault properties.");
                    return dataVaultProperties;
                }
            }
            // Get the new content if not found
            // This is done over the remote client which could generate several TimeoutExceptions
            // if the Timeout is not big or not adjusted to server hardware in question
            s_Log.DebugFormat("Requesting data vault properties.");
            // Yields null rather than throwing when the request fails; the exception is logged
            // inside that method.
            dataVaultProperties = GetDataVaultPropertiesViaServiceRequest(dataVaultUrl);
            // If data properties can't be received (shouldn't be happen) return 
            // no transaction pack support
            if (dataVaultProperties == null)
            {
                s_Log.DebugFormat("Returning NULL data vault properties.");
                // Null results are never cached, so the next call asks the server again.
                return null;
            }
            // Build cache item from key in combination with data vault properties 
            // Sort of transactional mechanism can be imagine here (download and add later)
            // Data vault properties are not changed over time but here we have a 
            // sliding cache time set which lasts at least over the transaction pack lifes time
            CacheItemPolicy cacheItemPolicy = new CacheItemPolicy
            {
                // Data vault properties should stay together at least as long as 
                // a transaction pack lasts
                SlidingExpiration = new TimeSpan(0, 0, 5, 0)
            };
                
            m_MemoryCacheLock.EnterReadLock();
            try
            {
                s_Log.DebugFormat("Adding cache key '{0}'", cacheKey);
                // ObjectCache.Add never replaces an existing entry. If another thread cached this
                // key in the meantime, its value stays in the cache and this one is only returned.
                // With the five minute sliding expiration, the entry lives as long as it is read
                // at least once every five minutes.
                m_CacheInstance.Add(new CacheItem(cacheKey, dataVaultProperties), cacheItemPolicy);
            }
            finally
            {
                m_MemoryCacheLock.ExitReadLock();
            }
            s_Log.DebugFormat("Returning requested data vault properties.");
            return dataVaultProperties;
        }

        /// <summary>
        /// Gets replicated sequences supported flag from data vault 
        /// and caches it if a new value is being received. 
        /// </summary>
        /// <returns>true if replicated sequence is supported</returns>
        public bool GetNewOrCachedSupportsReplicatedSequenceStatus(Uri dataVaultUrl)
        {
            if (dataVaultUrl == null)
            {
                throw new ArgumentNullException("dataVaultUrl");
            }
            // flag if replication is supported
            bool replicationSupported = false;
            // Kept apart from the flag because a cached false is a valid answer and must not be
            // taken for a miss.
            bool found = false;
            // Try to reuse last known value before
            string cacheKey = string.Format("{0}-{1}", m_SupportsReplicatedSequencesPrefix, dataVaultUrl);
            // Try to reuse last known value first
            if (m_CacheInstance.Contains(cacheKey))
            {
                m_MemoryCacheLock.EnterReadLock();
                try
                {
                    s_Log.DebugFormat("Reading cache key '{0}'", cacheKey);
                    CacheItem cacheItem = m_CacheInstance.GetCacheItem(cacheKey);
                    found = (cacheItem != null) && (null != cacheItem.Value);
                    if (found)
                    {
                        replicationSupported = (bool) cacheItem.Value;
                    }
                }
                finally
                {
                    m_MemoryCacheLock.ExitReadLock();
                }
                // Return the content if found (Cached data vault properties *should* never be null)
                if (found)
                {
                    s_Log.DebugFormat("Return cached value for replication support");
                    return replicationSupported;
                }
            }
            // Get the new content if not found
            // This is done over the remote client which could generate several TimeoutExceptions
            // if the Timeout is not big or not adjusted to server hardware in question
            s_Log.DebugFormat("Requesting replication support.");
            try
            {
                replicationSupported = RemoteDataVaultVersionsQuery.IsDataVaultSupportingReplicationService(dataVaultUrl);
            }
            catch (Exception ex)
            {
                s_Log.Error("Could not retrieve a value to find out if replication is supported for URI='" + dataVaultUrl + "' or not.", ex);
                // On failure, false is returned and nothing is cached, so a later call tries the
                // query again.
                return replicationSupported;
            }
            // Build cache item from key in combination with data vault properties 
            // Sort of transactional mechanism can be imagine here (download and add later)
            // Data vault properties are not changed over time but here we have a 
            // sliding cache time set which lasts at least over the transaction pack lifes time
            CacheItemPolicy cacheItemPolicy = new CacheItemPolicy
            {
                // Data vault properties should stay together at least as long as 
                // a transaction pack lasts, and atm we assume that they could remain together for ever...
                SlidingExpiration = new TimeSpan(0, 0, 5, 0)
            };
                
            m_MemoryCacheLock.EnterWriteLock();
            try
            {
                s_Log.DebugFormat("Adding cache key '{0}'", cacheKey);
                // As with the properties, an entry already present for this key is kept and not
                // overwritten.
                m_CacheInstance.Add(new CacheItem(cacheKey, replicationSupported), cacheItemPolicy);
            }
            finally
            {
                m_MemoryCacheLock.ExitWriteLock();
            }
            s_Log.DebugFormat("Returning requested replication support.");
            return replicationSupported;
        }

        private RemoteDataVaultVersionsQuery m_RemoteDataVaultVersionsQuery;

        private RemoteDataVaultVersionsQuery RemoteDataVaultVersionsQuery
        {
            // Created lazily on first use and without a lock, so two threads may each create an
            // instance.
            get { return m_RemoteDataVaultVersionsQuery ?? (m_RemoteDataVaultVersionsQuery = new RemoteDataVaultVersionsQuery(this)); }
        }


        /// <summary>
        /// Gets the last known status of the given operation task. 
        /// </summary>
        /// <param name="operationTaskId">The last known status of the given operation task. 
        /// This is not necessarily the most up-to-date status.</param>
        /// <param name="result">Out parameter contains last known status if operation was found 
        /// in cache. Null if operation was not cached. After the caller calls this method parameter value
        /// could be saved without null reference check.</param>
        /// <returns>True if last known status of the given operation task was returned successfully, false otherwise.</returns>
        public bool GetLastKnownStatus([NotNull] OperationTaskId operationTaskId, out OperationStatusResponse result)
        {
            bool found = false;

            if (operationTaskId == null)
            {
                throw new ArgumentNullException("operationTaskId");
            }
            // Result is null whenever false is returned. It can also be null with true if the
            // stored value is not an OperationStatusResponse.
            result = null;
            // Try to reuse last known value first
            string cacheKey = string.Format("{0}-{1}", m_OperationStatusPrefix, operationTaskId.InternalGuid);
            if (m_CacheInstance.Contains(cacheKey))
            {
                // Now try to get the last known operation status from cache 
                m_MemoryCacheLock.EnterReadLock();
                try
                {
                    s_Log.DebugFormat("Reading cache key '{0}'", cacheKey);
                    CacheItem cacheItem = m_CacheInstance.GetCacheItem(cacheKey);

                    found = (cacheItem != null) && (null != cacheItem.Value);
                    if (found)
                    {
                        result = cacheItem.Value as OperationStatusResponse;
                    }
                }
                finally
                {
                    m_MemoryCacheLock.ExitReadLock();
                }
            }
            return found;
        }

        /// <summary>
        /// Sets the last know status of the given operation task 
        /// which will expire in the given time out. 
        /// </summary>
        /// <param name="operationTaskId">The id of the operation task which is set.</param>
        /// <param name="lastKnownStatus">The last known task operation status 
        /// which won't be <code>null</code>.</param>
        /// <param name="expirationTimeOut">Time after the status of the operation task expires in the cache.</param>
        public void SetLastKnownOperationStatus([NotNull] OperationTaskId operationTaskId, [NotNull] OperationStatusResponse lastKnownStatus, TimeSpan expirationTimeOut)
        {
            if (operationTaskId == null)
            {
                throw new ArgumentNullException("operationTaskId");
            }
            if(lastKnownStatus == null)
            {
                throw new ArgumentNullException("lastKnownStatus");
            }
            string cacheKey = string.Format("{0}-{1}", m_OperationStatusPrefix, operationTaskId);
            // Expiry is absolute in local time. For example, a 30 second timeout set at 10:00:00
            // expires at 10:00:30 however often the entry is read.
            DateTime absoluteExpirationDate = DateTime.Now.Add(expirationTimeOut);

            CacheItemPolicy cacheItemPolicy = new CacheItemPolicy
            {
                AbsoluteExpiration = absoluteExpirationDate
            };
            m_MemoryCacheLock.EnterWriteLock();
            try
            {
                s_Log.DebugFormat("Adding cache key '{0}'", cacheKey);
                // Add keeps an unexpired entry already stored under this key, so a newer status
                // for the same key is not stored until the old one expires.
                m_CacheInstance.Add(new CacheItem(cacheKey, lastKnownStatus), cacheItemPolicy);
            }
            finally
            {
                m_MemoryCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Gets cached <see cref="DataVaultDiscoveryData"/> for given data vault uri or requests
        /// them via replication service client and add a key-value tuple to <see cref="ObjectCache"/>.
        /// </summary>
        /// <param name="dataVaultUri">Uri for the data vault in question</param>
        /// <returns>Data vault discovery data or null (i.e. in case of Exception when asking for that data)</returns>
        public DataVaultDiscoveryData GetOrAddDataVaultDiscoveryData(Uri dataVaultUri)
        {
            if (dataVaultUri == null)
            {
                throw new ArgumentNullException("dataVaultUri");
            }
            DataVaultDiscoveryData dataVaultDiscoveryData = null;
            // Construct cache key from url request
            string cacheKey = string.Format("{0}-{1}", m_DvDiscoveryCacheKeyPrefix, dataVaultUri);
            // Try to reuse last known value before
            if (m_CacheInstance.Contains(cacheKey))
            {
                s_Log.DebugFormat("Reading cache key '{0}'", cacheKey);
                m_MemoryCacheLock.EnterReadLock();
                try
                {
                    CacheItem cacheItem = m_CacheInstance.GetCacheItem(cacheKey);
                    dataVaultDiscoveryData = cacheItem != null ? cacheItem.Value as DataVaultDiscoveryData : null;
                }
                finally
                {
                    m_MemoryCacheLock.ExitReadLock();
                }
                // Return the content if found
                if (dataVaultDiscoveryData != null)
                {
                    s_Log.DebugFormat("Return cached data vault discovery data.");
                    return dataVaultDiscoveryData;
                }
            }
            // Get the new content if not found
            // This is done over the remote client which could generate several TimeoutExceptions
            // if the Timeout is not big or not adjusted to server hardware in question
            s_Log.DebugFormat("Requesting data vault discovery data.");
            // Like the properties, a null discovery result is returned but not cached.
            dataVaultDiscoveryData = DataVaultUriDiscovery.GetDataVaultDiscoveryData(dataVaultUri);
            // In case of data exception for all relevant data (i.e. serial number) return null
            if (dataVaultDiscoveryData == null)
            {
                s_Log.DebugFormat("Returning NULL data vault discovery data.");
                return null;
            }
            // Build cache item from key in combination with data vault properties 
            // Sort of transactional mechanism can be imagine here (download and add later)
            // Data vault properties are not changed over time but here we have a 
            // sliding cache time set which lasts at least over the transaction pack lifes time
            CacheItemPolicy cacheItemPolicy = new CacheItemPolicy
            {
                // Data vault discovery data is not changed over time so long sliding cache time is set
                SlidingExpiration = new TimeSpan(0, 0, 1, 0)
            };
            m_MemoryCacheLock.EnterWriteLock();
            try
            {
                s_Log.DebugFormat("Adding cache key '{0}'", cacheKey);
                // The one minute sliding expiration keeps discovery data only while it is read at
                // least once a minute.
                m_CacheInstance.Add(new CacheItem(cacheKey, dataVaultDiscoveryData), cacheItemPolicy);
            }
            finally
            {
                m_MemoryCacheLock.ExitWriteLock();
            }
            s_Log.DebugFormat("Returning requested data vault discovery data.");
            return dataVaultDiscoveryData;
        }

        private IDataVaultUriDiscovery m_DataVaultUriDiscovery;

        private IDataVaultUriDiscovery DataVaultUriDiscovery
        {
            // Resolved once from the ServiceLocator and reused for all later calls.
            get { return m_DataVaultUriDiscovery ?? (m_DataVaultUriDiscovery = ServiceLocator.GetService<IDataVaultUriDiscovery>()); }
        }

        /// <summary>
        /// Requests the cached new id for the setting of the given sequence item id.
        /// </summary>
        /// <param name="sequenceItemId">Unique id of a transaction pack item which has been executed on the service side.
        /// Could be sequence item id, batch item id or any other transaction pack item id.</param>
        /// <param name="itemId">The id of the item on the client side for which a new id should requested.</param>
        /// <param name="mappedGuid">Out parameter for the new id of the given item id on the service side.</param>
        /// <returns>True if the give 'mappedGuid' could be set.</returns>
        public bool TryGetCachedMappedItemId(Guid sequenceItemId, Guid itemId, out Guid mappedGuid)
        {
            mappedGuid = Guid.Empty;
            IDictionary<Guid, Guid> mappedGuidMap;
            lock (m_SequenceMapListLock)
            {
                // The lock covers only the outer lookup. The inner map is read afterwards without
                // it.
                if (!m_SequenceMapList.TryGetValue(sequenceItemId, out mappedGuidMap))
                {
                    return false;
                }
            }
            // A null map stored for this id counts as no mapping.
            if (mappedGuidMap != null)
            {
                return mappedGuidMap.TryGetValue(itemId, out mappedGuid);
            }
            return false;
        }

        private static DataVaultProperties GetDataVaultPropertiesViaServiceRequest(Uri dataVaultUrl)
        {
            // Default host name is unknown
            string hostName = "unknown local host name";
            try
            {
                hostName = UriHelper.LocalHostName;
                var loadBalancer = DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(dataVaultUrl, false);
                // The server is reached directly through a database facade when the data vault
                // host is this machine, or when any load balancer node is this machine. Otherwise
                // the request goes through the load balanced replication client.
                if (UriHelper.IsHostLocal(dataVaultUrl.Host) || IsHostLoadBalanced(loadBalancer))
                {
                    IDataVaultServiceFacadeFactory serviceFacadeFactory = new DataVaultServiceFacadeFactory();

                    using (IDataVaultServiceFacade dataVaultServiceFacade =
                               serviceFacadeFactory.CreateDataVaultServiceFacadeInstance(dataVaultUrl))
                    {
                        s_Log.Debug(
                            string.Format(
                                "On '{1}' a database access instance is used to load data vault properties of '{0}'",
                                dataVaultUrl, hostName));
                        // A null facade yields null properties instead of an exception.
                        return dataVaultServiceFacade == null ? null : dataVaultServiceFacade.GetDataVaultProperties();
                    }
                }
                s_Log.Debug(
                    string.Format(
                        "On '{0}' the replication service request to load data vault properties of '{1}'",
                        hostName, dataVaultUrl));
                {
                    var clientFacade =
                        LoadBalancedTxpExecutionClient.Create(loadBalancer);
                    return clientFacade.GetDataVaultProperties(dataVaultUrl);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including in host resolution and load balancer lookup, is logged
                // here and turned into a null result.
                s_Log.Error("On '" + hostName + "' getting data vault properties of remote data vault [" +
                            dataVaultUrl + "] failed.", ex);
            }
            return null;
        }

        private static bool IsHostLoadBalanced(IDataVaultLoadBalancer loadBalancer)
        {
            // One local node is enough to treat the data vault as reachable from this host.
            foreach (LoadBalancer node in loadBalancer)
            {
                if (UriHelper.IsHostLocal(node.HostName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets or updates the item id item id mapping from the cach for the given sequence item id.
        /// </summary>
        /// <param name="sequenceItemId">Unique id of a transaction pack item which has been executed on the service side.
        /// Could be sequence item id, batch item id or any other transaction pack item id.</param>
        /// <param name="itemIdItemIdMap">The new item id item id map with one additional entry for sequence item id,
        /// free item id to server task id (we do not differ between originator guid and real used transaction pack item id).</param>
        public void SetOrUpdateItemIdItemIdMapToCache(Guid sequenceItemId, IDictionary<Guid, Guid> itemIdItemIdMap)
        {
            lock (m_SequenceMapListLock)
            {
                IDictionary<Guid, Guid> alreadyStoredItemIdItemIdMap;
                if (!m_SequenceMapList.TryGetValue(sequenceItemId, out alreadyStoredItemIdItemIdMap))
                {
                    // Stores the caller's dictionary itself, not a copy. Later merges write into
                    // that same object.
                    m_SequenceMapList.Add(sequenceItemId, itemIdItemIdMap);
                }
                else
                {
                    // replace map content
                    foreach (var knownIdCombinations in itemIdItemIdMap)
                    {
                        // Existing keys are overwritten and other keys are kept. For example, a
                        // stored map {A:1, B:2} merged with {B:3, C:4} gives {A:1, B:3, C:4}.
                        alreadyStoredItemIdItemIdMap[knownIdCombinations.Key] = knownIdCombinations.Value;
                    }
                }
            }
        }
    }
}
