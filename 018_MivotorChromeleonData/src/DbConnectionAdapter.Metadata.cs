using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    internal partial class DbConnectionAdapter
    {
        /// <summary>
        /// Metadata of the adapter's database connection, built once per connection and shared
        /// through the metadata cache.
        /// </summary>
        public ConnectionMetadata Metadata
        {
            get
            {
                return m_ConnectionMetadata ??
                    (m_ConnectionMetadata = ConnectionMetadataCache.Instance.GetOrCreateMetadata(m_ConnectionManager));
            }
        }
    }
}
