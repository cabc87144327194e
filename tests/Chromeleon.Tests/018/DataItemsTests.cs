#if ITEM_TRANSFER_MAPPERS_IN_BUILD // until 035 (processing methods), 011 (chromatograms), 030 (injection queries) and 033 (procedures) are in the solution: every connection to a data vault builds the transfer mappers of their item types
using System;
using System.Linq;
using Xunit;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>
    /// The data items of 018 in a data vault on PostgreSQL: made, changed and committed in one
    /// item cache, read by another.
    /// </summary>
    public class DataItemsTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        [Fact]
        public void AFolderAndASequenceWithInjections_AreStoredInTheVault()
        {
            Uri sequenceUrl;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var sequence = new Sequence("Run 1", folder);
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                scope.Complete();
                sequenceUrl = sequence.Url;
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.Equal("Samples", sequence.Parent.Name);
                Assert.Equal(new[] { "Blank", "Standard" }, sequence.Injections.Cast<IDataItem>().Select(injection => injection.Name));
            }
        }
    }
}
#endif
