namespace Mivotor.Chromeleon.Data.Cache
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading;

   using Mivotor.Chromeleon.Data.Common;
   using Mivotor.Chromeleon.Data.Configuration;

   using JetBrains.Annotations;

   using TimerCallback = System.Threading.TimerCallback;

   /// <summary>
   /// Provides access availability to the underlying data vaults indexed/keyed
   /// by their respective URIs.
   /// </summary>
   internal sealed class DataVaultAvailabilityMonitor : IDisposable
   {
      //--------------------------------------------------------------------------------
      // Private Static Fields and Constants
      //--------------------------------------------------------------------------------

      /// <summary>
      /// A lock object used to guarantee that the launch of the vault check thread is 
      /// synchronized between the module initialization thread and the periodic monitor thread.
      /// </summary>
      [NotNull]
      private static readonly ReaderWriterLockSlim s_SyncCheckThreadLock = new ReaderWriterLockSlim();

      /// <summary>
      /// The thread that was launched last to check the availability of the cached data vaults.
      /// </summary>
      [CanBeNull]
      private static Thread s_CheckAvailabilityStatusThread;

      //--------------------------------------------------------------------------------
      // Private Static Properties
      //--------------------------------------------------------------------------------

      /// <summary>
      /// A flag to indicate whether the Chromeleon code is being executed during a unit test.
      /// </summary>
      private static bool s_IsUnitTest;

      /// <summary>
      /// Gets the singleton instance of the data vault availability monitor.
      /// </summary>
      [NotNull]
      internal static DataVaultAvailabilityMonitor Instance
      {
         get
         {
            return Nested.Instance;
         }
      }

      /// <summary>
      /// Gets the parameters for the periodic monitor thread, i.e. the sorted URIs of all
      /// data vaults contained in the data vault availability cache.
      /// </summary>
      [NotNull]
      private static MonitorTimerParameters TimerParameters
      {
         get
         {
            return new MonitorTimerParameters { Uris = Instance.m_DataVaultAvailabilityCache.SortedKeys };
         }
      }

      //--------------------------------------------------------------------------------
      // Private Fields
      //--------------------------------------------------------------------------------

      /// <summary>
      /// A cache that holds data vault availability, indexed by URI.
      /// </summary>
      [NotNull]
      private readonly SynchronizedCache m_DataVaultAvailabilityCache;

      /// <summary>
      /// A timer used to periodically determine the availability of the cached
      /// data vaults.
      /// </summary>
      [CanBeNull]
      private Timer m_Timer;

      //--------------------------------------------------------------------------------
      // Construction and Destruction
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Initializes a new instance of the <see cref="DataVaultAvailabilityMonitor"/> 
      /// class which is a private singleton for internal use within this class. Use
      /// the static <see cref="Instance"/> property instead.
      /// </summary>
      private DataVaultAvailabilityMonitor()
      {
         // The cache exists before the timer starts, so the first callback, due after 100 ms and
         // then every 3000 ms, always finds it.
         m_DataVaultAvailabilityCache = new SynchronizedCache();

         // Always start initialize the check thread variable to null.
         s_CheckAvailabilityStatusThread = null;

         // Start the timer that will incrementally check the availability state of all data vaults.
         m_Timer = new Timer(OnTimerCallback, null, 100, 3000);
      }

      //--------------------------------------------------------------------------------
      // Public Methods and Operators
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Disposes of this instance releasing all managed and unmanaged resources.
      /// </summary>
      public void Dispose()
      {
         // Free timer resources.
         if (m_Timer != null)
         {
            // Note that the following statement does not cause the timer callback
            // function to return. It does not wait for outstanding callbacks to return.
            m_Timer.Dispose();
            // Clearing the field makes a second Dispose call a no-op; a callback already running
            // still finishes on its own.
            m_Timer = null;
         }
      }

      /// <summary>
      /// Enables running the Chromeleon code during a unit test.
      /// </summary>
      public void EnableUnitTest()
      {
         // The flag is static and is copied into each ItemCache by the check thread, so it affects
         // every later check.
         s_IsUnitTest = true;
      }

      /// <summary>
      /// Indicates whether the specific data vault has already been accessed.
      /// </summary>
      /// <param name="dataItemUri">
      /// The URI of the data item that is requesting access information.
      /// </param>
      /// <returns>
      /// True if the librarian for the specific data vault has already been accessed. 
      /// False otherwise.
      /// </returns>
      public bool IsAccessedAndAvailable([NotNull] Uri dataItemUri)
      {
         return GetBooleanAccessValue(dataItemUri, AccessValueType.AccessedAndAvailable);
      }

      /// <summary>
      /// Indicates whether the specific data vault is based on SQL Express.
      /// </summary>
      /// <param name="dataItemUri">
      /// The URI of the data item that is requesting access information.
      /// </param>
      /// <returns>
      /// True if the librarian for the specific data vault is based on SQL Express. 
      /// False otherwise.
      /// </returns>
      public bool IsSqlExpressBased([NotNull] Uri dataItemUri)
      {
         return GetBooleanAccessValue(dataItemUri, AccessValueType.IsSqlExpressBased);
      }

      /// <summary>
      /// Indicates that a data vault based on its URI was just accessed.
      /// </summary>
      /// <param name="dataVaultUri">
      /// The URI of the data vault that was just accessed.
      /// </param>
      /// <param name="isLegacy">
      /// True if the data vault described by the given URI is legacy. False otherwise.
      /// </param>
      /// <param name="isSizeLimitedEdition">
      /// True if data vault is size-limited edition, false otherwise.
      /// </param>
      public void JustAccessed([NotNull] Uri dataVaultUri, bool isLegacy, bool isSizeLimitedEdition)
      {
         // Entries are keyed by the vault URL, so any item URI inside the same vault updates the
         // same entry.
         Uri dataVaultUrl = dataVaultUri.GetDataVaultUrl();
         m_DataVaultAvailabilityCache.AddOrUpdate(
            dataVaultUrl,
            new AccessInfo(isAvailable: true, isAccessed: true, isSqlExpressBased: isSizeLimitedEdition, lastUpdate: DateTime.Now, isLegacy: isLegacy, exception: null));
      }

      /// <summary>
      /// Indicates whether the specific data vault should be available based on the
      /// cached availability from the last periodic check.
      /// </summary>
      /// <param name="dataItemUri">
      /// The URI of the data item that is requesting access information.
      /// </param>
      /// <returns>
      /// True if the librarian for the specific data vault should be available. 
      /// False if the data vault is not available, and there are no pending
      /// resources that need access to the data vault.
      /// </returns>
      public bool ShouldBeAvailable(Uri dataItemUri)
      {
         return GetBooleanAccessValue(dataItemUri, AccessValueType.ShouldBeAvailable);
      }

      //--------------------------------------------------------------------------------
      // Private Static Methods
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Checks the availability status of all data vaults contained in the specified
      /// list of data vault URIs.
      /// </summary>
      /// <param name="listOfUris">
      /// A list of URIs to the data vaults being checked.
      /// </param>
      private static void CheckDataVaultAvailability([CanBeNull] object listOfUris)
      {
         // Any state that is not a URI list, or a list with no entries, makes the check do
         // nothing.
         var uris = listOfUris as IList<Uri>;
         if ((uris != null) && (uris.Count > 0))
         {
            // With no network interface up, every listed vault is marked unavailable but accessed,
            // without touching any data source.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
               foreach (Uri dataVaultUri in uris)
               {
                  Uri dataVaultUrl = dataVaultUri.GetDataVaultUrl();
                  Instance.AddOrUpdate(
                     uri: dataVaultUrl, 
                     isAvailable: new AccessInfo(isAvailable: false, isAccessed: true, isSqlExpressBased: false, lastUpdate: DateTime.Now, isLegacy: false, exception: null));
               }
            }
            else
            {
               using (var cache = new ItemCache())
               {
                  foreach (Uri dataVaultUri in uris)
                  {
                     Uri dataVaultUrl = dataVaultUri.GetDataVaultUrl();
                     // The flag and the current cache are set on each pass so that item lookups on
                     // this thread use this cache.
                     cache.IsUnitTestInternal = s_IsUnitTest;
                     ItemCache.Current = cache;
                     IDataItem dataItem;
                     // An item that cannot be resolved counts as an unavailable vault; continue
                     // skips the data source probe.
                     if (!ItemCache.TryGetItem(dataVaultUrl, out dataItem))
                     {
                        Instance.AddOrUpdate(
                           uri: dataVaultUrl,
                           isAvailable: new AccessInfo(isAvailable: false, isAccessed: true, isSqlExpressBased: false, lastUpdate: DateTime.Now, isLegacy: false, exception: null));
                        continue;
                     }

                     try
                     {
                        var dataSource = dataItem as IDataSource;
                        // Items that are not data sources, or have no schema version, leave their
                        // existing entry unchanged.
                        if (dataSource != null)
                        {
                           Version schemaVersion = dataSource.RecentSchemaVersion;
                           if (schemaVersion != null)
                           {
                              // Reading the size info is the probe that can throw for an
                              // unreachable vault; a failure lands in the catch below.
                              DatabaseSizeInfo dbSizeInfo = dataSource.GetDatabaseSizeInfo();
                              bool isSizeLimitedEdition = dbSizeInfo.IsSizeLimitedEdition;
                              // A local-type data source is recorded as legacy, which places it
                              // first in SortedKeys.
                              Instance.AddOrUpdate(
                                 uri: dataVaultUrl,
                                 isAvailable: new AccessInfo(
                                    isAvailable: true, 
                                    isAccessed: true,
                                    isSqlExpressBased: isSizeLimitedEdition, 
                                    lastUpdate: DateTime.Now,
                                    isLegacy: dataSource.Type == DataSourceType.Local,
                                    exception: null));
                           }
                        }
                     }
                     catch (Exception exception)
                     {
                        // The exception is stored so GetLastException can report why the vault was
                        // marked unavailable.
                        Instance.AddOrUpdate(
                           uri: dataVaultUrl,
                           isAvailable: new AccessInfo(
                              isAvailable: false,
                              isAccessed: true,
                              isSqlExpressBased: false,
                              lastUpdate: DateTime.Now,
                              isLegacy: false,
                              exception: exception));
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Does basic input argument checking and then reads access information from cache.
      /// </summary>
      /// <param name="dataItemUri">
      /// The URI of the data item that is requesting access information.
      /// </param>
      /// <param name="accessValueType">
      /// The type of access value to read from the underlying cache.
      /// </param>
      /// <returns>
      /// A bool access value of the specified type for the requested data item.
      /// </returns>
      private static bool GetBooleanAccessValue([NotNull] Uri dataItemUri, AccessValueType accessValueType)
      {
         bool isInvalidUri;
         // A URI without a vault segment never reaches the cache; the value comes from
         // IsInvalidDataVaultUri instead.
         return IsInvalidDataVaultUri(dataItemUri, accessValueType, out isInvalidUri) ? 
            isInvalidUri : ReadFromCache(dataItemUri, accessValueType);
      }

      /// <summary>
      /// Checks whether the specified data item URI is an invalid data vault URI,
      /// i.e. the vault portion is missing from the URI.
      /// </summary>
      /// <param name="dataItemUri">
      /// The data item URI to be checked for validity.
      /// </param>
      /// <param name="accessValueType">
      /// The type of access value the caller is requesting about the specified URI.
      /// </param>
      /// <param name="accessValue">
      /// The resulting access value of the specified access value type if the provided URI
      /// is considered to be invalid.
      /// </param>
      /// <returns>
      /// True if the provided data item URI is an invalid data vault URI. False otherwise.
      /// </returns>
      /// <exception cref="ArgumentNullException">
      /// Thrown when the provided data item URI is null.
      /// </exception>
      private static bool IsInvalidDataVaultUri(
         [NotNull] Uri dataItemUri, AccessValueType accessValueType, out bool accessValue)
      {
         if (null == dataItemUri)
         {
            throw new ArgumentNullException("dataItemUri");
         }
      
         // A URI with fewer than two segments has no vault part. For such a URI, ShouldBeAvailable
         // answers true and the other queries answer false.
         if (dataItemUri.Segments.Length < 2)
         {
            accessValue = 
               accessValueType == AccessValueType.ShouldBeAvailable;
            return true;
         }

         accessValue = false;
         return false;
      }

      /// <summary>
      /// Monitors the data vault availability periodically using the threadpool.
      /// </summary>
      /// <param name="state">
      /// A state argument provided by the threadpool.
      /// </param>
      private static void OnTimerCallback(object state)
      {
         // The 100-tick (10 microsecond) timeout lets an overlapping timer callback give up at
         // once instead of queueing behind the running one.
         if (s_SyncCheckThreadLock.TryEnterWriteLock(new TimeSpan(100L)))
         {
            try
            {
               // Only allow one check thread to be active at a time. If the current check thread
               // has not finished running yet, we simply wait for it to return before trying to
               // launch the next check thread. Given how long it takes to check each data vault
               // the current check thread won't have finished running typically.
               if (s_CheckAvailabilityStatusThread != null)
               {
                  // Joining inside the write lock blocks this pool thread until the previous check
                  // ends, so at most one check thread runs at a time.
                  s_CheckAvailabilityStatusThread.Join();
               }

               // Remove all cached entries that are too old.
               Instance.RemoveOlderThan(DateTime.Now, new TimeSpan(0, 0, 3, 0));

               // Entries older than three minutes have just been removed, so only recently
               // refreshed or local entries are checked again.
               MonitorTimerParameters parameters = TimerParameters;
               if (parameters != null && parameters.Uris != null && parameters.Uris.Length > 0)
               {
                  // We use a temporary variable to avoid race conditions that could
                  // result from the multi-threaded use of the timer parameters property.
                  var listOfUris = parameters.Uris.ToList();

                  // The startup check is already running on a separate thread and takes a long time.
                  // Hence we don't wait for completion. We also need to have the synchronization thread
                  // be a background thread since the startup check has no ability of getting aborted.
                  // Hence, that thread needs to be running always to avoid delaying shutdown,
                  // since nobody may be available to kill it later.
                  var startAvailabilityCheckThreadDelegate =
                     new Action<object>(CheckDataVaultAvailability);

                  // A background thread does not keep the process alive at shutdown while a slow
                  // check is still running.
                  var aThread =
                     new Thread(new ParameterizedThreadStart(startAvailabilityCheckThreadDelegate.Invoke))
                     {
                        Name = "Check data vault availability",
                        IsBackground = true
                     };

                  // The assignment is done inside the synchronization lock to avoid race conditions.
                  aThread.Start(listOfUris);
                  // The new thread gets 100 ms to start before it is published as the thread to
                  // join on the next tick.
                  Thread.Sleep(100);
                  s_CheckAvailabilityStatusThread = aThread;
               }
            }
            finally
            {
               // The lock is released even if starting the thread throws, so later ticks can still
               // acquire it.
               s_SyncCheckThreadLock.ExitWriteLock();
            }
         }
      }

      /// <summary>
      /// Reads access or availability state from the cache. If the data vault is not
      /// found in the cache, a pessimistic entry is added for it.
      /// </summary>
      /// <param name="dataItemUri">
      /// The URI of the data item that is requesting access information.
      /// </param>
      /// <param name="accessValueType">
      /// The type of access value to read from the underlying cache.
      /// </param>
      /// <returns>
      /// A boolean flag specifying the requested access state.
      /// </returns>
      private static bool ReadFromCache(Uri dataItemUri, AccessValueType accessValueType)
      {
         // The vault URL is computed once here. The ShouldBeAvailable branch passes the item URI,
         // and Read reduces it to the same key.
         Uri dataVaultUri = dataItemUri.GetDataVaultUrl();
         bool readFromCache;
         try
         {
            switch (accessValueType)
            {
               case AccessValueType.AccessedAndAvailable:
                  readFromCache = Instance.ReadAccessed(dataVaultUri);
                  break;
               case AccessValueType.ShouldBeAvailable:
                  // The item URI is passed here; Read turns it into the vault key itself.
                  readFromCache = Instance.Read(dataItemUri);
                  break;
               case AccessValueType.IsSqlExpressBased:
                  readFromCache = Instance.ReadSqlExpressBased(dataVaultUri);
                  break;
               default:
                  readFromCache = false;
                  break;
            }
         }
         catch (KeyNotFoundException)
         {
            // Item not found in the cache. As a first try to avoid getting an error later ,we add it to be checked.
            // Moreover, before performing the access availability monitor, we add it with a pessimistic access mode,
            // since we don't know whether it will be available.
            Instance.AddOrUpdate(dataVaultUri, AccessInfo.GetPessimisticAccessInfo());
            // A vault not yet seen reads as false for every query and gets a pessimistic entry, so
            // the next timer tick checks it.
            readFromCache = false;
         }

         return readFromCache;
      }

      //--------------------------------------------------------------------------------
      // Private Methods
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Adds or updates the entry for the specified URI and availability state to the cache.
      /// </summary>
      /// <param name="uri">
      /// The URI key of the resource being checked.
      /// </param>
      /// <param name="isAvailable">
      /// The access information describing the availability of the resource described by the specified URI.
      /// </param>
      private void AddOrUpdate([NotNull] Uri uri, IAccessInfo isAvailable)
      {
         // Callers may already pass a vault URL; reducing it again yields the same key.
         Uri key = uri.GetDataVaultUrl();
         m_DataVaultAvailabilityCache.AddOrUpdate(key, isAvailable);
      }

      /// <summary>
      /// Gets and returns the availability of the target data vault specified by its URI.
      /// Throws an out-of-range exception if the key does not exist.
      /// </summary>
      /// <param name="uri">
      /// The URI that is the key to the data vault that is being checked.
      /// </param>
      /// <returns>
      /// A boolean value indicating whether the target data vault is available.
      /// </returns>
      private bool Read(Uri uri)
      {
         IAccessInfo accessInfo = m_DataVaultAvailabilityCache.Read(uri.GetDataVaultUrl());
         return accessInfo.IsAvailable;
      }
      
      /// <summary>
      /// Gets the last exception for the specified URI from the availability cache.
      /// </summary>
      /// <param name="uri">
      /// The unique identifier of the data vault for which to get the last exception
      /// of its availability monitor check.
      /// </param>
      /// <returns>
      /// If no exception was encountered during the last access the resulting value
      /// will be null.
      /// </returns>
      [CanBeNull]
      public Exception GetLastException([NotNull] Uri uri)
      {
         IAccessInfo accessInfo = m_DataVaultAvailabilityCache.Read(uri.GetDataVaultUrl());
         // A vault known but never accessed yields a new not-accessed exception rather than null.
         // An unknown key throws KeyNotFoundException from the dictionary indexer.
         return accessInfo.IsAccessed ? accessInfo.LastException : new DataVaultNotAccessedYetException(uri);
      }

      /// <summary>
      /// Gets and returns whether the target data vault specified by its URI has already
      /// been accessed. Throws an out-of-range exception if the key does not exist.
      /// </summary>
      /// <param name="dataVaultUri">
      /// The URI that is the key to the data vault that is being checked.
      /// </param>
      /// <returns>
      /// A boolean value indicating whether the target data vault librarian has already been accessed.
      /// </returns>
      private bool ReadAccessed(Uri dataVaultUri)
      {
         IAccessInfo accessInfo = m_DataVaultAvailabilityCache.Read(dataVaultUri.GetDataVaultUrl());
         // Both flags must be set, so the pessimistic and optimistic placeholders both read as
         // false.
         return accessInfo.IsAccessed && accessInfo.IsAvailable;
      }

      /// <summary>
      /// Gets and returns whether the target data vault specified by its URI is SQL Express-based.
      /// Throws an out-of-range exception if the key does not exist.
      /// </summary>
      /// <param name="dataVaultUri">
      /// The URI that is the key to the data vault that is being checked.
      /// </param>
      /// <returns>
      /// A boolean value indicating whether the target data vault is SQL Express-based.
      /// </returns>
      private bool ReadSqlExpressBased(Uri dataVaultUri)
      {
         IAccessInfo accessInfo = m_DataVaultAvailabilityCache.Read(dataVaultUri.GetDataVaultUrl());
         return accessInfo.IsSqlExpressBased;
      }

      /// <summary>
      /// Removes all cache items whose lifetime has expired based on the
      /// provided timespan.
      /// </summary>
      /// <param name="currentTime">
      /// The current time.
      /// </param>
      /// <param name="timeSpan">
      /// The time span past which unrefreshed information is to be removed.
      /// </param>
      private void RemoveOlderThan(DateTime currentTime, TimeSpan timeSpan)
      {
         Uri[] uris = m_DataVaultAvailabilityCache.SortedKeys;
         DateTime timeLimit = currentTime.Subtract(timeSpan);
         foreach (Uri uri in uris)
         {
            try
            {
               // Entries for this machine and for loopback hosts never expire and stay in the
               // cache indefinitely.
               if (!uri.DnsSafeHost.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) && !uri.IsLoopback)
               {
                  IAccessInfo info = m_DataVaultAvailabilityCache.Read(uri.GetDataVaultUrl());
                  if (timeLimit > info.LastUpdate)
                  {
                     // The entry is deleted under the key as stored, not the recomputed vault URL.
                     m_DataVaultAvailabilityCache.Delete(uri);
                  }
               }
            }
            catch (InvalidOperationException)
            {
               // The entry is not there anymore.
            }
         }
      }

      //--------------------------------------------------------------------------------
      // Public Nested Types
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Defines a data type for holding access availability state internally.
      /// </summary>
      public class AccessInfo : IAccessInfo
      {
         //--------------------------------------------------------------------------------
         // Private Fields
         //--------------------------------------------------------------------------------

         /// <summary>
         /// True if the underlying resource has already been accessed.
         /// </summary>
         private readonly bool m_IsAccessed;

         /// <summary>
         /// True if the underlying resource is available.
         /// </summary>
         private readonly bool m_IsAvailable;

         /// <summary>
         /// True if the underlying resource is available and legacy.
         /// </summary>
         private readonly bool m_IsLegacy;

         /// <summary>
         /// True if the underlying resource is available and SQL Express-based.
         /// </summary>
         private readonly bool m_IsSqlExpressBased;

         /// <summary>
         /// The time stamp that the underlying resource was last accessed.
         /// </summary>
         private readonly DateTime m_LastUpdate;

         /// <summary>
         /// The exceptio that occurred during the last access of the underlying data vault.
         /// </summary>
         private readonly Exception m_LastException;

         //--------------------------------------------------------------------------------
         // Construction and Destruction
         //--------------------------------------------------------------------------------

         /// <summary>
         /// Initializes a new instance of the <see cref="AccessInfo"/> class.
         /// </summary>
         /// <param name="isAvailable">
         /// True if the underlying resource is available.
         /// </param>
         /// <param name="isAccessed">
         /// True if the underlying resource has already been accessed.
         /// </param>
         /// <param name="isSqlExpressBased">
         /// True if the underlying resource has been determined to be SQL Express-based.
         /// </param>
         /// <param name="lastUpdate">
         /// The last time this model was updated.
         /// </param>
         /// <param name="isLegacy">
         /// True if the underlying data vault is legacy, i.e. we assume the vault to be
         /// available until we know for sure that it is not the case. When connecting to 
         /// a disconnected network drive we don't want to ever check again, since the Windows
         /// network redirector will stall for a long time the operation.
         /// </param>
         /// <param name="exception">
         /// The exception that occurred during the last access of the underlying data vault.
         /// </param>
         internal AccessInfo(
            bool isAvailable,
            bool isAccessed,
            bool isSqlExpressBased,
            DateTime lastUpdate,
            bool isLegacy,
            [CanBeNull] Exception exception)
         {
            m_IsAvailable = isAvailable;
            m_IsAccessed = isAccessed;
            m_IsSqlExpressBased = isSqlExpressBased;
            m_LastUpdate = lastUpdate;
            m_IsLegacy = isLegacy;
            m_LastException = exception;
         }

         //--------------------------------------------------------------------------------
         // Public Properties
         //--------------------------------------------------------------------------------

         /// <summary>
         /// Gets a value indicating whether the underlying data vault's resource has already been accessed.
         /// </summary>
         /// <returns>
         /// True if the underlying data vault's resource has already been accessed.
         /// </returns>
         public bool IsAccessed
         {
            get
            {
               return m_IsAccessed;
            }
         }

         /// <summary>
         /// Gets a value indicating whether data vault's resource is available.
         /// </summary>
         /// <returns>
         /// True if the underlying data vault's resource is available.
         /// </returns>
         public bool IsAvailable
         {
            get
            {
               return m_IsAvailable;
            }
         }

         /// <summary>
         /// Gets a value indicating whether the underlying data vault's resource is legacy.
         /// </summary>
         /// <returns>
         /// True if the underlying data vault's resource is legacy.
         /// </returns>
         public bool IsLegacy
         {
            get
            {
               return m_IsLegacy;
            }
         }

         /// <summary>
         /// Gets a value indicating whether data vault's resource is SQL Express-based.
         /// </summary>
         /// <returns>
         /// True if the underlying data vault's resource is SQL Express-based.
         /// </returns>
         public bool IsSqlExpressBased
         {
            get
            {
               return m_IsSqlExpressBased;
            }
         }

         /// <summary>
         /// Gets the time of the last update operation to the availability state for
         /// the underlying data vault's resource.
         /// </summary>
         public DateTime LastUpdate
         {
            get
            {
               return m_LastUpdate;
            }
         }

         /// <summary>
         /// Gets the last exception that occurred when trying to access the underlying
         /// data vault.
         /// </summary>
         public Exception LastException
         {
            get
            {
               return m_LastException;
            }
         }

         //--------------------------------------------------------------------------------
         // Public Operators
         //--------------------------------------------------------------------------------

         /// <summary>
         /// Overloaded equality operator. Two instances are equal if they have equal member variables.
         /// </summary>
         /// <param name="a">
         /// The object a.
         /// </param>
         /// <param name="b">
         /// The object b.
         /// </param>
         /// <returns>
         /// True if the two objects are equal.
         /// </returns>
         public static bool operator ==(AccessInfo a, AccessInfo b)
         {
            // Only the accessed and available flags are compared, so entries differing only in
            // time, legacy, size edition or exception are equal. Null operands throw.
            return a.IsAccessed == b.IsAccessed && a.IsAvailable == b.IsAvailable;
         }

         /// <summary>
         /// Overloaded inequality operator. Two instances are equal if they have equal member variables.
         /// </summary>
         /// <param name="a">
         /// The object a.
         /// </param>
         /// <param name="b">
         /// The object b.
         /// </param>
         /// <returns>
         /// True if the two objects are not equal.
         /// </returns>
         public static bool operator !=(AccessInfo a, AccessInfo b)
         {
            return !(a == b);
         }

         /// <summary>
         /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
         /// </summary>
         /// <param name="obj">
         /// The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. 
         /// </param>
         /// <returns>
         /// true if <paramref name="obj"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false. 
         /// </returns>
         public override bool Equals(object obj)
         {
            if (ReferenceEquals(null, obj))
            {
               return false;
            }

            if (ReferenceEquals(this, obj))
            {
               return true;
            }

            if (obj.GetType() != this.GetType())
            {
               return false;
            }

            // This calls the protected typed overload, which compares the same two flags.
            return Equals((AccessInfo)obj);
         }

         /// <summary>
         /// Serves as a hash function for this type.
         /// </summary>
         /// <returns>
         /// Returns combined hash code fro two member variables.
         /// </returns>
         public override int GetHashCode()
         {
            unchecked
            {
               // 397 is an odd prime multiplier that keeps the two flag hashes from cancelling;
               // only the compared flags feed the hash.
               return (this.m_IsAvailable.GetHashCode() * 397) ^ this.m_IsAccessed.GetHashCode();
            }
         }

         /// <summary>
         /// Creates and returns a new instance of the data availability structure that is
         /// initialized to the optimistic default value.
         /// </summary>
         /// <returns>An instance of the data availability structure.</returns>
         internal static AccessInfo GetOptimisticAccessInfo()
         {
            // Available but not accessed, so ReadAccessed still returns false for it.
            return new AccessInfo(
               isAvailable: true, isAccessed: false, isSqlExpressBased: false, lastUpdate: DateTime.Now, isLegacy: false, exception: null);
         }

         /// <summary>
         /// Creates and returns a new instance of the data availability structure that is
         /// initialized to the pessimistic default value.
         /// </summary>
         /// <returns>An instance of the data availability structure.</returns>
         internal static AccessInfo GetPessimisticAccessInfo()
         {
            return new AccessInfo(
               isAvailable: false, isAccessed: false, isSqlExpressBased: false, lastUpdate: DateTime.Now, isLegacy: false, exception: null);
         }

         //--------------------------------------------------------------------------------
         // Protected Methods
         //--------------------------------------------------------------------------------

         /// <summary>
         /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
         /// </summary>
         /// <param name="other">
         /// The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. 
         /// </param>
         /// <returns>
         /// true if <paramref name="other"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false. 
         /// </returns>
         protected bool Equals(AccessInfo other)
         {
            // Because equality ignores the timestamp, AddOrUpdate sees a refreshed entry with
            // unchanged flags as equal and keeps the older LastUpdate.
            return this.m_IsAvailable.Equals(other.m_IsAvailable)
                   && this.m_IsAccessed.Equals(other.m_IsAccessed);
         }
      }

      //--------------------------------------------------------------------------------
      // Private Nested Types
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Defines a type for bundling arguments supplied to the access-availability monitor time.
      /// </summary>
      private sealed class MonitorTimerParameters
      {
         //---------------------------------------------------------------------------------
         // Public Properties
         //---------------------------------------------------------------------------------

         /// <summary>
         /// Gets or sets the list of URIs identifying the data vaults contained in the availability cache.
         /// </summary>
         public Uri[] Uris { get; set; }
      }

      /// <summary>
      /// Provides the nested type that is used instantiate the singleton instance.
      /// </summary>
      [UsedImplicitly]
      private sealed class Nested
      {
         /// <summary>
         /// The nested class's static field delays construction, and with it the timer start, until
         /// Instance is first read.
         /// </summary>
         [NotNull]
         internal static readonly DataVaultAvailabilityMonitor Instance = new DataVaultAvailabilityMonitor();
      }
   } // class
} // namespace
