using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Represent a access group member list for one access group.
    /// </summary>
    [CmDataContract()]
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    public class AccessGroupMemberList
    {
        [ProtoMember(1)]
        [CmDataMember(MemberName = "AccessGroupId")]
        private Guid m_AccessGroupId;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "UserIds")]
        private List<Guid> m_UserIds;

        /// <summary>
        /// Used by serializers only; with SkipConstructor the member list may stay null until first
        /// use.
        /// </summary>
        private AccessGroupMemberList()
        {
        }

        /// <summary>
        /// Create an AccessGroupMemberList object
        /// </summary>
        /// <param name="userIds">List of user ids</param>
        /// <param name="accessGroupId">Access group id</param>
        public AccessGroupMemberList(IEnumerable<Guid> userIds, Guid accessGroupId)
        {
            // Null input is kept as null, and the readers below treat it as empty. Other input is
            // copied, so later changes to the caller's sequence do not affect this list.
            if (userIds == null)
            {
                m_UserIds = null;
            }
            else
            {
                m_UserIds = new List<Guid>(userIds);
            }
            m_AccessGroupId = accessGroupId;
        }

        /// <summary>
        /// Get user list.
        /// </summary>
        public IEnumerable<Guid> UserIds
        {
            get
            {
                // Reading UserIds creates the list, so later serialization may write an empty list
                // instead of none.
                if (m_UserIds == null)
                {
                    m_UserIds = new List<Guid>();
                }
                return m_UserIds;
            }
        }

        /// <summary>
        /// Get access group id.
        /// </summary>
        public Guid AccessGroupId
        {
            get
            {
                return m_AccessGroupId;
            }
        }

        /// <summary>
        /// Get the count of user ids
        /// </summary>
        public int UserCount
        {
            get
            {
                if (m_UserIds == null)
                {
                    return 0;
                }

                return m_UserIds.Count;
            }
        }

        /// <summary>
        /// Check whether a user is member of the group.
        /// </summary>
        /// <param name="userId">User id</param>
        /// <returns>True if the user is member of the group</returns>
        public bool IsMember(Guid userId)
        {
            if (m_UserIds == null)
            {
                return false; // no member, no argument.
            }
            else
            {
                // Linear search; membership checks cost O(n) in the group size.
                return m_UserIds.IndexOf(userId) >= 0;
            }
        }

        /// <summary>
        /// Set membership state of a user.
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="isMember">True if the user should be added to the group</param>
        public void SetIsMember(Guid userId, bool isMember)
        {
            // Adding keeps the list free of duplicates; removing an absent user or from a null
            // list does nothing.
            if (isMember)
            {
                if (m_UserIds == null)
                {
                    m_UserIds = new List<Guid>();
                    m_UserIds.Add(userId);
                }
                else if (!m_UserIds.Contains(userId))
                {
                    // add the user if not already in the list.
                    m_UserIds.Add(userId);
                }
            }
            else
            {
                if (m_UserIds == null)
                {
                    return;
                }
                m_UserIds.Remove(userId);
            }
        }
    }
}
