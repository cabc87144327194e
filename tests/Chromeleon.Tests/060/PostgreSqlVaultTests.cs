/*
 * Runs the data vault's storage layer against a local PostgreSQL database. The tests cover schema
 * creation, insert, select, update and delete through a storage, case-insensitive name matching,
 * table locks across two connections, classification of constraint errors, and switching the
 * database in a connection string. Each test opens a PostgreSqlVault in a using block and gets a
 * command manager from Create, or a second one from Connect. The AddTransaction, AddObject and
 * AddVersion helpers insert rows in dependency order: identity, transaction, item, then version.
 * The last tests check that a multi-table Insert writes master rows first and that an empty child
 * order writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    /// <summary>The data vault on this machine's PostgreSQL (see PostgreSqlVault).</summary>
    public class PostgreSqlVaultTests
    {
        /// <summary>
        /// The schema version passed to every storage call.
        /// </summary>
        private static readonly Version Recent = SchemaVersions.RecentVersion;

        [Fact]
        public void NewVaultSchemaIsCreatedOnPostgreSql()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();

                Schema present = commandManager.PresentDatabaseSchema;
                // Every table in the reference schema must exist. The table name is the assertion
                // message, so a failure names the missing table.
                foreach (DataTable table in DatabaseSchema.ReferenceSchema.DataSet.Tables)
                    Assert.True(present.ContainsTable(table.TableName), table.TableName);
                Assert.True(present.ContainsUniqueIndex("CJ_VERSION", "IX_VERSION_NAME_TYPE_PARENT"));
                Assert.True(present.ContainsNonUniqueIndex("CT_TRANSACTION", "IX_TRANSACTION_NO"));
                // The object type table must hold one row for each row of the in-memory item type
                // table.
                Assert.Equal(DatabaseSchema.ItemTypeTable.Rows.Count,
                    commandManager.SelectScalar<int>("SELECT COUNT(*) FROM CD_OBJECTTYPE"));
            }
        }

        [Fact]
        public void RowsAreWrittenSelectedUpdatedAndDeletedThroughAStorage()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                // The replication row inserted below refers to this transaction.
                Guid transaction = AddTransaction(commandManager);
                Guid item = Guid.NewGuid();
                var storage = new ReplicationTransactionStorage(commandManager);

                // Inserted with deferred set to true. The next lines look the row up by
                // transaction and by item.
                storage.Insert(item, transaction, true, Recent);
                Assert.True(storage.TransactionExists(transaction, Recent));
                Assert.Equal(transaction, storage.GetLastTransaction(item, Recent));
                Assert.True(storage.GetTransactions(item, Recent).Single().Deferred);

                // Only the deferred flag changes: the row stays and now reads back as false.
                storage.UpdateTransaction(transaction, false, Recent);
                Assert.False(storage.GetTransactions(item, Recent).Single().Deferred);

                // Once the rows are deleted by item, the storage no longer reports the transaction
                // as existing.
                storage.DeleteTransactions(item, Recent);
                Assert.False(storage.TransactionExists(transaction, Recent));
            }
        }

        [Fact]
        public void NamesCompareWithoutRegardToCaseAndFlagsAreNumbers()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                new ReplicationTransactionStorage(commandManager).Insert(Guid.NewGuid(), AddTransaction(commandManager), true, Recent);

                // The stored name is Operator, yet filtering by OPERATOR still counts one row, so
                // the comparison ignores case.
                var byName = new Dictionary<DataColumn, object> { { DatabaseSchema.IdentityNameColumn, "OPERATOR" } };
                Assert.Equal(1, commandManager.SelectScalar<int>(byName, "count(1)"));
                // As the mappers test flags.
                Assert.Equal(1, commandManager.SelectScalar<int>("SELECT COUNT(*) FROM CR_REPLICATION_TRANSACTION WHERE DEFERRED <> 0"));
            }
        }

        [Fact]
        public void ExclusiveTableLockMakesASecondConnectionWait()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager first = vault.Create();
                // A second command manager on the same vault, used as the competing connection.
                CommandManager second = vault.Connect();
                // The exclusive lock is taken inside the first connection's transaction and is
                // held until that transaction commits.
                first.ConnectionManager.BeginTransaction();
                new WriteLock(first, null, GlobalWriteLockOptions.Exclusive).Acquire();
                second.ConnectionManager.BeginTransaction();

                // This runs on another task because the second Acquire blocks while the first
                // connection holds the lock.
                Task waiting = Task.Run(() => new WriteLock(second, null, GlobalWriteLockOptions.Exclusive).Acquire());

                // If the task has not finished after one second, the second Acquire is waiting.
                // After the first commit, it must finish within ten seconds.
                Assert.False(waiting.Wait(TimeSpan.FromSeconds(1)));
                first.ConnectionManager.Commit();
                Assert.True(waiting.Wait(TimeSpan.FromSeconds(10)));
                second.ConnectionManager.Commit();
            }
        }

        [Fact]
        public void DuplicateKeyComesBackAsDuplicateItemKeyError()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                Guid transaction = AddTransaction(commandManager);
                Guid parent = Guid.NewGuid(), first = Guid.NewGuid(), second = Guid.NewGuid();
                foreach (Guid id in new[] { parent, first, second })
                    AddObject(commandManager, id, transaction);
                // Both siblings get the same name and type under one parent. The second has the
                // siblings transaction number -1, where the first has 5.
                AddVersion(commandManager, first, parent, transaction, 5, 1);
                AddVersion(commandManager, second, parent, transaction, -1, 2);

                var infoTools = new ItemInfoTools(commandManager);
                var storage = new CommonItemStorage(commandManager, new GeneralStorages(infoTools,
                    new ItemLinkStorage(commandManager), new FieldStorage(commandManager), new CustomValueStorage(commandManager),
                    new ObjectAuditTrailStorage(commandManager), new ItemOrderStorage(commandManager, infoTools)));

                // Both siblings would have the same name in transaction 5.
                Assert.Throws<DuplicateItemKeyException>(() => storage.ReplaceTemporarySiblingsTransaction(parent, -1, 5));
            }
        }

        [Fact]
        public void AnotherConstraintErrorIsNoDuplicateKey()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                var storage = new ReplicationTransactionStorage(commandManager);
                // A helper picked for this connection's provider, used to classify the caught
                // exception.
                DataVaultExceptionHelper helper = DataVaultExceptionHelper.CreateExceptionHelper(commandManager.ConnectionManager);

                // No such transaction: the foreign key is violated.
                Exception error = Record.Exception(() => storage.Insert(Guid.NewGuid(), Guid.NewGuid(), false, Recent));

                // A foreign key violation counts as a database error but not as a duplicate key,
                // so the helper tells the two kinds of constraint apart.
                Assert.True(helper.IsDatabaseError(error));
                Assert.False(helper.IsDuplicateKey(error));
            }
        }

        [Fact]
        public void ConnectionStringNamesAnotherDatabase()
        {
            using (var vault = new PostgreSqlVault())
            {
                // A connection manager built directly from the vault's connection string and
                // schema name, separate from the vault's command managers.
                using (var connectionManager = new ConnectionManager("Npgsql", vault.ConnectionString, "PgVault", false, vault.SchemaName))
                {
                    // Changing the database name before Open sends the connection to postgres
                    // instead of the vault's own database.
                    connectionManager.ModifyConnectionString("postgres");
                    connectionManager.Open();

                    Assert.Equal("postgres", connectionManager.Database);
                }
            }
        }

        /// <summary>
        /// Inserts a user identity and then a transaction with number 5 that refers to it, and
        /// returns the transaction id.
        /// </summary>
        private static Guid AddTransaction(CommandManager commandManager)
        {
            Guid user = Guid.NewGuid(), transaction = Guid.NewGuid();
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.IdentityTypeColumn, (int)IdentityType.User },
                { DatabaseSchema.IdentityIdColumn, user },
                { DatabaseSchema.IdentityNameColumn, "Operator" }
            });
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.TransactionIdColumn, transaction },
                { DatabaseSchema.TransactionNumberColumn, 5L },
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
        /// set to 5.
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
        /// Every version made here is a sequence named Sequence, created at 5 and never
        /// invalidated. Only the siblings transaction number and the relative id vary between calls
        /// under one parent.
        /// </summary>
        private static void AddVersion(CommandManager commandManager, Guid item, Guid parent, Guid transaction, long siblingsTransaction, int relativeId)
        {
            commandManager.Insert(new Dictionary<DataColumn, object>
            {
                { DatabaseSchema.VersionIdColumn, Guid.NewGuid() },
                { DatabaseSchema.VersionItemIdColumn, item },
                { DatabaseSchema.VersionTypeVersionColumn, string.Empty },
                { DatabaseSchema.VersionCreateTransactionNumberColumn, 5L },
                { DatabaseSchema.VersionInvalidateTransactionNumberColumn, long.MaxValue },
                { DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, siblingsTransaction },
                { DatabaseSchema.VersionCreateTransactionIdColumn, transaction },
                { DatabaseSchema.VersionInvalidateTransactionIdColumn, transaction },
                { DatabaseSchema.VersionCommentColumn, string.Empty },
                { DatabaseSchema.VersionNameColumn, "Sequence" },
                { DatabaseSchema.VersionUniqueNameColumn, "SEQUENCE" },
                { DatabaseSchema.VersionTypeColumn, (int)ItemTypeId.Sequence },
                { DatabaseSchema.VersionParentIdColumn, parent },
                { DatabaseSchema.VersionRelativeIdColumn, relativeId },
                { DatabaseSchema.VersionCopiedIdColumn, Guid.NewGuid() },
                { DatabaseSchema.VersionParentRelationTypeColumn, 0 }
            });
        }

        [Fact]
        public void RowsOfAChainOfTablesAreInsertedMasterFirst()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                // One dictionary holds columns of three tables. Insert has to split them and write
                // the identity, the transaction and then the replication row, so each row's
                // references exist when it is written.
                Guid user = Guid.NewGuid(), transaction = Guid.NewGuid();

                // Given child-first: replication transaction -> transaction -> identity.
                commandManager.Insert(new Dictionary<DataColumn, object>
                {
                    { DatabaseSchema.ReplicationTransactionIdColumn, transaction },
                    { DatabaseSchema.ReplicationSourceItemIdColumn, Guid.NewGuid() },
                    { DatabaseSchema.ReplicationOrderNoColumn, 1 },
                    { DatabaseSchema.ReplicationDeferredColumn, false },
                    { DatabaseSchema.TransactionIdColumn, transaction },
                    { DatabaseSchema.TransactionNumberColumn, 5L },
                    { DatabaseSchema.TransactionDataSourceNameColumn, "PgVault" },
                    { DatabaseSchema.TransactionStartTimeColumn, DateTime.UtcNow },
                    { DatabaseSchema.TransactionStartTimeLocalColumn, DateTime.Now },
                    { DatabaseSchema.TransactionDurationColumn, 0.5 },
                    { DatabaseSchema.TransactionUserIdColumn, user },
                    { DatabaseSchema.TransactionClientComputerColumn, "localhost" },
                    { DatabaseSchema.TransactionCommentColumn, string.Empty },
                    { DatabaseSchema.IdentityTypeColumn, (int)IdentityType.User },
                    { DatabaseSchema.IdentityIdColumn, user },
                    { DatabaseSchema.IdentityNameColumn, "Operator" }
                });

                // A single replication row shows that all three parts of the insert succeeded.
                Assert.Equal(1, commandManager.SelectScalar<int>("SELECT COUNT(*) FROM CR_REPLICATION_TRANSACTION"));
            }
        }

        [Fact]
        public void AnEmptyChildOrderOfAVersionedParentIsAppendedOnPostgreSql()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                Guid transaction = AddTransaction(commandManager), folder = Guid.NewGuid(), sequence = Guid.NewGuid();
                AddObject(commandManager, folder, transaction);
                AddObject(commandManager, sequence, transaction);
                // The sequence is versioned under the folder at transaction 5, and the save below
                // runs as transaction 6.
                commandManager.Insert(new Dictionary<DataColumn, object>
                {
                    { DatabaseSchema.VersionIdColumn, Guid.NewGuid() },
                    { DatabaseSchema.VersionItemIdColumn, sequence },
                    { DatabaseSchema.VersionTypeVersionColumn, string.Empty },
                    { DatabaseSchema.VersionCreateTransactionNumberColumn, 5L },
                    { DatabaseSchema.VersionInvalidateTransactionNumberColumn, long.MaxValue },
                    { DatabaseSchema.VersionLastSiblingsTransactionNumberColumn, 5L },
                    { DatabaseSchema.VersionCreateTransactionIdColumn, transaction },
                    { DatabaseSchema.VersionInvalidateTransactionIdColumn, transaction },
                    { DatabaseSchema.VersionCommentColumn, string.Empty },
                    { DatabaseSchema.VersionNameColumn, "Seq" },
                    { DatabaseSchema.VersionUniqueNameColumn, "SEQ" },
                    { DatabaseSchema.VersionTypeColumn, (int)ItemTypeId.Sequence },
                    { DatabaseSchema.VersionParentIdColumn, folder },
                    { DatabaseSchema.VersionRelativeIdColumn, 1 },
                    { DatabaseSchema.VersionCopiedIdColumn, Guid.NewGuid() },
                    { DatabaseSchema.VersionParentRelationTypeColumn, 100 }
                });
                var context = new SaveOperationContext(new TransactionLogData { Id = transaction, Number = 6 }, 6, ApplicationHint.General,
                    new TemporaryTransactionNumbers(), new Dictionary<Guid, IList<CopiedItemPath>>(), 0, true);
                // One child collection, the sequence's injections, given an empty order list.
                var orders = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>
                {
                    { new ChildCollectionKey(sequence, ItemTypeId.Injection, ParentChildRelationType.GeneralChild), new List<ItemOrderTransferData>() }
                };

                new ItemOrderStorage(commandManager, new ItemInfoTools(commandManager)).Append(orders, context);

                // Appending an empty order for a versioned parent writes no rows to the item order
                // table.
                Assert.Equal(0, commandManager.SelectScalar<int>("SELECT COUNT(*) FROM " + DatabaseSchema.ItemOrderTable.TableName));
            }
        }
    }
}
