using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    /// <summary>
    /// Maps unit, user, access group and role ids to display names; an id with no known name
    /// resolves to its own GUID string, so callers always get a non-null string.
    /// </summary>
    public class UserObjectNameResolver : IUserObjectNameResolver
    {
        private bool m_PrependOrgUnit;

        private Dictionary<Guid, string> m_OrgUnitNames;

        private Dictionary<Guid, string> m_UserNames;

        private Dictionary<Guid, string> m_AccessGroupNames;

        private Dictionary<Guid, string> m_RoleNames;

        public UserObjectNameResolver()
        {
        }

        /// <summary>
        /// Order matters: org units are added first so user, group and role names built below can
        /// already look up their unit name when prepending it.
        /// </summary>
        public UserObjectNameResolver(IEnumerable<Data.OrgUnit> orgUnits, IEnumerable<Data.UserData> users, 
            IEnumerable<Data.AccessGroup> accessGroups, IEnumerable<Data.Role> roles, bool prependOrgUnit)
        {
            m_PrependOrgUnit = prependOrgUnit;
            if (orgUnits != null)
            {
                AddOrgUnits(orgUnits);
            }
            if (users != null)
            {
                AddUsers(users);
            }
            if (accessGroups != null)
            {
                AddAccessGroups(accessGroups);
            }
            if (roles != null)
            {
                AddRoles(roles);
            }
        }

        /// <summary>
        /// Format an object name with Organization Unit
        /// </summary>
        /// <param name="orgUnitId">Organization unit id</param>
        /// <param name="name">Name not include Org Unit</param>
        /// <returns>Name with Org Unit</returns>
        private string PrependOrgUnit(Guid orgUnitId, string name)
        {
            if (name == null)
            {
                name = string.Empty;
            }

            if (!m_PrependOrgUnit)
            {
                return name;
            }

            // The unit name is resolved at add time, so units added after users, groups or roles
            // show up as the unit GUID in those cached names. Example: unit "Lab" and user "anna"
            // give "Lab\anna".
            return this.GetOrgUnitName(orgUnitId) + "\\" + name;
        }

        /// <summary>
        /// Add Organization names to resolver
        /// </summary>
        /// <param name="orgUnits">list of organization units</param>
        public void AddOrgUnits(IEnumerable<UserManagement.Data.OrgUnit> orgUnits)
        {
            if (orgUnits == null)
            {
                return;
            }

            if (m_OrgUnitNames == null)
            {
                m_OrgUnitNames = new Dictionary<Guid, string>();
            }

            // A duplicate id overwrites the earlier entry, so the last one in the sequence wins.
            foreach (Data.OrgUnit orgUnit in orgUnits)
            {
                m_OrgUnitNames[orgUnit.Id] = orgUnit.Name;
            }
        }

        /// <summary>
        /// Add user names to resolver.
        /// </summary>
        /// <param name="users">list of user accounts</param>
        public void AddUsers(IEnumerable<UserManagement.Data.UserData> users)
        {
            if (users == null)
            {
                return;
            }

            if (m_UserNames == null)
            {
                m_UserNames = new Dictionary<Guid, string>();
            }

            foreach (Data.UserData user in users)
            {
                // The stored value is the full display name, with the unit already prepended when
                // that option is on.
                m_UserNames[user.Id] = PrependOrgUnit(user.OrgUnit, user.Name);
            }
        }

        /// <summary>
        /// Add access groups to resolver.
        /// </summary>
        /// <param name="accessGroups">list of access groups</param>
        public void AddAccessGroups(IEnumerable<UserManagement.Data.AccessGroup> accessGroups)
        {
            if (accessGroups == null)
            {
                return;
            }

            if (m_AccessGroupNames == null)
            {
                m_AccessGroupNames = new Dictionary<Guid, string>();
            }

            foreach (UserManagement.Data.AccessGroup group in accessGroups)
            {
                m_AccessGroupNames[group.Id] = PrependOrgUnit(group.OrgUnit, group.Name);
            }
        }

        /// <summary>
        /// Add roles to resolver.
        /// </summary>
        /// <param name="roles">list of roles</param>
        public void AddRoles(IEnumerable<UserManagement.Data.Role> roles)
        {
            if (roles == null)
            {
                return;
            }

            if (m_RoleNames == null)
            {
                m_RoleNames = new Dictionary<Guid, string>();
            }

            foreach (UserManagement.Data.Role role in roles)
            {
                m_RoleNames[role.Id] = PrependOrgUnit(role.OrgUnit, role.Name);
            }
        }

        /// <summary>
        /// Get name of a Organization unit by id.
        /// </summary>
        /// <param name="orgUnitId">Organization unit id</param>
        /// <returns>Organization unit name</returns>
        public string GetOrgUnitName(Guid orgUnitId)
        {
            // The common unit always resolves to its built-in name, even when no units were added
            // or the dictionary holds a different name for that id.
            if (orgUnitId == UserManagement.Data.OrgUnit.CommonOrgUnit.Id)
            {
                return UserManagement.Data.OrgUnit.CommonOrgUnit.Name;
            }

            string name;
            if (m_OrgUnitNames != null && m_OrgUnitNames.TryGetValue(orgUnitId, out name))
            {
                return name;
            }

            // Unknown ids fall back to the GUID text rather than null or an exception, so log and
            // audit output keeps a traceable value.
            return orgUnitId.ToString();
        }

        /// <summary>
        /// Get name of a user by user id.
        /// </summary>
        /// <param name="userId">User account id</param>
        /// <returns>User name</returns>
        public string GetUserName(Guid userId)
        {
            string name;
            if (m_UserNames != null && m_UserNames.TryGetValue(userId, out name))
            {
                return name;
            }

            return userId.ToString();
        }

        /// <summary>
        /// Get name of an access group by id.
        /// </summary>
        /// <param name="groupId">Access group id</param>
        /// <returns>Access group name</returns>
        public string GetAccessGroupName(Guid groupId)
        {
            string name;
            if (m_AccessGroupNames != null && m_AccessGroupNames.TryGetValue(groupId, out name))
            {
                return name;
            }

            return groupId.ToString();
        }

        /// <summary>
        /// Get name of a role by id.
        /// </summary>
        /// <param name="roleId">Role id</param>
        /// <returns>Role name</returns>
        public string GetRoleName(Guid roleId)
        {
            string name;
            if (m_RoleNames != null && m_RoleNames.TryGetValue(roleId, out name))
            {
                return name;
            }

            return roleId.ToString();
        }
    }
}
