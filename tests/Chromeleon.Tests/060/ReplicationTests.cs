using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Server;
using Xunit;

namespace Mivotor.Chromeleon.Data.Common.Tests
{
    /// <summary>
    /// Replication (060): the x-vault's checks of a transaction package on an x-vault database that holds the
    /// sequence and its redirect info, and the chunks a file is sent in.
    /// </summary>
    public class ReplicationTests
    {
        private static readonly Uri XVaultUrl = new Uri("cmdata://localhost/XVault/Sequence");
        private static readonly Uri NetVaultUrl = new Uri("cmdata://localhost/NetVault/Sequence");
        private static readonly Guid XVaultId = Guid.NewGuid();
        private static readonly Guid NetVaultId = Guid.NewGuid();

        private static TransactionPackage Package()
        {
            return new TransactionPackage(NetVaultUrl, NetVaultId, XVaultId, XVaultUrl, new SaveCommand(), null, true, true);
        }

        /// <summary>
        /// A redirect info that sends the x-vault sequence on to another location than the package's network
        /// sequence is an inconsistent link, as one whose original URL names another location is.
        /// </summary>
        [Theory]
        [InlineData("cmdata://localhost/NetVault/Sequence", "cmdata://localhost/NetVault/Other")]
        [InlineData("cmdata://localhost/NetVault/Other", null)]
        public void ARedirectInfoNamingAnotherLocationIsRefused(string originalUrl, string redirectUrl)
        {
            var vault = new XVault(new RedirectInfo
            {
                OriginalItemId = NetVaultId, RedirectedItemId = XVaultId,
                OriginalUrl = new Uri(originalUrl), RedirectUrl = redirectUrl == null ? null : new Uri(redirectUrl)
            });

            Assert.Throws<InvalidOperationException>(() => new XVaultRedirectInfoCheck(vault).CheckActiveRedirectInfo(Package()));
        }

        /// <summary>
        /// Replication of the package is on only for a sequence whose redirect info links both items (a
        /// replicated one); without redirect info, or for one the scheduler handles (no redirected item), it is off.
        /// </summary>
        [Theory]
        [InlineData(true, true, true)]
        [InlineData(true, false, false)]
        [InlineData(false, false, false)]
        public void ReplicationIsOnlyForASequenceLinkedByItsRedirectInfo(bool hasRedirectInfo, bool redirected, bool enabled)
        {
            var vault = new XVault(hasRedirectInfo ? new RedirectInfo
            {
                OriginalItemId = NetVaultId, RedirectedItemId = redirected ? XVaultId : Guid.Empty, OriginalUrl = NetVaultUrl
            } : null);

            Assert.Equal(enabled, new XVaultSequenceReplicationSupportCheck(Package(), vault).IsEnabled);
        }

        /// <summary>The x-vault database: the sequence at its URL, with the given redirect info.</summary>
        private sealed class XVault : IDataBaseAccess
        {
            private readonly IRedirectInfo m_RedirectInfo;

            public XVault(IRedirectInfo redirectInfo) { m_RedirectInfo = redirectInfo; }

            public Guid GetId(Uri originalSequenceUri) { return originalSequenceUri == XVaultUrl ? XVaultId : Guid.Empty; }
            public IRedirectInfo GetRedirectInfo(Guid localSequenceItemId) { return localSequenceItemId == XVaultId ? m_RedirectInfo : null; }
            public void Dispose() { }

            // Not reached by the checks.
            public void UpdateReplicationTransaction(Guid txnId, bool deferred) { throw new NotSupportedException(); }
            public Uri DataVaultUri { get { throw new NotSupportedException(); } }
            public bool ItemExists(Guid itemId) { throw new NotSupportedException(); }
            public IDictionary<Guid, Guid> GetSourceItemIdTargetItemIdMap(TransactionPackage transactionPackage) { throw new NotSupportedException(); }
            public IList<ReplicationTransactionInfo> GetTransactionInfo(Guid itemId) { throw new NotSupportedException(); }
            public IList<ReplicationTransactionInfo> GetRecentTransactionInfo(Guid itemId, Guid startId) { throw new NotSupportedException(); }
            public bool ReplicationTransactionExists(Guid txnId) { throw new NotSupportedException(); }
            public IDictionary<Guid, string> GetRawFileIds(IDictionary<Guid, ItemTypeId> itemsOfInterest) { throw new NotSupportedException(); }
            public LastItemUpdates GetLastItemUpdates(Guid sequenceItemId) { throw new NotSupportedException(); }
            public SaveResult Save(SaveCommand saveCommand) { throw new NotSupportedException(); }
            public void Rollback() { throw new NotSupportedException(); }
            public void Commit() { throw new NotSupportedException(); }
            public void CommitSave() { throw new NotSupportedException(); }
            public void CleanupReplicationTransactions(Guid xVaultSequenceItemId) { throw new NotSupportedException(); }
            public DataVaultProperties GetDataVaultProperties() { throw new NotSupportedException(); }
            public void BeginTransaction() { throw new NotSupportedException(); }
        }

        [Theory]
        [InlineData(4, 10, 0, new long[] { 4, 4, 2 })]
        [InlineData(4, 10, 8, new long[] { 2 })]
        [InlineData(4, 10, 10, new long[0])]
        public void FileDataChunksCoverOnlyWhatIsLeftFromThePosition(int maxChunkSize, long length, long position, long[] expected)
        {
            Assert.Equal(expected, ReplicationHelper.GetFileDataChunkLengths(maxChunkSize, length, position).ToArray());
        }
    }
}
