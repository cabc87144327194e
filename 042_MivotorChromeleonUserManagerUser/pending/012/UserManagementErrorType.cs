namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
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
}
