/*
 * Runs a transaction package for a redirected XVault sequence against an in-process data vault
 * service. The factory creates it with the sequence URL. The caller must then hand over the local
 * DataVaultService through SetDataVaultServiceInstance, because Save throws if it has not been
 * set. Save builds a TransactionPackage from the redirect information and wraps the service in a
 * facade for the sequence's data vault URL. It then installs an XVaultTxpExecutor as TxpExecutor
 * and runs the package through the base Execute, reporting progress 0 before and 1 after.
 */
using System;
using System.Data;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Server.Replication;
using Mivotor.Chromeleon.Data.Properties;
using JetBrains.Annotations;


namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    /// Creation of <see cref="ItemCacheBasedLocalXVaultTxpExecutor"/> needs complicated decision procedure provided by <see cref="ItemCacheBasedTxpExecutorFactory"/> .
    /// </summary>
    /// <seealso cref="ItemCacheBasedTxpExecutorFactory"/>
    /// <seealso cref="ItemCacheBasedTxpExecutorBase"/>
    internal class ItemCacheBasedLocalXVaultTxpExecutor : ItemCacheBasedTxpExecutorBase
    {
        /// <summary>
        /// Gets or sets the redirect URL of the sequence, which will be modified.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        public Uri RedirectedSequenceUrl { get; set; }

        /// <summary>
        /// Set only through SetDataVaultServiceInstance; Save refuses to run while it is null.
        /// </summary>
        private DataVaultService m_DataVaultService;
        private IReplicationFactory m_ReplicationFactory;

        public ItemCacheBasedLocalXVaultTxpExecutor([NotNull] IRedirectInfo redirectInfo,
                                                    [NotNull] SaveCommand command,
                                                    [NotNull] ItemIdCopyIdPathMap itemIdCopyIdPathMap,
                                                    bool originalDataVaultSupportsReplicationService) :
            base(redirectInfo, command, itemIdCopyIdPathMap, originalDataVaultSupportsReplicationService)
        {
            // The original URL is required because the package built in Save names it as the
            // location of all the data. RedirectInfo is read here after the base constructor has
            // run.
            if (null == RedirectInfo.OriginalUrl)
            {
                throw new NoNullAllowedException(Resources.ItemCacheBasedLocalXVaultTxpExecutor_ItemCacheBasedLocalXVaultTxpExecutor_Original_URL_must_be_set_);
            }
        }

        /// <summary>
        /// Resolved from the ServiceLocator on first use and kept in m_ReplicationFactory for later
        /// calls.
        /// </summary>
        private IReplicationFactory ReplicationFactory
        {
            get
            {
                if (null == m_ReplicationFactory)
                {
                    m_ReplicationFactory = ServiceLocator.GetService<IReplicationFactory>();
                }
                return m_ReplicationFactory;
            }
        }

        #region IItemCacheBasedTxpExecutor implementation

        public override bool UseLocalDataVaulServiceInstance
        {
            get
            {
                //XVault must always be used in-process   
                return true;
            }
        }

        public override void SetDataVaultServiceInstance(DataVaultService dataVaultService)
        {
            m_DataVaultService = dataVaultService;
        }

        public override SaveResult Save(TransactionProgressSettings progress)
        {
            if (null == m_DataVaultService)
            {
                throw new InvalidOperationException(Resources.ItemCacheBasedLocalXVaultTxpExecutor_Save_Local_DataVault_Service_before__Save_);
            }

            // Progress is reported as a fraction: 0 before any work and 1 after Execute returns,
            // with no steps in between from this method.
            progress.Invoke(0d);

            //Setup txp
            var txp = new TransactionPackage(RedirectInfo.OriginalUrl, //Where are all data located
                                             RedirectInfo.OriginalItemId,
                                             RedirectInfo.RedirectedItemId, //Only sequence is redirected
                                             RedirectedSequenceUrl,
                                             Command,
                                             ItemIdCopyIdPathMap,
                                              true, //RedirectedSequenceSupportsReplicationRequest
                                              ReplicationSupportedOnOriginalDataVault);

            // RedirectedSequenceUrl must be set before Save, since the data vault URL is derived
            // from it.
            var dataVaultServiceUrl = RedirectedSequenceUrl.GetDataVaultUrl();

            DataVaultServiceFacade dataVaultServiceFacade = new DataVaultServiceFacade(m_DataVaultService, dataVaultServiceUrl);
            var facadeFactory = new DataVaultServiceFacadeFactory(dataVaultServiceFacade);

            // A new XVaultTxpExecutor is built on every Save, bound to the current service
            // instance and URL.
            TxpExecutor = new XVaultTxpExecutor(dataVaultServiceUrl, facadeFactory, ReplicationFactory);

            SaveResult result = Execute(txp);

            progress.Invoke(1d);

            return result;
        }
        #endregion IItemCacheBasedTxpExecutor implementation
    }
}
