/*
 * Publishes an instrument service to the in-memory discovery, finds the instrument again through
 * instrument access, gives it a one-device symbol table and queues two new sequences on it, then
 * opens the instrument view form and checks its queue tab. The asynchronous publish becomes a
 * blocking step through a ManualResetEvent, so the lookup never runs before the callback has
 * finished. The form's inner controls are private, so Field reaches them by reflection along the
 * class chain, and QueueGrid follows their nesting down to the data-bound grid. The message loop
 * is pumped by hand with Application.DoEvents, because no application loop runs here.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Implementation;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Grid;
using Xunit;

namespace Mivotor.Chromeleon.InstrumentViews.Tests
{
    /// <summary>The instrument view of an instrument published in discovery, as the console opens it (run under xvfb-run).</summary>
    public class InstrumentViewTests
    {
        [Fact]
        public void TheViewOfAnInstrumentShowsTheSequencesQueuedOnIt()
        {
            using (var vault = new DataVault())   // the administrator logged on, discovery in memory
            {
                // The endpoint is built from this host's name, so ApplicationUriFromNames with the
                // same host name and "LC1" can resolve to this service below.
                var instrumentService = new ServiceInfo("LC1", "net.tcp://" + System.Net.Dns.GetHostName() + ":1325/LC1", null);
                Exception error = null;
                using (var done = new ManualResetEvent(false))
                {
                    DiscoveryAccess.Instance.PublishAsync(new ServiceConnectionInfo(ServiceType.Instrument, new[] { instrumentService }), result =>
                    {
                        // A failure is only stored here and asserted after the wait on the test
                        // thread; success does nothing.
                        result.CheckAsyncResult(() => { }, e => error = e);
                        // Set on success and on failure alike, so the wait times out only if the
                        // callback never runs.
                        done.Set();
                    });
                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "publishing never completed");
                }
                Assert.Null(error);
                IInstrument instrument;
                Assert.True(new InstrumentAccess(DiscoveryAccess.Instance).TryFindInstrument(
                    InstrumentUri.ApplicationUriFromNames(System.Net.Dns.GetHostName(), "LC1"), out instrument));
                var symbols = new XmlDocument();
                symbols.LoadXml("<Symbols><Device Name=\"Pump\"><Property Name=\"Flow\" Value=\"1.5\"/></Device></Symbols>");
                ((InstrumentStandIn)instrument).SymbolTable = XmlSymbolTable.GetSymbolTable(symbols).RootSymbol;
                Uri first, second;
                using (vault.OpenCache())
                using (var scope = new CacheTransactionScope())
                {
                    // Both sequences are created in one transaction scope that is completed before
                    // disposal, and the cache is closed again before they are queued.
                    first = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(vault.Url)).Url;
                    second = new Sequence("Run 2", ItemCache.GetItem<IDataSource>(vault.Url)).Url;
                    scope.Complete();
                }
                // Queued in this order, which is the row order the grid assertion expects.
                instrument.AddQueueItem(first);
                instrument.AddQueueItem(second);

                using (var form = new InstrumentViewForm { Instrument = instrument })
                {
                    form.Show();
                    GridDataBoundGrid grid = QueueGrid(form);
                    // Polls every 50 ms for up to 20 s, pumping messages so the grid can bind, and
                    // stops as soon as it has two rows; a timeout just falls through to the
                    // assertions.
                    for (DateTime end = DateTime.Now.AddSeconds(20); grid.Model.RowCount < 2 && DateTime.Now < end; Thread.Sleep(50))
                        Application.DoEvents();
                    // The user opens the queue tab: its page alone shows, the sequences in it, each path readable.
                    object view = Field(form, "m_InstrumentView");
                    var tabs = (TabControl)Field(view, "m_TabInstrumentView");
                    var queuePage = (TabPage)Field(view, "m_TabPageQueueView");
                    // The view opens on its Home tab, so the queue page is selected explicitly
                    // before visibility is checked.
                    Assert.Equal("Home", tabs.SelectedTab.Text);
                    tabs.SelectedTab = queuePage;
                    // A fixed one-second pump lets the tab switch and the layout it triggers
                    // finish.
                    for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end; Thread.Sleep(50))
                        Application.DoEvents();
                    // Of all the tab pages, only the queue page may report Visible.
                    Assert.Equal(new[] { queuePage }, tabs.TabPages.Cast<TabPage>().Where(page => page.Visible));
                    Assert.True(grid.Visible);
                    // Grid rows are 1-based and column 2 holds each queued URL as text: with two
                    // rows the range is 1, 2, matched against first, then second.
                    Assert.Equal(new[] { first.ToString(), second.ToString() }, Enumerable.Range(1, grid.Model.RowCount).Select(row => grid.Model[row, 2].Text));
                    // The column must be at least as wide as the first sequence's local path
                    // measured in the grid's font, and no wider than the grid itself.
                    Assert.InRange(grid.Model.ColWidths[2], TextRenderer.MeasureText(first.LocalPath, grid.Font).Width, grid.Width);
                }
            }
        }

        /// <summary>
        /// Walks the private fields from the form through the view, the outer queue view, the inner
        /// queue view and its panel to the grid; a renamed field makes Field throw
        /// MissingFieldException.
        /// </summary>
        private static GridDataBoundGrid QueueGrid(InstrumentViewForm form)
        {
            object view = Field(form, "m_InstrumentView"), extended = Field(view, "m_QueueView"), queue = Field(extended, "m_QueueView");
            return (GridDataBoundGrid)Field(Field(queue, "m_QueuePanel"), "m_QueueGrid");
        }

        /// <summary>
        /// Searches the runtime type and then each base type, because GetField with NonPublic does
        /// not return private fields declared on a base class; if no type declares the field, it
        /// throws MissingFieldException with the runtime type's name.
        /// </summary>
        private static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
