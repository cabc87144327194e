/*
 * Declares the user-management operations twice. ICmUserModule is a plain interface: each method
 * takes one command object and returns the result type with the same stem. ICmUserService is the
 * WCF contract for remote callers; each typed operation there wraps the same command and result
 * types in XmlSerializationAdapter and declares CmUserServiceFault. ICmUserService also has an
 * untyped byte-array Execute, which is the only operation of the internal ICmUserServiceV2
 * contract.
 */
using System.ServiceModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
    /// <summary>
    /// Apart from the lifecycle pair, each method takes a single XCommand and returns the matching
    /// XResult, the same pairing the typed ICmUserService operations use inside their adapters.
    /// </summary>
    public interface ICmUserModule
    {
        /// <summary>
        /// StartUp and ShutDown take no arguments and return nothing, so a failure while starting
        /// or stopping can only reach the caller as an exception.
        /// </summary>
        void StartUp();
        void ShutDown();

        /// <summary>
        /// ServiceControl, BulkChangeUser, ManageTags, ManagePrivilegedActions, both admin audit
        /// trail methods, CreateRole, CreateAccessGroup, GetForbiddenUserNames and
        /// ResetUserPassword have no typed operation in ICmUserService.
        /// </summary>
        ServiceControlResult ServiceControl(ServiceControlCommand command);
        LogonResult Logon(LogonCommand command);
        GetCmUserDataResult GetCmUserData(GetCmUserDataCommand command);

        CreateUserResult CreateUser(CreateUserCommand command);
        DeleteUserResult DeleteUser(DeleteUserCommand command);
        ChangeUserResult ChangeUser(ChangeUserCommand command);
        BulkChangeUserResult BulkChangeUser(BulkChangeUserCommand command);

        ManageAccessGroupsResult ManageAccessGroups(ManageAccessGroupsCommand command);

        ManageRolesResult ManageRoles(ManageRolesCommand command);

        ChangePoliciesResult ChangePolicies(ChangePoliciesCommand command);

        AddHistoryResult AddHistory(AddHistoryCommand command);

        VerifyLDAPResult VerifyLDAP(VerifyLDAPCommand command);

        PasswordNotificationResult PasswordNotification(PasswordNotificationCommand command);

        GetGlobalPoliciesResult GetGlobalPolicies(GetGlobalPoliciesCommand getGlobalPoliciesCommand);

        SetGlobalPoliciesResult SetGlobalPolicies(SetGlobalPoliciesCommand setGlobalPoliciesCommand);

        GetUserProfilesResult GetUserProfiles(GetUserProfilesCommand getUserProfilesCommand);
        ManageUserProfilesResult ManageUserProfiles(ManageUserProfilesCommand manageUserProfilesCommand);

        ManageOrgUnitsResult ManageOrgUnits(ManageOrgUnitsCommand ManageOrgUnitsCommand);

        ManageTagsResult ManageTags(ManageTagsCommand command);

        ManagePrivilegedActionsResult ManagePrivilegedActions(ManagePrivilegedActionsCommand command);
        AddAdminAuditTrailResult AddAdminAuditTrail(AddAdminAuditTrailCommand command);
        GetAdminAuditTrailResult GetAdminAuditTrail(GetAdminAuditTrailCommand command);

        EmailNotificationResult EmailNotification(EmailNotificationCommand command);

        CreateRoleResult CreateRole(CreateRoleCommand command);
        CreateAccessGroupResult CreateAccessGroup(CreateAccessGroupCommand command);

        GetForbiddenUserNamesResult GetForbiddenUserNames(GetForbiddenUserNamesCommand command);

        ResetUserPasswordResult ResetUserPassword(ResetUserPasswordCommand command);

    }

    /// <summary>
    /// Operation names, parameter types and this contract namespace together define the wire
    /// contract, so changing any of them breaks clients built against the current one.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public interface ICmUserService
    {
        /// <summary>
        /// The FaultContract lets the service send a CmUserServiceFault that clients catch as
        /// FaultException of that type; other exceptions do not reach the client in this typed
        /// form.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<LogonResult> Logon(
            XmlSerializationAdapter<LogonCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<GetCmUserDataResult> GetCmUserData(
            XmlSerializationAdapter<GetCmUserDataCommand> command);


        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<CreateUserResult> CreateUser(
            XmlSerializationAdapter<CreateUserCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<DeleteUserResult> DeleteUser(
            XmlSerializationAdapter<DeleteUserCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<ChangeUserResult> ChangeUser(
            XmlSerializationAdapter<ChangeUserCommand> command);


        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<ManageAccessGroupsResult> ManageAccessGroups(
            XmlSerializationAdapter<ManageAccessGroupsCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<ManageRolesResult> ManageRoles(
            XmlSerializationAdapter<ManageRolesCommand> command);


        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<ChangePoliciesResult> ChangePolicies(
            XmlSerializationAdapter<ChangePoliciesCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<AddHistoryResult> AddHistory(
            XmlSerializationAdapter<AddHistoryCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<VerifyLDAPResult> VerifyLDAP(
            XmlSerializationAdapter<VerifyLDAPCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<PasswordNotificationResult> PasswordNotification(
            XmlSerializationAdapter<PasswordNotificationCommand> command);


        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<ManageOrgUnitsResult> ManageOrgUnits(
            XmlSerializationAdapter<ManageOrgUnitsCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<GetGlobalPoliciesResult> GetGlobalPolicies(XmlSerializationAdapter<GetGlobalPoliciesCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<SetGlobalPoliciesResult> SetGlobalPolicies(XmlSerializationAdapter<SetGlobalPoliciesCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<GetUserProfilesResult> GetUserProfiles(XmlSerializationAdapter<GetUserProfilesCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<ManageUserProfilesResult> ManageUserProfiles(XmlSerializationAdapter<ManageUserProfilesCommand> command);

        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        XmlSerializationAdapter<EmailNotificationResult> EmailNotification(XmlSerializationAdapter<EmailNotificationCommand> command);

        /// <summary>
        /// Execute takes a command as an opaque byte array and returns the result the same way, so,
        /// unlike the typed operations, the WCF contract does not describe its payload format and
        /// both ends must agree on the encoding.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        byte[] Execute(byte[] commandData);
    }

    /// <summary>
    /// Uses the same contract namespace as ICmUserService but is a separate, internal contract that
    /// exposes only the byte-array Execute.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    internal interface ICmUserServiceV2
    {
        [OperationContract]
        [FaultContract(typeof(CmUserServiceFault))]
        byte[] Execute(byte[] commandData);
    }
}
