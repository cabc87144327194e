using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mivotor.AdminConsole;
using Mivotor.AdminConsole.UserManager;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.AdminConsole.UserManager.Policies.Global;
using Mivotor.AdminConsole.UserManager.Policies.Global.Security;
using Mivotor.Chromeleon.AdminServices.UserManagement;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.FileAccess;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Progress;
using Xunit;

namespace Chromeleon.Tests.AdminConsoleUserManager
{
    /// <summary>
    /// The admin console (102) with the plug-ins AdminConsolePlugins.xml lists, behind the licence check: the user
    /// service is the XML user module (008) in this process, its files in a folder of the test's own, the built-in
    /// administrator logged on as the admin console's application (as tests/018/DataVault.cs logs on); the console's
    /// access to the user service (which the program makes with the net.tcp transport that needs the licence
    /// certificate) is an access to that module.
    /// </summary>
    internal sealed class UserModuleConsole : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "041-" + Guid.NewGuid().ToString("N"));
        private readonly System.Windows.Forms.Timer m_Guard = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly List<KeyValuePair<Type, Action<Form>>> m_Drivers = new List<KeyValuePair<Type, Action<Form>>>();
        private readonly HashSet<Form> m_Handled = new HashSet<Form>();
        /// <summary>Windows open before the console (other tests' windows): not the guard's to close.</summary>
        private readonly HashSet<Form> m_Present = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        private readonly List<string> m_Unexpected = new List<string>();
        private bool m_InTick;
        private readonly log4net.Appender.MemoryAppender m_Errors = new log4net.Appender.MemoryAppender();
        private readonly log4net.Repository.Hierarchy.Hierarchy m_Log;
        private readonly bool m_LogWasConfigured;

        public UserModuleConsole()
        {
            try
            {
                typeof(CmUserFileAccess).GetField("m_RootFolder", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(m_Folder, "users"));
                Module = UnitTestInterface.CreateXmlModule();
                Module.StartUp();
                LogonData.InstallCustomUserManagementModule(Module);
                LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
                LogonData.ApplicationType = UserManagementApplicationType.AdminConsole;
                LogonData.DoLogon("cmadmin", "admin", null, false);

                // The console's services start anew, the user service's access being the module's.
                AdminConsoleServices.ShutDown();
                var services = new Dictionary<Type, IAdminConsoleService> { { typeof(CmUserAccess), new CmUserAccess(Module) } };
                typeof(AdminConsoleServices).GetField("m_InstalledServices", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, services);

                // The guard looks whenever the messages run dry (in a dialog's own loop too) and every tenth of a second.
                m_Guard.Tick += OnGuardTick;
                m_Guard.Start();
                Application.Idle += OnGuardTick;
                // Errors the code reports (ChromeleonExceptionHandler logs each one) are collected.
                m_Log = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
                m_Errors.Threshold = log4net.Core.Level.Error;
                m_Log.Root.AddAppender(m_Errors);
                m_LogWasConfigured = m_Log.Configured;
                m_Log.Configured = true;
                Console = new AdminConsoleForm { StartPosition = FormStartPosition.Manual };
                Console.LoadPlugins();
                Console.Show();
                Application.DoEvents();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>The user service in this process.</summary>
        public ICmUserModule Module { get; private set; }

        /// <summary>The admin console's window.</summary>
        public AdminConsoleForm Console { get; private set; }

        /// <summary>The user service read without the console (what the module keeps).</summary>
        public CmUserAccess Access
        {
            get { return new CmUserAccess(Module); }
        }

        /// <summary>The node of the tree at the path of node texts (nodes expanded on the way, as a user opens them).</summary>
        public TreeNode Node(params string[] path)
        {
            TreeNodeCollection nodes = Console.PluginTree.Nodes;
            TreeNode node = null;
            foreach (string text in path)
            {
                if (node != null)
                {
                    node.Expand();
                    Application.DoEvents();
                    nodes = node.Nodes;
                }
                node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
                Assert.True(node != null, "no node " + text + " among " + string.Join(", ", nodes.Cast<TreeNode>().Select(n => n.Text)));
            }
            return node;
        }

        /// <summary>Selects the node at the path (as a click on it does) and gives the editor the console shows.</summary>
        public Control Select(params string[] path)
        {
            TreeNode node = Node(path);
            Console.PluginTree.SelectedNode = node;
            WaitForAuditTrails();
            Assert.Same(node, Console.PluginTree.SelectedNode);
            Assert.Equal(1, Console.EditorPanel.Controls.Count);
            return Console.EditorPanel.Controls[0];
        }

        /// <summary>
        /// Runs the messages until the audit trails the console shows have read their records: an audit trail's editor
        /// reads them on a worker shortly after it is shown (behind its own modal progress window), so a next step
        /// taken before would meet that read (a dialog of its own shown inside the progress window's loop, an org unit
        /// dismounted under the read).
        /// </summary>
        public void WaitForAuditTrails()
        {
            Application.DoEvents();
            bool read = false;
            WaitFor(() => read = Controls(Console).OfType<AuditTrailControl>().All(control =>
                !Field<System.Windows.Forms.Timer>(control, "timerLoadData").Enabled
                && !(Field<ProgressNotifier>(control, "m_LoadingProgressNotifier")?.IsOperationRunning ?? false)));
            Assert.True(read, "an audit trail is still reading");
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Does <paramref name="open"/> (which shows a dialog modally, as a toolbar button does) while
        /// <paramref name="drive"/> works the dialog of type <typeparamref name="T"/> once it is shown; fails where no
        /// such dialog shows.
        /// </summary>
        public void Drive<T>(Action open, Action<T> drive) where T : Form
        {
            bool driven = false;
            m_Drivers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), form => { driven = true; drive((T)form); }));
            try
            {
                open();
                Application.DoEvents();
            }
            finally
            {
                m_Drivers.RemoveAll(driver => driver.Key == typeof(T));
            }
            Assert.True(driven, typeof(T).Name + " never showed");
            CheckNoMessages();
        }

        /// <summary>Runs <paramref name="action"/> (which shows and closes its windows itself) with the guard off.</summary>
        public void Unguarded(Action action)
        {
            m_Guard.Stop();
            Application.Idle -= OnGuardTick;
            try
            {
                action();
            }
            finally
            {
                Application.Idle += OnGuardTick;
                m_Guard.Start();
            }
        }

        /// <summary>Fails where a window the test did not expect showed (a message box, say): what it said.</summary>
        public void CheckNoMessages()
        {
            // The user module writes a user profile (the grids' layouts) encrypted with the licence certificate, which is
            // not here: it logs that and keeps the profile in memory. Other errors count.
            foreach (log4net.Core.LoggingEvent error in m_Errors.GetEvents().Where(e => !(e.RenderedMessage.StartsWith("SaveUserProfile ")
                && e.ExceptionObject != null && e.ExceptionObject.Message == "Certificate resource was not loaded.")))
                m_Unexpected.Add("error reported: " + error.RenderedMessage + (error.ExceptionObject == null ? "" : " " + error.ExceptionObject));
            m_Errors.Clear();
            if (m_Unexpected.Count > 0)
            {
                string text = string.Join("\n", m_Unexpected);
                m_Unexpected.Clear();
                Assert.True(false, "unexpected windows: " + text);
            }
        }

        /// <summary>The windows that showed unexpectedly, closed (their texts); cleared.</summary>
        public List<string> TakeMessages()
        {
            var messages = new List<string>(m_Unexpected);
            m_Unexpected.Clear();
            return messages;
        }

        /// <summary>
        /// Each tick: a window shown for a driver is handed to it (once), any other window (a message box, a dialog the
        /// test does not drive; not a progress window) is noted with its texts and closed, so that no modal window waits
        /// for a user.
        /// </summary>
        private void OnGuardTick(object sender, EventArgs e)
        {
            if (m_InTick)
                return;
            m_InTick = true;
            try
            {
                // Progress windows (the audit trail's query) close themselves.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f != Console && !m_Present.Contains(f) && f.GetType().Name != "ProgressDialog").ToList())
                {
                    if (m_Handled.Contains(form))
                        continue;
                    m_Handled.Add(form);
                    int index = m_Drivers.FindIndex(driver => driver.Key.IsInstanceOfType(form));
                    if (index >= 0)
                    {
                        Action<Form> drive = m_Drivers[index].Value;
                        m_Drivers.RemoveAt(index);
                        try
                        {
                            drive(form);
                        }
                        catch (Exception ex)
                        {
                            m_Unexpected.Add("driving " + form.GetType().Name + " failed: " + ex);
                            form.Close();
                        }
                    }
                    else
                    {
                        m_Unexpected.Add(form.GetType().Name + " \"" + form.Text + "\": " + string.Join(" | ", Texts(form)));
                        form.Close();
                    }
                }
                m_Handled.RemoveWhere(form => form.IsDisposed || !form.Visible);
            }
            finally
            {
                m_InTick = false;
            }
        }

        /// <summary>The texts a window shows (its controls' and, for a message box drawn by itself, its string fields).</summary>
        private static IEnumerable<string> Texts(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (!string.IsNullOrEmpty(child.Text))
                    yield return child.Text;
                foreach (string text in Texts(child))
                    yield return text;
            }
            if (control is Form)
            {
                foreach (FieldInfo field in control.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)))
                {
                    var text = (string)field.GetValue(control);
                    if (!string.IsNullOrEmpty(text))
                        yield return text;
                }
            }
        }

        /// <summary>
        /// Switches user mode on in the global policies' editor (confirmed with the administrator's password) and saves
        /// (password recovery disabled when asked); <paramref name="shown"/> sees each dialog before it is answered.
        /// </summary>
        public void EnableUserMode(Action<Form> shown = null)
        {
            var editor = Assert.IsType<EditGlobalPoliciesControl>(Select("Global Policies"));
            var items = Field<List<PolicyEditorItem>>(editor, "m_Items");
            int index = items.FindIndex(item => item.EditorInfo is UserModePolicyInfo);
            Assert.True(index >= 0, "no user mode policy among " + string.Join(", ", items.Select(item => item.EditorInfo.Name)));
            Field<RichListBox>(editor, "m_PolicyList").SelectedIndex = index;
            Application.DoEvents();
            var policy = Assert.IsType<UserModePolicyControl>(items[index].EditControl);

            Drive<ConfirmEnableUserModeDialog>(() => Field<CheckBox>(policy, "checkBoxUserModeEnabled").Checked = true, dialog =>
            {
                if (shown != null)
                    shown(dialog);
                Field<TextBox>(dialog, "textBoxUserName").Text = "cmadmin";
                Field<TextBox>(dialog, "textBoxPassword").Text = "admin";
                Click(dialog, "buttonAdvOk");
            });
            // Saved, the administrator is asked (once) whether users may recover their passwords.
            Drive<AskForPasswordRecoveryDialog>(() => Click(editor, "m_ButtonSave"), dialog =>
            {
                if (shown != null)
                    shown(dialog);
                var choice = Field<ChoosePasswordRecoveryModeControl>(dialog, "m_ChooseControl");
                Field<RadioButton>(choice, "radioButtonDisableRecoveryMode").Checked = true;
                Click(dialog, "buttonOK");
            });
        }

        /// <summary>Runs the messages until <paramref name="done"/> holds (at most a minute).</summary>
        public static void WaitFor(Func<bool> done)
        {
            for (DateTime end = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void Click(object owner, string button)
        {
            object control = Field<object>(owner, button);
            var item = control as ToolStripItem;
            if (item != null)
                item.PerformClick();
            else
                ((Button)control).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Closes the console and undoes what the console set up (the guard, the error log, the services, the logon, the
        /// module), all of it also where a step fails, so that no later test meets it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Closing asks the shown editor to deactivate (a question about unsaved changes is closed by the guard).
                if (Console != null)
                {
                    Console.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                Application.Idle -= OnGuardTick;
                m_Guard.Stop();
                m_Guard.Dispose();
                if (m_Log != null)
                {
                    m_Log.Root.RemoveAppender(m_Errors);
                    m_Log.Configured = m_LogWasConfigured;
                }
                try
                {
                    if (Console != null)
                        Console.Dispose();
                }
                finally
                {
                    AdminConsoleServices.ShutDown();
                    if (LogonData.IsLoggedOn)
                        LogonData.DoLogoff();
                    if (Module != null)
                        Module.ShutDown();
                    LogonData.ApplicationType = UserManagementApplicationType.GeneralClient;
                    if (Directory.Exists(m_Folder))
                        Directory.Delete(m_Folder, true);
                }
            }
        }
    }
}
