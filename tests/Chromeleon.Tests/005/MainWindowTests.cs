using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.DataViews;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.InstrumentViews;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Common.Utilities;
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
                // the window saves its category on closing: the next test's window opens on Data again
                m_Window.ConsoleEnvironment.SelectedCategory = ConsoleCategory.Data;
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

        /// <summary>The instruments of these names published in discovery on this host, as the console reaches them, each with the symbols of a pump.</summary>
        private static IInstrument[] Published(params string[] names)
        {
            Exception error = null;
            using (var done = new System.Threading.ManualResetEvent(false))
            {
                var services = names.Select(name => new ServiceInfo(name, "net.tcp://" + System.Net.Dns.GetHostName() + ":1325/" + name, null)).ToArray();
                DiscoveryAccess.Instance.PublishAsync(new ServiceConnectionInfo(ServiceType.Instrument, services), result =>
                {
                    result.CheckAsyncResult(() => { }, e => error = e);
                    done.Set();
                });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "publishing never completed");
            }
            Assert.Null(error);
            var access = new InstrumentAccess(DiscoveryAccess.Instance);
            var symbols = new System.Xml.XmlDocument();
            symbols.LoadXml("<Symbols><Device Name=\"Pump\"><Property Name=\"Flow\" Value=\"1.5\"/></Device></Symbols>");
            return names.Select(name =>
            {
                IInstrument instrument;
                Assert.True(access.TryFindInstrument(InstrumentUri.ApplicationUriFromNames(System.Net.Dns.GetHostName(), name), out instrument));
                ((InstrumentStandIn)instrument).SymbolTable = Mivotor.Chromeleon.Common.Symbols.Implementation.XmlSymbolTable.GetSymbolTable(symbols).RootSymbol;
                return instrument;
            }).ToArray();
        }

        /// <summary>The instrument LC5 published in discovery, the sequence assigned to it, queued on it and cancelled there.</summary>
        private IInstrument CancelledInTheQueueOfLC5()
        {
            IInstrument instrument = Published("LC5").Single();
            using (var scope = new CacheTransactionScope())
            {
                ItemCache.GetItem<ISequence>(m_SequenceUrl).InstrumentUri = instrument.ApplicationUri;
                scope.Complete();
            }
            instrument.AddQueueItem(m_SequenceUrl);
            // the instrument reports the sequence cancelled
            object queued = instrument.QueueItems.Single(item => item.SequenceUri == m_SequenceUrl);
            queued.GetType().GetMethod("UpdateRunState").Invoke(queued, new object[] { SequenceQueueItemState.Canceled });
            return instrument;
        }

        /// <summary>The tabs of the console's instrument view, once it has connected.</summary>
        private static TabControlAdv InstrumentViewTabs(ShellForm window, IInstrument instrument)
        {
            var view = All(window).OfType<InstrumentView>().Single();
            Assert.Same(instrument, view.Instrument);
            var tabs = (TabControlAdv)typeof(InstrumentView).GetField("m_TabInstrumentView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            for (DateTime end = DateTime.Now.AddSeconds(20); tabs.SelectedTab.Name == "m_TabPageConnectionView" && DateTime.Now < end; )
                Pump();
            return tabs;
        }

        /// <summary>
        /// The sequence, cancelled in the queue of the instrument LC5: the Studio's run state tool tip offers the
        /// instrument's audit trail; its link opens the console's instrument view on that page.
        /// </summary>
        [Fact]
        public void TheRunStateToolTipsAuditTrailLinkOpensTheInstrumentViewOnItsAuditTrailPage()
        {
            IInstrument instrument = CancelledInTheQueueOfLC5();
            ShellForm window = Open();
            FrameInfo studio = FrameManager.OpenFrame(ItemCache.GetItem<ISequence>(m_SequenceUrl));
            studio.ActivateFrame();
            studio.SelectActiveCategory("SequenceEditor");
            Pump();

            // behind the instrument operation licence (not granted here): the Studio's injection list shows its run
            // control bar with the sequence, as it does where the licence is granted; the mouse enters its run state,
            // the tool tip's audit trail link is clicked
            SequenceControlBar bar = All(studio.Window).OfType<SequenceControlBar>().Single();
            bar.Visible = true;
            bar.Sequence = ItemCache.GetItem<ISequence>(m_SequenceUrl);
            Pump();
            var status = (Control)typeof(SequenceControlBar).GetField("m_LabelSequenceStatus", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bar);
            typeof(Control).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(status, new object[] { EventArgs.Empty });
            LinkLabel link = All(Application.OpenForms.OfType<RunStateToolTip>().Single(tip => tip.Visible)).OfType<LinkLabel>()
                .Single(label => (RunStateToolTip.LinkId)label.Tag == RunStateToolTip.LinkId.DisplayAuditTrail);
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });

            TabControlAdv tabs = InstrumentViewTabs(window, instrument);
            Assert.Equal(ConsoleCategory.Instrument, window.ConsoleEnvironment.SelectedCategory);
            Assert.Equal("m_TabPageAuditView", tabs.SelectedTab.Name);
            Assert.True(tabs.SelectedTab.Visible);
        }

        /// <summary>The queue page of the console's instrument view: its run state cell's instrument log link shows the audit trail page.</summary>
        [Fact]
        public void TheQueuesRunStateInstrumentLogLinkShowsTheAuditTrailPage()
        {
            IInstrument instrument = CancelledInTheQueueOfLC5();
            ShellForm window = Open();
            window.ConsoleEnvironment.NavigateToItem(instrument.ApplicationUri);
            TabControlAdv tabs = InstrumentViewTabs(window, instrument);
            tabs.SelectedTab = tabs.TabPages.Cast<TabPageAdv>().Single(page => page.Name == "m_TabPageQueueView");
            Pump();

            // the link of the run state cell's tool tip (its renderer hands the click to the cell model)
            var grid = All(tabs.SelectedTab).OfType<GridDataBoundGrid>().Single(control => control.Name == "m_QueueGrid");
            object model = grid.Model.CellModels["RunStatusCellType"];
            model.GetType().GetMethod("InvokeToolTipAction", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(model, new object[] { RunStateToolTip.LinkId.InstrumentLog, m_SequenceUrl });
            // the console switches the tab when the program's message loop is next idle
            Application.RaiseIdle(EventArgs.Empty);
            Pump();

            Assert.Equal("m_TabPageAuditView", tabs.SelectedTab.Name);
            Assert.True(tabs.SelectedTab.Visible);
        }

        /// <summary>
        /// The console's Instruments category: its navigator's list fills the pane below its top border line and shows the
        /// instruments; the one not selected, picked there, opens in the instrument view, whose tabs fill it below its toolbar.
        /// </summary>
        [Fact]
        public void TheInstrumentsNavigatorListsTheInstrumentsAndOnePickedOpensInTheInstrumentView()
        {
            IInstrument[] instruments = Published("LC5", "LC6");
            ShellForm window = Open();
            window.ConsoleEnvironment.SelectedCategory = ConsoleCategory.Instrument;
            Pump();

            var navigator = All(window).OfType<OutlookInstrumentView>().Single();
            InstrumentList list = All(navigator).OfType<InstrumentList>().Single();
            Assert.Equal(new Rectangle(0, 1, navigator.ClientSize.Width, navigator.ClientSize.Height - 1), list.Bounds);
            ListView rows = All(list).OfType<ListView>().Single();
            Assert.Equal(2, rows.Items.Cast<ListViewItem>().Count(item => instruments.Contains(item.Tag)));
            IInstrument picked = instruments.Last(instrument => instrument != window.ConsoleEnvironment.SelectedInstrument);
            ListViewItem row = rows.Items.Cast<ListViewItem>().Single(item => item.Tag == picked);
            Assert.True(rows.ClientRectangle.Contains(row.GetBounds(ItemBoundsPortion.Label)));
            row.Selected = true;   // as the user's click selects it
            Pump();

            Assert.Same(picked, window.ConsoleEnvironment.SelectedInstrument);
            TabControlAdv tabs = InstrumentViewTabs(window, picked);
            Assert.True(tabs.SelectedTab.Visible);
            Assert.Equal(tabs.Parent.ClientSize.Height, tabs.Bottom);
            Assert.Equal(tabs.Parent.ClientSize.Width, tabs.Right);
            ShowsItsPanelSets(tabs);

            // then the other one: the view shows its tabs, whole and in their order (the panel tab after Home)
            IInstrument other = instruments.Single(instrument => instrument != picked);
            rows.Items.Cast<ListViewItem>().Single(item => item.Tag == other).Selected = true;
            Pump();
            tabs = InstrumentViewTabs(window, other);
            Assert.Equal(new[] { "Home", "Pump", "Status", "Audit Trail", "Equilibration", "Queue" }, ((TabControl)tabs).TabPages.Cast<TabPage>().Select(tab => tab.Text));
            Assert.DoesNotContain(tabs.TabPages.Cast<TabPage>(), tab => tab.IsDisposed);
            Assert.True(tabs.SelectedTab.Visible);
            ShowsItsPanelSets(tabs);
        }

        /// <summary>The user opens Home, Status and Equilibration in turn: each shows the pump's panel, its flow readable.</summary>
        private static void ShowsItsPanelSets(TabControlAdv tabs)
        {
            foreach (string name in new[] { "m_TabPageHome", "m_TabPageStatus", "m_TabPageEquilibration" })
            {
                TabPageAdv page = tabs.TabPages.Cast<TabPageAdv>().Single(tab => tab.Name == name);
                tabs.SelectedTab = page;
                Pump();
                Assert.Same(page, tabs.SelectedTab);
                Label flow = All(page).OfType<Label>().Single(label => label.Text == "Pump.Flow");
                Assert.True(flow.Visible && page.ClientRectangle.Contains(page.RectangleToClient(flow.RectangleToScreen(flow.ClientRectangle))), name);
            }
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
