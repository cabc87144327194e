using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Base class for Sample, BlankSample, ReferenceSample, QCSample and SST.
	/// The members provided here can be assumed to have the same semantic meanings in all these inheriting classes.
	/// This base class either is explicitly identified in code dealing with the samples,
	/// or as it is common for all of these classes anyway without need to know the particular type of the instance.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.InjectionResources")]
	[CmDataContract]
	public abstract class SampleBase<TData> : ParentItem<TData>, IInjection, ICustomFieldCompatible, ICacheDataProperty where TData : SampleData
	{
		#region Public Constants
		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string TypeDisplayName = "Type_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyType = "Type";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string CategoryDisplayName = "Category_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyCategory = "Category";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string StatusDisplayName = "Status_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyStatus = "Status";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string CommentDisplayName = "Comment_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyComment = "Comment";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string ConcentrationLevelDisplayName = "ConcentrationLevel_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyConcentrationLevel = "ConcentrationLevel";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string PositionDisplayName = "Position_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyPosition = "Position";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string InjectVolumeDisplayName = "InjectVolume_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyInjectVolume = "InjectVolume";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string InjectTimeDisplayName = "InjectTime_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyInjectTime = "InjectTime";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string SpikeGroupDisplayName = "SpikeGroup_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertySpikeGroup = "SpikeGroup";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string ProcessingMethodNameDisplayName = "ProcessingMethodName_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyProcessingMethod = "ProcessingMethod";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyProcessingMethodName = "ProcessingMethodName";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string InstrumentMethodNameDisplayName = "InstrumentMethodName_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyInstrumentMethod = "InstrumentMethod";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyInstrumentMethodName = "InstrumentMethodName";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string WeightDisplayName = "Weight_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyWeight = "Weight";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string DilutionFactorDisplayName = "DilutionFactor_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyDilutionFactor = "DilutionFactor";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string IstdAmountDisplayName = "IstdAmount_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyIstdAmount = "IstdAmount";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string ReplicateIdDisplayName = "ReplicateId_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyReplicateId = "ReplicateId";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string IdentificationDisplayName = "Identification_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyIdentification = "Identification";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string SingleInjectionLockedDisplayName = "SingleInjectionLocked_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertySingleInjectionLocked = "SingleInjectionLocked";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertySignals = "Signals";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyAuditTrail = "AuditTrail";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertySpectralFields = "SpectralFields";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyCustomFieldValues = "CustomFieldValues";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string GuidDisplayName = "Guid_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyGuid = "Guid";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string NumReinjectsDisplayName = "NumReinjects_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyNumberOfReinjections = "NumberOfReinjections";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string AutoDilutionRatioDisplayName = "AutoDilutionRatio_DisplayName";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyAutoDilutionRatio = "AutoDilutionRatio";

		/// <summary>
		/// Resource ID for the property display name.
		/// </summary>
		public const string IsRetentionTimeStandardDisplayName = "IsRetentionTimeStandard_DisplayName";

		/// <summary>
		/// Resource ID for the retention property display name.
		/// </summary>
		public const string IsRetentionTimeStandardDescription = "IsRetentionTimeStandard_Description";

		/// <summary>
		/// Name of the property.
		/// </summary>
		public const string PropertyIsRetentionTimeStandard = "IsRetentionTimeStandard";

		/// <summary>
		/// the raw data category of cm6 sample
		/// </summary>
		public const string ImportedCm6DataCategory = "ImportedCm6Data";

		/// <summary>
		/// the raw data category for cache data
		/// </summary>
		public const string CacheDataCategory = "CacheData";

		/// <summary>
		/// the name for the raw data item holding the chromatogram cache data (CM Exp....cch) for each sample
		/// </summary>
		public const string ComponentTraceChmCacheCustomRawItemName = "ChromatogramCacheData";
		#endregion

		#region Fields
		private static IList<System.Reflection.PropertyInfo> s_TypedSampleProperties;

		internal readonly Version TypeVersionWithSingleInjectionWorkflow = SchemaVersions.VersionWithSingleInjectionWorkflow;
		internal readonly Version TypeVersionWithInjectionGuid = SchemaVersions.VersionWithInjectionGuid;
		internal readonly Version TypeVersionWithSampleIRC = SchemaVersions.VersionWithSampleIRC;
		internal readonly Version TypeVersionWithMSData = SchemaVersions.VersionWithMSRawItem;

		internal static readonly Version TypeVersionWithCacheData = SchemaVersions.VersionWithCacheData;
		private static readonly Version TypeVersionWithCustomRawItem = SchemaVersions.VersionWithCustomRawItem;
		private static readonly object s_PropertySyncRoot = new object();
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new data container for the given item.
		/// </summary>
		protected abstract TData NewData(DataItem item);

		protected SampleBase(string name)
			: base(name)
		{
		}

		protected SampleBase(IInjection injection, string name)
			: base(injection, name)
		{
		}

		internal SampleBase(IInjection injection, System.Guid id, string name, IDataItemVersionInfo versionInfo)
			: base(injection, id, name, versionInfo)
		{
		}

		internal SampleBase(IInjection injection, long versionTransactionNumber)
			: base(injection, versionTransactionNumber)
		{
		}

		internal SampleBase(ItemCache cache, System.Guid id, System.Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
			: base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
		{
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Position of this item inside it's parent.
		/// </summary>
		public int RelativeId
		{
			get
			{
				RecentlyAccessed = true;
				return RelativeIdInternal;
			}
		}

		/// <summary>
		/// Move the item to a new position within the item manager.
		/// The item and the item manager must have write access.
		/// The parent of this item is either a sequence, a channel, or a folder.
		/// A sequence can contain only samples, blank samples, SST, reference samples, or QC samples.
		/// Therefore this item can only be moved into the items of a sequence.
		/// Moving it to anywhere else will fail.
		/// </summary>
		/// <param name="index">
		/// The move target index.
		/// A value of -1 moves the item to the end.
		/// </param>
		/// <param name="parent">
		/// New parent location item (ISequence or IFolder) to move the item to.
		/// </param>
		/// <param name="skipTypeChecks">
		/// if the parent is checked explicitly already, we can skip all type checks here
		/// </param>
		public void MoveTo(int index, IParentItem parent, bool skipTypeChecks = false)
		{
			RecentlyAccessed = true;
			MoveToInternal(index, parent, ParentChildRelationType.Unspecified, skipTypeChecks);
		}
		#endregion

		#region IInjection Members
		/// <summary>
		/// The sample or injection category.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = CategoryDisplayName, DescriptionId = "Category_Description")]
		public StringValue Category
		{
			get
			{
				return Data.Category;
			}
			set
			{
				SetChanged();
				Data.Category = value;
				OnPropertyChanged(PropertyCategory);
			}
		}

		/// <summary>
		/// The sample or injection type information.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = TypeDisplayName, DescriptionId = "Type_Description")]
		public NumericValue Type
		{
			get
			{
				return Data.Type;
			}
			set
			{
				SetChanged();
				Data.Type = value;
				OnPropertyChanged(PropertyType);
			}
		}

		/// <summary>
		/// The sample or injection status information.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = StatusDisplayName, DescriptionId = "Status_Description")]
		public NumericValue Status
		{
			get
			{
				return Data.Status;
			}
			set
			{
				SetChanged();
				Data.Status = value;
				OnPropertyChanged(PropertyStatus);
			}
		}

		/// <summary>
		/// A comment for the sample
		/// </summary>
		[GlobalizedProperty(DisplayNameId = CommentDisplayName, DescriptionId = "Comment_Description")]
		public StringValue Comment
		{
			get
			{
				return Data.Comment;
			}
			set
			{
				SetChanged();
				Data.Comment = value;
				OnPropertyChanged(PropertyComment);
			}
		}

		/// <summary>
		/// The concentration level
		/// </summary>
		[GlobalizedProperty(DisplayNameId = ConcentrationLevelDisplayName, DescriptionId = "ConcentrationLevel_Description")]
		public StringValue ConcentrationLevel
		{
			get
			{
				return Data.ConcentrationLevel;
			}
			set
			{
				SetChanged();
				Data.ConcentrationLevel = value;
				OnPropertyChanged(PropertyConcentrationLevel);
			}
		}

		/// <summary>
		/// The sample position
		/// </summary>
		[GlobalizedProperty(DisplayNameId = PositionDisplayName, DescriptionId = "Position_Description")]
		public StringValue Position
		{
			get
			{
				return Data.Position;
			}
			set
			{
				SetChanged();
				Data.Position = value;
				OnPropertyChanged(PropertyPosition);
			}
		}

		/// <summary>
		/// The volume injected
		/// </summary>
		[GlobalizedProperty(DisplayNameId = InjectVolumeDisplayName, DescriptionId = "InjectVolume_Description")]
		public NumericValue InjectVolume
		{
			get
			{
				return Data.InjectVolume;
			}
			set
			{
				SetChanged();
				Data.InjectVolume = value;
				OnPropertyChanged(PropertyInjectVolume);
			}
		}

		/// <summary>
		/// The time when this sample was injected.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = InjectTimeDisplayName, DescriptionId = "InjectTime_Description")]
		public DateTimeOffsetValue InjectTime
		{
			get
			{
				return Data.InjectTime;
			}
			set
			{
				SetChanged();
				Data.InjectTime = value;
				OnPropertyChanged(PropertyInjectTime);
			}
		}

		/// <summary>
		/// The spike group of this sample
		/// </summary>
		[GlobalizedProperty(DisplayNameId = SpikeGroupDisplayName, DescriptionId = "SpikeGroup_Description")]
		public StringValue SpikeGroup
		{
			get
			{
				return Data.SpikeGroup;
			}
			set
			{
				SetChanged();
				Data.SpikeGroup = value;
				OnPropertyChanged(PropertySpikeGroup);
			}
		}

		/// <summary>
		/// Processing method
		/// </summary>
		[ForwardNestedChangedEvents(false)]
		public IProcessingMethod ProcessingMethod
		{
			get
			{
				var pm = Parent as IProcessingMethod;
				if (pm != null)
					return pm;

				// The method is looked up by name in the parent sequence; an empty name or a name
				// not found gives null.
				if (Parent != null && Parent is ISequence &&	ProcessingMethodName.Value != String.Empty)
				{
					var processingMethods = ((ISequence)Parent).ProcessingMethods;
					return processingMethods.ContainsKey(ProcessingMethodName.Value) ? processingMethods[ProcessingMethodName.Value] : null;
				}

				return null;
			}
			set
			{
				// Assigning a method requires it to share this sample's parent; null clears the
				// name.
				if (value == null)
				{
					ProcessingMethodName.Value = String.Empty;
				}
				else if (value.Parent == Parent)
				{
					ProcessingMethodName.Value = value.Name;
				}
				else
				{
					throw new InvalidOperationException("The processing method must be located in the sequence the sample belongs to.");
				}
			}
		}

		/// <summary>
		/// Name of the processing method
		/// </summary>
		[GlobalizedProperty(DisplayNameId = ProcessingMethodNameDisplayName, DescriptionId = "ProcessingMethodName_Description")]
		public StringValue ProcessingMethodName
		{
			get
			{
				return Data.ProcessingMethodName;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				var parentPM = Parent as IProcessingMethod;
				if (parentPM != null)
				{
					// A sample under a processing method must keep that method's name; any other
					// name throws.
					if (!parentPM.Name.Equals(value.Value))
					{
						throw new InvalidOperationException();
					}
				}
				SetChanged();
				Data.ProcessingMethodName = value;
				OnPropertyChanged(PropertyProcessingMethodName);
				OnPropertyChanged(PropertyProcessingMethod);
			}
		}

		/// <summary>
		/// Instrument method
		/// </summary>
		[ForwardNestedChangedEvents(false)]
		public IInstrumentMethod InstrumentMethod
		{
			get
			{
				var parentSeq = Parent as ISequence;
				if (parentSeq == null || InstrumentMethodName.Value == String.Empty)
				{
					return null;
				}
				var instrumentMethods = parentSeq.InstrumentMethods;
				return instrumentMethods.ContainsKey(InstrumentMethodName.Value) ? instrumentMethods[InstrumentMethodName.Value] : null;
			}
			set
			{
				if (value == null)
				{
					InstrumentMethodName.Value = String.Empty;
				}
				else if (value.Parent == Parent)
				{
					InstrumentMethodName.Value = value.Name;
				}
				else
				{
					throw new InvalidOperationException("The instrument method must be located in the sequence the sample belongs to.");
				}
			}
		}

		/// <summary>
		/// Name of the instrument method
		/// </summary>
		[GlobalizedProperty(DisplayNameId = InstrumentMethodNameDisplayName, DescriptionId = "InstrumentMethodName_Description")]
		public StringValue InstrumentMethodName
		{
			get
			{
				return Data.InstrumentMethodName;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				SetChanged();
				Data.InstrumentMethodName = value;
				OnPropertyChanged(PropertyInstrumentMethodName);
				OnPropertyChanged(PropertyInstrumentMethod);
			}
		}

		/// <summary>
		/// Sample weight
		/// </summary>
		[GlobalizedProperty(DisplayNameId = WeightDisplayName, DescriptionId = "Weight_Description")]
		public NumericValue Weight
		{
			get
			{
				return Data.Weight;
			}
			set
			{
				SetChanged();
				Data.Weight = value;
				OnPropertyChanged(PropertyWeight);
			}
		}

		/// <summary>
		/// Dilution factor
		/// </summary>
		[GlobalizedProperty(DisplayNameId = DilutionFactorDisplayName, DescriptionId = "DilutionFactor_Description")]
		public NumericValue DilutionFactor
		{
			get
			{
				return Data.DilutionFactor;
			}
			set
			{
				SetChanged();
				Data.DilutionFactor = value;
				OnPropertyChanged(PropertyDilutionFactor);
			}
		}

		/// <summary>
		/// IS amount
		/// </summary>
		[GlobalizedProperty(DisplayNameId = IstdAmountDisplayName, DescriptionId = "IstdAmount_Description")]
		public NumericValue IstdAmount
		{
			get
			{
				return Data.IstdAmount;
			}
			set
			{
				SetChanged();
				Data.IstdAmount = value;
				OnPropertyChanged(PropertyIstdAmount);
			}
		}

		/// <summary>
		/// identification
		/// </summary>
		[GlobalizedProperty(DisplayNameId = IdentificationDisplayName, DescriptionId = "Identification_Description")]
		public StringValue Identification
		{
			get
			{
				return Data.Identification;
			}
			set
			{
				SetChanged();
				Data.Identification = value;
				OnPropertyChanged(PropertyIdentification);
			}
		}

		/// <summary>
		/// replicate ID
		/// </summary>
		[GlobalizedProperty(DisplayNameId = ReplicateIdDisplayName, DescriptionId = "ReplicateId_Description")]
		public StringValue ReplicateId
		{
			get
			{
				return Data.ReplicateId;
			}
			set
			{
				SetChanged();
				Data.ReplicateId = value;
				OnPropertyChanged(PropertyReplicateId);
			}
		}

		/// <summary>
		/// Flag wether given vial should be one-time-only
		/// </summary>
		[GlobalizedProperty(DisplayNameId = SingleInjectionLockedDisplayName, DescriptionId = "SingleInjectionLocked_Description")]
		public bool SingleInjectionLocked
		{
			get
			{
				return Data.SingleInjectionLocked;
			}
			set
			{
				SetChanged();
				Data.SingleInjectionLocked = value;
				OnPropertyChanged(PropertySingleInjectionLocked);
			}
		}

		/// <summary>
		/// Returns the log entry which has locked the sample.
		/// </summary>
		[ForwardNestedChangedEvents(false)]
		public ITransactionLogEntry SingleInjectionLockLogEntry
		{
			get
			{
				return Data.SingleInjectionLockLogEntry;
			}
		}

		/// <summary>
		/// remove injection data recorded during acquisition
		/// </summary>
		/// <param name="implicitUpdate">specifies whether to mark this item's changed properties as implicitly updated</param>
		public void ResetAcquisitionState(bool implicitUpdate = false)
		{
			// Records whether general properties were already changed before the reset, so an
			// implicit reset only removes the General flag it set itself and keeps changes the
			// user made explicitly.
			var alreadyChangedObservableProperties = (ItemStatus.ChangedPropertiesCategories & ItemPropertyCategories.General) != 0;

			if (SingleInjectionLocked)
				SingleInjectionLocked = false;

			if ((double)Status != 0d)
				Status.Value = 0d;
			if (InjectTime.Value != null)
				InjectTime.Value = null;
			// A null count is also reset to 0, so the field always ends up holding a real zero.
			if (NumberOfReinjections.Value != 0 || NumberOfReinjections.Value == null)
				NumberOfReinjections.Value = 0;
			if (!string.IsNullOrEmpty(Guid.Value))
				Guid.Value = string.Empty;
			if (AutoDilutionRatio.Value != 0 || AutoDilutionRatio.Value == null)
				AutoDilutionRatio.Value = 0;
			if (implicitUpdate)
			{
				if (!alreadyChangedObservableProperties) // don't force state change if were already changed explicitly
					ItemStatus.ChangedPropertiesCategories &= ~ItemPropertyCategories.General;
				ItemStatus.ChangedPropertiesCategories |= ItemPropertyCategories.Implicit;
			}
		}

		/// <summary>
		/// List of signals measured during the injection.
		/// </summary>
		public ISignalList Signals
		{
			get
			{
				return Children.Signals;
			}
		}

		/// <summary>
		/// The audit trail of this sample if sample auditing is enabled.
		/// Returns the first audit trail, or null if there is none.
		/// </summary>
		[ForwardNestedChangedEvents(false)]
		public IAuditTrail AuditTrail
		{
			get
			{
				var auditTrails = Children.AuditTrails;
				return auditTrails.Count == 0 ? null : auditTrails[0];
			}
		}

		/// <summary>
		/// List of additional spectral fields of the injection.
		/// </summary>
		public ISpectralFieldList SpectralFields
		{
			get
			{
				return Children.SpectralFields;
			}
		}

		/// <summary>
		/// List of MS-related raw items of this sample.
		/// </summary>
		public IMSRawItemList MSRawItems
		{
			get { return Children.MSRawItems; }
		}

		/// <summary>
		/// The object that contains definition of custom fields added to the sample.
		/// </summary>
		public ICustomFieldValueCollection CustomFieldValues
		{
			get
			{
				return Data.CustomFieldValues;
			}
		}

		/// <summary>
		/// A unique session wide identification for each injection
		/// </summary>
		[GlobalizedProperty(DisplayNameId = GuidDisplayName, DescriptionId = "Guid_Description")]
		public StringValue Guid
		{
			get
			{
				return Data.Guid;
			}
			set
			{
				SetChanged();
				Data.Guid = value;
				OnPropertyChanged(PropertyGuid);
			}
		}

		/// <summary>
		/// The number of times that this sample has been lost and reinjected since acquisition start
		/// </summary>
		[GlobalizedProperty(DisplayNameId = NumReinjectsDisplayName, DescriptionId = "NumReinjects_Description")]
		public NumericValue NumberOfReinjections
		{
			get
			{
				return Data.NumberOfReinjections;
			}
			set
			{
				SetChanged();
				Data.NumberOfReinjections = value;
				OnPropertyChanged(PropertyNumberOfReinjections);
			}
		}

		/// <summary>
		/// Indicates wether this sample or QC sample are to be used as Retention Time Standards.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = IsRetentionTimeStandardDisplayName, DescriptionId = IsRetentionTimeStandardDescription)]
		[System.ComponentModel.Bindable(true)]
		public bool IsRetentionTimeStandard
		{
			get
			{
				return Data.IsRetentionTimeStandard;
			}
			set
			{
				// When item is deleted, the underlying data is destroyed and the property returns default values.
				if (Data != null)
				{
					SetChanged();
					Data.IsRetentionTimeStandard = value;
					OnPropertyChanged(PropertyIsRetentionTimeStandard);
				}
			}
		}

		/// <summary>
		/// The calculated value of the AutoDilutionRatio
		/// </summary>
		[GlobalizedProperty(DisplayNameId = AutoDilutionRatioDisplayName, DescriptionId = "AutoDilutionRatio_Description")]
		public NumericValue AutoDilutionRatio
		{
			get
			{
				// When item is deleted, the underlying data is destroyed and the property returns default values.
				return Data != null ? Data.AutoDilutionRatio : null;
			}
			set
			{
				// When item is deleted, the underlying data is destroyed and the property returns default values.
				if (Data != null)
				{
					SetChanged();
					Data.AutoDilutionRatio = value;
					OnPropertyChanged(PropertyAutoDilutionRatio);
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns true if this sample has any raw data.
		/// </summary>
		/// <returns>True if there is raw data.</returns>
		public bool HasRawData()
		{
			return AuditTrail != null || Signals.Count > 0 || SpectralFields.Count > 0 || MSRawItems.Count > 0;
		}

		/// <summary>
		/// Load all the data of the sample at once instead of retrieving it separately.
		/// </summary>
		/// <param name="bulkLoad">true to do one bulk load, false to load data only.</param>
		public void LoadData(bool bulkLoad)
		{
			// An item with loaded data returns before the cache clean-up below, so a dead cache is
			// not brought back to life.
			if (DataLoaded)
				return; // Nothing to do. Don't re-activate dead cache in cache clean up below.

			Cache.CleanUp(); // Remove any dead items before update

			// Bulk-Loading raw data is available for SampleBase objects.
			if (Parent == null || Cache.IsServerInternal || Moved)
				bulkLoad = false;
			else
			{
				var parentInternalParent = Parent as IParentItemInternal;

				// Additionally, bulk read is only available if the sample is a child of the parent:
				// The batch object expects all children of the parent item, which is not the case
				// if for example the sample's parent is temporarily changed by a transaction.
				bool childrenLoaded = parentInternalParent.ChildrenLoaded;
				// When the sample is not among its parent's children, for example while a
				// transaction has reparented it, bulk loading is skipped. A child collection
				// loaded only by this check is thrown away again so the parent's loaded state
				// stays as it was.
				if (!Parent.Children.Any(child => child.Equals(this)))
				{
					bulkLoad = false;
					if (!childrenLoaded)
						parentInternalParent.DisposeChildCollection();
				}
			}

			if (bulkLoad)
			{
				var samples = new List<IDataItem>();
				try
				{
					// Get references to all Samples/SSTs that don't have loaded data.
					// If we're in a transaction, only do this for samples in the current transaction.
					// This is OK because transactions don't allow sharing samples.
					IItemList containingList = ContainingList;
					foreach (var item in containingList)
					{
						var itemBase = item as DataItem;
						// Only siblings whose data is not loaded are collected, and a sibling
						// inside a transaction is collected only when it is this sample, so no
						// data is loaded into another transaction's item.
						if (!itemBase.DataLoadedNoRenew && (item.Transaction == null || Equals(item)))
							samples.Add(item);
					}

					// Now create empty data items in the references. The SampleData objects are needed
					// to store the data that is loaded subsequently. They don't need to have property values.
					// The Initialize method sets their type version and type prefix, thereby ensuring compatibility
					// with old data items.
					foreach (IDataItem sample in samples)
					{
						var sampleBase = sample as SampleBase<TData>;
						// Each collected sample gets an empty data object before the adapter fills
						// it; InitDataAfterNew sets the type version and prefix so older stored
						// items stay readable.
						sampleBase.Data = NewData(sample as DataItem);
						sampleBase.MayBeOutdated = false;
						sampleBase.InitDataAfterNew();
					}

					// Load all the data at once...
					var adapter = ConnectionAdapter as IDataSourceAdapter;
					adapter.LoadChildrenData(Parent, samples, ParentRelation);

					// ...and initialize each sample with version specific data
					foreach (IDataItem sample in samples)
					{
						var sampleBase = sample as SampleBase<TData>;
						sampleBase.InitDataAfterLoadOrCreate();
						// BulkLoaded items were flagged as BulkLoading and therefore saved no original values.
						// Need to do that now.
						sampleBase.KeepOriginalData();
					}
				}
				catch
				{
					// Revert data items to "no data" on exception
					foreach (IDataItem sample in samples)
					{
						var sampleBase = sample as SampleBase<TData>;
						if (sampleBase != null)
							sampleBase.Data = null;
					}
					throw;
				}
			}
			else
			{
				base.LoadData();
			}
		}
		#endregion

		#region ICustomFieldCompatible Members
		/// <inheritdoc />
		ICustomFieldValueCollection ICustomFieldCompatible.CustomFieldValues { get { return CustomFieldValues; } }
		#endregion

		/// <summary>
		/// Current type version of item.
		/// </summary>
		public override Version CurrentTypeVersion
		{
			// Checks run from the newest schema feature down and return the first one the sample
			// uses, so the item is stored with the lowest type version that can hold its data. A
			// stored version newer than the custom raw item version is kept as is, so opening a
			// newer file does not lower its version.
			get
			{
				// keep later type version of an opened newer file
				if (BaseData.StoredTypeVersion > TypeVersionWithCustomRawItem)
					return BaseData.StoredTypeVersion;

				// otherwise test the internal properties
				// custom raw items
				if (CustomRawItems.Any<ICustomRawItem>() || // if one item is present...
					Data?.ExtensibleData != null && Data.ExtensibleData.IsDefault == false) // or an item is scheduled
					return TypeVersionWithCustomRawItem;

				if (CacheData != null) // chm cache raw data
					return TypeVersionWithCacheData;

				if (NumberOfReinjections.Value.HasValue && NumberOfReinjections.Value > 0)
				{
					return TypeVersionWithSampleIRC;
				}

				if (Data.AdditionalItemData != null
					&& Data.AdditionalItemData.IsSerializationToDatabaseRequired)
				{
					return DataItem.TypeVersionWithUnversionedAdditionalItemData;
				}

				if (MSRawItems.Any<IMSRawItem>())
					return TypeVersionWithMSData;

				if (!string.IsNullOrEmpty(Guid.UncheckedValue))
					return TypeVersionWithInjectionGuid;

				// A sample that uses none of the checked features is stored at the minimum
				// version; only a single injection lock then needs the single injection workflow
				// version.
				if (!SingleInjectionLocked)
					return MinimumTypeVersion;
				
				return TypeVersionWithSingleInjectionWorkflow;
			}
		}

		/// <inheritdoc />
		internal override bool ForceUnversionedUpdate
		{
			get
			{
				// An update that changes only cache data is stored unversioned; it also leaves the
				// last-update time alone and, through GetNewAuditTrailEntries, writes no audit
				// trail entries.
				return ItemStatus.ChangedPropertiesCategories == ItemPropertyCategories.CacheData;
			}
		}

		/// <inheritdoc />
		internal override bool DoNotChangeLastUpdate
		{
			get { return ForceUnversionedUpdate; }
		}

		/// <inheritdoc />
		internal override IList<SharedItemAuditTrailEntry> GetNewAuditTrailEntries(CacheTransactionBase committingTransaction)
		{
			// cache data only needn't to be audited
			if (ItemStatus.ChangedPropertiesCategories == ItemPropertyCategories.CacheData)
				return new SharedItemAuditTrailEntry[0];

			return base.GetNewAuditTrailEntries(committingTransaction);
		}

		/// <inheritdoc />
		internal override void WriteDataToHashStream(IHashWriter writer)
		{
			base.WriteDataToHashStream(writer);
			writer.WriteInt(RelativeId);
			writer.WriteString(Category.UncheckedValue);
			writer.WriteDouble(Type.UncheckedValue);
			writer.WriteString(Comment.UncheckedValue);
			writer.WriteString(ConcentrationLevel.UncheckedValue);
			writer.WriteString(Position.UncheckedValue);
			writer.WriteDouble(InjectVolume.UncheckedValue);
			writer.WriteString(SpikeGroup.UncheckedValue);
			writer.WriteString(ProcessingMethodName.UncheckedValue);
			writer.WriteString(InstrumentMethodName.UncheckedValue);
			writer.WriteDouble(Weight.UncheckedValue);
			writer.WriteDouble(DilutionFactor.UncheckedValue);
			writer.WriteDouble(IstdAmount.UncheckedValue);
			writer.WriteString(Identification.UncheckedValue);
			writer.WriteString(ReplicateId.UncheckedValue);
			// The lock status is hashed only when it is not Unlocked, so unlocked items produce
			// the same hash as items written before lock status existed.
			if (Data.LockedStatus != InjectionLockedStatus.Unlocked)
				writer.WriteEnum(Data.LockedStatus);
			writer.WriteObject(CustomFieldValues);
			if (Data.ExtensibleInjectionData != null && !Data.ExtensibleInjectionData.IsDefault)
				Data.ExtensibleInjectionData.AddToHash(writer);
			// SingleInjectionLocked is versioned
		}

		/// <inheritdoc />
		internal override void WriteUnversionedDataToHashStream(IHashWriter writer)
		{
			base.WriteUnversionedDataToHashStream(writer);
			writer.WriteDouble(Status.UncheckedValue);
			// The hash format depends on the mode: when verifying, hashes written before Version2
			// used the plain DateTimeOffset and must be reproduced that way; when writing, the
			// corrected time form is always used, so the writer is told it needs at least
			// Version2.
			if (writer.IsVerifying)
			{
				if (writer.Method < ItemHashMethod.Version2)
				{
					writer.WriteDateTimeOffset(InjectTime.UncheckedValue);
				}
				else
				{
					InjectTime.AddTimeToHashCorrect(writer);
				}
			}
			else
			{
				InjectTime.AddTimeToHashCorrect(writer);
				writer.NeedAtLeast(ItemHashMethod.Version2);
			}
			// Guid, reinjection count and cache data are hashed only when they hold a value, so
			// items committed without them keep the hash they had under older hash methods.
			if (!string.IsNullOrEmpty(Guid.UncheckedValue))
			{
				writer.WriteString(Guid.UncheckedValue);
				if (!writer.IsVerifying)
				{
					writer.NeedAtLeast(ItemHashMethod.Version2);
				}
			}
			if (NumberOfReinjections.Value.HasValue && NumberOfReinjections.Value > 0)
			{
				writer.WriteDouble(NumberOfReinjections.Value); // No hash data if there were no reinjections (for backward compatibility) 
				if (!writer.IsVerifying)
				{
					writer.NeedAtLeast(ItemHashMethod.Version2);
				}
			}

			// NB: Take precautions when adding new unversioned properties to not break backward compatibility:
			// - Values should never be updated after having been committed
			// - Properties should only be hashed if there is an actual value (see NumberOfReinjections)

			var cacheData = GetOrLoadCacheData(); // make sure raw data is read into memory 
			if (cacheData != null)
			{
				writer.WriteBytes(cacheData);
				if (!writer.IsVerifying)
				{
					writer.NeedAtLeast(ItemHashMethod.Version2);
				}
			}
		}

		/// <summary>
		/// Adds data that pertains to the item at the time of the commit during which it is modified in a way that is versioned.
		/// </summary>
		/// <param name="writer">the hash writer</param>
		/// <param name="currentLogicalTransaction">the current logical transaction used to adapt the hashes of logically independent channel injection lock transactions to the transaction committing the injection data.</param>
		internal override void WriteVersionedDataToHashStreamOnCommit(IHashWriter writer, ITransactionLogEntry currentLogicalTransaction)
		{
			base.WriteVersionedDataToHashStreamOnCommit(writer, currentLogicalTransaction);
			// A sample locked in this commit has no log entry of its own yet, so the committing
			// logical transaction stands in and the hash ties the lock to that transaction.
			if (SingleInjectionLocked)
			{
				var logEntry = SingleInjectionLockLogEntry ?? currentLogicalTransaction;
				writer.WriteObject(logEntry);
			}
		}

		/// <inheritdoc/>
		internal override bool ModifiesVersionedHashOnCommit
		{
			get
			{
				return SingleInjectionLocked;
			}
		}

		/// <summary>
		/// Data file path on current storage path.
		/// </summary>
		internal override string Path
		{
			get
			{
				// The file path is the parent's path plus the relative id and extension, for
				// example "seq/3.smp" for RelativeId 3 under "seq" with extension "smp".
				return (Parent == null ? String.Empty : ((DataItem)Parent).Path + "/")
					   + RelativeId + "." + Extension;
			}
		}

		/// <summary>
		/// Data file path in on storage backup path.
		/// </summary>
		internal override string OldPath
		{
			get
			{
				string p = null;
				IParentItem effectiveParent = OldParentIsValid ? OldParent : Parent;

				if (effectiveParent == null)
					p = String.Empty;
				else
				{
					var dataItem = effectiveParent as DataItem;
					if (dataItem != null)
						p = dataItem.OldPath + "/";
				}

				// An OldRelativeId of -1 means the id has not changed, so the current one is used.
				int rid = (OldRelativeId != -1) ? OldRelativeId : RelativeId;
				return p + rid + "." + Extension;
			}
		}

		/// <summary>
		/// Loads data entity of item.
		/// </summary>
		protected override void LoadData()
		{
			LoadData(bulkLoad: true);
		}

		/// <summary>
		/// Checks whether the item and its sibling samples are outdated.
		/// </summary>
		protected override void CheckIfOutdated()
		{
			// The flags are cleared before the check so a re-entrant call returns at once.
			// Siblings are checked in the same pass because samples are refreshed together with
			// their parent container.
			if (MayBeOutdated)
			{
				MayBeOutdated = false;
				MayBeDeleted = false;
				CheckIfOutdatedImplementation();

				// Update status of sibling items explicitly - samples are updated with parent container
				if (Parent != null && ConnectionAdapter != null)
				{
					var siblingItems = ContainingList;
					foreach (DataItem item in siblingItems)
					{
						if (item.MayBeOutdated)
						{
							item.MayBeOutdated = false;
							item.MayBeDeleted = false;
							item.CheckIfOutdatedImplementation();
						}
					}
				}
			}
		}

		/// <inheritdoc />
		protected override void InitDataAfterNew()
		{
			base.InitDataAfterNew();
			Data.Initialize(this);
		}

		/// <inheritdoc />
		protected override void InitDataAfterLoadOrCreate()
		{
			base.InitDataAfterLoadOrCreate();
			Data.SingleInjectionLockedPrevious = SingleInjectionLocked;

			RegisterComplexPropertyEvents();
		}

		/// <summary>
		/// Unique String Key used for caching - sample relative id
		/// </summary>
		internal override string DictionaryKey
		{
			get
			{
				return RelativeId.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <inheritdoc />
		internal override bool IsKeyedByName
		{
			get { return false; }
		}

		/// <inheritdoc />
		protected override void RegisterComplexPropertyEvents()
		{
			Data.EventForwarders.Add(new SampleProcessingMethodNameChangedEventForwarder(Data.OnNestedPropertyChanged, ProcessingMethodName));
			Data.EventForwarders.Add(new SampleInstrumentMethodNameChangedEventForwarder(Data.OnNestedPropertyChanged, InstrumentMethodName));

			CustomFieldValues.CustomFieldValueChanged += CustomFieldValueChangedHandler;

			base.RegisterComplexPropertyEvents();
		}

		/// <inheritdoc />
		internal override void DisposeData()
		{
			if (DataLoaded)
				CustomFieldValues.CustomFieldValueChanged -= CustomFieldValueChangedHandler;
			base.DisposeData();
		}

		/// <inheritdoc />
		internal override void AdjustCustomValues(bool recursionHint)
		{
			if (!DataLoaded)
				return;//the data was never loaded so we apparently don't have to do anything

			// With no parent the sample is being moved between sequences, so each custom field
			// value is cloned and the sample no longer shares value objects with its old
			// container.
			if (ParentInternal == null)
			{
				// Clone the field values when moving samples from one sequence to another
				if (DataLoaded)
				{
					var customFieldValues = CustomFieldValues as CustomFieldValueCollection;
					for (var i = 0; i < customFieldValues.Count; i++)
					{
						var oldCustomFieldValue = customFieldValues[i];
						var newCustomFieldValue = (CustomFieldValue)oldCustomFieldValue.Clone();
						customFieldValues[i] = newCustomFieldValue;
					}
				}
			}
			else // Sequence values
			{
				var customFieldCompatible = (ICustomFieldCompatible)this;
				var customFieldValues = customFieldCompatible.CustomFieldValues as CustomFieldValueCollection;

				var fields = ((ISampleParent)ParentInternal).SampleCustomFields;
				// Values whose field the parent no longer defines are removed only on the
				// top-level pass; the list is copied first because removing while enumerating
				// would throw.
				if (!recursionHint) //clean up no longer existing custom fields
				{
					// Copy to avoid collection changed exception
					var fieldValuesToRemove = customFieldValues.Where(value => !fields.Contains(value.CustomField.MappingName)).ToList();
					foreach (var customFieldValue in fieldValuesToRemove)
						customFieldValues.Remove(customFieldValue);
				}
				foreach (ICustomField field in fields)
				{
					if (customFieldValues.ContainsMappingName(field.MappingName))
					{
						var customFieldValue = customFieldValues[field.MappingName] as CustomFieldValue;
						// When the parent's field definition has been replaced, the value is bound
						// to the new field and converted to its first type definition; fallback
						// and value adjustment happen only on the top-level pass.
						if (customFieldValue.CustomField != field)
						{
							var type = field.TypeDefinitionCollection.Values.First();
							customFieldValue.CustomField = field;
							var object_value = customFieldValue.Value;

							var numeric_value = object_value as NumericValue;
							var string_value = object_value as StringValue;
							var DateTime_value = object_value as DateTimeValue;
							var range_value = object_value as NumericRange;
							if (numeric_value != null) numeric_value.ChangeType(type, !recursionHint, !recursionHint);
							else if (string_value != null) string_value.ChangeType(type, !recursionHint, !recursionHint);
							else if (DateTime_value != null) DateTime_value.ChangeType(type, !recursionHint, !recursionHint);
							else if (range_value != null) range_value.ChangeType(type, !recursionHint, !recursionHint);
						}
					}
					else
					{
						// A field the parent defines but the sample lacks gets a new value with
						// that field's defaults.
						var customField = new CustomFieldValue(field);
						customFieldValues.Add(customField);
					}
				}
			}
		}

		/// <inheritdoc />
		internal override void AdjustTypeSystemProperties(bool recursionHint)
		{
			// With no parent each value gets a private clone of its current type, so it no longer
			// follows a shared definition. With a parent every field takes the type definitions of
			// the parent's sample fields.
			if (ParentInternal == null)
			{
				if (DataLoaded)
				{
					// Reset type definition for changed item
					Comment		.ChangeType(Comment.		ChromeleonType.Clone() as IType, changeBindingType: false);
					Category	.ChangeType(Category.		ChromeleonType.Clone() as IType, changeBindingType: false);
					ConcentrationLevel.ChangeType(ConcentrationLevel.ChromeleonType.Clone() as IType, changeBindingType: false);
					Type		.ChangeType(Type.			ChromeleonType.Clone() as IType, changeBindingType: false);
					Status		.ChangeType(Status.			ChromeleonType.Clone() as IType, changeBindingType: false);
					Position	.ChangeType(Position.		ChromeleonType.Clone() as IType, changeBindingType: false);
					InjectVolume.ChangeType(InjectVolume.	ChromeleonType.Clone() as IType, changeBindingType: false);
					InjectTime	.ChangeType(InjectTime.		ChromeleonType.Clone() as IType, changeBindingType: false);
					SpikeGroup	.ChangeType(SpikeGroup.		ChromeleonType.Clone() as IType, changeBindingType: false);
					ProcessingMethodName.ChangeType(ProcessingMethodName.ChromeleonType.Clone() as IType, changeBindingType: false);
					InstrumentMethodName.ChangeType(InstrumentMethodName.ChromeleonType.Clone() as IType, changeBindingType: false);
					Weight		.ChangeType(Weight.			ChromeleonType.Clone() as IType, changeBindingType: false);
					DilutionFactor.ChangeType(DilutionFactor.ChromeleonType.Clone() as IType, changeBindingType: false);
					IstdAmount	.ChangeType(IstdAmount.		ChromeleonType.Clone() as IType, changeBindingType: false);
					Identification.ChangeType(Identification.ChromeleonType.Clone() as IType, changeBindingType: false);
					ReplicateId	.ChangeType(ReplicateId.	ChromeleonType.Clone() as IType, changeBindingType: false);
					Guid.		ChangeType(Guid.			ChromeleonType.Clone() as IType, changeBindingType: false);
					NumberOfReinjections.ChangeType(NumberOfReinjections.ChromeleonType.Clone() as IType, changeBindingType: false);
					// AutoDilutionRatio returns null once the data is destroyed, so it is checked
					// before use.
					if (AutoDilutionRatio != null)
						AutoDilutionRatio.ChangeType(AutoDilutionRatio.	ChromeleonType.Clone() as IType, changeBindingType: false);
				}
			}
			else
			{
				bool allowFallback = !recursionHint;
				var parentSampleParent = (ISampleParent)ParentInternal;
				var fields = parentSampleParent.SampleFields;
				Comment			.ChangeType(fields[PropertyComment		].TypeDefinitionCollection[PropertyComment			], changeBindingType: false, allowFallback: allowFallback);
				Category		.ChangeType(fields[PropertyCategory		].TypeDefinitionCollection[PropertyCategory			], changeBindingType: false, allowFallback: allowFallback);
				ConcentrationLevel.ChangeType(fields[PropertyConcentrationLevel].TypeDefinitionCollection[PropertyConcentrationLevel], changeBindingType: false, allowFallback: allowFallback);
				Type			.ChangeType(fields[PropertyType			].TypeDefinitionCollection[PropertyType				], changeBindingType: false, allowFallback: allowFallback);
				Status			.ChangeType(fields[PropertyStatus		].TypeDefinitionCollection[PropertyStatus			], changeBindingType: false, allowFallback: allowFallback);
				Position		.ChangeType(fields[PropertyPosition		].TypeDefinitionCollection[PropertyPosition			], changeBindingType: false, allowFallback: allowFallback);
				InjectVolume	.ChangeType(fields[PropertyInjectVolume	].TypeDefinitionCollection[PropertyInjectVolume		], changeBindingType: false, allowFallback: allowFallback);
				InjectTime		.ChangeType(fields[PropertyInjectTime	].TypeDefinitionCollection[PropertyInjectTime		], changeBindingType: false, allowFallback: allowFallback);
				SpikeGroup		.ChangeType(fields[PropertySpikeGroup	].TypeDefinitionCollection[PropertySpikeGroup		], changeBindingType: false, allowFallback: allowFallback);
				ProcessingMethodName.ChangeType(fields[PropertyProcessingMethodName].TypeDefinitionCollection[PropertyProcessingMethodName], changeBindingType: false, allowFallback: allowFallback);
				InstrumentMethodName.ChangeType(fields[PropertyInstrumentMethodName].TypeDefinitionCollection[PropertyInstrumentMethodName], changeBindingType: false, allowFallback: allowFallback);
				Weight			.ChangeType(fields[PropertyWeight		].TypeDefinitionCollection[PropertyWeight			], changeBindingType: false, allowFallback: allowFallback);
				DilutionFactor	.ChangeType(fields[PropertyDilutionFactor].TypeDefinitionCollection[PropertyDilutionFactor	], changeBindingType: false, allowFallback: allowFallback);
				IstdAmount		.ChangeType(fields[PropertyIstdAmount	].TypeDefinitionCollection[PropertyIstdAmount		], changeBindingType: false, allowFallback: allowFallback);
				Identification	.ChangeType(fields[PropertyIdentification].TypeDefinitionCollection[PropertyIdentification	], changeBindingType: false, allowFallback: allowFallback);
				ReplicateId		.ChangeType(fields[PropertyReplicateId	].TypeDefinitionCollection[PropertyReplicateId		], changeBindingType: false, allowFallback: allowFallback);
				Guid			.ChangeType(fields[PropertyGuid		 	].TypeDefinitionCollection[PropertyGuid			]	, changeBindingType: false, allowFallback: allowFallback);
				NumberOfReinjections.ChangeType(fields[PropertyNumberOfReinjections].TypeDefinitionCollection[PropertyNumberOfReinjections], changeBindingType: false, allowFallback: allowFallback);
				if (AutoDilutionRatio != null)
					AutoDilutionRatio.ChangeType(fields[PropertyAutoDilutionRatio].TypeDefinitionCollection[PropertyAutoDilutionRatio], changeBindingType: false, allowFallback: allowFallback);
			}
		}

		/// <inheritdoc />
		internal override void ResurrectItem(IDataItem oldVersion, PairPredicate<IDataItem> revertChild, IParentItem parent)
		{
			base.ResurrectItem(oldVersion, revertChild, parent);
			// The resurrected item counts as moved, so putting it back into its original container
			// needs write access and it is kept out of bulk loads.
			Moved = true; // When the old version is moved back into its original container, write access is needed.
		}

		/// <inheritdoc />
		protected override bool IsRelativeIdUnique(int id, IParentItem parent, ParentChildRelationType relationType)
		{
			if (parent != null)
			{
				var childCollection = parent.Children as ChildCollection;
				if (childCollection != null)
				{
					var list = childCollection.GetList(ItemTypeCollection.KnownTypes[GetType()].InterfaceType, relationType);
					IDataItem item;
					// The id is unique when no sibling of the same interface type uses it, or when
					// the sibling that does is this item.
					if (list.TryGetValue(id.ToString(CultureInfo.InvariantCulture), out item))
						return Equals(item);
				}
				return true;
			}
			return true;
		}

		/// <inheritdoc />
		protected override void AssureNameIsUnique(string name, IParentItem parent, ParentChildRelationType relationType)
		{
			// Sample names are not restricted by siblings and sequence names.
		}

		/// <summary>
		/// The sample may be contained in a sequence, or in a sample list. That means, we have to load grandchildren rather than children.
		/// </summary>
		protected override void LoadChildren()
		{
			// The grandchild bulk load (signals, spectral fields, audit trail) is offered only for
			// file data sources and uses the same parent-membership check as LoadData.
			Cache.CleanUp();

			bool bulkLoad;
			if (Parent == null || DataSource == null || DataSource.Type != DataSourceType.FileDataSource ||
				Cache.IsServerInternal || Moved)
			{
				bulkLoad = false;
			}
			else
			{
				var parentInternalParent = Parent as IParentItemInternal;

				// Additionally, bulk read is only available if the sample is a child of the parent:
				// The batch object expects all children of the parent item, which is not the case
				// if for example the sample's parent is temporarily changed by a transaction.
				bool childrenLoaded = parentInternalParent.ChildrenLoaded;
				if (Parent.Children.Any(child => child.Equals(this)))
					bulkLoad = true;
				else
				{
					bulkLoad = false;
					if (!childrenLoaded)
						parentInternalParent.DisposeChildCollection();
				}
			}

			if (bulkLoad)
			{
				// Prepare datasource call: expects a list of items
				var parentItems = new List<IParentItem>();

				// Get references to all Samples/SSTs that don't have loaded children.
				// If we're in a transaction, only do this for samples in the current transaction.
				// This is OK because transactions don't allow sharing samples.
				IItemList containingList = ContainingList;
				foreach (var item in containingList)
				{
					var itemInternal = item as IParentItemInternal;
					if (itemInternal != null && !itemInternal.ChildrenLoadedNoRenew
						&& (item.Transaction == null || Equals(item)))
					{
						parentItems.Add(itemInternal);
					}
				}

				// Now read all the children (Signals, Spectral Fields and audit trail) at once
				var dataSourceAdapter = ConnectionAdapter as IDataSourceAdapter;
				ItemTypeId itemTypeId = ItemTypeCollection.KnownTypes[GetType()].ItemTypeId;
				var allChildren = dataSourceAdapter.LoadGrandchildren(Parent, parentItems, itemTypeId, ParentRelation);

				// and populate the samples
				foreach (IParentItemInternal item in parentItems)
				{
					ICollection<DataItemInfo> children;
					// A sample missing from the adapter result keeps its children unloaded and
					// loads them singly when next asked.
					if (allChildren.TryGetValue(item.Id, out children))
						item.CreateChildCollection(children);
				}
			}
			else
			{
				base.LoadChildren();
			}
		}

		/// <inheritdoc />
		internal override IEnumerable<DataItem> EnumerateChildrenForHash()
		{
			var children = new List<DataItem>(Children.Cast<DataItem>());
			// Signal chromatograms are added as bare references, without loading them, so they are
			// part of the hash; sorting gives a fixed order so the hash is the same from one run
			// to the next.
			foreach (var signal in Signals) // add unloaded signal references (just the objects, their chromatogram is not loaded yet)
			{
				var chromatogram = signal.Chromatogram as DataItem;
				children.Add(chromatogram);
			}
			children.Sort(ChildrenForHashComparison);
			return children;
		}

		/// <inheritdoc />
		internal override void CommitStatus()
		{
			base.CommitStatus();

			if (!Deleted && DataLoaded)
				Data.SingleInjectionLockedPrevious = SingleInjectionLocked;
		}

		/// <inheritdoc/>
		protected override ItemOperation GetCurrentAuditTrailOperation(ItemOperation defaultOperation)
		{
			var currentOperation = base.GetCurrentAuditTrailOperation(defaultOperation);

			// if we were about to change log modify -> check if we are changing lock status
			if (ItemOperation.Modify == currentOperation && SingleInjectionLocked != Data.SingleInjectionLockedPrevious)
			{
				currentOperation = SingleInjectionLocked ? ItemOperation.LockSample : ItemOperation.UnlockSample;
			}
			return currentOperation;
		}

		/// <inheritdoc />
		protected override void FixRevertedItem()
		{
			// If reverting to a version where the item is completed, this must be cleared:
			// such that no derived completed versions are created or get lost due to implicitness.
			if (SingleInjectionLocked)
				SingleInjectionLocked = false;
		}

		/// <inheritdoc />
		protected override void OnDowngrading(Version presentSchemaVersion)
		{
			base.OnDowngrading(presentSchemaVersion);
			// Downgrading drops data the older schema cannot hold: cache data first, then the
			// injection Guid. Each step runs only when the target schema predates that feature and
			// the current type version is exactly the one that feature requires.
			// CurrentTypeVersion is read again after the cache data is cleared, because clearing
			// it can lower the version.
			if (presentSchemaVersion >= TypeVersionWithCacheData)
				return;
			if (CurrentTypeVersion == TypeVersionWithCacheData)
				Data.CacheData.SetStrongReferenceTo(null);

			if (presentSchemaVersion >= TypeVersionWithInjectionGuid)
				return;
			var currentTypeVersion = CurrentTypeVersion;
			if (currentTypeVersion != TypeVersionWithInjectionGuid)
				return;

			Data.Guid.SetValueWithoutConstraintCheck(string.Empty, isNotify: false);
		}

		/// <inheritdoc />
		protected override Dictionary<Guid, ITransactionLogEntry> GetReferencedVersionedTransactionsImpl()
		{
			Dictionary<Guid, ITransactionLogEntry> result = base.GetReferencedVersionedTransactionsImpl();
			var lockEntry = SingleInjectionLockLogEntry;
			if (lockEntry != null)
				result[lockEntry.Id] = lockEntry;
			return result;
		}

		/// <inheritdoc />
		internal override void AssureAllUnversionedDataLoaded()
		{
			base.AssureAllUnversionedDataLoaded();
			AssureImportedCm6DataLoaded();
			AssureCacheDataLoaded();
		}

		internal string GetImportedData()
		{
			var additionalItemData = Data.AdditionalItemData;
			if (additionalItemData != null)
			{
				AssureImportedCm6DataLoaded();
				return additionalItemData.GetImportedData();
			}
			return null;
		}

		void AssureImportedCm6DataLoaded()
		{
			// Imported data is loaded only when marked pending, and only on demand.
			if (Data.AdditionalItemData?.IsCm6ImportPending == true)
				LoadData(ImportedCm6DataCategory);
		}

		void CustomFieldValueChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnNestedPropertyChanged(e.PropertyName, sender, e);
		}

		internal void ApplySampleParentDefaults(ISampleParent sampleParent, bool adjustValues = false)
		{
			if (sampleParent == null)
				throw new ArgumentNullException("sampleParent");
			if (Parent != null && Parent != sampleParent)
				throw new InvalidOperationException();

			// The reflected list of IValue properties is built once for all instances and guarded
			// by a lock. It comes from the runtime type of the first caller, so every instance
			// uses that type's property set.
			lock (s_PropertySyncRoot)
			{
				if (s_TypedSampleProperties == null)
				{
					var properties = GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
					s_TypedSampleProperties = properties.Where(propInfo => typeof(IValue).IsAssignableFrom(propInfo.PropertyType)).ToList();
				}
			}
			foreach (var propInfo in s_TypedSampleProperties)
			{
				var value = propInfo.GetValue(this, null) as IValue;
				if (value != null)
				{
					var updatableType = value.ChromeleonType as IUpdatableType;
					if (updatableType != null)
					{
						// Only properties whose name the parent defines as a sample field, with a
						// type definition of the same name, are updated. With adjustValues, a
						// value that fails validation against the new type is replaced by that
						// type's default.
						if (sampleParent.SampleFields.Contains(propInfo.Name) && sampleParent.SampleFields[propInfo.Name].TypeDefinitionCollection.ContainsKey(propInfo.Name))
						{
							var type = sampleParent.SampleFields[propInfo.Name].TypeDefinitionCollection[propInfo.Name];
							updatableType.Update(type);
							if (adjustValues && !value.ChromeleonType.Validate(value.BindingValue, value.DefaultFormatInfo).Success)
							{
								if (value is IStringValue && type is ITypeString)
									((IStringValue)value).Value = ((ITypeString)type).Default;
								else if (value is INumericValue && type is ITypeNumeric)
									((INumericValue)value).Value = ((ITypeNumeric)type).Default;
								else if (value is IDateTimeOffsetValue && type is ITypeDateTimeOffset)
									((IDateTimeOffsetValue)value).Value = ((ITypeDateTimeOffset)type).Default;
								else if (value is IDateTimeValue && type is ITypeDateTime)
									((IDateTimeValue)value).Value = ((ITypeDateTime)type).Default;
							}
						}
					}
				}
			}
		}
		#region ICacheDataProperty Members
		/// <inheritdoc />
		public byte[] CacheData
		{
			get
			{
				AssureCacheDataLoaded();
				return Data.CacheData.Target;
			}
			set
			{
				// Setting cache data pins it strongly and marks only the cache data category as
				// changed, which leads to the unversioned, unaudited commit above.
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

		void AssureCacheDataLoaded()
		{
			if (Data.CacheData.Strength != ReferenceStrength.Strong)
				Data.CacheData.SetStrongReferenceTo(GetOrLoadCacheData());
		}

		/// <inheritdoc />
		public byte[] GetOrLoadCacheData()
		{
			// A strong reference means the bytes are already held or were set by the caller and
			// are returned as they are. Otherwise a collected target is reloaded from storage,
			// except for newly inserted items, whose data comes from outside and must not be
			// overwritten. Freshly loaded bytes stay soft so they can be freed again.
			if (Data.CacheData.Strength == ReferenceStrength.Strong)
				return Data.CacheData.Target;

			var result = Data.CacheData.Target;
			if (result == null)
			{
				if (!Inserted) // data will be supplied externally then - don't overwrite!
					LoadData(CacheDataCategory);
				result = Data.CacheData.Target; // this time the call should have loaded the data
				if (result != null)
					Data.CacheData.Strength = ReferenceStrength.Soft;
			}
			return result;
		}
		#endregion

		/// <inheritdoc/>
		public ICustomRawItemList CustomRawItems => Children.CustomRawItems;

		/// <inheritdoc/>
		public void ReleaseAllSignalData()
		{
			foreach (ISignal signal in Signals)
			{
				var dataItem = signal as Signal;
				if (dataItem != null && dataItem.CanUnloadDataAndChildren)
					dataItem.ReleaseData();
			}
		}
	}
}
