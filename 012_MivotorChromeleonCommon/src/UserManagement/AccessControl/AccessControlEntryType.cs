namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
    /// <summary>
    /// Whether an access control entry grants or refuses its role to its identity.
    /// </summary>
    public enum AccessControlEntryType
    {
        Allow,
        Deny
    }
}
