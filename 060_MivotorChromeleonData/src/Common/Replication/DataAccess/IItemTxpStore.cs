/*
 * Per-item store of transaction packages: it lists stored file ids, reads, saves and deletes
 * packages by id, and exposes its item id.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    internal interface IItemTxpStore
    {
        IEnumerable<TxpFileInfo> ReadAllFileIds();

        TransactionPackage Read(Guid txpId);

        /*
         * Create and write out file with txp data
         */
        void Save(TransactionPackage txp);

        void Delete(Guid txpId);

        TxpItemId ItemId { get; }
    }
}
