using System;
using System.Linq;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    public class ItemUrlTests
    {
        [Fact]
        public void ItemUrlSplitsIntoTypedSegmentsByExtension()
        {
            var components = new Uri("chrom://lab/Vault/Runs.2026/Seq%201.seq/3.smp?42").GetItemUriComponents();

            Assert.Equal(
                new[] { "lab:DataSourceHost", "Vault:DataSource", "Runs.2026:SubFolder", "Seq 1:Sequence", "3:Injection" },
                components.Segments.Select(s => s.ToString()));
            Assert.Equal(42, components.TransactionNumber);
            // Injections are named by their relative id; sequences keep versions of their own.
            Assert.True(ItemTypeInfoCollection.Types[ItemTypeId.Injection].IsOrdered);
            Assert.True(ItemTypeInfoCollection.Types[ItemTypeId.Sequence].IsVersioned);
            Assert.Equal(TransactionConstants.CurrentVersionTransactionNumber,
                new Uri("chrom://lab/Vault/Seq.seq").GetItemUriComponents().TransactionNumber);
        }
    }
}
