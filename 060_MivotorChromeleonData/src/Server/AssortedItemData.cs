/*
 * Holds the lookup maps and the pending insert, delete, ordering and audit-trail lists gathered
 * for one item type, all as public fields that callers can change; the constructor gives each
 * field an empty collection, so callers can add to them without checking for null first.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Data structure used to group all the items and versions as well as the collections and audit trail items that were returned for a specific
	/// item type
	/// </summary>
	internal class AssortedItemData
	{
		/// <summary>
		/// Holds a single item per Guid, unlike the version maps below, which keep a list of
		/// versions under each Guid.
		/// </summary>
		public Dictionary<Guid, ItemTransferData> ItemMap;
		public Dictionary<Guid, List<VersionTransferData>> VersionMap;
		public Dictionary<Guid, List<LogicalVersionTransferData>> LogicalVersionMap;
		/// <summary>
		/// Items to insert are bucketed by type here, and ItemsToInsert keeps a flat list beside
		/// it; nothing in this class keeps the two in step.
		/// </summary>
		public Dictionary<Mivotor.Chromeleon.Data.Common.ItemTypeId, IList<ItemTransferData>> ItemsToInsertByType;
		public Dictionary<Mivotor.Chromeleon.Data.Common.ItemTypeId, List<VersionTransferData>> VersionsToInsertByType;
		public List<VersionTransferData> VersionsToInsert;
		public List<ItemTransferData> ItemsToInsert;
		public Dictionary<Guid, IList<SimpleItemTransferData>> SimpleItemsByParentId;
		public IDictionary<ChildCollectionKey, IList<ItemOrderTransferData>> ItemOrder;
		public IList<Common.SharedAuditTrailTransferData> ObjectAuditTrailEntries;
		/// <summary>
		/// Each entry stores an item, a version and its transaction options together as one tuple,
		/// so they are read as a unit.
		/// </summary>
		public IList<Tuple<ItemTransferData, VersionTransferData, ItemTransactionOptions>> ItemsToDelete;
		public List<LogicalVersionTransferData> LogicalVersionsToInsert;

		public AssortedItemData()
		{
			ItemMap = new Dictionary<Guid, ItemTransferData>();
			VersionMap = new Dictionary<Guid, List<VersionTransferData>>();
			LogicalVersionMap = new Dictionary<Guid, List<LogicalVersionTransferData>>();
			ItemsToInsert = new List<ItemTransferData>();
			ItemsToInsertByType = new Dictionary<Mivotor.Chromeleon.Data.Common.ItemTypeId, IList<ItemTransferData>>();
			VersionsToInsert = new List<VersionTransferData>();
			LogicalVersionsToInsert = new List<LogicalVersionTransferData>();
			VersionsToInsertByType = new Dictionary<Mivotor.Chromeleon.Data.Common.ItemTypeId, List<VersionTransferData>>();
			ItemsToDelete = new List<Tuple<Common.ItemTransferData, Common.VersionTransferData, Common.ItemTransactionOptions>>();
			SimpleItemsByParentId = new Dictionary<Guid, IList<SimpleItemTransferData>>();
			ItemOrder = new Dictionary<ChildCollectionKey, IList<ItemOrderTransferData>>();
			ObjectAuditTrailEntries = new List<Common.SharedAuditTrailTransferData>();
		}
	}
}
