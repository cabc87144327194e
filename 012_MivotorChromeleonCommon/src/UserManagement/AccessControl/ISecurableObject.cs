using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
    public interface ISecurableObject
    {
        /// <summary>
        /// The access control entries of the object; an empty list (or null) defines no ACL, so the
        /// ACL of the parent applies.
        /// </summary>
        IList<IAccessControlEntry> AccessControlList { get; }
    }
}
