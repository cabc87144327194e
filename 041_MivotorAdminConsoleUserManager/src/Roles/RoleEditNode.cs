/*
 * Tree node for one role, holding the role and a copy of it; all nodes share one RoleEditControl
 * through a static field. View creates that control on first request; after that it gets a node's
 * role when the node is activated, or when a node's role is replaced while the control shows a
 * role with the same Id. UpdateRole reloads the role from the editor by Id.
 */
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;

namespace Mivotor.AdminConsole.UserManager.Roles
{
    internal class RoleEditNode : ViewObjectNode
    {
        #region private fields
        private Role m_Role;
        private Role m_OriginalRole;
        /// <summary>
        /// Static: one edit control for every RoleEditNode.
        /// </summary>
        private static RoleEditControl m_EditControl;
        #endregion

        #region Constructor
        public RoleEditNode()
        {
            Image = UserManagementImages.RoleImage_16x16;
        }
        #endregion

        #region public interface
        public Role Role
        {
            get
            {
                return m_Role;
            }
            set
            {
                m_Role = value;
                m_OriginalRole = null;
                if (m_Role != null)
                {
                    m_OriginalRole = new Role(m_Role);
                    Name = m_Role.Name;
                }
                // Only a role with the Id the control is showing is passed on, so refreshing
                // another node does not switch the displayed role.
                if (m_EditControl != null && m_EditControl.Role != null && m_Role != null && m_Role.Id == m_EditControl.Role.Id)
                {
                    m_EditControl.Role = m_Role;
                }
            }
        }

        public override ViewObjectControl View
        {
            get
            {
                if (m_EditControl == null)
                {
                    m_EditControl = new RoleEditControl();
                    m_EditControl.Role = Role;
                }

                return m_EditControl;
            }
        }

        #endregion public interface

        public void SetDefaultStatusBarText()
        {
            if (Role == null)
                return;

            string statusBarText = string.Format(Properties.Resources.STATUSBAR_USERDB_ROLE_1, Role.Name);
            AdminConsoleCommands.StatusBarText = statusBarText;
        }

        public override void OnActivate()
        {
            SetDefaultStatusBarText();
            if (m_EditControl != null)
            {
                m_EditControl.Role = Role;
            }
            base.OnActivate();
        }

        /// <summary>
        /// If the editor no longer finds the Id, Role becomes null.
        /// </summary>
        internal void UpdateRole()
        {
            if (m_Role == null)
            {
                return;
            }

            Role = Editor.FindRole(m_Role.Id);
        }
    }
}
