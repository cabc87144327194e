namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Data.Configuration;


    /// <summary>
    /// Default implementation of <see cref="ILegacyDataVaultNameRegistry" /> interface.
    /// </summary>
    internal class LegacyDataVaultNameRegistry : ILegacyDataVaultNameRegistry
    {
        #region ILegacyDataVaultNameRegistry implementation

        /// <summary>
        /// Gets all registered legacy data vaults.
        /// </summary>
        /// <returns>
        /// An enumerable of registered <see cref="LegacyDataVaultNameRegistryEntry"/> for the
        /// current ItemCache, and those that are for *any* ItemCache.
        /// </returns>
        public IEnumerable<LegacyDataVaultNameRegistryEntry> GetLegacyDataVaults()
        {
            // Always returns a fresh list, so callers can enumerate it without holding the lock
            // and cannot change the registry through it.
            List<LegacyDataVaultNameRegistryEntry> allMatchingEntries = 
                new List<LegacyDataVaultNameRegistryEntry>();

            ItemCache cache = ItemCache.Current;
            // With no current ItemCache the result is empty, even for entries registered for any
            // cache.
            if (cache != null)
            {
                Guid itemCacheId = cache.InstanceId;
                lock (m_Entries)
                {
                    // Guid.Empty marks an entry that applies to every ItemCache. Filtering runs
                    // inside the lock so a concurrent Add or Remove cannot change the list
                    // mid-enumeration.
                    allMatchingEntries.AddRange(m_Entries.Where(i => (i.ItemCacheId == itemCacheId || i.ItemCacheId == Guid.Empty)));
                }
            }

            return allMatchingEntries;
        }

        /// <summary>
        /// Adds the specified entry to the registry.
        /// </summary>
        /// <param name="entry">
        /// The entry to add.
        /// </param>
        public void Add(LegacyDataVaultNameRegistryEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            lock (m_Entries)
            {
                m_Entries.Add(entry);
            }
        }

        /// <summary>
        /// Removes the specified entry from the registry.
        /// </summary>
        /// <param name="entry">
        /// The entry to remove.
        /// </param>
        public void Remove(LegacyDataVaultNameRegistryEntry entry)
        {
            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            lock (m_Entries)
            {
                // Removes only the first matching entry, so an entry added twice must be removed
                // twice.
                m_Entries.Remove(entry);
            }
        }

        #endregion

        #region Fields

        private readonly List<LegacyDataVaultNameRegistryEntry> m_Entries = new List<LegacyDataVaultNameRegistryEntry>();

        #endregion
    }
}
