using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Represents a collection of <see cref="IDataItem">items</see> in the Chromeleon Data Server.
	/// </summary>
	/// <remarks>
	/// Folders are used to group items in the Chromeleon Data Server.
	/// </remarks>
	[CmDataContract]
    public abstract class Folder<TData> : SecurableItem<TData>, IFolder where TData : FolderData
    {
        #region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Folder&lt;TData&gt;"/> class with the specified name.
		/// </summary>
		/// <param name="name">The name of this item.</param>
        protected Folder(string name) : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Folder&lt;TData&gt;"/> class as a copy of a speciefied folder with a different name.
        /// </summary>
        /// <param name="folder">The folder to copy.</param>
        /// <param name="name">The name of this item.</param>
        protected Folder(IFolder folder, string name) : base(folder, name)
        {
        }

#pragma warning disable 1591
        internal Folder(IFolder folder, Guid id, string name, IDataItemVersionInfo versionInfo)
            : base(folder, id, name, versionInfo)
        {
        }
#pragma warning restore 1591

#pragma warning disable 1591
        internal Folder(IFolder folder, long versionTransactionNumber) : base(folder, versionTransactionNumber)
        {
        }
#pragma warning restore 1591

#pragma warning disable 1591
        internal Folder (ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base (cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }
#pragma warning restore 1591

        #endregion // Constructors

        #region implementation

        /// <inheritdoc/>s
        public override bool TypeHasUrlLimit
        {
            // Folders always report a URL limit, whatever the base class would return.
            get { return true; }
        }

		/// <inheritdoc/>s
		public override bool HasVersioningAncestor
		{
			// A folder never has a versioning ancestor, and the internal flag below is false for
			// the same reason.
			get { return false; }
		}

		/// <inheritdoc/>s
		internal override bool HadVersioningAncestor
		{
			get { return false; }
		}

		/// <inheritdoc/>s
        protected override bool ForwardChildItemChangedEvents
        {
            get { return false; }
		}
		/// <inheritdoc/>s
		protected override IEnumerable<IDataItem> GetFoldersAndLoadedChildrenRecursively()
		{
			// Reloading first means the child list enumerated below reflects the stored state
			// rather than a stale copy.
			Reload(ItemReloadOptions.None);

			foreach (IDataItem child in this.Children)
			{
				IParentItemInternal childParent = child as IParentItemInternal;

				if (childParent != null)
				{
					// Descendants of a child folder are yielded before the child itself, so the
					// sequence is post-order: deepest items come first and this folder's direct
					// children come after their own contents.
					foreach (IDataItem childLoadedChild in childParent.GetFoldersAndLoadedChildrenRecursively())
					{
						yield return childLoadedChild;
					}
				}

				// Children that are not parent items are yielded as they are, with no recursion.
				yield return child;
			}
		}

		/// <inheritdoc/>s
		internal override ISequence OldSequence
		{
			// Folders have no previous sequence, so this is always null.
			get { return null; }
        }

		/// <inheritdoc/>s
		protected override void CheckDelete(bool recursive)
		{
			// The reload refreshes the lock state before it is tested, so a lock set elsewhere
			// since the last load is honoured.
			Reload(ItemReloadOptions.None);
            // Access is checked before the lock, so a caller without access gets the access
            // failure even when the folder is also locked.
            AccessCheck.CheckAccess(this);

			// Locked includes locks inherited from a parent, so a folder inside a locked folder
			// cannot be deleted either; the recursive flag does not change this check.
			if (Locked)
			{
				throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Common.ErrorMessages.ItemIsLocked, this));
			}
		}

		/// <inheritdoc/>s
		internal override bool ChildrenVersionListBulkLoad
		{
			get
			{
				// Whether child versions are bulk loaded is decided by the item cache for this
				// folder, not stored on the folder.
				return ItemCache.IsBulkLoadingParent(this);
			}
		}

		#endregion // implementation

		#region IFolder Members

		/// <inheritdoc/>s
		public IFolderList Folders
        {
            // Each typed list below is a filtered view of the same child collection, so an item
            // appears in at most the list matching its type.
            get { return Children.Folders; }
        }

		/// <inheritdoc/>s
		public ISequenceList Sequences
        {
            get { return Children.Sequences; }
        }

		/// <inheritdoc/>s
		public IInjectionQueryDataItemList InjectionQueryDataItems
        {
            get { return Children.InjectionQueryDataItems; }
        }

		/// <inheritdoc/>s
		public IProcessingMethodList ProcessingMethods
        {
            get { return Children.ProcessingMethods; }
        }

		/// <inheritdoc/>s
		public IInstrumentMethodList InstrumentMethods
        {
            get { return Children.InstrumentMethods; }
        }

		/// <inheritdoc/>s
		public IReportDefinitionList ReportDefinitions
        {
            get { return Children.ReportDefinitions; }
        }

		/// <inheritdoc/>s
		public IDataPresentationLayoutList DataPresentationLayouts
        {
            get { return Children.DataPresentationLayouts; }
        }

		/// <inheritdoc/>s
		public ISpectraLibraryList SpectraLibraries
        {
            get { return Children.SpectraLibraries; }
        }

        /// <inheritdoc/>s
        public IAuditTrailList InstrumentAuditTrails
        {
            get
            {
                return Children.AuditTrails;
            }
        }

        /// <inheritdoc/>s
        public IAssociatedFileList AssociatedFiles
        {
            get
            {
                return Children.AssociatedFiles;
            }
        }

		/// <inheritdoc/>s
		public IElectronicReportList ElectronicReports
		{
			get
			{
				return Children.ElectronicReports;
			}
		}

		#endregion // IFolder Members
	}
}
