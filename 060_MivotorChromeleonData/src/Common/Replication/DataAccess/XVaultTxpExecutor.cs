/*
 * Runs a received transaction package against one data vault and reports the outcome as a
 * protobuf-serializable result. Execute opens a new database access for the vault, checks the
 * redirect info and saves the package's command, remapping item ids first for trigger-only
 * packages. When the target sequence supports replication, Execute also stores the package in the
 * replication queue, retrying a few times. The save is left open: Execute records the transaction
 * id, the queued item id and whether a commit is allowed, and a later Commit or Rollback call on
 * the same instance acts on that state. Commit then triggers the sequence engine for queued
 * packages, and a failure there is only logged.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;
using log4net;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Carries the outcome of Execute. A new instance reads as a success with no error until its
    /// properties are overwritten.
    /// </summary>
    [ProtoContract]
    public class TxpExecutionResult
    {
        public TxpExecutionResult()
        {
            Success = true;
            ErrorMessage = string.Empty;
            FaultErrorCode = (int) FaultCode.NoError;
        }

        [ProtoMember(1, IsRequired = true)]
        public bool Success { get; set; }

        [ProtoMember(2)]
        public string ErrorMessage { get; set; }

        [ProtoMember(3)]
        public SaveResult SaveResult { get; set; }

        [ProtoMember(4)]
        public DatabaseTransactionInstanceId DatabaseTransactionInstanceId { get; set; }

        /// <summary>
        /// True, when an <see cref="ItemAlreadyChangedException" /> is thrown during TXP execution and the transaction of the execution has be rollbacked.
        /// </summary>
        [ProtoMember(5)]
        public bool TransactionIsAlreadyRollbacked { get; set; }

        /// <summary>
        /// The value is stored as an int rather than the enum. Execute fills it with NoError,
        /// ItemAlreadyChanged, UnknownSaveException, TxpCouldNotBeAddedToReplicationQueue or
        /// UnknownException.
        /// </summary>
        [ProtoMember(6)]
        public int FaultErrorCode { get; set; }
    }

    /// <summary>
    /// Keeps per-execution state in fields, so one Execute call is followed by Commit or Rollback
    /// on the same instance, and those calls act on the state of the latest Execute.
    /// </summary>
    public class XVaultTxpExecutor : IItemCacheTxpExecutor, ITxpExecutor
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof (XVaultTxpExecutor));

        [NotNull]
        private readonly Uri m_DataVaultUri;

        [NotNull]
        private readonly IDataVaultServiceFacadeFactory m_DataVaultFacadeFactory;

        /// <summary>
        /// The client is created only on first access, so it is built only when a package goes
        /// through the local execution service rather than straight to the store manager.
        /// </summary>
        [NotNull]
        private readonly Lazy<ITxpExecutionServiceClient> m_LocalTxpServiceClient;

        /// <summary>
        /// Resolved from the service locator on first use and cached after that.
        /// </summary>
        private ITxpStoreManager m_StoreManager;
        /// <summary>
        /// Replaced by each Execute call. Commit and Rollback use the one from the latest Execute.
        /// </summary>
        private IDataBaseAccess m_DataBaseAccess;
        /// <summary>
        /// Set only when a package was queued. Commit skips the replication trigger when this is
        /// null.
        /// </summary>
        private TxpItemId m_TxpItemId;
        /// <summary>
        /// Becomes true only after a successful save and, where replication applies, successful
        /// queueing. Commit throws while it is false.
        /// </summary>
        private bool m_CanBeCommitted;
        private Guid m_TransactionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="XVaultTxpExecutor"/> class.
        /// </summary>
        public XVaultTxpExecutor([NotNull] Uri dataVaultUri, [NotNull] IDataVaultServiceFacadeFactory dataVaultFacadeFactory, [NotNull] IReplicationFactory replicationFactory)
        {
          if (dataVaultUri == null)
            throw new ArgumentNullException("dataVaultUri");
          if (dataVaultFacadeFactory == null)
            throw new ArgumentNullException("dataVaultFacadeFactory");

          // The lambda captures the factory, so the client for host localhost is created only when
          // it is first needed.
          m_LocalTxpServiceClient = new Lazy<ITxpExecutionServiceClient>(() => replicationFactory.CreateTxpServiceClient("localhost"));
          m_DataVaultUri = dataVaultUri;
          m_DataVaultFacadeFactory = dataVaultFacadeFactory;
          m_CanBeCommitted = false;
          m_TransactionId = Guid.Empty;
        }

        private ITxpExecutionServiceClient LocalTxpClient
        {
            get { return m_LocalTxpServiceClient.Value; }
        }

        private ITxpStoreManager StoreManager
        {
            get { return m_StoreManager ?? (m_StoreManager = ServiceLocator.GetService<ITxpStoreManager>()); }
        }

        public TxpExecutionResult Execute(TransactionPackage txp)
        {
            string error = string.Empty;
            bool success;
            SaveResult result = null;

            bool transactionIsAlreadyRollbacked = false;
            bool transactionIsStarted = false;

            int faultCode = (int) FaultCode.NoError;

            // The outer try turns any exception outside the inner save, including the redirect
            // check and queueing, into a fault code instead of letting it propagate.
            try
            {
                m_DataBaseAccess = new DataBaseAccess(m_DataVaultUri, m_DataVaultFacadeFactory);

                IXVaultRedirectInfoCheck redirectInfoCheck = new XVaultRedirectInfoCheck(m_DataBaseAccess);
                // A failed redirect check throws into the outer catch. The result is
                // UnknownException, with no save attempted and TransactionIsAlreadyRollbacked
                // false.
                if (!redirectInfoCheck.CheckActiveRedirectInfo(txp))
                {
                    throw new InvalidOperationException("Invalid redirect info found for " + txp.SequenceUri + " .");
                }

                SaveCommand saveCommand = txp.SaveCommand;
                ISequenceReplicationSupportCheck supportCheck = new XVaultSequenceReplicationSupportCheck(txp, m_DataBaseAccess);

                bool replicationSupport = supportCheck.IsEnabled;
                // The replicated-item mark is put on the command only for sequences that support
                // replication, and it takes effect in the save below.
                if (replicationSupport)
                {
                    saveCommand.ReplicatedItem = txp.XVaultSequenceItemId;
                }

                try
                {
                    transactionIsStarted = true;
                    // Trigger-only packages are saved against the target vault's own item ids. The
                    // source-to-target map rewrites the command, and then the redirect info for
                    // the cross-vault sequence item is removed.
                    if (txp.TriggerOnly)
                    {
                        IDictionary<Guid, Guid> sourceTargetMap = m_DataBaseAccess.GetSourceItemIdTargetItemIdMap(txp);
                        saveCommand = GetAdaptedSaveCommand(txp, sourceTargetMap);
                        SaveCommandTransformations.IgnoreRedirectInfo(saveCommand, txp.XVaultSequenceItemId);
                    }
                    result = m_DataBaseAccess.Save(saveCommand);
                    success = true;
                }
                catch (Exception e)
                {
                    // Every save exception ends up here. ItemAlreadyChangedException keeps its own
                    // fault code, every other exception becomes UnknownSaveException, and the save
                    // is recorded as already rolled back.
                    if (e is ItemAlreadyChangedException)
                    {
                        faultCode = (int) FaultCode.ItemAlreadyChanged;
                    }
                    else
                    {
                        faultCode = (int) FaultCode.UnknownSaveException;
                    }
                    s_Log.Error(string.Format("Save operation failed for {0} on {1}. Error message: {2}", txp.SequenceUri, m_DataVaultUri, e.Message), e);
                    error = e.Message;

                    success = false;
                    // Every save failure sets this flag, so the branch below logs the automatic
                    // rollback instead of calling Rollback again.
                    transactionIsAlreadyRollbacked = true;
                }

                // the rollback must be done before the execution of the TXP because of the singleton solution
                if (!success)
                {
                    if (transactionIsStarted)
                    {
                        if (!transactionIsAlreadyRollbacked)
                        {
                            m_DataBaseAccess.Rollback();
                            transactionIsAlreadyRollbacked = true;
                        }
                        else
                        {
                            s_Log.DebugFormat("Save operation was automatically rollbacked for '{0}' on '{1}'.", txp.SequenceUri.GetDataVaultUrl(), m_DataVaultUri);
                        }
                    }
                }
                else
                {
                    // A successful save without replication support still allows a commit, but
                    // m_TxpItemId is not set here.
                    if (!replicationSupport)
                    {
                        s_Log.DebugFormat("Destination data vault '{0}' does not support transaction package replication.", txp.SequenceUri.GetDataVaultUrl());
                    }
                    else
                    {
                        // The save result travels inside the queued package, so it has to be set
                        // before queueing.
                        txp.SaveResult = result;

                        TxpItemId txpItemId = new TxpItemId(txp.XVaultSequenceItemId, txp.XVaultSequenceUri, txp.SequenceUri, txp.NetVaultSequenceItemId);

                        s_Log.DebugFormat("Package adding TXP '{0}' to replication queue of '{1}'.", txp.TransactionId, txp.SequenceUri);
                        // After the last retry this throws BrokenReplicationException, which skips
                        // the lines below, so no commit is allowed. If it returns normally, the
                        // string it returns becomes the result's ErrorMessage.
                        error = AddTransactionPackageToQueue(txp, txpItemId);
                        s_Log.DebugFormat("Package added TXP '{0}' to replication queue of '{1}' succeed.", txp.TransactionId, txp.SequenceUri);

                        m_TxpItemId = txpItemId;
                    }
                    // Commit is allowed only once this point is reached.
                    m_TransactionId = txp.TransactionId;
                    m_CanBeCommitted = true;
                }
            }
            catch (Exception e)
            {
                success = false;
                s_Log.Error(string.Format("Failed to execute transaction package on '{0}'. Error message: {1}", m_DataVaultUri, e.Message), e);
                // Queueing failures arrive as BrokenReplicationException. The message of its inner
                // exception, the error from the last attempt, is reported when one is present.
                if (e is BrokenReplicationException)
                {
                    faultCode = (int) FaultCode.TxpCouldNotBeAddedToReplicationQueue;
                    error = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                else
                {
                    faultCode = (int) FaultCode.UnknownException;
                    error = e.Message;
                }
            }

            // TransactionIsAlreadyRollbacked is true only after a failed save.
            // DatabaseTransactionInstanceId is left unset.
            var txpExecutionResult = new TxpExecutionResult
            {
                ErrorMessage = error,
                SaveResult = result,
                Success = success,
                TransactionIsAlreadyRollbacked = transactionIsAlreadyRollbacked,
                FaultErrorCode = faultCode,
            };

            return txpExecutionResult;
        }

        private string AddTransactionPackageToQueue([NotNull] TransactionPackage txp, TxpItemId txpItemId)
        {
            // There are at most three attempts. A success sets the counter to -1 to leave the
            // loop, and each failure decrements it and waits 500 ms. The third failure, which
            // brings the counter to 0, throws instead of waiting. Example: fail, fail, succeed
            // gives two waits and a return on the third try.
            Int16 retryCount = 3;
            string error = string.Empty;

            //info: it is possible that the EF is already disposed, therefore the retry mechanism on client site does not fully work. because of that, we retry here.
            do
            {
                try
                {
                    // Packages from the instrument controller go straight to the store manager.
                    // All others go through the local execution service, and an unsuccessful reply
                    // from it is turned into an exception so that it is retried like any other
                    // failure.
                    if (ReplicationExtensions.ExecutedFromInstrumentController(txp))
                    {
                        // info: store the package directly to remove possibility of receiving exception while indexing in the instrument controller in the constructor of the singleton
                        s_Log.DebugFormat("Saving transaction package: '{0}' directly", txp.TransactionId);
                        StoreManager.SavePackage(txpItemId, txp);
                    }
                    else
                    {
                        // info: we wait until previous packages did not create indexing problems
                        s_Log.DebugFormat("Saving transaction package: '{0}' via TxpExecutionService", txp.TransactionId);
                        var result = LocalTxpClient.SaveTransactionPackage(txpItemId, txp);
                        if (!result.Successful)
                        {
                            throw new ReplicationServiceClientException(result.ErrorMessage);
                        }
                    }

                    retryCount = -1;
                }
                catch (Exception e)
                {
                    s_Log.Warn(string.Format("Package added TXP '{0}' to replication queue of '{1}' failed. Retries left {2} ", txp.TransactionId, txp.SequenceUri, retryCount), e);
                    // error keeps the message of the latest failure. If a later attempt succeeds,
                    // this message is still returned.
                    error = string.Format(ErrorMessages.XVaultTxpExecutor_Execute_Package_added_TXP_0_to_replication_queue_of_1_failed, txp.TransactionId, txp.SequenceUri);

                    retryCount--;

                    // wait 500 ms to give the EF time to recover.
                    if (retryCount == 0)
                    {
                        // The wrapped exception is the one from the last attempt.
                        throw new BrokenReplicationException(error, e);
                    }
                    Thread.Sleep(500);
                }
            } while (retryCount > 0);

            return error;
        }

        /// <summary>
        /// Returns the package's own SaveCommand object, so the id replacements show up both in the
        /// returned command and in txp.SaveCommand.
        /// </summary>
        private static SaveCommand GetAdaptedSaveCommand([NotNull] TransactionPackage transactionPackage, [NotNull] IDictionary<Guid, Guid> itemIdMap)
        {
            if (transactionPackage == null)
                throw new ArgumentNullException("transactionPackage");

            SaveCommandTransformations.ReplaceItemIds(transactionPackage.SaveCommand, itemIdMap);

            return transactionPackage.SaveCommand;
        }

        /// <summary>
        /// Commits this instance.
        /// </summary>
        /// <exception cref="ReplicationServiceException"/>
        public void Commit()
        {
            // Calling Commit without a successful Execute throws InvalidOperationException.
            if (!m_CanBeCommitted)
            {
                throw new InvalidOperationException(string.Format(ErrorMessages.XVaultTxpExecutor_Commit_The_previous_TXP_execution_failed__so_we_cannot_commit_on___0, m_DataVaultUri));
            }

            InternalCommit();
        }

        /// <exception cref="ReplicationServiceException"/>
        private void InternalCommit()
        {
            s_Log.DebugFormat("Commit of TXP [{0}] on {1}.", m_TransactionId, m_DataVaultUri);
            // The save is committed first. A trigger failure afterwards cannot undo it.
            m_DataBaseAccess.CommitSave();
            if (m_TxpItemId == null)
            {
                s_Log.DebugFormat("No replication trigger of TXP [{0}] on {1} required.", m_TransactionId, m_DataVaultUri);
                return;
            }

            TriggerTxpReplication();
        }

        private void TriggerTxpReplication()
        {
            try
            {
                s_Log.DebugFormat("Trigger replication of TXP [{0}] on {1}.", m_TransactionId, m_DataVaultUri);
                // Exceptions are logged and swallowed, so Commit does not fail once the data has
                // been committed.
                StoreManager.TriggerSequenceEngine(m_TxpItemId);
            }
            catch (Exception e)
            {
                s_Log.Error("Error when triggering TXP replication.", e);
            }
        }

        public void Rollback()
        {
            s_Log.DebugFormat("Rollback of TXP [{0}] on {1}.", m_TransactionId, m_DataVaultUri);
            // Rolls back the open save. The check below only decides whether to log that no queued
            // package needs cleanup.
            m_DataBaseAccess.Rollback();
            if (m_TxpItemId == null ||
                Guid.Empty == m_TransactionId)
            {
                s_Log.DebugFormat("No cleanup of TXP [{0}] on {1} required.", m_TransactionId, m_DataVaultUri);
            }
        }
    }
}
