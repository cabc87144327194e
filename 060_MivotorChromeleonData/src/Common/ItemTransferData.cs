/*
 * Defines data-transfer records that each carry both a protobuf-net ProtoMember tag and a
 * CmDataMember marker on every serialized member, so the same object can travel through either
 * serializer. protobuf-net learns about each class hierarchy from the ProtoInclude tags on the
 * base types. The Cm serializer learns about extra types from private static GetKnownTypes
 * methods, which the attributes name by string and which build their lists lazily. Enum-valued
 * properties are never serialized directly: each wraps a private EnumSerializationAdapter field,
 * and the serializers see that field under the property's name. A surrogate class converts Version
 * values to strings for the extensible sequence contract.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// ProtoInclude tags 1 and 2 share a number space with this type's own ProtoMember tags, so the
    /// members start at 3. A new subtype or member must take an unused number, and existing numbers
    /// must not change, or stored payloads will decode into the wrong member.
    /// </summary>
    [ProtoContract, ProtoInclude(1, typeof(SimpleItemTransferData)), ProtoInclude(2, typeof(LockableItemTransferData))]
    [CmDataContract(KnownTypes="GetKnownTypes")]
    public class ItemTransferData
    {
        public ItemTransferData()
        {
        }

        [CmDataMember]
        [ProtoMember(5)]
        public Guid Id { get; set; }

        /// <summary>
        /// The serializers see this adapter, not the enum property, and Name/MemberName keep the
        /// wire name "TypeId". The property below reads and writes through the adapter's Value, so
        /// the field can be readonly while its contents still change.
        /// </summary>
        [ProtoMember(3, Name = "TypeId")]
        [CmDataMember(MemberName = "TypeId")]
        private readonly EnumSerializationAdapter<ItemTypeId> m_TypeIdAdapter = new EnumSerializationAdapter<ItemTypeId>();
        public ItemTypeId TypeId
        {
            get => m_TypeIdAdapter.Value;
            set => m_TypeIdAdapter.Value = value;
        }

        [ProtoMember(6), CmDataMember]
        public Guid ParentId { get; set; }

        [ProtoMember(4, Name = "ParentRelation")]
        [CmDataMember(MemberName = "ParentRelation")]
        private readonly EnumSerializationAdapter<ParentChildRelationType> m_ParentRelationAdapter = new EnumSerializationAdapter<ParentChildRelationType>();
        public ParentChildRelationType ParentRelation
        {
            get => m_ParentRelationAdapter.Value;
            set => m_ParentRelationAdapter.Value = value;
        }

        [ProtoMember(7), CmDataMember]
        public Guid CopiedId { get; set; }

        [CmDataMember]
        [ProtoMember(8)]
        public int RelativeId { get; set; }

        [CmDataMember]
        [ProtoMember(9)]
        public Guid CreateTransactionLogId { get; set; }

        [CmDataMember]
        [ProtoMember(10)]
        public Guid LastUpdateTransactionLogId { get; set; }

        [ProtoMember(12), CmDataMember]
        public long LastUpdateTransactionNumber { get; set; }

        [ProtoMember(13), CmDataMember]
        public string ChildInfo { get; set; }

        [ProtoMember(14), CmDataMember]
        public byte[] Hash { get; set; }

        [ProtoMember(15), CmDataMember]
        public byte[] AdditionalData { get; set; }

        [CmDataMember]
        [ProtoMember(16)]
        public byte[] CacheData { get; set; }

        /// <summary>
        /// SerializationType gives the Cm serializer a concrete List&lt;SimpleItemTransferData&gt;
        /// for this interface-typed property. There is no initializer, so SimpleItems stays null
        /// until it is assigned.
        /// </summary>
        [ProtoMember(17)]
        [CmDataMember(SerializationType = typeof(List<SimpleItemTransferData>))]
        public IList<SimpleItemTransferData> SimpleItems { get; set; }

        /// <summary>
        /// Formats as "(TypeId, Id, ParentId)" with the invariant culture, so the text does not
        /// vary with the current thread's culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", TypeId, Id, ParentId);
        }

        /// <summary>
        /// The KnownTypes string on the CmDataContract attribute names this method, so renaming one
        /// requires renaming the other. The list is created on the first call and the same instance
        /// is returned afterwards.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(SimpleItemTransferData)
                };
            }
            return s_KnownTypeList;
        }

        /// <summary>
        /// Cache for GetKnownTypes; null until the first call.
        /// </summary>
        private static List<Type> s_KnownTypeList;
    }

    /// <summary>
    /// Tag 1 is taken by the FolderTransferData include, so Locked uses tag 2.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    [ProtoInclude(1, typeof(FolderTransferData))]
    public class LockableItemTransferData : ItemTransferData
    {
        public LockableItemTransferData() : base()
        {
        }

        [ProtoMember(2), CmDataMember]
        public bool Locked { get; set; }
    }

    /// <summary>
    /// IgnoreListHandling stops protobuf-net from treating this type as a collection, so it is
    /// written as an ordinary message with its members.
    /// </summary>
    [CmDataContract(KnownTypes="GetKnownTypes")]
    [ProtoContract(IgnoreListHandling = true), ProtoInclude(1, typeof(DataVaultTransferData)), ProtoInclude(2, typeof(AccessControlEntryData))]
    public class FolderTransferData : LockableItemTransferData
    {
        /// <summary>
        /// The list is created here and the setter is private, so callers add to the existing list
        /// rather than replace it, and a new folder never starts with a null AccessControlList.
        /// </summary>
        public FolderTransferData() : base()
        {
            AccessControlList = new List<AccessControlEntryData>();
        }

        [ProtoMember(3)]
        [CmDataMember(SerializationType = typeof(List<AccessControlEntryData>))]
        public IList<AccessControlEntryData> AccessControlList { get; private set; }

        /// <summary>
        /// Same lazy known-type pattern as in ItemTransferData, listing AccessControlEntryData, the
        /// element type of AccessControlList.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(AccessControlEntryData)
                };
            }
            return s_KnownTypeList;
        }

        private static List<Type> s_KnownTypeList;
    }

    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoContract, ProtoInclude(1, typeof(DataVaultProperties))]
    public class DataVaultTransferData : FolderTransferData
    {
        /// <summary>
        /// Properties is created here and has a private setter, so a newly constructed vault never
        /// has null Properties.
        /// </summary>
        public DataVaultTransferData() : base()
        {
            Properties = new DataVaultProperties();
        }

        [CmDataMember]
        [ProtoMember(2)]
        public DataVaultProperties Properties { get; private set; }

        /// <summary>
        /// Lazily builds the known-type list holding DataVaultProperties for the attribute's
        /// KnownTypes.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(DataVaultProperties)
                };
            }
            return s_KnownTypeList;
        }

        private static List<Type> s_KnownTypeList;
    }

    /// <summary>
    /// Tags 1 and 2 go to the two subtypes, so this class's members run from 3 to 6.
    /// </summary>
    [CmDataContract]
    [ProtoContract, ProtoInclude(1, typeof(DetectionSettingTransferData)), ProtoInclude(2, typeof(SmartDetectionSettingTransferData))]
    public class DetectionSettingTransferDataBase : SimpleVersionTransferData
    {
        public DetectionSettingTransferDataBase() : base()
        {
        }

        /// <summary>
        /// Nullable, so an unset retention time can be told apart from zero; ParameterValue works
        /// the same way.
        /// </summary>
        [ProtoMember(3), CmDataMember]
        public double? RetentionTime { get; set; }

        [ProtoMember(4), CmDataMember]
        public double? ParameterValue { get; set; }

        [CmDataMember]
        [ProtoMember(5)]
        public string Channel { get; set; }

        [ProtoMember(6)]
        [CmDataMember]
        public int SampleType { get; set; }
    }

    [CmDataContract]
    [ProtoContract]
    public class DetectionSettingTransferData : DetectionSettingTransferDataBase
    {
        public DetectionSettingTransferData() : base()
        {
        }

        /// <summary>
        /// Tag 1 is free here because protobuf-net numbers each type's members separately from its
        /// base's. The adapter is serialized under the name "ParameterName".
        /// </summary>
        [ProtoMember(1, Name = "ParameterName")]
        [CmDataMember(MemberName = "ParameterName")]
        private readonly EnumSerializationAdapter<DetectionParameterName> m_ParameterNameAdapter = new EnumSerializationAdapter<DetectionParameterName>();
        public DetectionParameterName ParameterName
        {
            get => m_ParameterNameAdapter.Value;
            set => m_ParameterNameAdapter.Value = value;
        }
    }

    [CmDataContract]
    [ProtoContract]
    public class ElectronicInjectionReportTransferData : VersionTransferData
    {
        public ElectronicInjectionReportTransferData() : base()
        {
        }

        [CmDataMember]
        [ProtoMember(1)]
        public string XmlData { get; set; }
        [CmDataMember]
        [ProtoMember(2)]
        public byte[] CompressedSpreadsheet { get; set; }

        [CmDataMember]
        [ProtoMember(3)]
        public int RelativeInjectionId { get; set; }
    }

    /// <summary>
    /// Member tags start at 2 because tag 1 is taken by the ElectronicSignatureTransferData
    /// include.
    /// </summary>
    [CmDataContract(KnownTypes="GetKnownTypes")]
    [ProtoContract, ProtoInclude(1, typeof(ElectronicSignatureTransferData))]
    public class ElectronicReportTransferData : VersionTransferData
    {
        /// <summary>
        /// Lazily built known-type list; ElectronicSignatureTransferData is the type of the
        /// Signature property.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(ElectronicSignatureTransferData)
                };
            }
            return s_KnownTypeList;
        }

        public ElectronicReportTransferData() : base()
        {
        }

        [CmDataMember]
        [ProtoMember(2)]
        public string XmlData { get; set; }
        [ProtoMember(3), CmDataMember]
        public Guid LastUpdateTransaction { get; set; }
        [ProtoMember(4), CmDataMember]
        public ElectronicSignatureTransferData Signature { get; set; }
        private static List<Type> s_KnownTypeList;
    }

    [CmDataContract]
    [ProtoContract]
    public class ElectronicSignatureTransferData
    {
        /// <summary>
        /// A new instance starts with status None and empty strings for the three user names and
        /// AdditionalUserData, so those members are never null. SignedHash and the transaction ids
        /// keep their defaults, null and Guid.Empty.
        /// </summary>
        public ElectronicSignatureTransferData()
        {
            SignatureStatus = SignatureStatus.None;
            SubmitUserName = string.Empty;
            ReviewUserName = string.Empty;
            ApproveUserName = string.Empty;
            AdditionalUserData = string.Empty;
        }

        [ProtoMember(1, Name = "SignatureStatus"), CmDataMember(MemberName = "SignatureStatus")]
        private readonly EnumSerializationAdapter<SignatureStatus> m_SignatureStatusAdapter = new EnumSerializationAdapter<SignatureStatus>();
        public SignatureStatus SignatureStatus
        {
            get => m_SignatureStatusAdapter.Value;
            set => m_SignatureStatusAdapter.Value = value;
        }

        [ProtoMember(2), CmDataMember]
        public Guid SubmitTransaction { get; set; }
        [ProtoMember(3), CmDataMember]
        public Guid ReviewTransaction { get; set; }
        [CmDataMember]
        [ProtoMember(4)]
        public Guid ApproveTransaction { get; set; }
        [ProtoMember(5), CmDataMember]
        public byte[] SignedHash { get; set; }
        [ProtoMember(6), CmDataMember]
        public string SubmitUserName { get; set; }
        [CmDataMember]
        [ProtoMember(7)]
        public string ReviewUserName { get; set; }
        [ProtoMember(8), CmDataMember]
        public string ApproveUserName { get; set; }
        [CmDataMember]
        [ProtoMember(9)]
        public string AdditionalUserData { get; set; }
    }

    /// <summary>
    /// Serialized only through the Cm contract, under the name "ExtensibleSequenceData"; it carries
    /// no ProtoContract. IsDefault also inspects the ExtensionData that ICmExtensibleDataObject
    /// adds.
    /// </summary>
    [CmDataContract(ContractName = "ExtensibleSequenceData")]
    internal class ExtensibleSequenceDataSurrogate : ICmExtensibleDataObject
    {
        public ExtensibleSequenceDataSurrogate()
        {
        }

        /// <summary>
        /// MemberName keeps the serialized name "RedirectedItemId" even though the property is
        /// called RedirectItemId.
        /// </summary>
        [CmDataMember(MemberName = "RedirectedItemId")]
        public Guid RedirectItemId { get; set; }

        [CmDataMember(MemberName = "OriginalDataVaultSchemaVersion")]
        private string OriginalDataVaultSchemaVersionString
        {
            get => OriginalDataVaultSchemaVersion?.ToString(4);
            set => OriginalDataVaultSchemaVersion = (value == null) ? null : new Version(value);
        }

        /// <summary>
        /// Same string bridge, here for OriginalDataVaultServiceVersion.
        /// </summary>
        [CmDataMember(MemberName = "OriginalDataVaultServiceVersion")]
        private string OriginalDataVaultServiceVersionString
        {
            get => OriginalDataVaultServiceVersion?.ToString(4);
            set => OriginalDataVaultServiceVersion = (value == null) ? null : new Version(value);
        }

        [CmDataMember]
        public Guid OriginalItemId { get; set; }

        /// <summary>
        /// Same string bridge for XVaultServiceVersion.
        /// </summary>
        [CmDataMember(MemberName = "XVaultServiceVersion")]
        private string XVaultServiceVersionString
        {
            get => XVaultServiceVersion?.ToString(4);
            set => XVaultServiceVersion = (value == null) ? null : new Version(value);
        }

        [CmDataMember(MemberName = "UsesMSDevice")]
        public bool UsesMSDevice { get; set; }

        /// <summary>
        /// True only when every member holds its default: null versions, empty Guids, no extension
        /// data and UsesMSDevice false. Setting any one of them, e.g. RedirectItemId to a non-empty
        /// Guid, makes it false.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // ExtensionData is implemented explicitly, so it is reachable only through the
                // interface type.
                var extensionDataObject = this as ICmExtensibleDataObject;
                return OriginalDataVaultSchemaVersion == null && RedirectItemId == Guid.Empty
                    && OriginalItemId == Guid.Empty && extensionDataObject.ExtensionData == null
                    && OriginalDataVaultServiceVersion == null && XVaultServiceVersion == null
                    && !UsesMSDevice;
            }
        }

        /// <summary>
        /// This Version property and the two that follow are not marked for serialization
        /// themselves; the private string properties above carry their values.
        /// </summary>
        public Version OriginalDataVaultSchemaVersion { get; set; }

        public Version OriginalDataVaultServiceVersion { get; set; }

        public Version XVaultServiceVersion { get; set; }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
    }

    /// <summary>
    /// A plain record whose two enum members, ValueType and ItemType, are each stored through their
    /// own adapter field.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class FieldTransferData
    {
        [ProtoMember(1)]
        [CmDataMember]
        public string MappingName { get; set; }
        [CmDataMember]
        [ProtoMember(2)]
        public string ShortName { get; set; }
        [ProtoMember(3), CmDataMember]
        public string LongName { get; set; }
        [ProtoMember(4, Name = "ValueType")]
        [CmDataMember(MemberName = "ValueType")]
        private readonly EnumSerializationAdapter<ValueTypeId> m_ValueTypeAdapter = new EnumSerializationAdapter<ValueTypeId>();
        public ValueTypeId ValueType
        {
            get => m_ValueTypeAdapter.Value;
            set => m_ValueTypeAdapter.Value = value;
        }

        [CmDataMember]
        [ProtoMember(5)]
        public bool IsCustomValue { get; set; }

        [ProtoMember(6, Name = "ItemType")]
        [CmDataMember(MemberName = "ItemType")]
        private readonly EnumSerializationAdapter<ItemTypeId> m_ItemTypeAdapter = new EnumSerializationAdapter<ItemTypeId>();
        public ItemTypeId ItemType
        {
            get => m_ItemTypeAdapter.Value;
            set => m_ItemTypeAdapter.Value = value;
        }

        [CmDataMember]
        [ProtoMember(7)]
        public string DefinitionData { get; set; }
    }

    [CmDataContract]
    [ProtoContract]
    public class IdentityData
    {
        [ProtoMember(1)]
        [CmDataMember]
        public Guid Id { get; set; }
        [CmDataMember]
        [ProtoMember(2)]
        public string Name { get; set; }
        [ProtoMember(3, Name = "Type")]
        [CmDataMember(MemberName = "Type")]
        private readonly EnumSerializationAdapter<IdentityType> m_TypeAdapter = new EnumSerializationAdapter<IdentityType>();
        public IdentityType Type
        {
            get => m_TypeAdapter.Value;
            set => m_TypeAdapter.Value = value;
        }
    }

    /// <summary>
    /// This type declares no ProtoInclude, so its member tags start at 1.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class InjectionQueryTransferData : VersionTransferData
    {
        public InjectionQueryTransferData() : base()
        {
        }

        [CmDataMember]
        [ProtoMember(1)]
        public string XmlData { get; set; }

        [ProtoMember(2)]
        [CmDataMember]
        public string PreferredChannel { get; set; }
    }

    /// <summary>
    /// ProcedureSampleTransferData takes tag 1, so the members run from 2 to 19.
    /// </summary>
    [CmDataContract]
    [ProtoContract, ProtoInclude(1, typeof(ProcedureSampleTransferData))]
    public class InjectionTransferData : VersionTransferData
    {
        public InjectionTransferData() : base()
        {
        }

        [CmDataMember]
        [ProtoMember(2)]
        public string ConcentrationLevel { get; set; }

        [ProtoMember(3, Name = "Type")]
        [CmDataMember(MemberName = "Type")]
        private readonly EnumSerializationAdapter<SampleType> m_TypeAdapter = new EnumSerializationAdapter<SampleType>();
        public SampleType Type
        {
            get => m_TypeAdapter.Value;
            set => m_TypeAdapter.Value = value;
        }

        [ProtoMember(4, Name = "Status")]
        [CmDataMember(MemberName = "Status")]
        private readonly EnumSerializationAdapter<InjectionStatus> m_StatusAdapter = new EnumSerializationAdapter<InjectionStatus>();
        public InjectionStatus Status
        {
            get => m_StatusAdapter.Value;
            set => m_StatusAdapter.Value = value;
        }

        [CmDataMember]
        [ProtoMember(5)]
        public string Position { get; set; }

        [ProtoMember(6), CmDataMember]
        public double InjectVolume { get; set; }

        /// <summary>
        /// The inject time is stored as two serialized fields: the raw DateTimeOffset under
        /// "InjectTime" (tag 7) and the unknown-offset flag under tag 19. The InjectTime property
        /// combines the two.
        /// </summary>
        [ProtoMember(7, Name = "InjectTime")]
        [CmDataMember(MemberName = "InjectTime")]
        private DateTimeOffset? m_InjectTimeOffset;
        [ProtoMember(19, Name = "InjectTimeUnknownOffset")]
        [CmDataMember(MemberName = "InjectTimeUnknownOffset")]
        private bool m_InjectTimeUnknownOffset;

        /// <summary>
        /// Get returns null when no offset is stored. Otherwise it builds a DateTimeOffsetEx from
        /// the stored value and the flag; for example, a stored time with the flag true yields new
        /// DateTimeOffsetEx(time, true). Set splits a value back into the two fields.
        /// </summary>
        public DateTimeOffsetEx? InjectTime
        {
            get => m_InjectTimeOffset.HasValue
                ? new DateTimeOffsetEx(m_InjectTimeOffset.Value, m_InjectTimeUnknownOffset)
                : null;
            set
            {
                if(value != null)
                {
                    m_InjectTimeOffset = value.Value.DateTimeOffset;
                    m_InjectTimeUnknownOffset = value.Value.OffsetIsUnknown;
                }
                else
                {
                    // Clearing also resets the flag, so both serialized fields return to their
                    // defaults when no time is stored.
                    m_InjectTimeOffset = null;
                    m_InjectTimeUnknownOffset = false;
                }
            }
        }
        [CmDataMember]
        [ProtoMember(8)]
        public string SpikeGroup { get; set; }

        [ProtoMember(9), CmDataMember]
        public double? Weight { get; set; }

        [ProtoMember(10), CmDataMember]
        public double? DilutionFactor { get; set; }

        [ProtoMember(11), CmDataMember]
        public double? IstdAmount { get; set; }

        [ProtoMember(12), CmDataMember]
        public string Identification { get; set; }

        [ProtoMember(13), CmDataMember]
        public string ReplicateId { get; set; }

        [ProtoMember(14), CmDataMember]
        public string ProcedureSampleCategory { get; set; }

        [ProtoMember(15, Name = "LockedStatus")]
        [CmDataMember(MemberName = "LockedStatus")]
        private readonly EnumSerializationAdapter<InjectionLockedStatus> m_LockedStatusAdapter = new EnumSerializationAdapter<InjectionLockedStatus>();
        public InjectionLockedStatus LockedStatus
        {
            get => m_LockedStatusAdapter.Value;
            set => m_LockedStatusAdapter.Value = value;
        }

        [ProtoMember(16), CmDataMember]
        public Guid LockTransaction { get; set; }

        [ProtoMember(17), CmDataMember]
        public string Guid { get; set; }

        [ProtoMember(18), CmDataMember]
        public int NumberOfReinjections { get; set; }
    }

    [CmDataContract]
    [ProtoContract]
    public class InstrumentMethodTransferData : VersionTransferData
    {
        public InstrumentMethodTransferData() : base()
        {
        }

        [CmDataMember]
        [ProtoMember(1)]
        public string Instrument { get; set; }
        [CmDataMember]
        [ProtoMember(2)]
        public string Server { get; set; }
        [ProtoMember(3), CmDataMember]
        public byte[] BlobData { get; set; }
    }

    [CmDataContract]
    [ProtoContract, ProtoInclude(1,typeof(LinkType))]
    public class ItemLinkTransferData
    {
        /// <summary>
        /// TargetUrl starts as an empty string rather than null; Type and TargetId keep their
        /// defaults.
        /// </summary>
        public ItemLinkTransferData()
        {
            TargetUrl = string.Empty;
        }

        [ProtoMember(2, Name = "Type")]
        [CmDataMember(MemberName = "Type")]
        private readonly EnumSerializationAdapter<LinkType> m_TypeAdapter = new EnumSerializationAdapter<LinkType>();
        public LinkType Type
        {
            get => m_TypeAdapter.Value;
            set => m_TypeAdapter.Value = value;
        }

        [ProtoMember(4)]
        [CmDataMember]
        public Guid TargetId { get; set; }

        [CmDataMember]
        [ProtoMember(5)]
        public string TargetUrl { get; set; }
    }

    [CmDataContract]
    [ProtoContract]
    public class ItemOrderTransferData
    {
        public ItemOrderTransferData()
        {
        }

        [ProtoMember(1)]
        [CmDataMember]
        public int Index { get; set; }
        [CmDataMember]
        [ProtoMember(2)]
        public Guid ChildId { get; set; }
        [CmDataMember]
        [ProtoMember(3)]
        public long CreateTransactionNumber { get; set; }
        [ProtoMember(4), CmDataMember]
        public long InvalidateTransactionNumber { get; set; }

        /// <summary>
        /// For Index 3, CreateTransactionNumber 10 and InvalidateTransactionNumber 12, this yields
        /// "[3]: {&lt;ChildId&gt;}, 10 - 12". The doubled braces in the format string produce
        /// literal braces around the ChildId.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0}]: {{{1}}}, {2} - {3}", Index, ChildId, CreateTransactionNumber, InvalidateTransactionNumber);
        }
    }
}
