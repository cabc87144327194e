using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Serializable role members list
    /// </summary>
    [CmDataContract, ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class RoleMemberList
    {
        [CmDataMember(MemberName="RoleId"), ProtoMember(1)]
        private Guid m_RoleId;
        [ProtoMember(2), CmDataMember(MemberName="UserIds")]
        private List<Guid> m_UserIds;

        /// <summary>
        /// Protobuf constructor
        /// </summary>
        private RoleMemberList()
        {            
        }

        /// <summary>
        /// Contructs an instance
        /// </summary>
        /// <param name="userIds">Collection of users</param>
        /// <param name="RoleId">Role</param>
        public RoleMemberList(IEnumerable<Guid> userIds, Guid RoleId) {
            // A null list is kept as null, which UserIds turns into an empty list on first read.
            if (userIds != null) {
                m_UserIds = new List<Guid>(userIds);
            } else {
                m_UserIds = null;
            }
            m_RoleId = RoleId;
        }

        /// <summary>
        /// Gets the user ids list
        /// </summary>
        public IEnumerable<Guid> UserIds {
            // Reading this property never returns null. It returns the live list, so callers can
            // see later membership changes.
            get {
                if (m_UserIds == null) {
                    m_UserIds = new List<Guid>();
                }
                return m_UserIds;
            }
        }

        /// <summary>
        /// Gets the role id
        /// </summary>
        public Guid RoleId {
            get { return m_RoleId; }
        }

        /// <summary>
        /// Gets the user number
        /// </summary>
        public int UserCount {
            get {
                if (m_UserIds == null)
                    return 0;
                else
                    return m_UserIds.Count;
            }
        }

        /// <summary>
        /// Determines if role contains a user
        /// </summary>
        /// <param name="userId">User to check</param>
        /// <returns>True if user is a member, false otherwise</returns>
        public bool IsMember(Guid userId) {
            if (m_UserIds == null) {
                return false;
            } else {
                // This is a linear search, so the cost grows with the number of members.
                return m_UserIds.IndexOf(userId) >= 0;
            }
        }

        /// <summary>
        /// Adds or removes a user to the role
        /// </summary>
        /// <param name="userId">User to add or remove</param>
        /// <param name="isMember">True if user is to be added, false otherwise</param>
        public void SetIsMember(Guid userId, bool isMember) {
            // Adding a user is idempotent: a user who is already a member is not added twice.
            // Removing a user who is absent does nothing.
            if (isMember) {
                if (m_UserIds == null) {
                    m_UserIds = new List<Guid>();
                    m_UserIds.Add(userId);
                } else {
                    if (!m_UserIds.Contains(userId)) {
                        m_UserIds.Add(userId);
                    }
                }
            } else {
                if (m_UserIds != null) {
                    m_UserIds.Remove(userId);
                }
            }
        }
    }
}
