/*
 * Loads audit trail entries for one item, or for the children of a parent item. A storage reader
 * fetches the raw data, and a mapper built on a transaction log mapper turns it into
 * IItemAuditTrailEntry objects. Both steps receive the schema version, which is read fresh from
 * the version provider on each access.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    internal class ItemAuditTrailMapper
    {
        public ItemAuditTrailMapper(CommandManager commandManager, IDatabaseSchemaVersionProvider versionProvider)
        {
            if (commandManager == null) throw new ArgumentNullException("commandManager");
            if (versionProvider == null) throw new ArgumentNullException("versionProvider");

            VersionProvider = versionProvider;

            // The transaction log mapper is local to the constructor and is handed only to the
            // audit trail mapper.
            TransactionLogMapper transactionLogMapper = new TransactionLogMapper(commandManager, versionProvider);

            Storage = new ObjectAuditTrailStorage(commandManager);
            AuditTrailDataMapper = new ObjectAuditTrailMapper(transactionLogMapper);
        }

        public IList<IItemAuditTrailEntry> Load(Guid itemId)
        {
            var data = Storage.Load(itemId, SchemaVersion);

            return AuditTrailDataMapper.TransferToObject(data, SchemaVersion);
        }

        public IDictionary<Guid, IList<IItemAuditTrailEntry>> LoadForChildren(Guid parentId, long versionTxnNo)
        {
            // Storage returns a keyed collection; only its Values go to the mapper, which produces
            // the result keyed by Guid.
            var data = Storage.LoadChildrenAuditTrails(parentId, versionTxnNo, SchemaVersion);
            
            return AuditTrailDataMapper.TransferToObject(data.Values, SchemaVersion);
        }

        private ObjectAuditTrailMapper AuditTrailDataMapper { get; set; }

        private ObjectAuditTrailStorage Storage { get; set; }

        private IDatabaseSchemaVersionProvider VersionProvider { get; set; }

        private Version SchemaVersion => VersionProvider.PresentSchemaVersion;
    }
}
