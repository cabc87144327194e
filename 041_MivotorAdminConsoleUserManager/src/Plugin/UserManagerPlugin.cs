using System.Collections.Generic;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.AdminConsole.Model;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.AdminConsole.UserManager.Plugin
{
    /// <summary>
    /// The user management plug-in of the admin console, as AdminConsolePlugins.xml names it: its
    /// top nodes are the organizational units where they are switched on, else the common org
    /// unit's global policies, user database, eWorkflow tags and audit trail. Switching the org
    /// units on or off makes it give its top nodes anew.
    /// </summary>
    public class UserManagerPlugin : AdminConsolePluginRoot
    {
        public UserManagerPlugin()
        {
            AdminConsoleServices.GetService<AdminConsoleNotifier>().Notify += OnNotify;
        }

        private static UserManagementEditor Editor
        {
            get { return AdminConsoleServices.GetService<UserManagementEditor>(); }
        }

        protected override void InitPluginsIfNotInitialized()
        {
            RootPlugins = CreateRootPlugins();
        }

        private List<IAdminConsolePlugin> CreateRootPlugins()
        {
            UserManagementEditor editor = Editor;
            editor.UI.RootPlugin = this;
            var plugins = new List<IAdminConsolePlugin>();
            if (editor.AreOrgUnitsEnabled)
            {
                plugins.Add(editor.UI.GetOrgUnitsMainNode());
            }
            else
            {
                OrgUnit common = OrgUnit.CommonOrgUnit;
                plugins.Add(editor.UI.GetGlobalPoliciesNode(common));
                plugins.Add(editor.UI.GetUserDatabaseNode(common));
                if (editor.AreTagsSupported)
                    plugins.Add(editor.UI.GetEWorkflowTagsNode(common));
                if (AdminAuditTrail.IsAdminAuditTrailSupported)
                    plugins.Add(editor.UI.GetOrgUnitSummaryAuditTrailNode(common));
            }
            plugins.Sort(AdminConsoleSortOrder.Ascending);
            return plugins;
        }

        private void OnNotify(object sender, AdminConsoleNotifierEventArgs e)
        {
            if (e.NotificationId == AdminConsoleNotifierEventIds.NOTIFYID_ORG_UNIT_MODE_CHANGED)
                RootPlugins = CreateRootPlugins();
        }
    }
}
