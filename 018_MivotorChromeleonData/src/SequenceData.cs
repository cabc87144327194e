using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Containing data of <see cref="Mivotor.Chromeleon.Data.Sequence"/> that will be persisted in <see cref="Mivotor.DataInterfaces.DataProvider"/>.
  /// </summary>
  [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
  public class SequenceData : LockableItemData, ICmSerializable
  {
    public const string PropertyLocked = "Locked";
    public const string PropertyInstrument = "Instrument";
    public const string PropertyServer = "Server";
    public const string PropertyTitle = "Title";
    public const string PropertyPreferredChannel = "PreferredChannel";
    public const string PropertyPreferredReportDefinitionName = "PreferredReportDefinitionName";
    public const string PropertyPreferredDataPresentationLayoutName = "PreferredDataPresentationLayoutName";
    public const string PropertyDesignatedSignatureStates = "DesignatedSignatureStates";
    public const string PropertyRedirectInfo = "RedirectInfo";
    public const string CustomFieldCollectionName = "Sequence.CustomFieldCollection";
    private static IEnumerable<Type> GetKnownTypes()
    {
      // Lets the serializer resolve the ExtensibleSequenceData type stored in ExtensibleData.
      yield return typeof(ExtensibleSequenceData);
    }


    #region Data Fields
    [CmDataMember(MemberName = "Instrument")]
    private string m_Instrument = string.Empty;

    [CmDataMember(MemberName = "Server")]
    private string m_Server = string.Empty;

    [CmDataMember(MemberName = "Title")]
    private string m_Title = string.Empty;

    [CmDataMember(MemberName = "PreferredChannel")]
    private string m_PreferredChannel = string.Empty;

    [CmDataMember(MemberName = "PreferredReportDefinitionName")]
    private string m_PreferredReportDefinitionName = string.Empty;

    [CmDataMember(MemberName = "PreferredDataPresentationLayoutName")]
    private string m_PreferredDataPresentationLayoutName = string.Empty;

    [CmDataMember(MemberName = "DesignatedSignatureStates")]
    private readonly EnumSerializationAdapter<SignatureStatus> m_DesignatedSignatureStatesAdapter =
      new EnumSerializationAdapter<SignatureStatus>(SignatureStatus.None);

    //Contains the meta data of electronic signatures that have been applied to this sequence
    private readonly ElectronicSignature m_ElectronicSignature;

    // the timestamp files from the datavault and redirect information if this is a shadow item
    private RedirectInfo m_RedirectInfo;

    //Contains known fields that exist outside injections
    private IFieldCollection m_InjectionFields;

    // Contains the custom fields that can be set for all samples in this sequence.
    private ICustomFieldCollection m_InjectionCustomFields;

    // contains custom fields defined in this sequence.
    private ICustomFieldCollection m_SequenceCustomFields;

    // contains custom field values defined in this sequence.
    [CmDataMember(MemberName = "CustomFieldValues")]
    private readonly CustomFieldValueCollection m_SequenceCustomFieldValues;
    #endregion

    #region Constructors
    /// <summary>
    /// Creates an instance of this data type.
    /// </summary>
    /// <param name="item">The Item that is owner of this data instance.</param>
    public SequenceData(DataItem item)
      : base(item)
    {
      // Signatures are bound to the owning item, not to this data object.
      m_ElectronicSignature = new ElectronicSignature(item);
      ExtensibleData = new ExtensibleSequenceData();
      // create redirect info for new item
      m_RedirectInfo = new RedirectInfo(this);

      // Cloned so that editing this sequence's fields never changes the shared SampleDefaults
      // collection.
      m_InjectionFields = (FieldCollection)SampleDefaults.PropertyFields.Clone();
      m_InjectionCustomFields = new CustomFieldCollection();

      m_SequenceCustomFields = new CustomFieldCollection();
      m_SequenceCustomFieldValues = new CustomFieldValueCollection();
    }


    /// <summary>
    /// Creates an instance of this data type.
    /// </summary>
    /// <param name="data">The source data that will be moved.</param>
    /// <param name="item">The new parent item that will be served by the created <see cref="Mivotor.Chromeleon.Data.SequenceData"/> instance.</param>
    internal SequenceData(SequenceData data, DataItem item)
      : base(data, item)
    {
      m_Instrument = data.m_Instrument;
      m_Server = data.m_Server;
      m_Title = data.m_Title;
      m_PreferredChannel = data.m_PreferredChannel;
      m_PreferredReportDefinitionName = data.m_PreferredReportDefinitionName;
      m_PreferredDataPresentationLayoutName = data.m_PreferredDataPresentationLayoutName;

      // Cloned so that changing signature states on the copy does not change the source.
      m_DesignatedSignatureStatesAdapter = (EnumSerializationAdapter<SignatureStatus>)data.m_DesignatedSignatureStatesAdapter.Clone();
      m_ElectronicSignature = new ElectronicSignature(item, data.m_ElectronicSignature);

      // reset redirect info for new item
      m_RedirectInfo = new RedirectInfo(this);

      // Reset DataVault version info (new item has no DataVault version)
      ExtensibleSequenceData.OriginalDataVaultSchemaVersion = null;
      ExtensibleSequenceData.OriginalDataVaultServiceVersion = null;
      ExtensibleSequenceData.XVaultServiceVersion = null;

      // Guid.Empty marks that no redirect target and no original item exist.
      ExtensibleSequenceData.RedirectItemId = System.Guid.Empty;
      ExtensibleSequenceData.OriginalItemId = System.Guid.Empty;

      // Deep copies of the collections, so edits on either item do not leak into the other.
      m_InjectionFields = (IFieldCollection)data.m_InjectionFields.Clone();
      m_InjectionCustomFields = (ICustomFieldCollection)data.m_InjectionCustomFields.Clone();

      // clone sequence fields and field values
      m_SequenceCustomFields = new CustomFieldCollection();
      m_SequenceCustomFieldValues = new CustomFieldValueCollection();

      // Each value is cloned together with its field, and that cloned field is registered. Fields
      // and values in the copy therefore stay paired and share nothing with the source.
      foreach (CustomFieldValue originalCustomFieldValue in data.m_SequenceCustomFieldValues)
      {
        var cfv = originalCustomFieldValue.Clone() as ICustomFieldValue;
        m_SequenceCustomFields.Add(cfv.CustomField);
        m_SequenceCustomFieldValues.Add(cfv);
      }

      // clone original custom formulas
      ExtensibleSequenceData.CustomFormulas = data.ExtensibleSequenceData.CopyCustomFormulas(data.ExtensibleSequenceData.CustomFormulas);

      // clone temporarily stored original procedure name
      Sequence seq = data.Item as Sequence;
      // The original procedure name is carried over only when the source item is a Sequence that
      // has one.
      if (seq != null)
      {
        // if this is a valid sequence, try if it has an original procedure set
        var originalproc = seq.OriginalProcedure;
        if (originalproc != null)
          TempOriginalProcedureName = originalproc.Name;
      }
    }

    #endregion

    #region Methods

    internal string Instrument
    {
      get { return m_Instrument; }
      set { m_Instrument = value; }
    }

    internal string Server
    {
      get { return m_Server; }
      set { m_Server = value; }
    }

    internal string Title
    {
      get { return m_Title; }
      set { m_Title = value; }
    }

    internal string PreferredChannel
    {
      get { return m_PreferredChannel; }
      set { m_PreferredChannel = value; }
    }

    /// <summary>
    /// The stored <see cref="PreferredReportDefinitionName"/> object that should be preferred as default ReportDefinition for reporting the data from this sequence
    /// </summary>
    internal string PreferredReportDefinitionName
    {
      get { return m_PreferredReportDefinitionName; }
      set { m_PreferredReportDefinitionName = value; }
    }

    /// <summary>
    /// The stored <see cref="Mivotor.Chromeleon.DataPresentation.DataPresentationLayout"/> object that should be preferred as default DataPresentationLayout for presenting the data from this sequence
    /// </summary>
    internal string PreferredDataPresentationLayoutName
    {
      get { return m_PreferredDataPresentationLayoutName; }
      set { m_PreferredDataPresentationLayoutName = value; }
    }

    /// <summary>
    /// Stored through an adapter so the enum value can be serialized. SignatureStatus.None is the
    /// default.
    /// </summary>
    internal SignatureStatus DesignatedSignatureStates
    {
      get { return m_DesignatedSignatureStatesAdapter.Value; }
      set { m_DesignatedSignatureStatesAdapter.Value = value; }
    }


    /// <summary>
    /// Container for electronic signatures as they have been applied to sequences.
    /// </summary>
    internal ElectronicSignature ElectronicSignature
    {
      get { return m_ElectronicSignature; }
    }

    internal RedirectInfo RedirectInfo
    {
      get { return m_RedirectInfo; }
    }

    /// <summary>
    /// A temporary holder of the name of the original procedure executed for the sequence.
    /// Needed to remember this setting until the item has been established in the datavault.
    /// </summary>
    internal string TempOriginalProcedureName { get; set; }

    internal ExtensibleSequenceData ExtensibleSequenceData
    {
      get
      {
        // Creates the extension data on first access, so callers never get null here.
        if (ExtensibleData == null)
          ExtensibleData = new ExtensibleSequenceData();
        return ExtensibleData as ExtensibleSequenceData;
      }
    }

    internal IFieldCollection InjectionFields
    {
      get { return m_InjectionFields; }
    }

    internal ICustomFieldCollection InjectionCustomFields
    {
      get { return m_InjectionCustomFields; }
    }

    internal ICustomFieldCollection SequenceCustomFields
    {
      get { return m_SequenceCustomFields; }
    }

    internal ICustomFieldValueCollection SequenceCustomFieldValues
    {
      get { return m_SequenceCustomFieldValues; }
    }

    /// <summary>
    /// Forwards changes raised by nested custom field values to the owning Sequence, so they are
    /// handled there like its own property changes.
    /// </summary>
    internal void CustomFieldValueChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      //any change in nested custom Field Value class needs to get processed in this Sequence class.
      Sequence.OnNestedPropertyChanged(e.PropertyName, sender, e);
    }

    internal Sequence Sequence
    {
      get { return Item as Sequence; }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Produces a copy bound to newItem through the copy constructor, with item-specific state
    /// reset.
    /// </summary>
    internal override ItemData Copy(DataItem newItem)
    {
      return new SequenceData(this, newItem);
    }

    /// <summary>
    /// reads the underlying serialization data from the serialization source
    /// </summary>
    /// <param name="source">the serialization source</param>
    public override void ReadFrom(ICmSerializationSource source)
    {
      #region Read better performing nested objects
      base.ReadFrom(source);

      // Built with this instance as owner, so the object read from the stream belongs to this
      // data.
      var info = new RedirectInfo(this);
      source.ReadObject(PropertyRedirectInfo, info, false, out info);
      m_RedirectInfo = info;     

      bool displaySettingsAreDefault;
      source.ReadBoolean("DisplaySettingsAreDefault", out displaySettingsAreDefault, false);
      DisplaySettingsAreDefault = displaySettingsAreDefault;

      string arbitraryObjectData;
      // Skipped when the settings are default, because WriteTo wrote no DisplaySettings entry in
      // that case.
      if (!DisplaySettingsAreDefault)
      {
        source.ReadXmlData("DisplaySettings", out arbitraryObjectData, true);
        DisplaySettings = arbitraryObjectData;
      }
      #endregion

      #region Read serialization conditions controlled fields

      FieldCollection fieldCol = source.ReadKnownObject<FieldCollection>("InjectionFields", true);

      // apply proper types to read fields, only the field names that are different from 
      // base Sample class are adjusted accordingly
      if (fieldCol != null)
      {
        // Types come from the original sample defaults first. WriteTo leaves out fields equal to
        // those defaults, so their type information must be restored here.
        fieldCol.AddComplementaryTypeInformation(SampleDefaults.OriginalPropertyFields, 
          true);

        // Run this before the assignment below, which replaces m_InjectionFields. Until then it
        // still holds the defaults cloned in the constructor, so any field type the stream left
        // out is taken from them.
        fieldCol.AddComplementaryTypeInformation(m_InjectionFields, false);
      }

      // When the stream has no InjectionFields entry, the current collection is kept. Every later
      // use of m_InjectionFields in ReadFrom checks for null first.
      m_InjectionFields = fieldCol ?? m_InjectionFields;
      // required to make conversion of version 6.x InjectTime
      // (inherits DateTime = no time zone aware) to 7.x (inherits DateTimeOffset = time zone aware).
      if (m_InjectionFields != null && m_InjectionFields.Contains("InjectTime"))
      {
        Field field = m_InjectionFields["InjectTime"] as Field;
        
        if (field != null)
        {
          IType t=null;
          // A field named InjectTime whose type is not a date-time type is left unchanged. Only
          // the old date-time definition gets converted.
          if (field.TypeDefinitionCollection.TryGetValue("InjectTime", out t))
          {
            ITypeDateTime datetimeT = t as ITypeDateTime;
            if (datetimeT != null)
            {
              // Swaps the stored InjectTime type definition for a time-zone-aware one. Only the
              // type entry changes; the field keeps its name and position in the collection.
              ITypeDateTimeOffset dateTimeOffsetT = TypeDateTimeOffset.FromTypeDateTime(datetimeT);
              //override value      
              field.TypeDefinitionCollectionInternal["InjectTime"] = dateTimeOffsetT;
            }
          }
        }
      }
      
      m_InjectionCustomFields = source.ReadKnownObject<CustomFieldCollection>("InjectionCustomFields", true);
      
      m_SequenceCustomFields = source.ReadKnownObject<CustomFieldCollection>("SequenceCustomFields", true);

      // Normalizes a missing server to an empty string, matching the field's initial value.
      if (m_Server == null)
        m_Server = string.Empty;
      #endregion


      // After reading, ExtensibleData is always non-null, even when the stream had none.
      if (ExtensibleData == null)
        ExtensibleData = new ExtensibleSequenceData();
    }

    public override void WriteTo(ICmSerializationTarget target)
    {
      #region Write better performing nested objects
      base.WriteTo(target);

      // The redirect info is written only when the target does not define this condition. ReadFrom
      // then keeps the freshly created RedirectInfo.
      if (target.Conditions.GetDefinedValue("SkipRedirectInfoCondition") == null)
        target.WriteObject(PropertyRedirectInfo, m_RedirectInfo);

      target.WriteBoolean("DisplaySettingsAreDefault", DisplaySettingsAreDefault);

      // The display settings payload is written only when it is not default. ReadFrom checks the
      // same flag before reading it, so the two must stay in step.
      if (!DisplaySettingsAreDefault)
      {
        target.WriteXmlData("DisplaySettings", DisplaySettings);
      }
      #endregion

      // Build a reduced collection so the defaults are not written out again. ReadFrom adds them
      // back through AddComplementaryTypeInformation.
      FieldCollection fieldcol = new FieldCollection();
      foreach (var field in m_InjectionFields)
      {
        //Cannot just use the mapping name cause fields added by user can really use the same names.
        bool isRedundant = SampleDefaults.OriginalPropertyFields.Contains(field.MappingName) &&
                           field.Equals(SampleDefaults.OriginalPropertyFields[field.MappingName]);
        // A field counts as redundant only when its name and its whole content match the default.
        // A user field that reuses a default name is still written.
        if (!isRedundant)
        {
          fieldcol.Add(field);
        }
      }
      target.WriteObject("InjectionFields", fieldcol);
      target.WriteObject("InjectionCustomFields", m_InjectionCustomFields);
      target.WriteObject("SequenceCustomFields", m_SequenceCustomFields);
    }
    #endregion
  }
}
