using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.VisualComponents.Procedures;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>034's forms and controls that read their layout through ApplyResources.</summary>
        private static readonly string[] Procedures034 =
        {
            "ProcedureListControl", "ProcedureConsoleView", "ProcedureStatusControl", "AssociatedFilesControl", "SaveProcedureDialog", "ShortcutDialog",
            "ProcedureWizard", "DescriptionPage", "MethodConfiguration", "SequenceConfiguration", "SampleConfiguration", "SequenceCreationInfo",
            "ProcedureEditor", "ProcedureGeneralCtrl", "SequenceGeneralCtrl", "SequenceLayoutCtrl",
        };

        [Fact]
        public void EveryVisibleControlOf034HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            {
                // the navigator list and the detail pane as the console's eWorkflow category makes them (the list's tag filter
                // reads the user's tags through the user service's access: here on the user module in this process)
                AdminConsoleServices.ShutDown();
                typeof(AdminConsoleServices).GetField("m_InstalledServices", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null,
                    new Dictionary<Type, IAdminConsoleService> { { typeof(CmUserAccess), new CmUserAccess((ICmUserModule)Field(vault, "m_Users")) } });
                Open("ProcedureListControl", Host(new ProcedureListControl()));
                // the editor of a new eWorkflow, as the navigator's create command opens it (its general page reads the tags the same way)
                Open("ProcedureEditor", new ProcedureEditor());
                AdminConsoleServices.ShutDown();
                Open("ProcedureConsoleView", Host(new ProcedureConsoleView()));
                Open("SaveProcedureDialog", new SaveProcedureDialog());
                Open("ShortcutDialog", new ShortcutDialog());
                Open("SequenceCreationInfo", (Form)Activator.CreateInstance(typeof(ProcedureWizard).Assembly.GetType("Mivotor.Chromeleon.VisualComponents.Procedures.SequenceCreationInfo"),
                    false, new ICreationInfoItem[0]));
                // the launch wizard of an eWorkflow (its description shown at launch, a sample of two injections, up to ten samples)
                // on an instrument of one sampler, as the instrument view's eWorkflows start it (its instrument page shows only
                // without an instrument, which no caller does)
                using (new CacheTransactionScope())
                {
                    var procedure = new Procedure("Assay") { Description = "Assay of the day's samples", ShowDescriptionAtLaunch = true };
                    procedure.SequenceDefinition.Layout.MaxBrackets = 2;
                    procedure.SequenceDefinition.Layout.MaxSamplesPerBracket = 5;
                    new ProcedureSample("Unknown", procedure.SequenceDefinition.Layout).NumberOfInjections.Value = 2;
                    var wizard = new ProcedureWizard(procedure, Instrument039("LC034", "<Device Name=\"Sampler\"><Command Name=\"Inject\"/></Device>"));
                    ModalWizard(wizard, () => wizard.ShowDialog(), "ProcedureWizard");
                }
            }

            string[] unseen = Procedures034.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }
    }
}
