/*
 * Drives the custom variables dialog as a user would. The User helper queues steps keyed by form
 * type, and a Windows Forms timer polls the visible forms while ShowDialog runs its modal loop.
 * Each step is posted to its form with BeginInvoke. Private controls of the dialogs are reached by
 * their field names through Field. Some tests make the vault require an authorisation comment for
 * changes to custom variables, add a variable through the wizard and read the result through a
 * fresh item cache; others check a name collision in the helper and the Add and Delete buttons for
 * a user without the modify privilege.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Chromeleon.Tests.CustomVariableManager
{
    /// <summary>
    /// The custom variable manager (017) on a data vault of the tests (018's DataVault), shown and clicked through as a
    /// user does (under xvfb): a variable made in the wizard and saved with an authorisation comment is read by another
    /// client of the vault.
    /// </summary>
    public class CustomVariableManagerTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>
        /// Walks from the runtime type up through its base types, because GetField with NonPublic
        /// does not return private fields declared on a base class. The first match wins, a name
        /// found nowhere throws MissingFieldException, and the cast to T throws if the field holds
        /// another type.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// Runs <paramref name="steps"/> one after the other while the program's dialogs are shown modally: each step waits
        /// until the form of its type is open, then acts on it (from the message loop, as a click does). A message box or a
        /// form no step expects ends the run with its text.
        /// </summary>
        private sealed class User : IDisposable
        {
            /// <summary>
            /// Steps run strictly in order: only the head of the queue is matched against the open
            /// forms, and a step is removed when it is dispatched, not when it has finished.
            /// </summary>
            private readonly Queue<KeyValuePair<Type, Action<Form>>> m_Steps = new Queue<KeyValuePair<Type, Action<Form>>>();
            private readonly Timer m_Timer = new Timer { Interval = 100 };
            /// <summary>
            /// Set when the User is constructed, not when Start is called; after 60 seconds the
            /// next tick records a time-out and closes every visible form.
            /// </summary>
            private readonly DateTime m_Deadline = DateTime.Now.AddSeconds(60);
            /// <summary>
            /// Every form type named by any step, whether or not its step has run; a visible form
            /// of any other type ends the run as unexpected.
            /// </summary>
            private readonly HashSet<Type> m_Known = new HashSet<Type>();

            public User()
            {
                m_Timer.Tick += OnTick;
            }

            public List<string> Unexpected { get; } = new List<string>();

            public int StepsLeft => m_Steps.Count;

            /// <summary>
            /// Returns this so that steps can be chained. The cast to TForm holds because a step is
            /// only run on a form whose exact type equals its key, so a subclass of TForm does not
            /// match.
            /// </summary>
            public User Then<TForm>(Action<TForm> action) where TForm : Form
            {
                m_Known.Add(typeof(TForm));
                m_Steps.Enqueue(new KeyValuePair<Type, Action<Form>>(typeof(TForm), form => action((TForm)form)));
                return this;
            }

            public void Start()
            {
                m_Timer.Start();
            }

            private void OnTick(object sender, EventArgs e)
            {
                // Only visible forms count, so a form that has been created but not shown neither
                // matches a step nor counts as a stray.
                List<Form> open = Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList();
                Form stray = open.FirstOrDefault(form => !m_Known.Contains(form.GetType()));
                // A stray is checked before the deadline. In either case every open form is
                // closed, which lets ShowDialog return so the test can assert on Unexpected.
                if (stray != null || DateTime.Now > m_Deadline)
                {
                    // For a stray, its type and the texts of its top-level controls are recorded;
                    // for a time-out, the number of steps left and the types of the forms still
                    // open.
                    Unexpected.Add(stray == null ? "timed out with " + m_Steps.Count + " steps left, open: " + string.Join(", ", open.Select(f => f.GetType().Name)) : stray.GetType().Name + ": " + string.Join(" ", stray.Controls.Cast<Control>().Select(c => c.Text)));
                    m_Timer.Stop();
                    foreach (Form form in open)
                        form.Close();
                    return;
                }
                // With every step dispatched the timer stops and no more forms are watched.
                if (m_Steps.Count == 0)
                {
                    m_Timer.Stop();
                    return;
                }
                // When several forms of the expected type are open, the last one in
                // Application.OpenForms is acted on.
                Form target = open.LastOrDefault(form => form.GetType() == m_Steps.Peek().Key);
                // The expected form is not open yet, so the step waits for a later tick.
                if (target == null)
                    return;
                Action<Form> step = m_Steps.Dequeue().Value;
                // BeginInvoke runs the step later from the form's message loop, as a click
                // arrives, rather than inside the Tick handler.
                target.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        step(target);
                    }
                    catch (Exception ex)
                    {
                        // An exception from a step, including a failed assertion, is recorded
                        // instead of escaping into the message loop; ShowManager then fails on
                        // Unexpected.
                        Unexpected.Add(ex.ToString());
                    }
                }));
            }

            public void Dispose()
            {
                m_Timer.Dispose();
            }
        }

        /// <summary>
        /// Privileged actions enabled on the vault and a comment required for changing its custom variables, as the
        /// administrator sets them (the vault's settings, the global policies of the user database).
        /// </summary>
        private void RequireACommentForCustomVariables()
        {
            var users = (ICmUserModule)typeof(DataVault).GetField("m_Users", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Vault);
            // The global policy of the common organisational unit makes ModifyCustomVariables a
            // privileged action; the two boolean arguments are passed as they stand.
            users.SetGlobalPolicies(new SetGlobalPoliciesCommand
            {
                OrgUnitId = OrgUnit.CommonOrgUnit.Id,
                ChangePrivilegedActions = new[] { new PrivilegedAction(PrivilegedActions.DataVault.ModifyCustomVariables, false, true) },
            });
            // The changed policy is refreshed into the logon data before the vault's settings are
            // changed.
            LogonData.RefreshPrivilegedActions();
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                ((Chromeleon7DataVaultSettings)vault.ConfiguredSettings).PrivilegedActionsEnabled = true;
                scope.Complete();
            }
        }

        /// <summary>The user's steps from the manager's Add button to the new text variable "Lot" in the grid.</summary>
        private static User AddLot(User user)
        {
            // Three steps in order: Add on the manager, the wizard filled in and finished, then OK
            // on the manager. Callers chain any further step, such as the authorisation dialog,
            // after these.
            return user.Then<CustomVariablesDialog>(dialog => Field<Button>(dialog, "m_ButtonAdd").PerformClick())
                .Then<CustomVariablesWizard>(wizard =>
                {
                    Field<RadioButton>(wizard, "m_RadioButtonNewCustomVariable").PerformClick();
                    // Next moves the wizard on from the choice of a new variable to the page whose
                    // controls are filled in below.
                    Field<WizardControl>(wizard, "m_WizardControl").NextButton.PerformClick();
                    var variable = Field<CustomVariableControl>(wizard, "m_CustomVariableControl");
                    Field<TextBox>(variable, "m_VariableName").Text = "Lot";
                    Field<TextBox>(variable, "m_TextBoxDescription").Text = "Lot number";
                    // The default text box sits inside the variable control's nested text control,
                    // so two Field lookups are chained.
                    Field<TextBox>(Field<Control>(variable, "m_TextControl"), "m_DefaultText").Text = "L-0";
                    Field<WizardControl>(wizard, "m_WizardControl").FinishButton.PerformClick();
                })
                .Then<CustomVariablesDialog>(dialog => Field<Button>(dialog, "m_ButtonOk").PerformClick());
        }

        /// <summary>Shows the manager of the vault's custom variables as the console does (modal) while the user acts.</summary>
        private DialogResult ShowManager(User user)
        {
            using (m_Vault.OpenCache())
            using (var dialog = new CustomVariablesDialog(ItemCache.GetItem<IDataSource>(m_Vault.Url), CustomFieldContext.Global))
            {
                // The timer starts before ShowDialog, whose modal loop is what lets its ticks run
                // while the dialog is open.
                user.Start();
                DialogResult result = dialog.ShowDialog();
                // Both checks run only after the dialog has closed: nothing unexpected appeared,
                // and every queued step was dispatched.
                Assert.Empty(user.Unexpected);
                Assert.Equal(0, user.StepsLeft);
                return result;
            }
        }

        private ICustomField[] VariablesReadByAnotherClient()
        {
            using (m_Vault.OpenCache())
            {
                // A new cache reads the committed vault, so only variables that were saved are
                // returned.
                return ItemCache.GetItem<IDataSource>(m_Vault.Url).GlobalCustomFields.Cast<ICustomField>().ToArray();
            }
        }

        [Fact]
        public void AVariableAddedInTheManagerAndSavedWithAComment_IsReadByAnotherClient()
        {
            RequireACommentForCustomVariables();
            using (var user = AddLot(new User()).Then<AuthorizationCommentDialog>(authorization =>
            {
                Field<Control>(Field<Control>(authorization, "m_CommentControl"), "m_ComboBoxComment").Text = "lot numbers are recorded";
                Field<Button>(authorization, "m_ButtonOK").PerformClick();
            }))
            {
                Assert.Equal(DialogResult.OK, ShowManager(user));
            }

            // Exactly one variable is stored.
            ICustomField lot = Assert.Single(VariablesReadByAnotherClient());
            Assert.Equal("Lot", lot.ShortName);
            // The stored long name carries the mapping name; UnmaskDescription gives back the
            // description typed into the wizard.
            Assert.Equal("Lot number", CustomVariableManagerHelper.UnmaskDescription(lot.LongName, lot.MappingName));
            // The variable is stored for injections.
            Assert.Equal(typeof(IInjection), lot.ValueItemType);
            Assert.Equal("L-0", ((ITypeString)lot.TypeDefinition).Default);
        }

        [Fact]
        public void ASaveWhoseAuthorisationIsCancelled_KeepsTheManagerOpen_AndCancellingItStoresNothing()
        {
            RequireACommentForCustomVariables();
            using (var user = AddLot(new User())
                .Then<AuthorizationCommentDialog>(authorization => Field<Button>(authorization, "m_ButtonCancel").PerformClick())
                .Then<CustomVariablesDialog>(dialog => Field<Button>(dialog, "m_ButtonCancel").PerformClick()))
            {
                // Cancelling the authorisation leaves the manager open, and its own Cancel step
                // then makes ShowDialog return Cancel.
                Assert.Equal(DialogResult.Cancel, ShowManager(user));
            }

            // Nothing reaches the vault when the authorisation and then the manager are both
            // cancelled.
            Assert.Empty(VariablesReadByAnotherClient());
        }

        [Fact]
        public void RenamingAVariableToTheNameOfAnotherWithANewDescription_IsRefused()
        {
            // Two text fields for injections with short names "Lot" and "Batch", whose long names
            // end in their mapping names "m1" and "m2".
            var lot = new CustomField("m1", "Lot", "Lot number_m1", new TypeString(255, ""), typeof(IInjection));
            var batch = new CustomField("m2", "Batch", "Batch number_m2", new TypeString(255, ""), typeof(IInjection));

            // Renaming batch to "Lot" collides with the short name of the other field in the same
            // collection.
            CustomVariableManagerHelper.Rename(batch, new CustomFieldCollection { lot, batch }, "Lot", "Batch of the lot");

            // The rename is refused: batch keeps its short name.
            Assert.Equal("Batch", batch.ShortName);
        }

        [Fact]
        public void AStateChange_DoesNotEnableAddAndDeleteForAUserWithoutTheModifyPrivilege()
        {
            // The role holds every privilege except ModifyDataVaultCustomVariables, and a user
            // holding only that role is logged on before the manager is shown.
            var users = (ICmUserModule)typeof(DataVault).GetField("m_Users", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Vault);
            var role = new Role("Read only", Privileges.AllPrivileges.Where(privilege => privilege != Privileges.ModifyDataVaultCustomVariables));
            users.ManageRoles(new ManageRolesCommand { Create = new[] { role } });
            var user = new UserData { Name = "anna", FullName = "Anna Lab" };
            user.SetLogonPassword("Secret123!");
            users.CreateUser(new CreateUserCommand { UserData = new FullUserData(user, null, new[] { role.Id }) });
            LogonData.DoLogoff();
            LogonData.DoLogon("anna", "Secret123!", null, false);

            using (var steps = new User().Then<CustomVariablesDialog>(dialog =>
            {
                try
                {
                    // The event is raised from inside the shown dialog, with the test as sender,
                    // so the buttons are checked right after the dialog has handled it.
                    CustomVariableManagerHelper.RaiseStateChangedEvent(this, true);
                    Assert.False(Field<Button>(dialog, "m_ButtonAdd").Enabled);
                    Assert.False(Field<Button>(dialog, "m_ButtonDelete").Enabled);
                }
                finally
                {
                    // Cancel is clicked in finally, so the dialog still closes and ShowDialog
                    // returns when an assertion fails; that failure is then recorded in
                    // Unexpected.
                    Field<Button>(dialog, "m_ButtonCancel").PerformClick();
                }
            }))
            {
                // The dialog result is not checked; ShowManager asserts that no step failed and
                // that every step ran.
                ShowManager(steps);
            }
        }
    }
}
