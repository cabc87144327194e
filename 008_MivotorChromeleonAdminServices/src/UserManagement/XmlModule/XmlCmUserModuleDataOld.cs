/*
 * Holds the user database contents serialized under the contract name XmlCmUserModule in the
 * UserDb node, and upgrades them in memory. Load fills the attributed fields through the
 * serialization layer. Update70to71 then grants the ManageGlobalPolicies privilege and raises
 * DatabaseVersion to the 7.1 value. The private helpers look up users, roles and role memberships
 * by linear search, and add the instrument server and scheduler accounts when they are absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Common.Serialization;
using log4net;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    [CmDataContract(ContractName = "XmlCmUserModule")]
    internal class XmlCmUserModuleDataOld
    {
        public const int SAVE_DELAY_MILLISEC = 2000;

        private const int DB_VERSION_7_0 = 0;
        private const int DB_VERSION_7_1 = 1;

        public const string SAVE_NODE_NAME = "UserDb";

        /// <summary>
        /// Each list field is serialized under its MemberName with the given element type. A field
        /// stays null until it is set, which FindUser and FindFullAccessRole check for.
        /// </summary>
        [CmDataMember(MemberName = "UserList", KnownType = typeof(UserData))]
        private List<UserData> m_UserList;

        [CmDataMember(MemberName = "AccessGroups", KnownType = typeof(AccessGroup))]
        private List<AccessGroup> m_AccessGroups;

        [CmDataMember(MemberName = "AccessGroupMembers", KnownType = typeof(AccessGroupMember))]
        private List<AccessGroupMember> m_AccessGroupMembers;

        [CmDataMember(MemberName = "Roles", KnownType = typeof(Role))]
        private List<Role> m_Roles;

        [CmDataMember(MemberName = "RoleMembers", KnownType = typeof(RoleMember))]
        private List<RoleMember> m_RoleMembers;

        [CmDataMember(MemberName = "Policies")]
        private Policies m_Policies;

        /// <summary>
        /// Starts at DB_VERSION_7_0, so a freshly constructed object counts as not yet upgraded.
        /// Update70to71 raises it to DB_VERSION_7_1.
        /// </summary>
        [CmDataMember(MemberName = "DatabaseVersion")]
        [DefaultValue(DB_VERSION_7_0)]
        private int m_DatabaseVersion = DB_VERSION_7_0;

        [CmDataMember(MemberName = "OrgUnits", KnownType = typeof(OrgUnit))]
        private List<OrgUnit> m_OrgUnits;


        public int DatabaseVersion
        {
            get { return m_DatabaseVersion;}
            set { m_DatabaseVersion = value; }
        }


        public List<OrgUnit> OrgUnits
        {
            get { return m_OrgUnits; }
            set { m_OrgUnits = value; }
        }


        public Policies Policies
        {
            get { return m_Policies; }
            set { m_Policies = value; }
        }


        public List<UserData> UserList
        {
            get { return m_UserList; }
            set { m_UserList = value; }
        }


        public List<AccessGroup> AccessGroups
        {
            get { return m_AccessGroups; }
            set { m_AccessGroups = value; }
        }


        public List<AccessGroupMember> AccessGroupMembers
        {
            get { return m_AccessGroupMembers; }
            set { m_AccessGroupMembers = value; }
        }


        public List<Role> Roles
        {
            get { return m_Roles; }
            set { m_Roles = value; }
        }


        public List<RoleMember> RoleMembers
        {
            get { return m_RoleMembers; }
            set { m_RoleMembers = value; }
        }


        /// <summary>
        /// Reads this object from the UserDb node of the file named by UserManagementFiles.UserDb
        /// and returns what ReadObjectFromFile reports.
        /// </summary>
        public bool Load()
        {
            string pathName = UserManagementFiles.UserDb;
            return CmUserFileAccess.ReadObjectFromFile(this, SAVE_NODE_NAME, pathName, true);
        }

        /// <summary>
        /// Returns the first role whose HasName matches "Full Access", or null when there are no
        /// roles or none matches.
        /// </summary>
        private Role FindFullAccessRole()
        {
            if (m_Roles == null)
            {
                return null;
            }

            foreach (var role in m_Roles)
            {
                if (role.HasName("Full Access"))
                {
                    return role;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches by Id and returns null when the list is null or no user has that id.
        /// </summary>
        private UserData FindUser(Guid userId)
        {
            if (m_UserList == null)
            {
                return null;
            }

            foreach (var user in UserList)
            {
                if (user.Id == userId)
                {
                    return user;
                }
            }

            return null;
        }

        /// <summary>
        /// True only when a single RoleMember pairs both ids. AddRoleMember relies on this to avoid
        /// adding the same membership twice.
        /// </summary>
        private bool IsInRole(Guid userId, Guid roleId)
        {
            foreach (var m in RoleMembers)
            {
                if ((m.UserId == userId) && (m.RoleId == roleId))
                {
                    return true;
                }
            }
            return false;
        }

        private void AddRoleMember(Guid userId, Guid roleId)
        {
            if (IsInRole(userId, roleId))
                return;

            RoleMembers.Add(new RoleMember(userId, roleId));
        }

        /// <summary>
        /// Runs only once: it returns false without changes when the version is already 7.1 or
        /// higher. If a Full Access role exists, only that role gains ManageGlobalPolicies;
        /// otherwise every role does. The version is raised even when there are no roles, and the
        /// method then returns true.
        /// </summary>
        internal bool Update70to71()
        {
            if (m_DatabaseVersion >= DB_VERSION_7_1)
            {
                return false; 
            }
             
            if (m_Roles != null)
            {
                var fullAccessRole = FindFullAccessRole();
                if (fullAccessRole != null)
                {
                    if (!fullAccessRole.HasPrivilege("ManageGlobalPolicies"))
                    {
                        // A new list copied from Privileges and extended by one entry is assigned
                        // back through the Privileges setter.
                        var list = new List<string>(fullAccessRole.Privileges);
                        list.Add("ManageGlobalPolicies");
                        fullAccessRole.Privileges = list;
                    }
                }
                else
                {
                    foreach (var role in m_Roles)
                    {
                        if (!role.HasPrivilege("ManageGlobalPolicies"))
                        {
                            var list = new List<string>(role.Privileges);
                            list.Add("ManageGlobalPolicies");
                            role.Privileges = list;
                        }
                    }
                }
            }

            m_DatabaseVersion = DB_VERSION_7_1;
            return true;
        }

        /// <summary>
        /// Adds the default instrument server account only when no user has its fixed id. Returns
        /// whether a user was added.
        /// </summary>
        private bool CreateInstrumentServerAccount()
        {
            if (FindUser(UserManagerConst.USER_ID_INSTRUMENT_SERVER) != null)
            {
                return false;
            }

            // create the Instrumentserver user if it does not yet exist
            var user = DefaultUserManagementObjects.CreateInstrumentServerAccount();

            m_UserList.Add(user);

            return true;
        }

        /// <summary>
        /// Follows the same pattern for the scheduler account, then also makes the new user a
        /// member of the Full Access role when that role exists.
        /// </summary>
        private bool CreateSchedulerAccount()
        {
            if (FindUser(UserManagerConst.USER_ID_SCHEDULER) != null)
            {
                return false;
            }

            // create the Scheduler user if it does not yet exist
            var user = DefaultUserManagementObjects.CreateSchedulerAccount();

            m_UserList.Add(user);

            // add user to Full Access role if it exist
            var fullAccessRole = FindFullAccessRole();
            if (fullAccessRole != null)
            {
                AddRoleMember(user.Id, fullAccessRole.Id);
            }

            return true;
        }
    }
}
