/*
 * Drives the sequence editor's console view inside a shown form against a data vault. Items are
 * written in one cache session and committed, then read back by URL in a second session. In that
 * second session a console environment class selects a sequence, and the test reads the grid and
 * the data browser that the view builds. The view learns of the selection only through the
 * environment's SelectedDataItemChanged event, and each sequence gets its own transaction context
 * before it is selected. Every test owns a fresh vault, which xUnit disposes through IDisposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;

namespace Mivotor.Chromeleon.SequenceEditorControl.Tests
{
    /// <summary>
    /// The console's data pane (038's SequenceEditorConsoleView with its data browser) on a vault
    /// sequence: the console selects the sequence, the pane shows its injections and its associated items.
    /// </summary>
    public class ConsoleViewTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one class instance per test, so each test starts with an empty vault of
        /// its own.
        /// </summary>
        private readonly DataVault m_Vault = new DataVault();

        public ConsoleViewTests()
        {
            // The program's licence client as it stands behind the licence check here: no feature granted.
            m_Vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>What the console (005's MainConsole) tells its panes: the item selected in its navigator.</summary>
        private sealed class Console : IConsoleEnvironment
        {
            private IDataItem m_SelectedDataItem;

            public IDataItem SelectedDataItem
            {
                get { return m_SelectedDataItem; }
                // Every assignment raises SelectedDataItemChanged, even when the same item or null
                // is set again.
                set
                {
                    m_SelectedDataItem = value;
                    SelectedDataItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public ConsoleCategory SelectedCategory { get; set; }
            public IConsoleObject SelectedObject { get; set; }
            public IProcedure SelectedEworkflow { get; set; }
            public string SelectedEworkflowCaptionString { get; set; }
            public IInstrument SelectedInstrument { get; set; }
            public string StatusText { get; set; }
            public bool NavigationPaneWasCollapsed { get; set; }
            public bool NavigationPaneNowCollapsed { get; set; }
            /// <summary>
            /// Fixed answers: the console is never exiting or loading, its history is empty and its
            /// message bar controller is null.
            /// </summary>
            public bool IsApplicationExiting { get { return false; } }
            public bool IsConsoleLoading { get { return false; } }
            public IEnumerable<Uri> NavigationHistory { get { return Enumerable.Empty<Uri>(); } }
            public IMultiMessageBarController MessageBarController { get { return null; } }
            public event EventHandler SelectedDataItemChanged;
            /// <summary>
            /// These events drop subscribers through empty accessors, so a pane subscribing to them
            /// is never notified; SelectedDataItemChanged is the only event that fires.
            /// </summary>
            public event EventHandler SelectedEworkflowChanged { add { } remove { } }
            public event EventHandler SelectedInstrumentChanged { add { } remove { } }
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            /// <summary>
            /// GetConsoleObject answers null for every id, and TryCreateSequence always fails with
            /// a null sequence.
            /// </summary>
            public IConsoleObject GetConsoleObject(ConsoleObjectId objectId) { return null; }
            /// <summary>
            /// Navigation resolves the URL through the item cache and goes through the
            /// SelectedDataItem setter, so it also raises SelectedDataItemChanged.
            /// </summary>
            public void NavigateToItem(Uri url) { SelectedDataItem = ItemCache.GetItem(url); }
            public bool TryCreateSequence(IFolder parentFolder, out ISequence sequence) { sequence = null; return false; }
            public void CheckVaultStatus(IDataSource dataVault) { }
        }

        /// <summary>
        /// Enumerates every nested control depth first, each parent before its children; for
        /// example, a view holding a panel that holds a grid yields the panel, then the grid. The
        /// tests use it to reach controls the view creates internally.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control descendant in Descendants(child))
                    yield return descendant;
            }
        }

        [Fact]
        public void TheConsoleSelectingAVaultSequence_ShowsItsInjectionsAndAssociatedItems()
        {
            // Only the URL leaves the first cache session; the second session reads the sequence
            // back by it, as another client would.
            Uri sequenceUrl;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                // The folder hangs under the vault's root item, which the cache finds by the
                // vault's URL.
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var sequence = new Sequence("Run 1", folder);
                new Injection("Blank", sequence);
                new Injection("Standard", sequence);
                new ProcessingMethod("Caffeine", sequence);
                // Completing the scope commits the folder, the sequence, its two injections and
                // the processing method before the session closes.
                scope.Complete();
                sequenceUrl = sequence.Url;
            }

            using (m_Vault.OpenCache())
            using (var form = new Form())
            {
                var console = new Console();
                var view = new SequenceEditorConsoleView(console) { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                form.Show();
                // Pumps pending window messages so the view is created and laid out before any
                // selection arrives.
                Application.DoEvents();

                // As the console's data navigator (023) selects it: in a transaction context of its own.
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                // The transaction context is created before the selection is set, because setting
                // SelectedDataItem notifies the view at once.
                DataTransactionContext.CreateTxContext(sequence, console);
                console.SelectedDataItem = sequence;
                // Processes the messages queued by the selection change before the grid and the
                // browser are read.
                Application.DoEvents();

                // The view hands out its grid by name through QueryStatus; each record's data is
                // an IInjection, listed in creation order.
                var grid = (GridGroupingControl)view.QueryStatus("SequenceEditorGrid", null);
                Assert.Equal(new[] { "Blank", "Standard" }, grid.Table.Records.Select(record => ((IInjection)record.GetData()).Name));

                // Exactly one DataBrowser must exist under the view, since Single throws
                // otherwise; its parent item must be the selected sequence.
                var browser = Descendants(view).OfType<DataBrowser>().Single();
                Assert.Equal(sequenceUrl, browser.ParentItem.Url);
                // The browser's single grid is bound to a ContainedObjectsCollection that lists
                // only the processing method, not the injections.
                var associated = (ContainedObjectsCollection)Descendants(browser).OfType<GridGroupingControl>().Single().DataSource;
                Assert.Equal(new[] { "Caffeine" }, associated.Select(item => item.DataItem.Name));
            }
        }

        /// <summary>Going from a sequence with injections to one without: the pane shows the second, not a load error.</summary>
        [Fact]
        public void TheConsoleSelectingASequenceWithoutInjectionsAfterOneWithThem_ShowsIt()
        {
            // Run 1 gets one injection and Run 2 none; both URLs are kept in the order they will
            // be selected.
            Uri[] sequenceUrls;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Samples", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                var run1 = new Sequence("Run 1", folder);
                new Injection("Blank", run1);
                sequenceUrls = new[] { run1.Url, new Sequence("Run 2", folder).Url };
                scope.Complete();
            }

            using (m_Vault.OpenCache())
            using (var form = new Form())
            {
                var console = new Console();
                var view = new SequenceEditorConsoleView(console) { Dock = DockStyle.Fill };
                form.Controls.Add(view);
                form.Show();
                var grid = (GridGroupingControl)view.QueryStatus("SequenceEditorGrid", null);
                // Each pass selects the next sequence as the navigator would, then moves the
                // current cell to the grid's last display row in column 2. The second selection
                // therefore arrives while a cell of the first sequence is current.
                foreach (Uri url in sequenceUrls)
                {
                    // selected in the navigator, in a transaction context of its own; the user works in the grid
                    var sequence = ItemCache.GetItem<ISequence>(url);
                    DataTransactionContext.CreateTxContext(sequence, console);
                    console.SelectedDataItem = sequence;
                    Application.DoEvents();
                    grid.TableControl.CurrentCell.MoveTo(grid.Table.DisplayElements.Count - 1, 2);
                }

                Assert.Empty(grid.Table.Records);
                Assert.DoesNotContain(Descendants(view), control => control is LinkLabel && control.Visible);
                Assert.Equal(sequenceUrls[1], Descendants(view).OfType<DataBrowser>().Single().ParentItem.Url);
            }
        }
    }
}
