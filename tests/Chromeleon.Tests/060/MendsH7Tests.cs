using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    public class MendsH7Tests
    {
        [Theory]
        [InlineData(4, 10, 0, new long[] { 4, 4, 2 })]
        [InlineData(4, 10, 8, new long[] { 2 })]
        [InlineData(4, 10, 10, new long[0])]
        public void FileDataChunksCoverOnlyWhatIsLeftFromThePosition(int maxChunkSize, long length, long position, long[] expected)
        {
            Assert.Equal(expected, ReplicationHelper.GetFileDataChunkLengths(maxChunkSize, length, position).ToArray());
        }

        [Fact]
        public void RowsOfAChainOfTablesAreInsertedMasterFirst()
        {
            using (var vault = new PostgreSqlVault())
            {
                CommandManager commandManager = vault.Create();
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

                Assert.Equal(1, commandManager.SelectScalar<int>("SELECT COUNT(*) FROM CR_REPLICATION_TRANSACTION"));
            }
        }
    }
}
