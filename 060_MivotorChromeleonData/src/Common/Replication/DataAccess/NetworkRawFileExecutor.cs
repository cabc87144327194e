/*
 * Applies a transaction package's raw files to the data vault named by the package's sequence URI,
 * reusing the base class for inserts, updates, commit, rollback and cleanup. It adds the deletion
 * of the raw files that a save result lists, done through the local raw file client under a
 * transaction id supplied by the caller.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// This functionality deletes/creates/applies raw files for a transaction package
    /// </summary>
    internal class NetworkRawFileExecutor : RawFileExecutorBase
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(NetworkRawFileExecutor));

        public NetworkRawFileExecutor(
            TransactionPackage package,
            IRawFileClient localRawFileClient,
            IDataBaseAccess databaseAccess,
            IDictionary<Guid, Guid> itemIdMap = null,
            int chunkSize = DefaultChunkSize)
        : base(package, localRawFileClient, databaseAccess, itemIdMap, chunkSize)
        {
        }


        protected override string GetTargetDataVaultName()
        {
            // Uses the vault of Package.SequenceUri rather than the XVault sequence URI, so every
            // base-class file operation here runs against that vault.
            return Package.SequenceUri.GetDataVaultUrl().ItemName();
        }
        public void Delete(SaveResult result, ref Guid rawFileTransaction)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            // Each delete receives the same transaction id by reference, so an id set by the
            // client on one call carries to the next call and back to the caller. An empty list
            // leaves the id unchanged.
            foreach (var rawFileToDelete in result.RawFilesToDelete)
            {
                DeleteLocalRawFile(rawFileToDelete, ref rawFileTransaction);
            }
        }
        private void DeleteLocalRawFile(RawFileIdentity rawFileIdentity, ref Guid rawFileTransaction)
        {
            var fileIdentTypeEx = rawFileIdentity.ItemType.GetFileIdentificationTypeEx();
            var ident = new FileIdentification(GetTargetDataVaultName(), rawFileIdentity.FileId, null, fileIdentTypeEx);

            s_Log.DebugFormat("Deleting raw file: {0}", ident);
            LocalRawFileClient.DeleteFile(ident, ref rawFileTransaction, rawFileIdentity.CopiedId);
            s_Log.DebugFormat("Raw file deleted: {0}", ident);
        }

    }
}
