using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.DataViews;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Mivotor.Chromeleon.Shell.Tests
{
    /// <summary>
    /// The main window of Chromeleon.exe (005) behind its licence check (under xvfb): the administrator logged on through
    /// the user module in the process and the tests' vault (018's DataVault), then the services InstanceController
    /// registers after logon and the window ShellForm.CreateMainWindow makes, as InstanceController.OnStartup does.
    /// The licence client grants nothing (as here), so the console runs without instrument operation.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly DataVault m_Vault;
        private readonly ItemCache m_Cache;
        private readonly Uri m_SequenceUrl;
        private ShellForm m_Window;

        public MainWindowTests()
        {
            ShellServices.OpenProgramScope();
            m_Vault = new DataVault();
            m_Cache = m_Vault.OpenCache();
            using (var scope = new CacheTransactionScope())
            {
                var vault = ItemCache.GetItem<IDataSource>(m_Vault.Url);
                var folder = new SubFolder("Samples", vault);
                var sequence = new Sequence("Run 1", folder);
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                new Sequence("Run 2", vault);
                scope.Complete();
                m_SequenceUrl = sequence.Url;
            }

            ShellServices.Register(m_Vault);
        }

        public void Dispose()
        {
            FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
            if (m_Window != null)
            {
                m_Window.Close();
                m_Window.Dispose();
            }
            m_Cache.Dispose();
            m_Vault.Dispose();
        }

        /// <summary>Creates the main window as the program does without a command line, and shows it.</summary>
        private ShellForm Open()
        {
            m_Window = ShellForm.CreateMainWindow();
            m_Window.Show();
            Pump();
            return m_Window;
        }

        private static void Pump()
        {
            // the navigators fill their trees when the application is idle
            var until = DateTime.Now.AddSeconds(2);
            while (DateTime.Now < until)
                Application.DoEvents();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        private static string[] Texts(TreeNodeAdvCollection nodes)
        {
            return nodes.Cast<TreeNodeAdv>().Select(node => node.Text).ToArray();
        }

        [Fact]
        public void TheMainWindowOpensWithItsConsoleOnTheDataCategory()
        {
            ShellForm window = Open();

            IConsoleEnvironment console = window.ConsoleEnvironment;
            Assert.NotNull(console);
            Assert.Equal(ConsoleCategory.Data, console.SelectedCategory);
            GroupBar categories = All(window).OfType<GroupBar>().Single();
            Assert.Equal(3, categories.GroupBarItems.Count);
            Assert.Contains(All(window), control => control is DataTreeView && control.Visible);
        }

        [Fact]
        public void TheDataTreeListsTheVaultsFoldersAndSequences()
        {
            ShellForm window = Open();

            TreeViewAdv tree = All(All(window).OfType<DataTreeView>().Single()).OfType<TreeViewAdv>().Single();
            string vaultName = ItemCache.GetItem<IDataSource>(m_Vault.Url).Name;
            TreeNodeAdv vault = tree.Nodes.Cast<TreeNodeAdv>().Single(node => node.Text == vaultName);
            vault.Expand();
            Pump();

            Assert.Equal(new[] { "Samples", "Run 2" }, Texts(vault.Nodes).Where(text => text == "Samples" || text == "Run 2").ToArray());
            TreeNodeAdv samples = vault.Nodes.Cast<TreeNodeAdv>().Single(node => node.Text == "Samples");
            samples.Expand();
            Pump();
            Assert.Equal(new[] { "Run 1" }, Texts(samples.Nodes));
        }

        [Fact]
        public void ASequenceSelectedInTheConsoleOpensInTheSequenceEditorPane()
        {
            ShellForm window = Open();

            window.ConsoleEnvironment.NavigateToItem(m_SequenceUrl);
            Pump();

            Assert.Equal(m_SequenceUrl, window.ConsoleEnvironment.SelectedDataItem.Url);
            SequenceEditorViewControl editor = All(window).OfType<SequenceEditorViewControl>().Single(control => control.Visible);
            Assert.NotNull(editor.Sequence);
            Assert.Equal(m_SequenceUrl, editor.Sequence.Url);
            Assert.Equal(new[] { "Blank", "Standard" }, editor.GroupingGrid.Table.Records.Select(record => ((IInjection)record.GetData()).Name));
            // the names are read in the column drawn right after the plot's (the first field column), wide enough for them
            GridTableControl table = editor.GroupingGrid.TableControl;
            int row = editor.GroupingGrid.Table.Records[1].GetRowIndex(), name = editor.GroupingGrid.TableDescriptor.NameToColIndex("Name");
            Assert.Equal(2, name);
            Rectangle cell = table.RangeInfoToRectangle(GridRangeInfo.Cell(row, name));
            Assert.Equal(table.RangeInfoToRectangle(GridRangeInfo.Cell(row, name - 1)).Right, cell.Left);
            Assert.True(table.GridRectangle.Contains(cell) && cell.Width > TextRenderer.MeasureText("Standard", table.Font).Width);
            Assert.Equal("Standard", table.GetViewStyleInfo(row, name).Text);
        }

        [Fact]
        public void TheConsolesCommandLineOfASequenceWithStudioOpensTheStudioOnIt()
        {
            ShellForm window = Open();
            var console = (MainConsole)window.ConsoleEnvironment;

            Assert.True(console.ProcessArguments(new[] { m_SequenceUrl.ToString(), "/studio" }));
            Pump();

            Assert.Equal(m_SequenceUrl, console.SelectedDataItem.Url);
            ISequence sequence = ItemCache.GetItem<ISequence>(m_SequenceUrl);
            Assert.NotNull(FrameManager.FindFrameOfItem(sequence));
            Assert.Single(FrameManager.OpenFrames);
        }
    }
}
