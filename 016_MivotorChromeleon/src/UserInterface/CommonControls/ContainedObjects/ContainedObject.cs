/*
 * Wraps one data item so that list views, grids and property views can show it as a row of
 * bindable columns: name, type, dates, users, instrument, data source, version and recycle-bin
 * details. Most getters read through ContainedObjectsHelper only when ExtendedMode is on and the
 * item's data is accessible, and they turn any exception into an empty string or null. Initialize
 * subscribes to the item's PropertyChanged and forwards each named, non-nested change as this
 * object's own event through a PropertyChangeManager; Dispose unsubscribes. The Name and Locked
 * setters write inside a transaction scope with an authorization prompt, detaching the forwarding
 * handler while they write. Recycle-bin membership and recycle data are looked up lazily and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using Mivotor.Common.Globalization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	/// <summary>
	/// Provides a central description for IContainedObject
	/// </summary>
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties.Resources")]
	public class ContainedObject : IContainedObject, INotifyPropertyChanged, IDisposable
	{
		#region Constants
		/// <summary>
		/// These ids equal the property names below; the Name and Locked setters pass theirs to
		/// RaisePropertyChanged, so listeners see the same names that data binding uses.
		/// </summary>
		public const string NamePropertyId = "Name";
		public const string TypePropertyId = "Type";
		public const string CommentPropertyId = "Comment";
		public const string CreatedByPropertyId = "CreatedBy";
		public const string DataSourcePropertyId = "DataSource";
		public const string DateModifiedPropertyId = "DateModified";
		public const string DateCreatedPropertyId = "DateCreated";
		public const string InstrumentPropertyId = "Instrument";
		public const string ModifiedByPropertyId = "ModifiedBy";
		public const string LockedPropertyId = "Locked";
		public const string ListPositionPropertyId = "ListPosition";
		public const string OriginalUrlPropertyId = "OriginalUrl";
		public const string DateDeletedPropertyId = "DateDeleted";
		public const string DeletedByPropertyId = "DeletedBy";
		public const string VersionPropertyId = "Version";

		/// <summary>
		/// These values feed the PropertyOrder attributes, so the displayed order is Name, Type,
		/// DateModified, DateDeleted, DeletedBy, OriginalUrl, Comment, ModifiedBy, DateCreated,
		/// CreatedBy, Instrument, DataSource, Version.
		/// </summary>
		private const int s_NameOrder = 0;
		private const int s_TypeOrder = 1;
		private const int s_DateModifiedOrder = 2;
		private const int s_DateDeletedOrder = 3;
		private const int s_DeletedByOrder = 4;
		private const int s_OriginalUrlOrder = 5;
		private const int s_CommentOrder = 6;
		private const int s_ModifiedByOrder = 7;
		private const int s_DateCreatedOrder = 8;
		private const int s_CreatedByOrder = 9;
		private const int s_InstrumentOrder = 10;
		private const int s_DataSourceOrder = 11;
		private const int s_VersionOrder = 12;
		#endregion

		#region Fields
		/// <summary>
		/// Set only by Initialize and cleared by Dispose; every member that reads DataItem sees
		/// null before Initialize and after Dispose.
		/// </summary>
		private IDataItem m_DataItem;
		/// <summary>
		/// Caches the cast done in the LibrarySpectrum getter; it stays null for items of any other
		/// type.
		/// </summary>
		private ILibrarySpectrum m_LibrarySpectrum;
		private ContainedObjectType m_Type;
		private string m_DeletedBy;
		private DateTime m_DateDeleted;
		private Uri m_OriginalUri;
		/// <summary>
		/// Guards GetRecycleData so that RecycleBin is queried at most once; m_DeletedBy,
		/// m_DateDeleted and m_OriginalUri are filled together by that one call.
		/// </summary>
		private bool m_GotRecycleData;
		/// <summary>
		/// Nullable so that "not checked yet" can be told apart from "checked, not in the bin".
		/// </summary>
		private bool? m_InRecycleBin;
		#endregion

		/// <summary>
		/// To allow the derived classes to influence how the independent data gets retrieved (e.g. in the
		/// case of the <see cref="ContainedObject"/> to adjust to how extended mode functionality is configured).
		/// </summary>
		internal Func<bool> ExtendedModeProvider { get; set; }

		/// <summary>
		/// With no provider set, extended mode counts as on, so a plain ContainedObject fills every
		/// extended column; a provider returning false makes those getters return empty, null or
		/// default values.
		/// </summary>
		private bool ExtendedMode => ExtendedModeProvider == null || ExtendedModeProvider();

		#region Public Properties
		/// <summary>
		/// Gets if the item can be renamed.
		/// </summary>
		[Browsable(false)]
		public virtual bool CanRename => ContainedObjectsHelper.CanRename(DataItem);

		/// <summary>
		/// Gets if the item can be moved/renamed.
		/// </summary>
		[Browsable(false)]
        public virtual bool CanMove
		{
			get
			{
				// The checks are ordered so that later ones can dereference DataSource and Parent
				// safely; && stops at the first one that fails, so no later check runs after it.
				bool canMove = DataItem != null && DataItem.DataSource != null && DataItem.DataSource.Type == DataSourceType.Chromeleon7Database &&
				               DataItem.Parent != null && !DataItem.Parent.IsTypeVersioned && DataVaultStatusManagerHelper.IsAccessible(DataItem.DataSource) &&
				               ContainedObjectsHelper.CanAccessData(DataItem) && !DataItem.Deleted && !DataItem.Locked;
				// A sequence that has been signed cannot be moved, even when all other conditions
				// hold.
				if (canMove && DataItem is ISequence)
				{
					canMove = !DataItem.IsSigned();
				}
				// In user mode, an empty privilege id means no privilege is needed to move;
				// otherwise the current user must hold that privilege.
				if (canMove && LogonData.IsUserModeEnabled)
				{
					string privilege = AccessCheck.GetPrivilegeId(DataItem, AccessCheck.PrivilegedOperation.Move);
					canMove = String.IsNullOrEmpty(privilege) || AccessCheck.HasPrivilege(DataItem, privilege);
				}
				return canMove;
			}
		}

		/// <summary>
		/// Gets if the item implements <see cref="Mivotor.Chromeleon.Data.IParentItem"/>.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsParent => DataItem != null && typeof(IParentItem).IsInstanceOfType(DataItem);

		/// <summary>
		/// Gets if the item <see cref="Mivotor.Chromeleon.Data.AccessCheck.Level"/> is read only.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsReadOnly => ContainedObjectsHelper.IsReadOnly(DataItem);

		[Browsable(false)]
		public virtual IList<string> ChannelList => GetInjectionChannelList();

		/// <summary>
		/// Gets or sets if the item is locked.
		/// </summary>
		[Browsable(false)]
		public virtual bool Locked
		{
			// A locked state is reported only in extended mode; with a provider returning false,
			// Locked reads false whatever the item says.
			get { return ExtendedMode && ContainedObjectsHelper.IsLocked(DataItem); }
			set
			{
				// The setter does nothing unless the user has access, the value actually changes
				// and the item implements ILockableItem.
				if (DataItem != null && AccessCheck.HasAccess(DataItem) && value != DataItem.Locked &&
				    DataItem is ILockableItem lockableItem)
				{
					// The privilege checked depends on direction: setting true checks the Lock
					// privilege and setting false checks the Unlock privilege.
					string privilege = value ? AccessCheck.GetPrivilegeId(DataItem, AccessCheck.PrivilegedOperation.Lock) : AccessCheck.GetPrivilegeId(DataItem, AccessCheck.PrivilegedOperation.Unlock);
					bool hasPrivilege = !LogonData.IsUserModeEnabled || ContainedObjectsHelper.HasItemPrivilege(DataItem, privilege);
					if (hasPrivilege)
					{
						// Detaching stops the item's own Locked notification from being forwarded
						// in the middle of the transaction; a single Locked event is raised after
						// the write instead.
						DataItem.PropertyChanged -= OnDataItemPropertyChanged;
						try
						{
							using (var transactionScope = ContainedObjectsHelper.CreateTransactionScope(DataItem))
							{
								lockableItem.Locked = value;
								// When the helper returns no scope, the value is set with no
								// authorization prompt and without calling Complete.
								if (transactionScope != null)
								{
									var result = ContainedObjectsHelper.AuthorizeAndComment(DataItem, privilege);
									if (!result.IsAuthorized)
									{
										// Returning here disposes the scope without Complete, so
										// the ambient System.Transactions transaction is rolled
										// back; the finally still reattaches the handler, but no
										// Locked event is raised.
										return;
									}
									if (!String.IsNullOrEmpty(result.Comment))
									{
										// The comment entered in the authorization prompt is
										// attached to the ambient transaction before it completes.
										TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, result.Comment);
									}
									transactionScope.Complete();
								}
							}
						}
						catch (Exception ex)
						{
							// Errors are shown to the user in a message box and not rethrown, so
							// the caller of the setter never sees the exception.
							ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.ChromeleonMessageBox);
						}
						finally
						{
							// Runs on success, on the early return and on an exception, so
							// forwarding of item changes always resumes.
							DataItem.PropertyChanged += OnDataItemPropertyChanged;
						}						
						if (DataItem != null)
						{
							RaisePropertyChanged(LockedPropertyId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the item name.
		/// </summary>
		[ColumnData(Width = 200, Visible = true)]
		[PropertyOrder(s_NameOrder)]
		[GlobalizedProperty(DisplayNameId = "NameDisplayName")]
		[Bindable(true)]
		public virtual string Name
		{
			get
			{
				string name = string.Empty;
				if (DataItem != null)
				{
					// A library spectrum shows its Title rather than the item name, and the setter
					// writes to Title in the same way.
					name = LibrarySpectrum != null ? LibrarySpectrum.Title : DataItem.Name;
				}
				return name;
			}
			set
			{
				// Null or empty input, a missing item, or an item for which CanRename is false
				// leaves the name unchanged.
				if (!string.IsNullOrEmpty(value) && DataItem != null && CanRename)
				{
					string trimmedName = ContainedObjectsHelper.TrimItemName(value);
					// The rename is dropped if trimming leaves an empty string, if the trimmed
					// name equals the current name under a culture-sensitive comparison, or if the
					// name is not valid for the item's type.
					if (!string.IsNullOrEmpty(trimmedName) &&
						!string.Equals(trimmedName, DataItem.Name, StringComparison.CurrentCulture) &&
						DataItemArgumentTester.IsValidItemName(trimmedName, DataItem.GetType()))
					{
						try
						{
							DataItem.PropertyChanged -= OnDataItemPropertyChanged;
							// The scope is opened on the spectrum when there is one, so the
							// transaction covers the object that is actually written.
							using (var transactionScope = LibrarySpectrum != null ? ContainedObjectsHelper.CreateTransactionScope(LibrarySpectrum) : ContainedObjectsHelper.CreateTransactionScope(DataItem))
							{
								if (LibrarySpectrum != null)
									LibrarySpectrum.Title = trimmedName;
								else
									DataItem.Name = trimmedName;
								var sequence = DataItem as ISequence;
								if (sequence != null)
								{
									// If there is an electronic report with the sequence's name then rename it too
									var electronicReport = ((IEnumerable<IElectronicReport>)sequence.ElectronicReports).SingleOrDefault();
									if (electronicReport != null && !string.Equals(electronicReport.Name, sequence.Name, StringComparison.CurrentCulture))
										electronicReport.Name = sequence.Name;
								}
								if (transactionScope != null)
								{
									// The authorization prompt appears only if a privileged action
									// is defined for Rename; without one the scope is completed
									// directly.
									var privilegedAction = ContainedObjectsHelper.GetPrivilegedAction(DataItem, AccessCheck.PrivilegedOperation.Rename);
									if (privilegedAction != null)
									{
										var result = ContainedObjectsHelper.AuthorizeAndCommentByActionId(
											DataItem, new[] {privilegedAction.Id});
										if (!result.IsAuthorized)
										{
											return;
										}
										if (!String.IsNullOrEmpty(result.Comment))
										{
											TransactionHelper.SetTransactionComment(System.Transactions.Transaction.Current, result.Comment);
										}
									}
									transactionScope.Complete();
								}
							}
						}
						catch (Exception ex)
						{
							ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException(), ErrorReportMode.ChromeleonMessageBox);
						}
						finally
						{
							DataItem.PropertyChanged += OnDataItemPropertyChanged;
						}
					}
				}
				// Name is raised even when the rename was rejected or failed, so bound editors
				// read the current name back.
				if (DataItem != null)
				{
					RaisePropertyChanged(NamePropertyId);
				}
			}
		}

		/// <summary>
		/// Is export information extended mode information?
		/// </summary>
		public virtual bool IsExternal => false;

		/// <summary>
		/// Gets the data item's ID.
		/// </summary>
		[Browsable(false)]
		public virtual Guid Id => DataItem != null ? DataItem.Id : Guid.Empty;

		/// <summary>
		/// Gets the data item's <see cref="Mivotor.Chromeleon.Data.IDataItem.ContainingList"/> position.
		/// </summary>
		[Browsable(false)]
		public virtual int ListPosition
		{
			get
			{
				int index = 0;
				if (DataItem != null && DataItem.ContainingList != null)
				{
					// The position is 1-based; an item with no containing list gives 0, and an
					// IndexOf result of -1 also becomes 0.
					index = DataItem.ContainingList.IndexOf(DataItem) + 1;
				}
				return index;
			}
		}

		/// <summary>
		/// Gets the Url for the object represended by the item.
		/// </summary>
		[Browsable(false)]
        public virtual Uri Url => DataItem != null ? DataItem.Url : null;

		/// <summary>
		/// Gets the workstation or instrument that generated the data.
		/// </summary>
		[ColumnData(Width = 80, Visible = false)]
		[PropertyOrder(s_InstrumentOrder)]
		[GlobalizedProperty(DisplayNameId = "InstrumentDisplayName")]
		[Bindable(true)]
		public virtual string Instrument
		{
			get
			{
				string instrument = string.Empty;
				// Any exception from the helper yields an empty string, so a failing lookup shows
				// a blank cell rather than an error.
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					try
					{
						instrument = ContainedObjectsHelper.GetInstrument(DataItem);
					}
					catch { instrument = string.Empty; }

				}
				return instrument;
			}
		}

		/// <summary>
		/// Gets the sequence or batch that generated the data.
		/// </summary>
		[ColumnData(Width = 100, Visible = false)]
		[PropertyOrder(s_OriginalUrlOrder)]
		[GlobalizedProperty(DisplayNameId = "OriginalUrlDisplayName")]
		[Bindable(true)]
		public virtual string OriginalUrl
		{
			get
			{
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					// For a deleted item the original URL comes from the recycle data; otherwise
					// it comes from the redirect info of a sequence held in a controller vault.
					if (InRecycleBin)
					{
						GetRecycleData();
					}
					else
					{
						var sequence = DataItem as ISequence;
						if (sequence != null && sequence.DataSource != null &&
						    sequence.DataSource.IsControllerVault &&
						    sequence.RedirectInfo != null)
						{
							m_OriginalUri = sequence.RedirectInfo.OriginalUrl;
						}
					}
				}

				// m_OriginalUri keeps its last value between reads, so a URL found once is still
				// returned on later reads.
				return m_OriginalUri != null ? m_OriginalUri.ToString() : String.Empty;
			}
		}

		/// <summary>
		/// Gets the name of the user who created the item.
		/// </summary>
		[ColumnData(Width = 80, Visible = false)]
		[PropertyOrder(s_CreatedByOrder)]
		[GlobalizedProperty(DisplayNameId = "CreatedByDisplayName")]
		[Bindable(true)]
		public virtual string CreatedBy
		{
			get
			{
				string createdBy = string.Empty;
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					try
					{
						createdBy = ContainedObjectsHelper.GetCreatedBy(DataItem);
					}
					catch { createdBy = string.Empty; }
				}
				return createdBy;
			}
		}

		/// <summary>
		/// Gets the userid of the user that deleted the item.
		/// </summary>
		[ColumnData(Width = 80, Visible = false)]
		[PropertyOrder(s_DeletedByOrder)]
		[GlobalizedProperty(DisplayNameId = "DeletedByDisplayName")]
		[Bindable(true)]
		public virtual string DeletedBy
		{
			get
			{
				// Outside the recycle bin, or with extended mode off, no lookup happens: DeletedBy
				// returns null, not an empty string, and DateDeleted returns default(DateTime).
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem) && InRecycleBin)
				{
					GetRecycleData();
				}
				return m_DeletedBy;
			}
		}

		/// <summary>
		/// Gets the date created.
		/// </summary>
		[ColumnData(Width = 170, Visible = false, Format = "CurrentDateTimeFormat")]
		[PropertyOrder(s_DateCreatedOrder)]
		[GlobalizedProperty(DisplayNameId = "DateCreatedDisplayName")]
		[Bindable(true)]
		public virtual DateTimeOffsetValue DateCreated
		{
			get
			{
				DateTimeOffsetValue dateCreated = null;
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					try
					{
						dateCreated = ContainedObjectsHelper.GetDateCreated(DataItem);
					}
					catch { dateCreated = null; }
				}
				return dateCreated;
			}
		}

		/// <summary>
		/// Gets the date modified.
		/// </summary>
		[ColumnData(Width = 170, Visible = true, Format = "CurrentDateTimeFormat")]
		[PropertyOrder(s_DateModifiedOrder)]
		[GlobalizedProperty(DisplayNameId = "DateModifiedDisplayName")]
		[Bindable(true)]
		public virtual DateTimeOffsetValue DateModified
		{
			get
			{
				DateTimeOffsetValue dateModified = null;
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					try
					{
						dateModified = ContainedObjectsHelper.GetDateModified(DataItem);
					}
					catch { dateModified = null; }
				}
				return dateModified;
			}
		}

		/// <summary>
		/// Gets the date deleted.
		/// </summary>
		[ColumnData(Width = 170, Visible = false, Format = "CurrentDateTimeFormat")]
		[PropertyOrder(s_DateDeletedOrder)]
		[GlobalizedProperty(DisplayNameId = "DateDeletedDisplayName")]
		[Bindable(true)]
		public virtual DateTime DateDeleted
		{
			get
			{
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem) && InRecycleBin)
				{
					GetRecycleData();
				}
				return m_DateDeleted;
			}
		}

		/// <summary>
		/// Gets the item <see cref="ContainedObjectType"/>.
		/// </summary>
		[ColumnData(Width = 110, Visible = true)]
		[PropertyOrder(s_TypeOrder)]
		[GlobalizedProperty(DisplayNameId = "TypeDisplayName")]
		[Bindable(true)]
		public virtual ContainedObjectType Type => m_Type;

		/// <summary>
		/// Gets the item comment.
		/// </summary>
		[ColumnData(Width = 80, Visible = true)]
		[PropertyOrder(s_CommentOrder)]
		[GlobalizedProperty(DisplayNameId = "CommentDisplayName")]
		[Bindable(true)]
		public virtual string Comment
		{
			get
			{
				string comment = string.Empty;
				if (ExtendedMode)
				{
					if (ContainedObjectsHelper.CanAccessData(DataItem))
					{
						try
						{
							// A library spectrum supplies its own Comment; every other item is
							// read through the helper.
							if (LibrarySpectrum != null)
							{
								comment = LibrarySpectrum.Comment;
							}
							else
							{
								comment = ContainedObjectsHelper.GetComment(DataItem);
							}
						}
						catch { comment = String.Empty; }
					}
				}
				return comment;
			}
		}

		/// <summary>
		/// Gets the user id of the user who modified the item.
		/// </summary>
		[ColumnData(Width = 80, Visible = false)]
		[PropertyOrder(s_ModifiedByOrder)]
		[GlobalizedProperty(DisplayNameId = "ModifiedByDisplayName")]
		[Bindable(true)]
		public virtual string ModifiedBy
		{
			get
			{
				string modifiedBy = string.Empty;
				if (ExtendedMode && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					try
					{
						modifiedBy = ContainedObjectsHelper.GetModifiedBy(DataItem);
					}
					catch { modifiedBy = string.Empty; }
				}
				return modifiedBy;
			}
		}

		/// <summary>
		/// Gets the items <see cref="Mivotor.Chromeleon.Data.IDataItem.Version"/> number.
		/// </summary>

		[ColumnData(Width = 50, Visible = false)]
		[PropertyOrder(s_VersionOrder)]
		[GlobalizedProperty(DisplayNameId = "VersionDisplayName")]
		[Bindable(true)]
		public virtual int? Version
		{
			get
			{
				// Null means "not shown" (extended mode off, no item, or no access) and is kept
				// apart from any real version number.
				if (ExtendedMode && DataItem != null && ContainedObjectsHelper.CanAccessData(DataItem))
				{
					return DataItem.VersionNumber;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the item's <see cref="Mivotor.Chromeleon.Data.IDataSource"/> name.
		/// </summary>
		[ColumnData(Width = 80, Visible = false)]
		[PropertyOrder(s_DataSourceOrder)]
		[GlobalizedProperty(DisplayNameId = "DataSourceDisplayName")]
		[Bindable(true)]
		public virtual string DataSource
		{
			get
			{
				// Unlike the other columns this one ignores ExtendedMode and depends only on
				// access and on a data source being present.
				if (DataItem != null && ContainedObjectsHelper.CanAccessData(DataItem) && DataItem.DataSource != null)
				{
					return DataItem.DataSource.Name;
				}
				return string.Empty;
			}
		}

		[Browsable(false)]
		public virtual IDataItem DataItem => m_DataItem;

		private ILibrarySpectrum LibrarySpectrum
		{
			get
			{
				// This reads Type.TypeId, which needs m_Type to be set by Initialize.
				if (Type.TypeId == ItemTypeId.LibrarySpectrum)
				{
					if (m_LibrarySpectrum == null)
					{
						m_LibrarySpectrum = DataItem as ILibrarySpectrum;
					}
					return m_LibrarySpectrum;
				}
				return null;
			}
		}

		private bool InRecycleBin
		{
			get
			{
				if (!m_InRecycleBin.HasValue)
					m_InRecycleBin = DataItem != null ? RecycleBin.IsInRecycleBin(DataItem) : false;
				return m_InRecycleBin.Value;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a ContainedObject
		/// </summary>
		/// <param name="dataItem"></param>
		public ContainedObject(IDataItem dataItem)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException(nameof(dataItem));
			}
			Initialize(dataItem);
		}

		/// <summary>
		/// Initializes a ContainedObject using its item's url.
		/// </summary>
		/// <param name="url"></param>
		public ContainedObject(Uri url)
		{
			IDataItem referenceItem;
			// The URL is resolved through ItemCache; an unknown URL throws instead of leaving an
			// empty wrapper.
			if (!ItemCache.TryGetItem(url, out referenceItem))
			{
				throw new ArgumentException("URL does not exist");
			}
			Initialize(referenceItem);
		}

		/// <summary>
		/// Leaves m_DataItem and m_Type null; a derived class must call Initialize before using
		/// Type, LibrarySpectrum or GetThumbnail.
		/// </summary>
		public ContainedObject()
		{
		}
		#endregion

		#region IDisposable Implementation
		/// <summary>
		/// Only the disposing path does any work: it drops the provider and unsubscribes from the
		/// item, so the item no longer holds a reference to this object through its event.
		/// </summary>
		public void Dispose(bool disposing)
        {
            if (disposing)
			{
				ExtendedModeProvider = null;
				if (m_DataItem != null)
				{
					m_DataItem.PropertyChanged -= OnDataItemPropertyChanged;
					m_DataItem = null;
				}
			}
        }
        public void Dispose()
        {        
            Dispose(true);
            GC.SuppressFinalize(this);            
        }
        #endregion
		#region INotifyPropertyChanged implementation
		/// <summary>
		/// The event is implemented explicitly, so subscribers attach through
		/// INotifyPropertyChanged, and the manager keeps the list of handlers that
		/// RaisePropertyChanged calls.
		/// </summary>
		private PropertyChangeManager m_PropertyChangedManager = new PropertyChangeManager();
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				m_PropertyChangedManager.Add(value);
			}
			remove
			{
				m_PropertyChangedManager.Remove(value);
			}
		}
		#endregion
		#region IContainedObject Members
		/// <summary>
		/// Gets the indicated property with a value that can be used for sorting.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public object GetPropertyValue(string propertyName)
		{
			// Sort values come from the shared helper, which receives this object and the property
			// name.
			return ContainedObjectsHelper.GetPropertyValue(this, propertyName);
		}

		/// <summary>
		/// Gets a thumbnail image.
		/// </summary>
		/// <returns></returns>
		public Image GetThumbnail()
		{
			// Only injections (chromatogram) and library spectra (spectrum) produce thumbnails;
			// every other type returns null.
			switch (Type.TypeId)
			{
				case ItemTypeId.Injection:
					return ContainedObjectsHelper.CreateChromatogramThumbnail(DataItem as IInjection);
				case ItemTypeId.LibrarySpectrum:
					return ContainedObjectsHelper.CreateSpectrumThumbnail(DataItem as ISelfContainedSpectrum);
				default:
					return null;
			}
		}

		/// <summary>
		/// Retrieves if the item is a type that is derived from the indicated type.
		/// </summary>
		public bool IsAncestorOfType(ItemTypeId typeId)
		{
			if (DataItem == null)
			{
				return false;		
			}
			// typeId must be a key in ItemTypeCollection.KnownTypes; the check is made against
			// that entry's interface type.
			return Mivotor.Chromeleon.Data.DataItem.IsAncestorOfType(DataItem.GetType(), ItemTypeCollection.KnownTypes[typeId].InterfaceType);
		}
		#endregion

		#region Non-Public Methods
		/// <summary>
		/// Ensures that properties are updating when the related <see cref="DataItem"/> changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Nested changes and empty names are dropped; other names are forwarded unchanged, so
			// only item properties whose names match properties here affect bound columns.
			if (!String.IsNullOrEmpty(e.PropertyName) && !(e is NestedPropertyChangedEventArgs))
			{
				RaisePropertyChanged(e.PropertyName);
			}
		}

		private IList<string> GetInjectionChannelList()
		{
			IList<string> channelList = null;
			// The channel list is built only for injections whose data can be accessed.
			if (DataItem != null && Type.TypeId == ItemTypeId.Injection && ContainedObjectsHelper.CanAccessData(DataItem))
			{
				var injection = DataItem as IInjection;
				if (injection != null)
				{
					channelList = ChannelHelpers.GetChannelNameList(new[] { injection }, false);
				}
			}
			// Never returns null: callers get an empty list when there is no injection or no
			// channels.
			return channelList ?? new List<string>();
		}
		/// <summary>
		/// Sets state required for containedObject operation for the
		/// given dataItem.
		/// </summary>
		/// <param name="dataItem"></param>
		protected void Initialize(IDataItem dataItem)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException(nameof(dataItem));
			}
			// Calling Initialize again unsubscribes from the previous item, so changes from two
			// items are never forwarded at the same time.
			if (m_DataItem != null)
			{
				m_DataItem.PropertyChanged -= OnDataItemPropertyChanged;
			}

			m_DataItem = dataItem;
			// The type descriptor is rebuilt from the new item.
			m_Type = new ContainedObjectType(m_DataItem);

			// Subscribing last means events are forwarded only once m_DataItem and m_Type point at
			// the new item.
			m_DataItem.PropertyChanged += OnDataItemPropertyChanged;
		}

		/// <summary>
		/// Sends PropertyChanged event
		/// </summary>
		/// <param name="propertyName"></param>
		protected void RaisePropertyChanged(string propertyName)
		{
			// Empty names are not raised, matching the filter in OnDataItemPropertyChanged.
			if (!String.IsNullOrEmpty(propertyName))
			{
				m_PropertyChangedManager.RaiseEvent(new PropertyChangedEventArgs(propertyName), this);
			}
		}

		private void GetRecycleData()
		{
			if (!m_GotRecycleData)
			{
				// One call fills all three recycle fields through out parameters; the flag is set
				// afterwards, so if the call throws, the next read tries again.
				RecycleBin.GetRecycleData(DataItem, out m_DeletedBy, out m_DateDeleted, out m_OriginalUri);
				m_GotRecycleData = true;
			}
		}
		#endregion
	}
}
