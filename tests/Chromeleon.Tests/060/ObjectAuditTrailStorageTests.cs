/*
 * Stores audit trail entries in a PostgreSQL test vault and reads them back for an item, or for
 * the children of a parent. Each test creates a vault and inserts an identity and a transaction,
 * then the item rows that entries and versions refer to, in that order. An entry can relate to
 * several items, but loading by item returns only that item's relation, in insertion order.
 * Children trails are found through version rows, whose create transaction numbers decide which
 * children count at a given transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    /// <summary>The object audit trail as the item audit trail mapper reads it, on PostgreSQL.</summary>
    public class ObjectAuditTrailStorageTests
    {
        /// <summary>
        /// The schema version passed to every storage call.
        /// </summary>
        private static readonly Version Recent = SchemaVersions.RecentVersion;

        [Fact]
        public void AnItemsTrailComesBackInEntryOrderWithItsOwnRelationOnly()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                // Transaction number 5 matches the TransactionNumber that Entry sets and the
                // update numbers that AddObject writes.
                Guid transaction = AddTransaction(commandManager, 5);
                Guid folder = Guid.NewGuid(), sequence = Guid.NewGuid();
                AddObject(commandManager, folder, transaction);
                AddObject(commandManager, sequence, transaction);
                var storage = new ObjectAuditTrailStorage(commandManager);

                // The first entry relates to both the sequence and its folder. The folder's
                // relation carries the relative path Seq.seq, and the sequence's relation carries
                // an empty path.
                storage.Insert(new[]
                {
                    Entry(transaction, ItemOperation.Inserted, "Created", ItemTypeId.Sequence, Relation(sequence, 0, ""), Relation(folder, 0, "Seq.seq")),
                    Entry(transaction, ItemOperation.Renamed, "Renamed", ItemTypeId.Sequence, Relation(sequence, 1, "")),
                }, Recent);

                IList<SharedAuditTrailTransferData> trail = storage.Load(sequence, Recent);

                Assert.Equal(new[] { "Created", "Renamed" }, trail.Select(entry => entry.Description));
                // Loading by the sequence returns only its own relation, not the folder's relation
                // from the same entry.
                Assert.All(trail, entry => Assert.Equal(sequence, entry.Relations.Single().ItemId));
                // Relation numbers 0 and 1 follow insertion order, which shows the trail comes
                // back in that order.
                Assert.Equal(new[] { 0, 1 }, trail.Select(entry => entry.Relations[0].Number));
                Assert.Equal(ItemOperation.Renamed, trail[1].Operation);
                Assert.Equal(transaction, trail[1].TransactionId);
                Assert.Equal(5L, trail[1].TransactionNumber);
                // The folder's trail holds only the shared Created entry, with the folder's own
                // relative path.
                Assert.Equal("Seq.seq", storage.Load(folder, Recent).Single().Relations[0].RelativePath);
                // An unknown item gives an empty list.
                Assert.Empty(storage.Load(Guid.NewGuid(), Recent));
            }
        }

        [Fact]
        public void ChildrenTrailsAreThoseOfTheChildrenAtTheTransaction()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                Guid transaction = AddTransaction(commandManager, 5);
                Guid parent = Guid.NewGuid(), child = Guid.NewGuid(), laterChild = Guid.NewGuid();
                foreach (Guid id in new[] { parent, child, laterChild })
                    AddObject(commandManager, id, transaction);
                // The child's version is created at transaction number 5 and the later child's at
                // 9.
                AddVersion(commandManager, child, parent, transaction, 5, "Child", 1);
                AddVersion(commandManager, laterChild, parent, transaction, 9, "Later", 2);
                var storage = new ObjectAuditTrailStorage(commandManager);
                storage.Insert(new[]
                {
                    Entry(transaction, ItemOperation.Inserted, "Child created", ItemTypeId.Sequence, Relation(child, 0, "")),
                    Entry(transaction, ItemOperation.Inserted, "Later child created", ItemTypeId.Sequence, Relation(laterChild, 0, "")),
                }, Recent);

                // At 6, the child created at 5 is included and the child created at 9 is not. At
                // 10, both are included.
                IDictionary<Guid, IList<SharedAuditTrailTransferData>> atSix = storage.LoadChildrenAuditTrails(parent, 6, Recent);
                IDictionary<Guid, IList<SharedAuditTrailTransferData>> atTen = storage.LoadChildrenAuditTrails(parent, 10, Recent);

                Assert.Equal(new[] { child }, atSix.Keys);
                Assert.Equal("Child created", atSix[child].Single().Description);
                // The test does not rely on dictionary key order, so both sides are sorted before
                // comparing.
                Assert.Equal(new[] { child, laterChild }.OrderBy(id => id), atTen.Keys.OrderBy(id => id));
            }
        }

        [Fact]
        public void ItemTypesAreNamedAsTheUserSeesThem()
        {
            // This test reads static type metadata only and needs no database.
            Assert.Equal("Instrument Method", ItemTypeCollection.KnownTypes[ItemTypeId.InstrumentMethod].Name);
            Assert.Equal("Instrument Methods", ItemTypeCollection.KnownTypes[ItemTypeId.InstrumentMethod].PluralName);
            Assert.Equal("MS Raw Item", ItemTypeCollection.KnownTypes[ItemTypeId.MSRawItem].Name);
            Assert.Equal("Spectra Libraries", ItemTypeCollection.KnownTypes[ItemTypeId.SpectraLibrary].PluralName);
            Assert.Equal("Folders", ItemTypeCollection.KnownTypes[ItemTypeId.SubFolder].PluralName);
            Assert.Equal("Data Vault", ItemTypeCollection.KnownTypes[ItemTypeId.DataSource].Name);
            Assert.True(ItemTypeCollection.KnownTypes[ItemTypeId.Injection].IsOrdered);
            Assert.False(ItemTypeCollection.KnownTypes[ItemTypeId.Sequence].IsOrdered);
        }

        /// <summary>
        /// Every entry gets transaction number 5. The given relations are added to the entry's
        /// existing list in the order given.
        /// </summary>
        private static SharedAuditTrailTransferData Entry(Guid transaction, ItemOperation operation, string description, ItemTypeId type,
            params AuditTrailRelationTransferData[] relations)
        {
            var entry = new SharedAuditTrailTransferData
            {
                Operation = operation,
                Description = description,
                ItemType = type,
                TransactionId = transaction,
                TransactionNumber = 5,
            };
            foreach (AuditTrailRelationTransferData relation in relations)
                entry.Relations.Add(relation);
            return entry;
        }

        private static AuditTrailRelationTransferData Relation(Guid item, int number, string path)
        {
            return new AuditTrailRelationTransferData { ItemId = item, Number = number, RelativePath = path };
        }

        /// <summary>
        /// The identity row is inserted first so that the transaction's user column can refer to
        /// it. Returns the new transaction's id.
        /// </summary>
        private static Guid AddTransaction(CommandManager commandManager, long number)
        {
            Guid user = Guid.NewGuid(), transaction = Guid.NewGuid();
            // Insert takes the target table from the columns given, so each dictionary here holds
            // columns of one table.
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.IdentityTypeColumn, (int)IdentityType.User },
                { DatabaseSchema.IdentityIdColumn, user },
                { DatabaseSchema.IdentityNameColumn, "Operator" }
            });
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.TransactionIdColumn, transaction },
                { DatabaseSchema.TransactionNumberColumn, number },
                { DatabaseSchema.TransactionDataSourceNameColumn, "PgVault" },
                { DatabaseSchema.TransactionStartTimeColumn, DateTime.UtcNow },
                { DatabaseSchema.TransactionStartTimeLocalColumn, DateTime.Now },
                { DatabaseSchema.TransactionDurationColumn, 0.5 },
                { DatabaseSchema.TransactionUserIdColumn, user },
                { DatabaseSchema.TransactionClientComputerColumn, "localhost" },
                { DatabaseSchema.TransactionCommentColumn, string.Empty }
            });
            return transaction;
        }

        /// <summary>
        /// An item row created and last updated by the given transaction, with both update numbers
        /// fixed at 5.
        /// </summary>
        private static void AddObject(CommandManager commandManager, Guid id, Guid transaction)
        {
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.ItemIdColumn, id },
                { DatabaseSchema.ItemCreateTransactionIdColumn, transaction },
                { DatabaseSchema.ItemLastUpdateTransactionIdColumn, transaction },
                { DatabaseSchema.ItemLastUpdateTransactionNumberColumn, 5L },
                { DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn, 5L }
            });
        }

        /// <summary>
        /// A sequence version under the given parent, created at the given transaction number and
        /// never invalidated, since its invalidate number is long.MaxValue. The unique name is the
        /// name in upper case.
        /// </summary>
        private static void AddVersion(CommandManager commandManager, Guid item, Guid parent, Guid transaction, long created, string name, int relativeId)
        {
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.VersionIdColumn, Guid.NewGuid() },
                { DatabaseSchema.VersionItemIdColumn, item },
                { DatabaseSchema.VersionTypeVersionColumn, string.Empty },
                { DatabaseSchema.VersionCreateTransactionNumberColumn, created },
                { DatabaseSchema.VersionInvalidateTransactionNumberColumn, long.MaxValue },
                { DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, created },
                { DatabaseSchema.VersionCreateTransactionIdColumn, transaction },
                { DatabaseSchema.VersionInvalidateTransactionIdColumn, transaction },
                { DatabaseSchema.VersionCommentColumn, string.Empty },
                { DatabaseSchema.VersionNameColumn, name },
                { DatabaseSchema.VersionUniqueNameColumn, name.ToUpperInvariant() },
                { DatabaseSchema.VersionTypeColumn, (int)ItemTypeId.Sequence },
                { DatabaseSchema.VersionParentIdColumn, parent },
                { DatabaseSchema.VersionRelativeIdColumn, relativeId },
                { DatabaseSchema.VersionCopiedIdColumn, Guid.NewGuid() },
                { DatabaseSchema.VersionParentRelationTypeColumn, 100 }
            });
        }
    }
}
