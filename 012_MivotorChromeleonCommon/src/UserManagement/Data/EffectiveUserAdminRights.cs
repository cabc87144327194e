using System;
using System.Collections.Generic;


namespace Mivotor.Chromeleon.Common.UserManagement.Data
{

    /// <summary>
    ///     Provides easy access to the effects of user management operation rights 
    ///     on the level of user management operations.
    /// </summary>
    /// <remarks>
    ///     The calculation of effective user admin rights requires a quite detailed 
    ///     knowledge about the user model and restrictions about user management 
    ///     operations, and connects different areas of user managemnent.
    /// 
    ///     The effective user admin rights provide values that reduce the effort needed
    ///     for UI clients to include user admin rights in a UI.
    /// </remarks>
    public class EffectiveUserAdminRights
    {
        /// <summary>
        ///     Constructs an EffectiveUserAdminRight object for a given UserAdminRights object.
        /// </summary>
        /// <exception cref="ArgumentNullException">rights is null</exception>
        public EffectiveUserAdminRights(UserAdminRights rights)
        {
            if (rights == null)
                throw new ArgumentNullException("rights");

            // Full admin rights switch on every right, including ModifyUserAdminRights, and clear
            // every restriction list, so all Is...Assignable checks return true.
            if (rights.FullAdminRights)
            {
                m_ManagePolicies = true;
                m_ManageAccessGroups = true;
                m_ManageRoles = true;
                m_CreateUsers = true;
                m_CloneUsers = true;
                m_ModifyUsers = true;
                m_ModifyUserAdminRights = true;
                m_ResetUserPasswords = true;
                m_DeleteUsers = true;
                m_AssignAccessGroups = true;
                m_AssignRoles = true;
                m_RestrictCloneableUsers = false;
                m_CloneableUsers = null;
                m_RestrictAssignableRoles = false;
                m_AssignableRoles = null;
                m_RestrictAssignableAccessGroups = false;
                m_AssignableAccessGroups = null;
                return;
            }

            m_ManagePolicies = rights.ManagePolicies;
            m_ManageAccessGroups = rights.ManageAccessGroups;
            m_ManageRoles = rights.ManageRoles;
            m_CreateUsers = rights.CreateUsers;
            m_CloneUsers = rights.CloneUsers;
            m_ModifyUsers = rights.ModifyUsers;
            // Without full admin rights, the right to modify admin rights is always false,
            // whatever the source object holds.
            m_ModifyUserAdminRights = false;
            m_ResetUserPasswords = rights.ResetUserPasswords;
            m_DeleteUsers = rights.DeleteUsers;
            m_AssignAccessGroups = rights.AssignAccessGroups;
            m_AssignRoles = rights.AssignRoles;
            m_RestrictCloneableUsers = rights.RestrictCloneableUsers;
            // The dictionaries are built from fields that were already copied, so a list is kept
            // only if both the right and its restriction flag are set.
            m_CloneableUsers = ToRestrictionDict(
                m_CloneUsers,
                m_RestrictCloneableUsers,
                rights.CloneableUsers);
            m_RestrictAssignableRoles = rights.RestrictAssignableRoles;
            m_AssignableRoles = ToRestrictionDict(
                m_AssignRoles,
                m_RestrictAssignableRoles,
                rights.AssignableRoles);
            m_RestrictAssignableAccessGroups = rights.RestrictAssignableAccessGroups;
            m_AssignableAccessGroups = ToRestrictionDict(
                m_AssignAccessGroups,
                m_RestrictAssignableAccessGroups,
                rights.AssignableAccessGroups);
        }//cnstr


        /// <summary>
        ///     Converts an enumeration of guids to a dictionary that contains all guids.
        ///     Returns null if appropriate.
        /// </summary>
        /// <remarks>
        ///     The reason to do this is that checking if a guid is contained is faster 
        ///     with a dictionary than with a List.
        /// </remarks>
        static Dictionary<Guid, int> ToRestrictionDict(
            bool allowRight, 
            bool restrict, 
            IEnumerable<Guid> ids
            )
        {
            // The right is not available: No restrictions.
            if (!allowRight)
                return null;
            // If there are not restrictions it is unnecessary to build up a dictionary.
            if (!restrict)
                return null;
            // A restricted right with a null or empty id list yields an empty dictionary, so
            // nothing is allowed. This differs from null, which means no restriction.
            Dictionary<Guid, int> result = new Dictionary<Guid, int>();
            if (ids != null)
            {
                foreach (Guid id in ids)
                {
                    // null guids may be contained.
                    result[id] = 1; // Only needed as a reasonably small value type.
                }
            }
            return result;
        }//to restriction dict


        static List<Guid> NoGuids
        {
            get
            {
                // Lazy, without locking, and the same list instance is shared by every caller. A
                // caller that casts the result and adds to it would affect all objects.
                if (m_NoGuids == null)
                    m_NoGuids = new List<Guid>();
                return m_NoGuids;
            }
        }


        #region effective rights


        /// <summary>
        ///     Gets whether the "Manage Policies" right is held.
        /// </summary>
        public bool ManagePolicies
        {
            get { return m_ManagePolicies; }
        }


        /// <summary>
        ///     Gets whether the "Manage Access Groups" right is held.
        /// </summary>
        public bool ManageAccessGroups
        {
            get { return m_ManageAccessGroups; }
        }


        /// <summary>
        ///     Gets whether the "Manage Roles" right is held.
        /// </summary>
        public bool ManageRoles
        {
            get { return m_ManageRoles; }
        }


        /// <summary>
        ///     Gets whether the right to create users is held.
        /// </summary>
        public bool CreateUsers
        {
            get { return m_CreateUsers; }
        }


        /// <summary>
        ///     Gets whether the right to clone users is held.
        /// </summary>
        public bool CloneUsers
        {
            get { return m_CloneUsers; }
        }

        
        /// <summary>
        ///     Gets whether the right to modify users is held.
        /// </summary>
        public bool ModifyUsers
        {
            get { return m_ModifyUsers; }
        }


        /// <summary>
        ///     Gets whether the right to modify administrative rights is held.
        /// </summary>
        public bool ModifyUserAdminRights
        {
            get { return m_ModifyUserAdminRights; }
        }


        /// <summary>
        ///     Gets whether the right to reset passwords is held.
        /// </summary>
        public bool ResetUserPasswords
        {
            get { return m_ResetUserPasswords; }
        }


        /// <summary>
        ///     Gets whether the right to delete users is held.
        /// </summary>
        public bool DeleteUsers
        {
            get { return m_DeleteUsers; }
        }


        /// <summary>
        ///     Gets whether the right to grant Access Groups to user is held.
        ///     It may be restricted to a subset of Access Groups.
        /// </summary>
        public bool AssignAccessGroups
        {
            get { return m_AssignAccessGroups; }
        }


        /// <summary>
        ///     Gets whether the right to grant Access Groups to user is held
        ///     and not restricted to a number of Access Groups.
        /// </summary>
        public bool AssignAccessGroupsUnrestricted 
        { 
            get 
            {
                if (!m_AssignAccessGroups)
                    return false;
                return !m_RestrictAssignableAccessGroups;
            }
        }


        /// <summary>
        ///     Gets whether the right to grant Roles to users is held.
        ///     It may be restricted to a subset of Roles.
        /// </summary>
        public bool AssignRoles
        {
            get { return m_AssignRoles; }
        }


        /// <summary>
        ///     Gets whether the right to grant a Role to any user is held
        ///     and not restricted to a number of Roles.
        /// </summary>
        public bool AssignRolesUnrestricted
        {
            get 
            {
                if (!m_AssignRoles)
                    return false;
                return !m_RestrictAssignableRoles;
            }
        }


        /// <summary>
        ///     Gets whether the right to clone users is restricted to a subset of users.
        /// </summary>
        public bool RestrictCloneableUsers
        {
            get { return m_RestrictCloneableUsers; }
        }

        /// <summary>
        ///     Gets whether the right to assign Roles to users is restricted to a subset of Roles.
        ///     If true, only the the Roles contained in AssignableRoles may be granted.
        /// </summary>
        public bool RestrictAssignableRoles
        {
            get { return m_RestrictAssignableRoles; }
        }


        /// <summary>
        ///     Gets whether the right to assign Access Groups is restricted to a subset of Access Groups.
        ///     If true, only the the Access Groups contained in AssignableAccessGroups may be granted.
        /// </summary>
        public bool RestrictAssignableAccessGroups
        {
            get { return m_RestrictAssignableAccessGroups; }
        }


        /// <summary>
        ///     Gets the identifiers of Users that may be cloned.
        ///     These identifiers may be any Guid.
        /// </summary>
        public IEnumerable<Guid> CloneableUsers
        {
            get 
            {
                if (!m_CloneUsers)
                    return NoGuids;
                // An empty result means either no right or no restriction at all. The Restrict...
                // and right properties tell the two cases apart.
                if (!m_RestrictCloneableUsers)
                    return NoGuids;
                if (m_CloneableUsers == null)
                    return NoGuids;
                return m_CloneableUsers.Keys;
            }
        }


        /// <summary>
        ///     Gets the identifiers of Access Groups that are assignable.
        ///     These identifiers may be any Guid.
        /// </summary>
        public IEnumerable<Guid> AssignableAccessGroups
        {
            get 
            {
                if (!m_AssignAccessGroups)
                    return NoGuids;
                if (!m_RestrictAssignableAccessGroups)
                    return NoGuids;
                if (m_AssignableAccessGroups == null)
                    return NoGuids;
                return m_AssignableAccessGroups.Keys;
            }
        }


        /// <summary>
        ///     Gets the identifiers of the Roles that are assignable.
        ///     If a built-in Role identifier is contained in the enumeration,
        ///     this role may be granted to users.
        /// </summary>
        public IEnumerable<Guid> AssignableRoles
        {
            get 
            {
                if (!m_AssignRoles)
                    return NoGuids;
                if (!m_RestrictAssignableRoles)
                    return NoGuids;
                if (m_AssignableRoles == null)
                    return NoGuids;
                return m_AssignableRoles.Keys;
            }
        }


        /// <summary>
        ///     Returns whether the user identified by a given Guid may be cloned.
        /// </summary>
        public bool IsCloneableUser(Guid userId)
        {
            if (!m_CloneUsers)
                return false;
            // The checks run in a fixed order: first the right, then the restriction flag, then
            // list membership. An unrestricted right allows every id.
            if (!m_RestrictCloneableUsers)
                return true;
            if (m_CloneableUsers == null)
                return false;
            return m_CloneableUsers.ContainsKey(userId);
        }


        /// <summary>
        ///     Returns whether the AccessGroup identified by a given Guid may be granted.
        /// </summary>
        public bool IsAssignableAccessGroup(Guid accessGroupId)
        {
            if (!m_AssignAccessGroups)
                return false;
            if (!m_RestrictAssignableAccessGroups)
                return true;
            if (m_AssignableAccessGroups == null)
                return false;
            return m_AssignableAccessGroups.ContainsKey(accessGroupId);
        }


        /// <summary>
        ///     Returns whether the Role identified by a given Guid may be granted.
        /// </summary>
        public bool IsAssignableRole(Guid roleId)
        {
            if (!m_AssignRoles)
                return false;
            if (!m_RestrictAssignableRoles)
                return true;
            if (m_AssignableRoles == null)
                return false;
            return m_AssignableRoles.ContainsKey(roleId);
        }


        #endregion effective rights


        #region fields

        private bool m_ManagePolicies;
        private bool m_ManageAccessGroups;
        private bool m_ManageRoles;
        private bool m_CreateUsers;
        private bool m_CloneUsers;
        private bool m_ModifyUsers;
        private bool m_ModifyUserAdminRights;
        private bool m_ResetUserPasswords;
        private bool m_DeleteUsers;
        private bool m_AssignAccessGroups;
        private bool m_AssignRoles;
        private bool m_RestrictCloneableUsers;
        private Dictionary<Guid, int> m_CloneableUsers;
        private bool m_RestrictAssignableRoles;
        private Dictionary<Guid, int> m_AssignableRoles;
        private bool m_RestrictAssignableAccessGroups;
        private Dictionary<Guid, int> m_AssignableAccessGroups;

        private static List<Guid> m_NoGuids;

        #endregion fields

    }// EffectiveUserAdminRights
}//namespace
