using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents a common base-class for all items (projects, methods, etc.) of the library.
	/// </summary>
	public abstract partial class DataItem : IDataItem, INotifyPropertyChanged, ICmSerializable, ICacheable
	{
		/// <summary>
		/// Gets the referenced versioned transactions as a collection.
		/// </summary>
		/// <returns>A non-null collection of <see cref="ITransactionLogEntry">transaction log entries</see>.</returns>
		internal ICollection<ITransactionLogEntry> GetReferencedVersionedTransactions()
		{
			return (GetReferencedVersionedTransactionsImpl().Values);
		}

		/// <summary>
		/// Gets the additional referenced identities that are not directly part of IDataItem.
		/// </summary>
		/// <returns>A non-null IEnumerable.</returns>
		internal virtual IEnumerable<IIdentity> GetAdditionalReferencedIdentities()
		{
			return (AccessControlList != null ? AccessControlList.GetReferencedIdentities() : new List<IIdentity>());
		}

		/// <summary>
		/// Gets the additional referenced identities of versions that are not directly part of IDataItem.
		/// </summary>
		/// <returns>A non-null IEnumerable.</returns>
		internal virtual IEnumerable<IIdentity> GetAdditionalReferencedVersionedIdentities()
		{
			var versionInfoACL = (VersionInfo != null) ? AccessControlList : null;
			return (versionInfoACL != null ? versionInfoACL.GetReferencedIdentities() : new List<IIdentity>());
		}

		/// <summary>
		/// Gets the referenced roles as a collection.
		/// </summary>
		/// <returns>A non-null collection of roles.</returns>
		internal virtual IEnumerable<IRole> GetReferencedRoles()
		{
			return (AccessControlList != null ? AccessControlList.GetReferencedRoles() : new List<IRole>());
		}

		/// <summary>
		/// Gets the transactions that reference this data item. Note: The temporary invalidation transactions are
		/// currently not added to this item, as they do not fit into the <see cref="ItemData.PreviousTransactions"/>
		/// collection.
		/// </summary>
		/// <param name="includeAuditTrail">Whether to include the transactions of the item audit trail (entries of the
		/// <see cref="ItemAuditTrail"/> collection).</param>
		/// <returns>A non-null collection of <see cref="ITransactionLogEntry">transaction log entries</see>.</returns>
		protected virtual Dictionary<Guid, ITransactionLogEntry> GetReferencedTransactionsImpl(bool includeAuditTrail)
		{
			// Entries are keyed by transaction Id. A transaction that is both the creation and the
			// last update appears only once, and audit-trail entries with the same Id replace
			// earlier ones.
			var transactions = new Dictionary<Guid, ITransactionLogEntry>();
			var baseData = BaseData;
			if (baseData.CreationLogEntry != null)
			{
				transactions[baseData.CreationLogEntry.Id] = baseData.CreationLogEntry;
			}
			if (baseData.LastUpdateLogEntry != null)
			{
				transactions[baseData.LastUpdateLogEntry.Id] = baseData.LastUpdateLogEntry;
			}
			if (includeAuditTrail)
			{
				foreach (var e in ItemAuditTrail)
				{
					transactions[e.TransactionLogEntry.Id] = e.TransactionLogEntry;
				}
			}
			return (transactions);
		}

		/// <summary>
		/// Gets the referenced versioned transactions as a dictionary.
		/// </summary>
		/// <returns>A non-null dictionary of <see cref="ITransactionLogEntry">transaction log entries</see>.</returns>
		protected virtual Dictionary<Guid, ITransactionLogEntry> GetReferencedVersionedTransactionsImpl()
		{
			// Keyed by Id, so several version log entries that refer to the same transaction
			// collapse into one entry.
			var transactions = new Dictionary<Guid, ITransactionLogEntry>();
			if (VersionCreationLogEntry != null)
			{
				transactions[VersionCreationLogEntry.Id] = VersionCreationLogEntry;
			}
			if (VersionInvalidationLogEntry != null)
			{
				transactions[VersionInvalidationLogEntry.Id] = VersionInvalidationLogEntry;
			}

			var versionInfo = VersionInfo;
			if (versionInfo != null)
			{
				if (versionInfo.CreationLogEntry != null)
				{
					transactions[versionInfo.CreationLogEntry.Id] = versionInfo.CreationLogEntry;
				}
				if (versionInfo.InvalidationLogEntry != null)
				{
					transactions[versionInfo.InvalidationLogEntry.Id] = versionInfo.InvalidationLogEntry;
				}
				if (versionInfo.PhysicalInvalidationLogEntry != null)
				{
					transactions[versionInfo.PhysicalInvalidationLogEntry.Id] = versionInfo.PhysicalInvalidationLogEntry;
				}
				if (versionInfo.LogicalInvalidationLogEntry != null)
				{
					transactions[versionInfo.LogicalInvalidationLogEntry.Id] = versionInfo.LogicalInvalidationLogEntry;
				}
			}
			return (transactions);
		}

		/// <summary>
		/// Gets the <see cref="IRawFileDataSource">data source</see> associated with this item. The data type assumed
		/// by this method is IChromatogram.
		/// </summary>
		/// <returns>A data source that refers to raw data files.</returns>
		internal IDataSource GetCurrentRawFileDataSource()
		{
			var dataSource = DataSource;
			if (dataSource == null)
			{
				// When the item has no DataSource itself, the cached version of the same Id and
				// transaction number is tried first, then the parent chain. The recursion
				// dereferences Parent as DataItem, so a root item without a DataSource needs a
				// cached entry.
				var cachedItem = Cache.GetCachedItem(Id, CurrentVersionTransactionNumber);
				if (cachedItem != null)
				{
					dataSource = cachedItem.DataSource;
				}
				else
				{
					var parentItem = Parent as DataItem;
					dataSource = parentItem.GetCurrentRawFileDataSource();
				}
			}
			return (dataSource);
		}

		/// <summary>
		/// Gets the <see cref="ISequence">sequence</see> associated with this item. The data type assumed
		/// by this method is IChromatogram.
		/// </summary>
		/// <returns>A sequence type item if this item belongs to a Sequence, otherwise null.</returns>
		internal ISequence GetCurrentSequence()
		{
			var sequence = Sequence;
			if (sequence == null)
			{
				// Same lookup order as GetCurrentRawFileDataSource: the item itself, then the
				// cached item, then the parent chain.
				var cachedItem = Cache.GetCachedItem(Id, CurrentVersionTransactionNumber);
				if (cachedItem != null)
				{
					sequence = cachedItem.Sequence;
				}
				else
				{
					var parentItem = Parent as DataItem;
					sequence = (parentItem != null) ? parentItem.GetCurrentSequence() : null;
				}
			}
			return (sequence);
		}

		protected void MoveToInternal(int index, IParentItem parent, ParentChildRelationType relationType)
		{
			MoveToInternal(index, parent, relationType, false);
		}

		/// <summary>
		/// Moves this item to a new parent or position. Order matters: checks that leave state
		/// alone run first, then access and transaction checks, then deletion, name and child-type
		/// checks, then enlistment, and the structural change runs last. An exception before the
		/// try block leaves the lists untouched; inside it the cache transaction is rolled back,
		/// but only when a persistent item is involved.
		/// </summary>
		protected virtual void MoveToInternal(int index, IParentItem parent, ParentChildRelationType relationType,
			bool recursionHint)
		{
			//--- Do some initial checks (which perform nothing, if MoveTo does nothing) ---
			// Make sure that we have actual data (if currently not available)
			CheckIfOutdated();

			// Check if something would really change (if not, do nothing)
			if ((parent == Parent) && !((this is IOrderedItem) && (Parent != null) && (index != ContainingList.IndexOf(this))))
			{
				return;
			}

			//--- Do more unobtrusive checks that don't affect the state (possibly throwing exceptions)
			// Check move/add/remove restrictions (persistent item only):
			var oldDataItemParent = Parent as DataItem;
			var newDataItemParent = parent as DataItem;
			// The move counts as transactional if this item, the old parent or the new parent is
			// persistent. Only fully temporary moves skip the access check and the cache
			// transaction.
			var isOldOrNewParentPersistent = IsPersistent || (oldDataItemParent != null && oldDataItemParent.IsPersistent) || (newDataItemParent != null && newDataItemParent.IsPersistent);
			// A persistent item may not be moved under a temporary parent. Moving a temporary item
			// under a persistent parent is allowed and brings the whole move into a transaction.
			if (IsPersistent && newDataItemParent != null && !newDataItemParent.IsPersistent)
			{
				throw new InvalidOperationException(ErrorMessages.ParentIsTemporary);
			}

			// Gather all items that need to be changed in this transaction (this-item + children + children-of-children...)
			CacheTransaction cacheTransaction = CacheTransaction;
			// The descendant list is copied once up front. Later enlistment and marking all use
			// this same set, even if the children change while the move runs.
			List<IDataItem> affectedDescendants = new List<IDataItem>(GetTransactionedDescendants());

			// Do more checks, that affect the cache transaction of this item (possibly changing the state of items)
			if (isOldOrNewParentPersistent)
			{
				AccessCheck.CheckAccess(this);
				// First check what transaction we are supposed to use...
				if (IsCopiedOldVersion && (newDataItemParent != null) && (newDataItemParent.CacheTransaction != null))
				{
					// Using parents updated transaction
					cacheTransaction = newDataItemParent.CacheTransaction;
				}
				else
				{
					// Create a new transaction
					cacheTransaction = EnsureCacheTransaction(parent, TransactionalItemStates.Moved, recursionHint);
				}
				// Make sure that the items involved in the operation use the same transaction
				if (oldDataItemParent != null)
				{
					// The old parent, the new parent and every descendant must share the chosen
					// transaction. Otherwise one move would change items that belong to different
					// transactions.
					AssureTransactionMatchesItemTransaction(cacheTransaction, oldDataItemParent);
				}
				if (newDataItemParent != null)
				{
					AssureTransactionMatchesItemTransaction(cacheTransaction, newDataItemParent);
				}
				foreach (DataItem descendant in affectedDescendants)
				{
					// Make sure that we are up-to-date also for all children
					if (descendant.MayBeOutdated)
					{
						descendant.CheckIfOutdatedImplementation();
					}
					// Same check as above: Make sure we don't modify a different revision of the data having a different transaction
					AssureTransactionMatchesItemTransaction(cacheTransaction, descendant);
				}
			}

			//--- Do checks that affect data after the above evaluation and validations were done
			AssureNotDeleted();

			// Perform more checks that can throw exceptions (e.g. name validation)
			if (Parent != null)
			{
				AssureItemNotDeleted(Parent);
				((DataItem) Parent).CheckRemoveChild(this); // must be called before we check the persistence
			}
			if (parent != null)
			{
				AssureItemNotDeleted(parent);
				AssureParentAllowsChildType(parent);
				AssureNameIsUnique(Name, parent, relationType);
				((DataItem) parent).CheckAddChild(this, relationType); // must be called before we check the persistence
			}

			//--- Request transaction / Update cache
			if (isOldOrNewParentPersistent)
			{
				// The owner flags are read before the transaction is assigned. Enlist is then
				// called only for items that had no transaction, so an item is never enlisted
				// twice, and only after every item involved points at the shared transaction.
				cacheTransaction.CheckNotCompleting();
				// We set our cache transaction, but we only enlist with the transaction after all changes have been
				// made.
				bool thisOwnsNewTransaction = (this.CacheTransaction == null);
				bool parentOwnsNewTransaction = false;
				bool newParentOwnsNewTransaction = false;
				this.CacheTransaction = cacheTransaction;
				if (oldDataItemParent != null)
				{
					parentOwnsNewTransaction = (oldDataItemParent.CacheTransaction == null);
					oldDataItemParent.CacheTransaction = cacheTransaction;
				}
				if (newDataItemParent != null)
				{
					newParentOwnsNewTransaction = (newDataItemParent.CacheTransaction == null);
					newDataItemParent.CacheTransaction = cacheTransaction;
				}
				// Now get / update the items in the transaction
				IList<DataItem> newlyEnlistedDescendants = new List<DataItem>();
				foreach (DataItem descendant in affectedDescendants)
				{
					if (descendant.CacheTransaction == null)
					{
						descendant.CacheTransaction = cacheTransaction;
						newlyEnlistedDescendants.Add(descendant);
					}
				}
				if (thisOwnsNewTransaction)
				{
					cacheTransaction.Enlist(this);
				}
				if (parentOwnsNewTransaction)
				{
					cacheTransaction.Enlist(oldDataItemParent);
				}
				if (newParentOwnsNewTransaction)
				{
					cacheTransaction.Enlist(newDataItemParent);
				}
				foreach (DataItem descendant in newlyEnlistedDescendants)
				{
					// Enlisting this item
					cacheTransaction.Enlist(descendant);
				}
			}

			//--- Finally make the modifications (that can not silently fail)

			// Remember old parent and relation type
			if (isOldOrNewParentPersistent)
			{
				// The first parent seen in a transaction is kept. A second move in the same
				// transaction does not overwrite it, so rollback can restore the state before the
				// transaction began.
				if (!OldParentIsValid)
				{
					OldParent = Parent;
					OldParentRelation = ParentRelation;
				}
			}

			// Update internal structures on this item
			int relativeId = -1;
			Guid copiedId = Guid.Empty;
			// On recursive moves the relative id and copied id are left alone. Only the item that
			// starts the move gets new ids when they clash in the target parent.
			if (!recursionHint)
			{
				if (!IsRelativeIdUnique(RelativeIdInternal, parent, relationType))
				{
					// As with OldParent, only the first original relative id is recorded (-1 means
					// none recorded yet). The same rule applies to OldCopiedId with Guid.Empty.
					if (OldRelativeId == -1)
					{
						OldRelativeId = RelativeIdInternal;
					}
					relativeId = CreateUniqueRelativeId(parent, relationType);
				}
				if (!IsCopiedIdUnique(CopiedIdInternal, parent, relationType))
				{
					if (OldCopiedId == Guid.Empty)
					{
						OldCopiedId = CopiedId;
					}
					copiedId = Guid.NewGuid();
				}
			}

			// Remember old position and adjust existing item list accordingly
			if (this is IOrderedItem)
			{
				// Back-up old source item list
				if (m_Parent != null)
				{
					var oldItemList = ((ChildCollection) m_Parent.Children).GetList(this.GetType(), ParentRelation);
					int oldItemIndex = oldItemList.IndexOf(this);
					if (OldIndex == -1)
					{
						OldIndex = oldItemIndex;
					}
					// Items after the removed one will shift down by one. Their current index is
					// saved first, unless an earlier index is already saved, so ordering can be
					// restored.
					for (int i = oldItemIndex + 1; i < oldItemList.Count; i++)
					{
						var oldItemListOfItem = oldItemList[i] as DataItem;
						if (oldItemListOfItem.OldIndex == -1)
						{
							oldItemListOfItem.OldIndex = i;
						}
					}
				}

				// Back-up target item list
				if (parent != null && index != -1)
				{
					var newItemList = ((ChildCollection) parent.Children).GetList(this.GetType(), relationType);
					// Items at or after the insert point will shift up by one, so their current
					// index is saved the same way.
					for (int i = index; i < newItemList.Count; i++)
					{
						var newItemListOfItem = newItemList[i] as DataItem;
						if (newItemListOfItem.OldIndex == -1)
						{
							newItemListOfItem.OldIndex = i;
						}
					}
				}
			}
			// Add at the end of the new item list
			if (parent != null && index == -1)
			{
				var targetList = ((ChildCollection) parent.Children).GetList(this.GetType(), relationType);
				index = targetList.Count;
				// If the item already sits in the target list, the count includes itself. Example:
				// a list of 4 that contains this item gives a final index of 3, not 4.
				if (targetList == ContainingList)//this item is originally in the target list
				{
					--index;
				}
			}

			// Move
			try
			{
				// Moved and ChildrenChanged are set before the lists change. Items that are
				// enumerated during the change then see their handled state and are not changed
				// again.
				Moved = true;
				bool acl = Updated;
				// Also mark the parent as handled if there was one, so it doesn't change when enumerated.
				if (oldDataItemParent != null)
				{
					oldDataItemParent.ChildrenChanged = true;
				}
				if (newDataItemParent != null)
				{
					newDataItemParent.ChildrenChanged = true;
				}
				// Mark childs not moved yet to not change again when enumerated.
				foreach (DataItem descendant in affectedDescendants)
				{
					// Descendants that were already moved keep their Recursive flag. Only the ones
					// newly marked here get Recursive set.
					if (!descendant.Moved)
					{
						descendant.Moved = true;
						descendant.Recursive = true;
					}
				}
				if (parent != m_Parent)
				{
					ItemList _itemList = null;
					int _itemIndex = -1;
					// Remove from previous parent list
					if (m_Parent != null)
					{
						_itemList = ((ChildCollection) m_Parent.Children).GetList(this.GetType(), ParentRelation);
						_itemIndex = _itemList.IndexOf(this);
						_itemList.RemoveInternal(this);
					}
					// Adjust the relative ID
					if (relativeId != -1)
					{
						m_RelativeId = relativeId;
					}
					// Update CopiedId
					if (copiedId != Guid.Empty)
					{
						m_CopiedId = copiedId;
					}

					ItemList targetList = null;
					if (parent != null)
					{
						targetList = ((ChildCollection) parent.Children).GetList(this.GetType(), relationType);
						// The item is inserted into the target list only if the parent has the
						// same version transaction number or is not Inserted. Otherwise m_Parent
						// still changes, but no list entry is added.
						if (parent.VersionTransactionNumber == VersionTransactionNumber
							|| !((parent as DataItem).Inserted))
							targetList.InsertInternal(index, this);
					}
					var oldParent = m_Parent;
					m_Parent = parent;
					ParentRelation = relationType;
					// Custom values and type-system properties are adjusted only when the parent
					// object really changed, not when only the relation type or position changed.
					if (oldParent != parent)
					{
						AdjustCustomValues(recursionHint);
						AdjustTypeSystemProperties(recursionHint);
					}

					// Raise events on the old list
					if (_itemList != null)
					{
						// List events fire only after m_Parent and ParentRelation are updated, so
						// handlers see the new parent.
						_itemList.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, _itemIndex));
					}
					// Raise events on the new list
					if (targetList != null)
					{
						targetList.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
					}
					OnPropertyChanged("Parent");
					if (relativeId != -1)
					{
						OnPropertyChanged("RelativeId");
					}
				}
				else if (parent != null)
				{
					// Moved within same parent-child relation (just swap)
					ItemList itemList = ((ChildCollection) parent.Children).GetList(this.GetType(), ParentRelation);
					int _oldIndex = itemList.IndexOf(this);
					itemList.MoveInternal(index, this);
					// Raise an event on the new list
					itemList.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, index, _oldIndex));
				}
				// A move that changes the Updated state during recursion raises a DataException.
				// The catch block then rolls back the cache transaction.
				if (recursionHint && acl != Updated)
				{
					throw new DataException("Move must never change the Updated state!");
				}
			}
			catch (Exception exception)
			{
				if (isOldOrNewParentPersistent)
				{
					cacheTransaction.RollbackCache(exception);
				}
				// The original exception is rethrown after the rollback, so callers still see the
				// real cause.
				throw;
			}
		}

		protected virtual void AssureNameIsUnique(string name, IParentItem parent, ParentChildRelationType relationType)
		{
			if (parent != null)
			{
				IDataItem existingItem;
				var type = GetType();
				// An item with the same name, type and relation counts as a clash only when it has
				// a different Id. Moving an item into a parent that already holds it does not
				// fail.
				if (parent.Children.TryGetValue(name, type, relationType, out existingItem) && Id != existingItem.Id)
				{
					throw new InvalidOperationException(string.Format(Resources.Error_DataItem_AssureNameIsUnique_TheParentItemAlreadyContainsAnItemOfTypeWithName,
						parent.Url, name, type.Name));
				}
			}
		}

		protected virtual void CheckRemoveChild(IDataItem child)
		{
		}

		protected virtual void CheckAddChild(IDataItem child, ParentChildRelationType relationType)
		{
		}

		protected virtual void CheckDelete(bool recursive)
		{
			// The item is reloaded before the access and lock checks, so they run against current
			// data. A recursive delete skips the lock check.
			Reload(ItemReloadOptions.None);
			AccessCheck.CheckAccess(this);
			if (!recursive && Locked)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ItemIsLocked, this));
			}
		}

		/// <summary>
		/// Flattens a chain of nested event args into a dotted path, for example
		/// "AccessControlList.Entries" followed by the inner name. It returns false only if that
		/// path starts with an excluded property.
		/// </summary>
		protected virtual bool NestedEventChangesItem(string changedProperty, object innerObject,
			EventArgs innerArgs)
		{
			// No excluded properties means the item shouldn't be changed at all.
			if (ExcludedEventRaisingProperties.Count() == 0)
			{
				return (true);
			}

			var flattenedProperty = string.Empty;
			while (changedProperty != null)
			{
				// A list-changed step sets the next name to an empty string. That still adds a "."
				// separator to the path, giving "Name." rather than stopping.
				flattenedProperty += ((flattenedProperty.Length > 0) ? "." : string.Empty) + changedProperty;

				var asListChanged = innerArgs as ListChangedEventArgs;
				var asPropertyChanged = innerArgs as PropertyChangedEventArgs;
				if (asPropertyChanged != null)
				{
					changedProperty = asPropertyChanged.PropertyName;
					// The next EventArgs is typically a nested PropertyChangedEventArgs.
					var asNestedPropertyChanged = innerArgs as NestedPropertyChangedEventArgs;
					if (asNestedPropertyChanged != null)
					{
						innerArgs = asNestedPropertyChanged.InnerArgs;
					}
					else
					{
						innerArgs = null;
					}
				}
				else if (asListChanged != null)
				{
					// Next args doesn't have a property name, but may have a nested property name.
					changedProperty = string.Empty;
					var asNestedList = innerArgs as NestedPropertyListChangedEventArgs;
					if (asNestedList != null)
					{
						innerArgs = asNestedList.PropertyChangedEventArgs;
					}
					else
					{
						innerArgs = null;
					}
				}
				else
				{
					changedProperty = null;
					innerArgs = null;
				}
			}

			foreach (var excludedProperty in ExcludedEventRaisingProperties)
			{
				// The match is a plain StartsWith with the default culture comparison. An
				// exclusion of "Acl" therefore also matches "AclExtra".
				if (flattenedProperty.StartsWith(excludedProperty))
				{
					return (false);
				}
			}
			return (true);
		}

		protected virtual IEnumerable<string> ExcludedEventRaisingProperties
		{
			get { return (new string[0]); }
		}

		protected void OnPropertyChanged(string changedProperty)
		{
			OnPropertyChanged(changedProperty, null, null);
		}

		protected void OnPropertyChanged(string changedProperty, ItemList containingList)
		{
			OnPropertyChangedImplementation(changedProperty, null, null);
			if (containingList != null)
			{
				OnContainingListChanged(containingList, null);
			}
		}

		protected void OnPropertyChanged(string changedProperty, object innerObject,
			EventArgs innerArgs)
		{
			// Log high-frequency event source with usage of switch (does not cost much performance if not traced)
			if (Tracing.Event.Switch.ShouldTrace(TraceEventType.Verbose))
			{
				Tracing.Event.TraceEvent(TraceEventType.Verbose, 3001, "ObjectType='{0}' ObjectString='{1}' PropertyName='{2}'", GetType().Name, ToString(), changedProperty);
				if ((innerArgs != null) && (innerObject != null))
				{
					string argsInfo;
					var propArgs = innerArgs as PropertyChangedEventArgs;
					var listArgs = innerArgs as ListChangedEventArgs;
					if (propArgs != null)
					{
						argsInfo = string.Format(" PropertyName='{0}'", propArgs.PropertyName);
					}
					else if (listArgs != null)
					{
						argsInfo = string.Format(" ListChangedType='{0}' OldIndex='{1}' NewIndex='{2}' PropertyDescriptor='{3}'",
							listArgs.ListChangedType, listArgs.OldIndex, listArgs.NewIndex, listArgs.PropertyDescriptor);
					}
					else
					{
						argsInfo = string.Empty;
					}
					Tracing.Event.TraceEvent(TraceEventType.Verbose, 3002, "ObjectType='{0}' ObjectString='{1}' ArgsType='{2}'{3}", innerObject.GetType().Name, innerObject, innerArgs.GetType().Name, argsInfo);
				}
			}

			OnPropertyChangedImplementation(changedProperty, innerObject, innerArgs);

			// Raise containing list event even if the property is not part of the item properties but in a referenced item (e.g. ACL)
			var _parent = ((IParentItemInternal) ParentInternal);
			// The containing-list event fires only when the parent has loaded its children. This
			// avoids touching ContainingList on a parent whose children are not loaded.
			if (_parent != null && _parent.ChildrenLoaded)
			{
				// Raise ItemChanged events of the container list
				var _containingList = ContainingList as ItemList;
				OnContainingListChanged(_containingList, innerArgs as PropertyChangedEventArgs);
			}
		}

		protected virtual void RaiseDisposingEvents(DisposeReason reason)
		{
			if (DataLoaded)
			{
				OnDataDisposing(reason);
			}
		}

		protected virtual void RaiseDisposedEvents(DisposeReason reason)
		{
			OnDataDisposed(reason);
		}

		/// <summary>
		/// Handles a change to the access control list. Access is checked on the parent rather than
		/// on this item, and only for persistent items. The transaction is set up before the
		/// deleted check. Enlist is called only if this item had no transaction yet.
		/// </summary>
		protected void AccessControlListChanged(object sender, EventArgs e)
		{
			bool persistent = IsPersistent;
			CacheTransaction cacheTransaction = null;
			if (persistent)
			{
				if (Parent != null)
				{
					AccessCheck.CheckAccess(Parent);
				}
				cacheTransaction = EnsureCacheTransaction(Parent, TransactionalItemStates.Updated, false);
			}
			AssureNotDeleted();
			if (persistent)
			{
				cacheTransaction.CheckNotCompleting();
				// We set our cache transaction, but we only enlist with the transaction after all changes have been
				// made.
				bool owningTransaction = (this.CacheTransaction == null);
				this.CacheTransaction = cacheTransaction;
				if (owningTransaction)
				{
					cacheTransaction.Enlist(this);
				}
			}
			AccessControlChanged = true;
			OnPropertyChanged("AccessControlList", sender, e);
		}

		#region Virtual methods (composition and refresh)

		internal virtual string CreateCopyName(IParentItem parent)
		{
			return (Name);
		}

		#endregion

	}
}
