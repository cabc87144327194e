/*
 * Carries one access-control entry (an identity, a role and an entry type) in a form that both
 * ProtoBuf and the CmData attribute serializer can handle. The enum is held in a serialization
 * adapter field, tagged 4 under the name EntryType, and the public EntryType property reads and
 * writes through that adapter.
 */
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Common.Serialization;
using ProtoBuf;
using System;

namespace Mivotor.Chromeleon.Data.Common
{
    // This class serves the same purpose as AccessControlEntry,
    // but adds ProtoBuf serialization.
    [ProtoContractAttribute]
    [CmDataContractAttribute]
    public class AccessControlEntryData
    {
        [ProtoMemberAttribute(2)]
        [CmDataMemberAttribute]
        public Guid IdentityId { get; set; }

        [ProtoMemberAttribute(3)]
        [CmDataMemberAttribute]
        public Guid RoleId { get; set; }

        [ProtoMemberAttribute(4, Name = "EntryType")]
        [CmDataMemberAttribute(MemberName = "EntryType")]
        private readonly EnumSerializationAdapter<AccessControlEntryType> m_EntryTypeAdapter = new EnumSerializationAdapter<AccessControlEntryType>();

        public AccessControlEntryType EntryType
        {
            get { return m_EntryTypeAdapter.Value; }
            set { m_EntryTypeAdapter.Value = value; }
        }
    }
}
