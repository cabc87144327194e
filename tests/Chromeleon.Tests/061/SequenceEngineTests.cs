/*
 * Tests the state machine of the replication engine for one x-vault sequence. A single Vaults
 * class answers for the factory, the x-vault database, the network vault client and the package
 * store. Tests drive the engine with Replicate, Upload, Save and StopAsync, then poll its State
 * until it settles. RedirectedTo is the only setting that changes the outcome: when it equals the
 * x-vault item id the redirect info matches and the engine completes, while any other id sends it
 * to Error. Members that the engine is not meant to reach throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Client;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Server.Replication.Tests
{
    /// <summary>
    /// The replication engine of one x-vault sequence, run on an x-vault database and a network
    /// data vault kept in memory.
    /// </summary>
    public class SequenceEngineTests
    {
        [Fact]
        public void EngineReplicatesUploadsCompletesAndStops()
        {
            var vaults = new Vaults();
            using (var engine = vaults.CreateEngine())
            {
                // A new engine is Stopped until it is asked to replicate.
                Assert.Equal(EngineState.Stopped, engine.State);

                // Replicate returns true when it accepts the request, and the state changes before
                // it returns, so Replicating is checked without waiting.
                Assert.True(engine.Replicate());
                Assert.Equal(EngineState.Replicating, engine.State);

                // With an empty store and no uploads on the network side, the upload completes;
                // this happens asynchronously, so WaitFor polls for it.
                Assert.True(engine.Upload());
                Assert.True(vaults.WaitFor(engine, EngineState.Completed));
                Assert.Null(engine.LastError);
                // Once the engine is Completed, a second Upload is refused with false.
                Assert.False(engine.Upload());

                // From Completed, Replicate starts the engine again.
                Assert.True(engine.Replicate());
                Assert.Equal(EngineState.Replicating, engine.State);

                // The task from StopAsync must finish within 30 seconds, after which the engine is
                // back to Stopped.
                Assert.True(engine.StopAsync().Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(EngineState.Stopped, engine.State);
            }
        }

        [Fact]
        public void EngineWithForeignRedirectInfoFaultsAndOnlyAnUploadLeavesTheError()
        {
            // A random RedirectedTo makes the redirect info name an item other than the x-vault
            // sequence.
            var vaults = new Vaults { RedirectedTo = Guid.NewGuid() };
            using (var engine = vaults.CreateEngine())
            {
                Assert.True(engine.Replicate());
                // The mismatch is found asynchronously; the engine goes to Error and records
                // LastError.
                Assert.True(vaults.WaitFor(engine, EngineState.Error));
                Assert.NotNull(engine.LastError);

                // In Error, Replicate is refused and saving a package throws
                // InvalidOperationException.
                Assert.False(engine.Replicate());
                Assert.Throws<InvalidOperationException>(() => engine.Save(vaults.Package()));

                // With the matching id restored, Upload takes the engine from Error to Completed.
                vaults.RedirectedTo = vaults.ItemId.XVaultItemId;
                Assert.True(engine.Upload());
                Assert.True(vaults.WaitFor(engine, EngineState.Completed));
            }
        }

        /// <summary>
        /// One object implements all four interfaces, and the factory methods return the same
        /// object, so every call the engine makes lands here.
        /// </summary>
        private sealed class Vaults : IReplicationFactory, IDataBaseAccess, IRemoteSequenceClientWcfExecutor, ITxpStoreManager
        {
            /// <summary>
            /// A store path unique to each instance; GetStorePath creates the folder when it is
            /// first asked for.
            /// </summary>
            private readonly string m_Store = Path.Combine(Path.GetTempPath(), "061-store-" + Guid.NewGuid().ToString("N"));

            public Vaults()
            {
                // New ids and two fixed URLs identify the sequence's x-vault copy and its network
                // copy.
                ItemId = new TxpItemId(Guid.NewGuid(), new Uri("cmdata://localhost/XVault/Sequence"), new Uri("cmdata://localhost/NetVault/Sequence"), Guid.NewGuid());
                // By default the redirect points back at the x-vault item, which lets the engine
                // complete.
                RedirectedTo = ItemId.XVaultItemId;
            }

            public TxpItemId ItemId { get; private set; }

            public Guid RedirectedTo { get; set; }

            public SequenceEngine CreateEngine()
            {
                // The engine gets this object both as factory and as store manager, and the logger
                // writes through it as well.
                return new SequenceEngine(this, this, ItemId, new ReplicationLogger(ItemId, this), false);
            }

            public TransactionPackage Package()
            {
                // A package addressed to the network item; here it only serves to show that Save
                // is rejected in Error.
                return new TransactionPackage(ItemId.RedirectedItemUrl, ItemId.NetVaultItemId, new SaveCommand(), true, true);
            }

            public bool WaitFor(SequenceEngine engine, EngineState state)
            {
                // Polls every 100 ms, up to 300 times (about 30 seconds), and stops early once the
                // state is reached.
                for (int i = 0; i < 300 && engine.State != state; i++)
                    Thread.Sleep(100);
                return engine.State == state;
            }

            // The x-vault database: the sequence exists and its redirect info names its network copy.
            public bool ItemExists(Guid itemId) { return itemId == ItemId.XVaultItemId; }
            /// <summary>
            /// The argument is ignored: the original side is always the network copy, and the
            /// redirected side is whatever RedirectedTo holds.
            /// </summary>
            public IRedirectInfo GetRedirectInfo(Guid localSequenceItemId)
            {
                return new Mivotor.Chromeleon.Data.Common.RedirectInfo { OriginalItemId = ItemId.NetVaultItemId, RedirectedItemId = RedirectedTo, OriginalUrl = ItemId.RedirectedItemUrl, RedirectUrl = ItemId.XVaultItemUrl };
            }
            /// <summary>
            /// No transactions are recorded for the item, so there is nothing to replicate.
            /// </summary>
            public IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId) { return new List<ReplicationTransactionInfo>(); }
            public IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid startId) { return new List<ReplicationTransactionInfo>(); }

            // The network data vault has executed no package of the sequence yet.
            public TxpItemId TxpItemId { get { return ItemId; } }
            /// <summary>
            /// Guid.Empty as the last upload, together with an empty list, means the network vault
            /// holds no package of this sequence.
            /// </summary>
            public Guid GetLastUploadedTxp() { return Guid.Empty; }
            public IList<Guid> GetUploadedTxp() { return new List<Guid>(); }
            /// <summary>
            /// Throws, since with an empty store no package is pending.
            /// </summary>
            public ReplicateResult UploadRawDataAndExecute(IList<ReplicationPackage> replicationPackages) { throw new InvalidOperationException("nothing is pending"); }

            // The package store of the x-vault is empty.
            public IEnumerable<ItemStoreInfo> GetStoreInfosFromHardDisk() { return Enumerable.Empty<ItemStoreInfo>(); }
            public void SavePackage(TxpItemId itemId, TransactionPackage package) { }
            /// <summary>
            /// Every read fails, which agrees with GetAllPackageIds returning no ids.
            /// </summary>
            public TransactionPackage ReadPackage(TxpItemId itemId, Guid txpId) { throw new KeyNotFoundException(); }
            public string GetStorePath(TxpItemId itemId) { Directory.CreateDirectory(m_Store); return m_Store; }
            public IEnumerable<TxpFileInfo> GetAllPackageIds(TxpItemId itemId) { return Enumerable.Empty<TxpFileInfo>(); }
            public void DeletePackage(TxpItemId itemId, Guid txpId) { }
            public void CleanUpStore(TxpItemId itemId) { }
            public void TriggerSequenceEngine(TxpItemId item) { }

            /// <summary>
            /// Whatever the URI, database access and the remote executor resolve to this same
            /// object.
            /// </summary>
            public IDataBaseAccess CreateDataBaseAccess(Uri dataVaultUri) { return this; }
            public IRemoteSequenceClientWcfExecutor CreateRemoteSequenceClientWcfExecutor(TxpItemId txpItemId) { return this; }

            public void Dispose() { }

            // Not reached by the engine.
            public ISequenceEngine CreateSequenceEngine(TxpItemId txpItemId) { throw new NotSupportedException(); }
            public ILoadBalancedTxpExecutionClient CreateLoadBalancedTxpExecutionClient(IDataVaultLoadBalancer dataVaultLoadBalancer) { throw new NotSupportedException(); }
            public ITxpExecutionServiceClient CreateTxpServiceClient(Uri dataVaultUri) { throw new NotSupportedException(); }
            public ITxpExecutionServiceClient CreateTxpServiceClient(string hostName) { throw new NotSupportedException(); }
            public IRawFileClient GetRemoteRawFileClient(Uri redirectedItemUrl) { throw new NotSupportedException(); }
            public IRawFileClient GetRemoteRawFileClient(IDataVaultLoadBalancer dataVaultLoadBalancer, Uri dataVaultUri) { throw new NotSupportedException(); }
            public ILocalRawFileClient GetLocalRawFileClient(Uri dataVaultUri) { throw new NotSupportedException(); }
            public ILocalRawFileClient GetLocalRawFileClient(Uri dataVaultUri, IDataVaultServiceFacadeFactory factory) { throw new NotSupportedException(); }
            public IDataVaultLoadBalancer GetDataVaultLoadBalancer(Uri dataVaultUri) { throw new NotSupportedException(); }
            public IDataVaultServiceFacadeFactory GetDataVaultServiceFacadeFactory() { throw new NotSupportedException(); }
            public void UpdateReplicationTransaction(Guid txnId, bool deferred) { throw new NotSupportedException(); }
            public bool ReplicationTransactionExists(Guid txnId) { throw new NotSupportedException(); }
            public Guid GetId(Uri originalSequenceUri) { throw new NotSupportedException(); }
            public LastItemUpdates GetLastItemUpdates(Guid sequenceItemId) { throw new NotSupportedException(); }
            public SaveResult Save(SaveCommand saveCommand) { throw new NotSupportedException(); }
            public void Rollback() { throw new NotSupportedException(); }
            public void Commit() { throw new NotSupportedException(); }
            public void CommitSave() { throw new NotSupportedException(); }
            public void CleanupReplicationTransactions(Guid xVaultSequenceItemId) { throw new NotSupportedException(); }
            public DataVaultProperties GetDataVaultProperties() { throw new NotSupportedException(); }
            public void BeginTransaction() { throw new NotSupportedException(); }
            public Uri DataVaultUri { get { throw new NotSupportedException(); } }
            public IDictionary<Guid, Guid> GetSourceItemIdTargetItemIdMap(TransactionPackage transactionPackage) { throw new NotSupportedException(); }
            public IDictionary<Guid, string> GetRawFileIds(IDictionary<Guid, ItemTypeId> itemsOfInterest) { throw new NotSupportedException(); }
        }
    }
}
