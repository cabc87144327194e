/*
 * Process-wide singleton that hands out one ConnectionMetadata per connection key. The metadata is
 * built on the first request and reused afterwards, so repeated connections to the same database
 * and schema do not reread it. Lookups, creation and removal all run under one lock on the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// This class caches metadata for connection strings to prevent duplicate queries.
    /// </summary>
    internal class ConnectionMetadataCache
    {
        private static readonly ConnectionMetadataCache s_Instance = new ConnectionMetadataCache();

        private readonly Dictionary<string, ConnectionMetadata> m_MetadataDictionary
            = new Dictionary<string, ConnectionMetadata>();

        #region constructors

        private ConnectionMetadataCache()
        {
        }

        #endregion

        #region public

        public ConnectionMetadata GetOrCreateMetadata(ConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

            ConnectionMetadata metadata;
            lock (SyncRoot)
            {
                string connectionString = GetConnectionKey(connectionManager);
                // The metadata is built while the lock is held, so other callers wait rather than
                // build a second copy. If construction throws, nothing is added and the next call
                // tries again.
                if (!MetadataDictionary.TryGetValue(connectionString, out metadata))
                {
                    metadata = new ConnectionMetadata(connectionManager);
                    MetadataDictionary.Add(connectionString, metadata);
                }
            }

            return metadata;
        }

        public void RemoveMetadata(ConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager");

            lock (SyncRoot)
            {
                string connectionString = GetConnectionKey(connectionManager);
                // Removing an absent key does nothing; the next GetOrCreateMetadata for this key
                // builds fresh metadata.
                MetadataDictionary.Remove(connectionString);
            }
        }

        #endregion

        #region properties

        public static ConnectionMetadataCache Instance
        {
            get
            {
                return s_Instance;
            }
        }

        #endregion

        #region helpers

        private static string GetConnectionKey(ConnectionManager connectionManager)
        {
            // Example: safe connection string S and schema name dbo give the key "S##dbo", so
            // managers with the same string but different schemas get separate entries.
            return connectionManager.GetSafeConnectionString() + "##" + connectionManager.SchemaName;
        }

        private IDictionary<string, ConnectionMetadata> MetadataDictionary
        {
            get { return m_MetadataDictionary; }
        }

        private object SyncRoot
        {
            get { return m_MetadataDictionary; }
        }

        #endregion
    }
}
