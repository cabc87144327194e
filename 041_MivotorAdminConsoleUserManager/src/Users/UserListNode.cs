/*
 * Shows the users of one organizational unit as a console tree node, falling back to the common
 * unit when none is given. Child user nodes are built on the first read of SubPlugins from the
 * editor's list for this unit. They are sorted so that active interactive users come first, then
 * retired users, then non-interactive ones, each group by name. The list view control is also
 * created on first use and bound to the unit's Id. Editor notifications rebuild or refresh the
 * children, pass the event on to the view if it exists, and ask the console to resync this node's
 * children.
 */
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;
using System;
using System.Collections.Generic;

namespace Mivotor.AdminConsole.UserManager.Users
{
    internal class UserListNode : ViewObjectNode
    {
        /// <summary>
        /// Stays null until View is first read, so the notification handlers forward events only
        /// once a view has been shown.
        /// </summary>
        private UserListControl m_UserListControl;
        /// <summary>
        /// Null means the children are not built yet; SubPlugins builds them on demand and
        /// ClearSubNodeList sets the field back to null.
        /// </summary>
        private List<IAdminConsolePlugin> m_SubNodes;
        /// <summary>
        /// Not null after construction, because a null argument is replaced by the common unit.
        /// </summary>
        private OrgUnit m_OrgUnit;

        public UserListNode(OrgUnit orgUnit)
            : base()
        {
            AdminConsoleServices.GetService<Mivotor.AdminConsole.UserManager.Common.UserManagementEditor>();

            m_OrgUnit = orgUnit;
            if (m_OrgUnit == null)
            {
                // With this fallback, OrgUnitId and the name logic below can read m_OrgUnit
                // without a null check.
                m_OrgUnit = OrgUnit.CommonOrgUnit;
            }

            SetOrgUnitName();

            if (m_OrgUnit.IsCommonOrgUnit)
            {
                Name = Properties.Resources.NODE_NAME_USER_LIST;
            }
            else
            {
                // Example: a unit named "Lab A" gives the list name followed by " (Lab A)".
                Name = Properties.Resources.NODE_NAME_USER_LIST + " (" + m_OrgUnit.Name + ")";
            }

            Image = UserManagementImages.UsersImage_16x16;
        }

        /// <summary>
        /// Read from the current m_OrgUnit, which EditorNotify_OrgUnitChanged may replace with a
        /// fresh object that has the same Id.
        /// </summary>
        public Guid OrgUnitId
        {
            get { return m_OrgUnit.Id; }
        }

        /// <summary>
        /// Returns true without building the child list.
        /// </summary>
        public override bool MayHaveSubPlugins
        {
            get { return true; }
        }

        public override IEnumerable<IAdminConsolePlugin> SubPlugins
        {
            get
            {
                if (m_SubNodes == null)
                {
                    BuildSubNodeList();
                }
                return m_SubNodes;
            }
        }

        public override Common.ViewObjectControl View
        {
            get
            {
                if (m_UserListControl == null)
                {
                    m_UserListControl = new UserListControl();
                    // Set only when the control is created; the Id cannot drift later because
                    // EditorNotify_OrgUnitChanged looks the unit up by this same Id.
                    m_UserListControl.OrgUnitId = OrgUnitId;
                }
                return m_UserListControl;
            }
        }

        private void SetOrgUnitName()
        {
            // The null check is only a guard; EditorNotify_OrgUnitChanged keeps the previous
            // unit when FindOrgUnit finds none.
            if (m_OrgUnit == null || m_OrgUnit.IsCommonOrgUnit)
            {
                Name = Properties.Resources.NODE_NAME_USER_LIST;
                return;
            }
            else
            {
                Name = Properties.Resources.NODE_NAME_USER_LIST + " (" + m_OrgUnit.Name + ")";
            }
        }

        private IEnumerable<UserData> GetMyUserList()
        {
            return Editor.GetUserListOfOrgUnit(OrgUnitId);
        }

        private void BuildSubNodeList()
        {
            BuildSubNodeList(GetMyUserList());
        }

        private void BuildSubNodeList(IEnumerable<UserData> userList)
        {
            // Old child nodes are detached before the new list replaces them.
            ClearSubNodeList();

            m_SubNodes = new List<IAdminConsolePlugin>();

            // The copy lets Sort reorder users without changing the caller's sequence.
            List<UserData> users = new List<UserData>(userList);
            users.Sort(new UserNameComparer());

            foreach (UserData user in users)
            {
                UserEditNode node = new UserEditNode(user);
                node.Parent = this;
                m_SubNodes.Add(node);
            }
        }

        private class UserNameComparer : IComparer<UserData>
        {
            #region IComparer<UserData> Members
            /// <summary>
            /// Ranks users for sorting: 0 for interactive non-retired users and for null, 1 for
            /// retired, 2 for non-retired non-interactive. A user who is both retired and
            /// non-interactive gets 1.
            /// </summary>
            private static int StateSortIndex(UserData u)
            {
                if (u == null)
                {
                    return 0;
                }
                if (u.IsRetired)
                {
                    return 1;
                }
                else
                  if (!u.IsInteractive)
                {
                    return 2;
                }
                return 0;
            }


            public int Compare(UserData x, UserData y)
            {
                int xi = StateSortIndex(x);
                int yi = StateSortIndex(y);

                // Rank decides before name: a retired user (1) sorts above a non-interactive one
                // (2) whatever their names.
                if (xi != yi)
                {
                    if (xi < yi)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }

                // A null entry counts as an empty name, so within rank 0 it sorts before named
                // users.
                String xName = (x == null) ? String.Empty : x.Name;
                String yName = (y == null) ? String.Empty : y.Name;
                // Case-insensitive in the current culture, so "alice" and "Alice" compare as
                // equal.
                return String.Compare(xName, yName, true, System.Globalization.CultureInfo.CurrentCulture);
            }
            #endregion
        }

        private void ClearSubNodeList()
        {
            if (m_SubNodes == null)
            {
                return;
            }

            // The cast holds because BuildSubNodeList adds only UserEditNode children.
            foreach (UserEditNode node in m_SubNodes)
            {
                // Stale nodes lose their user data, so they fail the null checks in FindUserNode
                // and UpdateChildNode.
                node.UserData = null;
            }
            m_SubNodes.Clear();

            // Resetting to null makes the next SubPlugins read build the list again.
            m_SubNodes = null;
        }


        private void LoadUserList()
        {
            LoadUserList(GetMyUserList());
        }

        private void LoadUserList(IEnumerable<UserData> userList)
        {
            BuildSubNodeList(userList);
            // After the children are replaced, the console is told to resync its displayed
            // children.
            ResyncNodes();
        }

        private void UpdateChildNode(Guid userId)
        {
            // Reading SubPlugins builds the list first if needed. Every node with a matching Id is
            // updated; the loop does not stop at the first match.
            foreach (UserEditNode node in SubPlugins)
            {
                if (node.UserData != null)
                {
                    if (node.UserData.Id == userId)
                    {
                        node.UpdateUser();
                    }
                }
            }

            // Runs even when no child matched.
            ResyncNodes();
        }
        private void ResyncNodes()
        {
            AdminConsoleCommands.ResynchronizePluginChildren(this);
        }

        public UserEditNode FindUserNode(Guid userId)
        {
            foreach (UserEditNode node in SubPlugins)
            {
                if (node.UserData != null)
                {
                    if (node.UserData.Id == userId)
                    {
                        return node;
                    }
                }
            }

            // Also reached when the unit has no users.
            return null;
        }

        public bool SelectUser(Guid userId, bool loadEditorDelayed)
        {
            UserEditNode node = FindUserNode(userId);
            if (node == null)
                return false;
            // Returns false when the user is not under this unit; otherwise it returns the
            // console's selection result.
            return AdminConsoleCommands.SelectPlugin(loadEditorDelayed, node.GetPluginPath());
        }

        public override void OnActivate()
        {
            string statusBarText = string.Empty;
            if (Editor.AreOrgUnitsEnabled)
            {
                // Example: with units enabled and a unit named X, the text is STATUSBAR_ORG_UNIT_1
                // formatted with X, then ": ", then the users text; without units, only the users
                // text is shown.
                statusBarText = String.Format(Properties.Resources.STATUSBAR_ORG_UNIT_1, Editor.GetOrgUnitName(OrgUnitId)) + ": ";
            }
            statusBarText += Properties.Resources.STATUSBAR_USERDB_USERS;
            AdminConsoleCommands.StatusBarText = statusBarText;

            base.OnActivate();
        }

        #region IUserManagementEditorListener Members
        //
        // internal, so the editor can use it
        //
        internal void EditorNotify_UserChanged(Guid userId)
        {
            // The child nodes are refreshed before the view gets the event.
            UpdateChildNode(userId);

            if (m_UserListControl != null)
            {
                m_UserListControl.EditorNotify_UserChanged(userId);
            }

        }
        internal void EditorNotify_UserListUpdated()
        {
            // A full rebuild from the editor, which drops all existing child nodes.
            LoadUserList();

            if (m_UserListControl != null)
            {
                m_UserListControl.EditorNotify_UserListUpdated();
            }
        }
        internal void EditorNotify_OrgUnitChanged()
        {
            if (m_OrgUnit != null)
            {
                // The lookup uses the stored Id, so the node stays tied to the same unit while
                // taking its new name.
                OrgUnit found = Editor.FindOrgUnit(m_OrgUnit.Id);
                if (found != null)
                {
                    m_OrgUnit = found;
                }
                SetOrgUnitName();
            }
        }
        #endregion
    }
}
