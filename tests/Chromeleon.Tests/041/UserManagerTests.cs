/*
 * Drives the user management plug-in through a fresh UserModuleConsole per test, disposed by its
 * using block, so each test starts from its own module and folder. Controls are reached by their
 * private field names through Field, and pressed through Click. A modal dialog is worked by Drive:
 * the action is registered first, and the console's guard hands the dialog to it from inside the
 * dialog's own message loop. Results are read through Access, a new CmUserAccess over the module,
 * so they show what was stored rather than what an editor holds. CheckNoMessages fails on any
 * window nobody drove and on any logged error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.Global;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.AdminConsole.UserManager.OrgUnits;
using Mivotor.AdminConsole.UserManager.Policies.Global.Security;
using Mivotor.AdminConsole.UserManager.Roles;
using Mivotor.AdminConsole.UserManager.Users;
using LidorSystems.IntegralUI.Lists;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;
using Xunit;
using static Chromeleon.Tests.AdminConsoleUserManager.UserModuleConsole;

namespace Chromeleon.Tests.AdminConsoleUserManager
{
    /// <summary>
    /// The user management plug-in (041) in the admin console (102), driven as an administrator works it: user mode
    /// switched on in the global policies, then a role and a user added in the user database's editors and saved; what
    /// was saved is read back from the user module.
    /// </summary>
    public class UserManagerTests
    {
        [Fact]
        public void AdministratorSwitchesUserModeOn_AddsARoleAndAUser_TheUserModuleKeepsThem()
        {
            using (var console = new UserModuleConsole())
            {
                // Asserting user mode off first shows that EnableUserMode is what turns it on.
                Assert.False(console.Access.GetGlobalPolicies(OrgUnit.CommonOrgUnit.Id).UserModeEnabled);
                console.EnableUserMode();
                Assert.True(console.Access.GetGlobalPolicies(OrgUnit.CommonOrgUnit.Id).UserModeEnabled);
                // EnableUserMode checks the disable radio button in the password recovery dialog,
                // hence Disabled here.
                Assert.Equal(UserDatabasePolicies.PasswordRecoveryType.Disabled, console.Access.GetUserDatabasePolicies(OrgUnit.CommonOrgUnit.Id).PasswordRecoveryMode);

                // A role, made in the role list and given a privilege in its editor.
                var roles = Assert.IsType<RoleListControl>(console.Select("User Database", "Roles"));
                // The driver is registered before the click opens the dialog modally; clicking OK
                // inside the driver ends that modal call, so Drive can return.
                console.Drive<NewRoleDialog>(() => Click(roles, "toolStripButtonCreateRole"), dialog =>
                {
                    Field<TextBox>(dialog, "m_TextBoxName").Text = "Reviewer";
                    Field<TextBox>(dialog, "m_TextBoxDescription").Text = "Reviews the results";
                    Click(dialog, "m_ButtonOk");
                });
                var roleEditor = Assert.IsType<RoleEditControl>(console.Select("User Database", "Roles", "Reviewer"));
                var privileges = Field<PrivilegesTreeListView>(Field<RoleBasicsControl>(roleEditor, "m_BasicsControl"), "treeListViewPrivileges");
                // The privileges tree has categories whose child nodes are tagged with privilege
                // names; Single fails on no match or on several.
                TreeListViewNode privilege = privileges.Nodes.Cast<TreeListViewNode>().SelectMany(category => category.Nodes.Cast<TreeListViewNode>())
                    .Single(node => (string)node.Tag == "ModifyInstrumentMethod");
                privileges.ToggleCheckState(privilege);
                Click(roleEditor, "toolStripButtonSave");
                // A save that raised a message box or logged an error fails here rather than at
                // the reads below.
                console.CheckNoMessages();

                // Each Access read builds a new access over the module, so this is the stored
                // role.
                Role role = console.Access.AllRoles.Single(r => r.Name == "Reviewer");
                Assert.Equal("Reviews the results", role.Description);
                Assert.Equal(OrgUnit.CommonOrgUnit.Id, role.OrgUnit);
                // The whole array is compared, so an extra or a missing privilege fails.
                Assert.Equal(new[] { "ModifyInstrumentMethod" }, role.Privileges.ToArray());

                // A user, made with the new user wizard: name, password, then the role.
                var users = Assert.IsType<UserListControl>(console.Select("User Database", "Users"));
                console.Drive<NewUserDialog>(() => Click(users, "toolStripButtonCreateUser"), dialog =>
                {
                    var main = Field<UserMainDataControl>(dialog, "m_UserMainDataControl");
                    Field<TextBox>(main, "textBoxUserName").Text = "jdoe";
                    Field<TextBox>(main, "textBoxFullName").Text = "Jane Doe";
                    // With a free name, Next moves on to the password page, whose control is then
                    // read from the dialog.
                    Click(dialog, "buttonNext");
                    var password = Field<UserPasswordSettingsControl>(dialog, "m_PasswordControl");
                    Field<TextBox>(password, "textBoxPassword").Text = "Secret-41";
                    Field<TextBox>(password, "textBoxRepeatPassword").Text = "Secret-41";
                    Click(dialog, "buttonNext");
                    // These Next clicks pass the pages left at their defaults before the roles
                    // page.
                    Click(dialog, "buttonNext");
                    Click(dialog, "buttonNext");
                    var rolesPage = Field<UserRolesControl>(dialog, "m_UserRolesControl");
                    // The list items are role names; checking Reviewer assigns the role made
                    // above.
                    Field<ListView>(rolesPage, "listViewRoles").Items.Cast<ListViewItem>().Single(item => item.Text == "Reviewer").Checked = true;
                    Click(dialog, "buttonFinish");
                });

                // Looked up by user name; null would mean the wizard saved nothing.
                FullUserData user = console.Access.FindFullUserData("jdoe");
                Assert.NotNull(user);
                Assert.Equal("Jane Doe", user.FullName);
                // The password is checked by verifying it, not by reading it back.
                Assert.True(user.VerifyLogonPassword("Secret-41"));
                // A user's roles hold role ids, so the id read from the module above is expected.
                Assert.Equal(new[] { role.Id }, user.Roles.ToArray());

                // The console shows the user below the user list; the user's editor opens on it.
                Assert.IsType<UserEditControl>(console.Select("User Database", "Users", "jdoe (Jane Doe)"));
                // Catches errors logged while the user's editor opened.
                console.CheckNoMessages();
            }
        }

        [Fact]
        public void NamesInUse_AreRefused_AndNothingIsAdded()
        {
            using (var console = new UserModuleConsole())
            {
                console.EnableUserMode();
                // Counts are taken after EnableUserMode, so the final comparison measures only the
                // two refused dialogs.
                int roleCount = console.Access.AllRoles.Count();
                int userCount = console.Access.UserListAllOrgUnits.Count();
                // Taking a name from the module guarantees a name in use, whatever roles the fresh
                // module holds.
                string existingRole = console.Access.AllRoles.First().Name;

                // The role dialog keeps a name in use: it stays open and marks the name.
                var roles = Assert.IsType<RoleListControl>(console.Select("User Database", "Roles"));
                // Filled inside the driver and asserted after Drive returns.
                string roleError = null;
                console.Drive<NewRoleDialog>(() => Click(roles, "toolStripButtonCreateRole"), dialog =>
                {
                    Field<TextBox>(dialog, "m_TextBoxName").Text = existingRole;
                    Click(dialog, "m_ButtonOk");
                    // A failing assert here is caught by the guard, noted, and the dialog closed,
                    // so Drive's message check fails.
                    Assert.True(dialog.Visible);
                    roleError = Field<ErrorProvider>(dialog, "m_ErrorProvider").GetError(Field<TextBox>(dialog, "m_TextBoxName"));
                    // Closed by hand, because the guard skips a window it has already handed to a
                    // driver.
                    dialog.Close();
                });
                Assert.False(string.IsNullOrEmpty(roleError));

                // The user wizard does not leave its first page with the administrator's name.
                var users = Assert.IsType<UserListControl>(console.Select("User Database", "Users"));
                string userError = null;
                console.Drive<NewUserDialog>(() => Click(users, "toolStripButtonCreateUser"), dialog =>
                {
                    var main = Field<UserMainDataControl>(dialog, "m_UserMainDataControl");
                    // The name the console logged on with, so it is certainly in use.
                    Field<TextBox>(main, "textBoxUserName").Text = "CMADMIN";
                    Click(dialog, "buttonNext");
                    // The wizard still showing its first page means Next was refused.
                    Assert.Same(main, Field<Control>(dialog, "m_CurrentControl"));
                    userError = Field<ErrorProvider>(main, "errorProviderUserName").GetError(Field<TextBox>(main, "textBoxUserName"));
                    dialog.Close();
                });
                Assert.False(string.IsNullOrEmpty(userError));

                // Neither refused dialog may have added anything to the module.
                Assert.Equal(roleCount, console.Access.AllRoles.Count());
                Assert.Equal(userCount, console.Access.UserListAllOrgUnits.Count());
            }
        }

        /// <summary>The privileged actions policy's grid heads its columns with their names in words, its flags as check boxes.</summary>
        [Fact]
        public void ThePrivilegedActionsPolicyGrid_HeadsItsColumnsInWords()
        {
            using (var console = new UserModuleConsole())
            {
                var editor = Assert.IsType<EditGlobalPoliciesControl>(console.Select("Global Policies"));
                var items = Field<List<PolicyEditorItem>>(editor, "m_Items");
                // Setting the selected index shows that policy's edit control; DoEvents lets it be
                // built before the grid is read.
                Field<RichListBox>(editor, "m_PolicyList").SelectedIndex = items.FindIndex(item => item.EditorInfo.GetType().Name == "PrivilegedActionsPolicyInfo");
                Application.DoEvents();
                // Single requires exactly one item to carry a PrivilegedActionsPolicyControl.
                var grid = Field<Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl>(items.Single(item => item.EditControl != null && item.EditControl.GetType().Name == "PrivilegedActionsPolicyControl").EditControl, "m_GridActions");
                var columns = grid.TableDescriptor.ShownColumns;
                Assert.Equal(new[] { "Group", "Authorization Required", "Comment Required", "Default Comment" }, columns.Select(c => c.HeaderText).ToArray());
                // The second shown column, Authorization Required, holds check boxes.
                Assert.Equal("CheckBox", columns[1].Appearance.AnyRecordFieldCell.CellType);
            }
        }

        /// <summary>
        /// With user mode on, the report button of a role's editor writes the user database report (XML, HTML and the HTML's background image)
        /// where the administrator saves it.
        /// </summary>
        [Fact]
        public void TheUserDatabaseReport_IsWrittenWhereTheAdministratorSavesIt()
        {
            // A unique folder keeps runs apart; the finally deletes it even when an assert fails.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "udb-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                using (var console = new UserModuleConsole())
                {
                    console.EnableUserMode();
                    var role = Assert.IsType<RoleEditControl>(console.Select("User Database", "Roles", "Full Access"));
                    // With the guard stopped, the save dialog is not closed as unexpected; the
                    // timer below answers it instead.
                    console.Unguarded(() =>
                    {
                        // The save dialog (a file dialog's window) is answered with the report's path.
                        Timer answer = new Timer { Interval = 200 };
                        // Ticks arrive inside the save dialog's modal loop, since the report click
                        // blocks until that dialog closes.
                        answer.Tick += (sender, e) =>
                        {
                            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm");
                            // Returning with the timer still running polls again until the
                            // dialog's window shows.
                            if (form == null)
                                return;
                            // Stopped first so that no later tick answers a second time while the
                            // save button's click runs.
                            answer.Stop();
                            // The window's owner field gives back the FileDialog, whose file name
                            // box and save button are worked as a user does.
                            var dialog = Field<FileDialog>(form, "owner");
                            Field<ComboBox>(dialog, "fileNameComboBox").Text = System.IO.Path.Combine(folder, "Users.xml");
                            Field<Button>(dialog, "openSaveButton").PerformClick();
                        };
                        answer.Start();
                        Click(role, "toolStripButtonReport");
                        // Disposed once the report click has returned.
                        answer.Dispose();
                    });
                    // The one error: the written page is not opened, as no program opens files here.
                    var error = Assert.ThrowsAny<Exception>(() => console.CheckNoMessages());
                    Assert.Contains("Users.html could not be opened", error.Message);
                }
                // Read after the console is disposed: the HTML names the role, and the XML the
                // administrator's logon name.
                Assert.Contains("Full Access", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "Users.html")));
                Assert.Contains("cmadmin", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "Users.xml")));
                // The image may sit in a subfolder, hence the search of all directories.
                Assert.NotEmpty(System.IO.Directory.GetFiles(folder, "Background.jpg", System.IO.SearchOption.AllDirectories));
            }
            finally
            {
                // Recursive, so the report files go with the folder.
                System.IO.Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// An org unit's name cleared cannot be saved: answering Yes to saving it reports the leaving cancelled (the
        /// edit kept), not the changes saved.
        /// </summary>
        [Fact]
        public void AnOrgUnitNameThatCannotBeSaved_IsNotReportedAsSaved()
        {
            using (var console = new UserModuleConsole())
            {
                console.EnableUserMode();
                UserManagerLayouts.SwitchOrgUnitsOn(console);
                // The tree is expected to have a single root here, the org units node; Single
                // fails otherwise.
                TreeNode orgUnits = console.Console.PluginTree.Nodes.Cast<TreeNode>().Single();
                console.Console.PluginTree.SelectedNode = orgUnits;
                Application.DoEvents();
                // The editor panel's one control is the org units editor, which carries the create
                // button.
                Control orgUnitsEditor = console.Console.EditorPanel.Controls[0];
                console.Drive<NewOrgUnitDialog>(() => Click(orgUnitsEditor, "toolStripButtonCreateOrgUnit"), dialog =>
                {
                    Field<TextBox>(dialog, "textBoxOrgUnitName").Text = "Laboratory B";
                    Click(dialog, "buttonOK");
                });
                var unit = Assert.IsType<SubOrgUnitControl>(console.Select(orgUnits.Text, "Laboratory B"));
                // An empty name is what makes the unit impossible to save.
                Field<TextBox>(unit, "textBoxOrgUnitName").Text = string.Empty;

                // Yes to the question whether to save, then OK to the message that the unit cannot be saved.
                Func<string, Action<Form>> answer = text => form => Buttons(form).First(button => button.Text.Replace("&", "") == text).PerformClick();
                AskUserResult result = AskUserResult.NoChanges;
                // Both drivers are for Form, and the guard takes the first registered match: the
                // outer one, registered first, answers Yes to the question, then the inner one
                // answers OK to the message that follows.
                console.Drive(() => console.Drive(() => result = unit.AskUserAndSaveChanges(), answer("OK")), answer("Yes"));
                // Canceled means the edit stays, and the module keeps the old name (checked next).
                Assert.Equal(AskUserResult.Canceled, result);
                Assert.Equal("Laboratory B", console.Access.AllOrgUnits.Single(o => !o.IsCommonOrgUnit).Name);
            }
        }

        /// <summary>
        /// The console saves an org unit's node whose name was cleared: the unit cannot be saved (OK to the message
        /// saying so), and the node reports its changes not saved.
        /// </summary>
        [Fact]
        public void AnOrgUnitNodeThatCannotBeSaved_DoesNotReportItsChangesSaved()
        {
            using (var console = new UserModuleConsole())
            {
                console.EnableUserMode();
                UserManagerLayouts.SwitchOrgUnitsOn(console);
                TreeNode orgUnits = console.Console.PluginTree.Nodes.Cast<TreeNode>().Single();
                console.Console.PluginTree.SelectedNode = orgUnits;
                Application.DoEvents();
                Control orgUnitsEditor = console.Console.EditorPanel.Controls[0];
                console.Drive<NewOrgUnitDialog>(() => Click(orgUnitsEditor, "toolStripButtonCreateOrgUnit"), dialog =>
                {
                    Field<TextBox>(dialog, "textBoxOrgUnitName").Text = "Laboratory B";
                    Click(dialog, "buttonOK");
                });
                var unit = Assert.IsType<SubOrgUnitControl>(console.Select(orgUnits.Text, "Laboratory B"));
                // The tree node's Tag holds the view object the console saves through.
                var node = Assert.IsAssignableFrom<ViewObjectNode>(console.Node(orgUnits.Text, "Laboratory B").Tag);
                Field<TextBox>(unit, "textBoxOrgUnitName").Text = string.Empty;
                // Marked modified so that SaveModifications treats the node as having changes.
                node.Modified = true;

                // Starting at Saved makes the NotEqual below fail if the call never assigned a
                // result.
                var result = Mivotor.Chromeleon.Common.AdminConsole.SaveModificationsResult.Saved;
                // Drive<Form> matches any window, so the message that the unit cannot be saved is
                // answered OK.
                console.Drive<Form>(() => result = node.SaveModifications(), form => Buttons(form).First(button => button.Text.Replace("&", "") == "OK").PerformClick());
                Assert.NotEqual(Mivotor.Chromeleon.Common.AdminConsole.SaveModificationsResult.Saved, result);
                Assert.Equal("Laboratory B", console.Access.AllOrgUnits.Single(o => !o.IsCommonOrgUnit).Name);
            }
        }

        private static IEnumerable<Button> Buttons(Control parent)
        {
            // Depth first: each child that is a Button comes before the buttons inside it; callers
            // compare texts with the mnemonic ampersand removed.
            return parent.Controls.Cast<Control>().SelectMany(child => (child is Button ? new[] { (Button)child } : new Button[0]).Concat(Buttons(child)));
        }
    }
}
