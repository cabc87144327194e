using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Transactions;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Data
{
	// Make sure that ONLY ESSENTIALS are included here, as this interface is
	// using queries to fill the vast majority of our GUI lists
	// * By design NO link to the ParentItem here, as for MultiVault our ParentItem might be the MultivaultParent which we cannot link from here
	// * Avoid fancy stuff like links to private data!
	// * Avoid implementing logic here (unless particularly beneficial) as it generates a huge overhead applying to our GUI lists and duplicates GUI logic
	public interface IDataItem: INotifyPropertyChanged
	{
		#region Identification

		/// <summary>
		/// Gets the identity of this instance.
		/// Two objects are considered to be identical, if they are displayed in the program GUI as
		/// a single object and have the same identifier. Two objects with the same name, but different
		/// identifier are considered to be not identical, but to be different objects.
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// If the existing shortcut item is a copy of some other data item, this property contains the id of
		/// the original data item. Otherwise this property is Guid.Empty.
		/// </summary>
		Guid CopiedId { get; }
		#endregion Identification

		#region Name

		/// <summary>
		/// Gets or sets the name of this shortcut item
		/// </summary>
		String Name { get; set;	}

		/// <summary>
		/// Gets the file name extension (if any) used for this data item
		/// </summary>
		[Browsable(false)]
		String Extension { get; }

		/// <summary>
		/// Gets the URL that uniquely identifies this data item.
		/// </summary>
		Uri Url { get; }

        /// <summary>
        /// Checks if item type has limit in URL and not generates URL. Shortcut.Url length is limited to 256, use this method to skip it in advance.<see cref="IShortcut.Url"/>
        /// </summary>
        bool TypeHasUrlLimit { get; }

		#endregion Name

		#region Hierarchy

		/// <summary>
		/// Gets the parent of this item.
		/// </summary>
		IParentItem Parent { get; set; }

		/// <summary>
		/// Gets the sequence in which this data item was injected and that contains it.
		/// If this data item is not a child of a sequence, this property returns null.
		/// </summary>
		ISequence Sequence { get; }

		/// <summary>
		/// Gets the item list in which this data item is contained in.
		/// If this data item is contained directly in a folder, then this property returns the same as the Folder property.
		/// If this data item is contained in a sequence or an injection, this property will return the item list in
		/// which injections or sequences are contained respectively.
		/// If this item is the top level item of the hierarchy, this property returns null.
		/// </summary>
		IItemList ContainingList { get; }

		/// <summary>
		/// Gets the data source that contains this data item.
		/// For data sources themselves the same property of the parent will be returned, or this
		/// data item itself in case it does not have a parent.
		/// If there is no contained in any hierarchy, null is returned.
		/// </summary>
		IDataSource DataSource { get; }

		/// <summary>
		/// Gets the data source host that contains this data item.
		/// For data sources and data source hosts themselves the same property of the parent will be returned, or this
		/// data item itself in case it does not have a parent.
		/// If there is no contained in any hierarchy, null is returned.
		/// </summary>
		IDataSourceHost Host { get; }
		#endregion Hierarchy

		#region Inquiry
		/// <summary>
		/// Marks the item as deleted; Deleted then returns true.
		/// </summary>
		void Delete();

		/// <summary>
		/// State of the item within the current changes.
		/// </summary>
		bool Inserted { get; }

		bool Copied { get; }

		bool Deleted { get; }

		/// <summary>
		/// True when a lock applies to this item; TopLockingItem is the highest item holding it.
		/// </summary>
		bool Locked { get; }

		ILockableItem TopLockingItem { get; }

		/// <summary>
		/// Version number and the transaction that created the version.
		/// </summary>
		int VersionNumber { get; }

		long VersionTransactionNumber { get; }

		/// <summary>
		/// False for an older version that was read back.
		/// </summary>
		bool IsCurrentVersion { get; }

		/// <summary>
		/// True when items of this type keep versions at all; VersioningEnabled of the data source
		/// decides whether versions are made.
		/// </summary>
		bool IsTypeVersioned { get; }

		/// <summary>
		/// Get all version info available for this version of this data item.
		/// The list includes all known versions based on changes that have been made globally, plus the default versions
		/// that exist if the data vault currently uses versioning.
		/// </summary>
		ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList { get; }

		/// <summary>
		/// Get an instance for the given version number. For the automatic versions
		/// created by default, a new version will be created and returned.
		/// </summary>
		/// <param name="versionNumber">Number of the version for which the instance is required</param>
		/// <returns>The requested instance</returns>
		IDataItem GetVersion(int versionNumber);

		/// <summary>
		/// Gets the most recent version of this data item duplicating this version if the automatic versions are disabled,
		/// or this one if this version is already the most recent version.
		/// </summary>
		/// <returns>The most recent version of this item.</returns>
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This is an expensive operation, and the user should be aware of it.")]
		IDataItem GetCurrentVersion();

		/// <summary>
		/// If this is a copied version of a data item, this method  changes the parent of the source data item
		/// to match the current version and returns that one as a return value.
		/// If this is an original version, this method returns the current version.
		/// </summary>
		/// <returns>The current version of this data item</returns>
		IDataItem MakeCurrentVersion();
		/// <summary>
		/// The predicate chooses, per child pair, which children go with the item.
		/// </summary>
		IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild);

		/// <summary>
		/// Revert to the version specified by the version number.
		/// </summary>
		/// <param name="versionNumber">The version to be reverted to</param>		
		void Revert(int versionNumber);
		/// <summary>
		/// Revert that uses the predicate to choose which children are reverted.
		/// </summary>
		void Revert(int versionNumber, PairPredicate<IDataItem> revertChild);	

		/// <summary>
		/// Gets a value indicating whether this data item has an versioning ancestor.
		/// A data item has a versioning ancestor if it is a copied data item (copy = version)
		/// or one of its parents is a copied data item.
		/// </summary>
		bool HasVersioningAncestor { get; }

		/// <summary>
		/// Gets the transaction log entry of this data item's creation
		/// </summary>
		ITransactionLogEntry CreationLogEntry { get; }

		/// <summary>
		/// Gets the transaction log entiry of the transaction in which the item data was last physically changed
		/// </summary>
		ITransactionLogEntry LastUpdateLogEntry { get; }

		/// <summary>
		/// Gets the transaction log entry of this data item's version's creation (where changing a property in a subitem causes a new version)
		/// </summary>
		ITransactionLogEntry VersionCreationLogEntry { get; }

		/// <summary>
		/// Gets the transaction log entry of the creation of this data item's version's successor.
		/// </summary>
		ITransactionLogEntry VersionInvalidationLogEntry { get; }

		/// <summary>
		/// Gets the audit trail of this data item. The method only returns the audit trail of the item itself,
		/// not the audit trail of the item's children.
		/// </summary>
		ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail { get; }

		/// <summary>
		/// Adds an entry to the respective data item's audit trail
		/// </summary>
		/// <param name="operation">The operation the entry refers to</param>
		/// <param name="description">The description of the operation</param>
		/// <exception cref="DataVaultException">Thrown if the operation fails. This e.g. happens if the multi user vault is not yet up and running.</exception>
		void AddAuditTrailEntry(ItemOperation operation, string description);

		/// <summary>
		/// Gets the audit trail of this data item.
		/// </summary>
		IEnumerable<ICm6HistoryEntry> Cm6History { get; }

		/// <summary>
		/// Gets into the instance of this data item this data item redirects to
		/// </summary>
		IRedirectInfo RedirectInfo { get; }
		#endregion

		#region Copy
		/// <summary>
		/// Copies the item under a parent. Overloads add a new name, a predicate choosing children,
		/// options and a progress callback.
		/// </summary>
		IDataItem CopyTo(IParentItem parent);
		IDataItem CopyTo(IParentItem parent, CopyOptions options);
		IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback);
		IDataItem CopyTo(IParentItem parent, string name);
		IDataItem CopyTo(IParentItem parent, string name, CopyOptions options);
		IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback);
		IDataItem CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild);
		IDataItem CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild, CopyOptions options);
		IDataItem CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback);
		IDataItem CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild);
		IDataItem CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild, CopyOptions options);
		IDataItem CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback);
		#endregion Copy

		/// <summary>
		/// Copies all data of the other item into this item and removes the other item.
		/// </summary>
		/// <param name="item">The item to take the data from.</param>
		void UpdateFrom(IDataItem item);

		#region Parent Child Relation
		/// <summary>
		/// Gets a collection of all possible parent types of this data item type.
		/// </summary>
		[Browsable(false)]
		IEnumerable<Type> ParentTypes { get; }

		/// <summary>
		/// Retrieves a collection of all possible parent child relations for a given child type
		/// </summary>
		/// <param name="childType">Type of the child</param>
		/// <returns>A collection of all possible parent child relations</returns>
		[Browsable(false)]
		IEnumerable<ParentChildRelationType> GetChildRelations(Type childType);

		/// <summary>
		/// Gets the relation to the parent item
		/// </summary>
		[Browsable(false)]
		ParentChildRelationType ParentRelation { get; }
		#endregion Parent Child Relation

		/// <summary>
		/// Reloads the item data from the database. This will fail if there are unsaved changes.
		/// </summary>
		/// <returns>true if the item was fully reloaded, false if there were unsaved changes and the reload could not be performed.</returns>
		bool Reload();

		/// <summary>
		/// Reloads the item data from the database (asynchronously). This will fail if there are unsaved changes.
		/// </summary>
		/// <returns>true if the item was fully reloaded, false if there were unsaved changes and the reload could not be performed.</returns>
		bool Reload(ItemReloadOptions options);

		/// <summary>
		/// Checks wether the data item has been changed externally. This method will result in an database access because the data of the item must be validated.
		/// This method will not check the non-persistent states of this item.
		/// </summary>
		bool HasChangedExternally();

		#region Transaction related members

		/// <summary>
		/// Returns the active local transaction which keeps track of changes to this item and flags this item as externally changed when it is committed or rolled back.
		/// </summary>
		[Browsable(false)]
		Transaction Transaction { get; }

		#endregion

		#region Events

		/// <summary>
		/// Raised while committing, after committing, on rollback and around disposal of the data.
		/// </summary>
		event System.EventHandler<DataItemCommittingEventArgs> Committing;
		event System.EventHandler<DataItemCommittedEventArgs> Committed;
		event System.EventHandler<DataItemRolledBackEventArgs> RolledBack;
		event System.EventHandler<DisposeEventArgs> DataDisposing;
		event System.EventHandler<DisposeEventArgs> DataDisposed;

		#endregion Events

		/// <summary>
		/// Minimum version of this item type that can be opened by this software version.
		/// An exception is to be thrown if an attempt is made to open an item with a version number lower than this.
		/// </summary>
		System.Version MinimumTypeVersion { get; }
		
		/// <summary>
		/// Current version of this item type, i.e. "highest" version of this item type supported by this softwre version.
		/// An exception is to be thrown if an attempt is made to open an item with a version higher than this.
		/// </summary>
		System.Version CurrentTypeVersion { get; }

		/// <summary>
		/// The current lock status of this item, obtained through a search on the database.
		/// </summary>
		ILockStatus LockStatus { get; }

		/// <summary>
		/// Indicates whether this item is is locked in this instance's transaction.
		/// </summary>
		ITransactionLockStatus TransactionLockStatus { get; }

		/// <summary>
		/// When any change is made by marshalling the item, it results in invalidating and duplicating the entire item,
		/// even if no changes were made. Calling this method <i>before</i> any changes are made <i>after</i> marshalling
		/// the item restores its normal behaviour.
		/// This API is intended for third-party system administrators. Use with caution.
		/// </summary>
		void ForceChanged();

		/// <summary>
		/// Returns the raw data statistic that is stored as raw data in the data item.
		/// It is a good praxis to read them via this interface to prevent errors 
		/// because the internal data format may be changed by different data vaults.
		/// </summary>
		/// <returns>Returns the raw data statistic information</returns>
		IRawDataStatistic GetRawDataStatistic();
	}
}
