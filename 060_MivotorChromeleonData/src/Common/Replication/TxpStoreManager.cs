using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Exceptions;
using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
  /// <summary>
  /// Keeps one cached IItemTxpStore per item, each backed by a folder under TxpRootPath. A folder
  /// counts as a store only if it holds a Sequence.info file. All cache access is serialized by
  /// m_StoreSync.
  /// </summary>
  internal class TxpStoreManager : ITxpStoreManager, IDisposable
  {
    #region Construction destruction

    /// <summary>
    /// Defaults to the shared root path and the local named-pipe trigger endpoint.
    /// </summary>
    public TxpStoreManager (ITxpStoreFactory factory) : this(factory,
      ReplicationConstants.TxpRootStorePath, "net.pipe://localhost/TxpTrigger")
    {
    }

    internal TxpStoreManager (ITxpStoreFactory factory,
                              string txpRootPath,
                              string txpTriggerServerAddress)
    {
      if (factory == null)
      {
        throw new ArgumentNullException(nameof(factory));
      }

      if (string.IsNullOrEmpty(txpRootPath))
      {
        throw new StringArgumentNullOrEmptyException(nameof(txpRootPath));
      }

      // Assigning TxpRootPath creates the root folder, so construction throws if that folder
      // cannot be created.
      m_TriggerClient = new TxpTriggerClient(txpTriggerServerAddress);
      Factory = factory;
      TxpRootPath = txpRootPath;
    }

    #endregion

    #region Fields 

    /// <summary> Number of attempts to delete a store folder. </summary>
    private const int StoreDeleteRetries = 3;

    /// <summary> Wait time between attempts to delete a store folder. </summary>
    private const int StoreDeleteRetryWaitMilliseconds = 200;

    /// <summary> Client used to send TXP triggers. </summary>
    private readonly TxpTriggerClient m_TriggerClient;

    /// <summary> Synchronisation object. </summary>
    private readonly object m_StoreSync = new object();

    /// <summary> The existing traffic object stores. </summary>
    private readonly Dictionary<TxpItemId, IItemTxpStore> m_Stores = new Dictionary<TxpItemId, IItemTxpStore>();

    /// <summary> Log. </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(TxpStoreManager));

    #endregion

    #region Properties

    private ITxpStoreFactory Factory { get; set; }

    private string m_TxpRootPath;

    private string TxpRootPath
    {
      get => m_TxpRootPath;
      set
      {
        m_TxpRootPath = value;
        if (!Directory.Exists(m_TxpRootPath))
        {
          Directory.CreateDirectory(m_TxpRootPath);
        }
      }
    }

    #endregion

    /// <summary> Gets or creates a new traffic object store. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <returns> The existing or newly created <see cref="IItemTxpStore" />. </returns>
    private IItemTxpStore GetOrCreateSequenceStore(TxpItemId itemId)
    {
      // The lock makes concurrent callers in this process share one store object per item instead
      // of creating it twice.
      lock (m_StoreSync)
      {
        if (!m_Stores.TryGetValue(itemId, out var store))
        {
          try
          {
            // No store found, create a new one and initial the root location.
            var storePath = GetStorePath(itemId);
            Directory.CreateDirectory(storePath);

            // Create or open the sequence info file to enable synchronized creation.
            var fileInfoPath = Path.Combine(storePath, "Sequence.info");
            // CreateNew fails if another process creates the file between this check and the open.
            // That failure is logged and rethrown below.
            if (!File.Exists(fileInfoPath))
            {
              s_Log.InfoFormat("Try to create new sequence txp store: {0}", storePath);

              using (var infoStream = ReplicationHelper.WaitForFile(fileInfoPath,
                FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read))
              {
                var storeInfo = new ItemStoreInfo(itemId);
                SerializationHelper.SerializeToStream(storeInfo, infoStream, true);
              }
            }

            // The store is cached only after its info file exists. After an exception nothing is
            // cached, so the next call tries again.
            store = Factory.CreateStore(itemId, storePath);
            m_Stores[itemId] = store;
          }
          catch (Exception ex)
          {
            s_Log.Error(
              $"Failed to create new sequence txp store: {itemId.RedirectedItemUrl}",
              ex);

            throw;
          }
        }

        return store;
      }
    }

    /// <summary> Try to get a traffic object store. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <param name="store"> The traffic object store. </param>
    /// <returns> True when an existing store was take from the cache or s stored on disk. False otherwise. </returns>
    private bool TryGetSequenceStore(TxpItemId itemId, out IItemTxpStore store)
    {
      lock (m_StoreSync)
      {
        store = null;

        try
        {
          // Unlike GetOrCreateSequenceStore, this never creates a folder or an info file. Errors
          // are logged and reported as false.
          if (!m_Stores.TryGetValue(itemId, out store))
          {
            var storePath = GetStorePath(itemId);
            var fileInfoPath = Path.Combine(storePath, "Sequence.info");

            if (File.Exists(fileInfoPath))
            {
              store = Factory.CreateStore(itemId, storePath);
              m_Stores[itemId] = store;
            }
          }
        }
        catch (Exception ex)
        {
          s_Log.Error(
              $"Failed to retrieve sequence txp store: {itemId.RedirectedItemUrl}",
              ex);
        }

        return store != null;
      }
    }

    /// <summary> Get the dedicated store path for the specified traffic object ID. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <returns> The folder path. </returns>
    public string GetStorePath(TxpItemId itemId)
    {
      // For example, root "C:\Txp" and XVaultItemId 42 give "C:\Txp\42". GetFullPath resolves a
      // relative root against the current directory.
      return Path.GetFullPath(Path.Combine(TxpRootPath, itemId.XVaultItemId.ToString()));
    }

    /// <summary> Gets all store informations currently stored on disk. </summary>
    /// <returns> A list of <see cref="ItemStoreInfo" /> items. </returns>
    public IEnumerable<ItemStoreInfo> GetStoreInfosFromHardDisk()
    {
      // Check of the sequence store exists and is not empty.
      if (!Directory.Exists(TxpRootPath))
      {
        s_Log.InfoFormat(
          "Failed to iterate the sequence txp stores. The txp root path: {0} is not available",
          TxpRootPath);

        // This method is an iterator, so nothing runs until it is enumerated. A missing root
        // yields an empty sequence.
        yield break;
      }

      foreach (var seqRootPath in Directory.EnumerateDirectories(TxpRootPath))
      {
        var infoFilePath = Path.Combine(seqRootPath, "Sequence.info");
        if (!File.Exists(infoFilePath))
        {
          s_Log.WarnFormat("No store info found for: {0}", seqRootPath);
          // Folders without an info file are skipped rather than treated as errors.
          continue;
        }

        ItemStoreInfo storeInfo;
        try
        {
          // To avoid a deadlock, lock the info file.
          using (var infoStream = ReplicationHelper.WaitForFile(infoFilePath,
            FileMode.Open, FileAccess.Read, FileShare.Read))
          {
            storeInfo = SerializationHelper.ReadFromStream<ItemStoreInfo>(infoStream, true);
          }
        }
        catch (Exception ex)
        {
          var msg = $"Failed to read the sequence store info for: {infoFilePath}";

          s_Log.Error(msg, ex);
          // An unreadable info file skips only that folder, and enumeration continues.
          continue;
        }

        // OK, does successfully deserialize.
        yield return storeInfo;
      }
    }

    /// <summary> Saves the a transaction package for the given traffic object. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <param name="package"> The package. </param>
    public void SavePackage(TxpItemId itemId, TransactionPackage package)
    {
      var seqStore = GetOrCreateSequenceStore(itemId);
      seqStore.Save(package);

      s_Log.InfoFormat("New package: {0} saved for {1}", package.TransactionId, itemId.XVaultItemId);
    }

    /// <summary> Reads the specified package from disk. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <param name="txpId"> The package identifier. </param>
    /// <returns> The deserialized transaction. </returns>
    public TransactionPackage ReadPackage(TxpItemId itemId, Guid txpId)
    {
      // Reading creates the store folder and info file if they are missing.
      var seqStore = GetOrCreateSequenceStore(itemId);
      return seqStore.Read(txpId);
    }

    /// <summary> Get all transaction package id's associated with the given traffic object. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <returns> A list of buffering package id's. </returns>
    public IEnumerable<TxpFileInfo> GetAllPackageIds(TxpItemId itemId)
    {
      var seqStore = GetOrCreateSequenceStore(itemId);
      return seqStore.ReadAllFileIds();
    }

    /// <summary> Removes the specified package. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    /// <param name="txpId"> The package identifier. </param>
    public void DeletePackage(TxpItemId itemId, Guid txpId)
    {
      // Deleting never creates a store. When the item has no store it does nothing.
      if (TryGetSequenceStore(itemId, out var seqStore))
      {
        seqStore.Delete(txpId);
      }
    }

    /// <summary> Removes a buffering package. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    public void CleanUpStore(TxpItemId itemId)
    {
      lock (m_StoreSync)
      {
        // The cached store is dropped from the dictionary but not disposed here.
        if (m_Stores.TryGetValue(itemId, out _))
        {
          m_Stores.Remove(itemId);
        }

        var storePath = GetStorePath(itemId);
        Action deleteOperation = () => { Directory.Delete(storePath, true); };

        try
        {
          // Makes three attempts 200 ms apart. A final failure is logged, not thrown, and the
          // folder may remain. Since the cache entry is already gone, a later call reloads the
          // store from disk.
          ReplicationHelper.RetryOperation(deleteOperation,
            StoreDeleteRetries, TimeSpan.FromMilliseconds(StoreDeleteRetryWaitMilliseconds));
        }
        catch (Exception ex)
        {
          s_Log.Error(
            $"Could not delete folder: {storePath}", ex);
        }
      }
    }

    /// <summary> Sends an TXP-Trigger to a background update/replicate sequence engine. </summary>
    /// <param name="itemId"> The object's identifier. </param>
    public void TriggerSequenceEngine(TxpItemId itemId)
    {
      s_Log.InfoFormat("Trigger update/replicate for: {0}", itemId.RedirectedItemUrl);
      m_TriggerClient.RegisterTxp(itemId);
    }

    #region Disposal

    private bool m_Disposed;

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!m_Disposed)
      {
        // Only the trigger client is disposed. Cached stores are left as they are.
        if (disposing && m_TriggerClient != null)
        {
          m_TriggerClient.Dispose();
        }

        m_Disposed = true;
      }
    }

    #endregion
  }
}
