/*
 * Gives the data cache access to one data vault by sending each load request to a CacheItemMapper
 * picked for the item's type, and wrapping every call in retry, timing and error handling. The
 * constructor works out the vault service address and load balancer. It then uses reflection to
 * build one mapper for each concrete CacheItemMapper subclass found in the assemblies of the known
 * item types. Most public load methods check their arguments and run a private Internal
 * counterpart inside RetryQuery, passing the result out through a closure variable. On failure
 * they turn the exception into an adapter exception, log it with the connection id and rethrow it.
 * Schema members call Connect or ConnectDatabase before handing the work to the data source
 * mapper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Transactions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.DataTransfer;
using Mivotor.Chromeleon.Data.Replication;
using Mivotor.Chromeleon.Data.Server;
using Transaction = System.Transactions.Transaction;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Handles access to a Chromeleon data vault
    /// </summary>
    internal partial class DbConnectionAdapter : BaseDataSourceConnectionAdapter, IDataSourceAdapter, IConnectionAdapter, IDisposable, ISupportDataBaseQuery, IDatabaseSchemaVersionProvider, IConnectionMetadataProvider
    {
        // Note: This Guid represents an empty reference
        public static readonly Guid NullItemId = Guid.Empty;

        /// <summary>
        /// Errors and timings go to two separate loggers, so the PerformanceTimer output of the
        /// load methods can be switched on or filtered apart from the error logging.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(DbConnectionAdapter)));
        private static readonly log4net.ILog s_PerformanceLog = log4net.LogManager.GetLogger(LogNames.PerformanceName(typeof(DbConnectionAdapter)));

        /// <summary>
        /// Static, so one set of data source ids is shared by every adapter instance in the
        /// process, not kept per connection.
        /// </summary>
        private static readonly Wintellect.PowerCollections.Set<Guid> s_SilentlyUpdatedDataSources = new Wintellect.PowerCollections.Set<Guid>();

        private readonly Chromeleon7DataVaultConnectionParameters m_ConnectionParameters;
        private RawFileServerClientManager m_RawFileServerClientManager;
        private readonly IDataVaultLoadBalancer m_DataVaultLoadBalancer;

        /// <summary>
        /// Holds the reflection-built mappers keyed by the CLR type each one handles; it is created
        /// empty together with the instance and filled by the constructor.
        /// </summary>
        private readonly Dictionary<Type, CacheItemMapper> m_ItemAdapters = new Dictionary<Type, CacheItemMapper>();
        /// <summary>
        /// Unlike the type-keyed map above, this ItemTypeId-keyed map is not set here and starts
        /// out null.
        /// </summary>
        private Dictionary<ItemTypeId, CacheItemMapper> m_DbItemAdapters;

        private ConnectionManager m_ConnectionManager;

        private ConnectionMetadata m_ConnectionMetadata;

        private DataSourceMapper m_DataSourceAdapter;
        private readonly DataItemInfo m_DataSourceInfo;
        private TransactionLogMapper m_TransactionLogMapper;
        private TransactionLogDataMapper m_TransactionLogDataMapper;
        private IdentityMapper m_IdentityMapper;
        private RoleMapper m_RoleMapper;
        private ObjectAuditTrailMapper m_AuditTrailMapper;

        private DataVaultExceptionHelper m_ExceptionHelper;

        private DataVaultService m_DataVaultService;
        private CurrentTransactionNumberManager m_CurrentTransactionNumberManager;

        private ItemAuditTrailMapper m_ItemAuditTrailMapper;

        private CommandManager m_CommandManager;

        private IItemCacheBasedTxpExecutor m_ItemCacheBasedTxpExecutor;

        /// <summary>
        /// A single Random per adapter instance, created once rather than per use.
        /// </summary>
        private readonly Random m_RetryWaitRandom = new Random();

        /// <summary>
        /// Starts as true for every new adapter.
        /// </summary>
        private bool m_CanUnloadNow = true;

        public DbConnectionAdapter(IParentAdapter parentAdapter, DataItemInfo item,
            Chromeleon7DataVaultConnectionParameters connectionParameters, DataSourceServiceClient dataSourceService)
            : base(parentAdapter.Cache, dataSourceService)
        {
            // Both checks run before any field is set, so a null item or null parameters stop
            // construction before the load balancer or mappers are built.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (connectionParameters == null)
            {
                throw new ArgumentNullException(nameof(connectionParameters));
            }

            m_ConnectionParameters = connectionParameters;
            m_DataSourceInfo = item;

            // When the service reports no address, a default net.tcp URI is built for localhost on
            // port 1325, using the vault item's name as the path; otherwise the reported address
            // is parsed as given.
            var dataVaultServiceAddress = string.IsNullOrEmpty(dataSourceService.Address)
                ? new UriBuilder("net.tcp", "localhost", 1325, item.Name).Uri
                : new Uri(dataSourceService.Address);
            // The load balancer comes from a shared manager keyed by the service address and the
            // configured file servers, and the unit-test flag of the cache is passed along.
            m_DataVaultLoadBalancer = DataVaultLoadBalancerManager.GetDataVaultLoadBalancer(dataVaultServiceAddress, connectionParameters.FileServers, Cache.IsUnitTestInternal);

            DiscoveryClient = new DataDiscoveryClient(parentAdapter.Cache.IsUnitTestInternal);
            DataTransferMapping = new DataTransfer.DataTransferMapping();

            // Several item types can live in one assembly, so the list is de-duplicated to keep
            // any assembly from being scanned twice and any mapper from being registered twice.
            var assemblies = new List<Assembly>();

            // Get a list of all assemblies that contain CacheItemMapper classes

            foreach (var itemType in ItemTypeCollection.KnownTypes)
            {
                var assembly = itemType.ClassType.Assembly;
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            }

            // Iterate over the above list of assemblies and call all adapter constructors

            foreach (var assembly in assemblies)
            {
                // Every type in each collected assembly is scanned, not just the known item types,
                // so any concrete CacheItemMapper subclass there gets an instance, whether or not
                // it matches a known type.
                foreach (var type in assembly.GetTypes())
                {
                    if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(CacheItemMapper)))
                    {
                        // Each mapper needs a constructor taking exactly one DbConnectionAdapter,
                        // public or non-public; the adapter passes itself, so mappers are built
                        // while the adapter is still being constructed.
                        var types = new[] { typeof(DbConnectionAdapter) };
                        var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, types, null);
                        var arguments = new object[] { this };
                        CacheItemMapper itemMapper;
                        try
                        {
                            // If GetConstructor found no matching constructor, this call throws a
                            // NullReferenceException, which the general catch below turns into a
                            // DataAdapterException naming the type.
                            itemMapper = (CacheItemMapper)constructor.Invoke(arguments);
                        }
                        catch (TargetInvocationException ex)
                        {
                            // Reflection wraps errors thrown by the mapper's constructor in
                            // TargetInvocationException; a missing Oracle provider is passed on
                            // unwrapped so callers see that exact exception type, and any other
                            // error becomes a DataAdapterException.
                            if (ex.InnerException is OracleProviderNotInstalledException)
                            {
                                throw ex.InnerException;
                            }

                            throw new DataAdapterException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateAdapter, type),
                                ex.InnerException);
                        }
                        catch (Exception ex)
                        {
                            throw new DataAdapterException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateAdapter, type),
                                ex);
                        }

                        // Mappers are registered under the data item type they report, which is
                        // the key the ItemAdapter lookups in the load methods rely on.
                        ItemAdapters.Add(itemMapper.DataItemType, itemMapper);
                    }
                }
            }
        }

        #region DAL

        /// <summary>
        /// Loads the child item infos of a parent through the mapper for the parent's type; the
        /// result is whatever the last successful attempt inside RetryQuery assigned.
        /// </summary>
        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // Stays null unless an attempt inside RetryQuery finishes and assigns it.
            IEnumerable<DataItemInfo> children = null;

            try
            {
                RetryQuery(() =>
                {
                    children = LoadChildrenInternal(item);
                }, false);
            }
            catch (Exception ex1)
            {
                // Every load method shares this failure path: build a message naming the item, let
                // the exception helper wrap the exception, log it with the connection id and the
                // current stack trace, then rethrow.
                var errorMessage = String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadChildren, item);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadChildren Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), item);
                // The helper can hand back the original exception; in that case a bare throw keeps
                // its original stack trace, and only a new wrapper exception is thrown as a new
                // object.
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }

            return children;
        }

        private IEnumerable<DataItemInfo> LoadChildrenInternal(IParentItem item)
        {
            // The parent is cast to IDataItem to choose a mapper by its type, so the mapper that
            // loads the children is the parent's own mapper.
            var itemMapper = ItemAdapter(item as IDataItem);
            // The timer wraps only the mapper call and is disposed even when the call throws; each
            // retry attempt is timed separately.
            using (new PerformanceTimer("LoadChildren", item.ToString(), PerformanceLog))
            {
                return itemMapper.LoadChildren(item);
            }
        }

        public override void LoadData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            try
            {
                // No result is returned, since the mapper fills the data into the item it is
                // given.
                RetryQuery(() => { LoadDataInternal(item); }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, item);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadData Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), item);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }
        }

        private void LoadDataInternal(IDataItem item)
        {
            var itemMapper = ItemAdapter(item);
            using (new PerformanceTimer("LoadData", item.ToString(), PerformanceLog))
            {
                itemMapper.LoadData(item);
            }
        }

        /// <summary>
        /// Unlike LoadChildrenData, pre-fetching goes to the data source mapper for all children at
        /// once instead of a per-type item mapper.
        /// </summary>
        public override void LoadPreFetchedData(IParentItem parent, IList<IDataItem> children)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            try
            {
                RetryQuery(() =>
                {
                    LoadPreFetchedDataInternal(parent, children);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadChildrenData, parent, parent.GetType().Name);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadPreFetchedData Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), parent);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }
        }

        private void LoadPreFetchedDataInternal(IParentItem parent, IList<IDataItem> children)
        {
            // An empty child list returns at once without a database call or a timer entry.
            if (children.Count > 0)
            {
                using (new PerformanceTimer("LoadPreFetchedData", parent.ToString(), PerformanceLog))
                {
                    DataSourceAdapter.LoadPreFetchedData(parent, children);
                }
            }
        }

        /// <inheritdoc/>
        public override bool CanPrefetchData => true;

        /// <summary>
        /// Loads data for a batch of children of one parent in a single mapper call, for the given
        /// relation type between parent and children.
        /// </summary>
        public void LoadChildrenData(IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            if (children == null)
            {
                throw new ArgumentNullException(nameof(children));
            }

            try
            {
                RetryQuery(() =>
                {
                    LoadChildrenDataInternal(parent, children, relation);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadChildrenData, parent, parent.GetType().Name);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadChildrenData Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), parent);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }
        }

        private void LoadChildrenDataInternal(IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation)
        {
            // With no children nothing is loaded; otherwise the mapper is picked from the first
            // child's type alone, and that single mapper receives the whole list.
            if (children.Count > 0)
            {
                var item = children[0];
                var itemMapper = ItemAdapter(item);
                using (new PerformanceTimer("LoadChildrenData", parent.ToString(), PerformanceLog))
                {
                    itemMapper.LoadChildrenData(parent, children, relation);
                }
            }
        }

        /// <summary>
        /// Returns a map from a Guid key to the child infos found under it, for every parent in
        /// loadingParents beneath the grandparent.
        /// </summary>
        public IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildren(IParentItem grandparent, IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation)
        {
            if (grandparent == null)
            {
                throw new ArgumentNullException(nameof(grandparent));
            }

            if (loadingParents == null)
            {
                throw new ArgumentNullException(nameof(loadingParents));
            }

            // Starts as an empty dictionary, so if no attempt ever assigns it, an empty map rather
            // than null comes back.
            IDictionary<Guid, ICollection<DataItemInfo>> allChildInfos = new Dictionary<Guid, ICollection<DataItemInfo>>();

            try
            {
                RetryQuery(() =>
                {
                    allChildInfos = LoadGrandchildrenInternal(
                        grandparent, loadingParents, parentType, parentRelation);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadChildren, grandparent);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadGrandchildren Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), grandparent);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }

            return allChildInfos;
        }

        private IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildrenInternal(
            IParentItem grandparent, IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation)
        {
            // An empty parent list gives an empty dictionary without a query; otherwise the first
            // parent's type decides which mapper loads the grandchildren of all parents.
            if (loadingParents.Any())
            {
                IDataItem firstParent = loadingParents.First();
                CacheItemMapper itemMapper = ItemAdapter(firstParent);
                using (new PerformanceTimer("LoadGrandchildren", grandparent.ToString(), PerformanceLog))
                {
                    return itemMapper.LoadGrandchildren(grandparent, loadingParents, parentType, parentRelation);
                }
            }

            return new Dictionary<Guid, ICollection<DataItemInfo>>();
        }

        /// <summary>
        /// Loads the version of an item identified by the given transaction number, through the
        /// mapper for the original item's type.
        /// </summary>
        public IDataItem LoadVersion(IDataItem originalItem, long versionTransactionNumber)
        {
            if (originalItem == null)
            {
                throw new ArgumentNullException(nameof(originalItem));
            }

            IDataItem item = null;

            try
            {
                RetryQuery(() =>
                {
                    item = LoadVersionInternal(originalItem, versionTransactionNumber);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadVersion, originalItem);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadVersion Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), originalItem);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }

            return item;
        }

        /// <summary>
        /// The mapper returns the versioned item; the original item is passed in as the key and its
        /// ToString labels the timer.
        /// </summary>
        private IDataItem LoadVersionInternal(IDataItem originalItem, long versionTransactionNumber)
        {
            var itemMapper = ItemAdapter(originalItem);
            using (new PerformanceTimer("LoadVersion", originalItem.ToString(), PerformanceLog))
            {
                return itemMapper.LoadVersion(originalItem, versionTransactionNumber);
            }
        }

        /// <inheritdoc/>
        public override IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item)
        {
            // Unlike the other load methods, this one has no null check on item before the retry
            // loop starts.
            IList<IItemAuditTrailEntry> entries = null;

            try
            {
                RetryQuery(() =>
                {
                    entries = LoadItemAuditTrailInternal(item);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadObjectAuditTrail, item);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadItemAuditTrail Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), item);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }

            return entries;
        }

        private IList<IItemAuditTrailEntry> LoadItemAuditTrailInternal(IDataItem item)
        {
            var itemMapper = ItemAdapter(item);
            using (new PerformanceTimer("LoadItemAuditTrail", item.ToString(), PerformanceLog))
            {
                return itemMapper.LoadItemAuditTrail(item);
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item)
        {
            // Always returns a new empty list, without any database access or retry.
            return new List<ICm6HistoryEntry>();
        }

        public Version LoadTypeVersion(DataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // Starts as new Version(), that is 0.0, and is overwritten by the mapper's result once
            // an attempt succeeds.
            Version version = new Version();

            try
            {
                RetryQuery(() =>
                {
                    version = LoadTypeVersionInternal(item);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, item);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadTypeVersion Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), item);

                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }

            return version;
        }

        private Version LoadTypeVersionInternal(DataItem item)
        {
            var itemMapper = ItemAdapter(item);

            using (new PerformanceTimer("LoadTypeVersion", item.ToString(), PerformanceLog))
            {
                return itemMapper.LoadTypeVersion(item);
            }
        }

        #endregion

        #region DAO

        /// <inheritdoc/>
        public Version PresentSchemaVersion
        {
            // Reading the version goes through RetryQuery and the usual wrap-and-log path, with
            // the data source name in the message.
            get
            {
                try
                {
                    Version version = null;
                    RetryQuery(() =>
                    {
                        version = PresentSchemaVersionInternal;
                    }, false);
                    return version;
                }
                catch (Exception ex1)
                {
                    var errorMessage = String.Format(
                        CultureInfo.CurrentCulture, ErrorMessages.CannotReadDataSourceProperties, DataSourceInfo.Name);
                    var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                    Log.ErrorFormat("[{0}] PresentSchemaVersion\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace));
                    if (ex2 == ex1)
                    {
                        throw;
                    }

                    throw ex2;
                }
            }

            set
            {
                // Writing goes straight to the data source mapper, with no retry and no wrapping
                // of exceptions.
                DataSourceAdapter.SetPresentSchemaVersion(value);
            }
        }

        private Version PresentSchemaVersionInternal => DataSourceAdapter.PresentSchemaVersion;

        /// <inheritdoc/>
        public Version RecentSchemaVersion => SchemaVersions.RecentVersion;

        /// <inheritdoc/>
        public void CreateSchema()
        {
            // The database connection must exist before the tables are created, and the
            // compatibility details are written only after the tables exist, so these three steps
            // must keep this order.
            ConnectDatabase();

            // Create tables
            DataSourceAdapter.CreateSchema();

            // Store DataVault compatibility details
            InitializeCompatibility();
        }

        /// <inheritdoc/>
        public void UpdateSchema(ConnectionManager connectionManager)
        {
            // Connects first so that the data source mapper can reach the database while it
            // updates the schema.
            Connect();
            DataSourceAdapter.UpdateSchema(connectionManager);
        }

        /// <inheritdoc/>
        public bool CanUpdateSchema()
        {
            // Also connects first, so checking whether an update is possible already opens the
            // connection.
            Connect();
            return DataSourceAdapter.CanUpdateSchema();
        }

        /// <inheritdoc/>
        public DataVaultConnectionParameters ConnectionParameters => Chromeleon7ConnectionParameters;

        /// <inheritdoc/>
        public DataVaultSettings Settings
        {
            get
            {
                // Reads the settings inside RetryQuery but, unlike the load methods, has no catch
                // here, so a final failure reaches the caller without being wrapped or logged.
                DataVaultSettings settings = null;
                RetryQuery(() =>
                {
                    settings = SettingsInternal;
                }, false);
                return settings;
            }

            set
            {
                // Null is rejected, but the value is then cast with as, so a settings object of
                // another type is stored as null.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Chromeleon7Settings = value as Chromeleon7DataVaultSettingsAndConfiguration;
            }
        }

        private DataVaultSettings SettingsInternal => Chromeleon7Settings;

        /// <inheritdoc/>
        public bool GetOnlineStatus()
        {
            // Online status comes from the discovery client for this vault's id, not from a query
            // over the open connection.
            return DiscoveryClient.IsDataVaultOnline(DataSourceInfo.Id);
        }

        /// <inheritdoc/>
        public DatabaseSizeInfo GetDatabaseSizeInfo()
        {
            // A single attempt with no RetryQuery; a failure still goes through the same wrap, log
            // and rethrow path.
            try
            {
                return DataSourceAdapter.GetDatabaseSizeInfo();
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotGetDatabaseInformation);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] GetDatabaseSizeInfo\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace));
                if (ex1 == ex2)
                {
                    throw;
                }

                throw ex2;
            }
        }

        public bool SupportsRawFileService => true;

        /// <summary>
        /// Loads one named category of data into an existing item through its type's mapper; there
        /// is no null check, and the timer is labelled LoadLongData while the log entry says
        /// LoadDataLarge.
        /// </summary>
        public void LoadData(IDataItem item, string category)
        {
            try
            {
                RetryQuery(() => { LoadDataInternal(item, category); }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(
                    CultureInfo.CurrentCulture, ErrorMessages.CannotLoadData, item);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadDataLarge Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), item);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }
        }

        private void LoadDataInternal(IDataItem item, string category)
        {
            var itemMapper = ItemAdapter(item);
            using (new PerformanceTimer("LoadLongData", item.ToString(), PerformanceLog))
            {
                itemMapper.LoadData(item, category);
            }
        }

        /// <summary>
        /// Loads child infos of the parent across all their versions, using the parent's own mapper
        /// as LoadChildren does.
        /// </summary>
        public IEnumerable<DataItemInfo> LoadAllChildrenVersions(IParentItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // Stays null unless an attempt inside RetryQuery finishes and assigns it.
            IEnumerable<DataItemInfo> children = null;
            try
            {
                RetryQuery(() =>
                {
                    children = LoadAllChildrenVersionsInternal(parent);
                }, false);
            }
            catch (Exception ex1)
            {
                var errorMessage = String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotLoadChildren, parent);
                var ex2 = ExceptionHelper.CreateAdapterException(errorMessage, ex1);
                Log.ErrorFormat("[{0}] LoadVersionIndependentChildren Item=\"{2}\"\r\n{1}", ConnectionManager.ConnectionId, ex2.ExtendedMessage(Environment.StackTrace), parent);
                if (ex2 == ex1)
                {
                    throw;
                }

                throw ex2;
            }

            return children;
        }

        private IEnumerable<DataItemInfo> LoadAllChildrenVersionsInternal(IParentItem parent)
        {
            // As in LoadChildrenInternal, the parent is cast to IDataItem so that its type selects
            // the mapper.
            var itemMapper = ItemAdapter(parent as IDataItem);
            using (new PerformanceTimer("LoadAllChildrenVersions", parent.ToString(), PerformanceLog))
            {
                return itemMapper.LoadAllChildrenVersions(parent);
            }
        }
        #endregion
    }
}
