/*
 * Tracks every item modified under one root item, which is either a sequence or an item with no
 * sequence above it, and maps each item to the FrameTransaction it is enlisted in.
 * GetAppropriateTransaction routes a change into the transaction of its grouping ancestor
 * (sequence, injection, processing method, spectral library), and LockAppropriateDataItems builds
 * the matching lock set. Saving runs through CommitMultipleTransactions, which validates, checks
 * privileges, may hand over to the full save dialog, merges transactions per data source and
 * redirect, and commits with a progress dialog. Each item gets its transaction entry and its
 * validation-error list together, and OnTransactionFinished removes both together. The saveable
 * state is recomputed and events are raised when the modified list, a lock status or validation
 * errors change, and list changes can be batched by suspending them.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Configuration;
	using Mivotor.Chromeleon.Data.Locking;
	using log4net;
	using System;
	using System.Transactions;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Linq;
	using System.Windows.Forms;
	using System.Collections.ObjectModel;
	using Mivotor.Chromeleon.Functionality.DataItemUtilities;
	using Mivotor.Chromeleon.Common.UserManagement.Data;
	using Mivotor.Common.Utilities;
	using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
	using Mivotor.Common.Controls.ProgressControls;
	using Mivotor.Chromeleon.Data.Replication;
	using System.Windows.Forms.VisualStyles;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

	public class FrameTransactionContext : ITransactionContext, IDataPresentationDataItems {
		#region delegates / events
		/// <summary>
		/// Carries added or removed items. While ModifiedDataItemListChangedEventSuspended is set,
		/// changes are collected and raised once the flag is cleared, removals before additions.
		/// </summary>
		public event EventHandler<DataItemListEventArgs> ModifiedDataItemListChanged;
		/// <summary>
		/// Raised from NotifyLockChanged only for transactions held in this context, after the
		/// saveable state has been recomputed or marked as pending.
		/// </summary>
		internal event EventHandler<LockingChangedEventArgs> LockingChanged;
		/// <summary>
		/// Raised by OnSavingItem once every pre-commit check has passed, with all pending items of
		/// the transactions about to be committed.
		/// </summary>
		internal event EventHandler<SavingItemEventArgs> SavingItem;
		/// <summary>
		/// Raised each time UpdateSaveableState(true) has stored a newly computed SaveableState.
		/// </summary>
		public event EventHandler<SaveableStateUpdatedEventArgs> SaveableStateUpdated;
		/// <summary>
		/// Raised by RequestValidation. Event-based errors are cleared from every list before the
		/// event is raised, so handlers rebuild them by adding to the lists exposed through
		/// ValidationErrors.
		/// </summary>
		public event EventHandler<FrameValidationEventArgs> ValidationRequested;
		#endregion

		/// <summary>
		/// Used only by LockAppropriateDataItems to log when no transaction can be found for the
		/// item being locked.
		/// </summary>
		private readonly static ILog sm_Log = LogManager.GetLogger(typeof(FrameTransactionContext));

		/// <summary>
		/// A non-sequence root whose ancestor chain contains a sequence is rejected with
		/// ArgumentException. For example, an injection whose parent is a sequence throws, while a
		/// sequence, or a processing method that sits in a folder, is accepted.
		/// </summary>
		public FrameTransactionContext(IDataItem dataItem) {
			if (dataItem == null) {
				throw new ArgumentNullException("dataItem");
			}
			m_DataItem = dataItem;
			m_Sequence = dataItem as ISequence;

			if (m_Sequence == null) {
				for (IDataItem parent = dataItem.Parent; parent != null; parent = parent.Parent) {
					if (parent is ISequence) {
						throw new ArgumentException();
					}
				}
			}

			m_ItemTransactions = new Dictionary<IDataItem, FrameTransaction>();
			m_ItemValidationErrors = new Dictionary<IDataItem, IList<FrameValidationError>>();

			// Sets the initial state without raising SaveableStateUpdated. With no modified items
			// it is SaveableState.Empty.
			UpdateSaveableState(false);
		}

		#region properties
		public IDataItem DataItem {
			get { return m_DataItem; }
		}
		internal IDictionary<IDataItem, FrameTransaction> ItemTransactions {
			get { return m_ItemTransactions; }
		}
		/// <summary>
		/// This is the live key collection of the dictionary, so adding or removing transactions
		/// while a caller enumerates it makes the enumeration throw.
		/// </summary>
		public IEnumerable<IDataItem> AllModifiedDataItems {
			get { return m_ItemTransactions.Keys; }
		}
		/// <summary>
		/// Uses the same filter as RemoveIdleInjectionsRawData, except that injections of imported
		/// sequences are excluded and no privilege is checked.
		/// </summary>
		internal bool HasIdleInjectionsWithRawData {
			get {
				return AllModifiedDataItems.OfType<IInjection>().Any(injection => IsModifiedIdleInjection(injection) && ContainsRawData(injection) && !IsImportedInjection(injection));
			}
		}
		internal bool HasConvertedImportedSequence {
			// A sequence counts only while its operation type is Modified or Renamed; see
			// IsConvertedImportedSequence.
			get { return AllModifiedDataItems.OfType<ISequence>().Any(IsConvertedImportedSequence); }
		}
		internal bool ResetConvertedImportedSequences() {
			// All stops at the first sequence whose flag was already false, so later sequences
			// keep their flag. It returns true when there are no modified sequences.
			return AllModifiedDataItems.OfType<ISequence>().All(ResetConvertedImportedSequence);
		}
		internal bool HasSequenceVersioningEnabled {
			// All over an empty set yields true, so this is true when no sequence is modified.
			get { return AllModifiedDataItems.OfType<ISequence>().All(IsSequenceVersioningEnabled); }
		}
		/// <summary>
		/// Setting true starts empty delayed sets. Setting false flushes them: the Removed event
		/// first, then the Added event, then any saveable-state update deferred by
		/// NotifyLockChanged. Assigning the current value does nothing.
		/// </summary>
		public bool ModifiedDataItemListChangedEventSuspended {
			get { return m_ModifiedDataItemListChangedEventSuspended; }
			set {
				if (m_ModifiedDataItemListChangedEventSuspended == value) {
					return;
				}

				m_ModifiedDataItemListChangedEventSuspended = value;

				if (m_ModifiedDataItemListChangedEventSuspended) {
					m_DelayedRemovedItems = new Dictionary<IDataItem, int>();
					m_DelayedAddedItems = new Dictionary<IDataItem, int>();
				} else {
					// The flag is already cleared at this point, so these calls fire the event at
					// once and each also recomputes the saveable state. An item both added and
					// removed during the suspension appears in both events.
					if (m_DelayedRemovedItems.Count > 0) {
						this.RaiseModifiedDataItemListChanged(DataItemListModificationType.Removed, m_DelayedRemovedItems.Keys);
					}
					m_DelayedRemovedItems = null;

					if (m_DelayedAddedItems.Count > 0) {
						this.RaiseModifiedDataItemListChanged(DataItemListModificationType.Added, m_DelayedAddedItems.Keys);
					}
					m_DelayedAddedItems = null;

					// Each raise above runs UpdateSaveableState, which clears this flag. The
					// update is therefore only left to do when no list change was flushed and a
					// lock change arrived during the suspension.
					if (m_UpdateSaveableStateNeeded) {
						UpdateSaveableState(true);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// While suspended, the delayed dictionaries act as sets: the value 1 is never read and
		/// duplicates collapse. Modification types other than Added and Removed are dropped during
		/// suspension.
		/// </summary>
		private void RaiseModifiedDataItemListChanged(DataItemListModificationType modificationType, IEnumerable<IDataItem> items) {
			if (!ModifiedDataItemListChangedEventSuspended) {
				OnModifiedDataItemListChanged(new DataItemListEventArgs(modificationType, items));
				UpdateSaveableState(true);
			} else {
				if (modificationType == DataItemListModificationType.Added) {
					foreach (IDataItem item in items) {
						m_DelayedAddedItems[item] = 1;
					}
				} else if (modificationType == DataItemListModificationType.Removed) {
					foreach (IDataItem item in items) {
						m_DelayedRemovedItems[item] = 1;
					}
				}
			}
		}
		/// <summary>
		/// Single-item form of the overload above, following the same suspension rules.
		/// </summary>
		private void RaiseModifiedDataItemListChanged(DataItemListModificationType modificationType, IDataItem item) {
			if (!ModifiedDataItemListChangedEventSuspended) {
				OnModifiedDataItemListChanged(new DataItemListEventArgs(modificationType, item));
				UpdateSaveableState(true);
			} else {
				if (modificationType == DataItemListModificationType.Added) {
					m_DelayedAddedItems[item] = 1;
				} else if (modificationType == DataItemListModificationType.Removed) {
					m_DelayedRemovedItems[item] = 1;
				}
			}
		}

		#region methods

		/// <summary>
		/// Only ancestors are inspected. A processing method passed in itself yields null unless it
		/// is nested inside another processing method.
		/// </summary>
		internal static IProcessingMethod GetParentProcessingMethod(IDataItem item) {
			return GetParentProcessingMethod(item, null);
		}

		/// <summary>
		/// item.Parent wins when it is set; the parent argument is used only when the item has no
		/// parent. The walk stops with null at the first sequence or folder.
		/// </summary>
		private static IProcessingMethod GetParentProcessingMethod(IDataItem item, IDataItem parent) {
			if (item == null) {
				return null;
			}

			if (item.Parent != null) {
				parent = item.Parent;
			}

			while (parent != null) {
				IProcessingMethod processingMethod = parent as IProcessingMethod;
				if (processingMethod != null) {
					return processingMethod;
				}
				if (parent is ISequence || parent is IFolder) {
					return null;
				}
				parent = parent.Parent;
			}

			return null;
		}

		internal static ISpectraLibrary GetParentSpectralLibrary(IDataItem item) {
			return GetParentSpectralLibrary(item, null);
		}

		/// <summary>
		/// Same walk as GetParentProcessingMethod, looking for a spectral library and stopping at a
		/// sequence or folder.
		/// </summary>
		private static ISpectraLibrary GetParentSpectralLibrary(IDataItem item, IDataItem parent) {
			if (item == null) {
				return null;
			}

			if (item.Parent != null) {
				parent = item.Parent;
			}

			while (parent != null) {
				ISpectraLibrary spectraLibrary = parent as ISpectraLibrary;
				if (spectraLibrary != null) {
					return spectraLibrary;
				}
				if (parent is ISequence || parent is IFolder) {
					return null;
				}
				parent = parent.Parent;
			}

			return null;
		}

		/// <summary>
		/// Unlike the other lookups this one stops only at folders, so it passes through injections
		/// and other intermediate items until a sequence is found.
		/// </summary>
		internal static ISequence GetParentSequence(IDataItem item, IDataItem parent) {
			if (item == null) {
				return null;
			}

			if (item.Parent != null) {
				parent = item.Parent;
			}

			while (parent != null) {
				ISequence sequence = parent as ISequence;
				if (sequence != null) {
					return sequence;
				}
				if (parent is IFolder) {
					return null;
				}
				parent = parent.Parent;
			}

			return null;
		}

		internal static IInjection GetParentInjection(IDataItem item) {
			return GetParentInjection(item, null);
		}

		/// <summary>
		/// Same walk, looking for an injection and stopping at a sequence or folder.
		/// </summary>
		private static IInjection GetParentInjection(IDataItem item, IDataItem parent) {
			if (item == null) {
				return null;
			}

			if (item.Parent != null) {
				parent = item.Parent;
			}

			while (parent != null) {
				IInjection injection = parent as IInjection;
				if (injection != null) {
					return injection;
				}
				if (parent is ISequence || parent is IFolder) {
					return null;
				}
				parent = parent.Parent;
			}

			return null;
		}

		/// <summary>
		/// Walks up from the child, using OldParent when Parent is null so detached items still
		/// find their former ancestors. It returns true if the child or any ancestor is in
		/// mainItems. The walk ends at the first ancestor that is not a DataItem, and a child that
		/// is not a DataItem yields false at once.
		/// </summary>
		private static bool IsCoveredBy(IDataItem child, IEnumerable<IDataItem> mainItems) {
			DataItem item = child as DataItem;
			while (item != null) {
				if (mainItems.Contains(item)) {
					return true;
				}
				item = (item.Parent ?? item.OldParent) as DataItem;
			}

			return false;
		}

		private static bool IsChildrenChange(DataItemOperationType operationType) {
			return operationType == DataItemOperationType.ChildrenChanged || operationType == DataItemOperationType.ModifiedAndChildrenChanged;
		}
		private static bool IsModify(DataItemOperationType operationType) {
			return (operationType == DataItemOperationType.Modified || operationType == DataItemOperationType.Renamed);
		}
		private static bool IsCreateOrDelete(DataItemOperationType operationType) {
			return operationType == DataItemOperationType.Created || operationType == DataItemOperationType.Deleted;
		}
		/// <summary>
		/// Combines a recorded operation with a new one. Unknown yields the other value, and a
		/// modify plus a children change in either order yields ModifiedAndChildrenChanged. Every
		/// other pair keeps op1: Created followed by Modified stays Created, and Modified followed
		/// by Deleted stays Modified.
		/// </summary>
		private static DataItemOperationType Mix(DataItemOperationType op1, DataItemOperationType op2) {
			if (op1 == DataItemOperationType.Unknown) {
				return op2;
			}
			if (op2 == DataItemOperationType.Unknown) {
				return op1;
			}
			if (IsModify(op1) && IsChildrenChange(op2)) {
				return DataItemOperationType.ModifiedAndChildrenChanged;
			}
			if (IsChildrenChange(op1) && IsModify(op2)) {
				return DataItemOperationType.ModifiedAndChildrenChanged;
			}
			if (IsCreateOrDelete(op1)) {
				return op1;
			}
			if (IsCreateOrDelete(op2)) {
				return op1;
			}
			return op1;
		}

		/// <summary>
		/// For a tracked item the operation types are merged and its transaction is returned
		/// without raising an event. Otherwise a FrameTransaction is built with the constructor
		/// that takes no transaction, its validation list is registered, and Added is raised.
		/// </summary>
		private Transaction GetOrCreateTransactionForItem(IDataItem item, DataItemOperationType operationType) {
			FrameTransaction fsTransaction;
			if (m_ItemTransactions.ContainsKey(item)) {
				fsTransaction = m_ItemTransactions[item];
				fsTransaction.OperationType = Mix(fsTransaction.OperationType, operationType);
				return fsTransaction.Transaction;
			}
			fsTransaction = new FrameTransaction(this, item, operationType);
			m_ItemTransactions.Add(item, fsTransaction);
			PrepareValidationOfNewModifiedItem(item);

			RaiseModifiedDataItemListChanged(DataItemListModificationType.Added, item);

			return fsTransaction.Transaction;
		}

		/// <summary>
		/// Enlists item in the transaction held by itemWithReferenceTransaction, creating that
		/// entry with ChildrenChanged if needed. Added is raised here for item only, not for a
		/// newly created reference entry.
		/// </summary>
		private Transaction CreateTransactionForItemInSameTransaction(IDataItem item, IDataItem itemWithReferenceTransaction, DataItemOperationType operationType) {
			FrameTransaction fsTransactionWithRef;
			if (!m_ItemTransactions.ContainsKey(itemWithReferenceTransaction)) {
				fsTransactionWithRef = new FrameTransaction(this, itemWithReferenceTransaction, DataItemOperationType.ChildrenChanged);
				m_ItemTransactions.Add(itemWithReferenceTransaction, fsTransactionWithRef);
				PrepareValidationOfNewModifiedItem(itemWithReferenceTransaction);
			} else {
				fsTransactionWithRef = m_ItemTransactions[itemWithReferenceTransaction];
				// Example: a reference entry recorded as Modified or Deleted becomes
				// ModifiedAndChildrenChanged, while Created or ChildrenChanged are left as they
				// are.
				if (fsTransactionWithRef.OperationType != DataItemOperationType.Created && fsTransactionWithRef.OperationType != DataItemOperationType.ChildrenChanged) {
					fsTransactionWithRef.OperationType = DataItemOperationType.ModifiedAndChildrenChanged;
				}
			}

			FrameTransaction fsTransaction;
			if (!m_ItemTransactions.ContainsKey(item)) {
				fsTransaction = new FrameTransaction(this, item, fsTransactionWithRef.Transaction, operationType);
				m_ItemTransactions.Add(item, fsTransaction);
				PrepareValidationOfNewModifiedItem(item);

				RaiseModifiedDataItemListChanged(DataItemListModificationType.Added, item);
			} else {
				// An item that is already tracked keeps its own entry and transaction unchanged;
				// operationType is not merged into it here.
				fsTransaction = m_ItemTransactions[item];
			}

			return fsTransaction.Transaction;
		}

		/// <summary>
		/// Interface == compares references here. True for the root itself or any item below it;
		/// the walk starts from the parent argument, which here takes precedence over item.Parent.
		/// For a sequence or injection-query root, the items at its preferred report definition and
		/// data presentation layout URLs also belong to it.
		/// </summary>
		private bool IsDataItemInThisContext(IDataItem item, IDataItem parent) {
			if (item == m_DataItem) {
				return true;
			}

			if (parent == null && item.Parent != null) {
				parent = item.Parent;
			}

			while (parent != null) {
				if (parent == m_DataItem) {
					return true;
				}
				parent = parent.Parent;
			}

			ISequence sequence = m_DataItem as ISequence;
			if (sequence != null) {

				// When the preferred name yields no URI the comparison is skipped, so an unset
				// preference matches nothing.
				Uri reportDefUri = UriHelper.ConvertToUri(sequence.PreferredReportDefinitionName, UriKind.Absolute);
				if (reportDefUri != null && item.Url.Equals(reportDefUri)) {
					return true;
				}

				Uri layoutUri = UriHelper.ConvertToUri(sequence.PreferredDataPresentationLayoutName, UriKind.Absolute);
				if (layoutUri != null && item.Url.Equals(layoutUri)) {
					return true;
				}
			}

			IInjectionQueryDataItem injQueryDataItem = m_DataItem as IInjectionQueryDataItem;
			if (injQueryDataItem != null) {
				Uri reportDefUri = UriHelper.ConvertToUri(injQueryDataItem.PreferredReportDefinitionName, UriKind.Absolute);
				if (reportDefUri != null && item.Url.Equals(reportDefUri)) {
					return true;
				}

				Uri layoutUri = UriHelper.ConvertToUri(injQueryDataItem.PreferredDataPresentationLayoutName, UriKind.Absolute);
				if (layoutUri != null && item.Url.Equals(layoutUri)) {
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// True only if every bit of statusToCheck is set. Example: for Inserted|Renamed, both
		/// Inserted and Renamed test true, and Deleted tests false.
		/// </summary>
		private static bool IsStatus(TransactionalItemStates status, TransactionalItemStates statusToCheck) {
			return (status & statusToCheck) == statusToCheck;
		}
		/// <summary>
		/// Decides whether a change alters the parent's membership or naming, reporting the kind in
		/// operationType. The checks run in the order Inserted, Deleted, Moved, Renamed. A move
		/// with no target parent means Deleted, a copied item means Copied, and otherwise Created.
		/// An item with neither a parent argument nor its own parent yields false, and the out
		/// value stays Modified.
		/// </summary>
		private static bool AffectsParent(IDataItem item, IParentItem parent, TransactionalItemStates status, out DataItemOperationType operationType) {
			operationType = DataItemOperationType.Modified;

			if (parent == null && item.Parent == null) {
				return false;
			}

			if (IsStatus(status, TransactionalItemStates.Inserted)) {
				operationType = DataItemOperationType.Created;
				return true;
			}

			if (IsStatus(status, TransactionalItemStates.Deleted)) {
				operationType = DataItemOperationType.Deleted;
				return true;
			}

			if (IsStatus(status, TransactionalItemStates.Moved)) {
				if (parent == null) {
					operationType = DataItemOperationType.Deleted;
				} else if (item.Copied) {
					operationType = DataItemOperationType.Copied;
				} else {
					operationType = DataItemOperationType.Created;
				}
				return true;
			}

			if (IsStatus(status, TransactionalItemStates.Renamed)) {
				operationType = DataItemOperationType.Renamed;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The dictionary serves as a set, because several items share one transaction. The result
		/// is its key collection in enumeration order.
		/// </summary>
		internal IEnumerable<CommittableTransaction> GetAllTransactions() {
			Dictionary<CommittableTransaction, int> transactions = new Dictionary<CommittableTransaction, int>();
			if (m_ItemTransactions != null) {
				foreach (KeyValuePair<IDataItem, FrameTransaction> keyValuePair in m_ItemTransactions) {
					if (!transactions.ContainsKey(keyValuePair.Value.Transaction)) {
						transactions.Add(keyValuePair.Value.Transaction, 1);
					}
				}
			}

			return transactions.Keys;
		}

		/// <summary>
		/// Untracked items are skipped, and Distinct removes the duplicates that arise when several
		/// items share a transaction.
		/// </summary>
		internal List<CommittableTransaction> GetAllTransactions(IEnumerable<IDataItem> items) {
			List<CommittableTransaction> transactions = new List<CommittableTransaction>();

			foreach (IDataItem item in items) {
				if (m_ItemTransactions.ContainsKey(item)) {
					FrameTransaction fsTransaction = m_ItemTransactions[item];
					transactions.Add(fsTransaction.Transaction);
				}
			}

			return transactions.Distinct().ToList();
		}

		private List<IDataItem> GetAllItemsInTransaction(CommittableTransaction transaction) {
			return TransactionHelper.PendingItems(transaction).ToList();
		}

		private bool IsTransactionInThisContext(Transaction transaction) {
			if (m_ItemTransactions != null) {
				return m_ItemTransactions.Any(frameTransaction => frameTransaction.Value.Transaction == transaction);
			}
			return false;
		}
		/// <summary>
		/// Pending items of all given transactions are concatenated without removing duplicates.
		/// </summary>
		private static List<IDataItem> GetAllItemsInTransactions(IEnumerable<CommittableTransaction> transactions) {
			return transactions.SelectMany(t => TransactionHelper.PendingItems(t)).ToList();
		}

		/// <summary>
		/// Chooses locks by the first case that matches, and each case returns. An injection in a
		/// sequence adds itself, the sequence and all sibling injections. A child of such an
		/// injection adds itself, the sequence and all its injections. A sequence adds its granular
		/// locks plus all injections. An item inside a processing method or spectral library
		/// recursively locks that ancestor. The remaining cases are handled at the end.
		/// </summary>
		private static void CollectAppropriateDataItemsForLock(IDataItem changedDataItem, IParentItem parent, TransactionalItemStates status, AtomicLock toLock) {
			{
				IInjection injection = changedDataItem as IInjection;
				if (injection != null) {
					LockingGranularityHelper.CollectItem(injection, parent, status, toLock);
					// A removed injection can have no parent, so the parent argument in which the
					// change occurred stands in for it.
					ISequence sequence;
					if (injection.Parent != null) {
						sequence = injection.Parent as ISequence;
					} else {
						sequence = parent as ISequence;
					}

					if (sequence != null) {
						toLock.NormalLocks.Add(sequence);

						// The injection itself was already handled by CollectItem, so only its
						// siblings are added here.
						toLock.NormalLocks.AddRange(sequence.Injections.Where<IInjection>(inj => inj != injection).Cast<IDataItem>());
						return;
					}
				}
			}

			{
				// Here the parent argument takes precedence over the item's current parent.
				IInjection injection = (parent ?? changedDataItem.Parent) as IInjection;
				if (injection != null) {
					ISequence sequence = injection.Parent as ISequence;
					if (sequence != null) {
						LockingGranularityHelper.CollectItem(changedDataItem, parent, status, toLock);

						toLock.NormalLocks.Add(sequence);
						toLock.NormalLocks.AddRange(sequence.Injections.Cast<IDataItem>());
						return;
					}
				}
			}

			{
				ISequence sequence = changedDataItem as ISequence;
				if (sequence != null) {
					LockingGranularityHelper.CollectAppropriateDataItemsForLock(sequence, parent, status, toLock);
					toLock.NormalLocks.AddRange(sequence.Injections.Cast<IDataItem>());
					return;
				}
			}

			{
				// Only ancestors are searched, so a processing method passed in itself reaches the
				// final block instead.
				var procMethod = GetParentProcessingMethod(changedDataItem, parent);
				if (procMethod != null) {
					toLock.RecursiveLocks.Add(procMethod);
					return;
				}
			}

			{
				var spectralLibrary = GetParentSpectralLibrary(changedDataItem, parent);
				if (spectralLibrary != null) {
					toLock.RecursiveLocks.Add(spectralLibrary);
					return;
				}
			}

			DataItemOperationType operationType;
			// A method or library itself is locked recursively as a whole. Otherwise, if
			// membership or the name changed, the item and the affected parents are locked. In
			// every other case the granularity helper decides.
			bool affectsParent = AffectsParent(changedDataItem, parent, status, out operationType);
			if (changedDataItem is IProcessingMethod || changedDataItem is ISpectraLibrary) {
				// Processing method and spectral library are represented as one object each (n hierarchy levels), i.e. there is no need to determine recursive parent.
				toLock.RecursiveLocks.Add(changedDataItem);

				if (affectsParent) {
					CollectParentsForLock(changedDataItem, parent, status, toLock);
				}
			} else if (affectsParent) {
				LockingGranularityHelper.CollectItem(changedDataItem, parent, status, toLock);
				CollectParentsForLock(changedDataItem, parent, status, toLock);
			} else {
				LockingGranularityHelper.CollectAppropriateDataItemsForLock(changedDataItem, parent, status, toLock);
			}
		}
		/// <summary>
		/// Raw-data-like children (audit trail, signal, spectral field, MS raw item, custom raw
		/// item) add no parent locks. Insert and rename lock the parent argument, a delete locks it
		/// too, and a move locks both the persistent parent reported by LockingComponent and the
		/// target parent. The flags can combine, so Inserted|Moved offers the parent twice.
		/// </summary>
		private static void CollectParentsForLock(IDataItem changedDataItem, IParentItem parent, TransactionalItemStates status, AtomicLock toLock) {
			DataItem personalParent = LockingComponent.DeterminePersistentParent(changedDataItem);

			if (changedDataItem is IAuditTrail || changedDataItem is ISignal || changedDataItem is ISpectralField
								|| changedDataItem is IMSRawItem || changedDataItem is ICustomRawItem) {
				return;
			}
			if (IsStatus(status, TransactionalItemStates.Inserted) || IsStatus(status, TransactionalItemStates.Renamed)) {
				LockingGranularityHelper.ConsiderItemFor(parent, toLock.NormalLocks);
			}
			if (IsStatus(status, TransactionalItemStates.Moved)) {
				LockingGranularityHelper.ConsiderItemFor(personalParent, toLock.NormalLocks);
				LockingGranularityHelper.ConsiderItemFor(parent, toLock.NormalLocks);
			}
			if (IsStatus(status, TransactionalItemStates.Deleted)) {
				LockingGranularityHelper.ConsiderItemFor(parent, toLock.NormalLocks);
			}
		}

		private void RaiseLockingChanged(Transaction t, ITransactionLockStatus newState) {
			// The handler is copied first, so an unsubscription between the null check and the
			// call cannot cause a null call.
			var eh = LockingChanged;
			if (eh != null) {
				eh(this, new LockingChangedEventArgs(t, newState));
			}
		}

		/// <summary>
		/// A null item list skips the event entirely.
		/// </summary>
		internal void OnSavingItem(IEnumerable<IDataItem> allItemsInTransaction) {
			if (allItemsInTransaction == null) {
				return;
			}

			if (SavingItem != null) {
				SavingItem(this, new SavingItemEventArgs(allItemsInTransaction));
			}
		}

		private static bool IsNullOrEmpty<T>(IEnumerable<T> enumerable) {
			return enumerable == null || (!enumerable.Any());
		}

		/// <summary>
		/// Finds every item whose entry uses the finished transaction. The keys are collected first
		/// because a dictionary cannot be modified while it is enumerated. Each item then loses its
		/// entry and its validation list, the handler is detached, and a single Removed event
		/// covers them all.
		/// </summary>
		internal void OnTransactionFinished(TransactionEventArgs e) {
			List<IDataItem> removeItems = new List<IDataItem>();
			foreach (KeyValuePair<IDataItem, FrameTransaction> keyValuePair in m_ItemTransactions) {
				if (keyValuePair.Value.Transaction.Equals(e.Transaction)) {
					removeItems.Add(keyValuePair.Key);
				}
			}

			foreach (IDataItem item in removeItems) {
				m_ItemTransactions.Remove(item);
				// The cast relies on PrepareValidationOfNewModifiedItem having stored an
				// ObservableCollection for every tracked item.
				ObservableCollection<FrameValidationError> errors = m_ItemValidationErrors[item] as ObservableCollection<FrameValidationError>;
				errors.CollectionChanged -= new NotifyCollectionChangedEventHandler(frameValidationErrors_CollectionChanged);
				m_ItemValidationErrors.Remove(item);
			}

			if (removeItems.Count > 0) {
				RaiseModifiedDataItemListChanged(DataItemListModificationType.Removed, removeItems);
			}
		}

		public override string ToString() {
			return string.Format("DataItem objects: {0}", m_ItemTransactions.Count);
		}

		/// <summary>
		/// Subscribers run first. The owner list is then cleared once no modified items remain. On
		/// Added, the owners of the new items are appended without duplicates. Removing some items
		/// does not prune the owners.
		/// </summary>
		protected virtual void OnModifiedDataItemListChanged(DataItemListEventArgs e) {
			if (ModifiedDataItemListChanged != null) {
				ModifiedDataItemListChanged(this, e);
			}
			if (m_ItemTransactions.Keys.Count == 0) {
				m_ModificationOwners.Clear();
				return;
			}
			if (e.ModificationType == DataItemListModificationType.Added) {
				m_ModificationOwners.AddRange(DataTransactionContext.FindModificationOwners(e.DataItems).Except(m_ModificationOwners));
			}
		}

		/// <summary>
		/// Objects reported by DataTransactionContext.FindModificationOwners for the items
		/// currently modified, maintained by OnModifiedDataItemListChanged.
		/// </summary>
		private readonly List<object> m_ModificationOwners = new List<object>();
		internal bool IsModificationOwner(object owner) {
			return m_ModificationOwners.Contains(owner);
		}
		/// <summary>
		/// The replacement is added even when owner was not in the list, and it can end up listed
		/// twice.
		/// </summary>
		public void ReplaceModificationOwner(object owner, object replacementOwner) {
			m_ModificationOwners.Remove(owner);
			m_ModificationOwners.Add(replacementOwner);
		}

		/// <summary>
		/// Describes the operation type that is performed on the <paramref name="item"/>.
		/// </summary>
		/// <param name="item">
		/// The item to be checked, must not be null.
		/// </param>
		/// <returns>
		/// The <see cref="DataItemOperationType"/> for the given <paramref name="item"/>.
		/// </returns>
		public DataItemOperationType GetOperationType(IDataItem item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			// Untracked items return Unknown, and so do children of a tracked processing method or
			// spectral library.
			if (m_ItemTransactions.ContainsKey(item)) {
				return m_ItemTransactions[item].OperationType;
			}

			return DataItemOperationType.Unknown;
		}

		/// <summary>
		/// Returns at once for a null or empty list. Unused fixed calibration data of the affected
		/// processing methods is cleared first. Privileges are checked unless skipped, and
		/// validation is requested for all pending items, which throws ArgumentException if the
		/// transactions have none. The remaining checks and the commit follow.
		/// </summary>
		internal void CommitMultipleTransactions(List<CommittableTransaction> transactions, string comment, bool calledFromSaveDialog, bool forceSaveDialog, bool skipPrivilegeCheck = false, Control progressHost = null) {
			if (transactions == null) {
				return;
			}

			if (transactions.Count < 1) {
				return;
			}

			RemoveUnusedFixedCalibrationDataIfAny(transactions);

			IEnumerable<IDataItem> allItemsInTransaction = GetAllItemsInTransactions(transactions);

			if (!skipPrivilegeCheck) {
				DataItemsExtensions.CheckPrivileges(this, allItemsInTransaction);
			}

			this.RequestValidation(allItemsInTransaction);

			// Outside the save dialog, the full save dialog is shown instead of committing when
			// saving is forced, when any transaction is not fully Locked, when electronic-report
			// changes are incompatible, or when a validation error exists. The method then returns
			// once the dialog closes.
			if (!calledFromSaveDialog) {
				bool showSaveDialog = forceSaveDialog;
				showSaveDialog = showSaveDialog || transactions.Select(t => LockingComponent.GetTransactionLockStatus(t)).Any(state => state.CurrentState != TransactionLockStates.Locked);
				showSaveDialog = showSaveDialog || DataItemsExtensions.HasIncompatibleChangesWithElectronicReport(this);
				showSaveDialog = showSaveDialog || HasValidationError(allItemsInTransaction);

				if (showSaveDialog) {
					using (FullSaveDialog dlg = new FullSaveDialog(this, transactions.Cast<Transaction>())) {
						dlg.ShowDialog();
					}
					return;
				}

				// Without a comment the user is asked to authorize. The privilege id
				// "ModifyFinishedInjection" is put first when RemoveIdleInjectionsRawData removed
				// raw data. If privileged actions exist, the action-based prompt is used, with the
				// actions mapped from the privileges added. A refused authorization returns
				// without committing, and the comment entered is used afterwards.
				if (String.IsNullOrEmpty(comment)) {
					IList<string> privilegeIds = allItemsInTransaction.GetPrivilegeIds();
					if (m_HasIdleInjectionWithRemovedRawData) {
						privilegeIds.Insert(0, "ModifyFinishedInjection");
					}
					IList<string> privilegedActionIds = allItemsInTransaction.GetPrivilegedActionIds();

					if (privilegedActionIds.Any()) {
						var perm = allItemsInTransaction.GetPrivilegedActionsByPrivilegeId(privilegeIds);
						privilegedActionIds.AddMany(perm.Select(item => item.Id));

						var authResult = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectsHelper.AuthorizeAndCommentByActionId(this.DataItem, privilegedActionIds);

						if (!authResult.IsAuthorized) {
							return;
						} else {
							comment = authResult.Comment;
						}
					} else {
						var authResult = Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.ContainedObjectsHelper.AuthorizeAndComment(this.DataItem, privilegeIds);

						if (!authResult.IsAuthorized) {
							return;
						} else {
							comment = authResult.Comment;
						}
					}
				}
			} else {
				// When called from the save dialog, no prompt is shown: incompatible
				// electronic-report changes or validation errors throw instead.
				DataItemsExtensions.ThrowIfIncompatibleChangesWithElectronicReport(this);
				this.ThrowIfValidationErrors(allItemsInTransaction);
			}

			// Raised only after every check above has passed, and before the transactions are
			// grouped.
			OnSavingItem(allItemsInTransaction);

			List<CommittableTransactionInfo> committableTransactionList = new List<CommittableTransactionInfo>();
			// A single transaction is committed as it is, with no merging and no redirect
			// grouping.
			if (transactions.Count == 1) {
				committableTransactionList.Add(new CommittableTransactionInfo(transactions[0], false));
			}
			else {
				// For several transactions, grouping is done per data source. A transaction joins
				// a data source's group only if every one of its pending items has that data
				// source.
				var dataVaults = transactions.SelectMany(t => t.PendingItems()).Select(d => d.DataSource).Distinct();
				foreach (var dataVault in dataVaults) {
					var filteredTransactions = transactions.Where(t => t.PendingItems().All(i => i.DataSource == dataVault));
					CommittableTransaction[] committableTransactions = filteredTransactions as CommittableTransaction[] ?? filteredTransactions.ToArray();

					IRedirectInfo nullRedirectInfo = new NullRedirectInfo();

					// Items without redirect info map to one shared NullRedirectInfo. If any real
					// redirect info exists, one merged group is built per distinct value, and a
					// transaction joins a group as soon as one of its items matches under
					// ReplicationParametersCreator.AreEqual.
					var redirectInfos = committableTransactions.SelectMany(t => t.PendingItems()).Select(item => ExtractRedirectInfo(item) ?? nullRedirectInfo).Distinct();
					IRedirectInfo[] enumerable = redirectInfos as IRedirectInfo[] ?? redirectInfos.ToArray();
					if (enumerable.Any(t => !(t is NullRedirectInfo))) {
						foreach (IRedirectInfo redirectToMatch in enumerable) {
							List<CommittableTransaction> singleRedirectTransactions = new List<CommittableTransaction>();
							foreach (CommittableTransaction transaction in committableTransactions) {
								foreach (IDataItem item in transaction.PendingItems()) {
									IRedirectInfo redirectInfo = ExtractRedirectInfo(item) ?? nullRedirectInfo;
									if (ReplicationParametersCreator.AreEqual(redirectInfo, redirectToMatch)) {
										singleRedirectTransactions.Add(transaction);
										break;
									}
								}
							}
							// A transaction whose items carry different redirect infos matches
							// several groups and so takes part in more than one merge.
							MergeRelatedTransactions(singleRedirectTransactions, committableTransactionList);
						}
					} else {
						// No redirects at all: every transaction of this data source is merged
						// into one.
						MergeRelatedTransactions(committableTransactions, committableTransactionList);
					}
				}
			}

			// Set comment for all DataItems having a transaction without a comment
			if (!string.IsNullOrEmpty(comment)) {
				// Only transactions without a comment of their own get it. For merged groups, the
				// comment goes on the new shared transaction.
				foreach (CommittableTransactionInfo committableTransactionInfo in committableTransactionList) {
					if (string.IsNullOrEmpty(committableTransactionInfo.CommittableTransaction.TransactionComment())) {
						committableTransactionInfo.CommittableTransaction.SetTransactionComment(comment);
					}
				}
			}

			// Hands the grouped list to the private overload, which performs the commits and
			// handles failures.
			CommitMultipleTransactions(transactions, comment, calledFromSaveDialog, progressHost, committableTransactionList);
		}

		/// <summary>
		/// Commits the prepared transactions one after another, each with the same progress
		/// callback. A successful run clears the idle-injection flag. A failure is turned into a
		/// message, silent cleanup, a reopened save dialog or a rethrow.
		/// </summary>
		private void CommitMultipleTransactions(List<CommittableTransaction> transactions, string comment, bool calledFromSaveDialog, Control progressHost, List<CommittableTransactionInfo> committableTransactionList) {
			WindowsProgressDialog progressDialog = null;
			TransactionCommitState lastCommitState = TransactionCommitState.Unknown;
			string progressDescription = string.Format("{0} \"{1}\"", DataItem.GetItemTypeName(), DataItem.Name);
			int commitStartTick = Environment.TickCount;
			CommittableTransaction committingTransaction = null;

			// Assigned null first so the lambda can refer to itself when it unregisters from the
			// transaction.
			Func<double, TransactionCommitState, bool, bool> progressCallback = null;
			progressCallback = (progress, state, canCancel) => {
				try {
					lastCommitState = state;

					// TickCount is in milliseconds. Example: with a host, a callback 1600 ms after
					// the start in a saving state creates the dialog, whereas one at 800 ms does
					// not. CalculatingDifferences and Committed never create it.
					if ((progressDialog == null) && (progressHost != null) && (Environment.TickCount - commitStartTick > 1500)
						&& (state != TransactionCommitState.CalculatingDifferences && state != TransactionCommitState.Committed)) {
						progressDialog = new WindowsProgressDialog();
					}

					if (progressDialog != null) {
						// The dialog is set up and shown the first time a callback finds no
						// handle, owned by the host's form or, failing that, by the host itself.
						if (progressDialog.Handle == IntPtr.Zero) {
							// Using "Show" instead of "ShowDialog" creates not top most window, looks more responsive
							progressDialog.Title = Resources.DIALOG_TITLE_SAVING_CHANGES;
							progressDialog.Line1 = progressDescription;

							Form ancestor = progressHost.FindForm();
							if (ancestor != null) {
								progressDialog.Show(ancestor);
							} else {
								progressDialog.Show(progressHost);
							}
						}

						UpdateProgress(progressDialog, progress, state, canCancel);

						// Continue only if user doesn't have pressed cancel
						return !progressDialog.HasUserCancelled;
					}
				} catch {
					// Never let exceptions crawl into background transaction threads
				} finally {
					// Once the transaction reports Committed, the callback is removed from the
					// transaction currently being committed so later reports from it are not
					// received.
					if (state == TransactionCommitState.Committed && committingTransaction != null) {
						committingTransaction.UnregisterProgressCallback(progressCallback);
					}
					// Force ui updates in message loop
					if (progressDialog != null) {
						Application.DoEvents();
					}
				}
				// Reached when no dialog exists or an exception was swallowed; true lets the
				// commit continue.
				return true;
			};

			try {
				foreach (CommittableTransactionInfo committableTransactionInfo in committableTransactionList) {
					// Stored before registering so the callback's finally block can unregister
					// from this exact transaction.
					committingTransaction = committableTransactionInfo.CommittableTransaction;
					committingTransaction.RegisterProgressCallback(progressCallback);
					committingTransaction.CommitNoRollback();
				}
				// Cleared only after every prepared transaction has committed, so a failed save
				// keeps the privilege added by the authorization step.
				m_HasIdleInjectionWithRemovedRawData = false;
			} catch (Exception e) {
				if (progressDialog != null) {
					progressDialog.Dispose();
					progressDialog = null;
				}

				bool cleanupAlreadyDone = false;
				// A failure while waiting for replication informs the user, then rolls back all
				// open transactions and reloads the root, ignoring errors from that step.
				// Cancellation is treated as handled with no message. Both skip the rethrow.
				if (lastCommitState == TransactionCommitState.WaitingForReplication) {
					Form parentForm = progressHost != null
						? progressHost.FindForm()
						: Form.ActiveForm;

					MessageBox.Show(parentForm, Resources.MSG_INFO_WAITFORREPLICATION, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					TryRollbackAndReloadAllTransactions();
					cleanupAlreadyDone = true;
				}
				else if (e is TransactionCancelledException) {
					cleanupAlreadyDone = true;
				}

				// Runs for every failure, so callbacks are removed and still-active merged
				// transactions are unmerged before anything else happens.
				CleanupTransactions(committableTransactionList, progressCallback);

				// A locking failure outside the save dialog falls back to the full save dialog
				// instead of an exception.
				if (!cleanupAlreadyDone && !calledFromSaveDialog && e is CacheTransactionLockingException) {
					using (FullSaveDialog dlg = new FullSaveDialog(this, transactions.Cast<Transaction>())) {
						dlg.ShowDialog();
					}
					return;
				}

				if (!cleanupAlreadyDone) {
					throw;
				}
			} finally {
				// The catch block may already have disposed the dialog and set it to null. The
				// host's form is reactivated whether the commit succeeded or failed.
				if (progressDialog != null) {
					progressDialog.Dispose();
				}
				if (progressHost != null) {
					Form ancestor = progressHost.FindForm();
					if (ancestor != null) {
						ancestor.Activate();
					}
				}
			}
		}

		/// <summary>
		/// Every exception from rollback or reload is swallowed, so the replication message path
		/// still completes.
		/// </summary>
		private void TryRollbackAndReloadAllTransactions() {
			try {
				RollbackAndReloadAllTransactions();
			} catch {
			}
		}

		/// <summary>
		/// Unregisters the callback from each prepared transaction. Shared transactions built by
		/// merging are unmerged and disposed only while still Active; transactions that were not
		/// merged get no further treatment here.
		/// </summary>
		private static void CleanupTransactions(List<CommittableTransactionInfo> committableTransactionList, Func<double, TransactionCommitState, bool, bool> progressCallback) {
			foreach (CommittableTransactionInfo committableTransactionInfo in committableTransactionList) {
				committableTransactionInfo.CommittableTransaction.UnregisterProgressCallback(progressCallback);
				if (committableTransactionInfo.MergedTransactions && committableTransactionInfo.CommittableTransaction.TransactionInformation.Status == TransactionStatus.Active) {
					committableTransactionInfo.CommittableTransaction.UnMergeTransaction();
					committableTransactionInfo.CommittableTransaction.Dispose();
				}
			}
		}

		/// <summary>
		/// Chooses the second text line and cancel-button text per state; during replication the
		/// button reads Close. The fraction becomes a percent by truncation, so 0.42 shows 42 of
		/// 100 and 0.999 shows 99.
		/// </summary>
		private static void UpdateProgress(WindowsProgressDialog progressDialog, double progress, TransactionCommitState state, bool canCancel) {
			TransactionCommitState stateCopy = state;
			switch (stateCopy) {
				case TransactionCommitState.CalculatingDifferences:
					progressDialog.Line2 = Resources.MSG_PROGRESS_UPDATING;
					break;
				case TransactionCommitState.WaitingForReplication:
					progressDialog.Line2 = Resources.MSG_PROGRESS_REPLICATING;
					progressDialog.SetCancelButtonText(Resources.FrameTransactionContext_UpdateProgress_Close);
					break;
				case TransactionCommitState.Committed:
				default:
					progressDialog.Line2 = Resources.MSG_PROGRESS_SAVING;
					if (canCancel) {
						progressDialog.SetCancelButtonText(Resources.FrameTransactionContext_UpdateProgress_Cancel);
					} else {
						progressDialog.SetCancelButtonText(Resources.FrameTransactionContext_UpdateProgress_Close);
					}
					break;
			}
			progressDialog.CanCancel = canCancel;
			progressDialog.UpdateProgress((int)(progress * 100), 100);
		}

		/// <summary>
		/// More than one transaction is merged into a new CommittableTransaction with a
		/// TimeSpan.MaxValue timeout and flagged as merged. Exactly one is used directly, and an
		/// empty group adds nothing.
		/// </summary>
		private static void MergeRelatedTransactions(IList<CommittableTransaction> committableTransactions, List<CommittableTransactionInfo> committableTransactionList) {
			if (committableTransactions.Count > 1) {
				CommittableTransaction newSharedTransaction = new CommittableTransaction(TimeSpan.MaxValue);
				newSharedTransaction.MergeTransactions(committableTransactions);
				committableTransactionList.Add(new CommittableTransactionInfo(newSharedTransaction, true));
			} else {
				if (committableTransactions.Count > 0) {
					committableTransactionList.Add(new CommittableTransactionInfo(committableTransactions[0], false));
				}
			}
		}

		/// <summary>
		/// Pairs a transaction to commit with whether it was created by merging, which
		/// CleanupTransactions uses to decide on unmerging.
		/// </summary>
		private class CommittableTransactionInfo {
			public CommittableTransactionInfo(CommittableTransaction transaction, bool mergedTransactions) {
				this.CommittableTransaction = transaction;
				this.MergedTransactions = mergedTransactions;
			}

			public CommittableTransaction CommittableTransaction { get; private set; }
			public bool MergedTransactions { get; private set; }
		}

		/// <summary>
		/// The complete and delta replication URIs filled in by the call are not used; only the
		/// returned redirect info is.
		/// </summary>
		private static IRedirectInfo ExtractRedirectInfo(IDataItem dataItem) {
			Uri completeReplicationUri = null;
			Uri deltaReplicationUri = null;
			return ReplicationParametersCreator.GetCurrentRedirectInfo(dataItem, ref completeReplicationUri, ref deltaReplicationUri);
		}

		/// <summary>
		/// Rolls back in list order, so an exception from one rollback leaves the later
		/// transactions untouched.
		/// </summary>
		internal static void RollbackMultipleTransactions(List<CommittableTransaction> transactions) {
			if (transactions == null) {
				return;
			}

			foreach (CommittableTransaction transaction in transactions) {
				transaction.Rollback();
			}
		}

		internal void RollbackAllOpenTransactions() {
			// The transactions are copied into a list before any rollback starts.
			List<CommittableTransaction> transactions = new List<CommittableTransaction>(GetAllTransactions());

			if (transactions.Count < 1) {
				return;
			}

			RollbackMultipleTransactions(transactions);
		}

		internal void RollbackAndReloadAllTransactions() {
			RollbackAllOpenTransactions();

			// The root is reloaded after the rollbacks, with no reload options.
			m_DataItem.Reload(ItemReloadOptions.None);
		}

		internal void RefreshAllLockingInformation() {
			// Rechecks every transaction of this context. RevokeOwnLocks below rechecks only the
			// given ones, with the two flags swapped.
			LockingComponent.RecheckLocksOfTransactions(this.GetAllTransactions().Cast<Transaction>().ToList(), true, false);
		}

		internal void RevokeOwnLocks(List<CommittableTransaction> transactions) {
			LockingComponent.RecheckLocksOfTransactions(transactions.Cast<Transaction>(), false, true);
		}

		/// <summary>
		/// Gets the appropriate transaction for a data item change for a data item in this context.
		/// </summary>
		/// <param name="item">		
		/// The (changed) data item, must not be null.	
		/// </param>
		/// <param name="status">
		/// The latest changes to <paramref name="item"/> (within the given <paramref name="parent"/>).
		/// </param>
		/// <param name="parent">
		/// The parent of <paramref name="item"/>. Can be null, separately.
		/// </param>
		/// <returns>
		/// The <see cref="Transaction"/> to use or <code>null</code> if <paramref name="item"/> is not in this transaction context.
		/// </returns>
		public Transaction GetAppropriateTransaction(IDataItem item, IParentItem parent, TransactionalItemStates status) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			// Be safe and return null if the item is not in this transaction context
			if (!IsDataItemInThisContext(item, parent)) {
				// Items outside the root's subtree or its preferred report and layout get no
				// transaction.
				return null;
			}

			// Look up existing transaction within this transaction context,
			// because a transaction contains all changed items of the frame.
			if (m_ItemTransactions.ContainsKey(item)) {
				// A tracked item keeps its transaction whatever the new status is.
				Transaction t = m_ItemTransactions[item].Transaction;
				return t;
			}

			DataItemOperationType operationType;
			if (AffectsParent(item, parent, status, out operationType)) {
				IDataItem itemWithTransaction = parent;
				if (itemWithTransaction == null) {
					itemWithTransaction = item.Parent;
				}

				// injections are not in the postedChanges HashTable of sequences, to be able to unpost them (child item) WITHOUT unposting the sequence (parent item)
				if (itemWithTransaction is IInjection && itemWithTransaction.Parent != null && itemWithTransaction.Parent is ISequence) {
					// A parent injection that is already tracked keeps its own entry here.
					CreateTransactionForItemInSameTransaction(itemWithTransaction, itemWithTransaction.Parent, DataItemOperationType.Modified);
				}

				return this.CreateTransactionForItemInSameTransaction(item, itemWithTransaction, operationType);
			}

			// if object of changes (argument) is no parent item and therefore not capable of "movement things" DERIVE the (postedChanges) object:
			switch (status) {
				// Only exact values match, so combined flags fall through to Modified. Inserted,
				// Deleted, Moved and Renamed reach this switch only for items with neither a
				// parent argument nor a parent, because AffectsParent handles them otherwise.
				case TransactionalItemStates.Inserted:
					operationType = DataItemOperationType.Created;
					break;
				case TransactionalItemStates.Deleted:
					operationType = DataItemOperationType.Deleted;
					break;
				case TransactionalItemStates.Moved:
					if (parent == null) {
						operationType = DataItemOperationType.Deleted;
					} else {
						operationType = DataItemOperationType.Created;
					}
					break;
				case TransactionalItemStates.Renamed:
					operationType = DataItemOperationType.Renamed;
					break;
				case TransactionalItemStates.ChildrenChanged:
					operationType = DataItemOperationType.ChildrenChanged;
					break;
				default:
					operationType = DataItemOperationType.Modified;
					break;
			}

			// Grouping is tried in this order: an injection joins its sequence, anything inside a
			// processing method or spectral library joins that ancestor, an electronic report
			// joins its sequence, and a custom raw item joins its injection, which is first tied
			// to the sequence. Everything else gets its own entry.
			IInjection injRefFromItemToSearch = item as IInjection;
			if (injRefFromItemToSearch != null) {
				ISequence seqRefFromItemToSearch = injRefFromItemToSearch.Parent as ISequence;
				if (seqRefFromItemToSearch != null) {
					return this.CreateTransactionForItemInSameTransaction(item, seqRefFromItemToSearch, operationType);
				}
			}

			IProcessingMethod procMethodRefFromItemToSearch = GetParentProcessingMethod(item, parent);
			if (procMethodRefFromItemToSearch != null) {
				return this.CreateTransactionForItemInSameTransaction(item, procMethodRefFromItemToSearch, operationType);
			}

			ISpectraLibrary specLibRefFromItemToSearch = GetParentSpectralLibrary(item, parent);
			if (specLibRefFromItemToSearch != null) {
				return this.CreateTransactionForItemInSameTransaction(item, specLibRefFromItemToSearch, operationType);
			}

			IElectronicReport electronicReport = item as IElectronicReport;
			if (electronicReport != null && electronicReport.Parent is ISequence) {
				return this.CreateTransactionForItemInSameTransaction(item, electronicReport.Parent, operationType);
			}

			ICustomRawItem customRawItem = item as ICustomRawItem;
			if (customRawItem != null) {
				IInjection injection = customRawItem.Parent as IInjection;
				if (injection != null) {
					if (injection.Parent is ISequence) {
						// Ties the injection into the sequence's transaction first, so the raw
						// item, the injection and the sequence commit together.
						this.CreateTransactionForItemInSameTransaction(injection, injection.Parent, DataItemOperationType.Modified);
					}
					return this.CreateTransactionForItemInSameTransaction(item, injection, operationType);
				}
			}

			// for databaseheader and others
			return GetOrCreateTransactionForItem(item, operationType);
		}

		/// <summary>
		/// Describes whether the given <paramref name="dataItem"/> is associated with this transaction context.
		/// Note that this transaction context contains all changes to the data item and its ancestors.
		/// </summary>
		/// <param name="dataItem">
		/// The <see cref="IDataItem"/> in question, must not be null.
		/// </param>
		/// <returns>
		/// True if this transaction context contains <paramref name="dataItem"/>
		/// (and thus is the owner of all data items being modified in and ancestors of <paramref name="dataItem"/>).
		/// </returns>
		public bool HasTransactionContext(IDataItem dataItem) {
			if (dataItem == null) {
				throw new ArgumentNullException("dataItem");
			}
			// The item's own parent is used, so a detached item counts only if it is the root or
			// one of the root's preferred report or layout items.
			return IsDataItemInThisContext(dataItem, dataItem.Parent);
		}

		/// <summary>
		/// Notifies the transaction context that <paramref name="item"/> is modified additionally to
		/// the already recorded change information.
		/// </summary>
		/// <param name="transaction">
		/// The <see cref="Transaction"/> <paramref name="item"/> is enlisted with, must not be <code>null</code>.
		/// </param>
		/// <param name="item">
		/// The item being modified additionally, must not be <code>null</code>.
		/// </param>
		/// <param name="parent">
		/// The parent item of <paramref name="item"/>.
		/// </param>
		/// <param name="states">
		/// The status to record.
		/// </param>
		public void UpdateTransactionalStates(Transaction transaction, IDataItem item, IParentItem parent, TransactionalItemStates states) {
			if (transaction == null) {
				throw new ArgumentNullException("transaction");
			}

			if (item == null) {
				throw new ArgumentNullException("item");
			}

			FrameTransaction frameTransaction;
			// Untracked items are ignored silently. Each set flag is added as a secondary
			// operation type, and a move counts as Deleted without a target parent and as Created
			// with one.
			if (m_ItemTransactions.TryGetValue(item, out frameTransaction)) {
				if (IsStatus(states, TransactionalItemStates.Inserted)) {
					frameTransaction.AddSecondaryOperationType(DataItemOperationType.Created);
				}
				if (IsStatus(states, TransactionalItemStates.Deleted)) {
					frameTransaction.AddSecondaryOperationType(DataItemOperationType.Deleted);
				}
				if (IsStatus(states, TransactionalItemStates.Moved)) {
					if (parent == null) {
						frameTransaction.AddSecondaryOperationType(DataItemOperationType.Deleted);
					} else {
						frameTransaction.AddSecondaryOperationType(DataItemOperationType.Created);
					}
				}
				if (IsStatus(states, TransactionalItemStates.Renamed)) {
					frameTransaction.AddSecondaryOperationType(DataItemOperationType.Renamed);
				}
				if (IsStatus(states, TransactionalItemStates.Updated) || IsStatus(states, TransactionalItemStates.Updated)) {
					frameTransaction.AddSecondaryOperationType(DataItemOperationType.Modified);
				}
			}
		}

		/// <summary>
		/// Locks <paramref name="changedDataItem"/> appropriately, regardless of whether it has been changed or not.
		/// </summary>
		/// <param name="changedDataItem"> 		
		/// The data item, must not be <code>null</code>.
		/// </param>
		/// <param name="parent">
		/// The parent in which the latest changes to <paramref name="changedDataItem"/> occurred.
		/// </param>
		/// <param name="status">
		/// The latest change to <paramref name="changedDataItem"/>, within <paramref name="parent"/>.
		/// </param>
		/// <returns>
		/// True if <paramref name="changedDataItem"/> is part of this transaction (context), and locking of it was successful.
		/// False if <paramref name="changedDataItem"/> is not part of this transaction, or the lock attempt failed.
		/// </returns>
		public bool LockAppropriateDataItems(IDataItem changedDataItem, IParentItem parent, TransactionalItemStates status) {
			if (changedDataItem == null) {
				throw new ArgumentNullException("changedDataItem");
			}

			// Items outside the context lock nothing and return false.
			if (!IsDataItemInThisContext(changedDataItem, parent)) {
				return false;
			}

			// The lock set is collected from the item's kind and position first, then attached to
			// a transaction.
			var toLock = new AtomicLock(changedDataItem, status);
			CollectAppropriateDataItemsForLock(changedDataItem, parent, status, toLock);

			FrameTransaction fsTransaction;
			System.Transactions.Transaction currentTransaction;
			// The tracked entry's transaction is preferred, otherwise the item's own. A null
			// transaction is logged but still handed to AddLocksToTransaction.
			if (m_ItemTransactions.TryGetValue(changedDataItem, out fsTransaction)) {
				currentTransaction = fsTransaction.Transaction;
				if (currentTransaction == null) {
					sm_Log.ErrorFormat("Transaction of FrameTransaction is null (item: {0})!", changedDataItem.Url);
				}
			} else {
				currentTransaction = changedDataItem.Transaction;
				if (currentTransaction == null) {
					sm_Log.ErrorFormat("Transaction of DataItem is null (item: {0})!", changedDataItem.Url);
				}
			}
			LockingComponent.AddLocksToTransaction(toLock, currentTransaction, true);

			return true;
		}

		void ITransactionContext.NotifyLockChanged(Transaction t, ITransactionLockStatus status) {
			// Transactions of other contexts are ignored, so their lock changes neither recompute
			// the state nor raise LockingChanged.
			if (!IsTransactionInThisContext(t)) {
				return;
			}

			// While list events are suspended, the recompute is deferred until the suspension is
			// lifted.
			if (ModifiedDataItemListChangedEventSuspended) {
				m_UpdateSaveableStateNeeded = true;
			} else {
				UpdateSaveableState(true);
			}

			RaiseLockingChanged(t, status);
		}

		public void SaveItem(IDataItem itemToSave) {
			SaveItem(itemToSave, null);
		}
		public void SaveItem(IDataItem itemToSave, Control progressHost) {
			if (itemToSave == null) {
				throw new ArgumentNullException("itemToSave");
			}
			if (!m_ItemTransactions.ContainsKey(itemToSave)) {
				return;
			}
			FrameTransaction transaction = m_ItemTransactions[itemToSave];
			var m_TransactionItems = GetAllItemsInTransaction(transaction.Transaction);
			bool containsAdditionalItems = m_TransactionItems.Any(i => !IsCoveredBy(i, new[] { itemToSave }));

			CommitMultipleTransactions(new List<CommittableTransaction>() { transaction.Transaction }, null, false, containsAdditionalItems, false, progressHost);
		}

		public void SaveItems(IEnumerable<IDataItem> itemsToSave) {
			// Saves with no comment, so the authorization prompt supplies one when saving does not
			// go through the dialog.
			SaveItems(itemsToSave, null);
		}

		/// <summary>
		/// Commits every transaction of the tracked items among itemsToSave. Pending items not
		/// under any requested item force the save dialog, and untracked requested items are
		/// skipped.
		/// </summary>
		public void SaveItems(IEnumerable<IDataItem> itemsToSave, string comment, bool skipPrivilegeCheck = false, Control progressHost = null) {
			if (itemsToSave == null) {
				throw new ArgumentNullException("itemsToSave");
			}

			List<CommittableTransaction> transactions = GetAllTransactions(itemsToSave);

			List<IDataItem> allItemsInTransaction = GetAllItemsInTransactions(transactions);
			bool containsAdditionalItems = allItemsInTransaction.Any(i => !IsCoveredBy(i, itemsToSave));

			CommitMultipleTransactions(transactions, comment, false, containsAdditionalItems, skipPrivilegeCheck, progressHost);
		}

		/// <summary>
		/// Only processing methods that are modified and whose transaction is among the given ones
		/// are considered; a null list does nothing.
		/// </summary>
		internal void RemoveUnusedFixedCalibrationDataIfAny(IEnumerable<Transaction> transactions) {

			if (transactions != null) {
				List<IProcessingMethod> processingMethods = AllModifiedDataItems.OfType<IProcessingMethod>()
				.Where(processingMethod => transactions.Contains(processingMethod.Transaction))
				.ToList();
				RemoveUnusedFixedCalibrationDataIfAny(processingMethods);
			}

		}

		internal void RemoveUnusedFixedCalibrationDataIfAny(IList<IProcessingMethod> processingMethods) {

			if (processingMethods != null) {
				foreach (IProcessingMethod processingMethod in processingMethods) {
					this.RemoveUnusedFixedCalibrationDataIfAny(processingMethod);
				}
			}
		}

		/// <summary>
		/// Fixed calibration data is cleared whenever the method's calibration mode is anything
		/// other than Fixed.
		/// </summary>
		internal void RemoveUnusedFixedCalibrationDataIfAny(IProcessingMethod processingMethod) {
			if (processingMethod != null) {
				IGlobalCalibrationSettings settings = processingMethod.GlobalCalibrationSettings;

				if (settings.CalibrationMode != CalibrationMode.Fixed) {
					processingMethod.ClearFixedCalibrationData();
				}
			}
		}

		internal void RemoveIdleInjectionsRawData() {
			// A null filter means every modified injection is considered.
			RemoveIdleInjectionsRawData(null);
		}

		/// <summary>
		/// Collects the modified idle injections that hold raw data and for which the privilege
		/// "ModifyFinishedInjectionStatus" is held. The flag is overwritten on every call, also to
		/// false, and the commit reads it to require an extra privilege. Each collected injection
		/// loses its inject time, reinjection count, audit trail, guid, signals, spectral fields
		/// and MS raw items.
		/// </summary>
		internal void RemoveIdleInjectionsRawData(IEnumerable<Transaction> transactions) {
			List<IInjection> modifiedInjections = new List<IInjection>();

			foreach (IInjection injection in AllModifiedDataItems.OfType<IInjection>()) {
				if (transactions == null || transactions.Contains(injection.Transaction)) {
					if (IsModifiedIdleInjection(injection) && ContainsRawData(injection) && AccessCheck.HasPrivilege(injection, "ModifyFinishedInjectionStatus")) {
						modifiedInjections.Add(injection);
					}
				}
			}

			m_HasIdleInjectionWithRemovedRawData = modifiedInjections.Count > 0;

			foreach (IInjection injection in modifiedInjections) {
				// Each field is written only when it differs from its target value, so unchanged
				// fields are not touched.
				if (injection.InjectTime.Value != null) {
					injection.InjectTime.Value = null;
				}
				// Null and any non-zero count are both reset to 0.
				if (injection.NumberOfReinjections.Value != 0d || injection.NumberOfReinjections.Value == null) {
					injection.NumberOfReinjections.Value = 0d;
				}
				if (injection.AuditTrail != null) {
					injection.AuditTrail.Delete();
				}
				if (!string.IsNullOrEmpty(injection.Guid.Value)) {
					injection.Guid.Value = string.Empty;
				}
				injection.Signals.Clear();
				injection.SpectralFields.Clear();
				injection.MSRawItems.Clear();
			}
		}

		/// <summary>
		/// Only Modified, Renamed and ModifiedAndChildrenChanged injections qualify, and only if
		/// their status is Idle. Created, Deleted, ChildrenChanged and untracked injections yield
		/// false.
		/// </summary>
		private bool IsModifiedIdleInjection(IInjection injection) {
			switch (GetOperationType(injection)) {
				case DataItemOperationType.Modified:
				case DataItemOperationType.Renamed:
				case DataItemOperationType.ModifiedAndChildrenChanged:
					return injection.Status.Value == (int)InjectionStatus.Idle;
				default:
					return false;
			}
		}

		/// <summary>
		/// True for a Modified or Renamed imported sequence that no longer displays imported
		/// results and has its changed flag set.
		/// </summary>
		private bool IsConvertedImportedSequence(ISequence sequence) {
			switch (GetOperationType(sequence)) {
				case DataItemOperationType.Modified:
				case DataItemOperationType.Renamed:
					if (sequence.Imported && !sequence.DisplayingImportedResults) {
						return sequence.HasChangedDisplayingImportedResults;
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// Clears the flag and reports whether it had been set.
		/// </summary>
		private bool ResetConvertedImportedSequence(ISequence sequence) {
			if (sequence.HasChangedDisplayingImportedResults) {
				sequence.HasChangedDisplayingImportedResults = false;
				return true;
			}
			return false;
		}

		private bool IsImportedInjection(IInjection injection) {
			// An injection without a sequence is never counted as imported.
			return injection.Sequence != null && injection.Sequence.Imported;
		}

		private bool IsSequenceVersioningEnabled(ISequence sequence) {
			// Only the specific vault settings type is inspected; any other settings, or no data
			// source, yields false.
			if (sequence.DataSource != null) {
				Chromeleon7DataVaultSettings vaultSettings = sequence.DataSource.ConfiguredSettings as Chromeleon7DataVaultSettings;
				if (vaultSettings != null) {
					return vaultSettings.VersioningEnabled;
				}
			}
			return false;
		}

		private static bool ContainsRawData(IInjection injection) {
			// A set inject time counts as raw data even when HasRawData reports none.
			return injection.InjectTime.Value != null || injection.HasRawData();
		}

		/// <summary>
		/// Discards modifications to the <paramref name="itemToRevert"/> and its conflict objects.
		/// </summary>
		/// <param name="itemToRevert">
		/// The (modified) item to reset, must not be null.
		/// If the <paramref name="itemToRevert"/> is no modified data item, no operation is performed.
		/// </param>
		public void DiscardItemModifications(IDataItem itemToRevert) {
			if (itemToRevert == null) {
				throw new ArgumentNullException("itemToRevert");
			}

			// Items inside a spectral library or processing method are left unchanged. Otherwise
			// the item's whole transaction is rolled back, which also discards every other item
			// sharing it, such as the sequence and sibling injections of an injection.
			ISpectraLibrary parentSpectralLibrary = GetParentSpectralLibrary(itemToRevert);
			if (parentSpectralLibrary != null) {
				return;
			}

			IProcessingMethod parentProcessingMethod = GetParentProcessingMethod(itemToRevert);
			if (parentProcessingMethod != null) {
				return;
			}

			if (m_ItemTransactions.ContainsKey(itemToRevert)) {
				FrameTransaction fsTransaction = m_ItemTransactions[itemToRevert];
				fsTransaction.Transaction.Rollback();
			}
		}

		/// <summary>
		/// Restores the current version of <paramref name="item"/> into the repository.
		/// </summary>
		/// <param name="item">
		/// The item to restore, must not be <code>null</code>.
		/// </param>
		public IDataItem Restore(IDataItem item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			// The result of MakeCurrentVersion is returned as it is; the context's tracked items
			// are not updated.
			IDataItem restored = item.MakeCurrentVersion();
			return restored;
		}

		/// <summary>
		/// Reverts a sequences data in repository to a version as it was during a particular time span.
		/// </summary>
		/// <param name="seq">
		/// The sequence to restore, must not be <code>null</code>.
		/// </param>
		/// <param name="injectionsOnly">
		/// True if only injection changes need to be considered.
		/// </param>
		public ISequence Restore(ISequence seq, bool injectionsOnly) {
			if (seq == null) {
				throw new ArgumentNullException("seq");
			}

			// Returns null when no current version is obtained as a sequence; otherwise the
			// current version is reverted to seq's version number and returned.
			ISequence originalSequence = seq.GetCurrentVersion() as ISequence;
			if (originalSequence != null) {
				originalSequence.Revert(seq.VersionNumber, injectionsOnly);
			}

			return originalSequence;
		}

		/// <summary>
		/// Describes whether the data item is known to the context as being modified.
		/// </summary>
		/// <param name="itemToCheck">
		/// The data item, must not be null.
		/// </param>
		/// <returns>
		/// Whether the item is modified or not.
		/// </returns>
		public bool IsModified(IDataItem itemToCheck) {
			if (itemToCheck == null) {
				throw new ArgumentNullException("itemToCheck");
			}

			// True for a tracked item, or for an item whose nearest processing method or spectral
			// library is tracked. Only the nearest such ancestor is checked.
			if (m_ItemTransactions.ContainsKey(itemToCheck)) {
				return true;
			}

			IProcessingMethod parentProcessingMethod = GetParentProcessingMethod(itemToCheck);
			if (parentProcessingMethod != null && m_ItemTransactions.ContainsKey(parentProcessingMethod)) {
				return true;
			}

			ISpectraLibrary parentSpectralLibrary = GetParentSpectralLibrary(itemToCheck);
			if (parentSpectralLibrary != null && m_ItemTransactions.ContainsKey(parentSpectralLibrary)) {
				return true;
			}

			return false;
		}

		#endregion

		#region Implementation: ISaveState

		public ISaveableState GetSaveableState(IDataItem itemToCheck) {
			if (itemToCheck == null) {
				throw new ArgumentNullException("itemToCheck");
			}

			// Wraps the single item in a list; an untracked item yields Empty.
			return DetermineSaveableState(new List<IDataItem> { itemToCheck });
		}

		internal ISaveableState GetSaveableState(FrameTransactionInfo transaction) {
			return DetermineSaveableState(transaction.DataItems);
		}

		/// <summary>
		/// Filters only the modified items, so the filter is never called for unmodified ones.
		/// </summary>
		public ISaveableState GetSaveableState(Func<IDataItem, bool> itemsFilter) {
			if (itemsFilter == null) {
				throw new ArgumentNullException("itemsFilter");
			}

			return DetermineSaveableState(AllModifiedDataItems.Where(itemsFilter));
		}

		/// <summary>
		/// Groups the modified items by the grouper's Guid and skips those mapped to Guid.Empty.
		/// Each group gets its own state, and groups without items do not appear.
		/// </summary>
		public IDictionary<Guid, ISaveableState> GetSaveableStates(Func<IDataItem, Guid> grouper) {
			if (grouper == null) {
				throw new ArgumentNullException("grouper");
			}

			Dictionary<Guid, IList<IDataItem>> itemListsByGroup = new Dictionary<Guid, IList<IDataItem>>();
			foreach (IDataItem item in AllModifiedDataItems) {
				Guid group = grouper(item);

				if (group == Guid.Empty) {
					continue;
				}

				IList<IDataItem> list;
				if (itemListsByGroup.ContainsKey(group)) {
					list = itemListsByGroup[group];
				} else {
					list = new List<IDataItem>();
					itemListsByGroup[group] = list;
				}

				list.Add(item);
			}

			var saveStates = new Dictionary<Guid, ISaveableState>();
			foreach (var itemList in itemListsByGroup) {
				var saveState = DetermineSaveableState(itemList.Value);
				saveStates[itemList.Key] = saveState;
			}

			return saveStates;
		}

		/// <summary>
		/// The checks run in priority order: no modified item yields Empty, then a legacy data
		/// source, then incompatible electronic-report changes, then the severest lock error, then
		/// validation errors, and otherwise a saveable state. The report check covers the whole
		/// context, while locks and validation errors cover only these items.
		/// </summary>
		private SaveableState DetermineSaveableState(IEnumerable<IDataItem> items) {
			if (!items.Any(this.IsModified)) { // no changes
				return Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.SaveableState.Empty;
			}

			// True only when every item is a data presentation layout. Example: two layouts give
			// true, while a layout plus an injection give false. The validation-error result does
			// not carry this flag.
			bool dataPresentationPartsModifiedCompletelyFromScratch = !items.Any(item => !(item is IDataPresentationLayout));

			if (m_DataItem.DataSource != null && m_DataItem.DataSource.Type == DataSourceType.Chromeleon6Legacy) {
				return new SaveableState(new SaveableErrorInfo(SaveableErrorInfo.Reason.CM6Datasource), dataPresentationPartsModifiedCompletelyFromScratch);
			}

			if (DataItemsExtensions.HasIncompatibleChangesWithElectronicReport(this)) {
				return new SaveableState(new SaveableErrorInfo(SaveableErrorInfo.Reason.ElectronicReport), dataPresentationPartsModifiedCompletelyFromScratch);
			}

			// Untracked items contribute no transactions, so only the transactions of tracked
			// items are checked.
			var lockStateError = FindSeverestLockingError(GetAllTransactions(items));
			if (lockStateError != null) {
				return new SaveableState(new SaveableErrorInfo(lockStateError), dataPresentationPartsModifiedCompletelyFromScratch);
			}

			Dictionary<IDataItem, IList<FrameValidationError>> allErrors = null;
			foreach (IDataItem item in items) {
				IList<FrameValidationError> errors;
				if (m_ItemValidationErrors.TryGetValue(item, out errors) && errors.Any()) {
					if (allErrors == null) {
						allErrors = new Dictionary<IDataItem, IList<FrameValidationError>>();
					}

					allErrors.Add(item, errors);
				}
			}

			if (allErrors != null) {
				return new SaveableState(allErrors);
			}

			return new SaveableState(dataPresentationPartsModifiedCompletelyFromScratch);
		}

		public ISaveableState SaveableState {
			get { return m_SaveableState; }
		}

		private void UpdateSaveableState(bool fireEvent) {
			// Always evaluates every modified item and clears the deferred-update flag, whether or
			// not the event is raised.
			m_SaveableState = DetermineSaveableState(AllModifiedDataItems);
			m_UpdateSaveableStateNeeded = false;
			if (fireEvent) {
				RaiseSaveableStateUpdated();
			}
		}

		private void RaiseSaveableStateUpdated() {
			if (this.SaveableStateUpdated != null) {
				this.SaveableStateUpdated(this, new SaveableStateUpdatedEventArgs(this));
			}
		}

		/// <summary>
		/// Picks one status by severity: stale data (changed by others), then locked by another
		/// instance, a locking error, a missing lock; fully locked transactions yield null.
		/// </summary>
		private static ITransactionLockStatus FindSeverestLockingError(IEnumerable<CommittableTransaction> transactions) {
			// An empty input yields null, and within the same severity the first status in
			// enumeration order wins.
			List<ITransactionLockStatus> lockStatuses = transactions.Select(t => LockingComponent.GetTransactionLockStatus(t)).ToList();

			ITransactionLockStatus firstError = lockStatuses.FirstOrDefault(status => status.CurrentState == TransactionLockStates.StaleData);
			if (firstError != null) {
				return firstError;
			}
			firstError = lockStatuses.FirstOrDefault(status => status.CurrentState == TransactionLockStates.LockedByOtherInstance);
			if (firstError != null) {
				return firstError;
			}
			firstError = lockStatuses.FirstOrDefault(status => status.CurrentState == TransactionLockStates.InternalError);
			if (firstError != null) {
				return firstError;
			}
			firstError = lockStatuses.FirstOrDefault(status => status.CurrentState == TransactionLockStates.LockMissing);
			if (firstError != null) {
				return firstError;
			}
			return null;
		}

		#endregion

		#region Implementation: IValidatable

		public IDictionary<IDataItem, IList<FrameValidationError>> ValidationErrors {
			// The wrapper blocks changes to the dictionary itself, but the lists in it are the
			// live collections that validation handlers add errors to.
			get { return new Mivotor.Chromeleon.Data.ReadOnlyDictionary<IDataItem, IList<FrameValidationError>>(m_ItemValidationErrors); }
		}

		internal void RequestValidation() {
			RequestValidation(AllModifiedDataItems);
		}

		/// <summary>
		/// Throws on an empty item list and on a request made from within a handler. Only
		/// event-based errors are cleared before the handlers run; other errors remain. The guard
		/// flag is reset in finally. Without subscribers nothing is cleared, but a pending change
		/// is still applied.
		/// </summary>
		private void RequestValidation(IEnumerable<IDataItem> dataItems) {
			if (IsNullOrEmpty(dataItems)) {
				throw new ArgumentException("dataItems does not contain elements");
			}

			if (m_InValidating) {
				throw new InvalidOperationException("recursive validation request detected");
			}

			EventHandler<FrameValidationEventArgs> eh = ValidationRequested;
			if (eh != null) {
				FrameValidationEventArgs e = new FrameValidationEventArgs(this, dataItems);

				try {
					m_InValidating = true;

					foreach (IList<FrameValidationError> errors in m_ItemValidationErrors.Values) {
						// ToArray takes a snapshot because removing from the list while
						// enumerating it would throw.
						foreach (FrameValidationError elem in errors.Where(er => er.Mode == ValidationMode.EventBased).ToArray()) {
							errors.Remove(elem);
						}
					}

					eh(this, e);
				} finally {
					m_InValidating = false;
				}
			}

			HandleValidationErrorsChanged();
		}

		/// <summary>
		/// Collection changes made during validation only mark a pending change. After validation,
		/// a single recompute covers them all. The pending flag is reset even if the recompute
		/// throws.
		/// </summary>
		private void HandleValidationErrorsChanged() {
			if (m_InValidating) {
				// do not update any gui etc values currently since values may change while validating
				return;
			}

			if (!m_ValidationChangePending) {
				return;
			}

			try {
				UpdateSaveableState(true);
			} finally {
				m_ValidationChangePending = false;
			}
		}

		private bool HasValidationError(IEnumerable<IDataItem> pendingItems) {
			return GetSeverestValidationError(pendingItems) != null;
		}

		private void ThrowIfValidationErrors(IEnumerable<IDataItem> pendingItems) {
			FrameValidationError severestError = GetSeverestValidationError(pendingItems);

			if (severestError != null) {
				throw new ObjectValidationException(severestError.StandardMessage);
			}
		}

		private FrameValidationError GetSeverestValidationError(IEnumerable<IDataItem> items) {
			// Untracked items contribute no errors. The result is null when no error exists, and
			// the severity ranking comes from FrameValidationError.
			FrameValidationError error = FrameValidationError.DetermineSeverestValidationResult(items.SelectMany(
				dataItem => {
					IList<FrameValidationError> validationErrors;
					if (!m_ItemValidationErrors.TryGetValue(dataItem, out validationErrors)) {
						return Enumerable.Empty<FrameValidationError>();
					}
					return validationErrors;
				}));

			return error;
		}

		private void PrepareValidationOfNewModifiedItem(IDataItem item) {
			ObservableCollection<FrameValidationError> errors = new ObservableCollection<FrameValidationError>();
			// Add throws for a key already present. Each caller in this class registers an item
			// only when it creates that item's transaction entry.
			m_ItemValidationErrors.Add(item, errors);

			errors.CollectionChanged += new NotifyCollectionChangedEventHandler(frameValidationErrors_CollectionChanged);
		}

		/// <summary>
		/// Each change of any item's error list triggers a recompute, unless validation is running.
		/// </summary>
		private void frameValidationErrors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			m_ValidationChangePending = true;

			HandleValidationErrorsChanged();
		}

		#endregion

		#region member variables

		private readonly IDataItem m_DataItem;
		private readonly ISequence m_Sequence;

		/// <summary>
		/// One entry per modified item, several of which can share one transaction. Its keys always
		/// match those of m_ItemValidationErrors.
		/// </summary>
		private readonly Dictionary<IDataItem, FrameTransaction> m_ItemTransactions;
		/// <summary>
		/// The lists are ObservableCollections whose changes trigger a saveable-state recompute.
		/// </summary>
		private readonly Dictionary<IDataItem, IList<FrameValidationError>> m_ItemValidationErrors;

		/// <summary>
		/// Set only while ValidationRequested handlers run; guards against recursion and defers
		/// recomputes.
		/// </summary>
		private bool m_InValidating;
		private bool m_ValidationChangePending;

		/// <summary>
		/// While true, the two delayed dictionaries collect list changes. They are null while the
		/// flag is false.
		/// </summary>
		private bool m_ModifiedDataItemListChangedEventSuspended;
		private Dictionary<IDataItem, int> m_DelayedRemovedItems;
		private Dictionary<IDataItem, int> m_DelayedAddedItems;
		/// <summary>
		/// Set when a lock change arrives during suspension and cleared by every saveable-state
		/// update.
		/// </summary>
		private bool m_UpdateSaveableStateNeeded;
		/// <summary>
		/// Set by RemoveIdleInjectionsRawData and cleared only after a fully successful commit.
		/// </summary>
		private bool m_HasIdleInjectionWithRemovedRawData;

		/// <summary>
		/// Starts as Empty and is replaced in the constructor by the first computed state.
		/// </summary>
		private SaveableState m_SaveableState = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.SaveableState.Empty;
		#endregion
	}
}
