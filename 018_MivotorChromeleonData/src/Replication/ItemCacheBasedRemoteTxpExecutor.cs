using System;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Saves a change of a sequence redirected to a network vault: the transaction package goes
    /// to the data vault that keeps the original sequence, which runs it and replicates it on.
    /// </summary>
    /// <seealso cref="ItemCacheBasedTxpExecutorFactory"/>
    internal class ItemCacheBasedRemoteTxpExecutor : ItemCacheBasedTxpExecutorBase
    {
        public ItemCacheBasedRemoteTxpExecutor(
            [NotNull] IRedirectInfo redirectInfo,
            [NotNull] SaveCommand command,
            [NotNull] ItemIdCopyIdPathMap itemIdCopyIdPathMap,
            bool replicationSupportedOnOriginalDataVault)
            : base(redirectInfo, command, itemIdCopyIdPathMap, replicationSupportedOnOriginalDataVault)
        {
        }

        /// <summary>
        ///     Gets or sets <see cref="System.Uri" /> of the original sequence in the network vault.
        /// </summary>
        public Uri OriginalSequenceUrl { get; set; }

        #region IItemCacheBasedTxpExecutor Implementation

        public override bool UseLocalDataVaulServiceInstance
        {
            get { return false; }
        }

        /// <summary>
        /// No local service is used, matching UseLocalDataVaulServiceInstance returning false.
        /// </summary>
        public override void SetDataVaultServiceInstance(DataVaultService dataVaultService)
        {
            // Nothing to do since we use a remote DataVaultService instance.
        }

        /// <summary>
        /// OriginalSequenceUrl must be set before calling; it is where the package reads the data
        /// from and the vault that runs it.
        /// </summary>
        public override SaveResult Save(TransactionProgressSettings progress)
        {
            progress.Invoke(0);

            var txPackage = new TransactionPackage
                (
                OriginalSequenceUrl,
                RedirectInfo.OriginalItemId,
                RedirectInfo.RedirectedItemId,
                RedirectInfo.RedirectUrl,
                Command,
                ItemIdCopyIdPathMap,
                true,
                ReplicationSupportedOnOriginalDataVault);

            TxpExecutor = new RemoteClientWcfExecutor(OriginalSequenceUrl.GetDataVaultUrl());

            var result = Execute(txPackage);

            progress.State = TransactionCommitState.Committed;
            progress.Invoke(1);

            return result;
        }

        #endregion
    }
}
