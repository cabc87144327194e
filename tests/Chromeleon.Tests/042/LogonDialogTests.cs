/*
 * Tests the logon dialog against a RecordingUserModule installed as the custom user management
 * module, so every logon reaches the recorder and is refused. Each test calls InstallClient before
 * it creates a dialog. The dialog's private fields and its logon click handler are reached by
 * reflection, so no form has to be shown.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.Logon;
using Xunit;

namespace Chromeleon.Tests.UserManagerUserInterface
{
    public class LogonDialogTests
    {
        /// <summary>
        /// Reads a non-public instance field by name. A wrong name makes GetField return null and
        /// the call throw, and a wrong T fails at the cast.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Invokes the private click handler directly, with the dialog as sender and empty event
        /// args, as a button press would.
        /// </summary>
        private static void ClickLogon(LogonDialog dialog)
        {
            typeof(LogonDialog).GetMethod("buttonLogon_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(dialog, new object[] { dialog, EventArgs.Empty });
        }

        /// <summary>
        /// The client is installed before unit-test user mode and the default org unit are set, and
        /// it is returned so that a test can read what it recorded.
        /// </summary>
        private static RecordingUserModule InstallClient()
        {
            var client = new RecordingUserModule();
            LogonData.InstallCustomUserManagementModule(client);
            // User mode is switched on with new default user database policies.
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            // No default org unit from discovery: the recording client has no org units to offer.
            LogonData.InitComputerDefaultOrgUnit(null);
            return client;
        }

        [Fact]
        public void Logon_HandsTrimmedNameAndPasswordToTheClient_AndClearsThePasswordWhenRefused()
        {
            var client = InstallClient();
            // NoLogonRole is set in the object initializer, so it is in place before any field is
            // touched.
            using (var dialog = new LogonDialog { LogonOptions = LogonOptions.NoLogonRole })
            {
                // The spaces around the name must be trimmed before the logon is sent.
                Field<TextBox>(dialog, "textBoxUserName").Text = "  jdoe ";
                Field<TextBox>(dialog, "textBoxPassword").Text = "secret";

                ClickLogon(dialog);

                // Single shows that one click sent exactly one logon.
                var command = Assert.Single(client.LogonCommands);
                Assert.Equal("jdoe", command.UserName);
                Assert.Equal("secret", command.Password);
                // After the refusal the password box is emptied, while the name stays.
                Assert.Equal(string.Empty, Field<TextBox>(dialog, "textBoxPassword").Text);
                // A refused logon neither closes the dialog with OK nor marks anyone as logged on.
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                Assert.False(LogonData.IsLoggedOn);
                // Service logon recovery is offered only when the options allow it.
                Assert.False(Field<Button>(dialog, "buttonPasswordRecovery").Visible);
            }
        }

        [Fact]
        public void NoLogonRole_HidesTheRoleSelection()
        {
            // Only the installation matters here. The recorder itself is not read.
            InstallClient();
            using (var dialog = new LogonDialog())
            {
                // Set after construction this time, so setting the option later must still hide
                // the role list.
                dialog.LogonOptions = LogonOptions.NoLogonRole;
                Assert.False(Field<ComboBox>(dialog, "comboBoxRoles").Visible);
                Assert.Null(dialog.SelectedRole);
            }
        }
    }
}
