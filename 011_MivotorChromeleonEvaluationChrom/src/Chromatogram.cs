/*
 * Represents one chromatogram as a versioned data item whose state lives in a ChromatogramModel
 * held by ChromatogramData. Reads of peaks, baselines, the signal reader, assignments and errors
 * go through a ChromatogramUpdater. Change notification is batched by ChromatogramEvents and gated
 * by a stack of state scopes. The injection and processing method are reached through a
 * change-listening context, which also supplies the dependency hash provider. Paired current and
 * next dependency hashes, the byte cache, freezing, mementos and hash-stream writing decide when
 * results are reused, recomputed, locked or persisted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;
using Mivotor.Chromeleon.Data.Utilities;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	[CmDataContract]
	class Chromatogram : DataItem<ChromatogramData>, IChromatogramInternal, IChromatogramEventsPublisher, IUpdatableChromatogram,
		IFreezableChromatogram, IChromatogramInvalidationTarget, ICmFormattedSerializable, ICustomizablePreviousVersion, ISupportAdditionalValues, ICacheableChromatogram,
		ICacheDataProperty, IServiceProvider
	{
		#region Data
		/// <summary>
		/// Condition key looked up in serialization target conditions; when it is defined as true,
		/// WriteTo emits a fresh unmanipulated model instead of the manipulated one.
		/// </summary>
		const string SerializeAsNotManipulated = "SerializeUnmodifiedChromatogram";
		private static readonly ILog ChromatogramLog = LogManager.GetLogger(typeof(Chromatogram));

		/// <summary>
		/// Counts items on this thread that are currently rolling back, so that other chromatograms
		/// are notified only once the outermost rollback has finished.
		/// </summary>
		[ThreadStatic]
		static int RollbackItemCount;

		/// <summary>
		/// Stack of nested ChromatogramState scopes; State reports its current top, and ending a
		/// scope may release pending change events.
		/// </summary>
		readonly ChromatogramStateStack m_StateStack = new ChromatogramStateStack();
		/// <summary>
		/// Set once reading Data.ChromatogramModel throws; from then on Model returns this
		/// error-carrying model until DisposeData clears it.
		/// </summary>
		ChromatogramModel m_LocalErrorModel;

		ChromatogramUpdater m_Updater;
		ChangeListeningChromatogramContext m_Context;
		ChromatogramEvents m_Events;
		#endregion

		#region Properties
		/// <summary>
		/// Property names passed to OnPropertyChanged when the corresponding state flips.
		/// </summary>
		public readonly string HasFrozenResultsProperty = "HasFrozenResults";
		public readonly string ImportedProperty = "Imported";

		internal void RaisePropertyChangedEvent(string name)
		{
			OnPropertyChanged(name);
		}

		internal IContextSearchStrategy ContextNavigationStrategy { get; private set; }

		internal ChromatogramModel Model
		{
			get
			{
				// While no error model is cached, each access reads the model from Data again; a
				// failing read is wrapped in a PersistentException so SetError never overwrites
				// it.
				if (m_LocalErrorModel == null)
				{
					try { return this.Data.ChromatogramModel; }
					catch (Exception e) { m_LocalErrorModel = new ChromatogramModel(this, ContextNavigationStrategy, new PersistentException(e.Message, e)); }
				}

				return m_LocalErrorModel;
			}
		}

		public override string Extension { get { return "chm"; } }

		/// <summary>
		/// A chromatogram may receive a parent once; assigning the same parent again is allowed,
		/// but any different parent throws because chromatograms cannot be moved.
		/// </summary>
		public override IParentItem Parent { get { return base.Parent; } set { if (Parent != null && Parent != value) { throw new InvalidOperationException(Resources.CannotMoveChromatogram); } base.Parent = value; } }
		/// <summary>
		/// Renaming through the public property always throws; only IChromatogramInternal.SetName
		/// can change the name.
		/// </summary>
		public override string Name { get { return base.Name; } set { throw new InvalidOperationException(Resources.CannotRenameChromatogram); } }
		void IChromatogramInternal.SetName(string name) { base.Name = name; }
		void IChromatogramInternal.CreateChromatogramData() { CreateData(); }

		void IChromatogramInternal.OnSignalInvalidated()
		{
			// A new signal invalidates the cached reader first, so the peak list invalidated next
			// is rebuilt from the new signal.
			Model.InvalidateSignalReader();
			InvalidatePeakList();
		}

		IChromatogramContext IChromatogramInternal.Context { get; set; }

		public bool Manipulated
		{
			// Manipulation state only counts for a model that can be integrated; a
			// non-integratable model reports false, null date and null user.
			get { var model = Model; return model.IsIntegratable() && model.Manipulated; }
		}

		public DateTimeOffset? ManipulationDateTime
		{
			get { var model = Model; return model.IsIntegratable() ? model.GetManipulationDateTime() : null; }
		}

		public IIdentity ManipulationUser
		{
			get { var model = Model; return model.IsIntegratable() ? model.GetManipulationUser() : null; }
		}

		/// <summary>
		/// True as soon as at least one manual component assignment exists; reading it goes through
		/// the updater.
		/// </summary>
		public bool ManuallyAssigned { get { return ManualComponentAssignments.Count > 0;	} }

		public bool HasFrozenResults { get { return Model.HasFrozenResults; } }

		public string ImportType { get { return Model.ImportType; } }

		public bool UsesImportedResults { get { return Model.UsesImportedResults; } }

		public IEnumerable<IAdditionalValueMetaData> GetImportedVariablesMetaData( ImportCategory category )
		{
			return Model.GetImportedVariablesMetaData(category);
		}

		public bool Imported {   get { return Data.Imported; } }

		public IPeakList Peaks { get { return m_Updater.GetPeaks(); } }

		public bool RequiresRebuildUsingRawSignal
		{
			get
			{
				var model = Model;
				
				// While initializing, a valid model means nothing must be rebuilt; otherwise a
				// rebuild is needed unless the updater can build everything from cache.
				if (State == ChromatogramState.Initializing && model != null && model.IsValid)
					return false;
				
				return !m_Updater.BuildFromCacheOnly();
			}
		}

		public IBaselineList Baselines { get { return m_Updater.GetBaselines(); } }

		public ISignalReader SignalReader { get { return m_Updater.GetSignalReader(); } }

		public IProcessingMethod ProcessingMethod { get { return m_Context.ProcessingMethod; } }
		internal ChangeListeningChromatogramContext ChangeListeningContext { get { return m_Context; } }

		public IInjection Injection { get { return m_Context.Injection; } }
		public IManualComponentAssignmentList ManualComponentAssignments { get { return m_Updater.GetManualComponentAssignments(); } }
		public Exception Error { get { return m_Updater.GetError(); } }

		/// <summary>
		/// Manipulated or frozen peaks lock the peak list, except when results are imported, which
		/// never count as locked here.
		/// </summary>
		internal bool IsPeakListLocked{  get { return !UsesImportedResults && ( Model.Manipulated || Model.HasFrozenResults); } }

		internal bool ArePrimaryResultsLocked { get { return Model.HasFrozenResults; } }
		
		public bool IsEditable
		{
			get
			{
				var context = DefaultContextSearchStrategy.GetChromatogramContext(this);
				// Editing requires all of: an integratable model, no frozen or imported results,
				// an injection that is not single-locked, and a context able to make the
				// chromatogram persistent.
				return Model.IsIntegratable() && !HasFrozenResults && !Injection.SingleInjectionLocked && 
					context != null && context.ChromatogramCanBeMadePersistent && !Model.UsesImportedResults;
			}
		}

		public IChannel Channel { get { return Signal.GetChannel(this); } }

		public ISignal Signal { get { return ContextNavigationStrategy.FindSignal(this); } }

		ISignal IFreezableChromatogram.SubtractedBlankRunSignal
		{
			get
			{
				ISignal result = null;
				// Returns null when the model has no signal reader yet, instead of building one.
				var reader = Model.ChromatogramSignalReader;
				if (reader != null)
					result = reader.BlankRunSignal;
				return result;
			}
		}

		#endregion

		#region Events
		public event EventHandler PrimaryResultsChanged;
		public event EventHandler ComponentAssignmentsChanged;
		public event EventHandler PeakListChanged;
		#endregion

		#region Construction and serialization

		public override Version CurrentTypeVersion
		{
			get
			{
				// A stored version newer than the cache-data version is kept; otherwise the
				// version depends on whether cache bytes exist: non-null CacheData yields
				// TypeVersionWithCacheData, null yields MinimumTypeVersion.
				if (BaseData.StoredTypeVersion > TypeVersionWithCacheData)
					return BaseData.StoredTypeVersion;
				else if (CacheData != null)
					return TypeVersionWithCacheData;
				else
					return MinimumTypeVersion;
			}
		}

		internal static readonly Version TypeVersionWithCacheData = SchemaVersions.VersionWithCacheData;

		/// <summary>
		/// The navigation strategy must exist before the context is built, since the context
		/// receives it; events and updater are created first because both take this chromatogram.
		/// </summary>
		void InitSubObjects()
		{
			m_Events = new ChromatogramEvents(this);
			m_Updater = new ChromatogramUpdater(this);
			ContextNavigationStrategy = new DefaultContextSearchStrategy();
			m_Context = new ChangeListeningChromatogramContext(this, this, ContextNavigationStrategy);
		}

		/// <summary>
		/// A new chromatogram gets fresh data and is attached as a general child at position -1 of
		/// the given parent.
		/// </summary>
		internal Chromatogram( string name, IParentItem parent ) : base( name )
		{
			InitSubObjects();
			CreateData();

			MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
		}

		internal Chromatogram() : this( string.Empty, null ) // For serialization
		{
		}

		/// <summary>
		/// Used when loading from the item cache; no data is created here because it is loaded
		/// later.
		/// </summary>
		internal Chromatogram( ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType ) : base( cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType )
		{
			InitSubObjects();
		}

		internal Chromatogram( IChromatogram chromatogram, string name, IParentItem parent ) : base( chromatogram, name )
		{
			// Copy constructors validate the parent only after the sub-objects exist, then clone
			// the source data and attach to the parent under a performance timer.
			using ( new UpdateFlagCopyScope( this, chromatogram ) )
			{
				InitSubObjects();

				if ( parent == null ) throw new ArgumentNullException( "parent" );

				using ( new PerformanceTimer( "Chromatogram.Copy", chromatogram.ToString(), PerformanceLog ) )
				{
					CloneData( chromatogram );
					MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
				}
			}
		}
	  
		internal Chromatogram( IChromatogram chromatogram, Guid id, string name, IParentItem parent, IDataItemVersionInfo versionInfo ) : base( chromatogram, id, name, versionInfo )
		{
			using ( new UpdateFlagCopyScope( this, chromatogram ) )
			{
				InitSubObjects();

				if ( parent == null ) throw new ArgumentNullException( "parent" );

				using ( new PerformanceTimer( "Chromatogram.Copy", chromatogram.ToString(), PerformanceLog ) )
				{
					CloneData( chromatogram );
					MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
				}
			}
		}

		/// <summary>
		/// Version copy without UpdateFlagCopyScope; otherwise the same clone-and-attach sequence
		/// as the other copy constructors.
		/// </summary>
		internal Chromatogram( IChromatogram chromatogram, long versionTransactionNumber, IParentItem parent ) : base( chromatogram, versionTransactionNumber )
		{
			InitSubObjects();

			if ( parent == null ) throw new ArgumentNullException( "parent" );

			using ( new PerformanceTimer( "Chromatogram.Copy", chromatogram.ToString(), PerformanceLog ) )
			{
				CloneData( chromatogram );
				MoveToInternal( -1, parent, ParentChildRelationType.GeneralChild );
			}
		}

		protected override void InitDataAfterLoadOrCreate()
		{
			// After load or creation, stale dependency hashes are reset and no change events
			// remain pending, so nothing fires for the initial state.
			base.InitDataAfterLoadOrCreate();

			InitDependencyHashes();
			m_Events.SetAllEventsPending(false);
		}

		protected override void OnDowngrading( Version presentSchemaVersion )
		{
			base.OnDowngrading( presentSchemaVersion );

			// Downgrading below the cache-data schema drops the cache bytes, which the older
			// schema cannot store.
			if ( presentSchemaVersion < SchemaVersions.VersionWithCacheData && CurrentTypeVersion == SchemaVersions.VersionWithCacheData )
				Data.CacheData.SetStrongReferenceTo( null );
		}

		protected override ChromatogramData NewData() { return new ChromatogramData(this); }

		protected override ItemAuditTrailMetaData GetItemAuditTrailMetaData()
		{
			ItemAuditTrailMetaData result = null;
			if (Injection != null)
			{
				// MS-extracted component traces get a component trace name when all three
				// identifiers are present; any other channel is named by its channel name.
				var name = Channel.MSSignalExtractionParameters != null && Channel.ComponentCopiedId != null && Channel.TraceId != null
					             ? ItemAuditTrailMetaData.CreateComponentTraceName(
						             Injection, Channel.ComponentCopiedId.Value, Channel.TraceId.Value)
					             : Channel.ChannelName;

				result = new ItemAuditTrailMetaData(name, Injection, false);
			}

			// Null when there is no injection, so no audit metadata is produced.
			return result;
		}

		public void UpdateModelIfRequired()
		{
			var model = Model;

			// The unload guard is requested before the possibly long update so the model is not
			// unloaded from the item cache meanwhile.
			ChromatogramUpdater.TryDisableUnloadFromItemCache( model );

			if ( !model.IsValid )
				m_Updater.UpdateModel();
		}

		public override void Delete()
		{
			// Chromatograms cannot be deleted individually; this always throws.
			throw new InvalidOperationException( Resources.CannotDeleteChromatogram );
		}

		internal override bool CanAbortCopyOperation { get { return false; } }

		internal override DataItem CopyItemNoVersions( IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted )
		{
			if ( name == null ) throw new ArgumentNullException( "name" );
			if ( parent == null ) throw new ArgumentNullException( "parent" );
			if ( copyChild == null ) throw new ArgumentNullException( "copyChild" );
			// The copy must carry its parent's name, matching CreateCopyName, which returns the
			// parent's name when a parent is given.
			if ( name != parent.Name ) throw new ArgumentException( Resources.CannotRenameChromatogram );

			var newChromatogram = new Chromatogram(this, name, parent);
			// Assignments are invalidated on the copy so they are re-evaluated in the new parent's
			// context.
			newChromatogram.InvalidateComponentAssignments();
			return newChromatogram;
		}

		internal override string CreateCopyName( IParentItem parent )
		{
			return parent != null ? parent.Name : Name;
		}

		bool IsComputedXmlHashedByCm71( Version submitVersion )
		{
			var model = Model;
			return submitVersion < new Version( 7, 2, 0, 0 ) && ( model.Manipulated || model.HasFrozenResults || model.ManuallyAssigned );
		}

		Version IChromatogramInternal.GetRetryVersionOnFailedHashVerification( Version submitVersion )
		{
			return IsComputedXmlHashedByCm71( submitVersion ) ? new Version( 7, 2, 0, 0 ) : null;
		}

		string GetChromatogramXmlForHash( IHashWriter writer )
		{
			if ( writer.IsVerifying && IsComputedXmlHashedByCm71( writer.SubmitVersion ) )
			{
				// The model must be current before its XML is regenerated for the hash.
				UpdateModelIfRequired();
				return Model.GetXml( true );
			}
			else
				return Data.XmlData;
		}

		internal override void WriteDataToHashStream(IHashWriter writer)
		{
			base.WriteDataToHashStream(writer);
			// The modified status is hashed before the XML so both take part in verification.
			writer.WriteEnum(Data.ModifiedStatus);

			var xml = GetChromatogramXmlForHash( writer );

			if(writer.IsVerifying) {

				// When verifying, empty XML under a hash method older than 7_2_0_2884 is replaced
				// by a fixed XML of an unmodified model, reproducing what those methods hashed.
				if (!string.IsNullOrEmpty(xml))
					writer.WriteString(xml);
				else if (writer.Method < ItemHashMethod.Method_7_2_0_2884)
					writer.WriteString("<CmData><ChromatogramModel type=\"ChromatogramModel\"><Manipulated value=\"N\" /><HasManualAssignments value=\"N\" /><HasFrozenResults value=\"N\" /></ChromatogramModel></CmData>");
				
			} else {

				// When writing a new hash, empty XML is skipped and the writer is required to use
				// at least method 7_2_0_2884, which handles that case.
				if (!string.IsNullOrEmpty(xml))
					writer.WriteString(xml);

				writer.NeedAtLeast(ItemHashMethod.Method_7_2_0_2884);
			}
		}

		internal override void WriteUnversionedDataToHashStream( IHashWriter writer )
		{
			// Only cache bytes belong to the unversioned hash; with no cache data nothing is
			// written and no minimum method is demanded.
			if ( CacheData != null )
			{
				writer.WriteBytes( CacheData );
				if (!writer.IsVerifying)
					writer.NeedAtLeast(ItemHashMethod.Method_7_2_0_2884);
			}
		}

		protected override IDataItem CopyVersion( Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo )
		{
			return new Chromatogram( this, id, name, parent, versionInfo );
		}

		protected override IDataItem CopyVersion( long versionTransactionNumber, IParentItem parent )
		{
			return new Chromatogram( this, versionTransactionNumber, parent );
		}
		#endregion

		#region IChromatogram Members

		public IBaseline GetBaseline( double time )
		{
			// Each of these lookups goes through the updater-backed Baselines or Peaks property,
			// so they may trigger a model update first.
			return Baselines.GetBaselineAtTime(time);
		}

		public IPeak GetMainPeak(IPeak riderPeak)
		{
			return Peaks.GetMainPeak(riderPeak);
		}
		public IPeak GetPreviousMainPeak(IPeak peak)
		{
			return Peaks.GetPreviousMainPeak(peak);
		}
		public IPeak GetNextMainPeak(IPeak peak)
		{
			return Peaks.GetNextMainPeak(peak);
		}

		internal void AssurePersistentAndSetChanged()
		{
			// Changes made while the chromatogram is initializing are not propagated.
			if ( State == ChromatogramState.Initializing )
				return;

			ChromatogramLog.DebugFormat( CultureInfo.CurrentCulture, "Chromatogram.AssurePersistentAndSetChanged '{0}'", this );

			if ( !IsPersistent )
			{
				// A non-persistent chromatogram is first made persistent through its context;
				// without a context it stays as is but is still marked changed.
				var context = DefaultContextSearchStrategy.GetChromatogramContext(this);
				
				if (context != null)
					context.MakeChromatogramPersistent();
			}

			SetChromatogramModelChanged();
		}

		private void SetChromatogramModelChanged()
		{
			// Stored XML is invalidated before SetChanged so that commit regenerates it from the
			// model.
			Data.InvalidateXmlData();
			SetChanged();
		}

		public IChromatogramEditor CreateEditor()
		{
			// Throws rather than returning an editor when any IsEditable condition fails.
			if (IsEditable)
				return new ChromatogramEditor(this);
			else
				throw new InvalidOperationException(Resources.CannotEditChromatogram);
		}

		/// <summary>
		/// A chromatogram waiting to have its cache written must stay loaded.
		/// </summary>
		internal override bool CanUnloadDataAndChildren { get { return !ChromatogramCacheManager.IsRegisteredForCacheWrite( this ) && base.CanUnloadDataAndChildren; } }

		internal override void ReleaseData()
		{
			// Pending cache writes are cancelled before the data is released.
			ChromatogramCacheManager.UnregisterCacheWrite( this );
			base.ReleaseData();
		}

		internal override void DisposeData()
		{
			// Disposal cuts the injection binding and the cache registration, clears the error
			// model and hashes, then lets the base dispose the data.
			m_Context.ReleaseBindingToInjection();
			ChromatogramCacheManager.UnregisterCacheWrite( this );
			m_LocalErrorModel = null;
			ClearDependencyHashes();
			base.DisposeData();
		}

		#endregion

		#region DataItem Members

		protected override void ReloadImplementation( ItemReloadOptions options )
		{
			// Reload always keeps the item loaded, whatever options the caller passes.
			base.ReloadImplementation( options | ItemReloadOptions.KeepLoaded );
		}

		internal override void OnRollingBack()
		{
			// Incremented before the base rollback and decremented in OnRolledBack, so nested
			// rollbacks on one thread keep the count above zero.
			RollbackItemCount++;
			base.OnRollingBack();
		}

		internal override void OnRolledBack()
		{
			try
			{
				base.OnRolledBack();
			}
			finally
			{
				// The decrement sits in finally so a failing base rollback still restores the
				// count; the notification below is then skipped because the exception propagates.
				RollbackItemCount-- ;
			}

			// Notify the change after rollback has finished.

			if ( RollbackItemCount == 0 )
			{
				// Fires once, after the last item on this thread has rolled back; with two items
				// rolling back, the first completion leaves the count at 1 and notifies nothing.
				NotifyOtherChromatogramsAboutChange();
			}
		}
		#endregion

		#region IChromatogramInternal Members

		public void SetImported(string importType)
		{
			// Marks the model as imported and invalidates the stored XML, but does not call
			// SetChanged.
			Model.Imported = true;
			Model.ImportType = importType;
			Data.InvalidateXmlData();
		}

		internal ChromatogramMemento CreateMementoInternal()
		{
			// The peak list is made valid before the snapshot so the memento captures computed
			// results.
			m_Updater.AssureValidPeakList();
			return new ChromatogramMemento(this);
		}

		public object CreateMemento()
		{
			return CreateMementoInternal();
		}

		internal void RestoreFromMementoWithoutSettingChanged(object memento)
		{
			var peakListMemento = memento as ChromatogramMemento;
			// A null memento and a memento of another type or another chromatogram fail with
			// different exceptions.
			if (memento == null)
				throw new ArgumentNullException("memento");

			if (peakListMemento == null || peakListMemento.Chromatogram != this)
				throw new ArgumentException(Resources.ErrorInvalidMemento, "memento");

			// The memento's model becomes the live model; XML is restored only if it was valid
			// when captured, otherwise it is regenerated later.
			Data.ChromatogramModel = peakListMemento.Model;

			if(peakListMemento.IsXmlDataValid)
				Data.SetValidXmlData(peakListMemento.XmlData);
			else
				Data.InvalidateXmlData();

			// All events are marked pending and raised, because any part of the results may differ
			// after restoring.
			m_Events.SetAllEventsPending(true);
			m_Events.RaisePendingChangedEvents();
		}

		public void RestoreFromMemento(object memento)
		{
			RestoreFromMementoWithoutSettingChanged(memento);
			// Same restore, followed by SetChanged so the restored state is committed.
			SetChanged();
		}
		#endregion

		/// <summary>
		/// Snapshot of a chromatogram's model and stored XML, used to undo edits through
		/// RestoreFromMemento.
		/// </summary>
		internal class ChromatogramMemento
		{
			#region Properties and construction

			public string XmlData { get; private set; }
			public bool IsXmlDataValid { get; private set; }
			public Chromatogram Chromatogram { get; private set; }
			public ChromatogramModel Model { get; private set; }

			public ChromatogramMemento(Chromatogram chromatogram)
			{
				Chromatogram = chromatogram;

				var model = chromatogram.Model;
				// The model is cloned so later edits do not alter the snapshot; an erroneous model
				// keeps no computed data.
				Model = (ChromatogramModel)model.Clone();
				if (model.Error != null) Model.ClearComputedData();

				var data = chromatogram.Data;
				XmlData = data.XmlData;
				IsXmlDataValid = data.IsXmlDataValid;
			}
			#endregion
		}

		#region ICmFormattedSerializable Members

		public void WriteTo(ICmFormattedSerializationTarget target)
		{
			var serializeAsNotManipulated = ShouldSerializeAsNotManipulated(target);

			// The current model is saved, optionally replaced by a blank unmanipulated model for
			// writing, then put back.
			var conditionalModel = Model;

			if (serializeAsNotManipulated && Manipulated)
				Data.ChromatogramModel = new ChromatogramModel(this, ContextNavigationStrategy);

			// Peaks are made valid before the model writes itself so serialized results are
			// complete.
			m_Updater.AssureValidPeakList();
			Model.WriteTo(target);
			Data.ChromatogramModel = conditionalModel;
		}

		static bool ShouldSerializeAsNotManipulated(ICmFormattedSerializationTarget target)
		{
			var manipulated = target.Conditions.GetDefinedValue(SerializeAsNotManipulated);

			// An undefined condition counts as false.
			return manipulated == null ? false : (bool)manipulated;
		}

		ICmFormattedSerializable ICustomizablePreviousVersion.GetPreviousVersion()
		{
			var prevChromatogram = GetPreviousChromatogramVersion();
			
			ICmFormattedSerializable prevChromatogramSerializable = prevChromatogram as ICmFormattedSerializable;

			// A previous version is treated as unmanipulated when it does not exist or is not
			// manipulated.
			bool prevChromatogramShouldBeNonManipulated = prevChromatogram == null || !prevChromatogram.Manipulated;

			if(Manipulated && prevChromatogramShouldBeNonManipulated)
				prevChromatogramSerializable = new ConditionedFormattedSerializable(this, SerializeAsNotManipulated);

			return prevChromatogramSerializable;
		}

		IChromatogram GetPreviousChromatogramVersion()
		{
			IChromatogram prevChromatogram = null;

			// Takes the last entry in list order whose number is below the current version number;
			// null when none exists.
			var prevChromatogramVersionInfo = VersionInfoList.LastOrDefault(vi => vi.Number < VersionNumber);
			if (prevChromatogramVersionInfo != null)
				prevChromatogram = (IChromatogram)GetVersion(prevChromatogramVersionInfo.Number);
			return prevChromatogram;
		}

		#endregion

		#region Freezing results
		public void FreezeResults()
		{
			// Freezing in place uses this chromatogram as its own source with no peak name filter.
			CopyFrozenResultsFrom(this, null);
		}

		public void CopyFrozenResultsFrom(IFreezableChromatogram isource, Func<string, bool> includePeakNameAssignment)
		{
			if(isource == null)
				throw new ArgumentNullException("isource");

			// The interface argument is cast to the concrete type; the private overload does the
			// work.
			CopyFrozenResultsFrom((Chromatogram) isource, includePeakNameAssignment);
		}

		void CopyFrozenResultsFrom(Chromatogram source, Func<string, bool> includePeakNameAssignment)
		{
			// Use flags to determine which events must be raised.
			bool peaksChanged = false;
			bool manualAssignmentsChanged = false;
			bool hasFrozenResultsChanged = false;

			if ( source != this )
			{
				// Check if source contains the same signal.
				var injection = source.Injection;

				// Compatibility is checked only when the source belongs to another injection and
				// this chromatogram has one; both must share the inject time and time axis bounds
				// within Accuracy's epsilon.
				if(injection != Injection && Injection != null)
				{
					var sourceTimeAxis = source.Model.RawSignalReader.TimeAxis;
					var destTimeAxis = Model.RawSignalReader.TimeAxis;

					var sameSignal = injection != null && injection.InjectTime.Equals(Injection.InjectTime) &&
					                 Accuracy.EpsilonEquals( sourceTimeAxis.Min, destTimeAxis.Min ) &&
					                 Accuracy.EpsilonEquals( sourceTimeAxis.Max, destTimeAxis.Max );

					if (!sameSignal)
						throw new ArgumentException(Resources.IncompatibleSourceSignal, "source");
				}

				source.UpdateModelIfRequired();
				SetChromatogramModelChanged();
				// The source model is copied into this chromatogram, so its peaks replace the
				// current ones.
				Data.ChromatogramModel = new ChromatogramModel( source.Model, true );
				peaksChanged = true;
			}

			var model = Model;

			if ( !model.HasFrozenResults )
			{
				// Results must be current before they are frozen.
				UpdateModelIfRequired();

				// Note: Calling OnChanged() will cause an update, which makes it impossible to associate the frozen results with processing method results (e.g. blank run subtraction)!
				SetChromatogramModelChanged();

				using ( new InitializationScope( this ) )
				{
					if ( !model.HasPersistentError )
					{
						// Fix frozen component assignments.
						model.FrozenComponentAssignments.AddMany(model.Peaks.CreateManualComponentAssignments(includePeakNameAssignment));
						manualAssignmentsChanged = true;
					}
					else
					{
						// Delete broken chromatogram model.
						model.ClearPeaksAndBaselines();
						model.Error = null;
						peaksChanged = true;
					}
				}

				model.HasFrozenResults = true;
				// The imported flag is taken from the source model's
				// IsSequenceDisplayingReportResults.
				model.Imported = source.Model.IsSequenceDisplayingReportResults;

				// Invalidate signal - sample type may have changed!
				hasFrozenResultsChanged = true;
				model.InvalidateSignalReader();
			}

			// Frozen results get fixed dependency hashes, and any pending cache write is
			// cancelled.
			InitDependencyHashes();
			
			if ( peaksChanged )
				InvalidatePeakList();

			// A peak list invalidation already covers assignments, so assignments are invalidated
			// separately only when peaks did not change.
			if ( !peaksChanged && manualAssignmentsChanged )
				InvalidateComponentAssignments();

			if ( hasFrozenResultsChanged )
				OnPropertyChanged( HasFrozenResultsProperty );
		}

		public void ThawResults()
		{
			var model = Model;

			// Thawing a chromatogram without frozen results does nothing.
			if ( model.HasFrozenResults )
			{
				// Note: Calling OnChanged() will cause an update, which makes it impossible to associate the frozen results with processing method results (e.g. blank run subtraction)!
				SetChromatogramModelChanged();

				using ( new InitializationScope( this ) )
				{
					// Frozen assignments are dropped inside an initialization scope, then delay
					// time, blank subtraction and peaks are invalidated without raising their own
					// events before the property event.
					model.FrozenComponentAssignments.Clear();
				}

				model.HasFrozenResults = false;

				// Invalidate signal - we need to verify the actual sample type!
				InvalidateDelayTime( false );
				InvalidateBlankRunSubtraction( false );
				InvalidatePeakList();
				OnPropertyChanged( HasFrozenResultsProperty );
			}
		}
		#endregion

		#region IChromatogramInvalidationTarget Members

		// This method must not acquire the chromatogram-lock to avoid deadlocks!
		void IChromatogramInvalidationTarget.BindingToInjectionDisposed()
		{
			// Only clears the reference, so no lock is needed.
			m_Context.BindingToInjection = null;
		}

		void IChromatogramInvalidationTarget.SetError( Exception ex )
		{
			var model = Model;

			// Persistency has the highest priority.
			if ( !( model.Error is PersistentException ) )
				model.Error = ex;
		}
		#endregion

		#region IChromatogramEvents Members

		public void InvalidatePeakList()
		{
			// Each invalidation cancels a pending cache write first, so results about to become
			// stale are not written to the cache.
			ChromatogramCacheManager.UnregisterCacheWrite(this);
			m_Events.InvalidatePeakList();
		}

		public void InvalidateDelayTime( bool raiseEvents ) 
		{
			ChromatogramCacheManager.UnregisterCacheWrite( this );
			// The signal reader depends on the delay time, so it is invalidated together with it.
			Model.InvalidateSignalReader();
			m_Events.InvalidateDelayTime( raiseEvents );
		}

		public void InvalidateBlankRunSubtraction( bool raiseEvents )
		{
			ChromatogramCacheManager.UnregisterCacheWrite( this );
			m_Events.InvalidateBlankRunSubtraction( raiseEvents );
		}

		public void InvalidateComponentAssignments() 
		{	
			ChromatogramCacheManager.UnregisterCacheWrite( this );
			m_Events.InvalidateComponentAssignments();
		}

		public void InvalidatePrimaryResults()
		{
			ChromatogramCacheManager.UnregisterCacheWrite( this );
			m_Events.InvalidatePrimaryResults();
		}
		#endregion

		#region IChromatogramEventsPublisher Members

		ChromatogramModel IChromatogramEventsPublisher.Model { get { return Model; } }

		public ChromatogramState State { get { return m_StateStack.CurrentState; } }

		bool IChromatogramEventsPublisher.IsPeakListLocked { get { return IsPeakListLocked; } }
		bool IChromatogramEventsPublisher.ArePrimaryResultsLocked { get { return ArePrimaryResultsLocked; } }

		public void NotifyOtherChromatogramsAboutChange()
		{
			var hashProvider = ((IChromatogramInvalidationTarget)this).TryGetDependencyHashProvider();

			// Without a hash provider (no injection or method binding) nobody is notified.
			if (hashProvider == null)
				return;

			// Notifications are issued inside a DelayedChromatogramEvents scope that is disposed
			// after all of them.
			using (var delayedChromatogramEvents = new DelayedChromatogramEvents())
			{
				m_Context.NotifyOtherChromatogramsAboutPreviousRetentionChange();

				// A blank sample matters to other chromatograms only when matrix blank subtraction
				// is enabled in the processing method.
				if (Model.SampleType == SampleType.Blank && hashProvider.ProcessingMethod.MatrixBlankSubtractionEnabled)
					m_Context.NotifyOtherChromatogramsAboutChange();

				var channel = Channel;

				if ( channel.ComponentCopiedId != null )
				{
					// The channel's component is looked up by copied id; only a reference
					// component for retention triggers a further notification.
					var refComponent = hashProvider.ProcessingMethod.Components.FirstOrDefault(c => c.CopiedId == channel.ComponentCopiedId );

					if ( refComponent != null && refComponent.Retention.IsReferenceComponent )
						m_Context.NotifyOtherChromatogramsAboutChange();
				}
			}
		}

		EventHandler IChromatogramEventsPublisher.PeakListChanged { get { return PeakListChanged; } }
		EventHandler IChromatogramEventsPublisher.PrimaryResultsChanged { get { return PrimaryResultsChanged; } }
		EventHandler IChromatogramEventsPublisher.ComponentAssignmentsChanged { get { return ComponentAssignmentsChanged; } }
		#endregion

		#region IUpdatableChromatogram Members

		public void UpdateModel() { m_Updater.UpdateModel(); }

		public void UpdateThisModelOnly() { m_Updater.UpdateThisModelOnly(); }

		ChromatogramModel IUpdatableChromatogram.Model { get { return Model; } }

		public void BeginScope( ChromatogramState state ) { m_StateStack.BeginScope( state ); }

		public void EndScope( ChromatogramState state )
		{
			// Pending events are raised only when the state stack reports that this EndScope call
			// allows it.
			if ( m_StateStack.EndScope( state ) )
			{
				m_Events.RaisePendingChangedEvents();
			}
		}
		#endregion

		public DetectionParametersLocation DetectionSettings { get { return DetectionParametersLocation.GetLocation(Model); } }

		#region Additional Value Store

		public void AddAdditionalValue( ImportCategory category, string formulaId, object val )
		{
			// Only the Chromatogram category is stored; values for other categories are silently
			// ignored.
			switch ( category )
			{
				case ImportCategory.Chromatogram:
					UpdateModelIfRequired();

					var model = Model;
					// The value collection is created lazily on the first added value.
					if ( model.AdditionalChromatogramValues == null )
						model.AdditionalChromatogramValues = new AdditionalValueCollection();

					model.AdditionalChromatogramValues.Add( category, formulaId, val );
					break;
			}
		}

		public object GetAdditionalValue( ImportCategory category, string formulaId )
		{
			switch ( category )
			{
				case ImportCategory.Chromatogram:
					UpdateModelIfRequired();

					var model = Model;

					// Null is returned both for an unsupported category and when no value was ever
					// added.
					return model.AdditionalChromatogramValues == null ? null : model.AdditionalChromatogramValues.GetValue( category, formulaId );
				default:
					return null;
			}
		}

		public IEnumerable<Brimerel.ImportFramework.BaseImportFramework.Interfaces.IAdditionalValue> GetAdditionalValues(ImportCategory category)
		{
			switch (category)
			{
				case ImportCategory.Chromatogram:
					UpdateModelIfRequired();

					var model = Model;

					return model.AdditionalChromatogramValues == null ? null : model.AdditionalChromatogramValues.GetValues(category);
				default:
					return null;
			}
		}
		#endregion

		#region IChromatogramDependencyHashes Members

		/// <summary>
		/// Each dependency area has a current hash and a next hash; all start as
		/// DependencyHash.Empty.
		/// </summary>
		public DependencyHash NextPeakListDependencyHash { get; set; }
		public DependencyHash PeakListDependencyHash { get; set; }
		public DependencyHash NextPrimaryResultsDependencyHash { get; set; }
		public DependencyHash PrimaryResultsDependencyHash { get; set; }
		public DependencyHash NextComponentMatchDependencyHash { get; set; }
		public DependencyHash ComponentMatchDependencyHash { get; set; }
		public DependencyHash BlankRunSubtractionDependencyHash { get; set; }
		public DependencyHash NextBlankRunSubtractionDependencyHash { get; set; }
		public DependencyHash DelayTimeDependencyHash { get; set; }
		public DependencyHash NextDelayTimeDependencyHash { get; set; }

		void ClearDependencyHashes()
		{
			NextPeakListDependencyHash = DependencyHash.Empty;
			PeakListDependencyHash = DependencyHash.Empty;
			NextPrimaryResultsDependencyHash = DependencyHash.Empty;
			PrimaryResultsDependencyHash = DependencyHash.Empty;
			NextComponentMatchDependencyHash = DependencyHash.Empty;
			ComponentMatchDependencyHash = DependencyHash.Empty;
			NextBlankRunSubtractionDependencyHash = DependencyHash.Empty;
			BlankRunSubtractionDependencyHash = DependencyHash.Empty;
			DelayTimeDependencyHash = DependencyHash.Empty;
			NextDelayTimeDependencyHash = DependencyHash.Empty;
		}

		internal void InitDependencyHashesKeepCacheRegistration()
		{
			ClearDependencyHashes();

			// Frozen or imported results do not depend on processing inputs, so peak list, primary
			// results and component matching get fixed hashes for the maximum algorithm version.
			if (HasFrozenResults || UsesImportedResults)
			{
				PeakListDependencyHash = DependencyHashProvider.GetFixedPeakListHash(DependencyHashProvider.MaximumHashAlgorithmVersion);
				PrimaryResultsDependencyHash = DependencyHashProvider.GetFixedPrimaryResultsHash(DependencyHashProvider.MaximumHashAlgorithmVersion);
				ComponentMatchDependencyHash = DependencyHashProvider.GetFixedComponentMatchingHash(DependencyHashProvider.MaximumHashAlgorithmVersion);
			}
		}

		public void InitDependencyHashes()
		{
			InitDependencyHashesKeepCacheRegistration();

			// Unregister chromatogram for cache writes after dependency hashes have been initialized.
			ChromatogramCacheManager.UnregisterCacheWrite( this );
		}

		public ISignal BlankRunSignal { get { return Model.GetBlankRunSignal(); } }

		internal DependencyHash ComputePeakListHash(Version hashVersion)
		{
			var hashProvider = ((IChromatogramInvalidationTarget)this).TryGetDependencyHashProvider();

			// Null when no hash provider is reachable.
			if (hashProvider != null)
				return hashProvider.ComputePeakListHash(this, hashVersion);

			return null;
		}

		DependencyHashProvider IChromatogramInvalidationTarget.TryGetDependencyHashProvider()
		{
			// Walks context, injection binding and method binding; any missing link yields null.
			if (m_Context.AssureBindingToInjection())
			{
				var injectionBinding = m_Context.BindingToInjection;
				if (injectionBinding != null)
				{
					var methodBinding = injectionBinding.ProcessingMethodBinding;
					if (methodBinding != null)
						return methodBinding.DependencyHashProvider;
				}
			}

			return null;
		}

		double IChromatogramInvalidationTarget.CurrentDelayTime { get { return Model.DelayTime; } }

		DependencyHash IChromatogramInvalidationTarget.ManualAssignmentsHash { get { return Model.ManualAssignmentsHash; } }

		DependencyHash IChromatogramInvalidationTarget.PeakManipulationsHash { get { return Model.ManipulationHash; } }

		DependencyHashSet ICacheableChromatogram.ComputeDependencyHashes(Version hashVersion)
		{
			var hashProvider = ((IChromatogramInvalidationTarget)this).TryGetDependencyHashProvider();

			return hashProvider != null ? hashProvider.ComputeAllDependencyHashes(this, hashVersion) : null;
		}

		ChromatogramModel ICacheableChromatogram.Model { get { return Model; } }

		BlobDictionaryKey ICacheableChromatogram.LocalId { get { return BlobDictionaryKey.CreateForChannel(0x10000000u, Channel); } }

		#endregion

		#region ICacheableChromatogram Members

		public ISequence AssociatedSequence
		{
			get
			{
				// The chromatogram's own sequence is preferred; otherwise the injection's
				// sequence, or null when both are absent.
				var sequence = Sequence;
				if (sequence == null)
				{
					var injection = Injection;
					if(injection != null)
						return injection.Sequence;
				}

				return sequence;
			}
		}

		IInjection ICacheableChromatogram.AssociatedInjection { get { return Injection; } }

		bool ICacheableChromatogram.IsCachingDisabled
		{
			// Reflects whether cache data exists in a format that is not supported, which stops
			// caching.
			get { return Data.CacheDataInNotSupportedFormatAvailable; }
			set { Data.CacheDataInNotSupportedFormatAvailable = value; }
		}


		#endregion

		#region ISupportAdditionalValues Members

		/// <summary>
		/// Indicate that, if changed properties are only unversioned cache data, we must force the creation of a new unversioned data block in cache.
		/// </summary>
		internal override bool ForceUnversionedUpdate { get { return ItemStatus.ChangedPropertiesCategories == ItemPropertyCategories.CacheData; } }
		/// <summary>
		/// A cache-only change also leaves the last-update information untouched.
		/// </summary>
		internal override bool DoNotChangeLastUpdate { get { return ForceUnversionedUpdate; } }

		internal override IList<SharedItemAuditTrailEntry> GetNewAuditTrailEntries(CacheTransactionBase committingTransaction)
		{
			// An empty array means a cache-only change writes no audit entries.
			if ( ItemStatus.ChangedPropertiesCategories == ItemPropertyCategories.CacheData )
			{
				// Disable audit entries if only cache data has changed.
				return new SharedItemAuditTrailEntry[0];
			}

			return base.GetNewAuditTrailEntries(committingTransaction);
		}
		protected override ItemOperation GetCurrentAuditTrailOperation(ItemOperation defaultOperation)
		{
			var result = base.GetCurrentAuditTrailOperation(defaultOperation);

			// Replace operation if necessary
			var overrideOperation = ItemCache.TransactionContext as IOverrideCurrentAuditTrailOperation;
			if (overrideOperation != null)
				result = overrideOperation.GetCurrentAuditTrailOperation(this, result);

			return result;
		}
		#endregion

		/// <summary>
		/// Gets or sets the cache data.
		/// </summary>
		/// <value>The cache data.</value>
		public byte[] CacheData
		{
			get { return Data.CacheData.Target; }
			set
			{
				// The bytes are held by a strong reference, and only the cache data category is
				// marked changed.
				Data.CacheData.SetStrongReferenceTo(value);

				SetCacheDataChanged();
			}
		}

		/// <summary>
		/// Only the cache data category changes, so the commit stores the cache data without a new
		/// version or audit trail entry.
		/// </summary>
		void SetCacheDataChanged()
		{
			SetChanged(ItemPropertyCategories.CacheData);
		}

		#region ISpectralLibrarySearchHitListCacheProvider

		/// <summary>
		/// One hit list cache is shared by all chromatograms in the process.
		/// </summary>
		static readonly SpectralLibrarySearchHitListCache s_SpectralLibrarySearchHitListCache = new SpectralLibrarySearchHitListCache();
		object IServiceProvider.GetService(Type serviceType)
		{
			// Only ISpectralLibrarySearchHitListCache is served; any other service type yields
			// null.
			return serviceType == typeof(ISpectralLibrarySearchHitListCache) ? s_SpectralLibrarySearchHitListCache : null;
		}

		#endregion
	}
}
