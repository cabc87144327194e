/*
 * Drives the discovery manager's user interface against the tests' discovery location. Each test
 * first unpublishes whatever earlier tests left there and publishes its own services through
 * DiscoveryAccess. It then shows the form modally while a Windows Forms timer polls a callback
 * until the callback returns true or 60 seconds pass. The callback reaches private grids, tabs and
 * buttons by reflection, switches tabs or clicks buttons, and copies values into locals. Those
 * locals are asserted only after the form has closed. Publish and ClearLocation turn the
 * asynchronous publish and unpublish calls into blocking ones, so the location is settled before
 * any form opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using Record = Syncfusion.Grouping.Record;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls.Tests
{
    /// <summary>
    /// The discovery manager as the shell opens it (its form loaded from Mivotor.DiscoveryControls.dll by type name),
    /// on the tests' discovery location in memory with the administrator logged on.
    /// </summary>
    public class DiscoveryManagerTests
    {
        /// <summary>
        /// The machine's host name serves as the instrument server's service name and as the host
        /// in every endpoint, so assertions can compare grid names against it.
        /// </summary>
        private static readonly string s_Host = Dns.GetHostName();

        /// <summary>
        /// Blocks until the publish callback has run, for at most 60 seconds, and fails the test if
        /// the callback reported an error.
        /// </summary>
        private static void Publish(ServiceType type, ServiceInfo service)
        {
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                DiscoveryAccess.Instance.PublishAsync(new ServiceConnectionInfo(type, new[] { service }), result =>
                {
                    result.CheckAsyncResult(() => { }, e => error = e);
                    // The error is stored before the event is set, so the read after WaitOne sees
                    // any error the callback recorded.
                    done.Set();
                });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "publishing never completed");
            }
            // Asserting here rather than inside the callback makes a publishing error fail the
            // test on the test's own thread.
            Assert.Null(error);
        }

        /// <summary>
        /// Unpublishes the resources other tests left on the location (it lives as long as the process), so that a test's
        /// grids show what it published.
        /// </summary>
        private static void ClearLocation()
        {
            // Only these nine service types are cleared; services of any other type stay
            // published.
            foreach (ServiceType type in new[] { ServiceType.InstrumentServer, ServiceType.Instrument, ServiceType.Client, ServiceType.DataServer,
                ServiceType.DataVault, ServiceType.Workstation, ServiceType.Updater, ServiceType.PrintServer, ServiceType.Printer })
            {
                // ToList takes a snapshot of the services before they are unpublished.
                List<ServiceInfo> services = DiscoveryAccess.Instance.GetServices(type).ToList();
                // A type with no services is skipped, so no empty unpublish request is sent.
                if (services.Count == 0)
                    continue;
                Exception error = null;
                using (var done = new ManualResetEvent(false))
                {
                    // All services of one type go out in a single unpublish request, and the loop
                    // waits for it before moving to the next type.
                    DiscoveryAccess.Instance.UnpublishAsync(new ServiceConnectionInfo(type, services), result =>
                    {
                        result.CheckAsyncResult(() => { }, e => error = e);
                        done.Set();
                    });
                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "unpublishing never completed");
                }
                Assert.Null(error);
            }
        }

        /// <summary>
        /// Builds a service whose endpoint is net.tcp on this host with the given path; any extra
        /// elements are appended to its data node, as the console's SessionId is, which the
        /// consoles grid later shows.
        /// </summary>
        private static ServiceInfo Service(string name, string path, params XElement[] data)
        {
            var node = ServiceInfo.CreateServiceDataNode(true, "7.3");
            node.Add(data);
            return new ServiceInfo(name, "net.tcp://" + s_Host + ":1325/" + path, node);
        }

        /// <summary>Shows the form modally (as the shell does) until <paramref name="done"/> holds for it, then closes it.</summary>
        private static void ShowUntil(Form form, Func<bool> done)
        {
            // A Windows Forms timer ticks on the UI thread, so the callback may read and change
            // controls directly.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            // The deadline closes the form even if the callback never returns true, so ShowDialog
            // returns and the null locals then fail the assertions.
            DateTime end = DateTime.Now.AddSeconds(60);
            timer.Tick += (sender, e) =>
            {
                if (done() || DateTime.Now > end)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            // The timer starts only once the form is shown, so the first tick finds the form's
            // controls created.
            form.Shown += (sender, e) => timer.Start();
            // ShowDialog blocks until the tick handler closes the form.
            form.ShowDialog();
            timer.Dispose();
        }

        /// <summary>
        /// Reads a private instance field declared on the owner's runtime type. A wrong name makes
        /// GetField return null, so GetValue throws, and a wrong type argument throws on the cast.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Returns one string per record, in the grid's current order; Convert.ToString turns a
        /// null value into an empty string.
        /// </summary>
        private static List<string> Column(GridGroupingControl grid, string column)
        {
            return grid.Table.Records.Cast<Record>().Select(record => Convert.ToString(record.GetValue(column))).ToList();
        }

        [Fact]
        public void ManagerFormShowsTheResourcesOfTheDiscoveryLocation()
        {
            using (var vault = new DataVault())
            using (vault.OpenCache())
            {
                ClearLocation();
                Publish(ServiceType.InstrumentServer, Service(s_Host, "InstrumentServer"));
                Publish(ServiceType.Instrument, Service("GC7890", "GC7890"));
                Publish(ServiceType.Instrument, Service("ICS6000", "ICS6000"));
                Publish(ServiceType.Client, Service("Console-" + s_Host, "Console", new XElement("SessionId", "4711")));

                // The form's assembly is loaded from the directory of the test assembly, and
                // GetType is called with throwOnError true, so a misnamed type fails here at once.
                string location = Path.Combine(Path.GetDirectoryName(typeof(DiscoveryManagerTests).Assembly.Location), "Mivotor.DiscoveryControls.dll");
                Type formType = Assembly.LoadFrom(location).GetType("Mivotor.Chromeleon.UserInterface.DiscoveryControls.ManagerForm", true);
                // The callback fills these locals, and each stays null until its step has run.
                List<string> allNames = null, allTypes = null, instruments = null, consoleSessions = null;
                using (var form = (Form)Activator.CreateInstance(formType))
                {
                    var manager = Field<UserControl>(form, "m_DiscoveryManager");
                    var grid = Field<GridGroupingControl>(manager, "m_GridAllResources");
                    var instrumentGrid = Field<GridGroupingControl>(manager, "m_GridInstruments");
                    var consoleGrid = Field<GridGroupingControl>(manager, "m_GridConsoles");
                    var tabs = Field<TabControl>(manager, "m_TabControlAdv");
                    // The tab of all resources shows first; the user then turns to the instruments and to the consoles.
                    ShowUntil(form, () =>
                    {
                        // Each branch waits until its grid holds the expected number of records
                        // and its tab is selected. Switching the tab at the end of a branch makes
                        // the next tick take the following branch.
                        if (grid.Table.Records.Count >= 4 && tabs.SelectedTab == grid.Parent)
                        {
                            allNames = Column(grid, "Name");
                            allTypes = Column(grid, "ResourceType");
                            tabs.SelectedTab = (TabPage)instrumentGrid.Parent;
                        }
                        else if (instrumentGrid.Table.Records.Count >= 2 && tabs.SelectedTab == instrumentGrid.Parent)
                        {
                            instruments = Column(instrumentGrid, "Name");
                            tabs.SelectedTab = (TabPage)consoleGrid.Parent;
                        }
                        else if (consoleGrid.Table.Records.Count >= 1 && tabs.SelectedTab == consoleGrid.Parent)
                        {
                            consoleSessions = Column(consoleGrid, "SessionId");
                        }
                        // The form closes once the consoles grid has been read, which happens only
                        // after both earlier branches have run.
                        return consoleSessions != null;
                    });
                }

                Assert.NotNull(allNames);
                // Both sides are sorted, because the grid's own order is not checked.
                Assert.Equal(new[] { s_Host, "GC7890", "ICS6000", "Console-" + s_Host }.OrderBy(n => n), allNames.OrderBy(n => n));
                // The four services appear as one console, two instruments and one instrument
                // controller; the instrument server is shown with the type name "Instrument
                // controller".
                Assert.Equal(new[] { "Console", "Instrument", "Instrument", "Instrument controller" }, allTypes.OrderBy(n => n));
                Assert.NotNull(instruments);
                Assert.Equal(new[] { "GC7890", "ICS6000" }, instruments.OrderBy(n => n));
                Assert.Equal(new[] { "4711" }, consoleSessions);
            }
        }

        /// <summary>
        /// The host fails again inside the RetryRequested handler, while the retry click is still
        /// being handled. The control must then show that second failure and keep the retry button.
        /// </summary>
        [Fact]
        public void RetryWhoseConnectionFailsAtOnceKeepsTheFailedLayout()
        {
            using (var form = new Form())
            {
                var control = new DiscoveryConnectionControl();
                form.Controls.Add(control);
                // The host's connection fails while the retry is being raised.
                control.RetryRequested += (sender, e) => control.Fail("Connection refused");
                var retry = Field<Button>(control, "m_ButtonRetry");
                string message = null;
                bool retryShown = false;
                // The callback returns true, so all of its steps run on the first tick.
                ShowUntil(form, () =>
                {
                    // The first failure brings up the failed layout with its retry button, which
                    // the click then presses.
                    control.Fail("Timed out");
                    retry.PerformClick();
                    // The label and the button are read on the same tick as the click, so they
                    // show the layout left once the retry handler has run.
                    message = Field<Label>(control, "m_LabelWaiting").Text;
                    retryShown = retry.Visible;
                    return true;
                });

                Assert.Equal("Connection refused", message);
                Assert.True(retryShown);
            }
        }

        /// <summary>
        /// Removing an instrument controller takes its instruments (and only its) out of the grids; rolling back brings them
        /// back; applying the removal unpublishes them from the discovery location.
        /// </summary>
        private static Record Controller(GridGroupingControl grid)
        {
            // Single throws if the grid holds no controller or more than one, so the test fails in
            // either case.
            return grid.Table.Records.Cast<Record>().Single(record => Convert.ToString(record.GetValue("ResourceType")) == "Instrument controller");
        }

        [Fact]
        public void RemovedControllerTakesItsInstrumentsAlongUntilRolledBackAndApplyingUnpublishesThem()
        {
            using (var vault = new DataVault())
            using (vault.OpenCache())
            {
                ClearLocation();
                Publish(ServiceType.InstrumentServer, Service(s_Host, "InstrumentServer"));
                Publish(ServiceType.Instrument, Service("GC7890", "GC7890"));
                Publish(ServiceType.Instrument, Service("ICS6000", "ICS6000"));
                // The third instrument's address names another host, so no controller on this host
                // owns it, and it must survive the controller's removal.
                Publish(ServiceType.Instrument, new ServiceInfo("LC3000", "net.tcp://otherhost:1325/LC3000", ServiceInfo.CreateServiceDataNode(true, "7.3")));

                List<string> afterRemove = null, afterRollBack = null, allAfterRemove = null;
                bool applied = false;
                using (var form = new ManagerForm())
                {
                    var manager = Field<DiscoveryManager>(form, "m_DiscoveryManager");
                    var tabs = Field<TabControl>(manager, "m_TabControlAdv");
                    var instruments = Field<GridGroupingControl>(manager, "m_GridInstruments");
                    var all = Field<GridGroupingControl>(manager, "m_GridAllResources");
                    var remove = Field<ToolStripButton>(form, "m_ButtonRemove");
                    var rollBack = Field<ToolStripButton>(form, "m_ButtonRollBack");
                    // The steps run in the order 0, 2, 1; the numbers only label the cases.
                    int step = 0;
                    ShowUntil(form, () =>
                    {
                        switch (step)
                        {
                            case 0: // the user looks at all resources, then at the instruments
                                if (all.Table.Records.Count < 4)
                                    return false;
                                tabs.SelectedTab = (TabPage)instruments.Parent;
                                // The switch stays at step 0, so it re-selects the instruments tab
                                // on each tick, until that grid holds all three instruments.
                                step = instruments.Table.Records.Count < 3 ? 0 : 2;
                                return false;
                            case 2: // turns back to all resources (the controllers' own tab is hidden), selects the controller and removes it
                                tabs.SelectedTab = (TabPage)all.Parent;
                                // Remove acts on the selected records, so the controller is
                                // selected before the click.
                                all.Table.SelectedRecords.Add(Controller(all));
                                remove.PerformClick();
                                // The grids are read immediately after the click, before the
                                // rollback restores them.
                                afterRemove = Column(instruments, "Name");
                                allAfterRemove = Column(all, "Name");
                                rollBack.PerformClick();
                                afterRollBack = Column(instruments, "Name");
                                // The next tick removes the controller a second time, now for
                                // good.
                                step = 1;
                                return false;
                            case 1: // removes it again and applies the removal
                                // The selection is cleared first, so only the controller is
                                // selected when Remove is clicked again.
                                all.Table.SelectedRecords.Clear();
                                all.Table.SelectedRecords.Add(Controller(all));
                                remove.PerformClick();
                                // Apply's result is kept and asserted after the form has closed.
                                applied = manager.Apply(false);
                                return true;
                        }
                        return true;
                    });
                }

                // After the removal, only the instrument of the other host remains in the
                // instruments grid and in the grid of all resources; the controller has gone from
                // the latter as well.
                Assert.Equal(new[] { "LC3000" }, afterRemove);
                Assert.Equal(new[] { "LC3000" }, allAfterRemove);
                Assert.Equal(new[] { "GC7890", "ICS6000", "LC3000" }, afterRollBack.OrderBy(n => n));
                Assert.True(applied);
                // Applying unpublished the controller and its two instruments, while the other
                // host's instrument stays published.
                Assert.Empty(DiscoveryAccess.Instance.GetServices(ServiceType.InstrumentServer));
                Assert.Equal(new[] { "LC3000" }, DiscoveryAccess.Instance.GetServices(ServiceType.Instrument).Select(service => service.Name));
            }
        }
    }
}
