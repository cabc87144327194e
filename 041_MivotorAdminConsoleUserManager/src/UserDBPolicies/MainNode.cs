/*
 * Acts as the admin-console tree node for the user database policies of one organizational unit,
 * and falls back to the common unit when none is given. Its view and its child nodes depend on two
 * gates, checked in this order: whether user mode is enabled in the common unit's global policies,
 * and then whether the logged-on user holds the "ManageUserDatabase" privilege. The Users, Access
 * Groups and Roles child nodes and the view controls are created on first use and then cached.
 * User-mode notifications from Notifier and editor notifications, registered under the org unit's
 * Id, update the cached state. They are passed on to child nodes that already exist, and the
 * console is asked to resynchronize the tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.AccessGroups;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.Policies.UserDB;
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.AdminConsole.UserManager.Roles;
using Mivotor.AdminConsole.UserManager.Users;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface;

namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
    /// <summary>
    /// Tree node for node "User Database/Policies".
    /// </summary>
    internal class MainNode : ViewObjectNode, IUserManagementEditorNotificationTarget
    {
        #region Instance data

        /// <summary>
        /// Each child node stays null until its property is first read; the EditorNotify_ methods
        /// forward only to the nodes that already exist.
        /// </summary>
        private UserListNode m_UserListNode;
        private AccessGroupListNode m_AccessGroupListNode;
        private RoleListNode m_RoleListNode;

        /// <summary>
        /// Each view control is built on the first View read that selects it and is reused after
        /// that.
        /// </summary>
        private AccessDeniedControl m_AccessDeniedControl;
        private EditUserDBPoliciesControl m_EditUserDBPoliciesControl;
        private MainControlNoUserMode m_NoUserModeControl;

        /// <summary>
        /// The child list is built on the first SubPlugins read that passes both gates and is then
        /// returned as is.
        /// </summary>
        private List<IAdminConsolePlugin> m_SubPlugins;

        /// <summary>
        /// m_UserModeInitialized says whether m_UserModeEnabled holds a current value; a
        /// "UserModeChanged" notification clears it so that the next read reloads the value.
        /// </summary>
        private bool m_UserModeInitialized;
        private bool m_UserModeEnabled;

        private OrgUnit m_OrgUnit;

        #endregion

        #region Construction

        public MainNode( OrgUnit orgUnit )
        {
            m_OrgUnit = orgUnit;
            if ( m_OrgUnit == null )
                m_OrgUnit = OrgUnit.CommonOrgUnit; // Org unit management disabled

            // Set user database policies node name
            SetOrgUnitName();

            Image = UserManagementImages.UserDBImage_16x16;

            // Subscribing and registering here lets user-mode and editor changes reach this node;
            // the Id comes from m_OrgUnit after the null fallback above, so it is never read from
            // a null reference.
            Notifier.Notify += Notifier_Notify;
            Editor.RegisterUserManagementEditorNotificationTarget( m_OrgUnit.Id, this );
        }

        /// <summary>
        /// Treats a null org unit as the common one, because m_OrgUnit is reassigned from
        /// Editor.FindOrgUnit in EditorNotify_OrgUnitChanged and so cannot rely on the
        /// constructor's fallback alone.
        /// </summary>
        private bool IsCommonOrgUnit
        {
            get
            {
                if ( m_OrgUnit == null )
                    return true;

                return m_OrgUnit.IsCommonOrgUnit;
            }
        }

        #endregion // Construction

        #region Public properties

        public OrgUnit OrgUnit
        {
            get
            {
                return m_OrgUnit;
            }
        }

        /// <summary>
        /// Uses the same null rule as IsCommonOrgUnit and returns the common org unit's Id in that
        /// case.
        /// </summary>
        public Guid OrgUnitId
        {
            get
            {
                if ( m_OrgUnit == null )
                    return OrgUnit.CommonOrgUnit.Id;

                return m_OrgUnit.Id;
            }
        }

        /// <summary>
        /// Node for subnode "Users".
        /// </summary>
        public UserListNode UserListNode
        {
            get
            {
                if ( m_UserListNode == null )
                    m_UserListNode = new UserListNode( m_OrgUnit );

                return m_UserListNode;
            }
        }

        /// <summary>
        /// True whenever LogonData reports that the "ManageUserDatabase" privilege is missing; it
        /// is checked on every read, so View and SubPlugins follow the current logon.
        /// </summary>
        public bool AccessDenied
        {
            get
            {
                bool hasManageUserDatabasePrivileges = LogonData.HasPrivilege( "ManageUserDatabase" );

                if ( ! hasManageUserDatabasePrivileges )
                    return true;

                return false;
            }
        }

        public bool UserModeEnabled
        {
            get
            {
                // Loads on first read from the common org unit's global policies, whatever unit
                // this node shows. The flag is set before OnUserModeChanged so that, if the
                // resynchronization reads this property again, it gets the cached value instead of
                // reloading and resynchronizing once more.
                if ( ! m_UserModeInitialized )
                {
                    m_UserModeEnabled = Editor.GlobalPoliciesOfCommonOrgUnit.UserModeEnabled;
                    m_UserModeInitialized = true;

                    OnUserModeChanged();
                }

                return m_UserModeEnabled;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Node for subnode "Access Groups".
        /// </summary>
        internal AccessGroupListNode AccessGroupListNode
        {
            get
            {
                if ( m_AccessGroupListNode == null )
                    m_AccessGroupListNode = new AccessGroupListNode( m_OrgUnit );

                return m_AccessGroupListNode;
            }
        }

        /// <summary>
        /// Node for subnode "Roles".
        /// </summary>
        internal RoleListNode RoleListNode
        {
            get
            {
                if ( m_RoleListNode == null )
                    m_RoleListNode = new RoleListNode( m_OrgUnit );

                return m_RoleListNode;
            }
        }

        #endregion

        #region Implementation of ViewObjectNode

        /// <summary>
        /// Uses the same gates as SubPlugins in the same order: disabled user mode wins over a
        /// missing privilege, so a user without the privilege still sees the no-user-mode control
        /// while user mode is off.
        /// </summary>
        public override ViewObjectControl View
        {
            get
            {
                if ( ! UserModeEnabled )
                {
                    if ( m_NoUserModeControl == null )
                        m_NoUserModeControl = new MainControlNoUserMode();

                    return m_NoUserModeControl;
                }

                if ( AccessDenied )
                {
                    if ( m_AccessDeniedControl == null )
                        m_AccessDeniedControl = new AccessDeniedControl();

                    return m_AccessDeniedControl;
                }

                // StartEditPolicies runs only when the edit control is created, with the OrgUnitId
                // of that moment; later reads reuse the control that was already started.
                if ( m_EditUserDBPoliciesControl == null )
                {
                    m_EditUserDBPoliciesControl = new EditUserDBPoliciesControl();
                    m_EditUserDBPoliciesControl.StartEditPolicies( OrgUnitId );
                }

                return m_EditUserDBPoliciesControl;
            }
        }

        #endregion

        #region Implementation of IAdminConsolePlugin

        /// <summary>
        /// True if we have sub plugins.
        /// </summary>
        public override bool MayHaveSubPlugins
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Enumerates the sub plugins.
        /// </summary>
        public override IEnumerable<IAdminConsolePlugin> SubPlugins
        {
            get
            {
                // Returning null hides all three children while user mode is off or the privilege
                // is missing, even though MayHaveSubPlugins stays true.
                if ( ! UserModeEnabled )
                    return null;

                if ( AccessDenied )
                    return null;

                if ( m_SubPlugins == null )
                {
                    // Children are added in this order: Users, Access Groups, Roles.
                    m_SubPlugins = new List<IAdminConsolePlugin>();
                    m_SubPlugins.Add( UserListNode );
                    m_SubPlugins.Add( AccessGroupListNode );
                    m_SubPlugins.Add( RoleListNode );
                }

                return m_SubPlugins;
            }
        }

        #endregion

        /// <summary>
        /// Example: for a non-common unit named "Lab A", the name becomes the NODE_NAME_USERDB text
        /// followed by " (Lab A)"; a null unit or the common unit gets the plain text.
        /// </summary>
        private void SetOrgUnitName()
        {
            if ( m_OrgUnit == null || m_OrgUnit.IsCommonOrgUnit )
            {
                Name = Resources.NODE_NAME_USERDB;
            }
            else
            {
                Name = Resources.NODE_NAME_USERDB + " (" + m_OrgUnit.Name + ")";
            }
        }

        /// <summary>
        /// Builds the text in two parts. When org units are enabled, the first part is
        /// STATUSBAR_ORG_UNIT_1 formatted with the unit name looked up by OrgUnitId, plus ": ". The
        /// second part, STATUSBAR_USERDB_POLICIES, is always added, so with org units off only it
        /// is shown.
        /// </summary>
        public void SetDefaultStatusBarText()
        {
            string text = String.Empty;

            if ( Editor.AreOrgUnitsEnabled )
            {
                text = String.Format( Resources.STATUSBAR_ORG_UNIT_1, Editor.GetOrgUnitName( OrgUnitId ) ) + ": ";
            }

            text += Resources.STATUSBAR_USERDB_POLICIES;

            AdminConsoleCommands.StatusBarText = text;
        }

        public override void OnActivate()
        {
            // The status bar text is set before the base activation runs.
            SetDefaultStatusBarText();
            base.OnActivate();
        }

        private void Notifier_Notify( object sender, AdminConsoleNotifierEventArgs e )
        {
            if ( e.NotificationId == "UserModeChanged" )
            {
                // The flag is cleared first, so a notification without a bool Tag still makes the
                // next UserModeEnabled read reload from the editor, and that reload triggers the
                // resynchronization. A bool Tag is taken as the new state at once and
                // resynchronizes right away.
                m_UserModeInitialized = false;

                if ( e.Tag != null )
                {
                    bool? isEnabled = e.Tag as bool?;
                    if ( isEnabled != null )
                    {
                        m_UserModeEnabled = isEnabled.Value;
                        m_UserModeInitialized = true;

                        OnUserModeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Asks the console to resynchronize this node's children, so they can follow the new user
        /// mode through SubPlugins.
        /// </summary>
        private void OnUserModeChanged()
        {
            AdminConsoleCommands.ResynchronizePluginChildren( this );
        }

        #region Overridden methods

        /// <summary>
        /// A fixed sort key, compared with the SortOrderIndex values of sibling nodes.
        /// </summary>
        public override int SortOrderIndex
        {
            get
            {
                return 500;
            }
        }

        #endregion

        #region IUserManagementEditorNotificationTarget implementation

        /// <summary>
        /// These editor notifications are forwarded only to child nodes that already exist; a child
        /// not yet created receives nothing.
        /// </summary>
        public void EditorNotify_UserChanged( Guid userId )
        {
            if ( m_UserListNode != null )
                m_UserListNode.EditorNotify_UserChanged( userId );
        }

        public void EditorNotify_UserListUpdated()
        {
            if ( m_UserListNode != null )
                m_UserListNode.EditorNotify_UserListUpdated();
        }

        public void EditorNotify_AccessGroupChanged( Guid groupId )
        {
            if ( m_AccessGroupListNode != null )
                m_AccessGroupListNode.EditorNotify_AccessGroupChanged( groupId );
        }

        public void EditorNotify_AccessGroupListUpdated()
        {
            if ( m_AccessGroupListNode != null )
                m_AccessGroupListNode.EditorNotify_AccessGroupListUpdated();
        }

        public void EditorNotify_RoleChanged( Guid roleId )
        {
            if ( m_RoleListNode != null )
                m_RoleListNode.EditorNotify_RoleChanged( roleId );
        }

        public void EditorNotify_RoleListUpdated()
        {
            if ( m_RoleListNode != null )
                m_RoleListNode.EditorNotify_RoleListUpdated();
        }

        public void EditorNotify_OrgUnitChanged()
        {
            if ( m_OrgUnit != null )
            {
                // The org unit is fetched again by Id so that a renamed unit shows its new name
                // through SetOrgUnitName.
                m_OrgUnit = Editor.FindOrgUnit( m_OrgUnit.Id );

                // Change the name of the policy node
                SetOrgUnitName();
            }

            if ( m_UserListNode != null )
                m_UserListNode.EditorNotify_OrgUnitChanged();

            if ( m_AccessGroupListNode != null )
                m_AccessGroupListNode.EditorNotify_OrgUnitChanged();

            if ( m_RoleListNode != null )
                m_RoleListNode.EditorNotify_OrgUnitChanged();

            // The parent is resynchronized so the renamed node is shown, and then this node so
            // that its children follow.
            if ( Parent != null )
                AdminConsoleCommands.ResynchronizePluginChildren( Parent );

            // Update my sub plugins
            AdminConsoleCommands.ResynchronizePluginChildren( this );
        }

        #endregion
    }
}
