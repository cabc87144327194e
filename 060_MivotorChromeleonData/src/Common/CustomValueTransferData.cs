/*
 * Carries one custom value, named by its field mapping name. It has a value type and three
 * nullable slots for numeric, string and date-time content. ValueType is serialized through an
 * enum adapter field under the name "ValueType", and the property only forwards to that adapter.
 */
using System;
using ProtoBuf;

using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common
{
    [CmDataContract]
    [ProtoContract]
    public class CustomValueTransferData
    {
        [CmDataMember]
        [ProtoMember( 1 )]
        public string FieldMappingName { get; set; }

        /// <summary>
        /// MemberName and Name keep the serialized name equal to the property's name, whatever the
        /// field is called.
        /// </summary>
        [CmDataMember( MemberName = "ValueType" )]
        [ProtoMember( 2, Name = "ValueType" )]
        private readonly EnumSerializationAdapter<ValueTypeId> m_ValueTypeAdapter =
                new EnumSerializationAdapter<ValueTypeId>();

        public ValueTypeId ValueType
        {
            get
            {
                return m_ValueTypeAdapter.Value;
            }
            set
            {
                m_ValueTypeAdapter.Value = value;
            }
        }

        /// <summary>
        /// The three value slots are independent. Nothing here ties which one is set to ValueType,
        /// and null marks a slot as empty.
        /// </summary>
        [CmDataMember]
        [ProtoMember( 3 )]
        public double? NumericValue { get; set; }

        [CmDataMember]
        [ProtoMember( 4 )]
        public string StringValue { get; set; }

        [CmDataMember]
        [ProtoMember( 5 )]
        public DateTime? DateTimeValue { get; set; }
    }
}
