/*
 * Presents one instrument as a folder-like data item that sits under a data vault and whose
 * children are the sequences belonging to that instrument. The constructor stores the instrument
 * URI and looks up the instrument's vault through DataVaultFavorites, and most data-item members
 * either forward to that vault or return fixed answers. The sequence collection, display name and
 * item URL are each computed on first access and cached in fields. Reload clears only the cached
 * sequences, so the next Children access rebuilds them from the vault. Event subscriptions are
 * held by per-event manager objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Utilities;


namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
	public class InstrumentFolder : IParentItem, IDataItem, INotifyPropertyChanged
	{
		/// <summary>
		/// On the first get with no value assigned, this takes the ambient discovery instance and
		/// calls Initialize(true) on it. A value assigned through the setter is returned as is,
		/// without Initialize being called. Assigning null makes the next get fall back to the
		/// ambient instance again.
		/// </summary>
		public IDiscoveryAccess DiscoveryAccess
		{
			get
			{
				if (null == m_DiscoveryAccess)
				{
					m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
					m_DiscoveryAccess.Initialize(true);
				}

				return m_DiscoveryAccess;
			}

			set { m_DiscoveryAccess = value; }
		}

		/// <summary>
		/// The collection is built only when it is not cached yet and both the instrument URI and
		/// the data source are non-null. Otherwise the property returns null, and so does Children.
		/// After Reload the next read queries the vault for the instrument's descendant sequences
		/// again.
		/// </summary>
		private InstrumentSequenceCollection Sequences
		{
			get
			{
				if ((null == m_Sequences) && (null != m_InstrumentUri) && (null != m_DataSource))
					m_Sequences = new InstrumentSequenceCollection(
														DataVaultFavorites.DescendantSequencesForInstrument(m_DataSource, m_InstrumentUri));

				return m_Sequences;
			}
		}

		/// <summary>
		/// The result of TryGetControllerVault is not checked, so m_DataSource keeps whatever the
		/// call wrote to the out parameter. Host, Url and VersionNumber dereference it without a
		/// check, while Sequences tests it for null.
		/// </summary>
		public InstrumentFolder(System.Uri instrumentUri)
		{
			m_InstrumentUri = instrumentUri;

			DataVaultFavorites.TryGetControllerVault(m_InstrumentUri, out m_DataSource);
		}

		/// <summary>
		/// This will build the Uri that will be used to reference this item. It takes the uri for the data source, 
		/// and extends its path with the path for an instrument folder, made of !Local/INST_NAME
		/// </summary>
		public static System.Uri StandardUrl(System.Uri dataSourceUri, System.Uri instrumentUri)
		{
			// Both arguments are required because the instrument supplies the last path segment
			// and the data source supplies everything else.
			if (null == dataSourceUri)
				throw new ArgumentNullException("dataSourceUri");
			if (null == instrumentUri)
				throw new ArgumentNullException("instrumentUri");

			// UriBuilder keeps the data source's scheme, host, port and query and changes only the
			// path.
			var uriBuilder = new System.UriBuilder(dataSourceUri);
			// Example: a data source path of "/Vault" and an instrument URI ending in "/Pump1"
			// give the path "/Vault/!Local/Pump1". Segments.Last() keeps a trailing slash, so an
			// instrument URI ending in "Pump1/" yields "/Vault/!Local/Pump1/".
			uriBuilder.Path = uriBuilder.Path + "/!Local/" + instrumentUri.Segments.Last();
			return uriBuilder.Uri;
		}

		#region IParentItem Members

		public IEnumerable<Type> ChildTypes
		{
			get { return m_ChildTypes; }
		}

		public IChildCollection Children
		{
			get { return Sequences; }
		}

		/// <summary>
		/// This reports true even before Children has been read, because the sequence collection is
		/// built on demand by the Sequences getter.
		/// </summary>
		public bool ChildrenLoaded
		{
			get { return true; }
		}

		/// <summary>
		/// Each event forwards add and remove to its own GenericEventManager field, so subscribers
		/// are stored per event.
		/// </summary>
		public event EventHandler<DisposeEventArgs> ChildrenDisposed
		{
			add { m_ChildrenDisposedManager.Add(value); }
			remove { m_ChildrenDisposedManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DisposeEventArgs> m_ChildrenDisposedManager = new GenericEventManager<DisposeEventArgs>();


		public event EventHandler<DisposeEventArgs> ChildrenDisposing
		{
			add { m_ChildrenDisposingManager.Add(value); }
			remove { m_ChildrenDisposingManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DisposeEventArgs> m_ChildrenDisposingManager = new GenericEventManager<DisposeEventArgs>();

		#endregion

		#region IDataItem Members

		public IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
		{
			throw new NotImplementedException();
		}

		public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
		{
			throw new NotImplementedException();
		}

		public void AddAuditTrailEntry(ItemOperation operation, string description)
		{
			throw new NotImplementedException();
		}

		public IEnumerable<ICm6HistoryEntry> Cm6History
		{
			get { throw new NotSupportedException(); }
		}

		public event EventHandler<DataItemCommittingEventArgs> Committing
		{
			add	 { m_CommittingManager.Add(value); }
			remove { m_CommittingManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DataItemCommittingEventArgs> m_CommittingManager = new GenericEventManager<DataItemCommittingEventArgs>();

		public event EventHandler<DataItemCommittedEventArgs> Committed
		{
			add	 { m_CommittedManager.Add(value); }
			remove { m_CommittedManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DataItemCommittedEventArgs> m_CommittedManager = new GenericEventManager<DataItemCommittedEventArgs>();

		public IItemList ContainingList
		{
			get { throw new NotImplementedException(); }
		}

		public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, string name)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent, CopyOptions options)
		{
			throw new NotImplementedException();
		}

		public IDataItem CopyTo(IParentItem parent)
		{
			throw new NotImplementedException();
		}

		public void UpdateFrom(IDataItem item)
		{
			throw new NotImplementedException();
		}

		public ITransactionLogEntry CreationLogEntry
		{
			get { throw new NotImplementedException(); }
		}

		public System.Version CurrentTypeVersion
		{
			get { throw new NotImplementedException(); }
		}

		public event EventHandler<DisposeEventArgs> DataDisposed
		{
			add	 { m_DataDisposedManager.Add(value); }
			remove { m_DataDisposedManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DisposeEventArgs> m_DataDisposedManager = new GenericEventManager<DisposeEventArgs>();

		public event EventHandler<DisposeEventArgs> DataDisposing
		{
			add { m_DataDisposingManager.Add(value); }
			remove { m_DataDisposingManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DisposeEventArgs> m_DataDisposingManager = new GenericEventManager<DisposeEventArgs>();

		public IDataSource DataSource
		{
			get { return m_DataSource; }
		}

		public void Delete()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Inserted, Copied and Deleted are fixed at false because the folder is derived from the
		/// instrument URI rather than stored as its own record.
		/// </summary>
		public bool Inserted
		{
			get { return false; }
		}

		public bool Copied
		{
			get { return false; }
		}

		public bool Deleted
		{
			get { return false; }
		}

		public string Extension
		{
			get { throw new NotImplementedException(); }
		}

		public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
		{
			throw new NotImplementedException();
		}

		public IDataItem GetCurrentVersion()
		{
			throw new NotImplementedException();
		}

		public IRawDataStatistic GetRawDataStatistic()
		{
			throw new NotSupportedException("Getting the raw data statistic of an Instrument folder is not supported.");
		}

		public IDataItem GetVersion(int versionNumber)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Always false; callers refresh the folder's contents through Reload instead.
		/// </summary>
		public bool HasChangedExternally()
		{
			return false;
		}

		public bool HasVersioningAncestor
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Forwards to the data source found in the constructor.
		/// </summary>
		public IDataSourceHost Host
		{
			get { return m_DataSource.Host; }
		}

		public Guid Id
		{
			get { throw new NotImplementedException(); }
		}

		public Guid CopiedId
		{
			get { throw new NotImplementedException(); }
		}

		public bool IsCurrentVersion
		{
			get { throw new NotImplementedException(); }
		}

		public bool IsTypeVersioned
		{
			get { throw new NotImplementedException(); }
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
		{
			get { throw new NotImplementedException(); }
		}

		public ITransactionLogEntry LastUpdateLogEntry
		{
			get { throw new NotImplementedException(); }
		}

		public ITransactionLogEntry LastPhysicalUpdateLogEntry
		{
			get { throw new NotImplementedException(); }
		}

		public ILockStatus LockStatus
		{
			get { throw new NotImplementedException(); }
		}

		public bool Locked
		{
			get { return false; }
		}

		public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
		{
			throw new NotImplementedException();
		}

		public IDataItem MakeCurrentVersion()
		{
			throw new NotImplementedException();
		}

		public System.Version MinimumTypeVersion
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Splits the instrument URI into instrument and server names, then asks discovery for
		/// instrument-server services and picks the first one whose host matches the URI host. That
		/// service's Name is used when found; otherwise the server name parsed from the URI is
		/// used. Example: instrument "Pump1" with a matching service named "LabPC" passes ("Pump1",
		/// "LabPC") to UniqueNameFormat. Reading DiscoveryAccess here triggers its lazy
		/// initialization.
		/// </summary>
		private void DefaultName(ref string result)
		{
			var instrumentName = InstrumentUri.NamesFromApplicationUri(m_InstrumentUri);
			var controller = DiscoveryAccess.GetServices(ServiceType.InstrumentServer).FirstOrDefault(item => m_InstrumentUri.Host.IsHostMatch(item.Host));
			var vdsName = null != controller ? controller.Name : instrumentName.Server;

			result = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.UniqueNameFormat, instrumentName.Instrument, vdsName);
		}

		/// <summary>
		/// The name is computed once and then cached; Reload does not clear it, so a later change
		/// in discovery results is not picked up by this instance.
		/// </summary>
		public string Name
		{
			get
			{
				if (null == m_Name)
				{
					DefaultName(ref m_Name);
				}

				return m_Name;
			}

			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The parent is always the vault found in the constructor, which matches the single entry
		/// in m_ParentTypes.
		/// </summary>
		public IParentItem Parent
		{
			get
			{
				return m_DataSource;
			}

			set
			{
				throw new NotImplementedException();
			}
		}

		public ParentChildRelationType ParentRelation
		{
			get { return ParentChildRelationType.GeneralChild; }
		}

		public IEnumerable<Type> ParentTypes
		{
			get { return m_ParentTypes; }
		}

		public virtual IRedirectInfo RedirectInfo
		{
			get { return RedirectInfoStub.Instance; }
		}

		public int RelativeId
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// The options argument is ignored. Only the sequence cache is dropped, while the name and
		/// URL stay cached. The method always returns true.
		/// </summary>
		public bool Reload(ItemReloadOptions options)
		{
			m_Sequences = null;
			return true;
		}

		/// <summary>
		/// Same as Reload(ItemReloadOptions.None), which clears the sequence cache.
		/// </summary>
		public bool Reload()
		{
			return Reload(ItemReloadOptions.None);
		}

		public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
		{
			throw new NotImplementedException();
		}

		public void Revert(int versionNumber)
		{
			throw new NotImplementedException();
		}

		public event EventHandler<DataItemRolledBackEventArgs> RolledBack
		{
			add { m_RolledBackManager.Add(value); }
			remove { m_RolledBackManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.GenericEventManager<DataItemRolledBackEventArgs> m_RolledBackManager = new GenericEventManager<DataItemRolledBackEventArgs>();

		public ISequence Sequence
		{
			get { return null; }
		}

		public void ForceChanged()
		{
			throw new NotImplementedException();
		}

		public ILockableItem TopLockingItem
		{
			get { throw new NotImplementedException(); }
		}

		public Transaction Transaction
		{
			get { throw new NotImplementedException(); }
		}

		public ITransactionLockStatus TransactionLockStatus
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Computed once from the data source's Url and the instrument URI through StandardUrl,
		/// then cached. A later change to the data source's Url is not reflected here.
		/// </summary>
		public System.Uri Url
		{
			get
			{
				if (null == m_Uri)
					m_Uri = StandardUrl(m_DataSource.Url, m_InstrumentUri);

				return m_Uri;
			}
		}

		public bool TypeHasUrlLimit
		{
			get { return true; }
		}

		public ITransactionLogEntry VersionCreationLogEntry
		{
			get { throw new NotImplementedException(); }
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
		{
			get { throw new NotImplementedException(); }
		}

		public ITransactionLogEntry VersionInvalidationLogEntry
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// The folder has no version of its own and reports the data source's version number.
		/// </summary>
		public int VersionNumber
		{
			get { return m_DataSource.VersionNumber; }
		}

		public long VersionTransactionNumber
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Handlers are kept by a PropertyChangeManager, in the same way as the other events of
		/// this class.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { m_PropertyChangeManager.Add(value); }
			remove { m_PropertyChangeManager.Remove(value); }
		}
		private Mivotor.Common.Utilities.PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();

		#endregion
		/// <summary>
		/// m_Name and m_Uri are lazy caches filled by Name and Url; m_InstrumentUri and
		/// m_DataSource are set only in the constructor.
		/// </summary>
		private	string m_Name;
		private System.Uri m_Uri;
		private System.Uri m_InstrumentUri;
		private IDataSource m_DataSource;
		/// <summary>
		/// Filled on the first DiscoveryAccess get or by its setter; read directly only by that
		/// property.
		/// </summary>
		IDiscoveryAccess m_DiscoveryAccess;
		/// <summary>
		/// Null until the Sequences getter builds it; Reload resets it to null.
		/// </summary>
		private InstrumentSequenceCollection m_Sequences;

		/// <summary>
		/// These static lists are shared by every instance, and ChildTypes and ParentTypes hand out
		/// the list objects themselves, so a caller that casts and modifies one would change it for
		/// all folders.
		/// </summary>
		private static List<Type> m_ChildTypes = new List<Type>() { typeof(ISequence) };
		private static List<Type> m_ParentTypes = new List<Type>() { typeof(IDataSource) };
	}
}
