using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;

using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;

using Mivotor.Chromeleon.Data.Properties;
using System.Globalization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a data item in the Chromeleon Data Source which can be secured by using access control entries.
    /// </summary>
    public abstract class SecurableItem<TData> : LockableItem<TData>, ISecurableItem where TData : LockableItemData
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurableItem&lt;TData&gt;"/> class with a speciefied name.
        /// </summary>
        /// <param name="name">The name of the item.</param>
        /// <remarks>
        /// Creation of an <see cref="IDataItem"/> requires creation of a <see cref="DataItemData"/> object. The data object
        /// is created using I/O operations and the creation of a data item therefore is <b>not</b> guaranteed to work.
        /// Especially accessing methods and properties of an item which require access to its data are likely to fail with
        /// I/O related exceptions.
        /// This constructor initializes the access control list with an empty list.
        /// </remarks>
        protected SecurableItem(string name) : base(name)
        {
            // A new item starts with an empty list that is already hooked, so the first edit is
            // tracked as an access control change.
            this.m_AccessControlList = new NotifyingList<IAccessControlEntry>();
            HookUpAccessControlChanged();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurableItem&lt;TData&gt;"/> class as a copy of a speciefied item with a different name.
        /// </summary>
        /// <param name="item">The item to copy.</param>
        /// <param name="name">The name of the item.</param>
        protected SecurableItem(ISecurableItem item, string name) : base(item, name)
        {
            // The copy gets its own list filled from the source's entries, so later edits to
            // either list do not affect the other's list object.
            this.m_AccessControlList = new NotifyingList<IAccessControlEntry>(item.AccessControlList);
            HookUpAccessControlChanged();
        }

        #region internal constructors

#pragma warning disable 1591
        internal SecurableItem(ISecurableItem item, Guid id, string name, IDataItemVersionInfo versionInfo)
            : base(item, id, name, versionInfo)
        {
            this.m_AccessControlList = new NotifyingList<IAccessControlEntry>(item.AccessControlList);
            HookUpAccessControlChanged();
        }
#pragma warning restore 1591

#pragma warning disable 1591
        internal SecurableItem(ISecurableItem item, long versionTransactionNumber) : base(item, versionTransactionNumber)
        {
            this.m_AccessControlList = new NotifyingList<IAccessControlEntry>(item.AccessControlList);
            HookUpAccessControlChanged();
        }
#pragma warning restore 1591

#pragma warning disable 1591
        /// <summary>
        /// This constructor leaves the list null; it is loaded lazily on first access through
        /// AccessControlList.
        /// </summary>
        internal SecurableItem (ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base (cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }
#pragma warning restore 1591

        #endregion //  internal constructors

        #endregion // Constructors

        #region implementation

        #region Access control

        private INotifyingList<IAccessControlEntry> m_AccessControlList;

        /// <inheritdoc/>s
        [ForwardNestedChangedEvents(false)]
        public IList<IAccessControlEntry> AccessControlList
        {
            // The outdated check runs before the null test because the list decides read access; a
            // stale item may have its cached list dropped and reloaded.
            get
            {
                // Security: access control list has to be reloaded since it defines read access to the item!
                this.CheckIfOutdated();

                if (null == this.m_AccessControlList)
                {
                    // Null means not loaded or paged out, not empty; an empty list is a loaded
                    // list.
                    this.LoadAccessControl();
                }

                return this.m_AccessControlList;
            }
        }

        /// <summary>
        /// Loads the item's access control list.
        /// </summary>
        protected virtual void LoadAccessControl()
        {
            try
            {
                IDataSourceAdapter dsAdapter = this.ConnectionAdapter as IDataSourceAdapter;

                // The cast result is used unchecked, so a connection adapter that is not an
                // IDataSourceAdapter fails here, and the catch below resets the list.
                this.m_AccessControlList = new NotifyingList<IAccessControlEntry>(dsAdapter.LoadAccessControl(this));

                // The snapshot is taken before hooking events so the freshly loaded state counts
                // as the baseline and not as a change.
                this.KeepOriginalAccessControlList();

                this.HookUpAccessControlChanged();
            }
            catch
            {
                // Resetting to null leaves the item unloaded, so the next access retries the load
                // instead of using a half-built list.
                this.m_AccessControlList = null;
                throw;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the access control list is loaded.
        /// </summary>
        /// <value>
        /// <b>true</b> if the access control list is loaded, otherwise <b>false</b>.
        /// </value>
        protected bool AccessControlLoaded
        {
            get
            {
                return (null != this.m_AccessControlList);
            }
        }


        #endregion // Access control

        #region Overrides

        internal override void DisposeData()
        {
            // Handlers are only unhooked when a list exists; unhooking on a null list would throw.
            if (AccessControlLoaded)
            {
                UnhookAccessControlChanged();
                // Clearing the list here lets the next access reload it from the data source.
                this.m_AccessControlList = null;
            }

            base.DisposeData();
        }

        #endregion // Overrides

        #region Status management

        internal override void CommitStatus()
        {
            base.CommitStatus();

            // it is possible that the acl has been paged out
            // if it has not been paged out assume we need to find the difference when serializing
            if (this.AccessControlLoaded)
            {
                // After a commit the current list becomes the new baseline for finding differences
                // at serialization; a paged-out list is skipped and gets a baseline on its next
                // load.
                KeepOriginalAccessControlList();
            }
        }

        #endregion // Status management

        #region Referential integrity checks

        internal override IEnumerable<IIdentity> GetAdditionalReferencedIdentities()
        {
            // first call the base implementation
            foreach (IIdentity identity in base.GetAdditionalReferencedIdentities())
            {
                yield return identity;
            }

            // data items reference users and user groups in the access control list
            if (null != this.AccessControlList)
            {
                foreach (IAccessControlEntry acl in this.AccessControlList)
                {
                    yield return acl.Identity;
                }
            }
        }

        internal override IEnumerable<IRole> GetReferencedRoles()
        {
            // Unlike the identity scan above, this has no null test and relies on the getter
            // loading the list.
            foreach (IAccessControlEntry acl in this.AccessControlList)
            {
                yield return acl.Role;
            }
        }

        #endregion // Referential integrity checks

        #region configuration transport

        internal override void AssureAllUnversionedDataLoaded()
        {
            // Load securable item specific data
#pragma warning disable 168, 219
			dynamic accessControlList = AccessControlList;
#pragma warning restore 168, 219
			// Let the LockableItem do its promises
			base.AssureAllUnversionedDataLoaded();
		}

		#endregion // configuration transport

		#region internals

		/// <inheritdoc/>s
		protected override string GetUpdateAuditTrailEntryDescription(ItemPropertyCategories categories)
		{
			string result = base.GetUpdateAuditTrailEntryDescription(categories);

			string securityMessage = null;
			// The security note is appended after the base description, so access control changes
			// come last in the audit text.
			if (this.AccessControlChanged)
			{
				securityMessage = Resources.AccessControlChanged;
			}

			if (!string.IsNullOrEmpty(securityMessage))
			{
				if (!string.IsNullOrEmpty(result))
				{
					// Both parts are joined with the localized concatenation format; if the base
					// gives nothing, the security note stands alone.
					result = string.Format(CultureInfo.CurrentCulture, Resources.DataAuditTrailMessageConcat, result, securityMessage);
				}
				else
				{
					result = securityMessage;
				}
			}
			return result;
		}

		#region ACL Changed synchronization

		void HookUpAccessControlChanged()
        {
            // ListCleared is hooked as well as ListChanged, so clearing the list also marks access
            // control as changed.
            this.m_AccessControlList.ListChanged += AccessControlListChanged;
            this.m_AccessControlList.ListCleared += AccessControlListChanged;
        }

        /// <summary>
        /// This must remove exactly the handlers added by HookUpAccessControlChanged, or the old
        /// list keeps the item alive and raises events after disposal.
        /// </summary>
        void UnhookAccessControlChanged()
        {
            this.m_AccessControlList.ListChanged -= AccessControlListChanged;
            this.m_AccessControlList.ListCleared -= AccessControlListChanged;
        }


        #endregion // ACL Changed synchronization

        void KeepOriginalAccessControlList()
        {
            // The original is kept as a formatted export, not as a copy of the entries, so later
            // comparisons use the exported form.
            this.OriginalAccessControlList = FormattedExportUtils.GetFormattedAclExport(this);
        }

        internal IBaseNode OriginalAccessControlList { get; set; }

        #endregion // internals
        #endregion // implementation
    }
}
