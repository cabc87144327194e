/*
 * Carries a sequence definition's location and name, its preferred channel, report definition and
 * data presentation layout as strings, plus the designated signature states, for the CmData
 * serializer and protobuf-net.
 */
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    [Mivotor.Common.Serialization.CmDataContract]
    [ProtoContract]
    public class SequenceDefinitionTransferData : VersionTransferData
    {
        /// <summary>
        /// Suppresses code-analysis rule CA2214, which warns about calling overridable members from
        /// a constructor, for this constructor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public SequenceDefinitionTransferData()
        {
        }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(1)]
        public string SequenceLocation { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(2)]
        public string SequenceName { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(3)]
        public string PreferredChannel { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(4)]
        public string PreferredReportDefinition { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(5)]
        public string PreferredDataPresentationLayout { get; set; }

        /// <summary>
        /// The SignatureStatus value lives in this adapter field, which carries both serializers'
        /// attributes under the property's name. DesignatedSignatureStates only reads and writes
        /// its Value.
        /// </summary>
        [Mivotor.Common.Serialization.CmDataMember(MemberName = "DesignatedSignatureStates")]
        [ProtoMember(6, Name="DesignatedSignatureStates")]
        private readonly EnumSerializationAdapter<SignatureStatus> m_DesignatedSignatureStatesAdapter = new EnumSerializationAdapter<SignatureStatus>();

        public SignatureStatus DesignatedSignatureStates
        {
            get { return m_DesignatedSignatureStatesAdapter.Value; }
            set { m_DesignatedSignatureStatesAdapter.Value = value; }
        }
    }



}
