using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    public class MendsH8Tests
    {
        [Fact]
        public void MergedDeferredRawFileSaveKeepsTheHigherImmediateTransactionNumber()
        {
            Guid signalId = Guid.NewGuid();
            var immediate = new SaveCommand { CurrentTransactionLog = new TransactionLogData { Number = 10 } };
            immediate.LogicalVersionData.Add(new LogicalVersionTransferData { ItemId = signalId, CreateTransactionNumber = 3 });
            var deferred = new SaveCommand { DeferredReplication = true, CurrentTransactionLog = new TransactionLogData { Number = 5 } };
            deferred.ItemTransactionOptions.Add(signalId, new ItemTransactionOptions { MustBeSaved = true, Update = true });
            deferred.LogicalVersionData.Add(new LogicalVersionTransferData { ItemId = signalId, CreateTransactionNumber = 5 });

            immediate.MergeDeferredRawFileCommand(deferred);

            Assert.Equal(10, immediate.CurrentTransactionLog.Number);
            Assert.Equal(10, immediate.LogicalVersionData.Single().CreateTransactionNumber);
        }

        [Fact]
        public void AnEmptyChildOrderOfAVersionedParentIsAppendedOnPostgreSql()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
                Guid user = Guid.NewGuid(), transaction = Guid.NewGuid(), folder = Guid.NewGuid(), sequence = Guid.NewGuid();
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
                foreach (Guid id in new[] { folder, sequence })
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
                var orders = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>
                {
                    { new ChildCollectionKey(sequence, ItemTypeId.Injection, ParentChildRelationType.GeneralChild), new List<ItemOrderTransferData>() }
                };

                new ItemOrderStorage(commandManager, new ItemInfoTools(commandManager)).Append(orders, context);

                Assert.Equal(0, commandManager.SelectScalar<int>("SELECT COUNT(*) FROM " + DatabaseSchema.ItemOrderTable.TableName));
            }
        }
    }
}
