/*
 * Builds the version history of stored items and answers related lookups on the item and version
 * tables. CreateVersionInfoList merges an item's logical and physical version descriptors into one
 * list ordered by creation transaction. It then hands each version its share of the item's audit
 * trail and loads the transaction log entries that bound it. LoadChildrenVersionInfoLists fetches
 * descriptors and audit entries for all children of a parent in bulk and runs that merge once per
 * stored child. The other methods connect before querying and read last-update numbers, existence,
 * type versions, containing-collection keys and order rows; log entries come through a lazily
 * created TransactionLogMapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
	internal abstract partial class CacheItemMapper: ItemMapper, IItemAdapter
	{
		#region Methods

		/// <summary>
		/// Creates a list of version info structures from lists of physical and logical descriptors.
		/// </summary>
		/// <param name="item">
		/// The detached item object of which the version info items are to be created.
		/// </param>
		/// <param name="physicalVersions">
		/// List of physical version descriptors.
		/// </param>
		/// <param name="logicalVersions">
		/// List of logical version descriptors.
		/// </param>
		/// <returns>
		/// List of version info structures.
		/// </returns>
		private IList<IDataItemVersionInfo> CreateVersionInfoList(IDataItem item, IList<DataItemVersionDescriptor> physicalVersions, IList<LogicalDataItemVersionDescriptor> logicalVersions, IList<IItemAuditTrailEntry> itemAuditTrail)
		{
			// With physical versions present the logical list is normalised first. This changes
			// the caller's list and its first descriptor in place.
			if (physicalVersions.Count > 0)
			{
				var firstPhysicalVersion = physicalVersions[0];
				if (logicalVersions.Count == 0)
				{
					var lastPhysicalVersion = physicalVersions.Last();
					// No logical versions: one logical version 1 is made that spans them all. For
					// physical versions created at 10 and 20 and invalidated at 20 and 50, it runs
					// from 10 to 50 with the first creation id and the last invalidation id.
					var firstLogicalVersion = new LogicalDataItemVersionDescriptor()
						{
							ItemId = firstPhysicalVersion.ItemId,
							Number = 1,
							CreationTransactionNumber = firstPhysicalVersion.CreationTransactionNumber,
							InvalidationTransactionNumber = lastPhysicalVersion.InvalidationTransactionNumber,
							CreationTransactionId = firstPhysicalVersion.CreationTransactionId,
							InvalidationTransactionId = lastPhysicalVersion.InvalidationTransactionId
						};
					logicalVersions.Add(firstLogicalVersion);
				}
				else if (logicalVersions[0].CreationTransactionNumber < firstPhysicalVersion.CreationTransactionNumber)
				{
					// The first logical version may not start before the first physical one, so
					// its creation is moved forward to the physical creation.
					logicalVersions[0].CreationTransactionNumber = firstPhysicalVersion.CreationTransactionNumber;
					logicalVersions[0].CreationTransactionId = firstPhysicalVersion.CreationTransactionId;
				}
			}

			// Every logical version starts as an entry with no physical part. Physical versions
			// are then paired with, or inserted between, these entries.
			var historyEntries = new List<VersionHistoryEntry>();
			historyEntries.AddRange(logicalVersions.Select((version) => new VersionHistoryEntry(version, null)));

			var physicalIndex = 0;
			// This single forward pass pairs correctly only when both lists are ascending by
			// creation number. Entries at physicalIndex and after are always unpaired logical
			// entries, so their LogicalVersion is never null here. Example: logical 10 and 30 with
			// physical 10, 20 and 30 give (L10,P10), (-,P20), (L30,P30).
			foreach (var physicalVersion in physicalVersions)
			{
				while ((physicalIndex < historyEntries.Count) && historyEntries[physicalIndex].LogicalVersion.CreationTransactionNumber < physicalVersion.CreationTransactionNumber)
				{
					++physicalIndex;
				}

				if ((physicalIndex < historyEntries.Count) && historyEntries[physicalIndex].LogicalVersion.CreationTransactionNumber == physicalVersion.CreationTransactionNumber)
				{
					historyEntries[physicalIndex].PhysicalVersion = physicalVersion;
					++physicalIndex;
				}
				else
				{
					// A physical version with no logical version of the same creation number gets
					// its own entry before the next logical one.
					historyEntries.Insert(physicalIndex, new VersionHistoryEntry(null, physicalVersion));
					++physicalIndex;
				}
			}

			// The last entry with a physical part is marked as the current version later; it stays
			// -1 when there is no physical version.
			int loadedPhysicalVersionIndex = -1;
			for (physicalIndex = historyEntries.Count - 1; physicalIndex >= 0; --physicalIndex)
			{
				var entry = historyEntries[physicalIndex];
				if (entry.PhysicalVersion != null)
				{
					loadedPhysicalVersionIndex = physicalIndex;
					break;
				}
			}
			var VersionInfoList = new List<IDataItemVersionInfo>();
			int count = 0;

			// These values carry over between loop passes. An entry without a physical part reuses
			// the previous invalidation, and a physical-only entry reuses the previous logical
			// entry's version invalidation.
			long invalidationTransactionNumber = TransactionLogMapper.FinalTransactionNumber;
			long firstVersionInvalidationTransactionNumber;
			long creationTransactionNumber;
			long versionInvalidationTransactionNumber = invalidationTransactionNumber;
			var versionInvalidationTransactionIdToLoad = Guid.Empty;
			var creationTransactionId = Guid.Empty;
			var invalidationTransactionId = Guid.Empty;
			var firstVersionInvalidationTransactionIdToLoad = Guid.Empty;
			int auditIndex = 0;

			var itemCreationLogId = Guid.Empty;
			// The creation log of the item's loaded data; the item's CreationLogEntry property is
			// read from the version list being built here and must not be asked.
			var dataItem = item as DataItem;
			ITransactionLogEntry loadedCreationLogEntry = dataItem != null && dataItem.DataLoaded ? dataItem.BaseData.CreationLogEntry : null;
			if (loadedCreationLogEntry != null)
			{
				itemCreationLogId = loadedCreationLogEntry.Id;
			}
			else
			{
				// Without loaded data the creation transaction id is read from the item row; it
				// stays empty when there is no row or the value is not a Guid.
				var columnValuePairs = new Dictionary<DataColumn, object>();
				columnValuePairs.Add(DatabaseSchema.ItemIdColumn, item.Id);

				// An item not stored yet has no row and no history.
				IDictionary<DataColumn, object> row = CommandManager.SelectFirst(columnValuePairs, new[] { DatabaseSchema.ItemCreateTransactionIdColumn });
				object obj;
				if (row != null && row.TryGetValue(DatabaseSchema.ItemCreateTransactionIdColumn, out obj) && obj is Guid)
				{
					itemCreationLogId = (Guid)obj;
				}
			}
			// Walking the trail from its end, an entry whose number is above the smallest number
			// seen after it is mapped to that number minus one. Example: numbers 5, 8, 3 in trail
			// order give 8→2 and 5→2. An ascending trail leaves the dictionary empty.
			var itemInvalidationTransactionNumbers = new Dictionary<long, long>();
			var maxInvalidationTransactionNumber = long.MaxValue;
			for (int iAudit = itemAuditTrail.Count - 1; iAudit >= 0; iAudit--)
			{
				var iate = itemAuditTrail[iAudit];
				if (iate.TransactionNumber > maxInvalidationTransactionNumber)
				{
					itemInvalidationTransactionNumbers[iate.TransactionNumber] = maxInvalidationTransactionNumber - 1;
				}
				else
				{
					// N invalidates N...1
					maxInvalidationTransactionNumber = iate.TransactionNumber;
				}
			}

			// Each entry becomes one version info, in history order.
			for (int i = 0; i < historyEntries.Count; i++)
			{
				var entry = historyEntries[i];
				var isLogicalVersion = entry.LogicalVersion != null;
				var isPhysicalVersion = entry.PhysicalVersion != null;

				if (isLogicalVersion)
				{
					// count is the logical version number, so a physical-only entry shares the
					// number of the logical entry before it.
					count++;
				}

				if (entry.PhysicalVersion == null)
				{
					creationTransactionNumber = entry.LogicalVersion.CreationTransactionNumber;
					creationTransactionId = entry.LogicalVersion.CreationTransactionId;
				}
				else
				{
					creationTransactionNumber = entry.PhysicalVersion.CreationTransactionNumber;
					creationTransactionId = entry.PhysicalVersion.CreationTransactionId;
				}

				// Only a physical part carries its own invalidation; otherwise the previous
				// entry's value stays.
				if (entry.PhysicalVersion != null)
				{
					invalidationTransactionNumber = entry.PhysicalVersion.InvalidationTransactionNumber;
					invalidationTransactionId = entry.PhysicalVersion.InvalidationTransactionId;
				}

				if (entry.LogicalVersion != null)
				{
					// The logical version lasts until the next logical entry's creation, or until
					// the final transaction when there is none.
					int nextLogicalVersionIndex = i + 1;
					while ((nextLogicalVersionIndex < historyEntries.Count) && historyEntries[nextLogicalVersionIndex].LogicalVersion == null)
					{
						nextLogicalVersionIndex++;
					}
					long nextLogicalVersionTransactionNumber;
					if (nextLogicalVersionIndex < historyEntries.Count)
					{
						nextLogicalVersionTransactionNumber = historyEntries[nextLogicalVersionIndex].LogicalVersion.CreationTransactionNumber;
					}
					else
					{
						nextLogicalVersionTransactionNumber = TransactionLogMapper.FinalTransactionNumber;
					}

					long lastPhysicalInvalidationTransactionNumber;
					var lastPhysicalInvalidationTransactionId = Guid.Empty;
					// Walks back from the entry just before the next logical one to the nearest
					// entry with a physical part. It stops at index 0, so it can reach entries
					// before this one.
					int itemInvalidatingLogicalVersionIndex = nextLogicalVersionIndex - 1;
					while ((itemInvalidatingLogicalVersionIndex > 0) && (historyEntries[itemInvalidatingLogicalVersionIndex].PhysicalVersion == null))
					{
						itemInvalidatingLogicalVersionIndex--;
					}
					if (historyEntries[itemInvalidatingLogicalVersionIndex].PhysicalVersion != null)
					{
						lastPhysicalInvalidationTransactionNumber = historyEntries[itemInvalidatingLogicalVersionIndex].PhysicalVersion.InvalidationTransactionNumber;
						lastPhysicalInvalidationTransactionId = historyEntries[itemInvalidatingLogicalVersionIndex].PhysicalVersion.InvalidationTransactionId;
					}
					else
					{
						lastPhysicalInvalidationTransactionNumber = TransactionLogMapper.FinalTransactionNumber;
					}

					// The earlier of the two numbers ends the logical version. On a tie, the
					// physical invalidation and its id win. Example: next logical at 30 and
					// physical invalidation at 35 give 30 with the logical version's own
					// invalidation id.
					if (lastPhysicalInvalidationTransactionNumber <= nextLogicalVersionTransactionNumber)
					{
						versionInvalidationTransactionNumber = lastPhysicalInvalidationTransactionNumber;
						versionInvalidationTransactionIdToLoad = lastPhysicalInvalidationTransactionId;
					}
					else
					{
						versionInvalidationTransactionNumber = nextLogicalVersionTransactionNumber;
						versionInvalidationTransactionIdToLoad = entry.LogicalVersion.InvalidationTransactionId;
					}
				}

				// The first invalidation is whichever ends first, the physical part or the logical
				// version. Its id follows the strictly smaller number and the physical id on a
				// tie.
				firstVersionInvalidationTransactionNumber = Math.Min(invalidationTransactionNumber, versionInvalidationTransactionNumber);

				if (versionInvalidationTransactionNumber < invalidationTransactionNumber)
				{
					firstVersionInvalidationTransactionIdToLoad = versionInvalidationTransactionIdToLoad;
				}
				else
				{
					firstVersionInvalidationTransactionIdToLoad = invalidationTransactionId;
				}

				// The creation number of the following entry bounds which audit entries belong to
				// this version; the final transaction number is used for the last entry.
				var invalidatingEntryIndex = i + 1;
				var firstAfterVersionLogNumber = TransactionLogMapper.FinalTransactionNumber;
				if (invalidatingEntryIndex < historyEntries.Count)
				{
					var invalidatingEntry = historyEntries[invalidatingEntryIndex];
					firstAfterVersionLogNumber = invalidatingEntry.PhysicalVersion != null ? invalidatingEntry.PhysicalVersion.CreationTransactionNumber : invalidatingEntry.LogicalVersion.CreationTransactionNumber;
				}
				var auditTrail = new List<IItemAuditTrailEntry>();

				if (itemAuditTrail != null)
				{
					// auditIndex is not reset, so each audit entry goes to at most one version, in
					// trail order.
					for (; auditIndex < itemAuditTrail.Count; auditIndex++)
					{
						var iat = itemAuditTrail[auditIndex];
						// Stops at the first entry at the bound, or above it unless it was mapped
						// to a number below the bound. Example: bound 6 with the map 8→2 keeps an
						// entry numbered 8 in this version.
						if ((iat.TransactionNumber == firstAfterVersionLogNumber) // Audit is prepend to invalidation transaction
							|| (
								(iat.TransactionNumber > firstAfterVersionLogNumber) &&
								(!itemInvalidationTransactionNumbers.TryGetValue(iat.TransactionNumber, out var invalidatedBy) || // Not overriden later 
								invalidatedBy >= firstAfterVersionLogNumber) // Or overriden after this item got invalidated
							   )
							)
						{
							break;
						}

						// if audit transaction number is less than invalidation transaction number & not overriden  then add in list
						auditTrail.Add(itemAuditTrail[auditIndex]);
					}
				}

				// For later versions whose creation id is still the item's creation log, the id is
				// replaced in turn by the previous version's invalidation log, or a matching
				// audit's log. When neither applies, it comes from the only log entry with that
				// number. If none of these apply, the item's creation id stays.
				if (count > 1 && itemCreationLogId != Guid.Empty && creationTransactionId == itemCreationLogId) // ignore leading audits within initital version, created for ids backward compatibility
				{
					var done = false;
					// for content extended initital version, then the item creation information is stored in region of first version
					if (VersionInfoList.Count > 0 && VersionInfoList[VersionInfoList.Count - 1].InvalidationTransactionNumber == creationTransactionNumber)
					{
						// The previous version ended exactly where this one starts, so its
						// invalidation log is this version's creation log.
						creationTransactionId = VersionInfoList[VersionInfoList.Count - 1].InvalidationLogEntry.Id;
						done = true;
					}

					// The logs ids are saved only on audit entries attached to items
					// So for versions without audit attached 0 should be displayed
					// e.g. on content extension there should be no audit ahead create/previous audit transaction
					// but also Content extension does not only exist on store but also on map and set - in this case there might be some audit at this transaction number
					// so we need to compare the entries as well
					if (!done)
					{
						foreach (var iate in auditTrail)
						{
							if (iate.TransactionNumber == creationTransactionNumber)
							{
								creationTransactionId = iate.TransactionLogEntry.Id;
								done = true;
								break;
							}
						}
					}

					// but also initial store version does not have to have attached audit (well not all cases we know so far -> in case there is no audit then LastMod == Creation)
					if (!done)
					{
						// A number with several or no log entries is ambiguous, so the id is only
						// taken when exactly one entry matches.
						var logEntries = LogMapper.LoadAllByNumber(creationTransactionNumber).ToList();
						if (logEntries.Count == 1)
						{
							creationTransactionId = logEntries[0].Id;
						}
					}
				} // otherwise there is no log associated with the item

				ITransactionLogEntry contentCreationTransaction = null;
				// Loading by id is preferred; the number is the fallback when no id is known.
				if (creationTransactionId != Guid.Empty)
				{
					contentCreationTransaction = LogMapper.Load(creationTransactionId);
				}
				else
				{
					contentCreationTransaction = LogMapper.Load(creationTransactionNumber);
				}

				ITransactionLogEntry versionInvalidationTransaction = null;
				// An empty or final id loads by number. That happens only when the number is below
				// the current-version number; otherwise the log stays null.
				if ((firstVersionInvalidationTransactionIdToLoad != Guid.Empty) && (firstVersionInvalidationTransactionIdToLoad != TransactionLogMapper.FinalTransactionId))
				{
					versionInvalidationTransaction = LogMapper.Load(firstVersionInvalidationTransactionIdToLoad);
				}
				else if (firstVersionInvalidationTransactionNumber < DataItem.CurrentVersionTransactionNumber)
				{
					versionInvalidationTransaction = LogMapper.Load(firstVersionInvalidationTransactionNumber);
				}

				ITransactionLogEntry invalidationTransaction = null;
				if (invalidationTransactionId != Guid.Empty && invalidationTransactionId != TransactionLogMapper.FinalTransactionId)
				{
					invalidationTransaction = LogMapper.Load(invalidationTransactionId);
				}
				else if (invalidationTransactionNumber < DataItem.CurrentVersionTransactionNumber)
				{
					invalidationTransaction = LogMapper.Load(invalidationTransactionNumber);
				}

				// Only the last entry with a physical part is flagged as current.
				var isCurrentVersion = i == loadedPhysicalVersionIndex;

				ITransactionLogEntry itemInvalidationTransaction = null;
				if (versionInvalidationTransactionIdToLoad != Guid.Empty && versionInvalidationTransactionIdToLoad != TransactionLogMapper.FinalTransactionId)
				{
					itemInvalidationTransaction = LogMapper.Load(versionInvalidationTransactionIdToLoad);
				}
				else if (versionInvalidationTransactionNumber < DataItem.CurrentVersionTransactionNumber)
				{
					itemInvalidationTransaction = LogMapper.Load(versionInvalidationTransactionNumber);
				}

				// Each version info gets its own audit sublist. The three invalidation logs can be
				// the same entry or null.
				var versionInfo = new DataItemVersionInfo(
					count,
					contentCreationTransaction,
					versionInvalidationTransaction,
					invalidationTransaction,
					itemInvalidationTransaction,
					creationTransactionNumber,
					firstVersionInvalidationTransactionNumber,
					invalidationTransactionNumber,
					versionInvalidationTransactionNumber,
					auditTrail,
					isPhysicalVersion,
					isLogicalVersion,
					isCurrentVersion);

				VersionInfoList.Add(versionInfo);
			}
			return VersionInfoList;
		}

		/// <summary>
		/// Three bulk loads keyed by child id replace one query per child. Connecting and checking
		/// schema compatibility come first because those loads read the database.
		/// </summary>
		public IDictionary<Guid, IList<IDataItemVersionInfo>> LoadChildrenVersionInfoLists(IParentItem parent)
		{
			ConnectionAdapter.Connect();
			ConnectionAdapter.AssertSchemaReadCompatibility();

			// Physicals
			var physicalVersionListDictionary = GetVersionsOfChildren(parent.Id);
			// Logical parts
			var logicalVersionListDictionary = GetLogicalVersionsOfChildren(parent.Id);
			// Audit trail
			var itemAuditTrailList = ConnectionAdapter.ItemAuditTrailMapper.LoadForChildren(parent.Id, parent.VersionTransactionNumber);

			IDictionary<Guid, IList<IDataItemVersionInfo>> resultDictionary = new Dictionary<Guid, IList<IDataItemVersionInfo>>();
			foreach (var item in parent.Children)
			{
				// Inserted children are skipped and get no key in the result; stored children
				// lacking rows get empty lists, so CreateVersionInfoList always receives non-null
				// lists.
				if (!item.Inserted)
				{
					IList<DataItemVersionDescriptor> physicalVersions;
					if (!physicalVersionListDictionary.TryGetValue(item.Id, out physicalVersions))
					{
						physicalVersions = new List<DataItemVersionDescriptor>();
					}
					IList<LogicalDataItemVersionDescriptor> logicalVersions;
					if (!logicalVersionListDictionary.TryGetValue(item.Id, out logicalVersions))
					{
						logicalVersions = new List<LogicalDataItemVersionDescriptor>();
					}
					IList<IItemAuditTrailEntry> itemAuditTrail;
					if (!itemAuditTrailList.TryGetValue(item.Id, out itemAuditTrail))
					{
						itemAuditTrail = new List<IItemAuditTrailEntry>();
					}
					var versionInfoList = CreateVersionInfoList(item, physicalVersions, logicalVersions, itemAuditTrail);
					resultDictionary.Add(item.Id, versionInfoList);
				}
			}

			return resultDictionary;
		}

		/// <summary>
		/// Returns the larger of the item row's two last-update numbers, or the final transaction
		/// number when no row exists.
		/// </summary>
		public long GetLastTransactionNumber(IDataItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			ConnectionAdapter.Connect();

			var columnValuePairs = new Dictionary<DataColumn, object>();
			columnValuePairs.Add(DatabaseSchema.ItemIdColumn, item.Id);
			var requestedColumns = new List<DataColumn>();
			requestedColumns.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn);
			requestedColumns.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn);
			long lastUpdateTransactionNumber = TransactionLogMapper.FinalTransactionNumber;
			long lastItemUpdateTransactionNumber = TransactionLogMapper.FinalTransactionNumber;
			IDictionary<DataColumn, object> dbValues = CommandManager.SelectFirst(columnValuePairs, requestedColumns);

			// With no row both numbers keep the final value, so Math.Max returns it.
			if (dbValues != null)
			{
				lastUpdateTransactionNumber = (long)dbValues[DatabaseSchema.ItemLastUpdateTransactionNumberColumn];
				lastItemUpdateTransactionNumber = (long)dbValues[DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn];
			}

			return Math.Max(lastUpdateTransactionNumber, lastItemUpdateTransactionNumber);
		}

		/// <summary>
		/// Same result as GetLastTransactionNumber for many items with one query per chunk. Empty
		/// input returns an empty dictionary without connecting.
		/// </summary>
		public IDictionary<IDataItem, long> GetLastTransactionNumbers(IList<IDataItem> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			var dictionary = new Dictionary<IDataItem, long>();
			if (items.Any())
			{
				ConnectionAdapter.Connect();

				// Duplicate references are dropped first. Two distinct objects with the same Id
				// make ToDictionary throw.
				Dictionary<Guid, IDataItem> guidToItem = items.Distinct().ToDictionary(item => item.Id);

				// Ids are queried in IN lists of at most 300 per statement.
				foreach (var itemIdChunks in ChunkEnumerator.GetChunks(guidToItem.Keys, 300))
				{
					var columnValuePairs = new List<QueryExpression>();
					columnValuePairs.Add(new ColumnOperatorInExpression(ConnectionMetadata, DatabaseSchema.ItemIdColumn, "IN", itemIdChunks.Cast<Object>(), 0));
					var requestedColumns = new List<DataColumn>();
					requestedColumns.Add(DatabaseSchema.ItemIdColumn);
					requestedColumns.Add(DatabaseSchema.ItemLastUpdateTransactionNumberColumn);
					requestedColumns.Add(DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn);

					IList<IDictionary<DataColumn, object>> dbValues = CommandManager.Select(columnValuePairs, requestedColumns, new List<OrderColumn>());

					foreach (var row in dbValues)
					{
						// Every row's id and two number columns are type-checked before the casts
						// below.
						CommandManager.CheckResultColumn(row, DatabaseSchema.ItemIdColumn, typeof(Guid));
						CommandManager.CheckResultColumn(row, DatabaseSchema.ItemLastUpdateTransactionNumberColumn, typeof(long));
						CommandManager.CheckResultColumn(row, DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn, typeof(long));

						Guid itemId = (Guid)row[DatabaseSchema.ItemIdColumn];
						IDataItem item = guidToItem[itemId];

						long lastUpdateTransactionNumber = (long)row[DatabaseSchema.ItemLastUpdateTransactionNumberColumn];
						long lastItemUpdateTransactionNumber = (long)row[DatabaseSchema.ItemLastItemUpdateTransactionNumberColumn];

						dictionary[item] = Math.Max(lastUpdateTransactionNumber, lastItemUpdateTransactionNumber);
					}
				}

				// Items with no stored row get the final transaction number, as the single-item
				// method does.
				foreach (var item in items.Except(dictionary.Keys.ToList()))
				{
					dictionary[item] = TransactionLogMapper.FinalTransactionNumber;
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Counts rows with the item's id. The count is limited to the current version only when
		/// asked for and the item's type is versioned.
		/// </summary>
		public bool ItemExists(IDataItem item, bool currentVersion)
		{
			ConnectionAdapter.Connect();

			var selection = new List<QueryExpression>();
			selection.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.ItemIdColumn, item.Id, 0));

			var resultColumn = new SelectExpression(SyntaxHelper, "COUNT", "COUNT(1)", typeof(int));

			currentVersion = currentVersion && ItemTypeCollection.KnownTypes[item.GetType()].IsVersioned;

			if (currentVersion)
			{
				// A version is current when created at or before the current-version number and
				// invalidated after it.
				selection.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, DataItem.CurrentVersionTransactionNumber, "<=", 1));
				selection.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, DataItem.CurrentVersionTransactionNumber, ">", 2));
			}
			int result = CommandManager.SelectScalar<int>(selection, resultColumn);
			return result > 0;
		}

		/// <summary>
		/// Returns the highest sibling transaction number over the parent's children whose versions
		/// are invalidated after the current-version number.
		/// </summary>
		public long GetLastChildrenTransactionNumber(IDataItem parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			ConnectionAdapter.Connect();
			ConnectionAdapter.AssertSchemaReadCompatibility();

			var culture = CultureInfo.InvariantCulture;
			// The doubled braces survive the first Format as {0} and {1}, which the command fills
			// from the PARENT and TXNNO parameters in that order.
			var commandTextFormat = "SELECT MAX({0}) FROM {1} WHERE {2} = {{0}} AND {3} > {{1}}";

			string commandText = String.Format(
				culture,
				commandTextFormat,
				SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionLastSiblingsTransactionNumberColumn),
				SyntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable),
				SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionParentIdColumn),
				SyntaxHelper.GetQualifiedColumnName(DatabaseSchema.VersionInvalidateTransactionNumberColumn));

			var typeConverters = CommandManager.TypeConverters;

			var commandParameters = new List<CommandParameter>()
			{
				new CommandParameter(typeConverters, "PARENT", parent.Id),
				new CommandParameter(typeConverters, "TXNNO", DataItem.CurrentVersionTransactionNumber)
			};

			// SQL MAX yields NULL when no row matches; the final transaction number is passed as
			// the third argument for that case.
			return CommandManager.SelectScalar<long>(commandText, commandParameters, TransactionLogMapper.FinalTransactionNumber);
		}

		/// <summary>
		/// Checks both arguments and then always throws; derived mappers override it to support
		/// hashing.
		/// </summary>
		public virtual void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			throw new NotSupportedException();
		}

		public System.Version LoadTypeVersion(DataItem item)
		{
			// Older schemas have no type version column, so every item gets the common minimum
			// type version.
			if (PresentSchemaVersion >= SchemaVersions.VersionWithTypeVersion)
			{
				Guid id = item.Id;
				var transactionNumber = item.VersionTransactionNumber;

				var whereClauses = new List<QueryExpression>();
				// Selects the type version of the version row valid at the item's version
				// transaction number.
				whereClauses.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionCreateTransactionNumberColumn, transactionNumber, "<=", 0));
				whereClauses.Add(new ColumnOperatorValueExpression(ConnectionMetadata, DatabaseSchema.VersionInvalidateTransactionNumberColumn, transactionNumber, ">", 1));
				whereClauses.Add(new ColumnEqualsValueExpression(ConnectionMetadata, DatabaseSchema.VersionItemIdColumn, id, 2));

				Object typeVersionObject = CommandManager.SelectScalar(whereClauses, DatabaseSchema.VersionTypeVersionColumn);

				// A missing row or non-string value gives null here, and the Version constructor
				// throws on null.
				return new System.Version(typeVersionObject as string);
			}
			else
			{
				return DataItem.CommonMinimumTypeVersion;
			}
		}

		/// <summary>
		/// The key combines the parent id, this mapper's TypeId and the parent relation. An item
		/// without a parent throws.
		/// </summary>
		public ChildCollectionKey GetContainingCollectionKey(IDataItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (item.Parent == null)
			{
				throw new InvalidOperationException();
			}

			return new ChildCollectionKey(item.Parent.Id, TypeId, item.ParentRelation);
		}

		/// <summary>
		/// Same key as GetContainingCollectionKey, but built from the parent and relation the item
		/// had before it moved.
		/// </summary>
		public ChildCollectionKey GetOldContainingCollectionKey(DataItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (item.OldParent == null)
			{
				throw new InvalidOperationException();
			}

			return new ChildCollectionKey(item.OldParent.Id, TypeId, item.OldParentRelation);
		}

		/// <summary>
		/// The order rows of the list the item is in, from index start to the end: the position
		/// of each item of the list. The base rows hold no transaction numbers (0 to the final
		/// transaction); the vault sets them when it stores the order.
		/// </summary>
		public virtual IEnumerable<ItemOrderTransferData> GetContainingCollectionOrder(IDataItem item, int start)
		{
			// As an iterator, these argument checks run only when enumeration starts, not when the
			// method is called. A start at or past the list end yields nothing.
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (item.Parent == null)
			{
				throw new InvalidOperationException();
			}

			var list = item.ContainingList;
			for (int i = start; i < list.Count; i++)
			{
				yield return new ItemOrderTransferData
				{
					Index = i,
					ChildId = list[i].Id,
					CreateTransactionNumber = 0,
					InvalidateTransactionNumber = TransactionLogMapper.FinalTransactionNumber
				};
			}
		}

		/// <summary>
		/// The order rows of the list a moved item left: every item of the item's type and
		/// relation under the old parent.
		/// </summary>
		public virtual IEnumerable<ItemOrderTransferData> GetOldContainingCollectionOrder(IDataItem item)
		{
			// Checks here also run only once enumeration begins.
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Items that are not DataItem fail this cast; the old parent must be valid and set.
			var dataItem = (DataItem)item;
			if (!dataItem.OldParentIsValid || dataItem.OldParent == null)
			{
				throw new InvalidOperationException();
			}

			// The list is taken for the item's runtime type and old relation, and indexes start at
			// 0.
			var children = (ChildCollection)dataItem.OldParent.Children;
			var list = children.GetList(item.GetType(), dataItem.OldParentRelation);
			for (int i = 0; i < list.Count; i++)
			{
				yield return new ItemOrderTransferData
				{
					Index = i,
					ChildId = list[i].Id,
					CreateTransactionNumber = 0,
					InvalidateTransactionNumber = TransactionLogMapper.FinalTransactionNumber
				};
			}
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Returns the same list as SimpleItemMappers; being virtual, derived mappers can expose a
		/// different set.
		/// </summary>
		protected virtual IEnumerable<SimpleItemMapper> AvailableItemMappers
		{
			get
			{
				return m_SimpleItemMappers;
			}
		}

		protected List<SimpleItemMapper> SimpleItemMappers
		{
			get
			{
				return m_SimpleItemMappers;
			}
		}

		/// <summary>
		/// The log mapper is built on first use with this mapper's CommandManager and then reused
		/// for every later log load.
		/// </summary>
		protected TransactionLogMapper LogMapper
		{
			get
			{
				if (m_LogMapper == null)
				{
					m_LogMapper = new TransactionLogMapper(CommandManager, this);
				}

				return m_LogMapper;
			}
		}

		/// <summary>
		/// Overridable list of known extensible data types, backed by the field.
		/// </summary>
		protected virtual IEnumerable<Type> ExtensibleDataKnownTypes
		{
			get
			{
				return m_ExtensibleDataKnownTypes;
			}
		}

		/// <summary>
		/// Derived mappers can override this type; the default is ExtensibleItemData.
		/// </summary>
		protected virtual Type ExtensibleDataUnknownType => typeof(ExtensibleItemData);

		#endregion Properties
	}
}
