using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Cache for Role Data
    /// </summary>
    internal class RoleDataCache : KeyedObjectCache<Guid, RoleData>
    {
        /// <summary>
        /// Maximum number of in-memory role data to store in the cache.
        /// </summary>
        private const int MaxCount = 100;

        #region Construct

        /// <summary>
        /// The cache holds at most MaxCount (100) entries per connection id.
        /// </summary>
        public RoleDataCache(string connectionId)
            : base(connectionId, MaxCount)
        {
        }

        #endregion

        /// <summary>
        /// Entries are keyed by the role's Id, so a role data object with the same Id replaces the
        /// cached one.
        /// </summary>
        protected override Guid GetKeyFromValue(RoleData value)
        {
            return value.Id;
        }
    }
}
