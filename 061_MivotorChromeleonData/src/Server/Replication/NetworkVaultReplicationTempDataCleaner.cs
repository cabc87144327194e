/*
 * Removes replication leftovers for one item. First the temp store data for its XVault item id is
 * cleared through a cleanup client against the local data vault, then the item's entry is dropped
 * from the TxP service cache. Each step catches and logs its own failure as a warning, so the
 * second step runs even if the first fails, and Cleanup does not throw. The database access and
 * the cache are obtained lazily: the database access is either passed in or built from the data
 * vault URL of the redirected item URL.
 */
#region Using Directives

using System;
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;

#endregion

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    public sealed class NetworkVaultReplicationTempDataCleaner
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(NetworkVaultReplicationTempDataCleaner));
        private readonly TxpItemId m_TxpItemId;
        private ITxpServiceCache m_ServiceCache;
        private IDataBaseAccess m_LocalDatabaseAccess;

        private ITxpServiceCache TxpServiceCache
        {
            get
            {
                // Kept after the first lookup; if the locator returns null, it is asked again on
                // the next access.
                return m_ServiceCache ?? (m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>());
            }
        }

        public NetworkVaultReplicationTempDataCleaner(IDataBaseAccess dataAccess, TxpItemId txpItemId)
            : this(txpItemId)
        {
            m_LocalDatabaseAccess = dataAccess;
        }

        /// <summary>
        /// Rejects a null item, an empty XVaultItemId or a null RedirectedItemUrl, because the temp
        /// store cleanup uses the XVault id and the lazy database access is built from the
        /// redirected URL.
        /// </summary>
        public NetworkVaultReplicationTempDataCleaner(TxpItemId txpItemId)
        {
            if (txpItemId == null)
                throw new ArgumentNullException("txpItemId");
            if (txpItemId.XVaultItemId == Guid.Empty)
                throw new ArgumentException("XVaultItemId");
            if (null == txpItemId.RedirectedItemUrl)
                throw new ArgumentException("RedirectedItemUrl");

            m_TxpItemId = txpItemId;
        }

        public void Cleanup()
        {
            CleanupTempStore();
            CleanupTxpServiceCache();
        }

        private void CleanupTxpServiceCache()
        {
            try
            {
                var id = m_TxpItemId.NetVaultItemId;
                // When no network vault item id is recorded, the id is looked up in the local
                // database by the redirected URL.
                if(id == Guid.Empty)
                    id = LocalDatabaseAccess.GetId(m_TxpItemId.RedirectedItemUrl);
                TxpServiceCache.RemoveCachedItemIdItemIdMap(id);
            }
            catch (Exception e)
            {
                s_Log.Warn($"Cleanup of cached item id item id map entry  '{m_TxpItemId.NetVaultItemId}' failed.", e);
            }

        }

        private void CleanupTempStore()
        {
            try
            {
                var cleanupClient = new TempStoreCleanupClient(LocalDatabaseAccess, m_TxpItemId.XVaultItemId);
                s_Log.DebugFormat("Calling Cleanup TempStore on '{0}' of '{1}'.", LocalDatabaseAccess.DataVaultUri, m_TxpItemId.XVaultItemId);
                cleanupClient.Cleanup();
            }
            catch (Exception e)
            {
                s_Log.Warn($"Cleanup of temp raw data folder '{m_TxpItemId.XVaultItemId}' failed.", e);
            }
        }

        private IDataBaseAccess LocalDatabaseAccess
        {
            get
            {
                // Built only when no database access was supplied to the constructor.
                if (m_LocalDatabaseAccess == null)
                {
                    var factory = new DataVaultServiceFacadeFactory();
                    m_LocalDatabaseAccess = new DataBaseAccess(
                        m_TxpItemId.RedirectedItemUrl.GetDataVaultUrl(),
                        factory);
                }

                return m_LocalDatabaseAccess;
            }
        }
    }
}
