using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
    /// <summary>
    /// One entry of an access control list: a role allowed or denied to an identity.
    /// </summary>
    public interface IAccessControlEntry
    {
        IIdentity Identity { get; }

        IRole Role { get; }

        AccessControlEntryType EntryType { get; }
    }
}
