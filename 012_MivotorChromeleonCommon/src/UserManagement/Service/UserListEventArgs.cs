using Mivotor.Chromeleon.Common.UserManagement.Data;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
    /// <summary>
    /// Adds the affected users to the org units held by the base class; the one-argument
    /// constructor uses the base's parameterless constructor.
    /// </summary>
    public class UserListEventArgs : AffectedOrgUnitsEventArgs
    {
        private IEnumerable<UserData> m_Users;

        /// <summary>
        /// constructor for event arguments with no local event references
        /// </summary>
        /// <param name="users">affected users</param>
        public UserListEventArgs(
                          IEnumerable<UserData> users
                          )
        {
            m_Users = users;
        }

        /// <summary>
        /// constructor for event arguments with no local event references
        /// </summary>
        /// <param name="users">affected users</param>
        /// <param name="affectedOrgUnits">affected org units</param>
        public UserListEventArgs(
                          IEnumerable<UserData> users,
                          IEnumerable<Guid> affectedOrgUnits
                          ) : base(affectedOrgUnits)
        {
            m_Users = users;
        }

        /// <summary>
        /// Gets identifiers of affected users
        /// </summary>
        public IEnumerable<UserData> Users
        {
            get
            {
                // A null users argument becomes one stored empty list, so Users is never null.
                return this.m_Users ?? (this.m_Users = new List<UserData>());
            }
        }
    }
}
