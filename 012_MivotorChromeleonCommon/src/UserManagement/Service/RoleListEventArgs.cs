using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.Common.UserManagement.Service
{
    public class RoleListEventArgs : EventArgs
    {
        private IEnumerable<Role> m_Roles;

        /// <summary>
        /// constructor for event arguments with no local event references
        /// </summary>
        /// <param name="Roles">affected roles</param>
        public RoleListEventArgs(
                          IEnumerable<Role> Roles
                          )
        {
            m_Roles = Roles;
        }
        /// <summary>
        /// Gets identifiers of affected roles
        /// </summary>
        public IEnumerable<Role> Roles
        {
            get
            {
                // A null Roles from the constructor is replaced once by an empty list and stored,
                // so every read returns the same non-null instance.
                return this.m_Roles ?? (this.m_Roles = new List<Role>());
            }
        }
    }
}
