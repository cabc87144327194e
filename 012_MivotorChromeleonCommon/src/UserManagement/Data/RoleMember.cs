using System;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Serializable role to user membership mapping
    /// </summary>
    [CmDataContract, ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class RoleMember
    {
        /// <summary>
        /// The protobuf field numbers are the wire format. Changing them breaks data that has
        /// already been stored.
        /// </summary>
        [ProtoMember(1), CmDataMember(MemberName="UserId")]
        private Guid m_UserId;
        [CmDataMember(MemberName="RoleId"), ProtoMember(2)]
        private Guid m_RoleId;

        /// <summary>
        /// Protobuf serialization
        /// </summary>
        private RoleMember() {
        }

        /// <summary>
        /// Constructs an instance
        /// </summary>
        /// <param name="userId">User that belongs to role</param>
        /// <param name="roleId">Role</param>
        public RoleMember(Guid userId, Guid roleId) {
            m_UserId = userId;
            m_RoleId = roleId;
        }

        /// <summary>
        /// Gets the user id
        /// </summary>
        public Guid UserId {
            get { return m_UserId; }
        }

        /// <summary>
        /// Gets the role id
        /// </summary>
        public Guid RoleId {
            get { return m_RoleId; }
        }
    }
}
