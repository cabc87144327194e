using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    /// <summary>
    /// Turns the ids of user management objects into their names.
    /// </summary>
    public interface IUserObjectNameResolver
    {
        string GetOrgUnitName(Guid orgUnitId);

        string GetUserName(Guid userId);

        string GetAccessGroupName(Guid groupId);

        string GetRoleName(Guid roleId);
    }
}
