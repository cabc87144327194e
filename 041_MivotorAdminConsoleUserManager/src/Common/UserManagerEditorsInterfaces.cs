/*
 * Declares a four-value result type and a callback interface that reports either one changed user,
 * access group or role by its Guid, or a refreshed list of them.
 */
using System;

using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Common
{
    internal enum AskUserResult
    {
        NoChanges,
        ChangesSaved,
        ChangesDiscarded,
        Canceled
    }

    internal interface IUserManagementEditorNotificationTarget
    {
        void EditorNotify_UserChanged( Guid userId );
        void EditorNotify_UserListUpdated();
        void EditorNotify_AccessGroupChanged( Guid groupId );
        void EditorNotify_AccessGroupListUpdated();
        void EditorNotify_RoleChanged( Guid roleId );
        void EditorNotify_RoleListUpdated();
        /// <summary>
        /// Unlike the other change callbacks, this one passes no identifier.
        /// </summary>
        void EditorNotify_OrgUnitChanged();
    }
}
