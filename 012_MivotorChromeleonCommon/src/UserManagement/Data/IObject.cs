using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// An object of the user management model: the roles and identities associated with it.
    /// </summary>
    public interface IObject
    {
        IEnumerable<IRole> AssociatedRoles { get; }

        IEnumerable<IIdentity> AssociatedIdentities { get; }

        IEnumerable<IIdentity> AssociatedMembers { get; }
    }
}
