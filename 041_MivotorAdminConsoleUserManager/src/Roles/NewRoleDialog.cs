/*
 * Checks a new role name and creates the role in the org unit given by OrgUnitId, which starts as
 * the common org unit. Creation first asks for authorization of the role create action on that org
 * unit. The comment entered there is then passed with the new role to the user management editor.
 */
using System;
using System.Linq;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    /// <summary>
    /// Creates a role (no privileges yet; they are given in the role's editor) in the org unit
    /// <see cref="OrgUnitId"/>.
    /// </summary>
    internal class NewRoleDialog : NewObjectDialog
    {
        public NewRoleDialog()
            : base(Resources.ROLE, Resources.COLUMN_HDR_DESCRIPTION)
        {
            Name = "NewRoleDialog";
            OrgUnitId = OrgUnit.CommonOrgUnit.Id;
        }

        public Guid OrgUnitId { get; set; }

        private static UserManagementEditor Editor
        {
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        /// <summary>
        /// Returns null when the name is accepted, otherwise the message to show: one for an empty
        /// name, another for a name Role rejects or one that an existing role already has.
        /// </summary>
        protected override string Validate(string name)
        {
            if (string.IsNullOrEmpty(name))
                return Resources.ERR_INVALID_ROLE_NAME_EMPTY;
            if (!Role.IsValidRoleName(name) || Editor.RoleList.Any(role => role.HasName(name)))
                return Resources.ERR_INVALID_ROLE_NAME;
            return null;
        }

        protected override bool Create()
        {
            PrivilegedActionResult result = Helpers.AuthorizeAndComment(OrgUnitId, PrivilegedActions.AdminUserDatabaseRoles.Create, this);
            // A refused authorization creates nothing and returns false.
            if (!result.IsAuthorized)
                return false;
            var role = new Role(OrgUnitId, ObjectName) { Description = Description };
            Editor.CreateRole(role, null, new UserManagementEditorContext { UserComment = result.Comment });
            return true;
        }
    }
}
