using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Chromeleon.Data.Server;
using log4net;
using Stateless;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
  /// <summary>
  /// Replication engine which takes care of replication of transaction packages for one item to the XVault. In addition watches the local data base storage.
  /// </summary>
  /// <remarks>
  /// We use a dedicated instance per sequence and probably in the future also for remote storage locations (Partner workflow).
  /// If something fails we have to wake up automatically if data is written again into the local store.
  /// If the engine stops, e.g. because of reaching the maximum store size, we have to wake up also at some point so that we are not idle for ever.
  /// </remarks>
  internal class SequenceEngine : ISequenceEngine, IDisposable
  {
    private static readonly ILog s_Log = LogManager.GetLogger (typeof (SequenceEngine));

    private static readonly ILog s_StressTestLog = LogManager.GetLogger ("ReplicationStressTest");

    /// <summary>
    /// Used only for the local database reads in CheckRedirectInfo.
    /// </summary>
    private const int LocalDataBaseAccessRetry = 3;

    private const int LocalDataBaseAccessRetryWaitMilliseconds = 500;

    #region Nested classes

    private class CheckRedirectInfoResult
    {
      public CheckRedirectInfoResult ()
      {
        this.SetError (Resources.UnknownError);
      }

      /// <summary>
      /// Sets success and reset the error message
      /// </summary>
      public void SetSuccess ()
      {
        this.Successful = true;
        this.ErrorMessage = string.Empty;
      }

      /// <summary>
      /// Sets an error state and set the error message accordingly. Set <see cref="Resources.UnknownError"/> if the error message is empty.
      /// </summary>
      /// <param name="errorMessage">Error which describes the failure in detail. Must end with a "."</param>
      public void SetError (string errorMessage = null)
      {
        // A null or empty message falls back to the unknown-error text, so ErrorMessage is never
        // empty while Successful is false.
        this.ErrorMessage = string.IsNullOrEmpty (errorMessage) ? Resources.UnknownError : errorMessage;
        this.Successful = false;
      }

      public bool Successful { get; private set; }

      public string ErrorMessage { get; private set; }
    }

    /// <summary>
    /// Carries an EngineErrorInfo, which the worker stores as LastError unchanged. Other exceptions
    /// are wrapped as UnknownError.
    /// </summary>
    internal class EngineException : Exception
    {
      public EngineException (EngineErrorInfo errorInfo)
        : base (errorInfo.ErrorText)
      {
        if (errorInfo == null)
          throw new System.ArgumentNullException ("errorInfo");

        this.ErrorInfo = errorInfo;
      }

      public EngineErrorInfo ErrorInfo { get; private set; }
    }

    private enum Trigger
    {
      Upload,
      Replicate,
      Stop,
      Complete,
      ThrowError
    }

    #endregion

    #region Fields

    /// <summary>
    /// Synchronize public API calls from UI user thread and the Worker task
    /// </summary>
    private readonly object m_Sync = new object ();

    private readonly object m_EngineSync = new object ();

    private Task m_Worker;

    private readonly StateMachine<EngineState, Trigger> m_StateMachine = new StateMachine<EngineState, Trigger> (EngineState.Stopped);

    private readonly AutoResetEvent m_PollEvent = new AutoResetEvent (false);

    private readonly ManualResetEvent m_StopEvent = new ManualResetEvent (false);

    private IRemoteSequenceClientWcfExecutor m_RemoteClient;

    private IDataBaseAccess m_DataBaseAccess;

    private int m_PendingPackagesCount;

    private EngineErrorInfo m_EngineErrorInfo;

    private Guid m_LastUploadedTxp = Guid.Empty;

    private bool m_Disposed = false;

    private IDiscoveryAccessProvider m_DiscoveryAccessProvider;

    #endregion

    #region Ctor

    /// <summary>
    /// Create a new instance specific to the <paramref name="txpItemId"/>.
    /// </summary>
    /// <param name="txpStoreManager"></param>
    /// <param name="factory"></param>
    /// <param name="txpItemId"></param>
    /// <param name="replicationLogger"></param>
    /// <param name="startEngine">Start the engine</param>
    internal SequenceEngine (
      ITxpStoreManager txpStoreManager, 
      IReplicationFactory factory, 
      TxpItemId txpItemId,
      IReplicationLogger replicationLogger, 
      bool startEngine = true)
    {
      if (txpStoreManager == null)
        throw new ArgumentNullException ("txpStoreManager");

      if (factory == null)
        throw new ArgumentNullException ("factory");

      if (txpItemId == null)
        throw new ArgumentNullException ("txpItemId");

      if (replicationLogger == null)
        throw new ArgumentNullException("replicationLogger");

      ReplicationLog = replicationLogger;
      Factory = factory;
      TxpStoreManager = txpStoreManager;
      TxpItemId = txpItemId;
      this.CleanUpWorker = new CleanUpWorker (TxpStoreManager, TxpItemId);

      ConfigureStateMachine ();

      ReplicationLog.InfoFormat ("Initializing sequence engine for: '{0}', Starting: '{1}'", txpItemId, startEngine);

      if (startEngine)
        Replicate ();
    }

    #endregion

    #region Properties

    private CleanUpWorker CleanUpWorker { get; set; }

    private IReplicationLogger ReplicationLog { get; set; }

    /// <summary>
    /// Client to remote etvault. For purpose of upload only.
    /// </summary>
    private IRemoteSequenceClientWcfExecutor RemoteClient
    {
      get
      {
        // Created once per engine on first use; m_Sync guards against two threads creating it.
        lock (m_Sync)
        {
          if (m_RemoteClient == null)
          {
            m_RemoteClient = Factory.CreateRemoteSequenceClientWcfExecutor (this.TxpItemId);
          }
        }

        return m_RemoteClient;
      }
    }

    private IReplicationFactory Factory { get; set; }

    /// <summary>
    /// Gets the <see cref="Mivotor.Chromeleon.Data.Common.Replication.TxpItemId"/> the managed by this instance
    /// </summary>
    public TxpItemId TxpItemId { get; private set; }

    /// <summary>
    /// Creates a new data base access for the corresponding DataVault
    /// </summary>
    /// <returns>Data base access hanlder</returns>
    private IDataBaseAccess DatabaseAccess
    {
      get
      {
        lock (m_Sync)
        {
          if (m_DataBaseAccess == null)
          {
            // The local database access is built from the item's DataVault url on first use and
            // reused afterwards.
            var connectionString = TxpItemId.XVaultItemUrl.GetDataVaultUrl();
            m_DataBaseAccess = Factory.CreateDataBaseAccess (connectionString);
          }
        }

        return m_DataBaseAccess;
      }
    }

    private ITxpStoreManager TxpStoreManager { get; set; }

    /// <summary>
    /// Gets and sets the last uploaded and executed tpx item
    /// </summary>
    internal Guid LastUploadedTxp
    {
      get
      {
        lock (m_Sync)
        {
          return m_LastUploadedTxp;
        }
      }
      set
      {
        lock (m_Sync)
        {
          m_LastUploadedTxp = value;
        }
      }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Check if the redirect info is valid.
    /// </summary>
    /// <returns>The redirect information is valid.</returns>
    private CheckRedirectInfoResult CheckRedirectInfo ()
    {
      // Starts out failed, so any path that doesn't reach SetSuccess reports an error.
      var result = new CheckRedirectInfoResult ();

      try
      {
        bool itemExists = false;
        // Local database reads are retried LocalDataBaseAccessRetry times, waiting
        // LocalDataBaseAccessRetryWaitMilliseconds between tries.
        ReplicationHelper.RetryOperation (
          () =>
          {
            itemExists = DatabaseAccess.ItemExists (TxpItemId.XVaultItemId);
          },
          LocalDataBaseAccessRetry,
          TimeSpan.FromMilliseconds (LocalDataBaseAccessRetryWaitMilliseconds));

        if (itemExists)
        {
          IRedirectInfo redirectInfo = null;
          ReplicationHelper.RetryOperation (
            () =>
            {
              redirectInfo = DatabaseAccess.GetRedirectInfo (TxpItemId.XVaultItemId);
            },
            LocalDataBaseAccessRetry,
            TimeSpan.FromMilliseconds (LocalDataBaseAccessRetryWaitMilliseconds));
          
          if (redirectInfo == null)
          {
            s_Log.ErrorFormat ("Failed to get redirect info for: '{0}'", this.TxpItemId);
            result.SetError (string.Format (Resources.RedirectInfoRetrievalFailed, TxpItemId.XVaultItemUrl));
          }
          else if (redirectInfo.OriginalItemId == TxpItemId.NetVaultItemId && redirectInfo.RedirectedItemId == TxpItemId.XVaultItemId)
          {
            result.SetSuccess ();
          }
          else
          {
            s_Log.ErrorFormat ("It seems the redirect info is wrong. Original Item Id: '{0}' vs. Netvault Item Id: '{1}' and Redirected Item Id: '{2}' vs XVault Item Id: '{3}'", 
                               redirectInfo.OriginalItemId, TxpItemId.NetVaultItemId, redirectInfo.RedirectedItemId, TxpItemId.XVaultItemId);
            result.SetError (string.Format (Resources.WrongRedirectInfo, TxpItemId.XVaultItemUrl));
          }
        }
        else
        {
          s_Log.ErrorFormat ("It seems the item: '{0}' doesn't exist on the Xvault", TxpItemId);
          result.SetError (string.Format (Resources.XVaultItemMissing, TxpItemId.XVaultItemUrl));
        }
      }
      catch (Exception ex)
      {
        s_Log.Error (string.Format ("Failed to check the redirect info for: '{0}'", TxpItemId), ex);
        // Any exception, including one after all retries, reports the generic unknown error.
        result.SetError ();
      }

      return result;
    }

    /// <summary>
    /// Configures the state machine
    /// </summary>
    private void ConfigureStateMachine ()
    {
      // Any trigger not configured for the current state throws InvalidOperationException. Callers
      // use CanFire first to avoid this.
      m_StateMachine.OnUnhandledTrigger (
        (state, trigger) =>
        {
          s_Log.ErrorFormat ("Unhandled trigger '{0}' in state '{1}'", trigger, state);
          var message = string.Format (Resources.UnhandledTriggerInState, trigger, state);
          throw new InvalidOperationException (message);
        });

      this.m_StateMachine.OnTransitioned (
        transition =>
        {
          if (transition.Source != transition.Destination)
            this.ReplicationLog.InfoFormat ("Transitioned from '{0}' to '{1}'", transition.Source, transition.Destination);
        });


      // Entering Replicating or Uploading clears a stop signal left from an earlier run. Otherwise
      // a newly started worker would stop right away.
      m_StateMachine.Configure (EngineState.Replicating)
                    .OnEntry (() => { m_StopEvent.Reset (); })
                    .Permit (Trigger.Upload, EngineState.Uploading)
                    .Permit (Trigger.ThrowError, EngineState.Error)
                    .Permit (Trigger.Stop, EngineState.Stopped)
                    .PermitReentry (Trigger.Replicate);



      // Complete ignores a repeated Complete, and Stopped ignores a repeated Stop, so these don't
      // reach the unhandled-trigger handler below.
      m_StateMachine.Configure (EngineState.Completed)
                    .Permit (Trigger.Replicate, EngineState.Replicating)
                    .Ignore (Trigger.Complete);

      m_StateMachine.Configure (EngineState.Stopped)
                    .Permit (Trigger.Replicate, EngineState.Replicating)
                    .Permit (Trigger.Upload, EngineState.Uploading)
                    .Ignore (Trigger.Stop);

      m_StateMachine.Configure (EngineState.Uploading)
                    .OnEntry (() => { m_StopEvent.Reset (); })
                    .Permit (Trigger.Replicate, EngineState.Replicating)
                    .Permit (Trigger.Complete, EngineState.Completed)
                    .Permit (Trigger.Stop, EngineState.Stopped)
                    .Permit (Trigger.ThrowError, EngineState.Error)
                    .PermitReentry (Trigger.Upload);

      // Error can only be left through Upload. Replicate is not permitted here, so Replicate()
      // returns false while in Error.
      m_StateMachine.Configure (EngineState.Error)
                    .Permit (Trigger.Upload, EngineState.Uploading)
                    .PermitReentry (Trigger.ThrowError);
    }

    /// <summary>
    /// Called while m_EngineSync is held. Waiting for the previous worker makes sure only one
    /// worker runs at a time.
    /// </summary>
    private void StartWorker ()
    {
      // if the worker already exist but is not finished yet we have to wait in case something is pending.
      if (m_Worker != null)
      {
        try
        {
          m_Worker.Wait ();
        }
        catch (Exception ex)
        {
          s_Log.Error ("Failed to wait for the worker completion", ex);
        }
      }

      // The item's redirect info must match before any transfer. On failure no worker is started
      // and the engine goes to Error.
      var checkRedirectInfo = CheckRedirectInfo ();

      if (checkRedirectInfo.Successful)
      {
        this.m_Worker = new Task (TaskWorker, TaskCreationOptions.LongRunning);
        this.m_Worker.Start ();
      }
      else
      {
        LastError = new EngineErrorInfo (EngineError.UnknownError, checkRedirectInfo.ErrorMessage);
        this.m_StateMachine.Fire (Trigger.ThrowError);
      }
    }

    /// <summary>
    /// Only Uploading can return true, which the worker treats as completion. Replicating always
    /// returns false and keeps the worker polling.
    /// </summary>
    internal bool DoWork (EngineState state)
    {
      s_Log.Debug ("Engine DoWork");
      bool result = false;
      switch (state)
      {
        case EngineState.Replicating:
          DoReplicate ();
          // Falls through to return the result; it does not run the Complete case logic.
          goto case EngineState.Completed;

        case EngineState.Uploading:
          result = DoUpload ();
          goto case EngineState.Completed;

        case EngineState.Error:
        case EngineState.Completed:
        case EngineState.Stopped:
          return result;

        default:
          // This shouldn't happen...
          throw new ArgumentOutOfRangeException ("state");
      }
    }

    #endregion

    #region Worker

    /// <summary>
    /// Lazy initialized discovery provider
    /// </summary>
    /// <returns>Discovery provider or <null/> in case initialization failed</returns>
    private IDiscoveryAccessProvider DiscoveryAccessProvider
    {
      get
      {
        if (m_DiscoveryAccessProvider == null)
        {
          m_DiscoveryAccessProvider = ServiceLocator.GetService<IDiscoveryAccessProvider>();
        }

        return m_DiscoveryAccessProvider;
      }
    }

    /// <summary>
    /// Actual worker task which handles replication synchronization
    /// </summary>
    private void TaskWorker ()
    {
      // Runs until a state transition ends it. Priority is error first, then complete, then stop.
      // If another thread changed the state so the trigger can't fire, the loop keeps polling.
      int result;
      do
      {
        var isError = false;
        var isCompleted = false;
        try
        {
          var currentState = this.State;
          isCompleted = DoWork (currentState);
        }
        catch (EngineException ex)
        {
          this.LastError = ex.ErrorInfo;
          isError = true;
        }
        catch (Exception ex)
        {
          LastError = new EngineErrorInfo (EngineError.UnknownError, ex);
          isError = true;
        }

        lock (m_EngineSync)
        {
          if (isError)
          {
            // in case another thread has changed the state we keep on waiting
            if (this.m_StateMachine.CanFire (Trigger.ThrowError))
            {
              this.m_StateMachine.Fire (Trigger.ThrowError);
              break;
            }
          }
          // explicitly check for complete and throw error first because it always has precendence 
          else if (isCompleted)
          {
            if (this.m_StateMachine.CanFire (Trigger.Complete))
            {
              this.m_StateMachine.Fire (Trigger.Complete);
              break;
            }
          }
          else if (m_StopEvent.WaitOne (0) && m_StateMachine.CanFire (Trigger.Stop))
          {
            m_StateMachine.Fire (Trigger.Stop);
            break;
          }
        }

        // Index 0 is the stop event and 1 is the poll event. The timeout makes the engine re-check
        // every 10 seconds even if nothing calls Save.
        result = WaitHandle.WaitAny (new WaitHandle[] { m_StopEvent, m_PollEvent }, TimeSpan.FromSeconds (10));
        // A stop signal ends the loop only if Stop is allowed in the current state; otherwise the
        // loop waits again.
        if (result == 0)
        {
          lock (m_EngineSync)
          {
            if (m_StateMachine.CanFire (Trigger.Stop))
            {
              m_StateMachine.Fire (Trigger.Stop);
              break;
            }
          }
        }
      }
      while (result == WaitHandle.WaitTimeout || result == 1);
    }
    #endregion

    #region Public API

    /// <summary>
    /// Clamps at zero. Example: 2 pending and 3 executed gives 0.
    /// </summary>
    private void DecrementPendingPackages (int count)
    {
      int result = m_PendingPackagesCount - count;
      m_PendingPackagesCount = (result >= 0) ? result : 0;
    }

    private bool DoUpload ()
    {
      try
      {
        IList<Guid> pendingTxpIds;

        // A failed query is not an exception. LastError is set and false is returned, so the
        // worker retries after the next wake-up or timeout.
        if (!this.RemoteClient.TryGetUploadedTxp (out pendingTxpIds))
        {
          this.LastError = new EngineErrorInfo (EngineError.RetrieveRemoteTransactionInformationFailed);
          return false;
        }

        // In case the sequence wasn't yet created on the remote store the information will be lost.
        // In this case the call to TryGetUploadedTxp will return false and we will repeat.
        var transactionInfo = this.DatabaseAccess.GetTransactionInfo (TxpItemId.XVaultItemId);

        // Keeps only immediate entries, each with its index in transactionInfo. The index is
        // needed later to find the deferred entries that sit directly in front of it.
        var packagesInTransactionInfo = transactionInfo
          .Select (
            (info, index) =>
              new
              {
                Info = info,
                Index = index
              })
          .Where (info => info.Info.Deferred == false)
          .Select (info => new { info.Index, Id = info.Info.TransactionId })
          .ToList ();

        // Make sure we clean up the store.
        // The data source notifies which package to delete based on the local data base content.
        // This might not contain all packages already executed for the given item.
        // Therefore we keep track of the packages already executed and also trigger a clean up request.
        this.CleanUpWorker.RequestCleanUp (transactionInfo, pendingTxpIds);

        var packagesInStore = TxpStoreManager.GetAllPackageIds (TxpItemId).ToDictionary (ti => ti.Id, ti => ti.SizeOnDisk);

        // count of immediate packages which wait for replication
        this.m_PendingPackagesCount = packagesInTransactionInfo.Count - pendingTxpIds.Count;

        var pendingPackages = new List<ReplicationTransactionInfo> ();

        // Consistency check
        // Make sure the order is valid to the transaction info retrieved from the database or check if we have more packages in the store than have already been uploaded.
        // we throw logical errors here because they hint that something is really wrong.
        // ideally the whole store and data base are cleand up.
        for (var i = 0; i < packagesInTransactionInfo.Count; i++)
        {
          var txpInfo = packagesInTransactionInfo[i];
          // If we have more packages and they don't match the order we might run into troubles
          if (i >= pendingTxpIds.Count)
          {
            // collect deferred packages already located in the store, the order must be preserved.
            var deferredPackages = new List<ReplicationTransactionInfo> ();
            // Walks back from the immediate entry until the previous immediate one. Inserting at 0
            // keeps the original order, so D1 comes before D2.
            for (int index = txpInfo.Index - 1; index >= 0; index--)
            {
              var transactionInformation = transactionInfo[index];
              if (transactionInformation.Deferred == false)
                break;

              deferredPackages.Insert (0, transactionInformation);
            }

            pendingPackages.AddRange (deferredPackages);
            pendingPackages.Add (transactionInfo[txpInfo.Index]);
          }
          else if (txpInfo.Id != pendingTxpIds[i])
          {
            s_Log.ErrorFormat ("Different transaction information between the xvault and the network data vault. Affected id: '{0}' for: '{1}'", txpInfo, this.TxpItemId.XVaultItemId);
            throw new EngineException (new EngineErrorInfo (EngineError.DifferentTransactionOrder));
          }
        }

        // Consistency check
        // All packages have to be available in the store otherwise local and remote data vault are out of sync which is really bad ...
        // we throw logical errors here because they hint that something is really wrong.
        // ideally the whole store and data base are cleand up.
        foreach (var info in pendingPackages)
        {
          if (!packagesInStore.ContainsKey (info.TransactionId))
          {
            s_Log.ErrorFormat ("Transaction package: '{0}' missing in store for: '{1}'", info, this.TxpItemId.XVaultItemId);
            throw new EngineException (new EngineErrorInfo (EngineError.MissingTransactionPackage));
          }
        }

        var pendingTpxIdChunks = ReplicationHelper.GetTxpIdChunks (pendingPackages);
        var executedPackages = new List<Guid> ();
        IList<Guid> executedPackagesCurrentUpload;

        if (pendingTpxIdChunks.Count > 0)
        {
          if (s_StressTestLog.IsDebugEnabled)
          {
            s_StressTestLog.DebugFormat (
              "Uploading '{0}' packages in '{1}' chunks for: '{2}'",
              pendingPackages.Count,
              pendingTpxIdChunks.Count,
              this.TxpItemId.XVaultItemId);
          }

          foreach (var chunk in pendingTpxIdChunks)
          {
            // If we have an upload error for whatever reason we want to stop and retry as soon as new data is available/the system becomes responsible again.
            if (!UploadPackages (chunk, out executedPackagesCurrentUpload))
            {
              if (s_StressTestLog.IsDebugEnabled)
              {
                s_StressTestLog.DebugFormat ("Upload failed for: '{0}', executed packages: '{1}' - waiting for next iteration",
                                             this.TxpItemId.XVaultItemId, executedPackagesCurrentUpload.Count);
              }

              break;
            }

            executedPackages.AddRange (executedPackagesCurrentUpload);
            this.DecrementPendingPackages (executedPackagesCurrentUpload.Count);
          }
        }

        // Reports completion only if the remotely known ids followed by the ids committed in this
        // pass equal the local immediate ids, in order. A broken chunk loop therefore returns
        // false, and the worker tries again on the next poll.
        if ((pendingTxpIds.Concat (executedPackages)).SequenceEqual (packagesInTransactionInfo.Select (ii => ii.Id)))
        {
          s_Log.InfoFormat (
            "Upload complete for: '{0}', ('{1}'). Total count of replication packages '{2}', thereof '{3}' deferred",
            this.TxpItemId.XVaultItemId,
            this.TxpItemId.XVaultItemUrl,
            transactionInfo.Count,
            transactionInfo.Count - packagesInTransactionInfo.Count);

          return true;

        }
      }
      catch (EngineException)
      {
        throw;
      }
      catch (Exception ex)
      {
        s_Log.Error (string.Format ("An unknown error occured during final upload for: '{0}'", this.TxpItemId.XVaultItemId), ex);
        throw new EngineException (new EngineErrorInfo (EngineError.UnknownError, ex));
      }

      return false;
    }

    private void DoReplicate ()
    {
      try
      {
        var transactionInfo = new List<ReplicationTransactionInfo> ();

        // check if we already executed a package at some other point in time.
        // A new engine instance gets created for each item which needs to be watch on the store. Therefore we lose the information of the last executed package.
        // Ask the remote etvault for the latest item which was executed and restore the state from there.
        if (LastUploadedTxp == Guid.Empty)
        {
          Guid txpId;
          if (!RemoteClient.TryGetLastUploadedTxp (out txpId))
          {
            // A failed remote query is not an error transition. The pass ends and is retried on
            // the next poll.
            this.LastError = new EngineErrorInfo (EngineError.RetrieveRemoteTransactionInformationFailed);
            return;
          }

          if (txpId == Guid.Empty)
          {
            transactionInfo.AddRange (this.DatabaseAccess.GetTransactionInfo (this.TxpItemId.XVaultItemId));
          }
          else
          {
            this.LastUploadedTxp = txpId;
            transactionInfo.AddRange (this.DatabaseAccess.GetRecentTransactionInfo (this.TxpItemId.XVaultItemId, txpId));
          }
        }
        else
        {
          transactionInfo.AddRange (this.DatabaseAccess.GetRecentTransactionInfo (this.TxpItemId.XVaultItemId, LastUploadedTxp));
        }

        var packagesInStore = TxpStoreManager.GetAllPackageIds (TxpItemId).ToDictionary (ti => ti.Id, ti => ti.SizeOnDisk);
        var missingPackages = transactionInfo.Where (pp => !packagesInStore.ContainsKey (pp.TransactionId)).ToList ();

        // Consistency check
        // All packages have to be available in the store otherwise local and remote data vault are out of sync which is really bad ...
        // we throw logical errors here because they hint that something is really wrong.
        // ideally the whole store and data base are cleand up.
        if (missingPackages.Count > 0)
        {
          s_Log.ErrorFormat ("Transaction packages: '{0}' missing in store for: '{1}'", string.Join (",", missingPackages), this.TxpItemId.XVaultItemId);
          throw new EngineException (new EngineErrorInfo (EngineError.MissingTransactionPackage));
        }

        // The pending count includes immediate entries only. Deferred entries are still sent
        // inside the chunks.
        var totalPendingPackagesCount = transactionInfo.Count (pp => pp.Deferred == false);

        // this is just contains all packages which we already have in the store. Maybe there are sdl transfers which doesn't belong to the already executed ones.
        m_PendingPackagesCount = totalPendingPackagesCount;

        var pendingChunks = ReplicationHelper.GetTxpIdChunks (transactionInfo);

        if (pendingChunks.Count > 0)
        {
          var log = string.Format (
            "Replicating '{0}' immediate packages in '{1}' chunks",
            totalPendingPackagesCount,
            pendingChunks.Count);

          if (s_StressTestLog.IsDebugEnabled)
          {
            s_StressTestLog.DebugFormat ("Packages to send: '{0}' for: '{1}'", pendingChunks.ToDebugString (), this.TxpItemId.XVaultItemId);
            s_StressTestLog.Debug (log);
          }

          this.ReplicationLog.Info (log);

          IList<Guid> executedPackages;
          foreach (var chunk in pendingChunks)
          {
            // If we have an upload error for whatever reason we want to stop and retry as soon as new data is available/the system becomes responsible again.
            if (!UploadPackages (chunk, out executedPackages))
            {
              if (s_StressTestLog.IsDebugEnabled)
              {
                s_StressTestLog.DebugFormat ("Replication of chunk failed for: '{0}', waiting for next iteration. Executed packages: '{1}'",
                                             this.TxpItemId.XVaultItemId, executedPackages.Count);
              }

              break;
            }

            this.DecrementPendingPackages (executedPackages.Count);
          }
        }
      }
      catch (EngineException)
      {
        throw;
      }
      catch (Exception ex)
      {
        s_Log.Error (string.Format ("An unknown error occured during replication for: '{0}'", this.TxpItemId.XVaultItemId), ex);
        throw new EngineException (new EngineErrorInfo (EngineError.UnknownError, ex));
      }
    }

    /// <summary>
    /// Builds the packages sent for one chunk. Deferred entries never get a package of their own;
    /// they are merged into the next immediate entry in the same chunk, so deferred entries after
    /// the last immediate one are left out. mergeInfo maps each sent id to the ids merged into it,
    /// so those can be deleted together once it commits. Example: [D1, D2, I3] gives one package I3
    /// with D2 then D1 merged, and mergeInfo[I3] = [D2, D1].
    /// </summary>
    private List<ReplicationPackage> MergeAndGetTransacationPackages (IList<ReplicationTransactionInfo> chunk, out Dictionary<Guid, List<Guid>> mergeInfo)
    {
      mergeInfo = new Dictionary<Guid, List<Guid>> ();
      var result = new List<ReplicationPackage> ();
      for (int i = 0; i < chunk.Count; i++)
      {
        var txpInfo = chunk[i];
        // If it is deferred it doesn't make any sense to create a package for it.
        // This will be taken care below in case we find an immediate package.
        if (!txpInfo.Deferred)
        {
          mergeInfo[txpInfo.TransactionId] = new List<Guid> ();
          var package = this.TxpStoreManager.ReadPackage (TxpItemId, txpInfo.TransactionId);
          if (package.SaveCommand != null && package.SaveCommand.DeferredReplication)
          {
            package.SaveCommand.DeferredReplication = false;
          }

          var pkg = new ReplicationPackage (package);

          // A trigger-only immediate package carries no data to merge into. The directly preceding
          // deferred entry is turned into an immediate package instead, and older deferred entries
          // merge into it. Example: [D1, D2, I3 (trigger)] gives [D2, I3], with mergeInfo[D2] =
          // [D1] and mergeInfo[I3] empty.
          if (pkg.TriggerOnly)
          {
            ReplicationLog.InfoFormat ("Found immediate package '{0}' with trigger flag", pkg.TransactionId);
            // If we have found an immediate package we have to check if the previous packages were deferred and therefore we have to 
            // heal and merge the packages together.
            ReplicationPackage deferredPackage = null;

            var previousIndex = i - 1;
            if (previousIndex >= 0)
            {
              var previousTxpInfo = chunk[previousIndex];
              if (previousTxpInfo.Deferred)
              {
                var dropSavePackage = this.TxpStoreManager.ReadPackage (TxpItemId, chunk[previousIndex].TransactionId);
                dropSavePackage.SaveCommand.DeferredReplication = false;
                deferredPackage = new ReplicationPackage (dropSavePackage);
                mergeInfo[deferredPackage.TransactionId] = new List<Guid> ();
                ReplicationLog.InfoFormat ("Found deferred package '{0}' which was transformed to an immediate one",
                                           dropSavePackage.TransactionId);
              }
            }

            if (deferredPackage != null)
            {
              // Starts one before the promoted entry, which is already the carrier, and stops at
              // the first immediate entry.
              for (int j = previousIndex - 1; j >= 0; j--)
              {
                var dropSpdPackageInfo = chunk[j];
                if (!dropSpdPackageInfo.Deferred)
                  break;

                var dropSpdPackage = this.TxpStoreManager.ReadPackage (TxpItemId, chunk[j].TransactionId);
                ReplicationLog.InfoFormat ("Merging: {0} to {1}", dropSpdPackage.TransactionId, deferredPackage.TransactionId);
                deferredPackage.TransactionPackage.MergeDeferredTransactionPackage (dropSpdPackage);
                mergeInfo[deferredPackage.TransactionId].Add (dropSpdPackage.TransactionId);
              }

              result.Add (deferredPackage);
              // Marks the promoted entry as no longer deferred in the local database, so later
              // transaction info lists it as immediate.
              DatabaseAccess.UpdateReplicationTransaction (deferredPackage.TransactionId, false);
              
            }

            result.Add (pkg);
          }
          else
          {
            // Walks back from the immediate entry and stops at the previous immediate one. Each
            // immediate package therefore only absorbs the deferred run directly before it.
            for (int j = i - 1; j >= 0; j--)
            {
              var dropSpdPackageInfo = chunk[j];
              if (!dropSpdPackageInfo.Deferred)
                break;

              var dropSpdPackage = this.TxpStoreManager.ReadPackage (TxpItemId, chunk[j].TransactionId);
              ReplicationLog.InfoFormat ("Merging: {0} to {1}", dropSpdPackage.TransactionId, pkg.TransactionId);
              pkg.TransactionPackage.MergeDeferredTransactionPackage (dropSpdPackage);
              mergeInfo[pkg.TransactionId].Add (dropSpdPackage.TransactionId);
            }

            result.Add (pkg);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns true only if the remote reports success. A remote failure sets LastError and returns
    /// false without throwing, so the caller stops its chunk loop and retries later. A package that
    /// fails to load throws CorruptTxpPackage and moves the engine to Error.
    /// </summary>
    private bool UploadPackages (IList<ReplicationTransactionInfo> chunk, out IList<Guid> executedPackages)
    {
      if (chunk == null)
        throw new ArgumentNullException ("chunk");

      executedPackages = new List<Guid> ();
      ReplicationLog.InfoFormat ("Pending packages: {0}", string.Join (",", chunk.Select (pp => pp.TransactionId)));
      // An empty chunk counts as success with no executed packages.
      if (chunk.Count == 0)
        return true; // you never know :)

      var isSuccessful = false;

      List<ReplicationPackage> packages = new List<ReplicationPackage> ();
      Dictionary<Guid, List<Guid>> mergeInfo = null;
      try
      {
        packages.AddRange (MergeAndGetTransacationPackages (chunk, out mergeInfo));
      }
      catch (Exception ex)
      {
        s_Log.Error (string.Format ("Could not load/deserialize transaction package for: '{0}'", this.TxpItemId.XVaultItemId), ex);
        throw new EngineException (new EngineErrorInfo (EngineError.LoadTransactionPackageFailed, ex));
      }

      try
      {
        ReplicationLog.InfoFormat ("Replicating packages: {0}", string.Join (",", packages.Select (pp => pp.TransactionId)));
        foreach (var package in packages)
        {
          if (package.TransactionPackage != null)
          {
            // while debugging it's useful to log the state change.
            var command = package.TransactionPackage.SaveCommand;

            SaveCommand.LogCommand (command, "Replication",
              SaveCommand.LogOptions.Transaction | SaveCommand.LogOptions.Options | SaveCommand.LogOptions.Items);
          }
        }

        var result = RemoteClient.UploadRawDataAndExecute (packages);
        if (!result.Successful)
        {
          LastError = new EngineErrorInfo (EngineError.UploadPackageFailed, result.ErrorMessage);
        }

        if (s_StressTestLog.IsDebugEnabled)
          s_StressTestLog.DebugFormat (
            "Replication completed for: '{0}'. Successful: '{1}', Committed Packages: '{2}'",
            this.TxpItemId.XVaultItemId,
            result.Successful,
            result.CommittedPackages.Count);

        ReplicationLog.InfoFormat ("Replication completed. Successful: '{0}', Committed Packages: '{1}'", result.Successful, result.CommittedPackages.Count);

        // Packages committed before a remote failure are still recorded and deleted. This is so
        // they are not sent again on the next pass.
        if (result.CommittedPackages.Count > 0)
        {
          // even if there was a data base access failure the package still exists so that it can be executed again. But we has some work left.
          LastUploadedTxp = result.CommittedPackages.Last ();
          // Now make sure we clean up the store.
          foreach (var txpId in result.CommittedPackages)
          {
            executedPackages.Add (txpId);
            if (s_StressTestLog.IsDebugEnabled)
            { s_StressTestLog.DebugFormat ("Uploaded transaction package: '{0}' for '{1}'", txpId, this.TxpItemId.XVaultItemId); }

            ReplicationLog.InfoFormat ("Uploaded transaction package: '{0}'", txpId);
          }

          this.DeleteWithDeferred (result.CommittedPackages, mergeInfo);
        }

        isSuccessful = result.Successful;
      }
      catch (Exception ex)
      {
        LastError = new EngineErrorInfo (EngineError.UploadPackageFailed, ex);
        s_Log.Error (string.Format ("Failed to upload and execute for: '{0}'", this.TxpItemId.XVaultItemId), ex);
      }

      return isSuccessful;
    }

    /// <summary>
    /// Deletes every committed package plus the deferred packages merged into it. Without
    /// mergeInfo, merged deferred packages would stay in the store.
    /// </summary>
    private void DeleteWithDeferred (IList<Guid> idsToDelete, Dictionary<Guid, List<Guid>> mergeInfo)
    {
      List<Guid> totalIdsToDelete = new List<Guid> ();
      totalIdsToDelete.AddRange (idsToDelete);
      List<Guid> mergedPackages;
      foreach (var guid in idsToDelete)
      {
        if (mergeInfo.TryGetValue (guid, out mergedPackages))
        {
          totalIdsToDelete.AddRange (mergedPackages);
        }
      }

      foreach (var guid in totalIdsToDelete)
      {
        TxpStoreManager.DeletePackage (TxpItemId, guid);
      }
    }

    /// <summary>
    /// Save the txp in the store and notify the engine
    /// </summary>
    /// <param name="package"></param>
    public void Save (TransactionPackage package)
    {
      lock (m_EngineSync)
      {
        // Packages may only be saved while Stopped or Replicating. Once an upload started, the set
        // of packages to finish is fixed.
        if (this.State == EngineState.Uploading || this.State == EngineState.Completed || this.State == EngineState.Error)
        {
          var message = string.Format (Resources.InvalidStateOperation, State);
          throw new InvalidOperationException (message);
        }

        this.TxpStoreManager.SavePackage (TxpItemId, package);
        // Wakes the worker so the new package is picked up without waiting for the poll timeout.
        m_PollEvent.Set ();
      }
    }

    public bool Upload ()
    {
      lock (m_EngineSync)
      {
        if (m_StateMachine.CanFire (Trigger.Upload))
        {
          // only if we are stopped or completed we have to trigger the worker.
          bool startNewTask = m_StateMachine.IsInState (EngineState.Completed)
                              || m_StateMachine.IsInState (EngineState.Stopped)
                              || m_StateMachine.IsInState (EngineState.Error);

          m_StateMachine.Fire (Trigger.Upload);

          if (startNewTask)
            StartWorker ();

          m_PollEvent.Set ();
          return true;
        }

        return false;
      }
    }

    public bool Replicate ()
    {
      lock (m_EngineSync)
      {
        if (m_StateMachine.CanFire (Trigger.Replicate))
        {
          // Error is not checked here because Replicate can't fire from Error.
          bool startNewTask = m_StateMachine.IsInState (EngineState.Completed) || m_StateMachine.IsInState (EngineState.Stopped);
          m_StateMachine.Fire (Trigger.Replicate);

          if (startNewTask)
            StartWorker ();

          m_PollEvent.Set ();
          return true;
        }

        return false;
      }
    }

    public Task StopAsync ()
    {
      // Only the stop event is set, and only if a worker exists. The returned task completes when
      // the worker leaves its loop.
      this.ReplicationLog.Disable ();
      Task result;
      if (m_Worker != null)
      {
        lock (m_EngineSync)
        {
          m_StopEvent.Set ();
        }

        result = m_Worker;
      }
      else
      {
        // No task, we are already done.
        result = Task.FromResult (false);
      }

      return result;
    }

    public EngineErrorInfo LastError
    {
      get
      {
        lock (m_EngineSync)
        {
          return m_EngineErrorInfo;
        }
      }
      private set
      {
        // m_EngineSync is also taken by callers that already hold it; Monitor locks are reentrant,
        // so this doesn't block them.
        lock (m_EngineSync)
        {
          m_EngineErrorInfo = value;
        }
      }
    }

    public EngineState State
    {
      get { return m_StateMachine.State; }
    }

    public EngineInformation GetInformation ()
    {
      // State, last error and count are read under one lock so they come from the same moment.
      lock (m_EngineSync)
      {
        EngineInformation info = new EngineInformation (this.State, this.LastError, m_PendingPackagesCount);
        return info;
      }
    }

    public Task CleanUpAsync ()
    {
      return Task.Factory.StartNew (
        () =>
        {
          // Waits for the worker to stop before clearing the store, so the worker doesn't read
          // packages while they are deleted.
          this.StopAsync ().Wait ();

          this.TxpStoreManager.CleanUpStore (this.TxpItemId);
        });
    }

    #endregion

    #region IDisposable

    public void Dispose ()
    {
      Dispose (true);
      GC.SuppressFinalize (this);
    }

    protected virtual void Dispose (bool disposing)
    {
      if (!m_Disposed)
      {
        if (disposing)
        {
          // Signals stop without waiting for the worker to finish.
          StopAsync ();
          this.CleanUpWorker.Dispose ();
        }

        m_Disposed = true;
      }
    }

    #endregion
  }
}
