/*
 * Tests the eWorkflow editor's state button and the procedure list box. The first test uses
 * reflection to replace the admin console services with a user access over the vault's user
 * module, shows a new editor and clicks the next-state button until it is disabled, recording each
 * state. The services are shut down before and after, in a finally block. The list box tests need
 * no vault.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureConsole.Controls;
using Mivotor.Common.Controls;
using Xunit;

namespace Mivotor.Chromeleon.VisualComponents.Procedures.Tests
{
    /// <summary>
    /// The state flow of the eWorkflow editor's General page, in the editor of a new eWorkflow as the navigator's create
    /// command opens it (its General page reads the user's tags through the user service's access: here on the user
    /// module in this process).
    /// </summary>
    public class ProcedureStateFlowTests
    {
        [Fact]
        public void NextStateMovesANewEWorkflowThroughTheLifecycleStagesAndStopsAtRetired()
        {
            using (var vault = new DataVault())
            using (vault.OpenCache())
            {
                AdminConsoleServices.ShutDown();
                // The private static field is replaced by a dictionary holding only CmUserAccess,
                // built over the vault's private user module.
                typeof(AdminConsoleServices).GetField("m_InstalledServices", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null,
                    new Dictionary<Type, IAdminConsoleService> { { typeof(CmUserAccess), new CmUserAccess((ICmUserModule)Field(vault, "m_Users")) } });
                try
                {
                    using (var editor = new ProcedureEditor())
                    {
                        editor.Show();
                        // DoEvents processes the pending window messages from Show before the
                        // private controls are read.
                        Application.DoEvents();
                        object general = Field(editor, "m_ProcedureGeneralCtrl");
                        var next = (Button)Field(general, "m_NextState");
                        var states = new List<ProcedureState>();
                        // The limit of 10 ends the loop if the button never disables; three clicks
                        // are expected.
                        while (next.Enabled && states.Count < 10)
                        {
                            next.PerformClick();
                            states.Add(editor.Procedure.State);
                        }
                        Assert.Equal(new[] { ProcedureState.ReadyForUse, ProcedureState.ApprovedForUse, ProcedureState.Retired }, states.ToArray());
                    }
                }
                finally
                {
                    // Shutting down in finally keeps the replaced services from reaching other
                    // tests, even when an assertion fails.
                    AdminConsoleServices.ShutDown();
                }
            }
        }

        [Fact]
        public void SelectProcedureBeforeTheListIsFilledSelectsNothing()
        {
            using (var listBox = new ProcedureRichListBox())
            {
                // The list is empty, so the URI matches no item and nothing is selected.
                listBox.SelectProcedure(new Uri("chrom://localhost/Vault/Assay"), null);
                Assert.Null(listBox.SelectedProcedureItem);
            }
        }

        [Fact]
        public void RemoveSelectedItemOfTheOnlyEWorkflowLeavesAnEmptyListWithNoSelection()
        {
            using (var listBox = new ProcedureRichListBox())
            {
                var item = new ProcedureRichListBoxItem(new DiscoveryProcedureInfo { ProcedureUri = new Uri("chrom://localhost/Vault/Assay"), State = "", Type = "" },
                    FilterBarViewOption.All, ProcedureListControl.EWorkflowGroupingOption.ByDataVault, true, null);
                listBox.Items.Add(item);
                listBox.SelectedItem = item;
                // With the only item removed, both the items and the selection are empty.
                listBox.RemoveSelectedItem();
                Assert.Empty(listBox.Items);
                Assert.Null(listBox.SelectedProcedureItem);
            }
        }

        private static object Field(object owner, string name)
        {
            // GetField searches only the runtime type's own private instance fields; an unknown
            // name gives null, and GetValue then throws.
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
