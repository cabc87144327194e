/*
 * Applies replicated transaction packages to a network vault. The bulk Execute takes a replication
 * lock for the item and walks the command's packages in order. Each package comes either inline
 * or, when trigger-only, from the temp store, and is skipped if its transaction id is already
 * recorded. Otherwise its raw file part is written, its adapted SaveCommand is saved to the
 * database, and raw files are committed before the database. A failure rolls back the raw file
 * transaction and, unless already done, the database save. All database work goes through one
 * lazily created access object, and results of XVault-triggered packages are serialized back into
 * the temp store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.RawFileService.Replication;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using Mivotor.Common.Serialization.ProtoBuf;
using JetBrains.Annotations;
using log4net;
using TxpExecutionResult = Mivotor.Chromeleon.Data.Common.Replication.DataAccess.TxpExecutionResult;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
  internal sealed class NetworkVaultTxpExecutor : ITxpExecutor
  {
    #region constants

    /// <summary>
    /// Passed, together with the wait below converted to a TimeSpan, to each AcquireReplicationLock
    /// call in this class.
    /// </summary>
    public const int AcquireReplicationLockRetries = 10;
    public const int AcquireReplicationLockRetryWaitMilliseconds = 100;

    private static readonly ILog s_Log = LogManager.GetLogger(typeof(NetworkVaultTxpExecutor));

    /// <summary>
    /// Network vault target; its ItemName() is the data source name for temp-store lookups and the
    /// obsolete lock key, and it seeds the lazily created database access.
    /// </summary>
    private readonly Uri m_NetVaultUri;
    /// <summary>
    /// Not readonly because NetVaultDatabaseAccess assigns it on first use; it stays null until
    /// then.
    /// </summary>
    private IDataBaseAccess m_DataBaseAccess;
    private readonly IDataVaultServiceFacadeFactory m_DataVaultFacadeFactory;

    /// <summary>
    /// New for each executor and used only in log messages, so log lines from different executor
    /// instances can be told apart.
    /// </summary>
    private readonly Guid m_InstanceId;


    #endregion

    #region constructor

    public NetworkVaultTxpExecutor(
      [NotNull] Uri netVaultUri,
      [NotNull] IDataVaultServiceFacadeFactory dataVaultFacadeFactory,
      [NotNull] IReplicationFactory replicationFactory)
    {
      m_InstanceId = Guid.NewGuid();
      if (netVaultUri == null)
        throw new ArgumentNullException("netVaultUri");
      if (dataVaultFacadeFactory == null)
        throw new ArgumentNullException("dataVaultFacadeFactory");
      if (replicationFactory == null)
        throw new ArgumentNullException("replicationFactory");

      m_NetVaultUri = netVaultUri;
      m_DataVaultFacadeFactory = dataVaultFacadeFactory;
      // Built once from the same URI and factory; this client serves the replication locks,
      // temp-store reads and writes, and the raw file executors.
      LocalRawFileClient = replicationFactory.GetLocalRawFileClient(netVaultUri, dataVaultFacadeFactory);
    }

    #endregion

    #region properties

    private ILocalRawFileClient LocalRawFileClient { get; set; }

    /// <summary>
    /// Created on first access and then reused, so the Save, CommitSave and Rollback calls made
    /// from different methods all act on the same database access object.
    /// </summary>
    private IDataBaseAccess NetVaultDatabaseAccess
    {
      get { return m_DataBaseAccess ?? (m_DataBaseAccess = new DataBaseAccess(m_NetVaultUri, m_DataVaultFacadeFactory)); }
    }

    #endregion

    #region methods

    /// <summary>
    /// Writes the outcome of an XVault-triggered package to the temp store: it is serialized with
    /// protobuf and stored at offset 0 under the sequence's data vault item name, the XVault
    /// sequence item id, a fixed description id and the transaction id.
    /// </summary>
    private void StoreResult(TransactionPackage txp, TxpExecutionResult executionResult)
    {
      try
      {
        // get serialized blob
        byte[] blob;
        using (var ms = new MemoryStream())
        {
          ProtoBufImpl.Serialize(ms, executionResult);
          blob = ms.ToArray();
        }

        // Store the NetVaultExecutionResult object with a "ReplicationResults" description to enable easier data cleanup
        var descriptionGuid = Guid.Parse("C8349945-B05F-4961-977C-4B141694AAE2");
        LocalRawFileClient.AddTempFileData(
          txp.SequenceUri.GetDataVaultUrl().ItemName(),
          txp.XVaultSequenceItemId, 
          descriptionGuid,
                           txp.TransactionId, 0, blob);
      }
      catch (Exception ex)
      {
        // Errors are only logged, so a failed write never changes the result that Execute returns.
        s_Log.Error(string.Format("Failed to store the txp result of: '{0}' from '{1}'", txp.TransactionId, txp.XVaultSequenceItemId), ex);
      }
    }

    /// <summary>
    /// Runs all packages of one command under a replication lock keyed by the redirected item's
    /// data vault name and the XVault item id. Packages run in list order, and the loop stops at
    /// the first failed one, so later packages are never attempted. Exceptions, including one
    /// raised for a null cmdData, are caught and returned as an unsuccessful result rather than
    /// thrown.
    /// </summary>
    internal ReplicateResult Execute(ReplicateCommandData cmdData)
    {
      var result = new ReplicateResult();

      // These two track the package in progress so the catch block can name it; Guid.Empty means
      // the failure came before any package was picked.
      var currentTransactionId = Guid.Empty;
      var triggeredOnly = false;

      try
      {
        if (cmdData == null)
          throw new ArgumentNullException("cmdData");

        // The lock is held across the whole loop and released by the using block even when an
        // exception leaves it.
        using (LocalRawFileClient.AcquireReplicationLock(cmdData.ItemId.RedirectedItemUrl.GetDataVaultUrl().ItemName(), cmdData.ItemId.XVaultItemId,
                                                         AcquireReplicationLockRetries,
                                                         TimeSpan.FromMilliseconds(AcquireReplicationLockRetryWaitMilliseconds)))
        {
          // Only a log warning; larger batches are processed the same way.
          if (cmdData.ReplicationPackages.Count > 25)
            s_Log.WarnFormat("Bulk replication for '{0}' packages", cmdData.ReplicationPackages.Count); 

          var dataSourceName = m_NetVaultUri.ItemName();
          foreach (var replicationPackage in cmdData.ReplicationPackages)
          {
            currentTransactionId = replicationPackage.TransactionId;
            triggeredOnly = replicationPackage.TriggerOnly;
            var transactionPackageToExecute = GetTransactionPackageToExecute(cmdData, replicationPackage, dataSourceName);
            // An exception from this check or from loading the package lands in the outer catch
            // and ends the loop.
            transactionPackageToExecute.CheckRequiredVersion();
            // Calls the private per-package overload; trigger-only packages take the
            // XVault-triggered path.
            TxpExecutionResult executionResult = Execute(transactionPackageToExecute, triggeredOnly);

            if (s_Log.IsDebugEnabled)
              s_Log.DebugFormat("Executed package: '{0}' for '{1}'", transactionPackageToExecute.TransactionId, cmdData.ItemId.XVaultItemId);

            if (executionResult.Success)
            {
              result.CommittedPackages.Add(transactionPackageToExecute.TransactionId);
            }
            else
            {
              // result.CommittedPackages - we can't say anything about previously committed packages
              result.ErrorMessage = string.Format(Resources.ExecuteTransactionPackageFailed, replicationPackage.TransactionId);
              s_Log.WarnFormat("Failed to execute transaction package: '{0}' for '{1}'", replicationPackage.TransactionId, cmdData.ItemId.XVaultItemId);
              s_Log.WarnFormat("Bulk replication contained: '{0}' packages", cmdData.ReplicationPackages.Count); 
              break;
            }
          }
          
          // E.g. with three packages where the second fails: CommittedPackages holds only the
          // first id, the third never runs, and 3 != 1 gives false; an empty list gives 0 == 0 and
          // so true.
          result.Successful = cmdData.ReplicationPackages.Count == result.CommittedPackages.Count;
        }
      }
      catch (Exception ex)
      {
        // cmdData can be null here because the null check itself throws inside the try.
        var dataSourceUri = (cmdData != null && cmdData.ItemId != null) ? cmdData.ItemId.XVaultItemUrl : null;
        s_Log.Error(string.Format("NetworkVault Executor ID='{0}' Netvault URI='{1}' XVault Item URI='{2}' failed at Transaction ID='{3}{4}.",
          m_InstanceId, m_NetVaultUri, dataSourceUri,
          currentTransactionId == Guid.Empty ? "No package selected." : currentTransactionId.ToString(),
          triggeredOnly ? "-triggered only" : string.Empty), ex);
        // CommittedPackages keeps the ids that were added before the exception.
        result.ErrorMessage = ex.Message;
        result.Successful = false;
      }
      return result;
    }

    /// <summary>
    /// For a trigger-only entry, the package is loaded from the temp store under the network vault
    /// name, XVault item id and transaction id; otherwise the inline TransactionPackage is used.
    /// </summary>
    private TransactionPackage GetTransactionPackageToExecute(ReplicateCommandData cmdData, ReplicationPackage replicationPackage, string dataSourceName)
    {
      TransactionPackage transactionPackageToExecute;
      if (replicationPackage.TriggerOnly)
      {
        if (TryLoadPackageFromTempStore(dataSourceName, cmdData.ItemId.XVaultItemId, replicationPackage.TransactionId,
                                        out transactionPackageToExecute))
        {
          // The loaded package's SaveResult is replaced with the one sent in the replication
          // package, so BeginSaveCommandTransaction later reads its CurrentTransactionNumber from
          // this value.
          transactionPackageToExecute.SaveResult = replicationPackage.SaveResult;
        }
        else
        {
          // TryLoadPackageFromTempStore returns false both for a missing entry and for a read
          // error; either becomes an exception that aborts the bulk run.
          throw new InvalidOperationException(Resources.TxpMissingInTempStore);
        }
      }
      else
      {
        transactionPackageToExecute = replicationPackage.TransactionPackage;
      }

      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Executing package: '{0}', Trigger only: '{1}' for '{2}'", transactionPackageToExecute.TransactionId, replicationPackage.TriggerOnly, cmdData.ItemId.XVaultItemId);
      return transactionPackageToExecute;
    }

    /// <summary>
    /// Runs one package and returns a result object; failures inside the save steps are reported
    /// through Success and ErrorMessage. A transaction id that is already recorded counts as
    /// success with an empty SaveResult, so a resent package succeeds without being applied again.
    /// </summary>
    private TxpExecutionResult Execute(TransactionPackage txp, bool viaXvaultTrigger)
    {
      if (s_Log.IsDebugEnabled)
        s_Log.Debug(string.Format("NetworkVault Executor ID='{0}', Uri='{1}', Txp='{2}', XVault triggered: {3}", m_InstanceId, m_NetVaultUri, txp.TransactionId, viaXvaultTrigger));
      string errorMessage = string.Empty;
      SaveResult saveResult = null;
      bool success;
      bool transactionIsAlreadyRollbacked = false;
      var committedAlready = IsAlreadyCommitted(txp);
      if (!committedAlready)
      {
        // Declared outside the try so the failure handling below can see how far execution got.
        var rawFileTransaction = Guid.Empty;
        NetworkRawFileExecutor rawFileExecutor = null;
        bool saveStarted = false;

        try
        {
          // Check if the db already contains the expected redirect info
          var networkVaultRedirectInfoCheck = new NetworkVaultRedirectInfoCheck(NetVaultDatabaseAccess);
          // The redirect info in the network vault database must match the package before anything
          // is written; if it does not, nothing has been started and nothing is rolled back.
          if (!networkVaultRedirectInfoCheck.CheckActiveRedirectInfo(txp))
          {
            throw new InvalidOperationException(string.Format(Resources.InvalidRedirectInfo, txp.SequenceUri));
          }

          SaveCommand saveCommand;
          if (viaXvaultTrigger)
          {
            // Both start paths write the raw file part first and return the raw file transaction
            // id used for the later commit or rollback.
            saveCommand = StartXVaultTriggeredSaveCommand(txp, out rawFileExecutor, out rawFileTransaction);
          }
          else
          {
            saveCommand = StartReplicationBasedSaveCommand(txp, out rawFileExecutor, out rawFileTransaction);
          }

          // On false the database save was already rolled back inside, which is reported through
          // transactionIsAlreadyRollbacked.
          success = BeginSaveCommandTransaction(txp, saveCommand, rawFileExecutor, out saveStarted, out transactionIsAlreadyRollbacked, out saveResult, ref rawFileTransaction, ref errorMessage);
          if (success)
          {
            // If this commit throws, saveStarted is true and the database has not been rolled back
            // yet, so the block below rolls it back.
            CommitOpenTransactions(txp, rawFileTransaction, rawFileExecutor);
          }
        }
        catch (Exception ex)
        {
          success = false;
          errorMessage = ex.Message;
          s_Log.Error(string.Format("NetworkVault Executor ID='{3}', Cannot save Txp ['{2}'] for '{0}' on '{1}'.", txp.SequenceUri, m_NetVaultUri, txp.TransactionId, m_InstanceId), ex);
        }

        // A raw file rollback needs both an executor and a non-empty id; if InsertOrUpdate throws,
        // the executor exists but the id is still Guid.Empty, so no rollback is made.
        if (!success)
        {
          // if database failure occurs, rollback raw file transaction also
          if (rawFileExecutor != null && rawFileTransaction != Guid.Empty)
          {
            rawFileExecutor.Rollback(rawFileTransaction);
          }

          // The database is rolled back only when a save was begun and was not already rolled back
          // in BeginSaveCommandTransaction.
          if (saveStarted)
          {
            if (!transactionIsAlreadyRollbacked)
            {
              NetVaultDatabaseAccess.Rollback();
              transactionIsAlreadyRollbacked = true;
            }
            else if (s_Log.IsDebugEnabled)
              s_Log.DebugFormat("Save operation was automatically rollbacked for '{0}' of '{1}' on '{2}'", txp.TransactionId, txp.XVaultSequenceItemId, m_NetVaultUri);
          }
        }
      }
      else
      {
        success = true;
        s_Log.WarnFormat("Ignoring already committed package '{0}' of '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);
        // Resend an empty save result
        saveResult = new SaveResult();
        s_Log.WarnFormat("Created an empty save result as part of TxpExectionResult.");
      }

      var executionResult = new TxpExecutionResult
                            {
                              ErrorMessage = errorMessage,
                              SaveResult = saveResult,
                              Success = success,
                              TransactionIsAlreadyRollbacked = transactionIsAlreadyRollbacked
                            };
      // Only trigger-driven results are written back to the temp store; the caller gets the result
      // object in either case.
      if (viaXvaultTrigger)
      {
        StoreResult(txp, executionResult);
      }
      
      return executionResult;
    }

    /// <summary>
    /// Replication-based path: XVault item ids are mapped to network vault ids, and the same map is
    /// given to the raw file executor and used to rewrite the SaveCommand after the raw file part
    /// is written.
    /// </summary>
    private SaveCommand StartReplicationBasedSaveCommand(TransactionPackage txp, out NetworkRawFileExecutor rawFileExecutor, out Guid rawFileTransaction)
    {
      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Execute transaction package '{0}' for '{1}' based on replication", txp.TransactionId, txp.XVaultSequenceItemId);
      
      
      var itemIdMap = NetVaultDatabaseAccess.GetSourceItemIdTargetItemIdMap(txp);

      rawFileExecutor = new NetworkRawFileExecutor(txp, LocalRawFileClient, NetVaultDatabaseAccess, itemIdMap, 32768);
      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Executing raw file part of '{0}' for '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);
      
      // Returns the raw file transaction id that CommitOpenTransactions commits or Execute rolls
      // back.
      rawFileTransaction = rawFileExecutor.InsertOrUpdate();
      
      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Executed raw file part of '{0}' for '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);
      
      return GetAdaptedSaveCommand(txp, itemIdMap);
    }

    /// <summary>
    /// XVault-triggered path: no id map is passed, and the package's SaveCommand is returned
    /// unchanged.
    /// </summary>
    private SaveCommand StartXVaultTriggeredSaveCommand(TransactionPackage txp, out NetworkRawFileExecutor rawFileExecutor, out Guid rawFileTransaction)
    {
      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Execute transaction package '{0}' for '{1}' triggered via XVault", txp.TransactionId, txp.XVaultSequenceItemId);
      
      rawFileExecutor = new NetworkRawFileExecutor(txp, LocalRawFileClient, NetVaultDatabaseAccess, null, 32768);
      
      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Executing raw file part of '{0}' for '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);

      rawFileTransaction = rawFileExecutor.InsertOrUpdate();

      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Executed raw file part of '{0}' for '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);

      return txp.SaveCommand;
    }

    /// <summary>
    /// Commits raw files first, then the database save, then lets the executor clean up; the raw
    /// file commit is skipped when no raw file transaction was opened.
    /// </summary>
    private void CommitOpenTransactions(TransactionPackage txp, Guid rawFileTransaction, RawFileExecutorBase rawFileExecutor)
    {
      //after successfully saving the sequence data try to commit the transactions
      //information about save was already inserted in the DB in the above method
      if (rawFileTransaction != Guid.Empty)
      {
        if (s_Log.IsDebugEnabled)
          s_Log.DebugFormat("Commiting raw file transaction '{0}' of '{1}' for '{2}'", rawFileTransaction, txp.TransactionId, txp.XVaultSequenceItemId);
        rawFileExecutor.Commit(rawFileTransaction);
        if (s_Log.IsDebugEnabled)
          s_Log.DebugFormat("Committed raw file transaction '{0}' of '{1}' for '{2}'", rawFileTransaction, txp.TransactionId, txp.XVaultSequenceItemId);
      }

      NetVaultDatabaseAccess.CommitSave();

      if (s_Log.IsDebugEnabled)
        s_Log.DebugFormat("Database commit for '{0}' of '{1}' on '{2}'.", txp.TransactionId, txp.XVaultSequenceItemId, m_NetVaultUri);
      // Reached only after both commits succeed, since any earlier exception sends Execute into
      // its rollback path.
      rawFileExecutor.Cleanup();
    }

    /// <summary>
    /// Saves the SaveCommand to the database, then applies the raw file deletions derived from its
    /// result. saveStarted is set first, so any exception here counts as a started save. The catch
    /// rolls the database back and sets rollbacked so Execute does not roll back twice, while
    /// Execute still rolls back the raw file transaction.
    /// </summary>
    private bool BeginSaveCommandTransaction(TransactionPackage txp, SaveCommand saveCommand, NetworkRawFileExecutor rawFileExecutor, out bool saveStarted, out bool rollbacked,
                                             out SaveResult saveResult, ref Guid rawFileTransaction,
                                             ref string errorMessage)
    {
      saveResult = null;
      saveStarted = false;
      rollbacked = false;

      try
      {
        saveStarted = true;

        saveCommand.ReplicatedItem = txp.XVaultSequenceItemId;

        //replace the new CurrentTransactionNumber sent from the XVault with the old one calculated at the client in SaveCommandTransformations.SetCurrentTransaction
        long oldNumber = txp.SaveResult.CurrentTransactionNumber;
        // E.g. if the client-side number is 41 and the XVault sent 42, the saved transaction log
        // carries 41.
        saveCommand.CurrentTransactionLog.Number = oldNumber;

        SaveCommandTransformations.IgnoreRedirectInfo(saveCommand, txp.NetVaultSequenceItemId);
        //save the adapted SaveCommand!
        if (s_Log.IsDebugEnabled)
          s_Log.DebugFormat("Saving adapted SaveCommand of '{0}' for '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);
        saveResult = NetVaultDatabaseAccess.Save(saveCommand);
        // Delete may open or change the raw file transaction, which is why the id is passed by ref
        // and read back by Execute.
        rawFileExecutor.Delete(saveResult, ref rawFileTransaction);
        if (s_Log.IsDebugEnabled)
          s_Log.DebugFormat("Saved adapted SaveCommand: '{0}', '{1}'", txp.TransactionId, txp.XVaultSequenceItemId);
        return true;
      }
      catch (Exception ex)
      {
        s_Log.Error(string.Format("NetworkVault Executor ID='{2}', Uri='{0}', Txp='{3}', XVault triggered: {4} ; Failed to execute save command for '{0}' on '{1}'.", txp.SequenceUri, m_NetVaultUri, m_InstanceId, txp.TransactionId,txp.TriggerOnly), ex);
        errorMessage = ex.Message;
        // The database save transaction is rolled back here, so the caller skips its own database
        // rollback.
        NetVaultDatabaseAccess.Rollback();
        rollbacked = true;
        return false;
      }
    }

    /// <summary>
    /// True when the network vault database already records this package's transaction id; Execute
    /// then skips the package.
    /// </summary>
    private bool IsAlreadyCommitted(TransactionPackage txp)
    {
      var exists = NetVaultDatabaseAccess.ReplicationTransactionExists(txp.TransactionId);
      return exists;
    }

    /// <summary>
    /// ReplaceItemIds is applied to the package's own SaveCommand, and that same object is
    /// returned, so any change it makes is visible through the package.
    /// </summary>
    private static SaveCommand GetAdaptedSaveCommand(TransactionPackage transactionPackage, IDictionary<Guid, Guid> itemIdMap)
    {
      if (transactionPackage == null)
        throw new ArgumentNullException("transactionPackage");

      var saveCommand = transactionPackage.SaveCommand;

      //The data replicated from the XVault includes the sequence and all its injections, methods, sample tables etc.
      //along with all of their MetaData. Entries that point to the XVault items
      //have to be adapted: change the target item ids to point to the NetVault:
      SaveCommandTransformations.ReplaceItemIds(saveCommand, itemIdMap);
      return transactionPackage.SaveCommand;
    }

    /// <summary>
    /// Reads the whole temp entry, from offset 0 to its reported length, and deserializes it with
    /// protobuf; the transaction id fills two argument positions. Returns false, leaving package
    /// null, both when the entry does not exist and when reading or deserializing throws.
    /// </summary>
    private bool TryLoadPackageFromTempStore(string dataSourceName, Guid xVaultItemId, Guid transactionId, out TransactionPackage package)
    {
      package = null;
      try
      {
        var tempFileInformation = LocalRawFileClient.GetTempFileInformation(dataSourceName, xVaultItemId, transactionId, transactionId);
        if (tempFileInformation.Exists)
        {
          var bytes = LocalRawFileClient.GetTempFileData(dataSourceName, xVaultItemId, transactionId, transactionId, 0, tempFileInformation.FileLength);
          using (var ms = new MemoryStream(bytes))
          {
            package = ProtoBufImpl.Deserialize<TransactionPackage>(ms);
          }
          return true;
        }
        s_Log.WarnFormat("NetworkVault Executor ID='{1}', Failed to load the transaction package from the temp store. File does not exist for: {0}", transactionId, m_InstanceId);
        
      }
      catch (Exception ex)
      {
        s_Log.Error(string.Format("NetworkVault Executor ID='{0}',Failed to read the transaction package from the temp store", m_InstanceId), ex);
      }
      return false;
    }

    #endregion

    #region obsolete

    /// <summary>
    /// Single-package entry that logs itself as obsolete. It locks on the network vault name and
    /// the package's XVault sequence item id, always takes the replication-based path, and turns
    /// any exception into an unsuccessful result.
    /// </summary>
    public TxpExecutionResult Execute(TransactionPackage txp)
    {
      try
      {
        s_Log.WarnFormat("This method should be no longer called - instead the bulk replication should be used");
        using (LocalRawFileClient.AcquireReplicationLock(m_NetVaultUri.ItemName(), txp.XVaultSequenceItemId,
                                                         AcquireReplicationLockRetries,
                                                         TimeSpan.FromMilliseconds(AcquireReplicationLockRetryWaitMilliseconds)))
        {
          return Execute(txp, false);
        }
      }
      catch (Exception ex)
      {
        s_Log.Error(string.Format("Failed to execute transaction package: '{0}' for: '{1}'", txp.TransactionId, txp.SequenceUri), ex);
        return new TxpExecutionResult {Success = false, ErrorMessage = ex.Message};
      }
    }

    #endregion
  }
}
