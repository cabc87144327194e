namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    /// <summary>
    /// Causes of a failed logon or user management request; the value travels as
    /// <see cref="UserManagementException.ErrorCode"/>.
    /// </summary>
    public enum UserManagementError
    {
        None = 0,
        CmUserGeneral = 1,
        CmUserUnknownOrWrongLogonPassword = 2,
        CmUserLogonPasswordExpired = 3,
        CmUserLogonRoleNotFound = 4,
        CmUserNoInstrumentAccount = 5,
        CmUserInvalidOrgUnit = 6,
        InvalidUserId = 7,
        DuplicateUserName = 8,
        ForbiddenUserName = 9,
        DuplicateName = 10
    }

    /// <summary>
    /// Error codes of authentication and signature checks.
    /// </summary>
    public static class UserManagementStatus
    {
        public const int UserManagementException = 100;
        public const int WrongPassword = 101;
        public const int UserModeNotEnabled = 102;
        public const int UserIsRetired = 103;
        public const int E_INVALID_ID = 104;
        public const int E_UNKNOWN_USER_NAME = 105;
        public const int E_INVALID_ACCESS_GROUP = 106;
        public const int E_INVALID_ROLE_NAME = 107;
    }

    /// <summary>
    /// Error codes of user management data checks.
    /// </summary>
    public static class UserManagementResult
    {
        public const int InvalidPasswordError = 200;
        public const int InvalidUser = 201;
        public const int RoleInvalid = 202;
        public const int RoleDuplicateName = 203;
        public const int AccessGroupInvalid = 204;
        public const int AccessGroupDuplicateName = 205;
    }

    /// <summary>
    /// Error codes of the routing of user management requests between servers.
    /// </summary>
    public static class ErrorCode
    {
        public const int CircleConfiguration = 300;
        public const int AdministratorOperationDenied = 301;
        public const int DuplicateName = 302;
        public const int PasswordTooSimple = 303;
        public const int UnknownUser = 304;
    }

    /// <summary>
    /// Error codes of signature password changes; the value travels as <see cref="UserManagementException.ErrorCode"/>.
    /// </summary>
    public static class UserManagementErrorType
    {
        public const int CannotChangeOwnSignaturePasswordLdapEnabled = 400;
        public const int SignaturePasswordCannotBeChanged = 401;
        public const int AccountRetired = 402;
        public const int SignaturePasswordPolicyAnyChange = 403;
    }

    /// <summary>
    /// Error codes of org unit and global policy changes; they are the <see cref="CmUserServiceFault"/> codes
    /// of the same faults, so a caller of the service sees the code the module threw.
    /// </summary>
    public static class UserManagementErrorCode
    {
        public const int DuplicateOrgUnitName = CmUserServiceFault.ERROR_ORGUNIT_EXISTS;
        public const int PoliciesTransactionCounterMismatch = CmUserServiceFault.ERROR_WRITE_SHARING_VIOLATION;
        public const int InvalidOrgUnit = CmUserServiceFault.ERROR_ORGUNIT_NOT_FOUND;
    }

    /// <summary>
    /// <see cref="CmUserServiceFault.ErrorCode"/> values a client of the user service acts on.
    /// </summary>
    public static class CmUserServiceErrorCode
    {
        public const int CouldNotFindOrgUnit = CmUserServiceFault.ERROR_ORGUNIT_NOT_FOUND;
    }
}
