/*
 * Publishes an instrument in discovery, creates sequences in a DataVault cache, queues them on the
 * instrument and opens InstrumentViewForm on it, then checks the queue tab, the Resume action and
 * a Home tab refill. The view's parts are private, so Field reads them by name through the type
 * hierarchy, and QueueGrid follows a fixed chain of those fields to the queue grid. The grid fills
 * while the message loop runs, so the tests pump Application.DoEvents with short sleeps until the
 * rows appear or a deadline passes. The Home tab test stores a panel document before opening the
 * form and deletes it in a finally block.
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
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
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
                IInstrument instrument = PublishInstrument("LC1");
                Uri first, second;
                using (vault.OpenCache())
                using (var scope = new CacheTransactionScope())
                {
                    // Only the sequence Urls leave the cache block; they are what AddQueueItem
                    // takes and what the grid rows are compared with.
                    first = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(vault.Url)).Url;
                    second = new Sequence("Run 2", ItemCache.GetItem<IDataSource>(vault.Url)).Url;
                    scope.Complete();
                }
                instrument.AddQueueItem(first);
                instrument.AddQueueItem(second);

                using (var form = new InstrumentViewForm { Instrument = instrument })
                {
                    form.Show();
                    GridDataBoundGrid grid = QueueGrid(form);
                    // Polls every 50 ms for at most 20 seconds until the grid has two rows; a
                    // timeout does not fail here but in the assertions below.
                    for (DateTime end = DateTime.Now.AddSeconds(20); grid.Model.RowCount < 2 && DateTime.Now < end; Thread.Sleep(50))
                        Application.DoEvents();
                    // The user opens the queue tab: its page alone shows, the sequences in it, each path readable.
                    object view = Field(form, "m_InstrumentView");
                    var tabs = (TabControl)Field(view, "m_TabInstrumentView");
                    var queuePage = (TabPage)Field(view, "m_TabPageQueueView");
                    Assert.Equal("Home", tabs.SelectedTab.Text);
                    tabs.SelectedTab = queuePage;
                    // Pumps for a fixed second with no exit condition so that the tab switch and
                    // its layout take effect before visibility is checked.
                    for (DateTime end = DateTime.Now.AddSeconds(1); DateTime.Now < end; Thread.Sleep(50))
                        Application.DoEvents();
                    Assert.Equal(new[] { queuePage }, tabs.TabPages.Cast<TabPage>().Where(page => page.Visible));
                    Assert.True(grid.Visible);
                    // Model rows are counted from 1, and column 2 must show the two Urls in the
                    // order they were queued.
                    Assert.Equal(new[] { first.ToString(), second.ToString() }, Enumerable.Range(1, grid.Model.RowCount).Select(row => grid.Model[row, 2].Text));
                    // The path column must be at least as wide as the first sequence's local path
                    // drawn in the grid font, and no wider than the grid.
                    Assert.InRange(grid.Model.ColWidths[2], TextRenderer.MeasureText(first.LocalPath, grid.Font).Width, grid.Width);
                }
            }
        }

        /// <summary>
        /// A queue whose sequence ended with an error, the view just bound to it (no sequence row current): the start
        /// button offers Resume, and choosing it starts the queue again (the instrument's ready check answers).
        /// </summary>
        [Fact]
        public void ResumeOfAnErroredQueue_WithNoSequenceRowCurrent_StartsTheQueue()
        {
            using (var vault = new DataVault())
            {
                Uri first;
                using (vault.OpenCache())
                using (var scope = new CacheTransactionScope())
                {
                    first = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(vault.Url)).Url;
                    scope.Complete();
                }
                IInstrument instrument = PublishInstrument("LC2");
                instrument.AddQueueItem(first);
                object item = instrument.QueueItems[0];
                // The queue item's type is not known here, so UpdateRunState is invoked by
                // reflection to mark the item Failed before the view binds to it.
                item.GetType().GetMethod("UpdateRunState").Invoke(item, new object[] { Mivotor.InstrumentServerInterfaces.SequenceQueueItemState.Failed });

                using (var form = new InstrumentViewForm { Instrument = instrument })
                {
                    form.Show();
                    GridDataBoundGrid grid = QueueGrid(form);
                    object view = Field(form, "m_InstrumentView");
                    ((TabControl)Field(view, "m_TabInstrumentView")).SelectedTab = (TabPage)Field(view, "m_TabPageQueueView");
                    for (DateTime end = DateTime.Now.AddSeconds(20); grid.Model.RowCount < 1 && DateTime.Now < end; Thread.Sleep(50))
                        Application.DoEvents();
                    Assert.Equal(1, grid.Model.RowCount);
                    // The single sequence sits in model row 1, so a current row index below 1
                    // means no sequence row is current.
                    Assert.True(grid.CurrentCell.RowIndex < 1);
                    // This is the same field chain that QueueGrid follows, ending at the queue
                    // panel that holds the start button and its menu.
                    object panel = Field(Field(Field(view, "m_QueueView"), "m_QueueView"), "m_QueuePanel");
                    var resume = (ToolStripItem)Field(panel, "m_MenuItemResume");
                    // Resume must be the first item of the start button's drop-down menu.
                    Assert.Same(resume, ((ContextMenuStrip)Field(panel, "m_ContextMenuStart")).Items[0]);
                    Assert.True(((Button)Field(panel, "m_SplitButtonStart")).Enabled);

                    // After one pass of the message loop, a non-null ReadyCheckResults shows that
                    // the queue start reached the ready check.
                    resume.PerformClick();
                    Application.DoEvents();
                    Assert.NotNull(instrument.QueueControl.ReadyCheckResults);
                }
            }
        }

        /// <summary>
        /// The Home tab of an installation that ships a general panel, filled again: every control of the previous fill
        /// (the general panel and the device panels' block) is disposed.
        /// </summary>
        [Fact]
        public void RefillingTheHomeTab_DisposesEveryControlOfThePreviousFill()
        {
            // The stored HomeGeneral document makes the Home tab include a general panel; the
            // finally block deletes it so that other tests do not see it.
            PanelStorageManager.Default.SaveObject("HomeGeneral", PanelItem.CreateDocument("HomeGeneral", null, new string[0]));
            try
            {
                using (new DataVault())
                using (var form = new InstrumentViewForm { Instrument = PublishInstrument("LC3") })
                {
                    form.Show();
                    Application.DoEvents();
                    object view = Field(form, "m_InstrumentView");
                    Control[] previous = ((TableLayoutPanel)Field(view, "m_TableLayoutHomeTop")).Controls.Cast<Control>().ToArray();
                    // The two controls are the general panel and the device panels' block of the
                    // first fill.
                    Assert.Equal(2, previous.Length);

                    // FillHomeTab is private and takes no arguments, so it is invoked by
                    // reflection to fill the tab a second time.
                    view.GetType().GetMethod("FillHomeTab", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, null);

                    Assert.All(previous, control => Assert.True(control.IsDisposed, control.GetType().Name));
                }
            }
            finally
            {
                PanelStorageManager.Default.DeleteObject("HomeGeneral");
            }
        }

        /// <summary>The instrument of that name published in discovery, as the console finds it, with a pump's symbols.</summary>
        private static IInstrument PublishInstrument(string name)
        {
            // The service address is built from the local host name, port 1325 and the instrument
            // name.
            var instrumentService = new ServiceInfo(name, "net.tcp://" + System.Net.Dns.GetHostName() + ":1325/" + name, null);
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                DiscoveryAccess.Instance.PublishAsync(new ServiceConnectionInfo(ServiceType.Instrument, new[] { instrumentService }), result =>
                {
                    // The callback records any failure in error and sets the event in every case,
                    // so the wait below ends whether publishing succeeded or failed.
                    result.CheckAsyncResult(() => { }, e => error = e);
                    done.Set();
                });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "publishing never completed");
            }
            // The error is read only after the event was set, so the callback's write is already
            // done.
            Assert.Null(error);
            IInstrument instrument;
            Assert.True(new InstrumentAccess(DiscoveryAccess.Instance).TryFindInstrument(
                InstrumentUri.ApplicationUriFromNames(System.Net.Dns.GetHostName(), name), out instrument));
            var symbols = new XmlDocument();
            symbols.LoadXml("<Symbols><Device Name=\"Pump\"><Property Name=\"Flow\" Value=\"1.5\"/></Device></Symbols>");
            ((InstrumentStandIn)instrument).SymbolTable = XmlSymbolTable.GetSymbolTable(symbols).RootSymbol;
            return instrument;
        }

        private static GridDataBoundGrid QueueGrid(InstrumentViewForm form)
        {
            // The chain runs from the form's m_InstrumentView through m_QueueView twice to
            // m_QueuePanel and its m_QueueGrid.
            object view = Field(form, "m_InstrumentView"), extended = Field(view, "m_QueueView"), queue = Field(extended, "m_QueueView");
            return (GridDataBoundGrid)Field(Field(queue, "m_QueuePanel"), "m_QueueGrid");
        }

        private static object Field(object owner, string name)
        {
            // GetField with NonPublic does not return private fields declared on base classes, so
            // each type up the chain is asked in turn.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                    return field.GetValue(owner);
            }
            // Thrown when no type in the chain declares the field; the message names the runtime
            // type and the field.
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }
}
