/*
 * Removes what one replicated sequence item left behind on one data vault, in three independent
 * steps. First it asks a local raw file client to delete temp raw data, then it drops the item's
 * entry from the service cache's item id map, then it deletes replication transaction records
 * inside a database transaction. Each step catches its own failure and logs it as a warning, so
 * one failing step does not stop the next. The data access field is set to null when the last step
 * ends, so an instance does its work through it only once.
 */
using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using JetBrains.Annotations;
using log4net;
using ILog = log4net.ILog;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    public sealed class TempStoreCleanupClient
    {
        private readonly Guid m_XVaultSequenceItemId;
        private static readonly ILog s_Log = LogManager.GetLogger(typeof (TempStoreCleanupClient));

        private IDataBaseAccess m_DataAccess;
        private ITxpServiceCache m_ServiceCache;

        /// <summary>
        /// Builds a DataBaseAccess for the vault URL derived from the given URI, so callers need
        /// only the URI and the item id.
        /// </summary>
        public static TempStoreCleanupClient Create(Uri dataVaultToCleanUpUri, Guid xVaultItemId)
        {
            var fact = new DataVaultServiceFacadeFactory();
            var localDataAccess = new DataBaseAccess(dataVaultToCleanUpUri.GetDataVaultUrl(), fact);
            return new TempStoreCleanupClient(localDataAccess, xVaultItemId);
        }

        /// <summary>
        /// Lets a data access be passed in directly instead of being built from a URI.
        /// </summary>
        internal TempStoreCleanupClient(IDataBaseAccess localDatabaseAccess, Guid xVaultSequenceItemId)
        {
            m_DataAccess = localDatabaseAccess;
            m_XVaultSequenceItemId = xVaultSequenceItemId;
        }

        public void Cleanup()
        {
            try
            {
                var client = new LocalRawFileClient(m_DataAccess);
                s_Log.DebugFormat("Calling Local RawFileClient to remove temp data on '{0}' of '{1}'.", m_DataAccess.DataVaultUri, m_XVaultSequenceItemId);
                client.RemoveTempData(m_DataAccess.DataVaultUri.ItemName(), m_XVaultSequenceItemId);
            } catch (Exception e)
            {
                s_Log.Warn(string.Format("Cleanup of temp raw data folder '{0}' on '{1}' failed.", m_XVaultSequenceItemId, m_DataAccess.DataVaultUri), e);
            }

            try
            {
                TxpServiceCache.RemoveCachedItemIdItemIdMap(m_XVaultSequenceItemId);
            } catch (Exception ex)
            {
                s_Log.Warn(string.Format("Cleanup of cached item id item id map entry  '{0}' on '{1}' failed.", m_XVaultSequenceItemId, m_DataAccess.DataVaultUri), ex);
            }

            try
            {
                try
                {
                    s_Log.DebugFormat("Calling cleanup of replication transactions '{0}' of '{1}'.", m_DataAccess.DataVaultUri, m_XVaultSequenceItemId);
                    // Runs the delete inside begin and commit so that, on failure, the rollback
                    // below discards partial deletes.
                    m_DataAccess.BeginTransaction();
                    m_DataAccess.CleanupReplicationTransactions(m_XVaultSequenceItemId);
                    m_DataAccess.Commit();
                } catch (Exception e)
                {
                    if (m_DataAccess != null)
                    {
                        m_DataAccess.Rollback();
                        // Nulling here and again in finally means the field is cleared on both the
                        // success path and the failure path.
                        m_DataAccess = null;
                    }
                    s_Log.Warn(string.Format("Cleanup of replication transaction records  '{0}' failed.", m_XVaultSequenceItemId), e);
                }
            } finally
            {
                m_DataAccess = null;
            }
        }

        private ITxpServiceCache TxpServiceCache
        {
            get
            {
                // The cache is looked up through ServiceLocator on first use and then reused.
                return m_ServiceCache ?? (m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>());
            }
        }
    }
}
