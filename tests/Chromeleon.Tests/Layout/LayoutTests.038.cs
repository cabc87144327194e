using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Dialogs;
using Mivotor.Chromeleon.Shell;
using Mivotor.Chromeleon.Shell.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>
        /// 038's views that lie over one another by design: the console view's browser panel and its split sequence editor
        /// both fill the view, which brings the one of its current view type to the front; the data browser brings its
        /// empty-list notice to the front over its empty grid. And one that mono lays out differently: the find box of the
        /// Studio's ribbon stands in a column of small items, which is as wide as their preferred widths, and under mono a
        /// tool strip text box prefers no width (not its set width).
        /// </summary>
        private void Allow038()
        {
            m_Faults.RemoveAll(fault => fault.Contains("SequenceEditorConsoleView/m_") && fault.Contains("m_PanelBrowser {") && fault.Contains("m_SequenceEditorSplitContainer {")
                || fault.Contains("/m_LabelGridText {") && fault.Contains(" overlaps m_GridDataObjects {")
                || fault.Contains("/m_RibbonContainerSequenceEditor/m_ToolStripFind// ") && fault.Contains(" lies outside "));
        }

        /// <summary>038's forms and controls that read their layout from their .resx.</summary>
        private static readonly string[] SequenceEditor038 =
        {
            "SequenceEditorConsoleView", "SequenceControlBar", "DataBrowser", "SequenceCustomVariablesControl",
            "SequenceEditorPresentationView", "SequenceEditorBaseView", "InjectionListNavigationView",
            "FillColumnRenumberDialog", "FillColumnFormattedDialog", "ColumnFillTemplateChooserControl",
            "SequenceVariableEditorDialog", "RackViewPropertiesForm",
        };

        [Fact]
        public void EveryVisibleControlOf038HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            Assembly editor = typeof(SequenceVariableEditorDialog).Assembly;
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ShellServices.OpenProgramScope();
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            {
                ShellServices.Register(vault);
                Uri url;
                using (var scope = new CacheTransactionScope())
                {
                    var created = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(vault.Url));
                    new Injection("Blank", created);
                    new ProcessingMethod("Caffeine", created);
                    scope.Complete();
                    url = created.Url;
                }
                var sequence = ItemCache.GetItem<ISequence>(url);

                // the console's data pane on the sequence, as the main window shows it once the navigator selects it
                using (ShellForm window = ShellForm.CreateMainWindow())
                {
                    window.StartPosition = FormStartPosition.Manual;
                    window.Show();
                    window.ConsoleEnvironment.NavigateToItem(url);
                    for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end;)
                        Application.DoEvents();
                    Check(window, "ShellForm (sequence)");
                    window.Close();
                }

                // the Studio's injection list
                var studio = FrameManager.OpenFrame(sequence);
                studio.Window.StartPosition = FormStartPosition.Manual;
                studio.ActivateFrame();
                Application.DoEvents();
                studio.SelectActiveCategory("SequenceEditor");
                Application.DoEvents();
                Check(studio.Window, "DataPresentationRibbonForm (injection list)");
                FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);

                // as the custom variables tab edits a sequence variable
                Open("SequenceVariableEditorDialog", new SequenceVariableEditorDialog(sequence, new CustomField("Operator", "Operator", "Operator", new TypeString(255, "")), null));
            }
            // the fill of the position column, without and with a rack layout, and of a column filled from a template
            var positions = new DiscreteValueCollection<double> { new DiscreteValue<double>(1, "RA1"), new DiscreteValue<double>(2, "RA2") };
            const string dialogs = "Mivotor.Chromeleon.SequenceEditorControl.Dialogs.";
            foreach (bool rack in new[] { false, true })
                Open("FillColumnRenumberDialog (rack " + rack + ")", (Form)Activator.CreateInstance(editor.GetType(dialogs + "FillColumnRenumberDialog"), any, null, new object[] { "Position", 0, rack, positions }, null));
            Open("FillColumnFormattedDialog", (Form)Activator.CreateInstance(editor.GetType(dialogs + "FillColumnFormattedDialog"), any, null, new object[] { "Comment", "Run A" }, null));
            // as a double click on the rack view opens it
            Open("RackViewPropertiesForm", (Form)Activator.CreateInstance(editor.GetType("Mivotor.Chromeleon.SequenceEditorControl.RackView.RackViewPropertiesForm"),
                any, null, new object[] { new Mivotor.Chromeleon.UserInterface.VisualComponents.RackView.InjectionRackViewConsoleIntegration() }, null));

            Allow038();
            string[] unseen = SequenceEditor038.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }
    }
}
