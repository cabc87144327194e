/*
 * Gathers everything a load returns: item, version and logical-version transfer data, item
 * ordering keyed by child collection, audit trail entries, transaction logs, identities and roles.
 * The constructor creates every collection empty and the setters are private, so callers fill the
 * existing instances rather than replacing them, and an empty result never exposes null
 * collections.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    public class LoadResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadResult"/> class.
        /// </summary>
        public LoadResult()
        {
            ItemData = new List<ItemTransferData>();
            VersionData = new List<VersionTransferData>();
            LogicalVersionData = new List<LogicalVersionTransferData>();
            ItemOrder = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();
            TransactionLogs = new List<TransactionLogData>();
            Identities = new List<IdentityData>();
            Roles = new List<RoleData>();
            ObjectAuditTrailEntries = new List<SharedAuditTrailTransferData>();
        }

        public IList<ItemTransferData> ItemData { get; private set; }

        public IList<VersionTransferData> VersionData { get; private set; }

        public IList<LogicalVersionTransferData> LogicalVersionData { get; private set; }

        /// <summary>
        /// Each child collection key maps to its own list of order entries; the dictionary starts
        /// with no keys at all.
        /// </summary>
        public IDictionary<ChildCollectionKey, IList<ItemOrderTransferData>> ItemOrder { get; private set; }

        public IList<SharedAuditTrailTransferData> ObjectAuditTrailEntries { get; private set; }

        public IList<TransactionLogData> TransactionLogs { get; private set; }

        public IList<IdentityData> Identities { get; private set; }

        public IList<RoleData> Roles { get; private set; }
    }
}
