/*
 * Implements the user-management module interface by forwarding every command to a service client
 * for a named or local computer. The client is created lazily on the first command by
 * CheckConnection, from an address built with the stored computer name and a one-minute open
 * timeout. It is then reused for all later commands. ShutDown closes and drops the client, so the
 * next command opens a fresh one, and StartUp does nothing. Most commands call a dedicated client
 * method, while five go through the client's generic ExecuteCommand.
 */
using Mivotor.Chromeleon.Common.UserManagement.Commands;

namespace Mivotor.Chromeleon.Common.UserManagement.Service {
    public class CmUserRemoteModule : ICmUserModule {

        /// <summary>
        /// Kept exactly as given, possibly null or empty. The address builder receives this raw
        /// value, not the local host fallback that RemoteComputerName applies.
        /// </summary>
        private readonly string m_RemoteComputerName;
        /// <summary>
        /// Null until the first command and again after ShutDown. Every command method shares this
        /// one client.
        /// </summary>
        private CmUserServiceClient m_Connection;

        /// <summary>
        /// Chains to the named constructor with null, so RemoteComputerName reports the local host
        /// name.
        /// </summary>
        public CmUserRemoteModule() : this(null) {
        }

        public CmUserRemoteModule(string remoteComputerName) {
            m_RemoteComputerName = remoteComputerName;
        }

        /// <summary>
        /// A null or empty stored name yields UserManagerConst.LocalHostName. For example, null
        /// gives the local host constant and "LAB2" gives "LAB2". This value is not used when
        /// building the connection address.
        /// </summary>
        public string RemoteComputerName {
            get {
                if (string.IsNullOrEmpty(m_RemoteComputerName))
                    return UserManagerConst.LocalHostName;
                return m_RemoteComputerName;
            }
        }

        /// <summary>
        /// Guarantees m_Connection is set before any command call. An existing client is reused as
        /// is, without checking its state.
        /// </summary>
        private void CheckConnection() {
            if (m_Connection != null)
                return;
            var remoteAddress =
                UserManagerConst.BuildRemoteAddressV2(
                    m_RemoteComputerName);
            // TimeSpan(0, 1, 0) means hours, minutes and seconds, so this is one minute for
            // opening the connection.
            var openTimeout = new System.TimeSpan(0, 1, 0);
            m_Connection = new CmUserServiceClient(remoteAddress, openTimeout);
        }

        /// <summary>
        /// Nothing to prepare here, because the connection is opened on demand by the first
        /// command.
        /// </summary>
        public void StartUp() {
        }

        /// <summary>
        /// Returns at once if no command ever ran or ShutDown was already called, since the field
        /// is then null.
        /// </summary>
        public void ShutDown() {
            if (m_Connection == null)
                return;
            m_Connection.Close();
            // Clearing the field makes the next command build a new client through CheckConnection
            // rather than reuse the closed one.
            m_Connection = null;
        }

        #region ICmUserModule Members

        /// <summary>
        /// Every member of this region follows the same pattern: ensure the client exists, pass the
        /// command through, and return the service's result unchanged.
        /// </summary>
        public LogonResult Logon(LogonCommand command) {
            CheckConnection();
            return m_Connection.Logon(command);
        }

        public GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command) {
            CheckConnection();
            return m_Connection.GetCmUserData(command);
        }

        public CreateUserResult CreateUser(CreateUserCommand command) {
            CheckConnection();
            return m_Connection.CreateUser(command);
        }

        public DeleteUserResult DeleteUser(DeleteUserCommand command) {
            CheckConnection();
            return m_Connection.DeleteUser(command);
        }

        public ChangeUserResult ChangeUser(ChangeUserCommand command) {
            CheckConnection();
            return m_Connection.ChangeUser(command);
        }

        public ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command) {
            CheckConnection();
            return m_Connection.ManageAccessGroups(command);
        }

        public ManageRolesResult ManageRoles(ManageRolesCommand command) {
            CheckConnection();
            return m_Connection.ManageRoles(command);
        }

        public ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command) {
            CheckConnection();
            return m_Connection.ChangePolicies(command);
        }

        public AddHistoryResult AddHistory(AddHistoryCommand command) {
            CheckConnection();
            return m_Connection.AddHistory(command);
        }

        public VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command) {
            CheckConnection();
            return m_Connection.VerifyLDAP(command);
        }

        public PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command) {
            CheckConnection();
            return m_Connection.PasswordNotification(command);
        }

        public GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand command) {
            CheckConnection();
            return m_Connection.GetGlobalPolicies(command);
        }

        public SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand command) {
            CheckConnection();
            return m_Connection.SetGlobalPolicies(command);
        }

        public GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand command) {
            CheckConnection();
            return m_Connection.GetUserProfiles(command);
        }

        public ManageUserProfilesResult ManageUserProfiles(ManageUserProfilesCommand command) {
            CheckConnection();
            return m_Connection.ManageUserProfiles(command);
        }

        public ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand command) {
            CheckConnection();
            return m_Connection.ManageOrgUnits(command);
        }

        public ManageTagsResult ManageTags(ManageTagsCommand command) {
            CheckConnection();
            return m_Connection.ManageTags(command);
        }

        /// <summary>
        /// This command and the next four go through the client's generic ExecuteCommand, with the
        /// command and result types given explicitly, instead of a named client method.
        /// </summary>
        public ManagePrivilegedActionsResult ManagePrivilegedActions(ManagePrivilegedActionsCommand command) {
            CheckConnection();
            return m_Connection.ExecuteCommand<ManagePrivilegedActionsCommand, ManagePrivilegedActionsResult>(command);
        }

        public AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command) {
            CheckConnection();
            return m_Connection.ExecuteCommand<AddAdminAuditTrailCommand, AddAdminAuditTrailResult>(command);
        }

        public GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command) {
            CheckConnection();
            return m_Connection.ExecuteCommand<GetAdminAuditTrailCommand, GetAdminAuditTrailResult>(command);
        }

        public ServiceControlResult ServiceControl(ServiceControlCommand command) {
            CheckConnection();
            return m_Connection.ExecuteCommand<ServiceControlCommand, ServiceControlResult>(command);
        }

        public BulkChangeUserResult BulkChangeUser(BulkChangeUserCommand command) {
            CheckConnection();
            return m_Connection.ExecuteCommand<BulkChangeUserCommand, BulkChangeUserResult>(command);
        }

        /// <summary>
        /// The remaining commands again use named client methods, each with its own command and
        /// result types.
        /// </summary>
        public EmailNotificationResult EmailNotification(EmailNotificationCommand command) {
            CheckConnection();
            return m_Connection.EmailNotification(command);
        }

        public CreateRoleResult CreateRole(CreateRoleCommand command) {
            CheckConnection();
            return m_Connection.CreateRole(command);
        }

        public CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command) {
            CheckConnection();
            return m_Connection.CreateAccessGroup(command);
        }

        public GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command) {
            CheckConnection();
            return m_Connection.GetForbiddenUserNames(command);
        }

        public ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command) {
            CheckConnection();
            return m_Connection.ResetUserPassword(command);
        }

        #endregion
    }
}
