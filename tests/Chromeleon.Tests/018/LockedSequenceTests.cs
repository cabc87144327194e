/*
 * Holds two separate checks. A sequence's Locked flag, written in one cache transaction, is read
 * back through a second cache. ItemComparer orders rows by a property descriptor, and an ascending
 * sort puts null values first. Each test instance gets its own vault, which xUnit disposes through
 * IDisposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace Mivotor.Chromeleon.Data.DataItems.Tests
{
    /// <summary>A sequence's lock flag as stored in the tests' vault.</summary>
    public class LockedSequenceTests : IDisposable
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
            // Writing and reading happen in two separately opened caches, so the read below goes
            // through a new cache rather than the Sequence object created here.
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence("Run 1", new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url)));
                sequence.Locked = true;
                // Complete marks the transaction for commit; the url is kept so the second cache
                // can find the item.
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

    public class ItemComparerTests
    {
        public class Row
        {
            public string Name { get; set; }
        }

        [Fact]
        public void ARowWithoutAValue_SortsBeforeTheOthers()
        {
            // The null Name starts in the middle, so the sort has to move it to the front.
            var rows = new List<Row> { new Row { Name = "b" }, new Row(), new Row { Name = "a" } };
            rows.Sort(new ItemComparer<Row>(TypeDescriptor.GetProperties(typeof(Row))["Name"], ListSortDirection.Ascending));
            Assert.Equal(new[] { null, "a", "b" }, rows.Select(row => row.Name));
        }
    }
}
