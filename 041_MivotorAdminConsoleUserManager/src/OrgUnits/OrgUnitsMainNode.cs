/*
 * Tree node for organizational units in the admin console. Reading View gives either an
 * access-denied control or OrgUnitsMainControl, depending on whether the logged-on user has
 * "ManageUserDatabase". Each control is created on first need and then cached. Child nodes are
 * built lazily from the editor's sorted org units, one node per unit, through Editor.UI.
 * RefreshData drops the cached children, asks the console to resynchronize them, and then reloads
 * the view if it exists.
 */
using System.Collections.Generic;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.UserDBPolicies;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;

namespace Mivotor.AdminConsole.UserManager.OrgUnits
{
    internal class OrgUnitsMainNode : ViewObjectNode
    {
        private OrgUnitsMainControl m_View;
        private AccessDeniedControl m_AccessDeniedControl;
        /// <summary>
        /// Cached child nodes; null means they are rebuilt on the next read of SubPlugins.
        /// </summary>
        private List<IAdminConsolePlugin> m_SubPlugins;

        public OrgUnitsMainNode()
        {
            Name = Mivotor.AdminConsole.UserManager.Properties.Resources.NODE_NAME_ORG_UNITS;
            this.Image = Mivotor.Chromeleon.UserManager.UserInterface.UserManagementImages.OrgUnitImage_16x16;
        }

        public override Mivotor.Chromeleon.Help.HelpTopicId HelpTopic
        {
            get { return Mivotor.Chromeleon.Help.HelpTopicId.UserMgr_OrgUnits; }
        }

        public override bool MayHaveSubPlugins
        {
            get { return true; }
        }

        /// <summary>
        /// The privilege is checked on every read, so View and SubPlugins follow the current logon.
        /// </summary>
        private bool AccessDenied
        {
            get
            {
                if (!Chromeleon.Common.UserManagement.Logon.LogonData.HasPrivilege("ManageUserDatabase"))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The message text is formatted only when the access-denied control is first created.
        /// Later reads return the same instance.
        /// </summary>
        public override ViewObjectControl View
        {
            get
            {
                if (AccessDenied)
                {
                    if (m_AccessDeniedControl == null)
                    {
                        m_AccessDeniedControl = new AccessDeniedControl();
                        m_AccessDeniedControl.MessageText =
                            string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Properties.Resources.ERR_ACCESS_DENIED_TO_ORGUNITS,
                            Mivotor.Chromeleon.Common.UserManagement.Core.Privileges.GetPrivilegeName("ManageUserDatabase")
                            );
                    }
                    return m_AccessDeniedControl;
                }
                else
                {
                    if (m_View == null)
                    {
                        m_View = new OrgUnitsMainControl();
                        // Back link that lets the view's toolbar handlers refresh this node after
                        // a change.
                        m_View.Plugin = this;
                    }
                    return m_View;
                }
            }
        }
        public override IEnumerable<IAdminConsolePlugin> SubPlugins
        {
            get
            {
                // Without the privilege this returns null, not an empty list, and leaves the cache
                // untouched.
                if (AccessDenied) return null;

                if (m_SubPlugins == null)
                {
                    m_SubPlugins = this.CreateSubPluginList();
                }
                return m_SubPlugins;
            }
        }

      
        public override int SortOrderIndex
        {
            get { return 300; }
        }

        public void ResyncChildren()
        {
            // Clearing the cache first makes the resynchronization read a freshly built child
            // list.
            m_SubPlugins = null;

            AdminConsoleCommands.ResynchronizePluginChildren(this);
        }

        private List<IAdminConsolePlugin> CreateSubPluginList()
        {
            List<IAdminConsolePlugin> plugins = new List<IAdminConsolePlugin>();

            List<Chromeleon.Common.UserManagement.Data.OrgUnit> orgUnitList =
                new List<Chromeleon.Common.UserManagement.Data.OrgUnit>(Editor.OrgUnits);
            // Uses the same comparer as the view's list, so child node order matches row order.
            orgUnitList.Sort(new Chromeleon.Common.UserManagement.Data.OrgUnit.DefaultSortComparer());
            foreach (Chromeleon.Common.UserManagement.Data.OrgUnit orgUnit in orgUnitList)
            {
                plugins.Add(Editor.UI.GetOrgUnitNode(orgUnit));
            }
            return plugins;
        }

        public void RefreshData()
        {
            // Children are resynchronized before the view is reloaded. If no view was created yet,
            // only the children are rebuilt.
            this.ResyncChildren();

            if (m_View != null)
            {
                m_View.RefreshData();
            }
        }
    }
}
