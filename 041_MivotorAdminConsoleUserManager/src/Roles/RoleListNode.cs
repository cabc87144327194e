/*
 * Lists the roles of one org unit as a node in the navigation tree, using the common org unit when
 * none is given. It builds one RoleEditNode child per role the first time SubPlugins is read, and
 * it creates a RoleListControl view bound to the same org unit id when View is first read. Editor
 * notifications rebuild or refresh the children, reusing existing child nodes for roles that still
 * exist, and then ask AdminConsoleCommands to resynchronize the tree. The org unit, the cached
 * child list and the cached view control are shared by all members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;


namespace Mivotor.AdminConsole.UserManager.Roles
{
	// ======================================================================

	/// <summary>
	/// Represents the node in the list, where all available roles are shown
	/// </summary>
	internal class RoleListNode : ViewObjectNode
	{

        #region Private Members

        /// <summary>
        /// Stays null until View is first read, so the notification handlers forward to the control
        /// only once it exists.
        /// </summary>
        private RoleListControl m_RoleListControl;
        /// <summary>
        /// Stays null until SubPlugins is first read; EditorNotify_RoleChanged treats null as "no
        /// children built yet" and returns early.
        /// </summary>
        private List<IAdminConsolePlugin> m_SubPlugins;
        /// <summary>
        /// Replaced in EditorNotify_OrgUnitChanged by whatever Editor.FindOrgUnit returns.
        /// </summary>
        private OrgUnit m_OrgUnit;

        #endregion Private Members

        #region Constructors

        public RoleListNode(OrgUnit orgUnit)
        {
            // Image displayed in the navigation tree
            Image = UserManagementImages.RolesImage_16x16;

            m_OrgUnit = orgUnit;
            // A null org unit is treated as the common org unit, so OrgUnitId and the node name
            // always have an org unit to work from.
            if (m_OrgUnit == null)
            {
                m_OrgUnit = OrgUnit.CommonOrgUnit;
            }

            // "Roles" 
            SetOrgUnitName();
        }

        #endregion Constructors

        #region Public Properties

        public Guid OrgUnitId
        {
            get
            {
                // The fallback is applied again because EditorNotify_OrgUnitChanged can store the
                // result of Editor.FindOrgUnit, which this getter does not assume is non-null.
                if (m_OrgUnit == null)
                    m_OrgUnit = OrgUnit.CommonOrgUnit;
                return m_OrgUnit.Id;
            }
        }

        #endregion Public Properties

        #region IAdminConsolePlugin Members

        // ------------------------------------------------------------------

        /// <summary>
		/// Gets a value indicating whether this plugin may supply sub-plugins.
		/// </summary>
		/// <value>
		/// <c>true</c> indicates that this plugin supplies items for
		/// <see cref="SubPlugins"/>; otherwise <c>false</c>.
		/// </value>
		public override bool MayHaveSubPlugins
        {
			get { return true; }
		}

        // ------------------------------------------------------------------

        /// <summary>
		/// Gets an enumeration with sub-plugins for this plugin.
		/// </summary>
		/// <value>
		/// An enumeration that is valid while this plugin is registered with <see cref="AdminConsoleCommands"/>.
		/// </value>
		public override IEnumerable<IAdminConsolePlugin> SubPlugins
        {
			get
            {
                // Children are loaded lazily on first access; later rebuilds happen only through
                // LoadRoles.
                if (m_SubPlugins == null)
                    CreateSubPluginList();
				return m_SubPlugins;
			}
		}

        // ------------------------------------------------------------------

		public override ViewObjectControl View
        {
			get
            {
				if (m_RoleListControl == null)
                {
                    m_RoleListControl = new RoleListControl();
					// The org unit id is assigned only when the control is created, so later org
					// unit changes do not reach it here.
					m_RoleListControl.OrgUnitId = OrgUnitId;
				}
				return m_RoleListControl;
			}
		}

		#endregion IAdminConsolePlugin Members

		#region Private Auxiliary Functions

        private void SetOrgUnitName()
        {
            // The common org unit gets the plain resource text; any other unit gets its name
            // appended, e.g. a unit named "Lab A" yields the resource text followed by " (Lab A)".
            if (m_OrgUnit == null || m_OrgUnit.IsCommonOrgUnit)
                Name = Properties.Resources.NODE_NAME_ROLE_LIST;
            else
                Name = Properties.Resources.NODE_NAME_ROLE_LIST + " (" + m_OrgUnit.Name + ")";
        }

        // ------------------------------------------------------------------

        private void CreateSubPluginList()
        {
            // Reconciles the child list with the roles the editor currently reports for this org
            // unit.
            IEnumerable<Role> roleList = Editor.GetRoleListOfOrgUnit(OrgUnitId);
            var oldRoleNodes = new Dictionary<Guid, RoleEditNode>();
            if (m_SubPlugins != null)
            {
                // Each entry is cast to RoleEditNode, which holds because this method is the only
                // place that fills the list. Dictionary.Add throws if two old nodes share a role
                // id.
                foreach (RoleEditNode n in m_SubPlugins)
                {
                    oldRoleNodes.Add(n.Role.Id, n);
                }
            }
            // A fresh list is built; old nodes whose role no longer appears stay in oldRoleNodes
            // and are discarded.
            m_SubPlugins = new List<IAdminConsolePlugin>();
            if (roleList != null)
            {
                foreach (Role p in roleList)
                {
                    Guid id = p.Id;
                    // For example, with old children for roles A and B and new roles B and C, B's
                    // node is reused, a node for C is created and A's node is dropped. The new
                    // order follows roleList.
                    if (oldRoleNodes.ContainsKey(id))
                    {
                        // Role still exists: use the old node instance, just replace the internal data object
                        RoleEditNode node = oldRoleNodes[id];
                        m_SubPlugins.Add(node);
                        oldRoleNodes.Remove(id);
                        node.Role = p; // In case the role name or anything else has changed in the underlying data
                        node.Parent = this; // Might have changed in case the role was moved to another org unit
                    }
                    else
                    {
                        // Role is new: create a new node instance (deleted roles are simply removed from the list)
                        var node = new RoleEditNode();
                        node.Role = p;
                        m_SubPlugins.Add(node);
                        node.Parent = this;
                    }
                }
            }
        }

        // ------------------------------------------------------------------

        private void LoadRoles()
        {
            CreateSubPluginList();
            // The tree must be resynchronized after the rebuild so that added, removed or
            // reordered children appear in the navigation tree.
            AdminConsoleCommands.ResynchronizePluginChildren(this);
        }

        #endregion Private Auxiliary Functions

        #region Navigation Function

        // ------------------------------------------------------------------

        public RoleEditNode FindRoleNode(Guid roleId)
        {
            // Iterating SubPlugins rather than the field builds the children first if they do not
            // exist yet.
            foreach (RoleEditNode node in SubPlugins)
            {
                if (node.Role != null &&
                    node.Role.Id == roleId)
                {
                    return node;
                }
            }
            return null;
        }

        // ------------------------------------------------------------------

        public bool SelectRole(Guid roleId, bool loadEditorDelayed)
        {
            RoleEditNode node = FindRoleNode(roleId);
            if (node == null)
            {
                return false;
            }

            // The full plugin path from the root down to the role node is what SelectPlugin needs
            // to select a nested node.
            IAdminConsolePlugin[] fullPath = node.GetPluginPath();

            return AdminConsoleCommands.SelectPlugin(loadEditorDelayed, fullPath);
        }

        #endregion Navigation Function

        #region Editor Notifications

        // ------------------------------------------------------------------

        public override void OnActivate()
        {
            // Set the hint in the status bar.
            string statusBarText = string.Empty;
            // With org units enabled, the text becomes the formatted org unit label plus ": "
            // followed by the roles hint; otherwise it is only the roles hint.
            if (Editor.AreOrgUnitsEnabled)
                statusBarText = string.Format(Properties.Resources.STATUSBAR_ORG_UNIT_1, Editor.GetOrgUnitName(OrgUnitId)) + ": ";
            statusBarText += Properties.Resources.STATUSBAR_USERDB_ROLES;
            AdminConsoleCommands.StatusBarText = statusBarText;

            base.OnActivate();
        }

        // ------------------------------------------------------------------

        internal void EditorNotify_RoleChanged(Guid roleId)
        {
            // Without built children there is no node to update, and the view control cannot exist
            // for notifications either.
            if (m_SubPlugins == null)
                return; // No role ever expanded -> nothing to be done

            // Find the children node affected and notify
            foreach (RoleEditNode editNode in m_SubPlugins)
            {
                if (editNode.Role != null && editNode.Role.Id == roleId)
                {
                    // Every child whose role id matches refreshes its own data.
                    editNode.UpdateRole();
                }
            }
            // The tree is resynchronized even when no child matched, so renamed roles show their
            // current text.
            AdminConsoleCommands.ResynchronizePluginChildren(this);
            if (m_RoleListControl != null)
            {
                m_RoleListControl.EditorNotify_RoleChanged(roleId);
            }
        }

        // ------------------------------------------------------------------

        internal void EditorNotify_RoleListUpdated()
        {
            // Rebuilds the children from the editor's current role list and resynchronizes the
            // tree before the view is told to refresh.
            LoadRoles();
            if (m_RoleListControl != null)
            {
                m_RoleListControl.EditorNotify_RoleListUpdated();
            }
        }

        // ------------------------------------------------------------------

        internal void EditorNotify_OrgUnitChanged()
        {
            if (m_OrgUnit == null)
                return;
            // Reloads the org unit by id so the node name reflects its current name.
            m_OrgUnit = Editor.FindOrgUnit(m_OrgUnit.Id);
            SetOrgUnitName();
        }

        // ------------------------------------------------------------------

        #endregion Editor Notifications

        // ------------------------------------------------------------------

        private class RoleNameComparer : IComparer<Role>
        {
            // Sort alphabetically after name

            public int Compare(Role x, Role y)
            {
                // Null roles compare as empty names, so they sort first. The comparison ignores
                // case and follows the current culture.
                string info1 = x == null ? string.Empty : x.Name;
                string info2 = y == null ? string.Empty : y.Name;
                return string.Compare(info1, info2, true, CultureInfo.CurrentCulture);
            }
        }

        // ------------------------------------------------------------------

	}

}
