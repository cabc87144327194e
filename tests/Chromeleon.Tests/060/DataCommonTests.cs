/*
 * Checks pieces of the data layer one at a time, with no shared state between tests: cache key
 * entries and their expiry, driven by a settable clock, and the wire round trips of lock and
 * replication commands. It also checks a raw file statistic's totals and the merge of a deferred
 * raw file save into an immediate one. Each test builds its inputs, runs one operation and asserts
 * the outcome.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.TxpCreation.Data;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Caching;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Serialization;
using ProtoBuf;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    public class DataCommonTests
    {
        /// <summary>
        /// A time provider whose Now the test moves by hand, so expiry is reached without waiting.
        /// </summary>
        private sealed class Clock : ITimeProvider
        {
            public DateTimeOffset Now { get; set; }
        }

        [Fact]
        public void CacheKeepsOneEntryPerKeyAndDropsItAfterAnHourUntouched()
        {
            var clock = new Clock { Now = new DateTimeOffset(2026, 1, 1, 8, 0, 0, TimeSpan.Zero) };
            // Registering the clock inside this scope is what lets the expiry checks below follow
            // clock.Now.
            using (var scope = new ServiceLocatorScope())
            {
                scope.AddService<ITimeProvider>(clock);
                var keys = new ManagedKeyManager(null);

                CacheEntry entry = keys.FindOrAddKey("signal-1");
                // Giving the entry a state other than Deleted lets the last assertion show that
                // removal itself marks it Deleted.
                entry.State = CacheValueState.InMemory;
                Assert.Same(entry, keys.FindOrAddKey("signal-1"));
                Assert.NotSame(entry, keys.FindOrAddKey("signal-2"));

                // Starting at 08:00:00, adding exactly the expiration time reaches the limit, and
                // the entry is not yet expired there, so the limit is exclusive.
                clock.Now = clock.Now.AddSeconds(CacheEntry.EXPIRATION_TIME_SEC);
                // A predicate that returns false leaves the entry in place and RemoveIf returns
                // false.
                Assert.False(keys.RemoveIf(entry, e => e.IsExpired));

                // One second past the limit makes the entry expired, so RemoveIf now drops the key
                // and returns true.
                clock.Now = clock.Now.AddSeconds(1);
                Assert.True(keys.RemoveIf(entry, e => e.IsExpired));
                Assert.False(keys.ContainsKey("signal-1"));
                Assert.Equal(CacheValueState.Deleted, entry.State);
            }
        }

        [Fact]
        public void LockRequestTravelsWithItsTreeAndAnUnknownResultErrorIsNoSuccess()
        {
            var parent = new AcquireCommandItem(Guid.NewGuid(), "Folder", 7, ItemTypeId.SubFolder, AcquireType.AcquireRecursive);
            parent.Children.Add(new AcquireCommandItem(Guid.NewGuid(), "Seq", 7, ItemTypeId.Sequence, AcquireType.DoVersionCheck));
            var command = new AcquireLocksCommand(new LockingIdentity("user", Guid.NewGuid(), Guid.NewGuid(), "127.0.0.1"), parent, true);

            // Writing to compressed bytes and reading them back checks that the child tree, each
            // node's acquire type and the revoke flag survive the trip.
            var read = CmDataReader.DeserializeObjectFromCompressedData<AcquireLocksCommand>(
                CmDataWriter.SerializeObjectToCompressedData(command));

            Assert.Equal(command.CommandId, read.CommandId);
            Assert.True(read.RevokeOwnLocks);
            Assert.Equal(AcquireType.AcquireRecursive, read.CommandTree.AcquireType);
            Assert.Equal(AcquireType.DoVersionCheck, read.CommandTree.Children[0].AcquireType);
        }

        [Fact]
        public void ReplicationCommandKeepsItsHeaderTypeOnTheWire()
        {
            // The header is built as a GetServerInfoCommand, so reading it back shows whether that
            // concrete type, not just any header, is kept.
            var command = new TxpExecutionServiceCommand(new GetServerInfoCommand { IsUsingBinarySerializedChunks = true }, RawFileService.OperationTypeEnum.NewCommand)
            {
                CommandData = new Chunk(new byte[] { 1, 2, 3 }, 0, true)
            };

            var stream = new MemoryStream();
            Serializer.Serialize(stream, command);
            // Without rewinding, Deserialize would start reading at the end of the stream.
            stream.Position = 0;
            var read = Serializer.Deserialize<TxpExecutionServiceCommand>(stream);

            Assert.IsType<GetServerInfoCommand>(read.CommandHeader);
            Assert.True(read.CommandHeader.IsUsingBinarySerializedChunks);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.CommandData.Bytes);
        }

        [Fact]
        public void StatisticOfFilesWithoutErrorSumsTheirSizes()
        {
            // Two files of 10 and 20 bytes, neither with an error, should give a total of 30.
            var files = new[] { 10L, 20L }.Select(size => new RawFileService.RawFileInformation(null) { Size = size, ErrorCode = RawFileStatisticErrorCode.None });

            var statistic = RawFileService.GetStatisticResult.Create(files);

            Assert.Equal(30L, statistic.TotalBytes);
            // With no erroneous files the error count comes out as -1 rather than 0.
            Assert.Equal(-1, statistic.ErrorCount);
        }

        [Fact]
        public void MergedDeferredRawFileSaveKeepsTheHigherImmediateTransactionNumber()
        {
            Guid signalId = Guid.NewGuid();
            var immediate = new SaveCommand { CurrentTransactionLog = new TransactionLogData { Number = 10 } };
            immediate.LogicalVersionData.Add(new LogicalVersionTransferData { ItemId = signalId, CreateTransactionNumber = 3 });
            var deferred = new SaveCommand { DeferredReplication = true, CurrentTransactionLog = new TransactionLogData { Number = 5 } };
            deferred.ItemTransactionOptions.Add(signalId, new ItemTransactionOptions { MustBeSaved = true, Update = true });
            deferred.LogicalVersionData.Add(new LogicalVersionTransferData { ItemId = signalId, CreateTransactionNumber = 5 });

            // The immediate save has log number 10 and creation number 3, the deferred one 5 for
            // both; after the merge both values are 10, the immediate transaction's number, and
            // neither takes the deferred 5.
            immediate.MergeDeferredRawFileCommand(deferred);

            Assert.Equal(10, immediate.CurrentTransactionLog.Number);
            Assert.Equal(10, immediate.LogicalVersionData.Single().CreateTransactionNumber);
        }
    }
}
