/*
 * Holds the sample values of one injection as typed value objects: strings, numbers, the injection
 * time, custom field values and a lock state. Initialize fills them from the parent's sample field
 * definitions, or from cloned defaults when the injection has no parent. The copy constructor
 * clones every value so that the copy can be edited on its own. Most fields are serialized through
 * their member attributes, but the injection time is read and written by hand in ReadFrom and
 * WriteTo. AutoDilutionRatio and IsRetentionTimeStandard live in an ExtensibleInjectionData object
 * that is bound lazily to the base ExtensibleData, and its change events are forwarded as nested
 * property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using System.Dynamic;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Implements sample information about an injection.
  /// </summary>
  [CmDataContract( KnownTypes = "GetKnownTypes" )]
  public class SampleData : ItemData
  {
    //Named fields for custom control access
    /// <summary>
    /// The type version of samples whose chromatogram cache data is stored with them.
    /// </summary>
    internal static readonly Version TypeVersionWithCacheData = Mivotor.Chromeleon.Data.Common.SchemaVersions.VersionWithCacheData;

    /// <summary>
    /// These names serve two purposes: they are the serialized member names of the fields below,
    /// and Initialize uses them to look up entries in a field collection and their type
    /// definitions.
    /// </summary>
    public const string PropertyCategory = "Category";
    public const string PropertyComment = "Comment";
    public const string PropertyConcentrationLevel = "ConcentrationLevel";
    public const string PropertyType = "Type";
    public const string PropertyStatus = "Status";
    public const string PropertyPosition = "Position";
    public const string PropertyInjectVolume = "InjectVolume";
    public const string PropertyInjectTime = "InjectTime";
    public const string PropertySpikeGroup = "SpikeGroup";
    public const string PropertyProcessingMethodName = "ProcessingMethodName";
    public const string PropertyInstrumentMethodName = "InstrumentMethodName";
    public const string PropertyWeight = "Weight";
    public const string PropertyDilutionFactor = "DilutionFactor";
    public const string PropertyIstdAmount = "IstdAmount";
    public const string PropertyIdentification = "Identification";
    public const string PropertyReplicateId = "ReplicateId";
    public const string PropertyLockedStatusAdapter= "LockedStatusAdapter";
    public const string PropertyGuid = "Guid";
    public const string PropertyNumberOfReinjections = "NumberOfReinjections";

    //Named containers for instances
    public const string FieldCollectionName = "Samples.FieldCollection";
    public const string CustomFieldCollectionName = "Samples.CustomFieldCollection";

    //Named items for backupcompatibility
    public const string InjectTimeId = "InjectTime";
    /// <summary>
    /// WriteTo always stores the injection time under this key, and ReadFrom tries it first.
    /// </summary>
    public const string InjectTimeOffsetId = "InjectionTimeOffset";

    #region Properties
    [CmDataMemberAttribute(MemberName = PropertyComment)]
    private StringValue m_Comment;
    [CmDataMemberAttribute(MemberName = PropertyCategory)]
    private StringValue m_Category;
    [CmDataMemberAttribute(MemberName = PropertyConcentrationLevel)]
    private StringValue m_ConcentrationLevel;
    /// <summary>
    /// The sample type is serialized as "SampleType", while Initialize looks up its definition
    /// under PropertyType ("Type"). Changing either name alone breaks either reading or
    /// initialization.
    /// </summary>
    [CmDataMemberAttribute(MemberName = "SampleType")]
    private NumericValue m_SampleType;
    [CmDataMemberAttribute(MemberName = PropertyStatus)]
    private NumericValue m_Status;
    [CmDataMemberAttribute(MemberName = PropertyPosition)]
    private StringValue m_Position;
    [CmDataMemberAttribute(MemberName = PropertyInjectVolume)]
    private NumericValue m_InjectVolume;
    /// <summary>
    /// This field has no member attribute, so the attribute-driven serialization skips it. ReadFrom
    /// and WriteTo handle it, and it can be null when neither key is present in the source.
    /// </summary>
    private DateTimeOffsetValue m_InjectTime;
    [CmDataMemberAttribute(MemberName = PropertySpikeGroup)]
    private StringValue m_SpikeGroup;
    [CmDataMemberAttribute(MemberName = PropertyProcessingMethodName)]
    private StringValue m_ProcessingMethodName;
    [CmDataMemberAttribute(MemberName = PropertyInstrumentMethodName)]
    private StringValue m_InstrumentMethodName;
    [CmDataMemberAttribute(MemberName = PropertyWeight)]
    private NumericValue m_Weight;
    [CmDataMemberAttribute(MemberName = PropertyDilutionFactor)]
    private NumericValue m_DilutionFactor;
    [CmDataMemberAttribute(MemberName = PropertyIstdAmount)]
    private NumericValue m_IstdAmount;
    [CmDataMemberAttribute(MemberName = PropertyIdentification)]
    private StringValue m_Identification;
    [CmDataMemberAttribute(MemberName = PropertyReplicateId)]
    private StringValue m_ReplicateId;

    /// <summary>
    /// Every new instance starts in the Locked state. The copy constructor can still replace this
    /// readonly field because assignment inside a constructor is allowed.
    /// </summary>
    private readonly EnumSerializationAdapter<InjectionLockedStatus> m_LockedStatusAdapter = 
      new EnumSerializationAdapter<InjectionLockedStatus>( InjectionLockedStatus.Locked );
    private bool m_SingleInjectionLockedPrevious;

    //Only used for single injection lock/unlock, where we have to keep track of the transaction log entry
    private ITransactionLogEntry m_SingleInjectionLockLogEntry;

    [CmDataMemberAttribute(MemberName = "CustomFieldValues")]
    private CustomFieldValueCollection m_CustomFieldValues;
    [CmDataMemberAttribute(MemberName = PropertyGuid)]
    private StringValue m_Guid;
    [CmDataMemberAttribute(MemberName = PropertyNumberOfReinjections)]
    private NumericValue m_NumberOfReinjections;
    #endregion

    /// <summary>
    /// Creates a new instance of SampleData.
    /// </summary>
    public SampleData( DataItem item )
      : base( item )
    {
      // The collection is created here so that Initialize can add to it. The other value fields
      // stay null until Initialize or deserialization sets them.
      m_CustomFieldValues = new CustomFieldValueCollection();
      CacheData.Strength = Data.Common.ReferenceStrength.Hard;
    }

    /// <summary>
    /// Copy constructor for Copy. Every value object is cloned so the copy can be edited without
    /// touching the source; all fields except the injection time must already be set, because Clone
    /// is called on each of them without a null check.
    /// </summary>
    internal SampleData( SampleData data, DataItem item )
      : base( data, item )
    {
      m_Comment = (StringValue)data.m_Comment.Clone();
      m_Category = (StringValue)data.m_Category.Clone();
      m_ConcentrationLevel = (StringValue)data.m_ConcentrationLevel.Clone();
      m_SampleType = (NumericValue)data.m_SampleType.Clone();
      m_Status = (NumericValue)data.m_Status.Clone();
      m_Position = (StringValue)data.m_Position.Clone();
      m_InjectVolume = (NumericValue)data.m_InjectVolume.Clone();
      // The injection time is the only value checked for null, because ReadFrom can leave it null
      // when a file has neither the offset key nor the legacy key.
      m_InjectTime = data.m_InjectTime != null ? (DateTimeOffsetValue)data.m_InjectTime.Clone() : null;
      m_SpikeGroup = (StringValue)data.m_SpikeGroup.Clone();
      m_ProcessingMethodName = (StringValue)data.m_ProcessingMethodName.Clone();
      m_InstrumentMethodName = (StringValue)data.m_InstrumentMethodName.Clone();
      m_Weight = (NumericValue)data.m_Weight.Clone();
      m_DilutionFactor = (NumericValue)data.m_DilutionFactor.Clone();
      m_IstdAmount = (NumericValue)data.m_IstdAmount.Clone();
      m_Identification = (StringValue)data.m_Identification.Clone();
      m_ReplicateId = (StringValue)data.m_ReplicateId.Clone();
      m_LockedStatusAdapter = (EnumSerializationAdapter<InjectionLockedStatus>)data.m_LockedStatusAdapter.Clone();

      if( data.m_SingleInjectionLockLogEntry != null )
      {
        // The log entry exists only while a single-injection lock is tracked, so it is cloned only
        // when the source has one.
        m_SingleInjectionLockLogEntry = (ITransactionLogEntry)data.m_SingleInjectionLockLogEntry.Clone();
      }

      // The copy gets a fresh collection, and each value is cloned into it, so editing a custom
      // field value on the copy leaves the source unchanged.
      m_CustomFieldValues = new CustomFieldValueCollection();

      foreach( ICustomFieldValue Value in data.m_CustomFieldValues )
      {
        CustomFieldValue fieldValue = (CustomFieldValue)Value.Clone();
        m_CustomFieldValues.Add( fieldValue );
      }
      
      m_Guid = (StringValue)data.m_Guid.Clone();
      m_NumberOfReinjections = (NumericValue)data.m_NumberOfReinjections.Clone();
    }

    /// <summary>
    /// Creates all value objects from field definitions. Each name looked up must exist in the
    /// collection and carry a type definition of the same name and of the cast type, or the lookup
    /// or the cast fails. A parent that is not an ISampleParent yields null from the cast, which
    /// then fails on access.
    /// </summary>
    internal void Initialize( IInjection injection )
    {
      IFieldCollection sampleFields;
      // if injection is not part of a sequence, create default sample fields.
      if( null == injection.Parent )
        sampleFields = (IFieldCollection)SampleDefaults.PropertyFields.Clone();
      else
      {
        ISampleParent sr = injection.Parent as ISampleParent;
        sampleFields = sr.SampleFields;
      }
      // Each value is bound to its type definition, so its data type comes from the sequence's
      // field setup and not from this class.
      m_Comment = new StringValue( (ITypeString)sampleFields[PropertyComment].TypeDefinitionCollection[PropertyComment] );
      m_SpikeGroup = new StringValue( (ITypeString)sampleFields[PropertySpikeGroup].TypeDefinitionCollection[PropertySpikeGroup] );
      m_ReplicateId = new StringValue((ITypeString)sampleFields[PropertyReplicateId].TypeDefinitionCollection[PropertyReplicateId]);
      m_ProcessingMethodName = new StringValue((ITypeString)sampleFields[PropertyProcessingMethodName].TypeDefinitionCollection[PropertyProcessingMethodName]);
      m_InstrumentMethodName = new StringValue((ITypeString)sampleFields[PropertyInstrumentMethodName].TypeDefinitionCollection[PropertyInstrumentMethodName]);
      m_Identification = new StringValue((ITypeString)sampleFields[PropertyIdentification].TypeDefinitionCollection[PropertyIdentification]);
      m_ConcentrationLevel = new StringValue((ITypeString)sampleFields[PropertyConcentrationLevel].TypeDefinitionCollection[PropertyConcentrationLevel]);
      m_Position = new StringValue((ITypeString)sampleFields[PropertyPosition].TypeDefinitionCollection[PropertyPosition]);
      m_Category = new StringValue((ITypeString)sampleFields[PropertyCategory].TypeDefinitionCollection[PropertyCategory]);
      m_SampleType = new NumericValue((ITypeNumeric)sampleFields[PropertyType].TypeDefinitionCollection[PropertyType]);
      m_Status = new NumericValue((ITypeNumeric)sampleFields[PropertyStatus].TypeDefinitionCollection[PropertyStatus]);
      m_DilutionFactor = new NumericValue((ITypeNumeric)sampleFields[PropertyDilutionFactor].TypeDefinitionCollection[PropertyDilutionFactor]);
      m_Weight = new NumericValue((ITypeNumeric)sampleFields[PropertyWeight].TypeDefinitionCollection[PropertyWeight]);
      m_InjectVolume = new NumericValue((ITypeNumeric)sampleFields[PropertyInjectVolume].TypeDefinitionCollection[PropertyInjectVolume]);
      m_IstdAmount = new NumericValue((ITypeNumeric)sampleFields[PropertyIstdAmount].TypeDefinitionCollection[PropertyIstdAmount]);
      m_InjectTime = new DateTimeOffsetValue((ITypeDateTimeOffset)sampleFields[InjectTimeId].TypeDefinitionCollection[InjectTimeId], false);
      m_Guid = new StringValue((ITypeString)sampleFields[PropertyGuid].TypeDefinitionCollection[PropertyGuid]);
      m_NumberOfReinjections = new NumericValue((ITypeNumeric)sampleFields[PropertyNumberOfReinjections].TypeDefinitionCollection[PropertyNumberOfReinjections]);
      // This value is stored in ExtensibleInjectionData, not in a field of this class. The setter
      // creates and attaches that object through the ExtensibleInjectionData getter if it does not
      // exist yet.
      AutoDilutionRatio = new NumericValue((ITypeNumeric)sampleFields["AutoDilutionRatio"].TypeDefinitionCollection["AutoDilutionRatio"]);

      if( null == injection.Parent )
      {
        //If this is not a sequence injection, overwrite the default strings with an empty string
        m_Comment.Value = string.Empty;
        m_SpikeGroup.Value = string.Empty;
        m_ReplicateId.Value = string.Empty;
        m_ProcessingMethodName.Value = string.Empty;
        m_InstrumentMethodName.Value = string.Empty;
        m_Identification.Value = string.Empty;
        m_ConcentrationLevel.Value = string.Empty;
        m_Position.Value = string.Empty;
        // The category is stored as the text of the enum member, here "Sample", and not as a
        // number.
        m_Category.Value = SampleCategory.Sample.ToString();
        m_SampleType.Value = 0.0;
        m_Status.Value = 0.0;
        // For injections without a parent, the numeric factors default to 1.0, while type, status,
        // reinjection count and auto-dilution ratio default to 0.0.
        m_DilutionFactor.Value = 1.0;
        m_Weight.Value = 1.0;
        m_InjectVolume.Value = 1.0;
        m_IstdAmount.Value = 1.0;
        m_InjectTime.Value = null;
        m_Guid.Value = string.Empty; //For non-sequence injections we do not want a Guid
        m_NumberOfReinjections.Value = 0.0;
        AutoDilutionRatio.Value = 0.0;
      }

      //Turn the collection of fields into an collection of field value objects
      if( null != injection.Parent )
      {
        ISampleParent sr = injection.Parent as ISampleParent;
        ICustomFieldCollection sampleCustomFields = sr.SampleCustomFields;
        foreach( ICustomField customField in sampleCustomFields )
        {
          ICustomFieldValue fieldValue = new CustomFieldValue( customField );
          m_CustomFieldValues.Add( fieldValue );
        }
      }
    }

    #region External Accessors

    internal StringValue Category
    {
      get
      {
        return m_Category;
      }

      set
      {
        m_Category = value;
      }
    }

    internal StringValue Comment
    {
      get
      {
        return m_Comment;
      }

      set
      {
        m_Comment = value;
      }
    }

    internal StringValue ConcentrationLevel
    {
      get
      {
        return m_ConcentrationLevel;
      }

      set
      {
        m_ConcentrationLevel = value;
      }
    }

    internal NumericValue Type
    {
      get
      {
        return m_SampleType;
      }

      set
      {
        m_SampleType = value;
      }
    }

    internal NumericValue Status
    {
      get
      {
        return m_Status;
      }

      set
      {
        m_Status = value;
      }
    }

    internal StringValue Position
    {
      get
      {
        return m_Position;
      }

      set
      {
        m_Position = value;
      }
    }

    internal NumericValue InjectVolume
    {
      get
      {
        return m_InjectVolume;
      }

      set
      {
        m_InjectVolume = value;
      }
    }

    internal DateTimeOffsetValue InjectTime
    {
      get
      {
        return m_InjectTime;
      }

      set
      {
        m_InjectTime = value;
      }
    }

    internal StringValue SpikeGroup
    {
      get
      {
        return m_SpikeGroup;
      }

      set
      {
        m_SpikeGroup = value;
      }
    }

    internal StringValue ProcessingMethodName
    {
      get
      {
        return m_ProcessingMethodName;
      }

      set
      {
        m_ProcessingMethodName = value;
      }
    }

    internal StringValue InstrumentMethodName
    {
      get
      {
        return m_InstrumentMethodName;
      }

      set
      {
        m_InstrumentMethodName = value;
      }
    }

    internal NumericValue Weight
    {
      get
      {
        return m_Weight;
      }

      set
      {
        m_Weight = value;
      }
    }

    internal NumericValue DilutionFactor
    {
      get
      {
        return m_DilutionFactor;
      }

      set
      {
        m_DilutionFactor = value;
      }
    }

    internal NumericValue IstdAmount
    {
      get
      {
        return m_IstdAmount;
      }

      set
      {
        m_IstdAmount = value;
      }
    }

    internal StringValue Identification
    {
      get
      {
        return m_Identification;
      }

      set
      {
        m_Identification = value;
      }
    }

    internal StringValue ReplicateId
    {
      get
      {
        return m_ReplicateId;
      }

      set
      {
        m_ReplicateId = value;
      }
    }

    internal EnumSerializationAdapter<InjectionLockedStatus> LockedStatusAdapter
    {
      get
      {
        return m_LockedStatusAdapter;
      }
    }

    /// <summary>
    /// The lock state lives in the adapter, so that the value is serialized through the adapter.
    /// </summary>
    internal InjectionLockedStatus LockedStatus
    {
      get
      {
        return LockedStatusAdapter.Value;
      }
      set
      {
        LockedStatusAdapter.Value = value;
      }
    }

    /// <summary>
    /// This is true only for LockedForEditing. Setting it to false always writes Locked, so any
    /// other state reads as false and is overwritten by a false assignment.
    /// </summary>
    internal bool SingleInjectionLocked
    {
      get
      {
        return LockedStatus == InjectionLockedStatus.LockedForEditing;
      }
      set
      {
        LockedStatus = ( value ? InjectionLockedStatus.LockedForEditing : InjectionLockedStatus.Locked );
      }
    }

    internal bool SingleInjectionLockedPrevious
    {
      get
      {
        return m_SingleInjectionLockedPrevious;
      }
      set
      {
        m_SingleInjectionLockedPrevious = value;
      }
    }

    internal ITransactionLogEntry SingleInjectionLockLogEntry
    {
      get
      {
        return m_SingleInjectionLockLogEntry;
      }
      set
      {
        m_SingleInjectionLockLogEntry = value;
      }
    }

    /// <summary>
    /// Returns the live collection and not a copy, so callers add or change custom field values on
    /// this sample directly.
    /// </summary>
    internal ICustomFieldValueCollection CustomFieldValues
    {
      get
      {
        return m_CustomFieldValues;
      }
    }

    internal StringValue Guid
    {
      get
      {
        return m_Guid;
      }

      set
      {
        m_Guid = value;
      }
    }

    internal NumericValue NumberOfReinjections
    {
      get
      {
        return m_NumberOfReinjections;
      }

      set
      {
        m_NumberOfReinjections = value;
      }
    }

    /// <summary>
    /// Both of these properties go through the ExtensibleInjectionData getter, which may create and
    /// attach the extensible object on first access.
    /// </summary>
    internal NumericValue AutoDilutionRatio
    {
      get { return ExtensibleInjectionData.AutoDilutionRatio; }
      set { ExtensibleInjectionData.AutoDilutionRatio = value; }
    }

    internal bool IsRetentionTimeStandard
    {
      get { return ExtensibleInjectionData.IsRetentionTimeStandard; }
      set { ExtensibleInjectionData.IsRetentionTimeStandard = value; }
    }

    #endregion

    /// <summary>
    /// Copy goes through the copy constructor, so all of its preconditions apply: every value field
    /// except the injection time must already be set.
    /// </summary>
    internal override ItemData Copy( DataItem newItem )
    {
      return new SampleData( this, newItem );
    }

    internal bool LoadDataMode
    {
      get;
      set;
    }

    /// <summary>
    /// Built on the first call and reused afterwards. The class's CmDataContract attribute refers
    /// to it by the method name "GetKnownTypes", so renaming GetKnownTypes breaks that lookup.
    /// </summary>
    private static List<Type> s_KnownTypeList;

    /// <summary>
    /// Known types for serialization.
    /// </summary>
    /// <returns>List of known types.</returns>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if( s_KnownTypeList == null )
      {
        // DateTimeValue stays in the list so that legacy injection times stored under InjectTimeId
        // can still be read.
        s_KnownTypeList = new List<Type>
        {
          typeof( DateTimeValue ),
          typeof( DateTimeOffsetValue ),
          typeof( ExtensibleInjectionData )
        };
      }
      return s_KnownTypeList;
    }

    /// <summary>
    /// Overrides default implementation to read values.
    /// </summary>
    /// <param name="source">The object serialization source.</param>
    public override void ReadFrom( ICmSerializationSource source )
    {
      // The base reading runs first, and then the injection time is read by hand. For example, a
      // file holding only a DateTimeValue under "InjectTime" misses on "InjectionTimeOffset", then
      // converts the legacy value. When both keys are missing, the injection time stays null.
      base.ReadFrom( source );
      m_InjectTime = source.ReadKnownObject<DateTimeOffsetValue>( InjectTimeOffsetId, false );
      if( m_InjectTime == null )
      {
        // When reading a legacy file, convert DateTimeValue to DateTimeOffsetValue.
        var dateTimeValue = source.ReadKnownObject<DateTimeValue>( InjectTimeId, false );
        if( dateTimeValue != null )
          m_InjectTime = DateTimeOffsetValue.FromDateTimeValue( dateTimeValue, true );
      }
    }

    /// <summary>
    /// Overrides default implementation to write values.
    /// </summary>
    /// <param name="target">The object serialization target.</param>
    public override void WriteTo( ICmSerializationTarget target )
    {
      // Only the offset form is written. A sample loaded from a legacy DateTimeValue is therefore
      // saved back under InjectTimeOffsetId.
      base.WriteTo( target );
      target.WriteObject( InjectTimeOffsetId, m_InjectTime );
    }

    /// <summary>
    /// Keeps this typed reference in step with the base ExtensibleData. It rebinds when the base
    /// value is missing or has been replaced by another instance, and creates a new object when
    /// none exists. The handler is detached from the old instance first, so a replaced object no
    /// longer forwards changes. If ExtensibleData holds some other type, the as cast gives null and
    /// the handler attach fails.
    /// </summary>
    public ExtensibleInjectionData ExtensibleInjectionData
    {
      get
      {
        if( ExtensibleData == null || m_ExtensibleInjectionData != ExtensibleData )
        {
          if( m_ExtensibleInjectionData != null )
          {
            m_ExtensibleInjectionData.PropertyChanged -= OnExtensibleInjectionDataChanged;
          }
          if( ExtensibleData == null )
          {
            m_ExtensibleInjectionData = new ExtensibleInjectionData();
            ExtensibleData = m_ExtensibleInjectionData;
          }
          else
          {
            m_ExtensibleInjectionData = ExtensibleData as ExtensibleInjectionData;
          }
          m_ExtensibleInjectionData.PropertyChanged += OnExtensibleInjectionDataChanged;
        }
        return m_ExtensibleInjectionData;
      }
    }
    /// <summary>
    /// This is a cache of the object last bound. Comparing it with ExtensibleData on every access
    /// is what detects a replacement.
    /// </summary>
    private ExtensibleInjectionData m_ExtensibleInjectionData;

    /// <summary>
    /// Reports changes inside the extensible object as nested changes under the name
    /// "ExtensibleInjectionData". Listeners on this sample therefore also see edits made on that
    /// object.
    /// </summary>
    private void OnExtensibleInjectionDataChanged( object sender, PropertyChangedEventArgs e )
    {
      OnNestedPropertyChanged( "ExtensibleInjectionData", sender, e );
    }
  }
}
