/*
 * Parses an item URI into named, typed segments and checks item type metadata. The host and the
 * first path segment become the data source host and the data source. A segment whose dot suffix
 * is not a known extension, such as Runs.2026, stays a folder under its full name. Segments ending
 * in .seq or .smp become a sequence and an injection, with the suffix removed and %20 decoded. The
 * query supplies the transaction number; without a query, the current-version constant is used.
 */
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

            Assert.Equal(new[] { "lab", "Vault", "Runs.2026", "Seq 1", "3" }, components.Segments.Select(s => s.Name));
            Assert.Equal(
                new[] { ItemTypeId.DataSourceHost, ItemTypeId.DataSource, ItemTypeId.SubFolder, ItemTypeId.Sequence, ItemTypeId.Injection }.Select(t => (int)t),
                components.Segments.Select(s => (int)s.Type));
            Assert.Equal(42, components.TransactionNumber);
            // Injections are named by their relative id; sequences keep versions of their own.
            Assert.True(ItemTypeInfoCollection.Types[ItemTypeId.Injection].IsOrdered);
            Assert.True(ItemTypeInfoCollection.Types[ItemTypeId.Sequence].IsVersioned);
            Assert.Equal(TransactionConstants.CurrentVersionTransactionNumber,
                new Uri("chrom://lab/Vault/Seq.seq").GetItemUriComponents().TransactionNumber);
        }
    }
}
