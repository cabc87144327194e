/*
 * Represents an organizational unit as a node in the admin console tree, holding the unit and
 * lazily creating its view and child nodes. The child list is built on first access to SubPlugins
 * from the editor's feature flags, then cached until ResyncChildren clears it and asks the console
 * to rebuild. Each child node is created once and reused, so a rebuilt list holds the same node
 * instances. A null unit resolves to the common unit's id wherever an id is needed.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.UserManagement;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.AdminConsole.UserManager.UserDBPolicies;
using Mivotor.AdminConsole.UserManager.AuditTrail;
using Mivotor.AdminConsole.UserManager.Tags;
using Mivotor.AdminConsole.UserManager.Common;

namespace Mivotor.AdminConsole.UserManager.OrgUnits
{
    internal class SubOrgUnitNode : ViewObjectNode
    {
        #region Constructor

        public SubOrgUnitNode()
        {
            Image = UserManagementImages.OrgUnitImage_16x16;
        }

        public SubOrgUnitNode(OrgUnit unit)
        {
            Image = UserManagementImages.OrgUnitImage_16x16;
            OrgUnit = unit;
        }

        #endregion Constructor

        public override Mivotor.Chromeleon.Help.HelpTopicId HelpTopic
        {
            get { return Mivotor.Chromeleon.Help.HelpTopicId.UserManagementUsingUserManagement; }
        }

        public override bool MayHaveSubPlugins
        {
            get { return true; }
        }

        #region View

        private SubOrgUnitControl m_View;

        /// <summary>
        /// Created on first access and then reused, with Plugin pointing back to this node.
        /// </summary>
        public override ViewObjectControl View
        {
            get
            {
                if (m_View == null)
                {
                    m_View = new SubOrgUnitControl();
                    m_View.Plugin = this;
                }
                return m_View;
            }
        }

        #endregion View

        #region OrgUnit Data

        private OrgUnit m_OrgUnit;

        public OrgUnit OrgUnit
        {
            get { return m_OrgUnit; }
            set
            {
                m_OrgUnit = value;
                // Keeps the displayed Name in step with the unit; assigning null clears it to an
                // empty string.
                Name = (m_OrgUnit == null) ? String.Empty : m_OrgUnit.Name;
            }
        }

        public Guid OrgUnitId
        {
            get
            {
                // A node without a unit behaves as the common organizational unit for id-based
                // lookups.
                if (m_OrgUnit == null)
                    return OrgUnit.CommonOrgUnit.Id;
                return m_OrgUnit.Id;
            }
        }

        #endregion OrgUnit Data

        #region Children

        public override System.Collections.Generic.IEnumerable<IAdminConsolePlugin> SubPlugins
        {
            get
            {
                if (m_SubPlugins == null)
                {
                    m_SubPlugins = CreateSubPluginList();
                }
                return m_SubPlugins;
            }
        }

        private List<IAdminConsolePlugin> CreateSubPluginList()
        {
            List<IAdminConsolePlugin> list = new List<IAdminConsolePlugin>();

            // The policies node appears when the editor supports per-unit policies, and for the
            // common unit even when it does not. Example: without policy support, a regular unit
            // gets no policies node, but the common unit still gets one.
            bool areOrgUnitPoliciesSupported = Editor.AreOrgUnitPoliciesSupported ||
                                               (m_OrgUnit != null && m_OrgUnit.IsCommonOrgUnit);
            bool areTagsSupported = Editor.AreTagsSupported;
            bool are4ARAdminAuditTrailSupported = Mivotor.Chromeleon.Common.UserManagement.AuditTrail.AdminAuditTrail.IsAdminAuditTrailSupported;

            // build the list of children as it is supposed to be ordered according to the specifications
            if (areOrgUnitPoliciesSupported)
            {
                list.Add(this.GlobalPoliciesNode as IAdminConsolePlugin);
            }

            // UserDbNode and users are always supported at OrgUnit level
            list.Add(UserDbNode);

            if (areTagsSupported)
            {
                list.Add(TagsNode);
            }

            if (are4ARAdminAuditTrailSupported)
            {
                list.Add(AdminAuditTrailNode);
            }

            // Final positions come from the console's ascending sort order comparison.
            list.Sort(Mivotor.Chromeleon.Common.AdminConsole.Model.AdminConsoleSortOrder.Ascending);

            return list;
        }

        internal MainNode UserDbNode
        {
            get
            {
                if (m_UserDbNode == null)
                {
                    // Receives OrgUnit as is, which may be null.
                    m_UserDbNode = new MainNode(OrgUnit);
                }
                return m_UserDbNode;
            }
        }

        private MainNode m_UserDbNode;

        internal GlobalPoliciesNode GlobalPoliciesNode
        {
            get
            {
                if (m_GlobalPoliciesNode == null)
                {
                    // Takes OrgUnitId rather than OrgUnit, so a null unit maps to the common
                    // unit's id.
                    m_GlobalPoliciesNode = new GlobalPoliciesNode(OrgUnitId);
                }
                return m_GlobalPoliciesNode;
            }
        }

        private GlobalPoliciesNode m_GlobalPoliciesNode;

        internal TagsMainNode TagsNode
        {
            get
            {
                if (m_TagsNode == null)
                {
                    m_TagsNode = new TagsMainNode(OrgUnit);
                }
                return m_TagsNode;
            }
        }

        private TagsMainNode m_TagsNode;

        internal OrgUnitSummaryAuditTrailPlugin AdminAuditTrailNode {
            get
            {
                if (m_AdminAuditTrailNode == null)
                {
                    // Obtained from the editor's UI rather than constructed here; cached like the
                    // other children.
                    m_AdminAuditTrailNode = Editor.UI.GetOrgUnitSummaryAuditTrailNode(OrgUnit);
                }
                return m_AdminAuditTrailNode;
            }
        }

        OrgUnitSummaryAuditTrailPlugin m_AdminAuditTrailNode;
        List<IAdminConsolePlugin> m_SubPlugins;

        #endregion Children

        public void ResyncChildren()
        {
            // Dropping the cache makes the next SubPlugins access call CreateSubPluginList again
            // and re-read the feature flags. The cached child nodes themselves are kept.
            m_SubPlugins = null;
            AdminConsoleCommands.ResynchronizePluginChildren(this);
        }

        public void NotifyOrgUnitDataChanged(OrgUnit newUnit)
        {
            // Sets the field directly instead of using the OrgUnit setter, so a null newUnit
            // leaves Name at its previous value.
            this.m_OrgUnit = newUnit;
            if (m_OrgUnit != null)
            {
                Name = m_OrgUnit.Name;
            }

            // Refreshes the top-level org units node so the change shows there.
            Editor.UI.GetOrgUnitsMainNode().RefreshData();
        }

        public void SetDefaultStatusBarText()
        {
            // Looks the name up by OrgUnitId, so a node without a unit shows the common unit's
            // name.
            string statusText = string.Format(Mivotor.AdminConsole.UserManager.Properties.Resources.STATUSBAR_ORG_UNIT_1,Editor.GetOrgUnitName(this.OrgUnitId));
            AdminConsoleCommands.StatusBarText = statusText;
        }

        public override void OnActivate()
        {
            // The status bar text is set before the base activation runs.
            this.SetDefaultStatusBarText();
            base.OnActivate();
        }
    }
}
