/*
 * Shares the constructor checks, result handling and commit steps of executors that run a save as
 * a transaction package. The redirect info, command, id map and replication flag are fixed at
 * construction. A derived Save assigns TxpExecutor and calls Execute, which turns a failed result
 * into an exception. Commit and Rollback then forward to that same TxpExecutor, and they throw
 * InvalidOperationException if it was never set.
 */
using System;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Common functionality for transaction package executors supporting replication.
    /// </summary>
    internal abstract class ItemCacheBasedTxpExecutorBase : IItemCacheBasedTxpExecutor
    {
        #region Protected Fields

        protected readonly IRedirectInfo RedirectInfo;
        protected readonly SaveCommand Command;
        protected readonly ItemIdCopyIdPathMap ItemIdCopyIdPathMap;
        protected readonly bool ReplicationSupportedOnOriginalDataVault;
        /// <summary>
        /// Left null by the constructor; a derived Save assigns it before calling Execute, and
        /// Commit and Rollback check it for null.
        /// </summary>
        protected IItemCacheTxpExecutor TxpExecutor;

        #endregion

        #region Private Fields

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(ItemCacheBasedTxpExecutorBase));

        #endregion

        #region Constructors

        protected ItemCacheBasedTxpExecutorBase
            (
            [NotNull] IRedirectInfo redirectInfo,
            [NotNull] SaveCommand command,
            [NotNull] ItemIdCopyIdPathMap itemIdCopyIdPathMap,
            bool replicationSupportedOnOriginalDataVault
            )
        {
            if (redirectInfo == null)
            {
                throw new ArgumentNullException("redirectInfo");
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            if (itemIdCopyIdPathMap == null)
            {
                throw new ArgumentNullException("itemIdCopyIdPathMap");
            }

            RedirectInfo = redirectInfo;
            Command = command;
            ItemIdCopyIdPathMap = itemIdCopyIdPathMap;
            ReplicationSupportedOnOriginalDataVault = replicationSupportedOnOriginalDataVault;
        }

        /// <summary>
        /// Runs the package through TxpExecutor and returns its SaveResult. A failed result becomes
        /// an exception chosen by fault code: 3 raises ItemAlreadyChangedException, 4 raises
        /// BrokenReplicationException, and any other code raises
        /// ExecuteTransactionPackageException. A successful result with no SaveResult returns null
        /// after a warning is logged.
        /// </summary>
        protected SaveResult Execute(TransactionPackage txp)
        {
            SaveResult saveResult = null;
            var result = TxpExecutor.Execute(txp);
            if (result != null)
            {
                saveResult = result.SaveResult;
            }

            if (!result.Success)
            {
                if (result.FaultErrorCode == 3)
                {
                    throw new ItemAlreadyChangedException(result.ErrorMessage);
                }

                if (result.FaultErrorCode == 4)
                {
                    throw new BrokenReplicationException(result.ErrorMessage);
                }

                // The transaction id is argument 1 but appears first, giving "Execution of txp [T]
                // failed. Error message : M" for id T and message M.
                throw new ExecuteTransactionPackageException(
                    string.Format("Execution of txp [{1}] failed. Error message : {0}", result.ErrorMessage, txp.TransactionId));
            }

            if (saveResult == null)
            {
                s_Log.WarnFormat("[{0}] - There is no SaveResult.", txp.TransactionId);
            }

            return saveResult;
        }

        #endregion

        #region IItemCacheBasedTxpExecutor Implementation

        public abstract bool UseLocalDataVaulServiceInstance { get; }

        public abstract void SetDataVaultServiceInstance(DataVaultService dataVaultService);

        public abstract SaveResult Save(TransactionProgressSettings progress);

        public virtual void Commit()
        {
            if (TxpExecutor == null)
            {
                throw new InvalidOperationException("Execute needs to be called first.");
            }

            TxpExecutor.Commit();
        }

        /// <summary>
        /// Has the same precondition as Commit and forwards the rollback to the executor that ran
        /// the package.
        /// </summary>
        public virtual void Rollback()
        {
            if (TxpExecutor == null)
            {
                throw new InvalidOperationException("Execute needs to be called first.");
            }

            TxpExecutor.Rollback();
        }

        #endregion
    }
}
