using System;
using Brimerel.Chromeleon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The adapter's client of the raw file server that keeps the vault's signal, spectra and
    /// audit trail files.
    /// </summary>
    internal partial class DbConnectionAdapter
    {
        /// <summary>
        /// The client of the vault's raw file server, made on first use for the vault as its
        /// database describes it (name, id, raw data folder and schema version).
        /// </summary>
        public IRawFileClient RawFileServerClient
        {
            get
            {
                if (m_RawFileServerClientManager == null)
                {
                    var datasource = new DatasourceDiscoveryInformation(DataSourceInfo.Name, DataSourceInfo.Id,
                        Chromeleon7Settings.FileRootPath, PresentSchemaVersion);
                    m_RawFileServerClientManager = new RawFileServerClientManager(m_DataVaultLoadBalancer, ServerVersion,
                        new InstallDatasourceCommand(datasource), GetHintFromCacheOptions());
                }
                return m_RawFileServerClientManager.Client;
            }
        }

        /// <summary>
        /// The raw file transactions a save of a cache transaction left open on the raw file
        /// server (new and appended raw files, deleted raw files, temporary raw data), by the cache
        /// transaction's id: committed or rolled back with it.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.HashSet<Guid>> m_OpenRawFileTransactions =
            new System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.HashSet<Guid>>();

        /// <summary>Notes raw file transactions to finish with the cache transaction.</summary>
        internal void NoteRawFileTransactions(Guid cacheTransactionId, System.Collections.Generic.IEnumerable<Guid> fileTransactionIds)
        {
            lock (m_OpenRawFileTransactions)
            {
                System.Collections.Generic.HashSet<Guid> open;
                if (!m_OpenRawFileTransactions.TryGetValue(cacheTransactionId, out open))
                {
                    open = new System.Collections.Generic.HashSet<Guid>();
                    m_OpenRawFileTransactions.Add(cacheTransactionId, open);
                }
                foreach (Guid id in fileTransactionIds)
                {
                    if (id != Guid.Empty)
                    {
                        open.Add(id);
                    }
                }
            }
        }

        /// <summary>The raw file transactions noted for the cache transaction, forgotten here.</summary>
        private System.Collections.Generic.IEnumerable<Guid> TakeRawFileTransactions(Guid cacheTransactionId)
        {
            lock (m_OpenRawFileTransactions)
            {
                System.Collections.Generic.HashSet<Guid> open;
                if (!m_OpenRawFileTransactions.TryGetValue(cacheTransactionId, out open))
                {
                    return new Guid[0];
                }
                m_OpenRawFileTransactions.Remove(cacheTransactionId);
                return open;
            }
        }

        /// <summary>Commits the raw file transactions the saves of the cache transaction left open.</summary>
        internal void CommitRawFileTransactionsOf(Guid cacheTransactionId)
        {
            foreach (Guid fileTransactionId in TakeRawFileTransactions(cacheTransactionId))
            {
                CommitRawFiles(fileTransactionId);
            }
        }

        /// <summary>Rolls back the raw file transactions the saves of the cache transaction left open.</summary>
        internal void RollbackRawFileTransactionsOf(Guid cacheTransactionId)
        {
            foreach (Guid fileTransactionId in TakeRawFileTransactions(cacheTransactionId))
            {
                RollbackRawFiles(fileTransactionId);
            }
        }

        /// <summary>
        /// The data layer version of the vault's server as discovery reports it; this
        /// application's own where discovery knows no other (a vault of this process, a unit test).
        /// </summary>
        public Version ServerVersion
        {
            get
            {
                if (m_RawFileServerClientManager != null)
                {
                    return m_RawFileServerClientManager.ServerVersion;
                }

                DataVaultDiscoveryData discoveryData = Cache.IsUnitTestInternal ? null : DiscoveryClient.GetDataVaultData(DataSourceInfo.Id);
                return discoveryData != null && discoveryData.DataLayerVersion != null
                    ? discoveryData.DataLayerVersion
                    : ProductInfo.DataLayerVersion;
            }
        }

        /// <summary>
        /// Whether the server reads files within their file transaction; servers from 7.1 SR0 on
        /// do.
        /// </summary>
        public bool ServerSupportsSafeReads
        {
            get { return ServerVersion >= SchemaVersions.Version71SR0; }
        }

        /// <summary>
        /// Opens the connection to the raw file server and installs the vault there, so that an
        /// unreachable server fails before any work is done.
        /// </summary>
        public void TestFileServerConnection()
        {
            using (new RawFileOperationScope())
            {
                RawFileServerClient.ForceOpenAndInstall();
            }
        }

        /// <summary>Closes the raw file server client; the next use makes a new one.</summary>
        private void DisconnectRawFileServer()
        {
            if (m_RawFileServerClientManager != null)
            {
                m_RawFileServerClientManager.Dispose();
                m_RawFileServerClientManager = null;
            }
        }
    }
}
