/*
 * Registry of legacy data vault entries that can be listed, added to and removed from.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Configuration
{
    public interface ILegacyDataVaultNameRegistry
    {
        IEnumerable<LegacyDataVaultNameRegistryEntry> GetLegacyDataVaults();

        void Add(LegacyDataVaultNameRegistryEntry entry);

        void Remove(LegacyDataVaultNameRegistryEntry entry);
    }
}
