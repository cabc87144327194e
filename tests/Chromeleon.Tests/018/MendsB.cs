using System;
using Xunit;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>Cases for mends of issue 65 in 018 (second half).</summary>
    public class MendsBTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        [Fact]
        public void ALockedSequence_IsLockedWhenAnotherClientLoadsItsData()
        {
            Uri url;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                sequence.Locked = true;
                scope.Complete();
                url = sequence.Url;
            }

            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<Sequence>(url);
                GC.KeepAlive(sequence.PreferredChannel); // loads the sequence's data
                Assert.True(sequence.Locked);
            }
        }
    }
}
