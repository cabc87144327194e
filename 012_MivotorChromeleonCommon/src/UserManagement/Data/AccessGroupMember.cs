using System;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Represent a member of the access group, for clients
    /// </summary>
    [CmDataContract()]
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class AccessGroupMember
    {
        [ProtoMember(1)]
        [CmDataMember(MemberName = "UserId")]
        private Guid m_UserId;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "AccessGroupId")]
        private Guid m_AccessGroupId;

        /// <summary>
        /// Used by serializers only; the public constructor always sets both ids.
        /// </summary>
        private AccessGroupMember()
        {
        }

        /// <summary>
        /// Create an AccessGroupMember object
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="accessGroupId">Access group id</param>
        public AccessGroupMember(Guid userId, Guid accessGroupId)
        {
            // Neither id is checked, so Guid.Empty is accepted.
            m_UserId = userId;
            m_AccessGroupId = accessGroupId;
        }

        /// <summary>
        /// Get the user id member.
        /// </summary>
        public Guid UserId
        {
            get
            {
                return m_UserId;
            }
        }

        /// <summary>
        /// Get the access group id member.
        /// </summary>
        public Guid AccessGroupId
        {
            get
            {
                return m_AccessGroupId;
            }
        }
    }
}
