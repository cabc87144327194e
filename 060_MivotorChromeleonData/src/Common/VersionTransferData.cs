/*
 * Defines the root protobuf and CmDataContract transfer object for a versioned item, with
 * identity, transaction, comment, binary payload and hash members plus four keyed collections of
 * child transfer objects. The twenty-one [ProtoInclude] entries let protobuf-net write and read
 * any listed subclass through this base type. Their tags 1–21 sit below the member tags 25–43, so
 * the two ranges never collide in the base message. The scalar members carry [CmDataMember], while
 * ReadFrom and WriteTo handle the four dictionaries and TypeVersion by hand, turning each
 * dictionary entry into a named sub-target with a Key and a Value. GetKnownTypes supplies the type
 * list named in the CmDataContract attribute.
 */
namespace Mivotor.Chromeleon.Data.Common
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Mivotor.Common.Serialization;

    using ProtoBuf;

    // Note: Any change in the attributes [KnownType]/[ProtoInclude] of this class must also be reflected in the method GetKnownTypes().

    #endregion


    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoContract]
    [ProtoInclude(1, typeof(SimpleVersionTransferData))]
    [ProtoInclude(2, typeof(CustomValueTransferData))]
    [ProtoInclude(3, typeof(FieldTransferData))]
    [ProtoInclude(4, typeof(ItemLinkTransferData))]
    [ProtoInclude(5, typeof(RawDataItemTransferData))]
    [ProtoInclude(6, typeof(AssociatedFileTransferData))]
    [ProtoInclude(7, typeof(DataPresentationLayoutTransferData))]
    [ProtoInclude(8, typeof(ElectronicInjectionReportTransferData))]
    [ProtoInclude(9, typeof(ElectronicReportTransferData))]
    [ProtoInclude(10, typeof(InjectionQueryTransferData))]
    [ProtoInclude(11, typeof(InstrumentMethodTransferData))]
    [ProtoInclude(12, typeof(SpectrumTransferData))]
    [ProtoInclude(13, typeof(ProcedureTransferData))]
    [ProtoInclude(14, typeof(ProcessingMethodTransferData))]
    [ProtoInclude(15, typeof(ReportDefinitionTransferData))]
    [ProtoInclude(16, typeof(SequenceDefinitionTransferData))]
    [ProtoInclude(17, typeof(SpectralLibraryTransferData))]
    [ProtoInclude(18, typeof(ChromatogramTransferData))]
    [ProtoInclude(19, typeof(InjectionTransferData))]
    [ProtoInclude(20, typeof(SequenceLayoutTransferData))]
    [ProtoInclude(21, typeof(SequenceTransferData))]
    public class VersionTransferData : ICmSerializable
    {
        /// <summary>
        /// Cache filled on the first GetKnownTypes call and returned unchanged on later calls.
        /// </summary>
        private static List<Type> s_KnownTypeList;

        #region Constructors

        /// <summary>
        /// Name and Comment start as empty strings, so a fresh instance never exposes null for
        /// them. Every other reference member, including the four dictionaries, starts null.
        /// </summary>
        public VersionTransferData()
        {
            Name = string.Empty;
            Comment = string.Empty;
        }

        #endregion

        #region Properties

        [CmDataMember]
        [ProtoMember(25)]
        public Guid ItemId { get; set; }

        [CmDataMember]
        [ProtoMember(26)]
        public Guid VersionId { get; set; }

        /// <summary>
        /// The version of the data model type for which the transfer object was created. 
        /// </summary>
        [ProtoMember(27)]
        public Version TypeVersion { get; set; }

        [CmDataMember]
        [ProtoMember(28)]
        public string Name { get; set; }

        [CmDataMember]
        [ProtoMember(29)]
        public Guid CreateTransactionLogId { get; set; }

        [CmDataMember]
        [ProtoMember(30)]
        public Guid InvalidateTransactionLogId { get; set; }

        [CmDataMember]
        [ProtoMember(31)]
        public long CreateTransactionNumber { get; set; }

        [CmDataMember]
        [ProtoMember(32)]
        public long InvalidateTransactionNumber { get; set; }

        [CmDataMember]
        [ProtoMember(33)]
        public long CreateTransactionNumber70 { get; set; }

        [CmDataMember]
        [ProtoMember(34)]
        public long InvalidateTransactionNumber70 { get; set; }

        [CmDataMember]
        [ProtoMember(35)]
        public string Comment { get; set; }

        [CmDataMember]
        [ProtoMember(36)]
        public byte[] DisplaySettings { get; set; }

        [CmDataMember]
        [ProtoMember(37)]
        public byte[] ExtensibleData { get; set; }

        [CmDataMember]
        [ProtoMember(38)]
        public byte[] DataHash { get; set; }

        [CmDataMember]
        [ProtoMember(39)]
        public byte[] VersionHash { get; set; }

        /// <summary>
        /// The four dictionaries stay null until they are assigned or until ReadFrom finds matching
        /// sub-sources. WriteTo skips a null dictionary entirely, so a null dictionary is written
        /// as no entries and read back as null on a fresh instance.
        /// </summary>
        [ProtoMember(40)]
        public IDictionary<LinkUsage, IList<ItemLinkTransferData>> Links { get; set; }

        [ProtoMember(41)]
        public IDictionary<string, IList<FieldTransferData>> Fields { get; set; }

        [ProtoMember(42)]
        public IDictionary<string, IList<CustomValueTransferData>> CustomValues { get; set; }

        [ProtoMember(43)]
        public IDictionary<ItemTypeId, IList<SimpleVersionTransferData>> SimpleItems { get; set; }

        #endregion

        #region ICmSerializable implementation

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            // Existing dictionaries are emptied first. If the source then has no entries of a
            // kind, the emptied dictionary (or null) is kept; otherwise a new dictionary replaces
            // it.
            Links?.Clear();
            Fields?.Clear();
            CustomValues?.Clear();
            SimpleItems?.Clear();

            // Materialized once, so the four name filters below scan the same list instead of
            // enumerating SubSources four times.
            var subSources = source.SubSources.ToList();

            // Read links
            var linksSources = subSources.Where(ss => string.Equals(ss.Name, "LinkItem", StringComparison.OrdinalIgnoreCase)).ToList();
            // Names are matched ordinal and case-insensitive, so "linkitem" and "LinkItem" are
            // both taken. Each matching sub-source becomes one dictionary entry, with its Key
            // unwrapped from the enum adapter that WriteTo used. Dictionary.Add throws
            // ArgumentException if two sub-sources carry the same key.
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

            // Read fields
            var fieldSources = subSources.Where(ss => string.Equals(ss.Name, "FieldItem", StringComparison.OrdinalIgnoreCase)).ToList();
            // Example: sub-sources FieldItem{Key "A", Value [f1]} and FieldItem{Key "B", Value
            // [f2, f3]} give Fields two entries, the second list holding two items.
            if (fieldSources.Count > 0)
            {
                Fields = new Dictionary<string, IList<FieldTransferData>>();
                foreach (var fieldSource in fieldSources)
                {
                    var key = fieldSource.ReadKnownObject<string>("Key", true);
                    var value = fieldSource.ReadKnownObject<List<FieldTransferData>>("Value", true);
                    Fields.Add(key, value);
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

            // Read simple items
            var simpleVersionSources = subSources.Where(ss => string.Equals(ss.Name, "SimpleItem", StringComparison.OrdinalIgnoreCase)).ToList();
            if (simpleVersionSources.Count > 0)
            {
                SimpleItems = new Dictionary<ItemTypeId, IList<SimpleVersionTransferData>>();
                foreach (var simpleVersionSource in simpleVersionSources)
                {
                    var key = simpleVersionSource.ReadKnownObject<EnumSerializationAdapter<ItemTypeId>>("Key", true);
                    var value = simpleVersionSource.ReadKnownObject<List<SimpleVersionTransferData>>("Value", true);
                    SimpleItems.Add(key.Value, value);
                }
            }

            // TypeVersion is only overwritten when the string is present. new Version("1.2")
            // yields Major 1 and Minor 2, and Version.ToString in WriteTo gives back "1.2". A
            // string that Version cannot parse makes the constructor throw.
            if (source.ReadString("TypeVersion", out var versionString, true))
            {
                TypeVersion = new Version(versionString);
            }
        }

        /// <summary>
        /// Mirrors ReadFrom: each dictionary entry becomes its own sub-target named LinkItem,
        /// FieldItem, CustomValueItem or SimpleItem, holding a Key and a Value. Enum keys are
        /// wrapped in EnumSerializationAdapter here and unwrapped again on read. The sub-target
        /// names written here must match the names ReadFrom filters on.
        /// </summary>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            // TypeVersion is written unconditionally, so it has to be set before serializing.
            target.WriteString("TypeVersion", TypeVersion.ToString());

            if (Links != null)
            {
                foreach (var linkPair in Links)
                {
                    var linksTarget = target.AddSubTarget("LinkItem");
                    linksTarget.WriteObject("Key", new EnumSerializationAdapter<LinkUsage>(linkPair.Key));
                    linksTarget.WriteObject("Value", linkPair.Value);
                }
            }

            if (Fields != null)
            {
                foreach (var pair in Fields)
                {
                    var fieldTarget = target.AddSubTarget("FieldItem");
                    fieldTarget.WriteObject("Key", pair.Key);
                    fieldTarget.WriteObject("Value", pair.Value);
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

            if (SimpleItems != null)
            {
                foreach (var pair in SimpleItems)
                {
                    var fieldTarget = target.AddSubTarget("SimpleItem");
                    fieldTarget.WriteObject("Key", new EnumSerializationAdapter<ItemTypeId>(pair.Key));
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
            // Built lazily on the first call. It lists the four element types of the dictionaries,
            // not the subclasses from [ProtoInclude]. As the notes above say, the list has to be
            // kept in line with the attributes.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof(SimpleVersionTransferData),
                    typeof(CustomValueTransferData),
                    typeof(FieldTransferData),
                    typeof(ItemLinkTransferData)
                };
            }
            return s_KnownTypeList;
        }

        #endregion
    }
}
