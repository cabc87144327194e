using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using log4net;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using System.Timers;

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
  /// <summary>
  /// Used for caching raw files.
  /// </summary>
  public class RawFileCache
  {
    /// <summary>
    /// Should the raw file cache be used
    /// </summary>
    private const string USE_RAW_FILE_CACHE = "UseRawFileCache";

    /// <summary>
    /// Maximum number of bytes that can be written to the file system
    /// for cached files.  
    /// </summary>
    private const string MAX_RAW_FILE_CACHE_SIZE_IN_BYTES = "MaxRawFileCacheSizeInBytes";

    /// <summary>
    /// Seconds before an unused cache item expires.
    /// </summary>
    private const string RAW_FILE_CACHE_EXPIRATION_TIME_IN_SECONDS = "RawFileCacheExpirationTimeInSeconds";

    /// <summary>
    /// Should the raw file cache be saved to disk
    /// </summary>
    private const string PERSIST_RAW_FILE_CACHE = "PersistRawFileCache";

    /// <summary>
    /// Logger.
    /// </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName<RawFileCache>());

    /// <summary>
    /// Default number of seconds before an unused cache item expires
    /// </summary>
    private const int DEFAULT_EXPIRATION_TIME_IN_SECONDS = 7 * 24 * 60 * 60;

    /// <summary>
    /// Default maximum amount of disk space to use for the raw file cache (2GB).
    /// </summary>
    private const long DEFAULT_MAX_DISK_USAGE = 2L * 1024 * 1024 * 1024;

    /// <summary>
    /// Unit tests always get a fixed 20 MB limit, whatever the configuration and free space.
    /// </summary>
    private const long UNIT_TEST_CACHE_BY_SIZE_IN_BYTES = 20L * 1024 * 1024; // 20MB

    /// <summary>
    /// Factor converting a number of bytes to MB
    /// </summary>
    private const double BYTES_TO_MB_CONVERSION = 1.0 / (1024 * 1024);

    /// <summary>
    /// One hour between expiry sweeps.
    /// </summary>
    private static readonly double EXPIRATION_TIMER_DELAY_MS = (1000d * 60 * 60);
    private static readonly double UNIT_TEST_EXPIRATION_TIMER_DELAY_MS = 1000d;
    /// <summary>
    /// Thirty seconds between cache saves.
    /// </summary>
    private static readonly double SAVE_CACHE_TIMER_DELAY_MS = (1000d * 30);

    /// <summary>
    /// Extension added to cached raw data and index.  It's needed since the original and cached raw file
    /// and index file reside in the same folder.  The cached raw file is stored in the rdp directory.
    /// </summary>
    internal const string CACHE_EXT = ".cache";

    private const string UNIT_TEST_DATASOURCE_NAME = "unittest";


    /// <summary>
    /// True if client and server are using cached raw file, otherwise false.
    /// </summary>
    private readonly bool m_UseRawFileCache;

    /// <summary>
    /// True if client and server have persisted cache to disk, otherwise false.
    /// </summary>
    static private bool s_PersistRawFileCache;

    /// <summary>
    /// Maximum amount of space to use for the raw file cache.
    /// </summary>
    private readonly long m_CurrentMaxDiskUsage;

    /// <summary>
    /// The value is shared by every instance and readable through ExpirationTime, even before any
    /// instance exists.
    /// </summary>
    static private int s_RawFileCacheExpirationTimeInSeconds = DEFAULT_EXPIRATION_TIME_IN_SECONDS;

    /// <summary>
    /// Periodically removes expired unused cache items.
    /// </summary>
    private readonly System.Timers.Timer m_ExpirationTimer;

    /// <summary>
    /// Persists the key manager periodically.
    /// </summary>
    private readonly System.Timers.Timer m_SaveCacheTimer; 

    /// <summary>
    /// Manages the lifetime of all cache data.
    /// </summary>
    private readonly ManagedKeyManager m_KeyManager;

    /// <summary>
    /// True if this object has been disposed, false otherwise.
    /// </summary>
    private bool m_Disposed;

    /// <summary>
    /// True if cleanup operation is in progress, false otherwise.
    /// </summary>
    private bool m_CleanupRunning;

    public RawFileCache(string dataSourceFileSystemLocation, Guid id, string name)
    {
      m_UseRawFileCache = GetUseRawFileCacheStateFromConfig();
      if ( m_UseRawFileCache && !IsCalledFromUnitTest(name, id) )
      {
        // Outside unit tests, the cache stays enabled only for a data vault reported as a
        // controller vault. An id that is not found disables it.
        m_UseRawFileCache = GetIsControllerVault(id);
      }
      if ( m_UseRawFileCache )
      {
        // These are static, so the last enabled instance sets the expiration time and persistence
        // for all instances.
        s_RawFileCacheExpirationTimeInSeconds = GetRawFileCacheExpirationTime();
        s_PersistRawFileCache = GetPersistRawFileCacheStateFromConfig();

        try
        {
          // NOTE:  Call GetCacheDiskUsage() explicitly inside try/catch.  If we don't do this
          // it gets called inside a constructor which causes the whole constructor to be
          // automatically wrapped in try/catch, which suppresses exceptions and we don't see exception messages in the log.
          m_CurrentMaxDiskUsage = GetCacheDiskUsage(name, id);

          if ( !PersistRawFileCache )
          {
            // Without persistence, leftover cache files are cleaned up before the key manager is
            // created over the same location.
            new InstanceCleaner(dataSourceFileSystemLocation).CleanUp();
          }

          m_KeyManager = new ManagedKeyManager(dataSourceFileSystemLocation);

          // Unit tests use a one-second sweep interval.
          double delayMs = IsCalledFromUnitTest(name, id) ? UNIT_TEST_EXPIRATION_TIMER_DELAY_MS : EXPIRATION_TIMER_DELAY_MS; // Don't wait an hour in unit tests.
          m_ExpirationTimer = new System.Timers.Timer(delayMs);
          // The timer fires once per Start, and OnExpirationTimer restarts it only after the sweep
          // finishes. This keeps two sweeps from overlapping, so the period is one hour plus the
          // sweep time.
          m_ExpirationTimer.AutoReset = false;
          m_ExpirationTimer.Elapsed += OnExpirationTimer;
          m_ExpirationTimer.Start();

          if ( PersistRawFileCache)
          {
            m_SaveCacheTimer = new System.Timers.Timer(SAVE_CACHE_TIMER_DELAY_MS);
            m_SaveCacheTimer.AutoReset = false;
            m_SaveCacheTimer.Elapsed += OnSaveCacheTimer;
            m_SaveCacheTimer.Start();
          }
        }
        catch ( Exception e )
        {
          s_Log.Warn("RawFileCache initialization failed", e);
        }
      }
    }

    private long GetCacheDiskUsage(string name, Guid id)
    {
      long cacheSize;
      if (IsCalledFromUnitTest(name, id))
      {
        cacheSize = UNIT_TEST_CACHE_BY_SIZE_IN_BYTES;
      }
      else
      {
        // Either use the size specified in the configuration file or 10% of free
        // space on the system drive, whichever is smaller.  Usage is lookup will
        // never exceed this value.
        long maxRawFileCacheSizeInBytes = GetMaxRawFileCacheSize();
        long tenPercentOfFreeSpace = SystemDriveFreeSpace() / 10;

        // The configured limit wins only when it is below a tenth of the free space. For example,
        // with 100 GB free the tenth is 10 GB, so a 2 GB setting gives 2 GB, and with 8 GB free
        // the limit becomes 800 MB.
        if (tenPercentOfFreeSpace < 0 || maxRawFileCacheSizeInBytes < tenPercentOfFreeSpace)
        {
          cacheSize = maxRawFileCacheSizeInBytes;
        }
        else
        {
          cacheSize = tenPercentOfFreeSpace;
        }
      }

      return cacheSize;
    }

    private long GetMaxRawFileCacheSize()
    {
      long maxRawFileCacheSizeInBytes;
      try
      {
        string byteCountString = ConfigurationManager.AppSettings[MAX_RAW_FILE_CACHE_SIZE_IN_BYTES];
        // An absent setting makes TryParse fail, so the 2 GB default applies.
        if (!long.TryParse(byteCountString, out maxRawFileCacheSizeInBytes))
        {
          s_Log.WarnFormat(
            "Invalid or non-existing value for app config parameter: '{0}' Using default: {1}",
            MAX_RAW_FILE_CACHE_SIZE_IN_BYTES,
            DEFAULT_MAX_DISK_USAGE);
          maxRawFileCacheSizeInBytes = DEFAULT_MAX_DISK_USAGE;
        }
      }
      catch (Exception e)
      {
        s_Log.WarnFormat("Error to read in app config parameter: '{0}' {1}", MAX_RAW_FILE_CACHE_SIZE_IN_BYTES, e);
        maxRawFileCacheSizeInBytes = DEFAULT_MAX_DISK_USAGE;
      }
      return maxRawFileCacheSizeInBytes;
    }

    /// <summary>
    /// True if client and server are using cached raw file, otherwise false.
    /// </summary>
    private bool GetUseRawFileCacheStateFromConfig()
    {
      // The cache is on when the setting is absent. Any value other than "true" turns it off,
      // ignoring case.
      bool useRawFileCache = true;

      string s = ConfigurationManager.AppSettings[USE_RAW_FILE_CACHE];
      if ( s != null )
      {
          useRawFileCache = s.Equals("true", StringComparison.InvariantCultureIgnoreCase);
      }

      return useRawFileCache;
    }

    /// <summary>
    /// True if client and server have persisted cache to disk, otherwise false.
    /// </summary>
    private bool GetPersistRawFileCacheStateFromConfig()
    {
      // Persistence is on when the setting is absent. Any value other than "true" turns it off,
      // ignoring case.
      bool useRawFileCache = true;

      string s = ConfigurationManager.AppSettings[PERSIST_RAW_FILE_CACHE];
      if (s != null)
      {
        useRawFileCache = s.Equals("true", StringComparison.InvariantCultureIgnoreCase);
      }

      return useRawFileCache;
    }

    /// <summary>
    /// Seconds before an unused cache item expires.
    /// </summary>
    private int GetRawFileCacheExpirationTime()
    {
      int expirationTimeInSeconds;
      try
      {
        string byteCountString = ConfigurationManager.AppSettings[RAW_FILE_CACHE_EXPIRATION_TIME_IN_SECONDS];
        // An absent or non-integer setting falls back to seven days, 604800 seconds.
        if (!int.TryParse(byteCountString, out expirationTimeInSeconds))
        {
          s_Log.WarnFormat(
            "Invalid or non-existing value for app config parameter: '{0}' Using default: {1}",
            RAW_FILE_CACHE_EXPIRATION_TIME_IN_SECONDS,
            DEFAULT_EXPIRATION_TIME_IN_SECONDS);
          expirationTimeInSeconds = DEFAULT_EXPIRATION_TIME_IN_SECONDS;
        }
      }
      catch (Exception e)
      {
        s_Log.WarnFormat("Error to read in app config parameter: '{0}' {1}", RAW_FILE_CACHE_EXPIRATION_TIME_IN_SECONDS, e);
        expirationTimeInSeconds = DEFAULT_EXPIRATION_TIME_IN_SECONDS;
      }
      return expirationTimeInSeconds;
    }

    /// <summary>
    /// Current maximum amount of space to use for the raw file cache.
    /// </summary>
    public long CacheSize
    {
      get
      {
        return m_CurrentMaxDiskUsage;
      }
    }

    public static int ExpirationTime
    {
      get
      {
        return s_RawFileCacheExpirationTimeInSeconds;
      }
    }

    public bool UseRawFileCache
    {
      get
      {
        return m_UseRawFileCache;
      }
    }

    public static bool PersistRawFileCache
    {
      get
      {
        return s_PersistRawFileCache;
      }
    }

    /// <summary>
    /// Clean shut down.
    /// </summary>
    public void Dispose()
    {
      // Saving on shutdown keeps entries added since the last periodic save. The timers keep
      // running but check m_Disposed.
      if ( m_KeyManager != null )
      {
        m_KeyManager.Save();
      }

      m_Disposed = true;
    }

    /// <summary>
    /// Move a file with the given path to the file system, and stores enough data
    /// to keep track of the file through the key parameter.
    /// </summary>
    /// <param name="key"> Key to use for the data. </param>
    /// <param name="absolutePath"> Path of the file to move, and moved file. </param>
    /// <param name="rsvFileName"></param>
    /// <returns></returns>
    public bool MoveOrCreateCacheEntry(Guid key, string absolutePath, string rsvFileName)
    {
      if ( key == Guid.Empty )
      {
        throw new ArgumentException();
      }

      if ( String.IsNullOrEmpty(absolutePath) )
      {
        throw new ArgumentException();
      }

      if ( String.IsNullOrEmpty(rsvFileName) )
      {
        throw new ArgumentException();
      }

      bool success;
      CacheEntry entry = GetFileData(key);
      if ( entry != null )
      {
        bool lockTaken = false;
        try
        {
          Monitor.Enter(entry, ref lockTaken);
          // When the entry is already in use, the cached file is copied and stays in place.
          // Otherwise it is moved out, and its size leaves DiskUsage.
          if ( entry.InUse )
          {
            success = CopyFileFromCache(entry, absolutePath);
            if ( success && !String.IsNullOrEmpty(entry.IndexFilePath) )
            {
              success = CopyIndexFileFromCache(entry, absolutePath + ".idx");
            }
            s_Log.DebugFormat("File {0} copied from cache", absolutePath);
          }
          else
          {
            success = MoveFileFromCache(entry, absolutePath);
            if ( success && !String.IsNullOrEmpty(entry.IndexFilePath) )
            {
              success = MoveIndexFileFromCache(entry, absolutePath + ".idx");
            }
            s_Log.DebugFormat("File {0} moved from cache", absolutePath);
          }
          // The reservation file is no longer needed once the data is at absolutePath.
          File.Delete(rsvFileName);
        }
        finally
        {
          if ( lockTaken )
          {
            Monitor.Exit(entry);
          }
        }
      }
      else
      {
        // With no cache entry, an in-use entry pointing at absolutePath is recorded first. Then
        // the reservation file is renamed into place, retrying on access errors.
        success = AddCacheEntry(key, absolutePath, true);

        MoveFileWithRetry(rsvFileName, absolutePath);
        
        s_Log.DebugFormat("File {0} created and added to cache", absolutePath);
      }

      return success;
    }

    public bool ContainsKey(Guid key)
    {
      if ( key == Guid.Empty )
      {
        throw new ArgumentException();
      }

      return ( m_KeyManager != null && m_KeyManager.ContainsKey(key) );
    }

    /// <summary>
    /// Update cache entry for a given key
    /// </summary>
    /// <param name="key"></param>
    /// <param name="indexPath"></param>
    /// <returns></returns>
    public void UpdateCacheEntry(Guid key, string indexPath = null)
    {
      if ( key == Guid.Empty )
      {
        throw new ArgumentException();
      }

      if ( m_KeyManager != null )
      {
        CacheEntry entry = m_KeyManager.GetCacheEntry(key);
        if ( entry != null )
        {
          bool lockTaken = false;
          try
          {
            Monitor.Enter(entry, ref lockTaken);
            entry.Touch();
            try
            {
              UpdateCacheEntry(entry, indexPath);
            }
            catch ( Exception )
            {
              // If the size cannot be read, an unused entry is dropped together with its cache
              // file rather than kept with an unknown size.
              if ( !entry.InUse )
              {
                string filePath = entry.FilePath;
                if ( File.Exists(filePath) )
                {
                  File.Delete(filePath);
                }

                m_KeyManager.Remove(key);
              }
            }
          }
          finally
          {
            if ( lockTaken )
            {
              Monitor.Exit(entry);
            }
          }
        }
      }
    }

    /// <summary>
    /// Update cache entry for a given cache entry
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="indexPath"></param>
    internal void UpdateCacheEntry(CacheEntry entry, string indexPath = null)
    {
      // A FileSize of zero means the size has not been measured yet. It is measured once, when the
      // cache file exists, and then covers the raw file plus its index file. Later calls only
      // refresh the access time.
      if ( entry.FileSize == 0 )
      {
        string filePath = entry.FilePath;
        if ( File.Exists(filePath) )
        {
          FileInfo fi = new FileInfo(filePath);
          entry.FileSize = fi.Length;

          if ( !String.IsNullOrEmpty(indexPath) )
          {
            entry.IndexFilePath = indexPath;
            if ( File.Exists(indexPath) )
            {
              FileInfo fiIndex = new FileInfo(indexPath);
              entry.FileSize += fiIndex.Length;
            }
          }
        }
      }
      entry.Touch();
    }

    /// <summary>
    /// Move a file to the cache.
    /// </summary>
    /// <param name="key"> Key to associate with the file. </param>
    /// <param name="filePath"> File path. </param>
    /// <returns></returns>
    public bool MoveToCache(Guid key, string filePath, string indexPath = null)
    {
      bool success;
      CacheEntry entry = GetFileData(key);
      if ( entry != null )
      {
        bool lockTaken = false;
        try
        {
          Monitor.Enter(entry, ref lockTaken);
          if ( entry.InUse )
          {
            success = MoveFileToCache(filePath, entry);
            if ( success && indexPath != null )
            {
              success = MoveIndexFileToCache(indexPath, entry);
            }

            CleanUpCheck();
          }
          else
          {
            // A cached copy already exists and is not in use, so the incoming files are deleted
            // instead of replacing it.
            try
            {
              File.Delete(filePath);
              if ( indexPath != null )
              {
                File.Delete(indexPath);
              }

              success = true;
            }
            catch ( Exception )
            {
              success = false;
            }
          }
        }
        finally
        {
          if ( lockTaken )
          {
            Monitor.Exit(entry);
          }
        }
      }
      else
      {
        success = AddCacheEntry(key, filePath, false, indexPath);
      }

      return success;
    }

    private static bool GetIsControllerVault(Guid id)
    {
      var discoveryClient = new DataDiscoveryClient(false);
      var dataVaults = discoveryClient.GetDataVaultsData();
      
      foreach ( var dv in dataVaults )
      {
        if ( dv.Id == id )
        {
          return dv.IsControllerVault;
        }
      }

      return false;
    }

    /// <summary>
    /// Add a new cache entry.
    /// </summary>
    /// <param name="key"> Unique key assumed. </param>
    /// <param name="filePath"> File to be associated wiht the key. </param>
    /// <param name="inUse"> True if the file is in use, false otherwise. </param>
    /// <param name="indexPath"> The index file. </param>
    /// <returns></returns>
    private bool AddCacheEntry(Guid key, string filePath, bool inUse, string indexPath = null)
    {
      if ( key == Guid.Empty )
      {
        throw new ArgumentException();
      }

      bool success = false;

      if ( m_KeyManager != null )
      {
        // First, check to see if key is already in the repository.
        if ( !m_KeyManager.ContainsKey(key) )
        {
          var entry = new CacheEntry {InUse = inUse};
          if ( inUse )
          {
            entry.FilePath = filePath;
            if ( indexPath != null )
            {
              entry.IndexFilePath = indexPath;
            }
            success = true;
          }
          else
          {
            success = MoveFileToCache(filePath, entry);
            if ( success && indexPath != null )
            {
              success = MoveIndexFileToCache(indexPath, entry);
            }

            CleanUpCheck();
          }

          // The entry is registered even when moving the file into the cache failed.
          m_KeyManager.AddKey(key, entry);
        }
        else
        {
          // An existing key counts as success and leaves its entry untouched.
          success = true;
        }
      }

      return success;
    }

    /// <summary>
    /// Move a file to the cache, calculate and track the size of the file.
    /// </summary>
    /// <param name="filePath"> Path to file to move </param>
    /// <param name="entry"> Item in which to place the implied information. </param>
    /// <returns></returns>
    private bool MoveFileToCache(string filePath, CacheEntry entry)
    {
      // The cached copy sits in the same folder as the original, so the extension keeps the two
      // names from colliding.
      entry.FilePath = filePath + CACHE_EXT;
      try
      {
        File.Move(filePath, entry.FilePath);
        UpdateCacheEntry(entry);
        if ( m_KeyManager != null )
        {
          // DiskUsage counts only files that sit in the cache. It grows here when a file moves in
          // and shrinks when a file moves out or is deleted. Copies out leave it unchanged because
          // the cached file stays on disk.
          Interlocked.Add(ref m_KeyManager.DiskUsage, entry.FileSize);
        }
        // After the move the file lives only in the cache, so the entry becomes eligible for
        // expiry and eviction.
        entry.InUse = false;

        return true;
      }
      catch ( Exception e )
      {
        s_Log.WarnFormat("Exception thrown in MoveFileToCache() moving {0} to {1}.\n{2}", filePath, entry.FilePath, e);
        // Only delete the file if it isn't being used.
        if ( !entry.InUse )
        {
          try
          {
            if ( File.Exists(filePath) )
            {
              File.Delete(filePath);
            }

            if ( File.Exists(entry.FilePath) )
            {
              File.Delete(entry.FilePath);
            }

            if ( m_KeyManager != null )
            {
              // The entry is not yet registered on the AddCacheEntry path, so this removal only
              // matters for entries that are already known.
              m_KeyManager.Remove(entry);
            }
          }
          catch ( Exception )
          {
            return false;
          }
        }
      }

      return false;
    }

    private bool MoveIndexFileToCache(string indexPath, CacheEntry entry)
    {
      entry.IndexFilePath = indexPath + CACHE_EXT;
      try
      {
        File.Move(indexPath, entry.IndexFilePath);
        return true;
      }
      catch ( Exception e )
      {
        s_Log.WarnFormat("Exception thrown in MoveIndexFileToCache() moving {0} to {1}. {2}", indexPath, entry.IndexFilePath, e); 
        if ( !entry.InUse )
        {
          try
          {
            if ( File.Exists(indexPath) )
            {
              File.Delete(indexPath);
            }

            if ( File.Exists(entry.IndexFilePath) )
            {
              File.Delete(entry.IndexFilePath);
            }
            // Clearing the path keeps later code from treating the deleted index file as part of
            // the entry.
            entry.IndexFilePath = null;
          }
          catch
          {
            return false;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Move a file from the cache
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="destinationPath"></param>
    /// <returns></returns>
    private bool MoveFileFromCache(CacheEntry entry, string destinationPath)
    {
      try
      {
        File.Move(entry.FilePath, destinationPath);
        entry.FilePath = destinationPath;
        if ( m_KeyManager != null )
        {
          Interlocked.Add(ref m_KeyManager.DiskUsage, -1 * entry.FileSize);
        }
        // The file now lives at the caller's path. Marking the entry in use keeps expiry and
        // eviction from deleting it.
        entry.InUse = true;

        return true;
      }
      catch ( Exception e )
      {
        s_Log.WarnFormat("Exception thrown in MoveFileFromCache() moving {0} to {1}. {2}", entry.FilePath, destinationPath, e);
        return false;
      }
    }

    /// <summary>
    /// Move a file from the cache
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="destinationIndexPath"></param>
    /// <returns></returns>
    private bool MoveIndexFileFromCache(CacheEntry entry, string destinationIndexPath)
    {
      try
      {
        File.Move(entry.IndexFilePath, destinationIndexPath);
        entry.IndexFilePath = destinationIndexPath;

        return true;
      }
      catch ( Exception e )
      {
        s_Log.WarnFormat("Exception thrown in MoveIndexFileFromCache() moving {0} to {1}.\n{2}", entry.IndexFilePath, destinationIndexPath, e);
        return false;
      }
    }

    /// <summary>
    /// Copy a file from the cache; the cached data will remain.  Usually used in 'read only' mode.
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="destinationPath"></param>
    /// <returns></returns>
    private bool CopyFileFromCache(CacheEntry entry, string destinationPath)
    {
      try
      {
        File.Copy(entry.FilePath, destinationPath);
        entry.FilePath = destinationPath;
        entry.InUse = true;

        return true;
      }
      catch ( Exception e )
      {
        s_Log.WarnFormat("Exception thrown in CopyFileFromCache() copying {0} to {1}.  Exception: {2}", entry.FilePath, destinationPath, e);
        return false;
      }
    }

    /// <summary>
    /// Copy an index file from the cache; the cached data will remain.  Usually used in 'read only' mode.
    /// </summary>
    /// <param name="entry"></param>
    /// <param name="destinationIndexPath"></param>
    /// <returns></returns>
    private bool CopyIndexFileFromCache(CacheEntry entry, string destinationIndexPath)
    {
      try
      {
        File.Copy(entry.IndexFilePath, destinationIndexPath);
        entry.IndexFilePath = destinationIndexPath;

        return true;
      }
      catch ( Exception e )
      {
        s_Log.WarnFormat("Exception thrown in CopyIndexFileFromCache() copying {0} to {1}.\n{2}", entry.IndexFilePath, destinationIndexPath, e);
        return false;
      }
    }

    private void RemoveEntry(Guid key, CacheEntry entry)
    {
      m_KeyManager.Remove(key);
      // Files of an in-use entry belong to the caller and are left on disk; only the key is
      // dropped.
      if ( !entry.InUse )
      {
        try
        {
          if ( File.Exists(entry.FilePath) )
          {
            File.Delete(entry.FilePath);
            // The size is subtracted only when the file was actually deleted, so a missing file
            // does not reduce DiskUsage twice.
            Interlocked.Add(ref m_KeyManager.DiskUsage, -1 * entry.FileSize);
          }

          if ( File.Exists(entry.IndexFilePath) )
          {
            File.Delete(entry.IndexFilePath);
          }
        }
        // It is probably too late to rollback if this write fails.  Log anyway.
        catch ( IOException ioException )
        {
          s_Log.DebugFormat("IO exception thrown while deleteing raw data. Exception: {0}", ioException);
        }
      }

      s_Log.DebugFormat("Removed key {0}: {1}", key, entry.FilePath);
    }

    public CacheEntry GetFileData(Guid key)
    {
      if ( key == Guid.Empty )
      {
        throw new ArgumentException();
      }
      if ( m_KeyManager == null )
      {
        return null;
      }
      return m_KeyManager.GetCacheEntry(key);
    }

    public void MoveFileWithRetry(string rsvFileName, string absolutePath)
    {
      // Up to 5 seconds and at least 3 attempts.
      Retry(() => { File.Move(rsvFileName, absolutePath); }, 5 * 1000, 3);
    }

    /// <summary>
    /// Try to perform an action until it succeeds, or until maxDuration threshold is
    /// reached, whichever comes first.  The operation can be retried afer minDuration
    /// threshold is reached.  System.UnauthorizedAccessException will cause retry.
    /// </summary>
    /// <param name="retryCallback"></param>
    /// <param name="timeout">in milliseconds</param>
    /// <param name="minTries"></param>
    private void Retry(Action retryCallback, int timeout, int minTries)
    {
      bool retry = true;

      DateTime now = DateTime.Now;
      long nowTicks = now.Ticks;
      int tries = 0;
      while (retry)
      {
        try
        {
          tries++;
          retryCallback.Invoke();
          retry = false;
        }
        catch (UnauthorizedAccessException e)
        {
          // Failed attempts are retried while fewer than minTries have been made or the timeout
          // has not yet elapsed. Retrying stops only once both limits are reached. With 5000 ms, 3
          // tries and a 100 ms sleep, that is roughly 50 attempts. Only
          // UnauthorizedAccessException is retried; any other exception propagates on the first
          // failure.
          if (tries < minTries
            || DateTime.Now.Ticks - nowTicks < timeout * System.TimeSpan.TicksPerMillisecond)
          {
            s_Log.WarnFormat("Retry Try=\"{0}\"\r\n{1}", tries, e.ExtendedMessage(Environment.StackTrace));
            retry = true;
            Thread.Sleep(100);
          }
          else
          {
            throw;
          }
        }
      }
    }

    internal long DiskUsage
    {
      get
      {
        if (m_KeyManager == null)
        {
          return 0;
        }
        return Interlocked.Read(ref m_KeyManager.DiskUsage);
      }
    }

    /// <summary>
    /// Clean up if needed.
    /// </summary>
    private void CleanUpCheck()
    {
      // This is a re-entrancy flag. While a trim is running, another CleanUpCheck returns without
      // trimming, even if usage is still above the limit.
      if (m_CleanupRunning)
      {
        return;
      }
      m_CleanupRunning = true;
      try
      {
        // If the current usage is too high, remove the old entries.
        if (DiskUsage > m_CurrentMaxDiskUsage)
        {
          string message = string.Format(
              Resources.RawFileCacheLimitExceededTemplate,
              DiskUsage * BYTES_TO_MB_CONVERSION,
              m_CurrentMaxDiskUsage * BYTES_TO_MB_CONVERSION);
          s_Log.DebugFormat(message);
          StationAuditTrailHelper.AddStationAudit(message, "DataVaultStatus", EventLogEntryType.Warning);

          // A save follows a trim so the removals are recorded at once.
          DeleteOldEntries();

          if (m_KeyManager != null)
          {
            m_KeyManager.Save();
          }
        }
      }
      finally
      {
        m_CleanupRunning = false;
      }
    }

    private void DeleteOldEntries()
    {
      if ( m_KeyManager != null )
      {
        // Make a copy of the cache entries, sorting by time since last access.  We will remove entries which are least recently accessed.
        Hashtable sortedEntries = m_KeyManager.Snapshot;
        // Entries are ordered with AccessTimeComparer over the same snapshot.
        var list = new SortedList(sortedEntries, new AccessTimeComparer(sortedEntries));

        long sizeSaved = 0;
        // The cache is trimmed well below the limit so the next insert does not trigger another
        // cleanup at once. With a 2 GB limit, unused entries are removed until at least 512 MB is
        // freed or the list runs out. In-use entries never count toward this amount.
        long totalNecessary = m_CurrentMaxDiskUsage / 4; // We want to preempt immediate renewed cache persisting by removing 25% of disk usage max.
        foreach ( DictionaryEntry de in list )
        {
          var entry = (CacheEntry)de.Value;
          bool lockTaken = false;
          try
          {
            Monitor.TryEnter(entry, ref lockTaken);
            // In-use entries and entries held by another thread are skipped and do not count
            // toward the amount freed.
            if ( !lockTaken || entry.InUse ) // Can't remove files which are currently in use.
            {
              continue;
            }
            RemoveEntry((Guid)de.Key, entry);
            sizeSaved += entry.FileSize;
          }
          finally
          {
            if ( lockTaken )
            {
              Monitor.Exit(entry);
            }
          }
          if ( sizeSaved >= totalNecessary )
          {
            break;
          }
        }
        s_Log.DebugFormat("DeleteOldEntries has removed {0:F2} Mb of cached raw data files.", sizeSaved * BYTES_TO_MB_CONVERSION);
      }
    }

    /// <summary>
    /// Get how much space is available on the system drive on local machine.
    /// </summary>
    /// <returns>Free space in bytes or -1</returns>
    private long SystemDriveFreeSpace()
    {
      // This stays -1 when the drive is not found, not ready, or cannot be queried.
      long availableFreeSpace = -1;
      try
      {
        string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);

        DriveInfo[] allLocalDrivesInfo = DriveInfo.GetDrives();

        // The drive is matched by the prefix of the system directory's root, for example "C:\".
        DriveInfo systemDriveInfo = Array.Find(allLocalDrivesInfo, driveInfo => systemRoot.StartsWith(driveInfo.Name, StringComparison.CurrentCultureIgnoreCase));

        if ( systemDriveInfo != null && systemDriveInfo.IsReady )
        {
          availableFreeSpace = systemDriveInfo.AvailableFreeSpace;
        }
      }
      catch ( IOException ex )
      {
        s_Log.Warn(ex.Message, ex);
      }
      catch ( UnauthorizedAccessException ex )
      {
        s_Log.Error(ex.Message, ex);
      }

      return availableFreeSpace;
    }

    /// <summary>
    /// Periodically check if unused raw file cache entries have expired
    /// </summary>
    /// <param name="state"></param>
    /// <param name="elapsedEventArgs"></param>
    private void OnExpirationTimer(object state, ElapsedEventArgs elapsedEventArgs)
    {
      // The timer is not stopped on Dispose, so a pending tick returns here and is not restarted.
      if ( m_Disposed )
      {
        return;
      }

      try
      {
        try
        {
          DoCleanUp();
        }
        catch (Exception e)
        {
          s_Log.Warn(string.Empty, e);
        }
      }
      finally
      {
        // Restart the timer
        if ( !m_Disposed )
        {
          // Restarting in finally keeps the hourly sweep alive even when a sweep throws.
          m_ExpirationTimer.Start();
        }
      }
    }

    /// <summary>
    /// Sweep through the key repository and try to remove expired entries.
    /// </summary>
    private void DoCleanUp()
    {
      // Iterating over a snapshot lets entries be removed during the sweep without changing the
      // collection being enumerated.
      Hashtable snapshot = m_KeyManager.Snapshot;
      foreach ( Guid key in snapshot.Keys )
      {
        RemoveIfExpired(key);
      }

      m_KeyManager.Save();
    }

    /// <summary>
    /// Removes a raw file if it is unused and expired
    /// </summary>
    /// <param name="key">The key to the cache entry</param>
    private void RemoveIfExpired(Guid key)
    {
      // The entry is fetched again because it may have been removed since the snapshot was taken.
      CacheEntry entry = m_KeyManager.GetCacheEntry(key);

      if (entry == null)
      {
        return;
      }

      bool lockTaken = false;
      try
      {
        Monitor.Enter(entry, ref lockTaken);
        // The state is checked under the entry's lock, so an entry taken into use meanwhile is
        // kept.
        if (!entry.InUse)
        {
          if (entry.IsExpired)
          {
            RemoveEntry(key, entry);
          }
        }
      }
      finally
      {
        if (lockTaken)
        {
          Monitor.Exit(entry);
        }
      }
    }

    /// <summary>
    /// Called by the m_SaveCacheTimer every 30 seconds
    /// </summary>
    /// <param name="state"></param>
    /// <param name="elapsedEventArgs"></param>
    private void OnSaveCacheTimer(object state, ElapsedEventArgs elapsedEventArgs)
    {
      if (m_Disposed)
      {
        return;
      }

      try
      {
        try
        {
          m_KeyManager.Save();
        }
        catch (Exception e)
        {
          s_Log.Warn(string.Empty, e);
        }
      }
      finally
      {
        // Restart the timer
        if (!m_Disposed)
        {
          // This runs one save every 30 seconds, counted from the end of the previous save.
          m_SaveCacheTimer.Start();
        }
      }
    }



    /// <summary>
    /// Clears all raw file cache entries.
    /// </summary>
    public void ClearCacheEntries()
    {
      // All entries are removed regardless of expiry. Files of in-use entries are still left on
      // disk by RemoveEntry.
      Hashtable snapshot = m_KeyManager.Snapshot;
      foreach ( Guid key in snapshot.Keys )
      {
        CacheEntry entry = m_KeyManager.GetCacheEntry(key);
        bool lockTaken = false;
          try
          {
            Monitor.Enter(entry, ref lockTaken);
            RemoveEntry(key, entry);
          }
          finally
          {
            if ( lockTaken )
            {
              Monitor.Exit(entry);
            }
          }
      }

      m_KeyManager.Save();
    }

    private static bool IsCalledFromUnitTest(string name, Guid id)
    {
      // A null name counts as a unit test, as does the exact name "unittest".
      return name == null || name.Equals(UNIT_TEST_DATASOURCE_NAME);
    }
  }
}
