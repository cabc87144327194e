/*
 * Applies a transaction package's raw files to the data vault named by the package's XVault
 * sequence URI. Everything except the choice of that vault comes from the base class.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// This functionality deletes/creates/applies raw files for a transaction package
    /// </summary>
    internal class XVaultRawFileExecutor : RawFileExecutorBase
    {
        public XVaultRawFileExecutor(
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
            // Every create, append, commit, rollback and temp cleanup in the base class uses this
            // vault name.
            return Package.XVaultSequenceUri.GetDataVaultUrl().ItemName();
        }
    }
}
