/*
 * Records one shared audit trail entry for the CmData serializer and protobuf-net. It holds the
 * operation and item type as adapter-backed enums, a transaction id and two transaction numbers, a
 * description, a list of relations and raw detail bytes. The constructor sets Description to an
 * empty string and Relations to an empty list. Because Relations has a private setter, callers can
 * fill the list but not replace it. ToString reads these members to give a one-line summary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Data.Common
{
    [Mivotor.Common.Serialization.CmDataContract(KnownTypes = "GetKnownTypes")]
    [ProtoContract]
    [ProtoInclude(1, typeof(AuditTrailRelationTransferData))]
    public class SharedAuditTrailTransferData
    {
        public SharedAuditTrailTransferData()
        {
            Description = string.Empty;
            Relations = new List<AuditTrailRelationTransferData>();
        }

        [Mivotor.Common.Serialization.CmDataMember(MemberName = "Operation")]
        [ProtoMember(2, Name= "Operation")]
        private readonly EnumSerializationAdapter<ItemOperation> m_OperationAdapter = new EnumSerializationAdapter<ItemOperation>();
        public ItemOperation Operation
        {
            get { return m_OperationAdapter.Value; }
            set { m_OperationAdapter.Value = value; }
        }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(3)]
        public Guid TransactionId { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(4)]
        public long TransactionNumber { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(5)]
        public long TransactionNumber70 { get; set; }

        [Mivotor.Common.Serialization.CmDataMember]
        [ProtoMember(6)]
        public string Description { get; set; }

        [Mivotor.Common.Serialization.CmDataMember(MemberName = "ItemType")]
        [ProtoMember(7, Name = "ItemType")]
        private readonly EnumSerializationAdapter<ItemTypeId> m_ItemTypeAdapter = new EnumSerializationAdapter<ItemTypeId>();
        public ItemTypeId ItemType
        {
            get { return m_ItemTypeAdapter.Value; }
            set { m_ItemTypeAdapter.Value = value; }
        }

        [ProtoMember(8)]
        [Mivotor.Common.Serialization.CmDataMember(SerializationType = typeof(List<AuditTrailRelationTransferData>))]
        public IList<AuditTrailRelationTransferData> Relations { get; private set; }

        [ProtoMember(9)]
        [Mivotor.Common.Serialization.CmDataMember]
        public byte[] Details { get; set; }

        /// <summary>
        /// Uses the invariant culture and shows at most the first relation. For example, with
        /// Relations empty, the result is Operation, the description in quotes and ItemType joined
        /// by ", ". With two relations, only Relations[0] is appended as a fourth part.
        /// </summary>
        public override string ToString()
        {
            if (Relations.Count > 0)
            {
                var relation = Relations[0];

                return String.Format(CultureInfo.InvariantCulture, "{0}, \"{1}\", {2}, {3}", Operation,
                    Description,
                    ItemType, relation);
            }

            return String.Format(CultureInfo.InvariantCulture, "{0}, \"{1}\", {2}", Operation, Description, ItemType);
        }

        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Builds the list holding AuditTrailRelationTransferData on the first call, matching the
        /// type registered with ProtoInclude, and returns the cached list afterwards.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>
                {
                    typeof (AuditTrailRelationTransferData)
                };
            }
            return s_KnownTypeList;
        }
    }
}
