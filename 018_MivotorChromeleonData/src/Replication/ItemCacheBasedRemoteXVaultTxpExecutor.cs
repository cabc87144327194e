/*
 * Executes a save as a transaction package against a remote DataVault when the item was
 * redirected. The constructor requires the original URL from the redirect info. Save packs that
 * URL, both item ids, RedirectedSequenceUrl, the command and the id map into a package. It sends
 * the package through a WCF client for the vault derived from RedirectedSequenceUrl and keeps that
 * client in TxpExecutor for the base class's Commit and Rollback.
 */
using System;
using System.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Server;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal class ItemCacheBasedRemoteXVaultTxpExecutor : ItemCacheBasedTxpExecutorBase
    {
        public ItemCacheBasedRemoteXVaultTxpExecutor(
            [NotNull] IRedirectInfo redirectInfo,
            [NotNull] SaveCommand command,
            [NotNull] ItemIdCopyIdPathMap itemIdCopyIdPathMap,
            bool replicationSupportedOnOriginalDataVault)
            : base(redirectInfo, command, itemIdCopyIdPathMap, replicationSupportedOnOriginalDataVault)
        {
            // Checked here because Save puts the original URL into every package it builds.
            if (RedirectInfo.OriginalUrl == null)
            {
                throw new NoNullAllowedException(Resources.ItemCacheBasedRemoteXVaultTxpExecutor_ItemCacheBasedRemoteXVaultTxpExecutor_Original_URL_of_redirected_sequence_must_be_set_);
            }
        }

        /// <summary>
        ///     Gets or sets <see cref="System.Uri" /> of the redirected sequence.
        /// </summary>
        public Uri RedirectedSequenceUrl { get; set; }

        #region IItemCacheBasedTxpExecutor Implementation

        public override bool UseLocalDataVaulServiceInstance
        {
            get { return false; }
        }

        public override void SetDataVaultServiceInstance(DataVaultService dataVaultService)
        {
            // Nothing to do since we use a remote DataVaultService instance.
        }

        public override SaveResult Save(TransactionProgressSettings progress)
        {
            // Progress is reported at 0 before any work. If Execute throws, progress never reaches
            // 1 and the state is not set to Committed.
            progress.Invoke(0);

            // Create transaction package
            var txPackage = new TransactionPackage
                (
                RedirectInfo.OriginalUrl,
                RedirectInfo.OriginalItemId,
                RedirectInfo.RedirectedItemId,
                RedirectedSequenceUrl,
                Command,
                ItemIdCopyIdPathMap,
                true,
                ReplicationSupportedOnOriginalDataVault);

            // Create executor
            var dataVaultUrl = RedirectedSequenceUrl.GetDataVaultUrl();
            // Must be assigned before Execute, which calls through TxpExecutor. Commit and
            // Rollback also throw while it is null.
            TxpExecutor = new RemoteClientWcfExecutor(dataVaultUrl);

            // Save
            var result = Execute(txPackage);

            // Commit
            progress.State = TransactionCommitState.Committed;

            progress.Invoke(1);

            return result;
        }

        #endregion
    }
}
