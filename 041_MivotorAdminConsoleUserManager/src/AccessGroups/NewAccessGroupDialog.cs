using System;
using System.Linq;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{
    /// <summary>
    /// Creates an access group (no members yet; they are given in the group's editor) in the org
    /// unit <see cref="OrgUnitId"/>.
    /// </summary>
    internal class NewAccessGroupDialog : NewObjectDialog
    {
        public NewAccessGroupDialog()
            : base(Resources.ACCESS_GROUP, Resources.COLUMN_HDR_DESCRIPTION)
        {
            Name = "NewAccessGroupDialog";
            OrgUnitId = OrgUnit.CommonOrgUnit.Id;
        }

        public Guid OrgUnitId { get; set; }

        private static UserManagementEditor Editor
        {
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        protected override string Validate(string name)
        {
            if (string.IsNullOrEmpty(name))
                return Resources.ERR_INVALID_ACCESS_GROUP_NAME_EMPTY;
            if (!AccessGroup.IsValidAccessGroupName(name) || Editor.AccessGroupList.Any(group => group.HasName(name)))
                return Resources.ERR_INVALID_ACCESS_GROUP_NAME;
            return null;
        }

        protected override bool Create()
        {
            PrivilegedActionResult result = Helpers.AuthorizeAndComment(OrgUnitId, PrivilegedActions.AdminUserDatabaseAccessGroups.Create, this);
            if (!result.IsAuthorized)
                return false;
            var group = new AccessGroup(OrgUnitId, ObjectName, Description);
            Editor.CreateAccessGroup(group, null, new UserManagementEditorContext { UserComment = result.Comment });
            return true;
        }
    }
}
