using System;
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
    }
}
