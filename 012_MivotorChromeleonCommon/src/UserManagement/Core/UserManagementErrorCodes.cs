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
        CmUserInvalidOrgUnit = 6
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
    }

    /// <summary>
    /// Error codes of user management data checks.
    /// </summary>
    public static class UserManagementResult
    {
        public const int InvalidPasswordError = 200;
    }

    /// <summary>
    /// Error codes of the routing of user management requests between servers.
    /// </summary>
    public static class ErrorCode
    {
        public const int CircleConfiguration = 300;
    }
}
