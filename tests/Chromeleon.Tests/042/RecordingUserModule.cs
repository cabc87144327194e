/*
 * Implements ICmUserModule for the logon dialog tests. Logon records each command and refuses it
 * with a wrong password result, and StartUp and ShutDown do nothing. Every other command throws
 * NotSupportedException naming itself, so a test fails if the dialog sends anything but a logon.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Service;

namespace Chromeleon.Tests.UserManagerUserInterface
{
    /// <summary>
    /// A user management client that records the logons handed to it and refuses them (wrong password).
    /// </summary>
    internal class RecordingUserModule : ICmUserModule
    {
        /// <summary>
        /// Holds the logon commands in the order they arrive. It is never cleared, so each test
        /// gets its own instance from InstallClient and can use Assert.Single on it.
        /// </summary>
        public readonly List<LogonCommand> LogonCommands = new List<LogonCommand>();

        /// <summary>
        /// Starting and shutting down need no work, as the module holds nothing but the list.
        /// </summary>
        public void StartUp() { }
        public void ShutDown() { }

        /// <summary>
        /// Every command from here on except Logon throws, with the command's name as the message,
        /// which shows which unexpected call was made.
        /// </summary>
        public ServiceControlResult ServiceControl(ServiceControlCommand command) { throw new NotSupportedException("ServiceControl"); }

        /// <summary>
        /// Records the command before answering, so even a refused logon shows up in LogonCommands.
        /// </summary>
        public LogonResult Logon(LogonCommand command)
        {
            LogonCommands.Add(command);
            // Always the wrong password result, whatever name or password was sent.
            return new LogonResult { Result = LogonResult.ResultWrongPassword, Message = "Unknown user or wrong password" };
        }

        public GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command) { throw new NotSupportedException("GetCmUserData"); }

        public CreateUserResult CreateUser(CreateUserCommand command) { throw new NotSupportedException("CreateUser"); }

        public DeleteUserResult DeleteUser(DeleteUserCommand command) { throw new NotSupportedException("DeleteUser"); }

        public ChangeUserResult ChangeUser(ChangeUserCommand command) { throw new NotSupportedException("ChangeUser"); }

        public BulkChangeUserResult BulkChangeUser(BulkChangeUserCommand command) { throw new NotSupportedException("BulkChangeUser"); }

        public ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command) { throw new NotSupportedException("ManageAccessGroups"); }

        public ManageRolesResult ManageRoles(ManageRolesCommand command) { throw new NotSupportedException("ManageRoles"); }

        public ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command) { throw new NotSupportedException("ChangePolicies"); }

        public AddHistoryResult AddHistory(AddHistoryCommand command) { throw new NotSupportedException("AddHistory"); }

        public VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command) { throw new NotSupportedException("VerifyLDAP"); }

        public PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command) { throw new NotSupportedException("PasswordNotification"); }

        public GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand getGlobalPoliciesCommand) { throw new NotSupportedException("GetGlobalPolicies"); }

        public SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand setGlobalPoliciesCommand) { throw new NotSupportedException("SetGlobalPolicies"); }

        public GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand getUserProfilesCommand) { throw new NotSupportedException("GetUserProfiles"); }

        public ManageUserProfilesResult ManageUserProfiles(ManageUserProfilesCommand manageUserProfilesCommand) { throw new NotSupportedException("ManageUserProfiles"); }

        public ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand ManageOrgUnitsCommand) { throw new NotSupportedException("ManageOrgUnits"); }

        public ManageTagsResult ManageTags(ManageTagsCommand command) { throw new NotSupportedException("ManageTags"); }

        public ManagePrivilegedActionsResult ManagePrivilegedActions(ManagePrivilegedActionsCommand command) { throw new NotSupportedException("ManagePrivilegedActions"); }

        public AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command) { throw new NotSupportedException("AddAdminAuditTrail"); }

        public GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command) { throw new NotSupportedException("GetAdminAuditTrail"); }

        public EmailNotificationResult EmailNotification(EmailNotificationCommand command) { throw new NotSupportedException("EmailNotification"); }

        public CreateRoleResult CreateRole(CreateRoleCommand command) { throw new NotSupportedException("CreateRole"); }

        public CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command) { throw new NotSupportedException("CreateAccessGroup"); }

        /// <summary>
        /// Also unsupported, so a logon through this module must not ask for forbidden user names.
        /// </summary>
        public GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command) { throw new NotSupportedException("GetForbiddenUserNames"); }

        public ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command) { throw new NotSupportedException("ResetUserPassword"); }
    }
}
