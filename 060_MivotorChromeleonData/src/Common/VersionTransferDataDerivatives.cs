/*
 * Declares the concrete transfer objects that derive from VersionTransferData and the lighter
 * hierarchy rooted at SimpleVersionTransferData, together with small standalone records for
 * audit-trail relations, axes and calibration settings. Each type is marked for both
 * CmDataContract and protobuf-net. In a protobuf-net hierarchy every level is its own message, so
 * a subclass may reuse low tag numbers as long as they don't clash with the [ProtoInclude] tags on
 * its own level. SimpleVersionTransferData serializes its two dictionaries by hand in the same way
 * VersionTransferData does, while the other types declare no serialization code of their own.
 */
namespace Mivotor.Chromeleon.Data.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.Common.Serialization;

    using ProtoBuf;


    #region AssociatedFileTransferData

    /// <summary>
    /// Included in VersionTransferData under tag 6. ShortcutPath and Content are tags 1 and 2 of
    /// this type's own message level, and both start null.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class AssociatedFileTransferData : VersionTransferData
    {
        #region Constructors

        public AssociatedFileTransferData()
        {
        }

        #endregion

        [CmDataMember]
        [ProtoMember(1)]
        public string ShortcutPath { get; set; }

        [CmDataMember]
        [ProtoMember(2)]
        public byte[] Content { get; set; }
    }

    #endregion

    #region SimpleVersionTransferData

    /// <summary>
    /// Separate root type, not a VersionTransferData subclass. It repeats the identity,
    /// transaction, comment and extensible-data members under tags 10–20, above its own
    /// [ProtoInclude] tags 1–6. It has no TypeVersion, DisplaySettings, hashes, Fields or
    /// SimpleItems.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoContract]
    [ProtoInclude(1, typeof(ItemLinkTransferData))]
    [ProtoInclude(2, typeof(CustomValueTransferData))]
    [ProtoInclude(3, typeof(AssociatedInstrumentTransferData))]
    [ProtoInclude(4, typeof(DetectionSettingTransferDataBase))]
    [ProtoInclude(5, typeof(PeakIdentificationTransferData))]
    [ProtoInclude(6, typeof(SystemSuitabilityTestTransferData))]
    public class SimpleVersionTransferData : ICmSerializable
    {

        #region Constructors

        /// <summary>
        /// Cache for GetKnownTypes, filled on the first call.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        public SimpleVersionTransferData()
        {
        }

        #endregion

        #region Properties

        [CmDataMember]
        [ProtoMember(10)]
        public Guid ItemId { get; set; }

        [CmDataMember]
        [ProtoMember(11)]
        public Guid VersionId { get; set; }

        [CmDataMember]
        [ProtoMember(12)]
        public string Name { get; set; }

        [CmDataMember]
        [ProtoMember(13)]
        public Guid CreateTransactionLogId { get; set; }

        [CmDataMember]
        [ProtoMember(14)]
        public Guid InvalidateTransactionLogId { get; set; }

        [CmDataMember]
        [ProtoMember(15)]
        public long CreateTransactionNumber { get; set; }

        [CmDataMember]
        [ProtoMember(16)]
        public long InvalidateTransactionNumber { get; set; }

        [CmDataMember]
        [ProtoMember(17)]
        public long CreateTransactionNumber70 { get; set; }

        [CmDataMember]
        [ProtoMember(18)]
        public long InvalidateTransactionNumber70 { get; set; }

        [CmDataMember]
        [ProtoMember(19)]
        public string Comment { get; set; }

        [CmDataMember]
        [ProtoMember(20)]
        public byte[] ExtensibleData { get; set; }

        [ProtoMember(21)]
        public IDictionary<LinkUsage, IList<ItemLinkTransferData>> Links { get; set; }

        [ProtoMember(22)]
        public IDictionary<string, IList<CustomValueTransferData>> CustomValues { get; set; }

        #endregion

        #region ICmSerializable implementation

        /// <summary>
        /// Follows the same pattern as VersionTransferData.ReadFrom, limited to LinkItem and
        /// CustomValueItem sub-sources; any other sub-source names are ignored. Existing
        /// dictionaries are cleared and then replaced only when matching entries exist. A repeated
        /// key makes Dictionary.Add throw.
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            Links?.Clear();
            CustomValues?.Clear();

            var subSources = source.SubSources.ToList();

            // Read links
            var linksSources = subSources.Where(ss => string.Equals(ss.Name, "LinkItem", StringComparison.OrdinalIgnoreCase)).ToList();
            if (linksSources.Count > 0)
            {
                Links = new Dictionary<LinkUsage, IList<ItemLinkTransferData>>();
                foreach (var linksSource in linksSources)
                {
                    var key = linksSource.ReadKnownObject<EnumSerializationAdapter<LinkUsage>>("Key", true);
                    var linkValue = linksSource.ReadKnownObject<List<ItemLinkTransferData>>("Value", true);
                    Links.Add(key.Value, linkValue);
                }
            }

            // Read custom values
            var customValueSources = subSources.Where(ss => string.Equals(ss.Name, "CustomValueItem", StringComparison.OrdinalIgnoreCase)).ToList();
            if (customValueSources.Count > 0)
            {
                CustomValues = new Dictionary<string, IList<CustomValueTransferData>>();
                foreach (var customValueSource in customValueSources)
                {
                    var key = customValueSource.ReadKnownObject<string>("Key", true);
                    var value = customValueSource.ReadKnownObject<List<CustomValueTransferData>>("Value", true);
                    CustomValues.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Writes only the two dictionaries, one sub-target per entry. Unlike the base
        /// VersionTransferData, it writes no TypeVersion.
        /// </summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            if (Links != null)
            {
                foreach (var linkPair in Links)
                {
                    var linksTarget = target.AddSubTarget("LinkItem");
                    linksTarget.WriteObject("Key", new EnumSerializationAdapter<LinkUsage>(linkPair.Key));
                    linksTarget.WriteObject("Value", linkPair.Value);
                }
            }

            if (CustomValues != null)
            {
                foreach (var pair in CustomValues)
                {
                    var fieldTarget = target.AddSubTarget("CustomValueItem");
                    fieldTarget.WriteObject("Key", pair.Key);
                    fieldTarget.WriteObject("Value", pair.Value);
                }
            }
        }

        #endregion

        #region Private members

        // Note: this method must contain all types within this file which are KnownTypes of the contract. *sighs*
        // Note: any change in the KnownType and ProtoInclude attributes above must be reflected here, too.
        private static IEnumerable<Type> GetKnownTypes()
        {
            // Lists the element types of the two dictionaries. As the notes above say, it must be
            // kept in line with the attributes.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(ItemLinkTransferData),
                    typeof(CustomValueTransferData)
                };
            }
            return s_KnownTypeList;
        }

        #endregion

    }

    #endregion

    #region AssociatedInstrumentTransferData

    /// <summary>
    /// Included under tag 3 of SimpleVersionTransferData. Instrument and Server are plain strings
    /// stored as given, and both start null.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class AssociatedInstrumentTransferData : SimpleVersionTransferData
    {
        #region Constructors

        public AssociatedInstrumentTransferData()
        {
        }

        #endregion

        [CmDataMember]
        [ProtoMember(1)]
        public string Instrument { get; set; }

        [CmDataMember]
        [ProtoMember(2)]
        public string Server { get; set; }
    }

    #endregion

    #region AuditTrailRelationTransferData

    /// <summary>
    /// Standalone record with no base type and no [ProtoInclude]. Only RelativePath is given a
    /// non-null default.
    /// </summary>
    [CmDataContract]
    [ProtoContract]    
    public class AuditTrailRelationTransferData
    {
        #region Constructors

        public AuditTrailRelationTransferData()
        {
            RelativePath = string.Empty;
        }

        #endregion

        [CmDataMember]
        [ProtoMember(1)]
        public Guid ItemId { get; set; }

        [CmDataMember]
        [ProtoMember(2)]
        public int Number { get; set; }

        [CmDataMember]
        [ProtoMember(3)]
        public string RelativePath { get; set; }

        /// <summary>
        /// Invariant culture keeps the number format independent of the current thread culture.
        /// Example: Number 3 and RelativePath "a/b" give [3], "a/b", with the quotes included.
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}], \"{1}\"", Number, RelativePath);
        }
    }

    #endregion

    #region RawDataItemTransferData

    /// <summary>
    /// Intermediate level under tag 5 of VersionTransferData. Its own subclasses take
    /// [ProtoInclude] tags 1–5 and its members take 6–9, so the two ranges on this level stay
    /// apart.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    [ProtoInclude(1, typeof(AuditTrailTransferData))]
    [ProtoInclude(2, typeof(MSRawItemTransferData))]
    [ProtoInclude(3, typeof(SignalTransferData))]
    [ProtoInclude(4, typeof(SpectralFieldTransferData))]
    [ProtoInclude(5, typeof(CustomRawItemTransferData))]
    public class RawDataItemTransferData : VersionTransferData
    {
        #region Constructors

        /// <summary>
        /// Protected, so only subclasses create instances. RawFileId starts empty, SavedRange
        /// starts as RawDataRange.Unspecified, and RawFileHash is set to null explicitly.
        /// </summary>
        protected RawDataItemTransferData()
        {
            SavedRange = RawDataRange.Unspecified;
            RawFileId = string.Empty;
            RawFileHash = null;
        }

        #endregion

        [CmDataMember]
        [ProtoMember(6)]
        public string RawFileId { get; set; }

        [CmDataMember]
        [ProtoMember(7)]
        public RawDataRange SavedRange { get; set; }
        
        [CmDataMember]
        [ProtoMember(8)]
        public bool HasNoRawData { get; set; }

        [CmDataMember]
        [ProtoMember(9)]
        public byte[] RawFileHash { get; set; }
    }

    #endregion

    #region AuditTrailTransferData

    [CmDataContract]
    [ProtoContract]
    public class AuditTrailTransferData : RawDataItemTransferData
    {
        #region Constructors

        public AuditTrailTransferData()
        {
        }

        #endregion

        [CmDataMember]
        [ProtoMember(2)]
        public DateTimeOffset StartDateTime { get; set; }

        [CmDataMember]
        [ProtoMember(3)]
        public string Instrument { get; set; }

        /// <summary>
        /// Both serializers see this adapter field, not the property, under the member name
        /// HighestSeverity. It is created inline, so the property works from construction on, and
        /// readonly keeps the same adapter instance behind the property.
        /// </summary>
        [CmDataMember(MemberName = "HighestSeverity")]
        [ProtoMember(4, Name = "HighestSeverity")]
        private readonly EnumSerializationAdapter<AuditLevel> m_AuditLevelAdapter = new EnumSerializationAdapter<AuditLevel>();

        /// <summary>
        /// Forwards to the adapter's Value, so setting this property changes what is serialized as
        /// HighestSeverity.
        /// </summary>
        public AuditLevel HighestSeverity
        {
            get { return m_AuditLevelAdapter.Value; }
            set { m_AuditLevelAdapter.Value = value; }
        }
    }

    #endregion

    #region AxisTransferData

    /// <summary>
    /// Plain record with four members. Min and Max are stored as given, with no ordering enforced,
    /// and Unit and Quantity start null.
    /// </summary>
    [CmDataContract]
    [ProtoContract]
    public class AxisTransferData
    {
        public AxisTransferData()
        {
        }

        [CmDataMember]
        [ProtoMember(1)]
        public double Min { get; set; }

        [CmDataMember]
        [ProtoMember(2)]
        public double Max { get; set; }

        [CmDataMember]
        [ProtoMember(3)]
        public string Unit { get; set; }

        [CmDataMember]
        [ProtoMember(4)]
        public string Quantity { get; set; }
    }

    #endregion

    #region CalibrationSettingTransferData

    [CmDataContract]
    [ProtoContract]
    public class CalibrationSettingTransferData
    {
        #region Constructors

        /// <summary>
        /// Public constants for use by other code; no member of this class refers to them.
        /// </summary>
        public const string AllChannels = "?";
        public const string AllChannelsPreV634 = "";

        public CalibrationSettingTransferData()
        {
        }

        #endregion

        /// <summary>
        /// All five members start at their defaults: zero for the ints, Guid.Empty for the Guids
        /// and null for DisabledChannel.
        /// </summary>
        [CmDataMember]
        [ProtoMember(1)]
        public int RelativeInjectionId { get; set; }

        [CmDataMember]
        [ProtoMember(2)]
        public Guid CopiedInjectionId { get; set; }

        [CmDataMember]
        [ProtoMember(3)]
        public int RelativeDisabledComponentId { get; set; }

        [CmDataMember]
        [ProtoMember(4)]
        public Guid CopiedDisabledComponentId { get; set; }

        [CmDataMember]
        [ProtoMember(5)]
        public string DisabledChannel { get; set; }
    }

    #endregion
}
