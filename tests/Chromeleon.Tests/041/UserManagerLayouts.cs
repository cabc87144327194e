using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager;
using Mivotor.AdminConsole.UserManager.AccessGroups;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.OrgUnits;
using Mivotor.AdminConsole.UserManager.Policies.Global.Security;
using Mivotor.AdminConsole.UserManager.Policies.UserDB.Authentication;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Roles;
using Mivotor.AdminConsole.UserManager.UserDBPolicies;
using Mivotor.AdminConsole.UserManager.Users;
using Mivotor.Common.Controls;
using static Chromeleon.Tests.AdminConsoleUserManager.UserModuleConsole;

namespace Chromeleon.Tests.AdminConsoleUserManager
{
    /// <summary>
    /// The forms and controls of the user management plug-in (041) for the layout test, opened as the admin console
    /// opens them: the editor of every node of the console's tree (each policy of a policy list, each tab of an
    /// editor), the dialogs the editors open (user mode confirmation, password recovery, new role, access group and
    /// user with each page of the user wizard, the LDAP dialogs), then the same with organizational units switched on
    /// (a new org unit, one dismounted offered to be mounted again).
    /// </summary>
    internal static class UserManagerLayouts
    {
        /// <param name="open">Shows a form, checks it and closes it.</param>
        /// <param name="check">Checks a control shown (named by the path given).</param>
        public static void OpenAll(Action<string, Form> open, Action<Control, string> check)
        {
            using (var console = new UserModuleConsole())
            {
                // before user mode: the user database offers to switch it on
                console.Select("User Database");
                check(console.Console, "AdminConsole/User Database");

                console.EnableUserMode(dialog => check(dialog, dialog.GetType().Name));

                // a role, an access group and a user to edit (each page of the user wizard looked at)
                console.Drive<NewRoleDialog>(() => Click(console.Select("User Database", "Roles"), "toolStripButtonCreateRole"), dialog =>
                {
                    Field<TextBox>(dialog, "m_TextBoxName").Text = "Reviewer";
                    Click(dialog, "m_ButtonOk");
                });
                console.Drive<NewAccessGroupDialog>(() => Click(console.Select("User Database", "Access Groups"), "toolStripButtonCreateAccessGroup"), dialog =>
                {
                    Field<TextBox>(dialog, "m_TextBoxName").Text = "Laboratory";
                    Click(dialog, "m_ButtonOk");
                });
                console.Drive<NewUserDialog>(() => Click(console.Select("User Database", "Users"), "toolStripButtonCreateUser"), dialog =>
                {
                    var main = Field<UserMainDataControl>(dialog, "m_UserMainDataControl");
                    Field<TextBox>(main, "textBoxUserName").Text = "jdoe";
                    check(dialog, "NewUserDialog (main data)");
                    Click(dialog, "buttonNext");
                    var password = Field<UserPasswordSettingsControl>(dialog, "m_PasswordControl");
                    Field<TextBox>(password, "textBoxPassword").Text = "Secret-41";
                    Field<TextBox>(password, "textBoxRepeatPassword").Text = "Secret-41";
                    foreach (string page in new[] { "password", "signature password", "access groups", "roles" })
                    {
                        check(dialog, "NewUserDialog (" + page + ")");
                        if (page != "roles")
                            Click(dialog, "buttonNext");
                    }
                    Click(dialog, "buttonFinish");
                });
                console.CheckNoMessages();

                // every node's editor
                CheckNodes(console, console.Console.PluginTree.Nodes, check);

                // the dialogs of the LDAP logon policy; the controls shown where the user service is older (the further
                // authentication policy, the version information) or the administrator may not see a node's content
                console.Unguarded(() =>
                {
                    open("ConfirmLdapChangesDialog", new ConfirmLdapChangesDialog { LdapConfirmMode = ConfirmLdapChangesDialog.ConfirmMode.ConfirmNew, Domains = "LAB" });
                    open("LDAPExceptionsDialog", new LDAPExceptionsDialog());
                    open("FurtherAuthenticationPolicyControl", Host(new FurtherAuthenticationPolicyControl()));
                    open("VersionInfoControl", Host(new VersionInfoControl()));
                    open("AccessDeniedControl", Host(new AccessDeniedControl()));
                    open("GlobalPoliciesNotAvailableControl", Host(new GlobalPoliciesNotAvailableControl()));
                });
                console.CheckNoMessages();

                // organizational units switched on (user mode policy): their list, a new one, each node again
                SwitchOrgUnitsOn(console);
                TreeNode orgUnits = console.Console.PluginTree.Nodes.Cast<TreeNode>().Single();
                console.Console.PluginTree.SelectedNode = orgUnits;
                Application.DoEvents();
                Control orgUnitsEditor = console.Console.EditorPanel.Controls[0];
                console.Drive<NewOrgUnitDialog>(() => Click(orgUnitsEditor, "toolStripButtonCreateOrgUnit"), dialog =>
                {
                    check(dialog, "NewOrgUnitDialog");
                    Field<TextBox>(dialog, "textBoxOrgUnitName").Text = "Laboratory B";
                    Click(dialog, "buttonOK");
                });
                CheckNodes(console, console.Console.PluginTree.Nodes, check);

                // an org unit dismounted is offered to be mounted again (its conflicts listed where it has some)
                var editor = Mivotor.Chromeleon.Common.AdminConsole.AdminConsoleServices.GetService<UserManagementEditor>();
                editor.DismountOrgUnit(editor.FindOrgUnit("Laboratory B").Id);
                console.Drive<MountOrgUnitSelectionDialog>(() => Click(orgUnitsEditor, "toolStripButtonMountOrgUnit"), dialog =>
                {
                    check(dialog, "MountOrgUnitSelectionDialog");
                    dialog.Close();
                });
                console.Unguarded(() => open("MountOrgUnitConflictsDialog", new MountOrgUnitConflictsDialog { MountContext = editor.GetUnmoutedOrgUnits().First() }));
                console.CheckNoMessages();
            }
        }

        /// <summary>A control on a form of its own size, filling it.</summary>
        private static Form Host(Control control)
        {
            var form = new Form { ClientSize = control.Size };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        /// <summary>Ticks the org unit mode in the global policies' user mode policy and saves.</summary>
        internal static void SwitchOrgUnitsOn(UserModuleConsole console)
        {
            var policies = (EditPoliciesControl)console.Select("Global Policies");
            var items = Field<List<PolicyEditorItem>>(policies, "m_Items");
            int index = items.FindIndex(item => item.EditorInfo is UserModePolicyInfo);
            Field<RichListBox>(policies, "m_PolicyList").SelectedIndex = index;
            Application.DoEvents();
            Field<CheckBox>(items[index].EditControl, "checkBoxOrgUnitModeEnabled").Checked = true;
            Click(policies, "m_ButtonSave");
            console.CheckNoMessages();
        }

        /// <summary>Selects each node (below nodes expanded) and checks the console with its editor.</summary>
        private static void CheckNodes(UserModuleConsole console, TreeNodeCollection nodes, Action<Control, string> check)
        {
            foreach (TreeNode node in nodes.Cast<TreeNode>().ToList())
            {
                if (!(node.Tag is Mivotor.Chromeleon.Common.AdminConsole.IAdminConsolePlugin))
                    continue;
                console.Console.PluginTree.SelectedNode = node;
                console.WaitForAuditTrails();
                string path = "AdminConsole/" + node.FullPath;
                var policies = console.Console.EditorPanel.Controls.Cast<Control>().FirstOrDefault() as EditPoliciesControl;
                if (policies != null)
                {
                    // each policy's editor, as a click on it in the list shows it
                    var list = Field<RichListBox>(policies, "m_PolicyList");
                    var items = Field<List<PolicyEditorItem>>(policies, "m_Items");
                    for (int index = 0; index < items.Count; index++)
                    {
                        list.SelectedIndex = index;
                        Application.DoEvents();
                        check(console.Console, path + "/" + items[index].EditorInfo.Name);
                    }
                }
                else
                {
                    check(console.Console, path);
                }
                node.Expand();
                Application.DoEvents();
                CheckNodes(console, node.Nodes, check);
            }
        }
    }
}
