using System;

using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;
using Mivotor.Chromeleon.Data.Properties;
using System.Globalization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a data item in the Chromeleon Data Source which can be locked preventing modification.
    /// </summary>
    public abstract class LockableItem<TData> : ParentItem<TData>, ILockableItem
        where TData : LockableItemData
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LockableItem&lt;TData&gt;"/> class with a speciefied name.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <remarks>
        /// Creation of an <see cref="IDataItem"/> requires creation of a <see cref="DataItemData"/> object. The data object
        /// is created using I/O operations and the creation of a data item therefore is <b>not</b> guaranteed to work.
        /// Especially accessing methods and properties of an item which require access to its data are likely to fail with
        /// I/O related exceptions.
        /// </remarks>
        protected LockableItem(string name) : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LockableItem&lt;TData&gt;"/> class as a copy of a speciefied item with a different name.
        /// </summary>
        /// <param name="item">The item to copy.</param>
        /// <param name="name">The name of the item.</param>
        protected LockableItem(ILockableItem item, string name) : base(item, name)
        {
        }
#pragma warning disable 1591
        internal LockableItem(ILockableItem item, Guid id, string name, IDataItemVersionInfo versionInfo)
            : base(item, id, name, versionInfo)
        {
        }
#pragma warning restore 1591

#pragma warning disable 1591
        internal LockableItem(ILockableItem item, long versionTransactionNumber)
            : base(item, versionTransactionNumber)
        {
        }
#pragma warning restore 1591

#pragma warning disable 1591
        internal LockableItem (ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base (cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }
#pragma warning restore 1591

        #endregion // Constructors

        #region implementation

        #region Access control

        /// <inheritdoc/>s
        [GlobalizedProperty(DisplayNameId = "Locked_DisplayName", DescriptionId = "Locked_Description")]
        public virtual bool Locked
        {
            set
            {
                // The parent check applies only to a real unlock, from locked to unlocked; locking
                // or setting the same value is never refused.
                if (this.Data.Locked && !value)
                {
                    // Unlock is only allowed if we first checked if our parent is locked.
					IFolder parent = this.Parent as IFolder;

					// Only a folder parent can block an unlock; a parent of another type is
					// ignored here.
					if ((null != parent) && parent.Locked)
					{
                        throw new InvalidOperationException(Mivotor.Chromeleon.Data.Common.ErrorMessages.CannotUnlockParentIsLocked);
                    }
                }

                // The change is marked before the value is written, so the audit trail sees the
                // Locked category for this update.
                this.SetChanged(ItemPropertyCategories.Locked);
                this.Data.Locked = value;

                this.OnPropertyChanged("Locked");
            }
            get
            {
                // The getter returns the effective lock, which includes the parent's lock through
                // GetLocked, while the setter writes only this item's own flag.
                return base.Locked;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item itself is locked.
        /// </summary>
        /// <value>
        /// <b>true</b> if this instance is locked, otherwise <b>false</b>.
        /// </value>
        public bool SelfLocked
        {
            get
            {
                // Once loaded, full data wins; otherwise the lighter pre-fetched data answers,
                // avoiding a full load just to read the flag.
                EnsureDataOrPreFetchedDataLoaded();

                return DataLoaded ? this.Data.Locked : this.PreFetchedData.Locked;
            }
        }
        #endregion // Access control

        #region Overrides

        [ForwardNestedChangedEvents(false)]
        public override ILockableItem TopLockingItem
        {
            get
            {
                if (this.Locked)
                {
                    // The highest locked ancestor is returned, falling back to this item when no
                    // parent is locked. Example: a locked item in a locked folder under an
                    // unlocked root returns the folder.
                    return this.Parent != null ? this.Parent.TopLockingItem ?? this : this;
                }

                return null;
            }
        }

        #endregion // Overrides

        #region status management

        /// <inheritdoc />.
        public ItemPropertyCategories ChangedPropertiesCategories => ItemStatus.ChangedPropertiesCategories;

		#endregion // status management

		#region Required virtual/abstract implementations

		/// <inheritdoc/>
		protected override bool GetLocked()
        {
            bool parentLocked = false;

            ILockableItem parent = this.Parent as ILockableItem;

            if (null != parent)
            {
                parentLocked = parent.Locked;
            }

            // The lock is inherited: any locked ancestor makes this item locked, because the
            // parent's Locked repeats this check up the chain.
            return (parentLocked || this.SelfLocked);
        }

        internal override void CommitStatus()
        {
            base.CommitStatus();

            // The saved state is only updated when data is already loaded, so committing never
            // forces a data load.
            if (this.DataLoadedNoRenew)
            {
                this.Data.SavedLockedState = this.Data.Locked;
            }
        }

        internal override void RollbackStatus()
        {
            base.RollbackStatus();

            if (this.DataLoadedNoRenew)
            {
                // Rollback restores the last committed flag, undoing unsaved lock changes.
                this.Data.Locked = this.Data.SavedLockedState;
            }
        }

        /// <inheritdoc/>s
        protected override string GetUpdateAuditTrailEntryDescription(ItemPropertyCategories categories)
        {
            // Locked is removed before calling the base so the base description does not describe
            // the lock change; it is described below.
            ItemPropertyCategories trimmedCategories = categories & ~ItemPropertyCategories.Locked;

            string result = base.GetUpdateAuditTrailEntryDescription(trimmedCategories);

 			string lockingMessage = null;
   			if ((ItemPropertyCategories.Locked & categories) != 0)
			{
				// Comparison is against the last committed state. Example: saved false, now self
				// locked gives "locked"; a lock set and cleared again before saving gives no
				// message.
				if (this.SelfLocked && !this.Data.SavedLockedState)
				{
					lockingMessage = Resources.ItemLocked;
				}
				else if (!this.SelfLocked && this.Data.SavedLockedState)
				{
					lockingMessage = Resources.ItemUnlocked;
				}
			}

			if (!string.IsNullOrEmpty(lockingMessage))
			{
				if (!string.IsNullOrEmpty(result))
				{
					// The lock note is appended after the other changes, using the same localized
					// concatenation as the security note.
					result = string.Format(CultureInfo.CurrentCulture, Resources.DataAuditTrailMessageConcat, result, lockingMessage);
				}
				else
				{
					result = lockingMessage;
				}
			}

			return result;
		}
		#endregion // Required virtual/abstract implementations
	
		#endregion // implementation
	}
}
