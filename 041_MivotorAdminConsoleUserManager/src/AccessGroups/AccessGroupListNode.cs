/*
 * Represents the access group list of one org unit as a tree node in the admin console, with one
 * child edit node per access group and a lazily created list control as its view. The child list
 * is built on first request from the editor's groups and rebuilt on list updates, reusing existing
 * child nodes by group id so that their state survives. Editor notifications are handled here
 * first and then forwarded to the list control, but only if that control has been created. The
 * node name and the status bar text reflect the org unit, which falls back to the common org unit
 * when none is given.
 */
using System;
using System.Collections.Generic;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface;
using System.Globalization;

namespace Mivotor.AdminConsole.UserManager.AccessGroups
{

    class AccessGroupListNode : ViewObjectNode
    {
        #region Private Members

        private AccessGroupListControl m_AccessGroupListControl;
        private List<IAdminConsolePlugin> m_SubPlugins;
        private OrgUnit m_OrgUnit;
        #endregion

        #region Constructor


        /// <summary>
        /// A null org unit is replaced by the common org unit before the name is built.
        /// </summary>
        public AccessGroupListNode(OrgUnit orgUnit)
            : base()
        {
            this.Image = UserManagementImages.AccessGroupsImage_16x16;

            this.m_OrgUnit = orgUnit;
            if (m_OrgUnit == null)
            {
                m_OrgUnit = OrgUnit.CommonOrgUnit;
            }
            SetOrgUnitName();
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Falls back to the common org unit if m_OrgUnit became null, which can happen after
        /// EditorNotify_OrgUnitChanged.
        /// </summary>
        public Guid OrgUnitId
        {
            get
            {
                if (this.m_OrgUnit == null)
                {
                    this.m_OrgUnit = OrgUnit.CommonOrgUnit;
                }
                return this.m_OrgUnit.Id;
            }
        }

        public override bool MayHaveSubPlugins
        {
            get { return true; }
        }

        public override IEnumerable<IAdminConsolePlugin> SubPlugins
        {
            get
            {
                if (this.m_SubPlugins == null)
                {
                    this.CreateSubPluginList();
                }
                return this.m_SubPlugins;
            }
        }

        /// <summary>
        /// The control is created once, and OrgUnitId is copied into it only at that point.
        /// </summary>
        public override ViewObjectControl View
        {
            get
            {
                if (this.m_AccessGroupListControl == null)
                {
                    this.m_AccessGroupListControl = new AccessGroupListControl();
                    this.m_AccessGroupListControl.OrgUnitId = this.OrgUnitId;

                }
                return this.m_AccessGroupListControl;
            }
        }

        #endregion

        #region Plugin Functions

        /// <summary>
        /// With an org unit named "Lab", the node name becomes the list resource text followed by "
        /// (Lab)"; null or the common org unit gives the bare resource text.
        /// </summary>
        private void SetOrgUnitName()
        {
            if (this.m_OrgUnit == null || this.m_OrgUnit.IsCommonOrgUnit)
            {
                this.Name = Properties.Resources.NODE_NAME_ACCESS_GROUP_LIST;
            }
            else
            {
                this.Name = Properties.Resources.NODE_NAME_ACCESS_GROUP_LIST + " (" + m_OrgUnit.Name + ")";
            }
        }

        /// <summary>
        /// Existing nodes are reused by group id and given the fresh group object, new groups get
        /// new nodes, and nodes whose group is no longer returned are dropped. Existing children
        /// must have distinct group ids because Dictionary.Add throws on a duplicate key. A null
        /// group list leaves no children.
        /// </summary>
        private void CreateSubPluginList()
        {
            IEnumerable<AccessGroup> groups = Editor.GetAccessGroupListOfOrgUnit(OrgUnitId);

            Dictionary<Guid, AccessGroupEditNode> editNodes = new Dictionary<Guid, AccessGroupEditNode>();
            AccessGroupEditNode editNode;
            if (this.m_SubPlugins != null)
            {
                foreach (AccessGroupEditNode n in this.m_SubPlugins)
                {
                    editNodes.Add(n.AccessGroup.Id, n);
                }
            }

            m_SubPlugins = new List<IAdminConsolePlugin>();
            if (groups != null)
            {
                Guid groupId;
                foreach (AccessGroup group in groups)
                {
                    groupId = group.Id;
                    if (editNodes.ContainsKey(groupId))
                    {
                        editNode = editNodes[groupId];
                        m_SubPlugins.Add(editNode);
                        // Removing the reused entry means a second group with the same id in the
                        // result gets a new node instead of the same node twice.
                        editNodes.Remove(groupId);
                        editNode.AccessGroup = group;
                        editNode.Parent = this;
                    }
                    else
                    {
                        editNode = new AccessGroupEditNode();
                        editNode.AccessGroup = group;
                        m_SubPlugins.Add(editNode);
                        editNode.Parent = this;
                    }
                }
            }
        }

        private class AccessGroupNameComparer : IComparer<AccessGroup>
        {
            /// <summary>
            /// Null groups sort as an empty name; the comparison ignores case and uses the current
            /// culture.
            /// </summary>
            public int Compare(AccessGroup x, AccessGroup y)
            {
                string nameX = x == null ? string.Empty : x.Name;
                string nameY = y == null ? string.Empty : y.Name;
                return string.Compare(nameX, nameY, true, CultureInfo.CurrentCulture);
            }
        }

        private void LoadAccessGroups()
        {
            this.CreateSubPluginList();
            // The child list is rebuilt before the console resynchronizes, so it sees the new
            // nodes.
            AdminConsoleCommands.ResynchronizePluginChildren(this);
        }

        /// <summary>
        /// Goes through SubPlugins, so the first call builds the child list; returns the first
        /// matching node or null.
        /// </summary>
        public AccessGroupEditNode FindAccessGroupNode(Guid groupId)
        {
            foreach (AccessGroupEditNode node in this.SubPlugins)
            {
                if (node.AccessGroup != null && node.AccessGroup.Id == groupId)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false without selecting anything when no child node holds the group.
        /// </summary>
        public bool SelectAccessGroup(Guid groupId, bool loadEditorDelayed)
        {
            AccessGroupEditNode node = this.FindAccessGroupNode(groupId);
            if (node == null)
            {
                return false;
            }

            return AdminConsoleCommands.SelectPlugin(loadEditorDelayed, node.GetPluginPath());

        }

        #endregion

        #region Command Handling

        public override void OnActivate()
        {
            // With org units enabled the text is the formatted org unit name, then ": ", then the
            // access groups text; otherwise just the access groups text.
            string statusText = string.Empty;
            if (this.Editor.AreOrgUnitsEnabled)
            {
                statusText = string.Format(Properties.Resources.STATUSBAR_ORG_UNIT_1, this.Editor.GetOrgUnitName(this.OrgUnitId)) + ": ";
            }
            statusText += Properties.Resources.STATUSBAR_USERDB_AGROUPS;
            AdminConsoleCommands.StatusBarText = statusText;

            base.OnActivate();
        }

        #endregion

        #region Update Functions

        /// <summary>
        /// Before the child list is built this returns at once, so the list control is not notified
        /// either.
        /// </summary>
        internal void EditorNotify_AccessGroupChanged(Guid groupId)
        {
            if (this.m_SubPlugins == null)
            {
                return;
            }

            foreach (AccessGroupEditNode node in this.m_SubPlugins)
            {
                if (node.AccessGroup != null && node.AccessGroup.Id == groupId)
                {
                    node.UpdateAccessGroup();
                }
            }
            // Resynchronization runs once after all matching nodes are updated, even when no node
            // matched.
            AdminConsoleCommands.ResynchronizePluginChildren(this);

            if (this.m_AccessGroupListControl != null)
            {
                this.m_AccessGroupListControl.EditorNotify_AccessGroupChanged(groupId);
            }
        }

        internal void EditorNotify_AccessGroupListUpdated()
        {
            // The child list is rebuilt even if it was never built before.
            this.LoadAccessGroups();

            if (this.m_AccessGroupListControl != null)
            {
                this.m_AccessGroupListControl.EditorNotify_AccessGroupListUpdated();
            }
        }

        internal void EditorNotify_OrgUnitChanged()
        {
            if (this.m_OrgUnit == null) { return; }
            // If FindOrgUnit returns null, m_OrgUnit becomes null; the name then falls back to the
            // bare text and OrgUnitId to the common org unit.
            this.m_OrgUnit = this.Editor.FindOrgUnit(this.m_OrgUnit.Id);
            SetOrgUnitName();
        }

        #endregion
    }
}
