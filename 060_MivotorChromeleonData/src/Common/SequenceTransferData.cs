/*
 * Carries a sequence's instrument, server, channel, procedure, redirect and data vault details,
 * and an electronic signature, for the CmData serializer and protobuf-net. The signature state is
 * an enum held in a private EnumSerializationAdapter, which the public DesignatedSignatureStates
 * property wraps. ElectronicSignatureTransferData is tied in twice: as a protobuf-net derived type
 * through ProtoInclude, and as a known type for the CmData serializer through GetKnownTypes.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// ProtoInclude claims tag 1, which is why the members start at tag 2. KnownTypes names the
    /// static method below by its string name.
    /// </summary>
    [Mivotor.Common.Serialization.CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoContract]
    [ProtoInclude(1,typeof(ElectronicSignatureTransferData))]    
    public class SequenceTransferData : VersionTransferData
    {
        public SequenceTransferData()
        {
        }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(2)]
        public string Instrument { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(3)]
        public string Server { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(4)]
        public string PreferredChannel { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(5)]
        public string OriginalProcedure { get; set; }
       
        /// <summary>
        /// The attributes go on the adapter under the property's name, so the serialized member is
        /// named after the public DesignatedSignatureStates rather than the field.
        /// </summary>
        [Mivotor.Common.Serialization.CmDataMember(MemberName = "DesignatedSignatureStates")]
        [ProtoMember(6,Name="DesignatedSignatureStates")]
        private readonly EnumSerializationAdapter<SignatureStatus> m_DesignatedSignatureStatesAdapter = new EnumSerializationAdapter<SignatureStatus>();

        public SignatureStatus DesignatedSignatureStates
        {
            get { return m_DesignatedSignatureStatesAdapter.Value; }
            set { m_DesignatedSignatureStatesAdapter.Value = value; }
        }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(7)]
        public string RedirectUrl { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(8)]
        public string OriginalUrl { get; set; }

        [ProtoMember(9)]
        [Mivotor.Common.Serialization.CmDataMember]
        public Guid RedirectUser { get; set; }

        [ProtoMember(10)]
        [Mivotor.Common.Serialization.CmDataMember]
        public string OriginalDataVaultInfo { get; set; }

        [ProtoMember(11)]
        [Mivotor.Common.Serialization.CmDataMember]
        public ElectronicSignatureTransferData Signature { get; set; }

        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Creates the one-entry known-type list on its first call and returns the cached list
        /// after that.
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
    }
}
