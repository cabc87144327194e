using System;
using Mivotor.Chromeleon.Data.Exceptions;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Transactions;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Locking;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The static API always acts on the instance in Current, never on an explicit one. The only
    /// disposal path shown is Dispose(), which calls Dispose(true).
    /// </summary>
    public sealed class ItemCache : CacheBase, IDisposable
    {
        #region private fields

        #region static fields
        /// <summary>
        /// Default MinimumCachedItemCount for cache item types. The constructor gives it to every
        /// type without a preset entry and caps preset entries at it through Math.Min.
        /// </summary>
        internal const int MinimumCachedItemCountDefault = 10;

        /// <summary>
        /// Default InitialLifeTime for cache item types. A preset type keeps its own value only
        /// when that value is lower, because the constructor takes Math.Min of the two.
        /// </summary>
        internal const int InitialLifeTimeDefault = 10;

        /// <summary>
        /// Because of ThreadStatic, each thread sees its own current cache, and that cache is null
        /// until code on that thread assigns Current.
        /// </summary>
        [ThreadStatic] private static ItemCache s_CurrentCache;

        /// <summary>
        /// Process-wide lock around the instance counter updates in the constructor and in Dispose,
        /// so that starting and stopping the data service cannot interleave between threads.
        /// </summary>
        private static readonly object s_SyncRoot = new object();
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(ItemCache)));
        private static readonly log4net.ILog s_PerformanceLog = log4net.LogManager.GetLogger("Performance.Data.Cache");

        /// <summary>
        /// Number of caches constructed and not yet disposed in the process. Going from 0 to 1
        /// starts the data service and going from 1 to 0 stops it.
        /// </summary>
        private static int s_CurrentInstances = 0;
        /// <summary>
        /// Incremented once per construction and never decremented, so each instance gets a
        /// distinct id, and the first one is 1.
        /// </summary>
        private static int s_TotalInstances = 0;
        #endregion

        /// <summary>
        /// Taken from s_TotalInstances and printed in brackets at the start of every log line of
        /// this instance, so several caches can be told apart in one log.
        /// </summary>
        private readonly int m_CacheId;

        #region private fields
        /// <summary>
        /// Maps the InterfaceType of each known type whose class derives from DataItem to an
        /// ItemTypeFactory bound to this cache. CreateFactoryDictionary fills it once in the
        /// constructor.
        /// </summary>
        private FactoryDictionary m_FactoryDictionary = null;

        /// <summary>
        /// Signature of the parameterless counters stored in m_StatisticsCallbacks. Each one
        /// computes its count when it is called, usually by scanning the whole cache.
        /// </summary>
        private delegate int StatisticsCallback();

        /// <summary>
        /// Capacity settings per class type, handed to the base class through the TypeSettings
        /// override. Three types are preset, and every other known cache item type gets default
        /// values in the constructor.
        /// </summary>
        private Dictionary<Type, ItemTypeCacheSettings> m_TypeSettings = new Dictionary<Type, ItemTypeCacheSettings>();

        /// <summary>
        /// Holds one callback per CacheStatisticsCounter. FillStatistics calls every entry, and
        /// GetCount calls a single one.
        /// </summary>
        private Dictionary<CacheStatisticsCounter, StatisticsCallback> m_StatisticsCallbacks = new Dictionary<CacheStatisticsCounter, StatisticsCallback>();

        /// <summary>
        /// Set at the end of the first Dispose(bool) run, so later Dispose calls only write their
        /// log line.
        /// </summary>
        private bool m_Disposed = false;

        /// <summary>
        /// Created in the constructor with this cache as its owner, and read through the
        /// CacheTransactionManager property, which warns when it is used from a thread that does
        /// not own the cache.
        /// </summary>
        private readonly CacheTransactionManager m_CacheTransactionManager;

        /// <summary>
        /// Created with this cache as its owner. FlushInternal and FlushMsSignalsInternal flush it
        /// and clean up its obsolete entries.
        /// </summary>
        private readonly MSAccessor m_MSAccessor;

        /// <summary>
        /// Comes from the constructor, and is a new MultiTransactionContext for the parameterless
        /// overload. Transaction lookups, state updates and item locking are all delegated to it.
        /// </summary>
        private readonly ITransactionContext m_TransactionContext;
        #endregion

        #region server only fields
        /// <summary>
        /// Connection adapters keyed by item id, each with a reference count. GetAdapter,
        /// AddAdapter and FreeAdapter maintain the counts.
        /// </summary>
        private readonly SharedAdapterCollection m_SharedAdapters = new SharedAdapterCollection();

        // list of IDataSource ids whose data is just being loaded or initialized
        private readonly List<Guid> m_BulkLoadingParentIds = new List<Guid>();
        #endregion

        /// <summary>
        /// Backs the static IsServer for this instance only. ReloadInternal also reads it to decide
        /// whether a missing segment is logged as a warning.
        /// </summary>
        private bool m_IsServer = false;

        private bool m_IsUnitTest = false;

        private bool m_IsSdk = false;

        /// <summary>
        /// The thread that last made this cache Current. The Current setter maintains it and
        /// CheckThread compares against it. It is null until the first assignment, so any
        /// CheckThread call before that logs a warning.
        /// </summary>
        private Thread m_OwningThread;

        /// <summary>
        /// The debug view created through reflection when the ShowCacheDebugView setting is true.
        /// It is typed as object because its type is only resolved at run time, and Dispose closes
        /// it.
        /// </summary>
        private object m_View;

        #endregion

        #region construction
        /// <summary>
        /// Create a new cache.
        /// </summary>
        public ItemCache()
            : this(new MultiTransactionContext())
        {
        }

        /// <summary>
        /// Create a new cache for the given context.
        /// </summary>
        /// <param name="transactionContext">context instance</param>
        public ItemCache(ITransactionContext transactionContext)
        {
            // A fresh Guid per instance, independent of the numeric m_CacheId used in log lines.
            Guid instanceId = Guid.NewGuid();
            InstanceId = instanceId;

            // Both counters change inside the shared lock, so checking for the first instance and
            // starting the service form one step. A concurrent Dispose therefore cannot stop the
            // service between the increment and StartService.
            lock (SyncRoot)
            {
                m_CacheId = Interlocked.Increment(ref s_TotalInstances);
                if (Interlocked.Increment(ref s_CurrentInstances) == 1)
                {
                    DataServiceController.StartService();
                }
            }

            // default for interactive
            MinimumPerformanceLogInterval = 60 * 1000;

            // Zero means the first check in OnBeforeCleanUpItems compares the raw TickCount
            // against the 60000 ms interval. Once the system has been up for over a minute, the
            // first cleanup writes a dump at once.
            LastPerformanceLog = 0;
            if (Log.IsDebugEnabled)
            {
                // Environment.StackTrace builds a string of the whole call stack, so it is only
                // captured when debug logging is on.
                Log.DebugFormat("[{0}] Constructor called from {1}", m_CacheId, Environment.StackTrace);
            }

            // These helpers receive this cache before the factory table and type settings below
            // are filled. Anything a helper reads from the cache while it is being constructed
            // sees those tables empty.
            LockingManager = new LockingManager(this);
            m_CacheTransactionManager = new CacheTransactionManager(this);
            m_TransactionContext = transactionContext;
            m_OwningThread = null;
            this.Compatibility = new VersionCompatibility();

            m_MSAccessor = new MSAccessor(this);

            // Must run before any GetItem or CreateItemInternal call, because both of them index
            // FactoryDictionary.
            CreateFactoryDictionary();

            // type specific capacity settings

            // limit open file handles
            ItemTypeCacheSettings auditTrailSettings = new ItemTypeCacheSettings(typeof(AuditTrail), 2, 1);
            // limit recalculation time
            ItemTypeCacheSettings signalSettings = new ItemTypeCacheSettings(typeof(Signal), 4, 3);
            // limit live time to save memory
            ItemTypeCacheSettings spectralFieldSettings = new ItemTypeCacheSettings(typeof(SpectralField), 1, 3);
            // Entries added here are presets, and the loop below only lowers their values.
            // Dictionary.Add throws on a duplicate key, which is why the loop checks with
            // TryGetValue before adding.
            m_TypeSettings.Add(typeof(AuditTrail), auditTrailSettings);
            m_TypeSettings.Add(typeof(Signal), signalSettings);
            m_TypeSettings.Add(typeof(SpectralField), spectralFieldSettings);

            // default capacity settings
            foreach (ItemType itemType in ItemTypeCollection.KnownTypes)
            {
                // Types not flagged as cache items get no settings entry at all.
                if (!itemType.IsCacheItem)
                {
                    continue;
                }
                ItemTypeCacheSettings capacity;
                if (!m_TypeSettings.TryGetValue(itemType.ClassType, out capacity))
                {
                    capacity = new ItemTypeCacheSettings(itemType.ClassType, MinimumCachedItemCountDefault,
                                                         InitialLifeTimeDefault);
                    m_TypeSettings.Add(itemType.ClassType, capacity);
                }
                else
                {
                    // Math.Min can only lower a value, so a preset above 10 would be cut to 10.
                    // Every argument passed to the three presets above is below 10, so neither of
                    // their values changes here.
                    capacity.InitialLifeTime = Math.Min(capacity.InitialLifeTime, InitialLifeTimeDefault);
                    capacity.MinimumCachedItemCount = Math.Min(capacity.MinimumCachedItemCount, MinimumCachedItemCountDefault);
                }
            }

            // Registers eight counters. Adding the same counter a second time would make
            // Dictionary.Add throw.
            StatisticsCallbacks.Add(CacheStatisticsCounter.Items, CountItems);
            StatisticsCallbacks.Add(CacheStatisticsCounter.Data, CountData);
            StatisticsCallbacks.Add(CacheStatisticsCounter.ChildCollections, CountChildCollections);
            StatisticsCallbacks.Add(CacheStatisticsCounter.PendingItems, CountPendingItems);
            StatisticsCallbacks.Add(CacheStatisticsCounter.PendingTransactions, CountPendingTransactions);
            StatisticsCallbacks.Add(CacheStatisticsCounter.RecentlyAccessedItems, CountRecentlyAccessedItems);
            StatisticsCallbacks.Add(CacheStatisticsCounter.CachedItems, CountCachedItems);
            StatisticsCallbacks.Add(CacheStatisticsCounter.DeadItems, CountDeadItems);

            // A missing setting yields null, which fails the comparison, so the debug view is
            // opt-in. The value true in any letter case turns it on.
            string debugView = ConfigurationManager.AppSettings["ShowCacheDebugView"];
            if (String.Equals(debugView, Boolean.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                // Loads the view assembly through reflection. A missing assembly or view type
                // makes the constructor throw at this point.
                ShowDebugView();
            }
        }

        /// <summary>
        /// Create a new cache for the given context and the ThreadSwitcher.
        /// </summary>
        /// <param name="threadSwitcher">thread switcher instance</param>
        public ItemCache(IThreadSwitcher threadSwitcher)
            : this()
        {
            // Chains to the parameterless constructor, so this cache also gets a new
            // MultiTransactionContext. The switcher is stored after all of that setup has run.
            ThreadSwitcher = threadSwitcher;
        }
        #endregion

        /// <summary>
        /// Cache singleton property.
        /// </summary>
        public static ItemCache Current
        {
            get
            {
                // Returns only the calling thread's cache. A cache made Current on one thread
                // cannot be seen through this property from any other thread.
                return s_CurrentCache;
            }
            set
            {
                Log.DebugFormat("[{0}] SetCurrent PreviousCache=\"{1}\" CurrentThread=\"{2}\"",
                                value == null ? "null" : value.m_CacheId,
                                s_CurrentCache == null ? "null" : s_CurrentCache.m_CacheId,
                                Thread.CurrentThread.ManagedThreadId);
                // The cache being replaced loses its owning thread, so later calls that run
                // CheckThread on it log wrong-thread warnings until it is made Current again.
                if (s_CurrentCache != null)
                {
                    s_CurrentCache.OwningThread = null;
                }
                s_CurrentCache = value;
                if (s_CurrentCache != null)
                {
                    // Assigning a cache to Current on a second thread moves ownership to that
                    // thread. The first thread still returns the cache from Current, but its
                    // CheckThread calls now warn.
                    s_CurrentCache.OwningThread = Thread.CurrentThread;
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it affect this
        /// cache directly.
        /// </summary>
        public override Dictionary<Type, ItemTypeCacheSettings> TypeSettings
        {
            get
            {
                return m_TypeSettings;
            }
        }

        internal CacheTransactionManager CacheTransactionManager
        {
            get
            {
                // CheckThread only logs a warning, so the manager is returned to any thread.
                CheckThread();
                return m_CacheTransactionManager;
            }
        }

        internal MSAccessor MSAccessor
        {
            get
            {
                return m_MSAccessor;
            }
        }

        /// <summary>
        /// Get latest thread view of the data root.
        /// </summary>
        public static IRootItem RootItem
        {
            get
            {
                AssureCurrentExists();

                // Asks GetItem for the root of the current version. GetItem creates and caches the
                // root when no live entry exists for the key made of an empty Guid and that
                // version.
                return Current.GetRootItem(DataItem.CurrentVersionTransactionNumber);
            }
        }

        #region server only

        internal int CacheId
        {
            get
            {
                return m_CacheId;
            }
        }

        internal Guid InstanceId { get; private set; }

        /// <summary>
        /// The transaction context for this cache
        /// </summary>
        public static ITransactionContext TransactionContext
        {
            get
            {
                AssureCurrentExists();

                // Returns the context that was handed to the constructor of this thread's cache.
                return Current.TransactionContextInternal;
            }
        }

        /// <summary>
        /// Specifies whether this data access instance is hosted by the Data Server Service on a server.
        /// </summary>
        public static bool IsServer
        {
            get
            {
                // This property and the other static flags below read or write the Current cache
                // of the calling thread. Setting a flag on one thread affects only that cache, and
                // each access throws when no cache is current.
                AssureCurrentExists();

                return Current.IsServerInternal;
            }
            set
            {
                AssureCurrentExists();

                Current.IsServerInternal = value;
            }
        }

        /// <summary>
        /// Specifies whether this data access instance is hosted by the Scheduler Service on a server.
        /// </summary>
        public static bool IsScheduler
        {
            get
            {
                AssureCurrentExists();

                return Current.IsSchedulerInternal;
            }
            set
            {
                AssureCurrentExists();

                Current.IsSchedulerInternal = value;
            }
        }

        /// <summary>
        ///  Specifies whether the server operates in unit test mode.
        ///  </summary>
        public static bool IsUnitTest
        {
            get
            {
                AssureCurrentExists();

                return Current.IsUnitTestInternal;
            }
            set
            {
                AssureCurrentExists();

                Current.IsUnitTestInternal = value;
            }
        }

        /// <summary>
        /// Specifies whether this data access instance is used by the instrument control SDK.
        /// </summary>
        public static bool IsSdk
        {
            get
            {
                AssureCurrentExists();

                return Current.IsSdkInternal;
            }
            // Only this assembly can set the SDK flag.
            internal set
            {
                AssureCurrentExists();

                Current.IsSdkInternal = value;
            }
        }

        /// <summary>
        /// Specifies whether the setup is running.
        /// </summary>
        public static bool IsSetup
        {
            get
            {
                AssureCurrentExists();

                return Current.IsSetupInternal;
            }
            set
            {
                AssureCurrentExists();

                Current.IsSetupInternal = value;
            }
        }

        /// <summary>
        /// Get instrument based on configured name.
        /// </summary>
        /// <param name="name">Instrument name</param>
        /// <returns>Instrument object.</returns>
        /// <exception cref="System.ArgumentNullException">Argument "name" is null.</exception>
        public static IDataSourceHost GetHost(String name)
        {
            // The name is checked before RootItem is touched, so a null name throws
            // ArgumentNullException even when no cache is current.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return RootItem.GetHost(name);
        }

        /// <summary>
        /// Get an existing item by its url.
        /// </summary>
        /// <param name="url">item url</param>
        /// <returns>the existing item</returns>
        /// <exception cref="ItemNotFoundException">The item does not exist.</exception>
        public static IDataItem GetItem(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            IDataItem existingItem;
            // Performs a lookup only. existingItem receives the deepest item reached on the path,
            // and that item decides which error is raised below.
            IDataItem item = Current.TryGetOrCreateItem(url, GetOrCreateOptions.GetExisting, out existingItem);
            if (item == null)
            {
                if (existingItem != null)
                {
                    // The walk stopped at the root, so the first segment, the instrument, was not
                    // found, and the message names url.Host.
                    if (existingItem is IRootItem)
                    {
                        throw new ItemNotFoundException(
                            String.Format(CultureInfo.CurrentCulture, ErrorMessages.HostNotFound, url.Host));
                    }
                    Uri existingUrl = existingItem.Url;
                    // Reports both the requested URL and the URL of the deepest ancestor that
                    // exists. For example, a request for a/b/c where only a/b exists reports a/b.
                    throw new ItemNotFoundException(url, existingUrl);
                }
                // Reached only when existingItem is null.
                throw new ItemNotFoundException(url);
            }

            return item;
        }

        /// <summary>
        /// Get an existing item of the given type by its url.
        /// </summary>
        /// <typeparam name="T">item type</typeparam>
        /// <param name="url">item url</param>
        /// <returns>the existing item</returns>
        public static T GetItem<T>(Uri url) where T : IDataItem
        {
            // Uses a direct cast, so an existing item of another type throws InvalidCastException,
            // whereas TryGetItem<T> returns false instead.
            return (T)GetItem(url);
        }

        /// <summary>
        /// Try to get an existing item by its url.
        /// </summary>
        /// <param name="url">item url</param>
        /// <param name="item">the item, or null if not found</param>
        /// <returns>true if the item exists</returns>
        public static bool TryGetItem(Uri url, out IDataItem item)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            // Only data, user-management and endpoint-not-found exceptions are logged and turned
            // into false. Exceptions of any other type propagate to the caller.
            try
            {
                IDataItem existingItem;
                item = Current.TryGetOrCreateItem(url, GetOrCreateOptions.GetExisting, out existingItem);
                return item != null;
            }
            catch (DataException ex)
            {
                // Format argument {2} is the URL and {1} is the extended message, so the exception
                // text follows the URL on a new line.
                Log.ErrorFormat("[{0}] TryGetItem Uri=\"{2}\"\r\n{1}", Current.CacheId,
                                ExceptionExtensions.ExtendedMessage(ex, Environment.StackTrace), url);
                item = null;
                return false;
            }
            catch (UserManagementException ex)
            {
                Log.ErrorFormat("[{0}] TryGetItem Uri=\"{2}\"\r\n{1}", Current.CacheId,
                                ExceptionExtensions.ExtendedMessage(ex, Environment.StackTrace), url);
                item = null;
                return false;
            }
            catch (EndpointNotFoundException ex)
            {
                Log.ErrorFormat("[{0}] TryGetItem Uri=\"{2}\"\r\n{1}", Current.CacheId,
                                ExceptionExtensions.ExtendedMessage(ex, Environment.StackTrace), url);
                item = null;
                return false;
            }
        }

        /// <summary>
        /// Try to get an existing item of the given type by its url.
        /// </summary>
        /// <typeparam name="T">item type</typeparam>
        /// <param name="url">item url</param>
        /// <param name="item">the item, or null if not found or of another type</param>
        /// <returns>true if an item of the given type exists</returns>
        public static bool TryGetItem<T>(Uri url, out T item) where T : class, IDataItem
        {
            IDataItem dataItem;
            if (TryGetItem(url, out dataItem))
            {
                // as T yields null for an item of another type, so an item that exists but has the
                // wrong type also gives false.
                item = dataItem as T;
                return item != null;
            }

            item = default(T);
            return false;
        }

        /// <summary>
        /// Create a new item and missing parents by url.
        /// </summary>
        /// <param name="url">item url</param>
        /// <returns>the new item</returns>
        public static IDataItem CreateItem(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            IDataItem existingItem;
            // Uses CreateNew without GetExisting. Missing parents are created and existing
            // intermediate items are reused, but an item that already exists at the last segment
            // throws CacheException.
            return Current.TryGetOrCreateItem(url, GetOrCreateOptions.CreateNew | GetOrCreateOptions.Recurse, out existingItem);
        }

        /// <summary>
        /// Create a new unnamed item of the given type.
        /// </summary>
        /// <param name="type">item type</param>
        /// <returns>the new item</returns>
        public static IDataItem CreateItem(Type type)
        {
            // Passes String.Empty rather than null, because the three-argument overload rejects a
            // null name.
            return CreateItem(type, String.Empty);
        }

        /// <summary>
        /// Create a new item of the given type and name.
        /// </summary>
        /// <param name="type">item type</param>
        /// <param name="name">item name</param>
        /// <returns>the new item</returns>
        public static IDataItem CreateItem(Type type, string name)
        {
            return CreateItem(type, name, null);
        }

        /// <summary>
        /// Create a new item of the given type and name below the given parent.
        /// </summary>
        /// <param name="type">item type</param>
        /// <param name="name">item name</param>
        /// <param name="parent">parent item</param>
        /// <returns>the new item</returns>
        public static IDataItem CreateItem(Type type, string name, IParentItem parent)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            AssureCurrentExists();

            // Builds the item through the factory registered for the type, with no URL walk and no
            // check for an existing sibling. parent may be null.
            return Current.CreateItemInternal(type, name, parent);
        }

        /// <summary>
        /// Get an existing item or create it with missing parents by url.
        /// </summary>
        /// <param name="url">item url</param>
        /// <returns>the existing or new item</returns>
        public static IDataItem GetOrCreateItem(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            IDataItem existingItem;
            // With all three flags, existing segments are reused at every level and missing ones
            // are created, parents included.
            return Current.TryGetOrCreateItem(url,
                GetOrCreateOptions.GetExisting | GetOrCreateOptions.CreateNew | GetOrCreateOptions.Recurse,
                out existingItem);
        }

        /// <summary>
        /// Checks whether an item exists.
        /// </summary>
        /// <param name="url">item url</param>
        /// <returns>true if the item exists</returns>
        public static bool Exists(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            IDataItem existingItem;
            // Unlike TryExists, this lets any exception from the lookup propagate.
            IDataItem item = Current.TryGetOrCreateItem(url, GetOrCreateOptions.GetExisting, out existingItem);
            return item != null;
        }

        /// <summary>
        /// Checks whether an item exists, returns false on data access errors.
        /// </summary>
        /// <param name="url">item url</param>
        /// <returns>true if the item exists</returns>
        public static bool TryExists(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            // Catches data and user-management exceptions only. Unlike TryGetItem, it lets an
            // EndpointNotFoundException propagate.
            try
            {
                IDataItem existingItem;
                IDataItem item = Current.TryGetOrCreateItem(url, GetOrCreateOptions.GetExisting, out existingItem);
                return item != null;
            }
            catch (DataException ex)
            {
                Log.ErrorFormat("[{0}] TryExists Uri=\"{2}\"\r\n{1}", Current.CacheId,
                                ExceptionExtensions.ExtendedMessage(ex, Environment.StackTrace), url);
                return false;
            }
            catch (UserManagementException ex)
            {
                Log.ErrorFormat("[{0}] TryExists Uri=\"{2}\"\r\n{1}", Current.CacheId,
                                ExceptionExtensions.ExtendedMessage(ex, Environment.StackTrace), url);
                return false;
            }
        }

        /// <summary>
        /// Reload the item and its parents.
        /// </summary>
        /// <param name="url">item url</param>
        /// <param name="options">reload options</param>
        /// <returns>true if the url could be reloaded</returns>
        public static bool Reload(Uri url, ItemReloadOptions options = default(ItemReloadOptions))
        {
            // Reloads with roots and hosts included. ReloadInternal holds the per-segment rules.
            return Reload(url, false, options);
        }

        /// <summary>
        /// Reload the item and its parents.
        /// </summary>
        /// <param name="url">item url</param>
        /// <param name="skipDataSources">do not reload root and instrument items</param>
        /// <param name="options">reload options</param>
        /// <returns>true if the url could be reloaded</returns>
        public static bool Reload(Uri url, bool skipDataSources, ItemReloadOptions options = default(ItemReloadOptions))
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            AssureCurrentExists();

            return Current.ReloadInternal(url, skipDataSources, options);
        }

        /// <summary>
        /// Determine the item type addressed by the url.
        /// </summary>
        /// <param name="url">item url</param>
        /// <returns>the item type</returns>
        public static ItemType GetItemTypeFromUri(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // Needs no current cache, because the result depends only on the URL and the static
            // type collections.
            return GetItemTypeFromUriImplementation(url);
        }

        /// <summary>
        /// Count the living cache items per type.
        /// </summary>
        public static IDictionary<Type, int> GetItemCounts()
        {
            AssureCurrentExists();

            return Current.GetItemCountsInternal();
        }

        /// <summary>
        /// Get all living cache items.
        /// </summary>
        public static IList<IDataItem> GetCachedItems()
        {
            AssureCurrentExists();

            // Returns a new list of the items alive at the time of the call, and that list holds
            // them strongly.
            return Current.GetCachedItemsInternal();
        }

        /// <summary>
        /// Release all cached data that can be reloaded.
        /// </summary>
        public static void Flush()
        {
            AssureCurrentExists();

            Current.FlushInternal();
        }

        /// <summary>
        /// Release cached MS signal data.
        /// </summary>
        public static void FlushMsSignals()
        {
            AssureCurrentExists();

            Current.FlushMsSignalsInternal();
        }

        /// <summary>
        /// Terminates the SDK of the version 6 data access.
        /// </summary>
        public static void TerminateAll()
        {
            // Binds to the other assembly only at run time, by name and through reflection, and
            // does not need a current cache. A missing assembly makes Assembly.Load throw.
            Assembly assembly = Assembly.Load("Mivotor.Chromeleon6DataAccess");
            Type utilitiesType = assembly.GetType("Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Chromeleon6DataSourceUtilities");
            utilitiesType.InvokeMember("TerminateSDK",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                Type.DefaultBinder, null, null);
        }

        /// <summary>
        /// Used on the server side only.
        /// Returns true if the parent is registered as a bulk loading parent
        /// because its data is now being loaded or initialized.
        /// Applications should treat all items with a MayBeNew flag as MayBeOutdated
        /// </summary>
        /// <param name="parent">The item</param>
        /// <returns>True if the item is a bulk loading parent</returns>
        public static bool IsBulkLoadingParent(IParentItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            AssureCurrentExists();

            // Does a linear search of the id list, and only the Current cache of the calling
            // thread is consulted.
            return Current.m_BulkLoadingParentIds.Contains(parent.Id);
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Disposes cache content.
        /// Usually called by Current.Dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposing does not clear Current, so a thread keeps returning the disposed instance
            // until Current is reassigned.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Logged before the disposed check, so a repeated Dispose call still writes this line.
            Log.DebugFormat("[{0}] Dispose", m_CacheId);

            if (!m_Disposed)
            {
                if (disposing)
                {
                    // The locking manager is disposed before the item passes below run.
                    LockingManager.Dispose();
                }

                lock (SyncRoot)
                {
                    // The last live cache stops the data service. m_Disposed keeps a repeated
                    // Dispose from decrementing the count a second time.
                    if (Interlocked.Decrement(ref s_CurrentInstances) == 0)
                    {
                        DataServiceController.StopService();
                    }
                }

                if (disposing)
                {
                    // The snapshot of live items is taken once, so both passes see the same set
                    // and the list keeps every item reachable until the passes are done.
                    IList<DataItem> allItems = GetAllItems();
                    foreach (DataItem item in allItems)
                    {
                        // Every item hears about the shutdown before any item's data is disposed,
                        // so an item reacting to the notice can still reach the data of the
                        // others.
                        item.OnShuttingDownCache();
                    }
                    foreach (DataItem item in allItems)
                    {
                        // The second pass disposes item data and, for parents, their child
                        // collections.
                        item.DisposeData();
                        IParentItemInternal parent = item as IParentItemInternal;
                        if (parent != null)
                        {
                            parent.DisposeChildCollection();
                        }
                    }
                    if (m_View != null)
                    {
                        CloseDebugView();
                        m_View = null;
                    }
                    if (ChromatogramCache != null)
                    {
                        ChromatogramCache.Dispose();
                        ChromatogramCache = null;
                    }
                }
                //release unmanaged ressources taken by DataItems
                GC.Collect();
                // A full collection followed by waiting for pending finalizers makes the
                // finalizers of unreachable items run before Dispose returns.
                GC.WaitForPendingFinalizers();

                m_Disposed = true;
            }
        }

        private IList<DataItem> GetAllItems()
        {
            List<DataItem> allItemsInCache = new List<DataItem>();
            foreach (WeakReference reference in Items.Values)
            {
                // Target is copied to a local before IsAlive is tested, so an item seen as alive
                // stays reachable through the local and cannot be collected in between.
                Object item = reference.Target;
                if (reference.IsAlive && item != null)
                {
                    DataItem dataItem = item as DataItem;
                    allItemsInCache.Add(dataItem);
                }
            }

            return allItemsInCache;
        }
        #endregion

        #region internal services
        internal static void AddItem(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            AssureCurrentExists();

            // Registers the item with the calling thread's current cache. The cast throws
            // InvalidCastException for an IDataItem that is not ICacheable.
            Current.AddItemToCache((ICacheable)item);
        }

        internal static void RemoveItem(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            AssureCurrentExists();

            Current.RemoveItemFromCache((ICacheable)item);
        }

        internal static void ReloadOldVersions(DataSource dataSource)
        {
            AssureCurrentExists();

            // Forwards to ReloadOldVersionsInCache on the calling thread's cache.
            Current.ReloadOldVersionsInCache(dataSource);
        }

        /// <summary>
        /// Get DataItem from cache, create if not existing.
        /// </summary>
        /// <param name="id">item id</param>
        /// <param name="copiedId">copie source item id</param>
        /// <param name="versionTransactionNumber">item version</param>
        /// <param name="name">item name</param>
        /// <param name="parent">parent DataItem</param>
        /// <param name="type">
        /// item type, must be a public DataAccess item type for cachability.
        /// </param>
        /// <param name="relativeId">
        /// file enumeration key, ignored if cache item exists
        /// </param>
        /// <param name="relationType">key type for file enumeration, ignored if cache item exists</param>
        /// <returns>item from cache matching the input parameters</returns>
        /// <exception cref="System.ArgumentNullException">any input parameter is null</exception>
        internal IDataItem GetItem(
            Guid id,
            Guid copiedId,
            long versionTransactionNumber,
            string name,
            IParentItem parent,
            Type type,
            int relativeId,
            ParentChildRelationType relationType)
        {
            CheckThread();

            IDataItem item;
            // The key is id plus version, so one item id can have several entries, one per
            // version. A hit updates and returns the stored item, while a miss builds a new one
            // through the factory for type.
            CacheItemKey cacheItemKey = new CacheItemKey(id, versionTransactionNumber);
            if (TryGetValue(cacheItemKey, out item))
            {
                DataItem dataItem = item as DataItem;

                // On a hit, only the relative id and the copied id are refreshed. The name,
                // parent, type and relation type arguments are not compared.
                if (dataItem.GetRelativeId(false) != relativeId)
                {
                    dataItem.RelativeIdInternal = relativeId;
                }
                if (dataItem.CopiedIdInternal != copiedId)
                {
                    dataItem.CopiedIdInternal = copiedId;
                }
            }
            else
            {
                // Assume the file path does not exist!
                ItemTypeFactory itemFactory = FactoryDictionary[type];
                item = itemFactory.CreateExistingItem(id, copiedId, versionTransactionNumber, name, parent, relativeId,
                                                     relationType);
                // The new item enters the cache immediately, so the next call with the same id and
                // version returns this same instance.
                AddItemToCache((ICacheable)item);
            }

            return item;
        }

        internal IDataSource GetVersionedDataSource(IDataSource originalDataSource, long versionTransactionNumber)
        {
            CheckThread();

            // Builds the versioned chain from the top down. First comes the root for the version,
            // then a clone of the data source's parent under that root, then a clone of the data
            // source under the cloned parent. GetVersionedClone requires each parent to carry the
            // same version.
            IRootItem versionedRoot = GetRootItem(versionTransactionNumber);
            IDataItem originalParent = originalDataSource.Parent;
            IParentItem versionedParent = GetVersionedClone(originalParent, versionTransactionNumber, versionedRoot) as IParentItem;
            IDataSource versionedDataSource = GetVersionedClone(originalDataSource, versionTransactionNumber, versionedParent) as IDataSource;
            return versionedDataSource;
        }

        internal IDataItem GetCachedItem(Guid id, long versionTransactionNumber)
        {
            // Performs a lookup only. Unlike GetItem it never creates anything and returns null on
            // a miss.
            CheckThread();

            IDataItem item;
            CacheItemKey cacheItemKey = new CacheItemKey(id, versionTransactionNumber);
            if (TryGetValue(cacheItemKey, out item))
            {
                return item;
            }

            return null;
        }

        private IRootItem GetRootItem(long transactionNumber)
        {
            CheckThread();

            // The root uses Guid.Empty as its id, so roots of different transaction numbers differ
            // only in the version part of the key, and each version gets its own root. The hard
            // cast throws if another kind of item sits under that key.
            return (IRootItem)GetItem(Guid.Empty, Guid.Empty, transactionNumber, String.Empty, null,
                typeof(IRootItem), 10000,
                ParentChildRelationType.PrimaryChild);
        }

        internal IEnumerable<IDataItem> FindChildren(IParentItem parent)
        {
            // This is an iterator method, so the null check runs only when enumeration starts, not
            // when the method is called. Items is read lazily, so it must not change while the
            // caller enumerates.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            DataItem parentItem = parent as DataItem;

            foreach (WeakReference reference in Items.Values)
            {
                Object item = reference.Target;
                if (item == null)
                {
                    continue;
                }

                DataItem childItem = item as DataItem;

                DataItem childParent = childItem.ParentInternal as DataItem;
                if (childParent == null)
                {
                    continue;
                }
                CacheItemKey childParentCacheKey = childParent.CacheKey;

                // Children are matched on the parent's full cache key, id and version. A child of
                // another version of the same item is therefore not returned.
                if (parentItem.CacheKey.Equals(childParentCacheKey))
                {
                    yield return childItem;
                    continue;
                }
            }
        }

        internal IDictionary<IParentItem, IList<IDataItem>> FindChildren(IList<IParentItem> parents)
        {
            if (parents == null)
            {
                throw new ArgumentNullException("parents");
            }
            if (parents.Any(parent => parent == null))
            {
                throw new ArgumentException();
            }

            // ToDictionary throws ArgumentException when two parents share a cache key, and the
            // cast throws InvalidCastException for a parent that is not a DataItem.
            var parentLookup = parents.ToDictionary(item => ((DataItem)item).CacheKey, item => item);

            // Parents without any cached child get no entry in the result, so callers must treat a
            // missing key as an empty list.
            var result = new Dictionary<IParentItem, IList<IDataItem>>();

            foreach (WeakReference weakRef in Items.Values)
            {
                Object item = weakRef.Target;
                if (item == null)
                {
                    continue;
                }

                DataItem childItem = item as DataItem;

                DataItem childParent = childItem.ParentInternal as DataItem;
                if (childParent == null)
                {
                    continue;
                }
                CacheItemKey childParentCacheKey = childParent.CacheKey;
                IParentItem parent;
                // One pass over Items serves every requested parent. Children whose parent is not
                // in the request are skipped.
                if (!parentLookup.TryGetValue(childParentCacheKey, out parent))
                {
                    continue;
                }
                IList<IDataItem> childs;
                if (!result.TryGetValue(parent, out childs))
                {
                    childs = new List<IDataItem>();
                    result.Add(parent, childs);
                }
                childs.Add(childItem);
            }

            return result;
        }

        internal IDictionary<Type, int> GetItemCountsInternal()
        {
            IDictionary<Type, int> result = new Dictionary<Type, int>();
            foreach (KeyValuePair<CacheItemKey, WeakReference> kvp in Items)
            {
                WeakReference reference = kvp.Value;
                ICacheable cacheable = reference.Target as ICacheable;
                if (cacheable != null)
                {
                    Type type = cacheable.GetType();
                    // Counts by runtime class. For example, two live Signal objects and one
                    // AuditTrail give Signal 2 and AuditTrail 1, and collected entries are not
                    // counted.
                    if (!result.ContainsKey(type))
                    {
                        result[type] = 0;
                    }
                    result[type] += 1;
                }
            }

            return result;
        }

        internal IList<IDataItem> GetCachedItemsInternal()
        {
            // Dead references give null targets, which OfType drops, so only live items are
            // listed.
            return this.Items
                .Select(pair => pair.Value)
                .Select(reference => reference.Target)
                .OfType<IDataItem>()
                .ToList();
        }

        /// <summary>
        /// A lighter flush that leaves general items and the item map alone. It only releases what
        /// the MSAccessor holds, collects twice, then cleans up the MSAccessor's obsolete entries.
        /// </summary>
        internal void FlushMsSignalsInternal()
        {
            try
            {
                // IsCleaningUp stays true for the whole sequence and is reset in finally even when
                // a step throws. The collect, wait, collect order matters because the second
                // collection can reclaim objects that became unreachable only after finalizers
                // released what held them.
                IsCleaningUp = true;

                // perform only the MS accessor cleanup
                m_MSAccessor.FlushItems();

                // workaround for CM-12096
                // first collection will release unused sequence access objects
                GC.Collect();

                // release unmanaged resources taken by sequence access (CM-5405)
                GC.WaitForPendingFinalizers();

                // second collection is needed to remove collections with freed sequence access items
                GC.Collect();

                // remove soft referenced unused items with timeout for 60 sec here
                // that's because of rushmore data files that freezes processor
                m_MSAccessor.CleanUpObsoleteItems();
            }
            finally
            {
                IsCleaningUp = false;
            }
        }

        /// <summary>
        /// The full flush releases reloadable item data and child collections, then the MSAccessor
        /// data. After collecting, it removes map entries whose items are gone, and finally cleans
        /// up the MSAccessor.
        /// </summary>
        internal void FlushInternal()
        {
            try
            {
                IsCleaningUp = true;

                // Runs first so that the strong holds it drops let the following collections
                // reclaim more items.
                FlushItems();

                // release memory taken by signal caches
                m_MSAccessor.FlushItems();

                // first collection will release "untrusted" unused MS signal items
                GC.Collect();

                // release unmanaged resources taken by MS signal items (CM-5405)
                GC.WaitForPendingFinalizers();

                // second collection is needed to remove collections from the cache
                // to which only (now freed) MS signals still had a hard reference.
                GC.Collect();

                // remove dead items
                Stack<CacheItemKey> toRemove = new Stack<CacheItemKey>();
                // Dead keys are gathered first and removed afterwards, because removing from Items
                // during this enumeration would invalidate the enumerator.
                foreach (KeyValuePair<CacheItemKey, WeakReference> kvp in Items)
                {
                    if (!kvp.Value.IsAlive)
                    {
                        toRemove.Push(kvp.Key);
                    }
                }
                foreach (CacheItemKey key in toRemove)
                {
                    // Runs after both collections, so only entries whose items nothing else
                    // references are dropped.
                    RemoveItemFromCache(key);
                }

                // workaround for CM-12096
                // remove soft referenced unused items with timeout for 60 sec here
                // that's because of rushmore data files that freezes processor
                m_MSAccessor.CleanUpObsoleteItems();
            }
            finally
            {
                IsCleaningUp = false;
            }
        }

        /// <summary>
        /// Leaves roots and hosts untouched and releases the data of every other reloadable item
        /// except data sources. It also releases the children of every reloadable parent, data
        /// sources included. Items that cannot unload their data and children are skipped entirely.
        /// </summary>
        private void FlushItems()
        {
            // empty internal tracking structures (Note that CachedItems can hold bad references & Dead Items).
            RecentlyAccessedItems.Clear();

            // empty type views for the list of specified item types
            foreach (KeyValuePair<Type, Wintellect.PowerCollections.Set<ICacheable>> pair in CachedItems)
            {
                Type itemType = pair.Key;
                // The type views of roots, hosts and data sources keep their members, so those
                // items stay strongly held through the flush.
                if (itemType == typeof(RootItem) ||
                    itemType == typeof(DataSourceHost) ||
                    itemType == typeof(DataSource))
                {
                    // roots and datasources are not cleaned up here
                    continue;
                }
                // Clearing a set drops the strong references it held, leaving those items
                // reachable only through their weak map entries, unless something else holds them.
                pair.Value.Clear();
            }

            // set remaining life times of all items to 0
            foreach (KeyValuePair<CacheItemKey, WeakReference> kvp in Items)
            {
                WeakReference reference = kvp.Value;
                ICacheable item = reference.Target as ICacheable;
                if (item == null || item is RootItem || item is DataSourceHost)
                {
                    continue;
                }

                if (!item.CanUnloadDataAndChildren)
                {
                    // Keep items which cannot be reloaded from the storage.
                    continue;
                }

                // Data sources keep their data and life time here, but still lose their child
                // collections in the step below.
                if (!(item is DataSource))
                {
                    item.RecentlyAccessed = false;
                    item.RemainingLifeTime = 0;
                    item.ReleaseData();
                }

                IParentItemInternal parentItem = item as IParentItemInternal;
                if (parentItem != null)
                {
                    parentItem.ReleaseChildren();
                }
            }
        }

        internal void FillStatistics(Dictionary<CacheStatisticsCounter, int> counters)
        {
            // The caller's dictionary is cleared and refilled, so it ends with exactly the
            // registered counters. Most callbacks scan the whole cache, so one call costs several
            // full passes.
            counters.Clear();
            foreach (KeyValuePair<CacheStatisticsCounter, StatisticsCallback> pair in StatisticsCallbacks)
            {
                int count = pair.Value();

                counters.Add(pair.Key, count);
            }
        }

        internal int GetCount(CacheStatisticsCounter counter)
        {
            // The indexer throws KeyNotFoundException for a counter that has no registered
            // callback.
            StatisticsCallback callback = StatisticsCallbacks[counter];
            return callback();
        }

        internal Transaction GetAppropriateTransaction(IDataItem item, IParentItem parent, TransactionalItemStates status)
        {
            CheckThread();

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The transaction context decides the result. null is a valid result and is logged as
            // (null).
            Transaction transaction = TransactionContextInternal.GetAppropriateTransaction(item, parent, status);

            string localId = "(null)";
            if (transaction != null)
            {
                localId = transaction.TransactionInformation.LocalIdentifier;
            }
            
            Log.DebugFormat("[{0}] GetAppropriateTransaction Item=\"{1}\" Parent=\"{2}\" LocalIdentifier=\"{3}\"", m_CacheId, item, parent, localId);
            return transaction;
        }

        internal void UpdateTransactionalStates(
            Transaction transaction,
            IDataItem item,
            IParentItem parent,
            TransactionalItemStates states)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // parent may be null and is passed on unchanged. Like every CheckThread call, a wrong
            // thread only produces a warning.
            CheckThread();

            TransactionContextInternal.UpdateTransactionalStates(transaction, item, parent, states);
        }

        internal void NotifyTransactionContext(DataItem item, IParentItem parent, TransactionalItemStates itemStates)
        {
            Log.DebugFormat("[{0}] NotifyTransactionContext Item=\"{1}\" Parent=\"{2}\" State=\"{3}\"", m_CacheId, item, parent, itemStates);

            // Hands the item and its states to the context's locking step, with no argument or
            // thread check of its own.
            TransactionContextInternal.LockAppropriateDataItems(item, parent, itemStates);
        }

        /// <summary>
        /// Resets the outdated flags of all cached items reloaded at or after the given transaction.
        /// </summary>
        /// <param name="dataSource">The data source on which to check.</param>
        /// <param name="transactionNumber">Version transaction number.</param>
        internal void SetItemsNotOutdated(IDataSource dataSource, long transactionNumber)
        {
            if (dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }

            // Takes a snapshot of the references, so the flag changes below run over a fixed array
            // instead of the live map.
            WeakReference[] references = Items.Values.ToArray();

            foreach (WeakReference reference in references)
            {
                Object item = reference.Target;
                if (item == null)
                {
                    continue;
                }
                DataItem dataItem = item as DataItem;

                // MSRawItems can be outdated after rebuilding, ReloadOldVersions does not handle these
                MSRawItem msRawItem = dataItem as MSRawItem;

                // Since ms file is not outdated doesn't mean new signals can't appear
                // again. E.g. in case Analysis Server preview recalculation (CM-5797) we decompress
                // next signal, new one appears in cache, and here we set MS item to NOT outdated again.
                if (dataItem.MayBeOutdated && dataItem.LastReloadTransactionNumber >= transactionNumber)
                {
                    // An MSRawItem is cleared only when it is deleted, not the current version, or
                    // its metadata reports finished, and any other DataItem is cleared on the
                    // version test alone. Short-circuiting means the metadata cast runs only for a
                    // live, current raw item. For example, with transactionNumber 50, an item last
                    // reloaded at 52 is cleared and one reloaded at 48 stays flagged.
                    if (msRawItem == null || msRawItem.Deleted || !msRawItem.IsCurrentVersion ||
                        ((Mivotor.Chromeleon.RawData.ISpectralFieldMetadata)msRawItem.Metadata).IsFinished)
                    {
                        // MayBeDeleted is reset together with MayBeOutdated.
                        dataItem.MayBeOutdated = false;
                        dataItem.MayBeDeleted = false;
                    }
                }

                IParentItemInternal parent = item as IParentItemInternal;
                if (parent == null)
                {
                    continue;
                }

                // Parents whose child collection is not loaded are skipped, and their flags stay
                // as they are.
                ChildCollection children = parent.ChildrenInternal;
                if (children == null)
                {
                    continue;
                }

                // The child-collection flag follows the same version rule, with no special case
                // for raw items.
                if (parent.ChildrenMayBeOutdated && parent.ChildrenLastReloadTransactionNumber >= transactionNumber)
                {
                    parent.ChildrenMayBeOutdated = false;
                }
            }
        }

        internal IConnectionAdapter GetAdapter(Guid itemId)
        {
            // Returns the shared adapter and takes one reference on it, or returns null with no
            // side effect when none is registered. Each successful GetAdapter and each AddAdapter
            // adds one reference, and one FreeAdapter call releases it.
            if (SharedAdapters.Contains(itemId))
            {
                SharedAdapter adapter = SharedAdapters[itemId];
                adapter.RefCount++;
                return adapter.Adapter;
            }
            return null;
        }

        internal void AddAdapter(Guid itemId, IConnectionAdapter adapter)
        {
            // Starts at one reference, held by the caller that registers the adapter.
            SharedAdapter newAdapter = new SharedAdapter(itemId, adapter) { RefCount = 1 };
            SharedAdapters.Add(newAdapter);
        }

        internal void FreeAdapter(Guid itemId)
        {
            SharedAdapter adapter = SharedAdapters[itemId];
            adapter.RefCount--;
            // For example, AddAdapter (1), GetAdapter (2), FreeAdapter (1), FreeAdapter (0). The
            // last release disposes the adapter if it is IDisposable and drops the entry, so the
            // next GetAdapter returns null.
            if (adapter.RefCount <= 0)
            {
                IDisposable disposable = adapter.Adapter as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                SharedAdapters.Remove(itemId);
            }
        }

        internal void AddBulkLoadingParentId(Guid id)
        {
            // Behaves as a set. Adding an id twice keeps one entry, so a single
            // RemoveBulkLoadingParentId clears it even after two adds.
            if (!m_BulkLoadingParentIds.Contains(id))
            {
                m_BulkLoadingParentIds.Add(id);
            }
        }

        internal void RemoveBulkLoadingParentId(Guid id)
        {
            // Removing an id that is absent does nothing.
            if (m_BulkLoadingParentIds.Contains(id))
            {
                m_BulkLoadingParentIds.Remove(id);
            }
        }
        #endregion

        #region properties
        private ITransactionContext TransactionContextInternal
        {
            get { return m_TransactionContext; }
        }

        /// <summary>
        /// Read by ReloadInternal to decide whether a missing segment is logged.
        /// </summary>
        internal bool IsServerInternal
        {
            get { return m_IsServer; }
            set { m_IsServer = value; }
        }

        internal bool IsSchedulerInternal { get; set; }

        internal bool IsUnitTestInternal
        {
            get { return m_IsUnitTest; }
            set { m_IsUnitTest = value; }
        }

        internal bool IsSdkInternal
        {
            get { return m_IsSdk; }
            set { m_IsSdk = value; }
        }

        /// <summary>
        /// Specifies whether the setup is running.
        /// </summary>
        public bool IsSetupInternal { get; set; }

        /// <summary>
        /// Created in the constructor and disposed first in Dispose.
        /// </summary>
        internal LockingManager LockingManager { get; set; }

        /// <summary>
        /// Set only by the IThreadSwitcher constructor in this class, and null otherwise.
        /// </summary>
        internal IThreadSwitcher ThreadSwitcher { get; set; }

        internal VersionCompatibility Compatibility { get; private set; }

        /// <summary>
        /// Disposed and cleared in Dispose when it is set.
        /// </summary>
        internal IDisposable ChromatogramCache { get; set; }
        #endregion

        #region private services
        /// <summary>
        /// Touches only items of a non-current version. Those belonging to the given data source,
        /// matched by Id, are reloaded; those with no data source are removed; those of other data
        /// sources are left alone. Both lists are built before acting, so removals and reloads do
        /// not change the map while it is enumerated.
        /// </summary>
        private void ReloadOldVersionsInCache(DataSource dataSource)
        {
            List<IDataItem> itemsToReload = new List<IDataItem>();
            List<IDataItem> itemsToRemove = new List<IDataItem>();
            foreach (WeakReference liveRef in Items.Values)
            {
                if (!liveRef.IsAlive)
                {
                    continue;
                }
                DataItem item = liveRef.Target as DataItem;
                // IsAlive above does not keep the item alive, so the null test here also covers an
                // item collected between the two reads.
                if (item != null && item.VersionTransactionNumber != DataItem.CurrentVersionTransactionNumber)
                {
                    // item is a non-current version
                    if (item.DataSourceInternal != null)
                    {
                        // we need this data source with this transaction id
                        if (item.DataSourceInternal.Id == dataSource.Id)
                        {
                            itemsToReload.Add(item);
                        }
                    }
                    else
                    {
                        // it's a test item that may need to be removed
                        itemsToRemove.Add(item);
                    }
                }
            }
            // Removals run before reloads.
            foreach (ICacheable item in itemsToRemove)
            {
                RemoveItemFromCache(item);
            }
            foreach (IDataItem item in itemsToReload)
            {
                DataItem dataItem = item as DataItem;
                dataItem.ReloadCachedOldVersion();
            }
        }
        #endregion

        #region internal static services

        internal static void AssureCurrentExists()
        {
            // Every static entry point that needs a cache goes through this guard, which throws
            // CacheException when the calling thread has no Current.
            if (Current == null)
            {
                throw new CacheException(Properties.Resources.ErrorNoCurrentCache);
            }
        }

        #endregion

        #region local services

        /// <summary>
        /// Milliseconds between performance dumps, 60000 by default.
        /// </summary>
        private int MinimumPerformanceLogInterval { get; set; }

        private int LastPerformanceLog { get; set; }

        /// <summary>
        /// Writes a throttled summary for four types to the Performance.Data.Cache logger. It only
        /// reads the cache and changes no item.
        /// </summary>
        protected override void OnBeforeCleanUpItems()
        {
            Type[] types = new Type[]
                               {
                                   typeof(Injection),
                                   typeof(Signal),
                                   typeof(SpectralField),
                                   typeof(AuditTrail)
                               };

            int now = Environment.TickCount;
            // TickCount wraps to negative after about 24.9 days, and the unchecked int subtraction
            // still gives the elapsed milliseconds across the wrap. For example,
            // LastPerformanceLog 10000 and now 75000 give 65000, which is at least 60000, so one
            // dump is written and the clock restarts.
            if (now - LastPerformanceLog >= MinimumPerformanceLogInterval)
            {
                LastPerformanceLog = now;

                // Each type makes its own full pass over Items, so one dump scans the cache four
                // times.
                foreach (Type type in types)
                {
                    int itemCount = 0;
                    int dataLoadCount = 0;
                    int dataStrongCount = 0;

                    int childrenLucCount = 0;
                    int childrenStrongCount = 0;

                    int spectrumCount = 0;

                    foreach (KeyValuePair<CacheItemKey, WeakReference> pair in Items)
                    {
                        DataItem item = pair.Value.Target as DataItem;
                        // The GetType comparison is exact, so subclasses of these four types are
                        // not counted.
                        if (!pair.Value.IsAlive || item == null || item.GetType() != type)
                        {
                            continue;
                        }

                        itemCount++;

                        // The data, strong-data and spectrum counts include only items whose data
                        // DataLoadedNoRenew reports as loaded.
                        if (item.DataLoadedNoRenew)
                        {
                            dataLoadCount++;
                            if (item.DataReferenceStrength == ReferenceStrength.Strong)
                            {
                                dataStrongCount++;
                            }
                            if (item is SpectralField)
                            {
                                SpectralFieldData data = item.BaseDataInternal as SpectralFieldData;
                                if (data != null && data.SpectraData != null)
                                {
                                    // Counts only the non-null entries of SpectraData.
                                    foreach (byte[] spectrum in data.SpectraData)
                                    {
                                        if (spectrum != null)
                                        {
                                            spectrumCount++;
                                        }
                                    }
                                }
                            }
                        }

                        IParentItemInternal parentItem = item as IParentItemInternal;
                        if (parentItem != null && parentItem.ChildrenLoadedNoRenew)
                        {
                            childrenLucCount++;
                            if (parentItem.ChildReferenceStrength == ReferenceStrength.Strong)
                            {
                                childrenStrongCount++;
                            }
                        }
                    }

                    // The size of the CachedItems set for this type appears in the log as the
                    // first Strong column, right after Items.
                    int cachedItems = CachedItems[type].Count;

                    // The columns are the cache id, type name, live items, CachedItems size,
                    // loaded data, strong data, loaded child lists, strong child lists and
                    // spectra, with the counts zero-padded to four digits.
                    s_PerformanceLog.InfoFormat(
                        "[{0,2:00}] Type={1,-13} Items={2:0000} Strong={3:0000} Data={4:0000} Strong={5:0000} ChildLists={6:0000} Strong={7:0000} Spectra={8:0000}",
                        m_CacheId, type.Name, itemCount, cachedItems, dataLoadCount, dataStrongCount, childrenLucCount,
                        childrenStrongCount, spectrumCount);
                }
            }
        }

        internal override IEnumerable<Type> GetKnownTypes()
        {
            // Yields the class types of every known type flagged as a cache item, the same filter
            // the constructor uses for settings.
            return ItemTypeCollection.KnownTypes
                .Where(t => t.IsCacheItem)
                .Select(t => t.ClassType);
        }

        private Thread OwningThread
        {
            get
            {
                return m_OwningThread;
            }
            set
            {
                m_OwningThread = value;
            }
        }

        internal void CheckThread()
        {
            // Diagnostic only: a call from a thread other than the owner logs a warning and
            // carries on, so no call ever fails on this test. A null OwningThread, as before
            // Current is first assigned, also counts as a mismatch.
            if (OwningThread != Thread.CurrentThread)
            {
                string id = "(null)";
                if (OwningThread != null)
                {
                    id = OwningThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture);
                }
                Log.WarnFormat("[{0}] WrongThread CurrentThread=\"{1}\" OwningThread=\"{2}\"",
                    m_CacheId, Thread.CurrentThread.ManagedThreadId, id);
            }
        }

        private static object SyncRoot
        {
            get
            {
                return s_SyncRoot;
            }
        }

        /// <summary>
        /// Derives the item type from the shape of the URL alone, without a cache or any item
        /// lookup.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings",
            Justification = "Desperately want to maintain OO convention of classes for items, can just pass around the item.ToString.")]
        private static ItemType GetItemTypeFromUriImplementation(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // The scheme must be chrom, compared ignoring case, and anything else throws
            // UriException.
            if (String.Compare(url.Scheme, "chrom", true) != 0)
            {
                throw new UriException(
                    String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnknownUrlScheme, url));
            }

            // A URL that has segments but no host is rejected as not absolute.
            if (url.Host.Length == 0 && url.Segments.Length > 0)
            {
                throw new UriException(
                    String.Format(CultureInfo.CurrentCulture, ErrorMessages.UriIsNotAbsolute, url));
            }

            List<string> segments = new List<string>(url.Segments);
            int segmentCount = segments.Count;
            Type type = null;
            // This is the "/" segment or an invalid extension, anyways return null
            if (segmentCount > 0)
            {
                string lastSegment = segments[segmentCount - 1];
                // Trailing slashes are trimmed and percent escapes are decoded before the
                // extension is read.
                string name = Uri.UnescapeDataString(lastSegment.Trim('/'));
                switch (segmentCount)
                {
                    // host
                    case 1:
                        type = typeof(IDataSourceHost);
                        break;

                    // data source
                    case 2:
                        type = typeof(IDataSource);
                        break;

                    default:
                        // LastIndexOf takes the text after the final dot, so a.b.c yields the
                        // extension c. A name without a dot is treated as a subfolder.
                        int extensionIndex = name.LastIndexOf('.');

                        // Either it's a subfolder, or it's a type from an extension.
                        if (extensionIndex == -1 || segmentCount - 1 == 0)
                        {
                            type = typeof(ISubFolder);
                        }
                        else
                        {
                            string extension = name.Substring(extensionIndex + 1);
                            // The extension maps to a type id through the type info collection,
                            // and that id maps to the class type of the known type.
                            ItemTypeId itemTypeId =
                                ItemTypeInfoCollection.Types.FromExtension(extension).TypeId;
                            type = ItemTypeCollection.KnownTypes[itemTypeId].ClassType;
                        }
                        break;
                }
            }
            // The chosen Type is looked up once more to return its ItemType.
            return ItemTypeCollection.KnownTypes[type];
        }

        private IDataItem CreateItemInternal(Type type, string name, IParentItem parent)
        {
            // Creates a new item without checking whether the parent already holds a sibling with
            // the same name.
            ItemTypeFactory itemFactory = FactoryDictionary[type];
            IDataItem item = itemFactory.CreateNewItem(name, parent);
            return item;
        }

        /// <summary>
        /// Walks the URL path from the root of the URL's version one segment at a time, and returns
        /// the item at the end or null. existingItem ends as the deepest item found or created,
        /// which lets callers report how far the path resolved. The options decide what happens at
        /// each segment.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA2202:NotifyIDisposableProperly",
            Justification = "The ItemCache owns all of the items it creates.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The ItemCache cannot control what exceptions the data access software can throw.")]
        private IDataItem TryGetOrCreateItem(Uri url, GetOrCreateOptions options, out IDataItem existingItem)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // removed case insensitivity here for compatibility between server-client & interactive systems CM-4585
            ItemUriComponents itemUriComponents = url.GetItemUriComponents();

            // Old versions are read-only here. Any option set that includes CreateNew on a URL
            // with a non-current transaction number throws, even when every item already exists.
            if (itemUriComponents.TransactionNumber != DataItem.CurrentVersionTransactionNumber &&
                (options & GetOrCreateOptions.CreateNew) != 0)
            {
                throw new ArgumentException(ErrorMessages.CannotCreateItemOnOldVersion);
            }

            IDataItem item = GetRootItem(itemUriComponents.TransactionNumber);
            // Starts at the root, so a failure at the first segment leaves existingItem as the
            // root.
            existingItem = item;
            for (int i = 0; i < itemUriComponents.Segments.Count; i++)
            {
                ItemUriSegment itemUriSegment = itemUriComponents.Segments[i];

                // parentItem is captured before the lookups, because each failed TryGetValue below
                // overwrites item through its out argument.
                IParentItem parentItem = item as IParentItem;
                if (parentItem == null)
                {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidParentItem, item));
                }

                string itemName = itemUriSegment.Name;
                ItemTypeId itemTypeId = itemUriSegment.Type;
                ItemTypeInfo itemType = ItemTypeInfoCollection.Types[itemTypeId];
                Type itemClassType = ItemTypeCollection.KnownTypes[itemTypeId].ClassType;

                // Each segment name is validated against its type before any lookup or creation.
                if (!DataItemArgumentTester.IsValidItemName(itemName, itemTypeId))
                {
                    throw new ArgumentException(
                        String.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemUriSegment, url, itemName,
                                      itemTypeId));
                }

                bool segmentItemExists;
                if (itemTypeId == ItemTypeId.Instrument)
                {
                    // Any exception from GetHost counts as not found, so an unknown instrument and
                    // a failing host lookup look the same here.
                    try
                    {
                        item = ((IRootItem)item).GetHost(itemName);
                        existingItem = item;
                        segmentItemExists = true;
                    }
                    catch
                    {
                        segmentItemExists = false;
                    }
                }
                else
                {
                    segmentItemExists = false;
                    // Tries each relation type the parent allows for this class and stops at the
                    // first hit.
                    foreach (ParentChildRelationType relation in parentItem.GetChildRelations(itemClassType))
                    {
                        segmentItemExists = parentItem.Children.TryGetValue(itemName, itemClassType, relation, out item);
                        // found something! we should stop searching!
                        if (segmentItemExists)
                        {
                            existingItem = item;
                            break;
                        }
                    }
                }

                if (segmentItemExists)
                {
                    // An existing item is an error only at the last segment and only without
                    // GetExisting. Existing intermediate items are always reused.
                    if ((options & GetOrCreateOptions.GetExisting) == 0 &&
                        i == itemUriComponents.Segments.Count - 1)
                    {
                        throw new CacheException(
                            String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateExistingItem, url));
                    }
                    continue;
                }

                if ((options & GetOrCreateOptions.CreateNew) != 0)
                {
                    // Without Recurse, only the last segment may be created, and a missing
                    // intermediate item throws CacheException.
                    if ((options & GetOrCreateOptions.Recurse) == 0 &&
                        i < itemUriComponents.Segments.Count - 1)
                    {
                        throw new CacheException(
                            String.Format(CultureInfo.CurrentCulture, ErrorMessages.ParentItemNotFound, url));
                    }

                    // capture this in case we can't carry out the creation
                    if (itemType.IsOrdered)
                    {
                        // Ordered item types cannot be created by URL.
                        throw new CacheException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateItemType, itemTypeId));
                    }

                    // cannot create datasource with this method
                    if (itemTypeId == ItemTypeId.DataSource)
                    {
                        // Data sources are never created here, even when CreateNew is set.
                        throw new ArgumentException(
                            String.Format(CultureInfo.CurrentCulture,
                                          Properties.Resources.ErrorCannotGetOrCreateRequestedDataSource, url.GetDataVaultUrl(),
                                          itemName, itemTypeId));
                    }

                    // The new item becomes the parent for the next segment.
                    item = CreateItemInternal(itemClassType, itemName, parentItem);
                    existingItem = item;
                    continue;
                }
                else
                {
                    // When an item is missing and CreateNew is not set, the walk ends with null
                    // and existingItem points at the last item found.
                    return null;
                }
            }

            return item;
        }

        private FactoryDictionary FactoryDictionary
        {
            get
            {
                return m_FactoryDictionary;
            }
        }

        private void CreateFactoryDictionary()
        {
            m_FactoryDictionary = new FactoryDictionary();
            foreach (ItemType itemType in ItemTypeCollection.KnownTypes)
            {
                // Only types whose class derives from DataItem get a factory, registered under
                // their InterfaceType. Registering the same interface twice would make Add fail.
                if (itemType.ClassType.IsSubclassOf(typeof(DataItem)))
                {
                    m_FactoryDictionary.Add(itemType.InterfaceType, new ItemTypeFactory(this, itemType.ClassType));
                }
            }
        }

        /// <summary>
        /// Walks the current-version tree along the URL and reloads every resolved item that has no
        /// pending transaction. It returns false when a segment is missing or any item on the path
        /// had a transaction. For example, with a/b/c and a pending transaction on b, it reloads a
        /// and c, skips b, and returns false.
        /// </summary>
        private bool ReloadInternal(Uri url, bool skipDataSources, ItemReloadOptions options)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            // strip modifiers that don't make sense here
            options &= ItemReloadOptions.ForceMetadataReload;

            // removed case insensitivity here for compatibility between server-client & interactive systems CM-4585
            ItemUriComponents itemUriComponents = url.GetItemUriComponents();

            // After the mask above, options is either empty or ForceMetadataReload. The walk
            // starts from the static RootItem, the root of the current version.
            IDataItem item = RootItem;
            IDataItem lastExistingItem = item;

            bool isValidUri = true;
            for (int i = 0; i < itemUriComponents.Segments.Count; i++)
            {
                ItemUriSegment itemUriSegment = itemUriComponents.Segments[i];
                IParentItem parentItem = item as IParentItem;
                if (parentItem == null)
                {
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidParentItem, item));
                }
                string itemName = itemUriSegment.Name;
                ItemTypeId itemTypeId = itemUriSegment.Type;
                Type itemClassType = ItemTypeCollection.KnownTypes[itemTypeId].ClassType;
                bool segmentItemExists = false;
                if (itemTypeId == ItemTypeId.Instrument)
                {
                    IRootItem rootItem = item as IRootItem;
                    try
                    {
                        item = rootItem.GetHost(itemName);
                        lastExistingItem = item;
                        segmentItemExists = true;
                    }
                    catch
                    {
                        segmentItemExists = false;
                    }
                }
                else
                {
                    foreach (ParentChildRelationType relation in parentItem.GetChildRelations(itemClassType))
                    {
                        segmentItemExists = parentItem.Children.TryGetValue(itemName, itemClassType, relation, out item);
                        // found something! we should stop searching!
                        if (segmentItemExists)
                        {
                            lastExistingItem = item;
                            break;
                        }
                    }
                }

                if (segmentItemExists == false)
                {
                    // Only servers log the missing segment, but every host returns false and stops
                    // the walk.
                    if (IsServerInternal)
                    {
                        Log.WarnFormat("[{0}] Reload ItemNotFound RequestedUri=\"{2}\" ExistingItem=\"{3}\"\r\n{1}", Current.CacheId,
                                      Environment.StackTrace.CleanupEnvironmentStack(), url, lastExistingItem);
                    }
                    isValidUri = false;
                    break;
                }

                // Items with a pending Transaction are not reloaded. This makes the result false,
                // while the walk still goes on to the deeper segments.
                if (item.Transaction == null)
                {
                    // skipDataSources only spares roots and hosts, so the data source segment is
                    // still reloaded.
                    if (skipDataSources && (item is IRootItem || item is IDataSourceHost))
                    {
                        // do not check this item
                    }
                    else if (i == itemUriComponents.Segments.Count - 1)
                    {
                        // last item of the path reloads only metadata
                        IReloadable reloadableItem = item as IReloadable;
                        // The target reloads itself with SkipSubHierarchy added to the masked
                        // options.
                        reloadableItem.Reload(ItemReloadOptions.SkipSubHierarchy | options);
                    }
                    else
                    {
                        // parent items reload data, metadata, and derived but not child collections
                        IReloadable reloadableItem = item as IReloadable;
                        // Ancestors reload with the masked options only.
                        reloadableItem.Reload(options);
                    }
                }
                else
                {
                    isValidUri = false;
                }
            }
            return isValidUri;
        }

        // clone of a non-versioned item for another version below a parent of that version
        private IDataItem GetVersionedClone(IDataItem originalItem, long versionTransactionNumber, IParentItem parent)
        {
            // Only non-versioned types may be cloned, and a non-null parent must already belong to
            // the target version. Either violation throws an ArgumentException without a message.
            if (originalItem.IsTypeVersioned)
            {
                throw new ArgumentException();
            }

            if (parent != null && parent.VersionTransactionNumber != versionTransactionNumber)
            {
                throw new ArgumentException();
            }

            DataItem origItem = originalItem as DataItem;

            // Goes through GetItem, so an existing clone for the same id and version is reused,
            // with only its relative id and copied id refreshed.
            return GetItem(
                originalItem.Id,
                originalItem.CopiedId,
                versionTransactionNumber,
                originalItem.Name,
                parent,
                originalItem.GetType(),
                origItem.RelativeIdInternal,
                originalItem.ParentRelation);
        }

        private SharedAdapterCollection SharedAdapters
        {
            get
            {
                return m_SharedAdapters;
            }
        }

        private Dictionary<CacheStatisticsCounter, StatisticsCallback> StatisticsCallbacks
        {
            get
            {
                return m_StatisticsCallbacks;
            }
        }

        /// <summary>
        /// Counts live items whose data is loaded.
        /// </summary>
        private int CountData()
        {
            int result = 0;
            foreach (WeakReference reference in Items.Values)
            {
                DataItem item = (DataItem)reference.Target;
                if (item != null && item.DataLoadedNoRenew)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts live parents whose child collection is loaded.
        /// </summary>
        private int CountChildCollections()
        {
            int result = 0;
            foreach (WeakReference reference in Items.Values)
            {
                IParentItemInternal item = reference.Target as IParentItemInternal;
                if (item != null && item.ChildrenLoadedNoRenew)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts live items that have a CacheTransaction attached.
        /// </summary>
        private int CountPendingItems()
        {
            int result = 0;
            foreach (WeakReference reference in Items.Values)
            {
                DataItem item = reference.Target as DataItem;
                if (item != null && item.CacheTransaction != null)
                {
                    result++;
                }
            }
            return result;
        }

        private int CountPendingTransactions()
        {
            // Collects distinct CacheTransaction objects among live items using List.Contains, so
            // the cost grows with the square of the number of pending transactions.
            List<CacheTransaction> transactions = new List<CacheTransaction>();
            foreach (WeakReference reference in Items.Values)
            {
                DataItem item = reference.Target as DataItem;
                if (item != null && item.CacheTransaction != null)
                {
                    CacheTransaction transaction = item.CacheTransaction;
                    if (!transactions.Contains(transaction))
                    {
                        transactions.Add(transaction);
                    }
                }
            }

            return transactions.Count;
        }

        internal IEnumerable<CacheItemKey> DebugItemKeys
        {
            get
            {
                // Exposes the live key collection, which includes entries whose items were already
                // collected.
                return Items.Keys;
            }
        }

        internal DataItem _DebugGetCacheItem(CacheItemKey key)
        {
            WeakReference reference;
            // Returns null both for an unknown key and for an item that has been collected.
            if (Items.TryGetValue(key, out reference))
            {
                if (reference.IsAlive)
                {
                    return (DataItem)reference.Target;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        internal IEnumerable<DataItem> DebugAccessedItems
        {
            get
            {
                return RecentlyAccessedItems.Cast<DataItem>();
            }
        }

        internal IEnumerable<DataItem> DebugCachedItems
        {
            get
            {
                // Flattens all CachedItems sets. The foreach cast to DataItem throws for a member
                // of any other class.
                foreach (DataItem item in CachedItems.Values.SelectMany(list => list))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Binds late to the view type: it calls the parameterless constructor, sets the Cache
        /// property to this cache, then calls Show. The view assembly name carries this assembly's
        /// public key token.
        /// </summary>
        private void ShowDebugView()
        {
            const string DebugViewAssemblyName = "Mivotor.CacheDebugView";
            Assembly assembly = Assembly.Load(MakeFullyQualifiedAssemblyName(DebugViewAssemblyName));
            const string DebugViewTypeName = "Mivotor.Chromeleon.Data.Debug.CacheDebugView";
            Type viewType = assembly.GetType(DebugViewTypeName, throwOnError: true);
            ConstructorInfo ctor = viewType.GetConstructor(Type.EmptyTypes);
            m_View = ctor.Invoke(null);
            PropertyInfo prop = viewType.GetProperty("Cache");
            prop.SetValue(m_View, this, null);
            MethodInfo method = viewType.GetMethod("Show", Type.EmptyTypes);
            method.Invoke(m_View, null);
        }

        private void CloseDebugView()
        {
            const string DebugViewAssemblyName = "Mivotor.CacheDebugView";
            // Loads the same assembly name again, which returns the assembly already loaded, and
            // calls Close on the stored view.
            Assembly assembly = Assembly.Load(MakeFullyQualifiedAssemblyName(DebugViewAssemblyName));
            const string DebugViewTypeName = "Mivotor.Chromeleon.Data.Debug.CacheDebugView";
            Type viewType = assembly.GetType(DebugViewTypeName, throwOnError: true);
            MethodInfo method = viewType.GetMethod("Close", Type.EmptyTypes);
            method.Invoke(m_View, null);
        }

        private static string MakeFullyQualifiedAssemblyName(string name)
        {
            // The resulting name carries only the simple name and the public key token copied from
            // this assembly, with version and culture left unset. A null FullName throws
            // InvalidOperationException.
            string thisAssemblyName = Assembly.GetExecutingAssembly().FullName;
            if (thisAssemblyName == null)
            {
                throw new InvalidOperationException();
            }

            AssemblyName assemblyName = new AssemblyName(thisAssemblyName);
            AssemblyName viewName = new AssemblyName() { Name = name };
            viewName.SetPublicKeyToken(assemblyName.GetPublicKeyToken());
            return viewName.FullName;
        }

        private static log4net.ILog Log
        {
            get
            {
                return s_Log;
            }
        }
        #endregion

        /// <summary>
        /// Pairs a type with a name. The constructor always overwrites the String.Empty
        /// initializer, so Name holds whatever is passed, null included.
        /// </summary>
        private class ItemDescriptor
        {
            public readonly Type Type;
            public readonly string Name = String.Empty;

            public ItemDescriptor(Type type, string name)
            {
                Type = type;
                Name = name;
            }
        }

        /// <summary>
        /// Bit flags read by TryGetOrCreateItem. GetExisting lets an existing final item be
        /// returned, CreateNew lets missing items be created, and Recurse extends creation to
        /// missing parents. Callers here use GetExisting alone, CreateNew with Recurse, or all
        /// three together.
        /// </summary>
        [Flags]
        private enum GetOrCreateOptions
        {
            None = 0x00,
            GetExisting = 0x01,
            CreateNew = 0x02,
            Recurse = 0x04
        }
    }
}
