using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using System.Windows.Forms;
using OrgUnitPrivilegedActionIdsList = Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.OrgUnitPrivilegedActionIdsList;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.AdminConsole.UserManager.Common
{
    internal static class Helpers
    {

        /// <summary>
        /// Converts an enumeration of <see cref="Guid"/> instances to a dictionary with the supplied value.
        /// </summary>
        /// <param name="guids">The <see cref="Guid"/> instances which to convert into a dictionary.</param>
        /// <param name="value">The value to attach as value to the <see cref="Guid"/>s in the dictionary.</param>
        /// <returns>A dictionary which is filled with the supplied <see cref="Guid"/>s and attached values.</returns>
        public static Dictionary<Guid, int> ToDictionary(this IEnumerable<Guid> guids, int value)
        {
           Dictionary<Guid, int> retDict = new Dictionary<Guid, int>();
            if (guids != null)
            {
                foreach(Guid id in guids)
                {
                    // Indexer assignment rather than Add, so a Guid given twice keeps one key and
                    // does not throw.
                    retDict[id] = value;
                }
            }
            return retDict;
        }


        /// <summary>
        ///	Removes entries from a dictionary by enumerating through a sequence of keys.
        /// </summary>
        /// <param name="dict">The dictionary from which entries shall be removed.</param>
        /// <param name="guidsToRemove">Keys in an enumeration which should be removed from the dictionary.</param>
        public static void Remove(this Dictionary<Guid, int> dict, IEnumerable<Guid> guidsToRemove)
        {
            if (guidsToRemove != null)
            {
                foreach(Guid guid in guidsToRemove)
                {
                    // The check only skips a lookup; Dictionary.Remove on an absent key is
                    // harmless. A null dict throws as soon as a Guid is enumerated.
                    if (dict.ContainsKey(guid))
                    {
                        dict.Remove(guid);
                    }
                }
            }
        }
        /// <summary>
        ///	Converts an enumeration of Guids into a dictionary, removes every entry in <paramref name="guidsToRemove"/> and then gives the remaining keys back.
        /// </summary>
        /// <param name="guids">The initial set of guids from which to remove elements.</param>
        /// <param name="guidsToRemove">A set of Guids to remove from <paramref name="guids"/>.</param>
        /// <returns>The set of Guids after the supplied <paramref name="guidsToRemove"/> have been removed.</returns>
        public static IEnumerable<Guid> Remove(this IEnumerable<Guid> guids, IEnumerable<Guid> guidsToRemove)
        {
            // Duplicates in guids collapse to one key, so the result is set-like: { A, A, B }
            // minus { B } yields just { A }.
            Dictionary<Guid, int> tmpDict = guids.ToDictionary(1);
            tmpDict.Remove(guidsToRemove);
            // The live Keys collection of a dictionary local to this call is returned; its order
            // follows the dictionary, not the input.
            return tmpDict.Keys;
        }

        /// <summary>
        ///	Convenience method to check if removing roles by a list of ids does not lead to a lockout of all unlocked and active users of the common org unit.
        /// </summary>
        /// <param name="roleIds">A list of roles to remove (which have to be users member of role lists beforehand).</param>
        /// <returns>true if a list of roles can be removed without locking out, false if it would result in a locked out system (which is not good).</returns>
        public static bool CheckNotLockingOutByDeletingRoles(IEnumerable<Guid> roleIds)
        {
            // Empty or null input returns true straight away, even on a system that already has no
            // active admin left.
            if (roleIds == null || ! roleIds.Any())
            {
                // nothing to process, therefore lockout check can be omitted.
                return true;
            }
            // any of the users not in the set to delete must be an admin with at least one role not deleted
            Dictionary<Guid, int> adminRolesLeft = GetPrivilegeMembers("ManageUserDatabase", roleIds);
            foreach (Guid adminId in adminRolesLeft.Keys)
            {
                if (IsUnlockedInteractiveUserOfCommonOrgUnit(adminId))
                {
                    // it means there's at least one user left that can unlock the system.
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        ///	Convenience method to check if removing users by a list of ids does not lead to a lockout of all unlocked and active users of the common org unit.
        /// </summary>
        /// <param name="userIds">A list of users to remove (which have to be users member of role lists beforehand).</param>
        /// <returns>true if a list of users can be removed without locking out, false if it would result in a locked out system (which is not good).</returns>
        public static bool CheckNotLockingOutByDeletingUsers(IEnumerable<Guid> userIds)
        {
            // Same as above: nothing to delete means no check, whatever the current admin state.
            if (userIds == null || !userIds.Any())
            {
                // nothing to process, therefore lockout check can be omitted.
                return true;
            }

            // Membership is taken from all roles with the privilege; the deleted users are then
            // struck from the result by user id, not by role.
            Dictionary<Guid, int> adminRoleMembersLeft = GetPrivilegeMembers("ManageUserDatabase");
            foreach (Guid guid in userIds)
            {
                // remove the to be deleted from the list of privilege holders...
                adminRoleMembersLeft.Remove(guid);
            }

            // if there's any of them left unlocked, we're ok.
            foreach (Guid guid in adminRoleMembersLeft.Keys)
            {
                // Stops at the first remaining admin who is active and unlocked; one is enough to
                // avoid lockout.
                if (IsUnlockedInteractiveUserOfCommonOrgUnit(guid))
                {
                    // one of the remining admin is unlocked -> we're fine
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///	Checks if a given user is interactive, not retired, not locked and a user of the common org unit (not something like workstation).
        /// </summary>
        /// <param name="user">The user to check.</param>
        /// <returns>true if user is active and unlocked and member of the common org unit, false otherwise.</returns>
        public static bool IsUnlockedInteractiveUserOfCommonOrgUnit(UserData user)
            {
            // OrgUnit is compared against the common org unit id, so users of any other org unit
            // never count as admins who could unlock the system.
            return ((user.IsInteractive == true)
                && (user.IsRetired == false)
                && (user.LogonPassword.IsLocked == false)
                && (user.OrgUnit == OrgUnit.CommonOrgUnit.Id));
        }

        /// <summary>
        ///	Checks if a given user is interactive, not retired, not locked and a user of the common org unit (not something like workstation).
        /// </summary>
        /// <param name="userId">The user to check.</param>
        /// <returns>true if user is active and unlocked and member of the common org unit, false otherwise.</returns>
        public static bool IsUnlockedInteractiveUserOfCommonOrgUnit(Guid userId)
        {
            // Each call fetches the user afresh by id; callers loop over every admin, so this
            // costs one lookup per candidate.
            CmUserAccess cmUserAccess = AdminConsoleServices.GetService<CmUserAccess>();
            UserData user = cmUserAccess.FindUserById(userId);
            // An id with no matching user, such as a stale role member, is treated as not active
            // rather than raising an error.
            if (user == null)
            {
                return false;
            }
            return IsUnlockedInteractiveUserOfCommonOrgUnit(user);
        }

        /// <summary>
        /// Null roles yield false; a null element in the sequence would throw at HasPrivilege.
        /// </summary>
        public static bool IsPrivilegeSetInOneOf(IEnumerable<Role> roles, string privilegeId)
        {
            if (roles == null)
            {
                return false;
            }
            foreach (Role role in roles)
            {
                if (role.HasPrivilege(privilegeId))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Checks if any of the roles provided in <paramref name="roleIds"/> has privilege <paramref name="privilegeId"/>
        /// </summary>
        public static bool IsPrivilegeSetInOneOf(IEnumerable<Guid> roleIds, string privilegeId)
        {
            if (roleIds == null)
            {
                return false;
            }

            // An empty list returns false without asking the service for roles.
            if (!roleIds.Any())
            {
                // empty list; no privilege available.
                return false;
            }

            // A dictionary rather than a list gives a key lookup per role and absorbs duplicate
            // ids.
            Dictionary<Guid, int> roleIdDict = new Dictionary<Guid, int>();
            foreach(Guid roleId in roleIds)
            {
                roleIdDict[roleId] = 1;
            }

            CmUserAccess cmUserAccess = AdminConsoleServices.GetService<CmUserAccess>();
            // Ids that match no role in AllRoles are silently ignored rather than reported.
            foreach(Role role in cmUserAccess.AllRoles)
            {
                // If roleId of current role ('role') is one of the roles we're checking, and the right included privilege
                if (roleIdDict.ContainsKey(role.Id) && role.HasPrivilege(privilegeId))
                {
                    return true;
                }
                // otherwise continue
            }
            // no matching role found with right privilege
            return false;

        }

        /// <summary>
        ///	Obtains every user who's inherited a certain privilege, regardless of any assigned privileges,
        /// </summary>
        /// <param name="privilegeId">The privilege id for which all members should be obtained.</param>
        /// <returns>A dictionary containg the privilege members (with user id as key and 1 as value)</returns>
        public static Dictionary<Guid, int> GetPrivilegeMembers(string privilegeId)
        {
            CmUserAccess cmUserAccess = AdminConsoleServices.GetService<CmUserAccess>();
            List<Guid> manageUserDatabaseRoleIds = new List<Guid>();
            // this obtains all the roles that have the supplied privilege
            foreach (Role role in cmUserAccess.AllRoles)
            {
                if ( role.HasPrivilege(privilegeId))
                {
                    manageUserDatabaseRoleIds.Add(role.Id);
                }
            }
            // With no role carrying the privilege there is no call to GetRoleMembers and the
            // result is an empty dictionary, so every lockout check then reports false.
            if (manageUserDatabaseRoleIds.Count < 1)
            {
                return new Dictionary<Guid, int>();
            }

            // now they could be network group members / users member of more than one role - for purpose of retrieving only actively locked out users, this doesn't matter though.
            IEnumerable<RoleMemberList> roleMemberLists = cmUserAccess.GetRoleMembers(manageUserDatabaseRoleIds);
            Dictionary<Guid, int> res = new Dictionary<Guid, int>();
            foreach (RoleMemberList roleUserList in roleMemberLists)
            {
                // go across a list of each role; each list contains user ids.
                foreach (Guid userId in roleUserList.UserIds)
                {
                    // this adds user ids if not existing yet, and avoids duplicates
                    res[userId] = 1;
                }
            }
            return res;
        }
        /// <summary>
        ///	Obtains every user who inherited a certain privilege, but disregards one role id (useful for example for data preservation of a role that gets edited).
        /// </summary>
        /// <param name="privilegeId">The privilege id for which all members should be obtained.</param>
        /// <param name="exceptRoleId">a role id to not to consider when collecting members (e.g., a role that's being edited)</param>
        /// <returns>A dictionary containg the privilege members (with user id as key and 1 as value)</returns>
        public static Dictionary<Guid, int> GetPrivilegeMembers(string privilegeId, Guid exceptRoleId)
        {
            CmUserAccess cmUserAccess = AdminConsoleServices.GetService<CmUserAccess>();
            List<Guid> manageUserDatabaseRoleIds = new List<Guid>();
            // this obtains all the roles that have the supplied privilege
            foreach (Role role in cmUserAccess.AllRoles)
            {
                if ( role.HasPrivilege(privilegeId) && role.Id != exceptRoleId)
                {
                    manageUserDatabaseRoleIds.Add(role.Id);
                }
            }
            if (manageUserDatabaseRoleIds.Count < 1)
            {
                return new Dictionary<Guid, int>();
            }

            // now they could be network group members / users member of more than one role - for purpose of retrieving only actively locked out users, this doesn't matter though.
            IEnumerable<RoleMemberList> roleMemberLists = cmUserAccess.GetRoleMembers(manageUserDatabaseRoleIds);
            Dictionary<Guid, int> res = new Dictionary<Guid, int>();
            foreach (RoleMemberList roleUserList in roleMemberLists)
            {
                // GetRoleMembers is only asked for the filtered role ids, so this second test only
                // matters if it hands back lists for other roles as well.
                if (roleUserList.RoleId != exceptRoleId)
                {
                    // go across a list of each role; each list contains user ids.
                    foreach (Guid userId in roleUserList.UserIds)
                    {
                        // this adds user ids if not existing yet, and avoids duplicates
                        res[userId] = 1;
                    }
                }
            }
            return res;
        }

        /// <summary>
        ///	Obtains every user who inherited a certain privilege, but disregards a number of role ids (useful for example for data preservation checks for a number of roles that get "updated" by default roles)
        /// </summary>
        /// <param name="privilegeId">The privilege id for which all members should be obtained.</param>
        /// <param name="exceptRoleIds">a list of role ids to not to consider when collecting members (e.g., roles that's are being edited)</param>
        /// <returns>A dictionary containg the privilege members (with user id as key and 1 as value)</returns>
        public static Dictionary<Guid, int> GetPrivilegeMembers(string privilegeId, IEnumerable<Guid> exceptRoleIds)
        {
            CmUserAccess cmUserAccess = AdminConsoleServices.GetService<CmUserAccess>();
            List<Guid> manageUserDatabaseRoleIds = new List<Guid>();
            Dictionary<Guid, int> exceptRoleIdsDict = new Dictionary<Guid, int>();
            if (exceptRoleIds != null)
            {
                foreach (Guid exceptRoleId in exceptRoleIds)
                {
                    exceptRoleIdsDict[exceptRoleId] = 1;
                }
            }

            // this obtains all the roles that have the supplied privilege
            foreach (Role role in cmUserAccess.AllRoles)
            {
                // Excepted ids go into a dictionary first so each role test is a key lookup rather
                // than a scan of the sequence.
                if ( role.HasPrivilege(privilegeId) && (! exceptRoleIdsDict.ContainsKey(role.Id)))
                {
                    manageUserDatabaseRoleIds.Add(role.Id);
                }
            }
            if (manageUserDatabaseRoleIds.Count < 1)
            {
                return new Dictionary<Guid, int>();
            }

            // now they could be network group members / users member of more than one role - for purpose of retrieving only actively locked out users, this doesn't matter though.
            IEnumerable<RoleMemberList> roleMemberLists = cmUserAccess.GetRoleMembers(manageUserDatabaseRoleIds);
            Dictionary<Guid, int> res = new Dictionary<Guid, int>();
            foreach (RoleMemberList roleUserList in roleMemberLists)
            {
                // Same as above: members of excepted roles are kept out even if their lists come
                // back from GetRoleMembers.
                if ( ! exceptRoleIdsDict.ContainsKey(roleUserList.RoleId))
                {
                    // go across a list of each role; each list contains user ids.
                    foreach (Guid userId in roleUserList.UserIds)
                    {
                        // this adds user ids if not existing yet, and avoids duplicates
                        res[userId] = 1;
                    }
                }
            }
            return res;
        }

        /// <summary>
        ///	Obtains a list of all active users of the common org unit which are interactive, unretired and not locked out.
        /// </summary>
        /// <remarks>
        ///	Please beware of memory churn when calling, and maybe please cache returned result, or read through it immediatly to check for single facts.
        /// </remarks>
        /// <returns>a list of active users of the common org unit.</returns>
        public static List<UserData> GetAllActiveCommonUsers()
        {
            // Guid.Empty as the exclusion matches no real user id in practice, so no one is left
            // out.
            return GetAllActiveCommonUsersExcept(Guid.Empty);
        }

        /// <summary>
        ///	Obtains a list of all active users of the common org unit except one which are interactive, unretired and not locked out.
        /// </summary>
        /// <remarks>
        ///	Please beware of memory churn when calling, and maybe please cache returned result, or read through it immediatly to check for single facts.
        /// </remarks>
        /// <param name="userIdExclude">the user id to exclude from list, typically the user to delete, or perform another logic check for.</param>
        /// <returns>a list of active users of the common org unit.</returns>
        public static List<UserData> GetAllActiveCommonUsersExcept(Guid userIdExclude)
        {
            List<UserData> resultList = new List<UserData>();
            CmUserAccess cmUserAccess = AdminConsoleServices.GetService<CmUserAccess>();
            // filter the list of all users for active ones
            foreach (UserData user in cmUserAccess.UserList)
            {
                // Lockout, retirement and org unit are read from the cached UserList entries, not
                // fetched again per user.
                if (IsUnlockedInteractiveUserOfCommonOrgUnit(user) && user.Id != userIdExclude)
                {
                    resultList.Add(user);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Checks if the system would be locked out (no active users left with user database manager privilege).
        /// </summary>
        /// <remarks>Does <b>not</b> check if the caller has the ManageUserDatabase privilege.</remarks>
        /// <param name="userIdExclude">The user to disregard (e.g., a user that's about to be deleted).</param>
        /// <returns><see langword="true"/> if there's at least one active, interactive, unlocked admin user except the supplied user id, false otherwise.</returns>
        public static bool IsOverallAdminLeftExcept(Guid userIdExclude)
        {
            // The full admin set is used here; the excluded user is dropped from the candidates,
            // not from the admin set.
            Dictionary<Guid, int> adminRoleMembers = GetPrivilegeMembers("ManageUserDatabase");
            // now go through all active users, and check if any of them is not the user to operate on.
            List<UserData> candidates = GetAllActiveCommonUsersExcept(userIdExclude);
            foreach (UserData user in candidates)
            {
                // any of the remaining active users must be an admin
                if (adminRoleMembers.ContainsKey(user.Id))
                {
                    return true;
                }
            }
            // we've gone through all possible candidates without a match.
            return false;
        }

        /// <summary>
        /// Checks if the system would be locked out (no active users left with user database manager privilege).
        /// </summary>
        /// <remarks>Does <b>not</b> check if the caller has the ManageUserDatabase privilege.</remarks>
        /// <param name="exceptRoleId">The role to disregard (e.g., a role that's about to be deleted).</param>
        /// <returns><see langword="true"/> if there's at least one active, interactive, unlocked admin user without the supplied role, false otherwise.</returns>
        public static bool IsOverallAdminLeftExceptOneRole(Guid exceptRoleId)
        {
            // Only the one excepted role is dropped; a member of that role who also holds another
            // admin role still counts.
            Dictionary<Guid, int> adminRolesLeft = GetPrivilegeMembers("ManageUserDatabase", exceptRoleId);
            // now go through all active users, and check if any of them is still an admin.
            List<UserData> candidates = GetAllActiveCommonUsers();
            foreach (UserData user in candidates)
            {
                // any of the active users must be an admin with at least one role not disregarded
                if (adminRolesLeft.ContainsKey(user.Id))
                {
                    return true;
                }
            }
            // we've gone through all possible candidates without a match.
            return false;
        }

        /// <summary>
        /// Wraps a single org unit and a single action into a one-entry list for the shared dialog
        /// path.
        /// </summary>
        public static PrivilegedActionResult AuthorizeAndComment(Guid orgUnitId, string privilegedActionId, IWin32Window owner = null)
        {
            OrgUnitPrivilegedActionIdsList pal = new OrgUnitPrivilegedActionIdsList();
            pal.Add(orgUnitId, new[] { privilegedActionId });

            return AuthorizeAndComment(pal, owner);
        }


        public static PrivilegedActionResult AuthorizeAndComment(Guid orgUnitId, IEnumerable<string> privilegedActionIds, IWin32Window owner = null)
        {
            OrgUnitPrivilegedActionIdsList pal = new OrgUnitPrivilegedActionIdsList();
            pal.Add(orgUnitId, privilegedActionIds);

            return AuthorizeAndComment(pal, owner);
        }

        /// <summary>
        /// Every org unit gets the same action; an empty orgUnitIds leaves the list empty, and a
        /// null one throws in the foreach.
        /// </summary>
        public static PrivilegedActionResult AuthorizeAndComment(IEnumerable<Guid> orgUnitIds, string privilegedActionId, IWin32Window owner = null)
        {
            OrgUnitPrivilegedActionIdsList pal = new OrgUnitPrivilegedActionIdsList();
            foreach (Guid orgUnitId in orgUnitIds)
            {
                pal.Add(orgUnitId, new[] { privilegedActionId });
            }

            return AuthorizeAndComment(pal, owner);
        }

        private static PrivilegedActionResult AuthorizeAndComment(OrgUnitPrivilegedActionIdsList orgUnitPrivilegedActionIdsList, IWin32Window owner)
        {
            var privilegedActions = Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.GetById(orgUnitPrivilegedActionIdsList);

            // When none of the ids map to privileged actions, no dialog is shown and a success
            // result with an empty logon token is returned at once.
            if (privilegedActions == null || !privilegedActions.Any())
            {
                return new PrivilegedActionResult(true, null, new LogonUserToken());
            }
            else
            {
                // The dialog is disposed by the using block after its result is read, so the
                // result must be taken before leaving the block.
                using (var privilegedActionCommentDialog = new AuthorizationCommentDialog())
                {
                    privilegedActionCommentDialog.PrivilegedActions = privilegedActions;
                    // ShowDialog blocks until the user closes the dialog; the owner may be null,
                    // in which case Windows Forms picks the active window.
                    privilegedActionCommentDialog.ShowDialog(owner);

                    // Whatever the dialog holds on close is returned as is, including when the
                    // user cancels.
                    return privilegedActionCommentDialog.PrivilegedActionResult;
                }
            }
        }
    }
}
