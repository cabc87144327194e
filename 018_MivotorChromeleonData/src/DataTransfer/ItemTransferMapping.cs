/*
 * Packs a data item, the child items it reaches and their versions, audit trail and referenced
 * transactions, identities and roles into one SaveCommand, and separately packs access control
 * lists with the identities and roles they name. CreateTransferData picks a walk from the options.
 * One walk maps only each item's current state. The other loads every stored version of each item
 * and merges child order entries across versions. Both walks recurse into children and add every
 * reference to one shared TransactionsIdentitiesRoles accumulator, which is copied into the
 * command only after the walk ends. Progress is reported through nested MappingProgress ranges,
 * and a callback that returns false aborts the whole walk, which makes CreateTransferData return
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	/// <summary>
	/// The four mappers are created once in the constructor and reused by every call; each
	/// CreateTransferData call builds its own command and accumulator.
	/// </summary>
	public class ItemTransferMapping
	{
		public ItemTransferMapping()
		{
			this.DataMapping = new DataTransferMapping();
			AccessControlMapper = new AccessControlTransferMapper();
			IdentityMapper = new IdentityDataMapper();
			RoleMapper = new RoleDataMapper();
		}

		private DataTransferMapping DataMapping { get; set; }
		private AccessControlTransferMapper AccessControlMapper { get; set; }
		private IdentityDataMapper IdentityMapper { get; set; }
		private RoleDataMapper RoleMapper { get; set; }

		/// <summary>
		/// With the default options both versions and audit trail are included. A null includeChild
		/// takes every child. The callback gets values from 0 to 100 and can return false to
		/// cancel, in which case the result is null rather than a partial command.
		/// </summary>
		public SaveCommand CreateTransferData(IDataItem item, TransferDataOptions options = TransferDataOptions.IncludeVersions | TransferDataOptions.IncludeDataAuditTrail, Predicate<IDataItem> includeChild = null, Predicate<double> progressCallback = null)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			SaveCommand cmd = new SaveCommand();
			TransactionsIdentitiesRoles txnUsersRoles = new TransactionsIdentitiesRoles();
			try
			{
				// set initial progress
				MappingProgress progress = new MappingProgress(progressCallback, 0, 100);
				// Even this first report can cancel, before any item is mapped.
				progress.Invoke(0);

				// add each item to command
				if ((options & TransferDataOptions.IncludeVersions) != 0)
					AddItemToCommandVersioned(cmd, options, txnUsersRoles, item, includeChild, progress);
				else
					AddItemToCommand(cmd, options, txnUsersRoles, item, includeChild, progress);
			}
			catch (CancelledException)
			{
				// cancelled in progress callback
				return null;
			}

			// set all users, roles and transaction logs
			cmd.ImportedTransactionLogs.AddMany(txnUsersRoles.Transactions.Values);
			// These are copied after the recursion so that references gathered from every item and
			// version land in the command together.
			cmd.Identities.AddMany(txnUsersRoles.Identities.Values);
			cmd.Roles.AddMany(txnUsersRoles.Roles.Values);

			return cmd;
		}

		/// <summary>
		/// effectiveAcl chooses between the list computed by AccessCheck and the folder's own list.
		/// A null list becomes empty, which gives a result with no entries, identities or roles.
		/// </summary>
		public AccessControlListData CreateAccessControlTransferData(IFolder folder, bool effectiveAcl)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");

			IList<IAccessControlEntry> acl;
			if (effectiveAcl)
				acl = AccessCheck.GetEffectiveAccessControlList(folder);
			else
				acl = folder.AccessControlList;

			if (acl == null)
				acl = new IAccessControlEntry[] { };
			
			return CreateAccessControlTransferData(acl);
		}

		/// <summary>
		/// Entries are kept one per input entry, in input order, but identities and roles are
		/// deduplicated by Id. For example, three entries for one identity with two distinct roles
		/// give 3 entries, 1 identity and 2 roles.
		/// </summary>
		public AccessControlListData CreateAccessControlTransferData(IEnumerable<IAccessControlEntry> acl)
		{
			AccessControlListData result = new AccessControlListData();

			Dictionary<Guid, IdentityData> identities = new Dictionary<Guid, IdentityData>();
			Dictionary<Guid, RoleData> roles = new Dictionary<Guid, RoleData>();
			foreach (IAccessControlEntry entryObj in acl)
			{
				AccessControlEntryData entryData = AccessControlMapper.ObjectToTransfer(entryObj);
				result.Entries.Add(entryData);

				IdentityData identityData = IdentityMapper.ObjectToTransfer(entryObj.Identity);
				identities[identityData.Id] = identityData;

				RoleData roleData = RoleMapper.ObjectToTransfer(entryObj.Role);
				roles[roleData.Id] = roleData;
			}

			result.ReferencedIdentities.AddMany(identities.Values);
			result.ReferencedRoles.AddMany(roles.Values);
			
			return result;
		}

		/// <summary>
		/// Flat walk that maps only the current version of the item and of each included child. It
		/// uses DataItem.VersionInfo directly, so the item is cast to DataItem.
		/// </summary>
		private void AddItemToCommand(SaveCommand cmd, TransferDataOptions options,
		                              TransactionsIdentitiesRoles txnUsersRoles,
		                              IDataItem item, Predicate<IDataItem> includeChild,
		                              MappingProgress progress)
		{
			// count items to process
			int totalItemCount = 1;
			IParentItem parent = item as IParentItem;
			if (parent != null)
				totalItemCount += parent.Children.Count;

			// add transaction, user and role data
			bool includeAuditTrail = !((options & TransferDataOptions.IncludeDataAuditTrail) == 0);
			// Audit-trail references are gathered only when that option is set, while the
			// versioned references of the current state are always added.
			TransactionsIdentitiesRoles gotTxnUsersRoles = DataMapping.GetReferencedTransactionsIdentitiesRoles(item, includeAuditTrail);
			TransactionsIdentitiesRoles gotVersionTxnUsersRoles = DataMapping.GetReferencedVersionedTransactionsIdentitiesRoles(item);
			txnUsersRoles.Add(gotTxnUsersRoles);
			txnUsersRoles.Add(gotVersionTxnUsersRoles);

			// add item simple data
			DataItem concreteItem = item as DataItem;
			ItemTransferData itemTransferData = DataMapping.CreateItemTransferData(item, true);
			IList<SimpleItemTransferData> simpleChildrenTransferData = DataMapping.CreateSimpleChildrenTransferData(item);
			itemTransferData.SimpleItems = simpleChildrenTransferData;
			cmd.ItemData.Add(itemTransferData);

			// add current version
			VersionTransferData currentVersionTransferData = DataMapping.CreateVersionTransferData(item, concreteItem.VersionInfo, true);
			cmd.VersionData.Add(currentVersionTransferData);

			// add logical version
			LogicalVersionTransferData logicalVersionTransferData = DataMapping.CreateLogicalVersionTransferData(item, concreteItem.VersionInfo, false);
			cmd.LogicalVersionData.Add(logicalVersionTransferData);

			// add audit trail
			if (includeAuditTrail)
			{
				IList<SharedAuditTrailTransferData> auditTrailTransferData = DataMapping.CreateAuditTrailTransferData(item);
				cmd.ObjectAuditTrailEntries.AddMany(auditTrailTransferData);
			}
			
			// update progress
			progress.Invoke(100.0 / totalItemCount);

			// add child items simple data
			int processedChildCount = 0;
			// Progress is split into equal slots, one for the item and one for each child, whether
			// or not the child is included. With the range 0–100 and three children the step is
			// 25: the item reports 25, and children get 25–50, 50–75 and 75–100. An excluded child
			// still advances processedChildCount, so its slot is skipped.
			if (parent != null)
			{
				ChildCollection children = parent.Children as ChildCollection;
				foreach (ItemList itemList in children.Lists)
				{
					if (itemList.Count > 0)
					{
						ItemType itemType = ItemTypeCollection.KnownTypes[itemList.Type];
						IList<ItemOrderTransferData> childOrder = null;
						// Ordered child types get one order list, keyed by parent id, item type id
						// and relation type, which the loop fills as included children are mapped.
						if (itemType.IsOrdered)
						{
							childOrder = new List<ItemOrderTransferData>();
							ParentChildRelationType relationType = itemList.RelationType;
							ChildCollectionKey key = new ChildCollectionKey(parent.Id, itemType.ItemTypeId, relationType);
							cmd.ItemOrder.Add(key, childOrder);
						}
						foreach (IDataItem child in itemList)
						{
							// update progress
							processedChildCount++;
							if (includeChild == null || includeChild(child))
							{
								double step = (progress.Max - progress.Min) / totalItemCount;
								double childMin = progress.Min + step * processedChildCount;
								double childMax = childMin + step;
								MappingProgress childProgress = new MappingProgress(progress.Callback, childMin, childMax);

								AddItemToCommand(cmd, options, txnUsersRoles, child, includeChild, childProgress);

								if (childOrder != null)
								{
									// The index is the count of included children so far, so
									// excluded children leave no gaps. Transaction numbers are
									// left at zero because only the current state is being sent.
									ItemOrderTransferData orderItem = new ItemOrderTransferData
									{
										Index = childOrder.Count,
										ChildId = child.Id,
										CreateTransactionNumber = 0,
										InvalidateTransactionNumber = 0,
									};
									childOrder.Add(orderItem);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Versioned walk. The item is finished across all its versions before any child is
		/// visited. Children found in any version are queued once and recursed into afterwards.
		/// </summary>
		private void AddItemToCommandVersioned(SaveCommand cmd, TransferDataOptions options,
		                              TransactionsIdentitiesRoles txnUsersRoles,
		                              IDataItem item, Predicate<IDataItem> includeChild,
		                              MappingProgress progress)
		{
			bool includeAuditTrail = !((options & TransferDataOptions.IncludeDataAuditTrail) == 0);

			// add transaction, user and role data
			TransactionsIdentitiesRoles gotTxnUsersRoles = DataMapping.GetReferencedTransactionsIdentitiesRoles(item, includeAuditTrail);
			txnUsersRoles.Add(gotTxnUsersRoles);

			// add item simple data
			ItemTransferData itemTransferData = DataMapping.CreateItemTransferData(item, true);
			Dictionary<Guid, SimpleItemTransferData> uniqueSimpleItems = new Dictionary<Guid, SimpleItemTransferData>();
			cmd.ItemData.Add(itemTransferData);

			// get all versions to process
			DataItem concreteItem = item as DataItem;
			IList<IDataItemVersionInfo> allVersions;
			// An inserted item has no stored history, so a single version info is built from its
			// creation log entry and the final transaction numbers. A folder has no VersionInfo
			// and gets -1 as its creation number.
			if (item.Inserted)
			{
				// item is inserted, only create transfer data for the current version
				// (there are none for other versions to process because these are created later when item is saved to source)
				long createTxnNo;
				if (concreteItem.VersionInfo != null) // for normal item
					createTxnNo = concreteItem.VersionInfo.CreationTransactionNumber;
				else // for folder
					createTxnNo = -1;
				var currentVersionInfo = new DataItemVersionInfo(1,
						item.CreationLogEntry, null, null, null,
						createTxnNo, TransactionLogMapper.FinalTransactionNumber, TransactionLogMapper.FinalTransactionNumber, TransactionLogMapper.FinalTransactionNumber,
						new List<IItemAuditTrailEntry>(), true, true, true);
				allVersions = new List<IDataItemVersionInfo> { currentVersionInfo };
			}
			else
			{
				// item is saved to source, create transfer data for all versions
				allVersions = concreteItem.FullVersionInfoList;
			}
			// Versions are processed newest first, by creation transaction number, which the order
			// merge below depends on.
			if (allVersions.Count > 1)
				allVersions = allVersions.OrderByDescending(info => info.CreationTransactionNumber).ToList();
			
			// add transfer data for each version
			List<IDataItem> toBeProcessedItems = new List<IDataItem>();
			// Keeps the includeChild decision for each child id, so the predicate runs once per id
			// in this call and each child is queued at most once.
			Dictionary<Guid, bool> addedChild = new Dictionary<Guid, bool>();
			IDataSourceAdapter adapter = concreteItem.ConnectionAdapter as IDataSourceAdapter;
			foreach (IDataItemVersionInfo versionInfo in allVersions)
			{
				// load item version
				long taggingTxnNo = GetTaggingTxnNo(versionInfo.CreationTransactionNumber, versionInfo.InvalidationTransactionNumber);
				// A version that cannot be loaded as a DataItem is skipped without adding any data
				// for it.
				DataItem version = LoadVersion(adapter, item, taggingTxnNo) as DataItem;
				if (version == null)
					continue;

				// add transaction, user and role data
				TransactionsIdentitiesRoles gotVersionTxnUsersRoles = DataMapping.GetReferencedVersionedTransactionsIdentitiesRoles(version);
				TransactionsIdentitiesRoles gotReferencedTxnUsersRoles = DataMapping.GetReferencedTransactionsIdentities(versionInfo);
				txnUsersRoles.Add(gotVersionTxnUsersRoles);
				txnUsersRoles.Add(gotReferencedTxnUsersRoles);

				// add version physical data
				if (versionInfo.IsPhysicalVersion)
				{
					VersionTransferData versionTransferData = DataMapping.CreateVersionTransferData(version, versionInfo, true);
					cmd.VersionData.Add(versionTransferData);
				}

				// add version logical data
				if (versionInfo.IsLogicalVersion)
				{
					LogicalVersionTransferData logicalVersionTransferData = DataMapping.CreateLogicalVersionTransferData(version, versionInfo, false);
					cmd.LogicalVersionData.Add(logicalVersionTransferData);
				}

				// add item simple data
				var simpleItems = DataMapping.CreateSimpleChildrenTransferData(version);
				// Keyed by id across versions. When an id appears in several versions, the entry
				// from the last processed (oldest) version is the one kept.
				foreach (var simpleItem in simpleItems)
					uniqueSimpleItems[simpleItem.Id] = simpleItem;

				// add child items simple data
				IParentItemInternal parent = version as IParentItemInternal;
				if (parent != null)
				{
					ChildCollection children = parent.Children as ChildCollection;
					foreach (ItemList itemList in children.Lists)
					{
						if (itemList.Count > 0)
						{
							Type itemTypeId = itemList.Type;
							IList<ItemOrderTransferData> childOrder = null;
							// Ordering is decided here by IOrderedItem assignability, and the key
							// uses item.Id. As a result, every version of the item shares one
							// order list, reused through TryGetValue.
							if (typeof(IOrderedItem).IsAssignableFrom(itemTypeId))
							{
								ItemTypeId itemTypeIdTransferData = ItemTypeCollection.KnownTypes[itemTypeId].ItemTypeId;
								ParentChildRelationType relationType = itemList.RelationType;
								var key = new ChildCollectionKey(item.Id, itemTypeIdTransferData, relationType);
								if (!cmd.ItemOrder.TryGetValue(key, out childOrder))
								{
									childOrder = new List<ItemOrderTransferData>();
									cmd.ItemOrder.Add(key, childOrder);
								}
							}
							// The index restarts at 0 for each version and list and counts only
							// included children. Each entry carries that version's creation and
							// invalidation numbers.
							int index = 0;
							foreach (IDataItem child in itemList)
							{
								bool include;
								if (!addedChild.TryGetValue(child.Id, out include))
								{
									include = includeChild == null || includeChild(child);
									addedChild.Add(child.Id, include);
									if (include)
										toBeProcessedItems.Add(child);
								}

								// An excluded child gets no order entry, though it was still
								// checked against the predicate once.
								if (childOrder != null)
								{
									if (include)
									{
										var orderItem = new ItemOrderTransferData
										{
											Index = index++,
											ChildId = child.Id,
											CreateTransactionNumber = versionInfo.CreationTransactionNumber,
											InvalidateTransactionNumber = versionInfo.InvalidationTransactionNumber,
										};
										childOrder.Add(orderItem);
									}
								}
							}
						}
					}
				}
			}

			// set amalgamated simple items
			if (uniqueSimpleItems.Count > 0)
				itemTransferData.SimpleItems = uniqueSimpleItems.Values.ToList();

			// amalgamate the item order list
			foreach (var childOrders in cmd.ItemOrder.Values)
			{
				// Walks every order list in the command, including those from items mapped
				// earlier. Entries whose invalidation number is final are never merged. A later
				// entry for the same child and index whose validity reaches back to an earlier
				// entry's creation is folded into that earlier entry. For example, (X, index 0,
				// 10–20) followed by (X, index 0, 5–10) becomes one entry spanning 5–20.
				var childDict = new Dictionary<Guid, ItemOrderTransferData>();
				for (int index = 0; index < childOrders.Count; index++)
				{
					var child = childOrders[index];
					if (child.InvalidateTransactionNumber != Mivotor.Chromeleon.Data.Common.TransactionConstants.FinalTransactionNumber)
					{
						ItemOrderTransferData oldChild;
						if (childDict.TryGetValue(child.ChildId, out oldChild) &&
							child.Index == oldChild.Index &&
							child.InvalidateTransactionNumber >= oldChild.CreateTransactionNumber)
						{
							oldChild.CreateTransactionNumber = child.CreateTransactionNumber;
							// Removing the entry and decrementing index keeps the loop on the
							// element that moved into this position.
							childOrders.RemoveAt(index);
							index--;

							child = oldChild;
						}

						// The merged entry is stored back, so a third older version can extend the
						// same span again.
						childDict[child.ChildId] = child;
					}
				}
			}

			// add audit trail
			if (includeAuditTrail)
			{
				// The audit trail is taken from the item itself, not from its loaded versions.
				IList<SharedAuditTrailTransferData> auditTrailTransferData = DataMapping.CreateAuditTrailTransferData(item);
				cmd.ObjectAuditTrailEntries.AddMany(auditTrailTransferData);
			}
			
			// update progress
			int totalItemCount = toBeProcessedItems.Count + 1;
			// The item's own slot is reported only after all its versions are mapped. Each queued
			// child then gets an equal slot of the remaining range, as in the flat walk.
			progress.Invoke(100.0 / totalItemCount);
			int processedChildCount = 0;

			// process items
			foreach (var toBeProcessedItem in toBeProcessedItems)
			{
				processedChildCount++;

				// update progress
				double step = (progress.Max - progress.Min) / totalItemCount;
				double childMin = progress.Min + step * processedChildCount;
				double childMax = childMin + step;
				MappingProgress childProgress = new MappingProgress(progress.Callback, childMin, childMax);

				AddItemToCommandVersioned(cmd, options, txnUsersRoles, toBeProcessedItem, includeChild, childProgress);
			}
		}

		/// <summary>
		/// A version whose invalidation number is final is the current one and maps to the
		/// CurrentVersionTransactionNumber sentinel, which lets LoadVersion return the in-memory
		/// item.
		/// </summary>
		private long GetTaggingTxnNo(long createTxnNo, long invalidateTxnNo)
		{
			// get tagging txn no for finding version
			long taggingTxnNo;
			if (invalidateTxnNo == Mivotor.Chromeleon.Data.Common.TransactionConstants.FinalTransactionNumber)
				taggingTxnNo = Mivotor.Chromeleon.Data.DataItem.CurrentVersionTransactionNumber;
			else
				// by either create txn or invalidate txn, because invalidate txn of a version must be create txn of next version
				taggingTxnNo = createTxnNo;
			return taggingTxnNo;
		}

		/// <summary>
		/// Any other number is passed to the adapter, which looks up the version by that
		/// transaction number.
		/// </summary>
		private IDataItem LoadVersion(IDataSourceAdapter sourceAdapter, IDataItem currentVersion, long txnNo)
		{
			// avoid re-loading, one less index read
			if (txnNo == DataItem.CurrentVersionTransactionNumber)
				return currentVersion;
			else
				return sourceAdapter.LoadVersion(currentVersion, txnNo);
		}

		/// <summary>
		/// Maps a local progress of 0–100 into the range [Min, Max] and clamps the result to 0–100.
		/// For example, with Min 25 and Max 50, a local 40 gives 25 + 25 × 0.4 = 35.
		/// </summary>
		private class MappingProgress
		{
			public MappingProgress(Predicate<double> callback, double min, double max)
			{
				this.Callback = callback;
				this.Min = min;
				this.Max = max;
			}
				
			public void Invoke(double progress)
			{
				double realProgress = Min + (Max - Min) * progress / 100;
				realProgress = Math.Max(Math.Min(realProgress, 100), 0);
				if (Callback != null)
				{
					// A false result throws, which unwinds every nested call up to
					// CreateTransferData.
					bool r = Callback(realProgress);
					if (!r)
						throw new CancelledException();
				}
			}
				
			public Predicate<double> Callback { get; private set; }
			public double Min { get; private set; }
			public double Max { get; private set; }
		}

		/// <summary>
		/// Thrown only by MappingProgress.Invoke and caught in CreateTransferData, so it never
		/// leaves this class's public methods.
		/// </summary>
		internal class CancelledException : Exception
		{ }
	}
}
