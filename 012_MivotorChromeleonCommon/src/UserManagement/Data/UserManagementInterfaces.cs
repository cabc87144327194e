using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Something that access can be granted to: a user or an access group.
    /// </summary>
    public interface IIdentity
    {
        Guid Id { get; }

        string Name { get; }

        bool HasName(string name);
    }

    /// <summary>
    /// A named set of privileges.
    /// </summary>
    public interface IRole
    {
        Guid Id { get; }

        string Name { get; }

        IEnumerable<string> Privileges { get; }

        bool HasPrivilege(string privilegeId);
    }

    /// <summary>
    /// An action that may need an authorization (and a comment) before it runs.
    /// </summary>
    public interface IPrivilegedAction
    {
        string Id { get; }

        string Name { get; }

        bool AuthorizationRequired { get; }

        bool CommentRequired { get; }

        string DefaultComment { get; }
    }
}
