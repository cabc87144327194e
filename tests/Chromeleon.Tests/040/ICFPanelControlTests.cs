/*
 * Hosts the instrument control framework driver in a server host, then shows the framework's
 * status and configuration panels on forms. Their instrument passes every driver request straight
 * to that driver. Each test builds a symbol table whose device, named LC, carries the driver id,
 * the module configuration XML and, optionally, a Connected value. Open installs that table and
 * notifies the panel, which starts the panel's work. Results arrive asynchronously, so the tests
 * poll with Wait and also query the driver directly to check what the panels changed. The static
 * Connected value is shared by every table, and every started host is stopped in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.DDK;
using ServerHost = Mivotor.Chromeleon.InstrumentHost.InstrumentHost;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Utilities;
using Xunit;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Tests
{
    /// <summary>
    /// The instrument control framework panels on a control panel of the client, whose instrument is served by the
    /// framework driver on the simulated instrument (run under xvfb-run).
    /// </summary>
    public class ICFPanelControlTests
    {
        /// <summary>
        /// The directory of the test assembly, from which the driver assembly is loaded.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(ICFPanelControlTests).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// Two modules: a pump, and a detector with one chromatogram signal. The same XML serves
        /// both as the driver's configuration and as the device's ThirdPartyData symbol.
        /// </summary>
        private const string Modules =
            "<Configuration>" +
            "<Module DeviceID=\"PUMP1\" RoleID=\"PUMP\" RoleName=\"Pump\" ModuleType=\"SIM-QP\" SerialNumber=\"S1\" DisplayName=\"Quat Pump\" />" +
            "<Module DeviceID=\"VWD1\" RoleID=\"VWD\" RoleName=\"VWD\" ModuleType=\"SIM-VWD\" SerialNumber=\"S3\" DisplayName=\"Detector\">" +
            "<Signal Kind=\"Chrom\" ID=\"VWD1A\" Rate=\"10\" /></Module>" +
            "</Configuration>";

        /// <summary>
        /// Driver configuration template: {0} takes the escaped module XML so it nests as text
        /// inside the parameter. The device name LC is the name the instrument's requests must
        /// carry.
        /// </summary>
        private const string Config =
            "<Configuration><Driver><Parameter name=\"Driver Version\">1.0</Parameter>" +
            "<Parameter name=\"ICF Configuration\">" + "{0}" + "</Parameter>" +
            "<Device name=\"MainDevice\"><Parameter name=\"Device Name\">LC</Parameter></Device>" +
            "<Channels /></Driver></Configuration>";

        /// <summary>
        /// Incremented atomically per started host, so the first Start gets InstrumentMap 1
        /// &lt;&lt; 13 and the next 1 &lt;&lt; 14, each host taking a different bit.
        /// </summary>
        private static int s_instrument = 12;

        /// <summary>The client's instrument: the panels' requests go to the driver as the instrument server passes them on.</summary>
        private class Instrument : InstrumentStandIn, IControlPanel
        {
            /// <summary>
            /// The running server host; it is null when a test starts no driver.
            /// </summary>
            internal readonly ServerHost Host;
            /// <summary>
            /// Active update subscriptions stored as request and handler pairs; the same pair may
            /// appear more than once.
            /// </summary>
            private readonly List<Tuple<string, EventHandler<DataEventArgs<string>>>> m_Updates = new List<Tuple<string, EventHandler<DataEventArgs<string>>>>();

            internal Instrument(ServerHost host) : base(null, "Instrument") { Host = host; }

            IInstrument IControlPanel.Instrument { get { return this; } }
            /// <summary>The test's panel is the one opened, no sub panel.</summary>
            bool IControlPanel.IsMainPanel { get { return true; } }
            /// <summary>A closed panel follows no driver data.</summary>
            void IControlPanel.Close() { m_Updates.Clear(); }

            /// <summary>
            /// Asserts the device name, then hands the request to the host's driver as a generic
            /// XML request and returns the reply the driver produced.
            /// </summary>
            public override string RequestExternalDriverData(string deviceName, string request)
            {
                Assert.Equal("LC", deviceName);
                string reply;
                ((IDriverGenericXmlRequest)Host.Driver).OnGenericXmlRequest(Host, request, out reply);
                return reply;
            }

            /// <summary>
            /// Commands take the same path as data requests.
            /// </summary>
            public override string ExecuteExternalDriverCommand(string deviceName, string command)
            {
                return RequestExternalDriverData(deviceName, command);
            }

            public override void SubscribeToExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler)
            {
                m_Updates.Add(Tuple.Create(request, handler));
            }

            /// <summary>
            /// Removes every matching pair, comparing handlers by delegate equality.
            /// </summary>
            public override void UnsubscribeFromExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler)
            {
                m_Updates.RemoveAll(u => u.Item1 == request && u.Item2 == handler);
            }

            /// <summary>One round of the server's driver data updates.</summary>
            internal void Update()
            {
                // Iterates over a copy, since a handler may subscribe or unsubscribe while it
                // runs, and changing the list during a foreach over it would throw.
                foreach (var update in m_Updates.ToList())
                    update.Item2(this, new DataEventArgs<string>(RequestExternalDriverData("LC", update.Item1)));
            }
        }

        /// <summary>
        /// One class plays every symbol role: the nameless root table, the LC device and its value
        /// properties. Children are keyed by name, so adding a name again replaces the earlier
        /// child.
        /// </summary>
        private class Symbol : INumericProperty, IStringProperty, ISymbolTable
        {
            private readonly Dictionary<string, ISymbol> m_Children = new Dictionary<string, ISymbol>();
            public string Name { get; set; }
            public IValue OnlineSymbolValue { get; set; }
            public IEnumerable<ISymbol> Devices { get { return m_Children.Values; } }
            public IXmlSymbolTable XmlSymbolTable { get { return null; } }
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public IEnumerable<ISymbol> Children { get { return m_Children.Values; } }
            public SymbolType Type { get { return SymbolType.Device; } }
            /// <summary>
            /// Returns null for an unknown name, which is how a device without a Connected child
            /// appears.
            /// </summary>
            public ISymbol Child(string name) { ISymbol child; return m_Children.TryGetValue(name, out child) ? child : null; }
            /// <summary>
            /// Both Add overloads return this, so a device and its children can be built in one
            /// chained expression.
            /// </summary>
            internal Symbol Add(string name, IValue value) { m_Children[name] = new Symbol { Name = name, OnlineSymbolValue = value }; return this; }
            internal Symbol Add(Symbol child) { m_Children[child.Name] = child; return this; }
        }

        /// <summary>
        /// A single value shared by every table built here and across tests; setting its Value
        /// switches the connected state that all open panels see.
        /// </summary>
        private static readonly NumericValue Connected = new NumericValue();

        /// <summary>
        /// Builds a root holding one LC device with DriverID, ThirdPartyData and Connected
        /// children; the driver id decides whether the panels find the framework system device.
        /// </summary>
        private static Symbol Table(string driverId)
        {
            var device = new Symbol { Name = "LC" }.Add("DriverID", new StringValue { Value = driverId })
                .Add("ThirdPartyData", new StringValue { Value = Modules }).Add("Connected", Connected);
            return new Symbol().Add(device);
        }

        private static Instrument Start()
        {
            var host = new ServerHost(new StringWriter()) { InstrumentMap = 1 << Interlocked.Increment(ref s_instrument) };
            // Loads the driver assembly from the test directory and starts it with the
            // configuration, which carries the escaped module XML.
            host.Start(ServerHost.LoadDriver(Path.Combine(Folder, "Agilent.ICF.Driver.dll")), string.Format(Config, SecurityElement.Escape(Modules)));
            // A fixed 300 ms pause before any panel request reaches the driver.
            Thread.Sleep(300);
            return new Instrument(host);
        }

        /// <summary>
        /// Places the control on a shown panel of the instrument, its window made before the symbol table starts the
        /// framework's initialization thread: Mono's Control.Invoke runs the call on the calling thread while the
        /// control itself has no window, even when its form has one (.NET marshals to the form's thread), so the
        /// vendor view would get its window on that thread.
        /// </summary>
        private static Form Open(Control control, Instrument instrument, Symbol table)
        {
            var form = new Form();
            form.Controls.Add(control);
            form.Show();
            control.Visible = true;
            // The table is set on the instrument and the owner panel is assigned before the symbol
            // table notification, so the control already has both when it reacts.
            instrument.SymbolTable = table;
            ((INeedsPanelInfo)control).OwnerPanel = instrument;
            ((IPanelControl)control).OnSymbolTableChanged(instrument, new SymbolTableChangedEventArgs(table));
            return form;
        }

        /// <summary>
        /// Polls up to 100 times, pumping messages before each try and sleeping 50 ms after each
        /// miss, roughly five seconds in all, then throws TimeoutException. The first non-null
        /// result ends the wait.
        /// </summary>
        private static T Wait<T>(Func<T> find) where T : class
        {
            for (int i = 0; i < 100; i++)
            {
                Application.DoEvents();
                T found = find();
                if (found != null)
                    return found;
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        private static T Find<T>(Control root, string name) where T : Control
        {
            // Returns the first control of that name and type anywhere below root, or null, which
            // lets Wait keep polling.
            return root.Controls.Find(name, true).OfType<T>().FirstOrDefault();
        }

        private static string Row(ListView values, string module, string id)
        {
            // Picks the value column of the row whose module and id columns match; for example,
            // module "Quat Pump" and id "Power" give "Off" or "On". Returns null when no row
            // matches and throws if several do.
            return values.Items.Cast<ListViewItem>().Where(i => i.Text == module && i.SubItems[1].Text == id).Select(i => i.SubItems[2].Text).SingleOrDefault();
        }

        [Fact]
        public void TheStatusPanelShowsTheModulesStatusAndSwitchesAModuleOn()
        {
            Instrument instrument = Start();
            var control = new ICFPanelControl();
            Form form = Open(control, instrument, Table("Mivotor.Agilent.ICF.System"));
            try
            {
                // The list exists before the driver data fills it, so the wait is for a non-empty
                // list.
                var values = Wait(() => { var found = Find<ListView>(control, "Values"); return found != null && found.Items.Count > 0 ? found : null; });
                Assert.Equal("Off", Row(values, "Quat Pump", "Power"));

                // The pump row is selected before Power is pressed, so the switch concerns that
                // module.
                values.Items.Cast<ListViewItem>().First(i => i.Text == "Quat Pump").Selected = true;
                Find<Button>(control, "Power").PerformClick();
                Wait(() => Row(values, "Quat Pump", "Power") == "On" ? values : null);
                // Asks the driver directly, bypassing the panel, to confirm the switch reached it.
                string reply = instrument.RequestExternalDriverData("LC", "<Root><CustomXML>GET PUMP1 Power</CustomXML></Root>");
                Assert.Equal("<Reply><Success>On</Success></Reply>", reply);

                // Connected: the updates show the instrument's status; while not connected, the status it had offline.
                Connected.Value = 1;
                // Each try runs one update round so the subscribed panel receives fresh driver
                // data, until the state label reads "Online, Idle" and the pump still shows On.
                Wait(() => { instrument.Update(); return Find<Label>(control, "State").Text == "Online, Idle" && Row(values, "Quat Pump", "Power") == "On" ? values : null; });
                // Only the pump was switched, so the detector stays Off.
                Assert.Equal("Off", Row(values, "Detector", "Power"));
                // Once the instrument is no longer connected, a single update round shows the
                // pump's offline status again.
                Connected.Value = 0;
                instrument.Update();
                Assert.Equal("Off", Row(values, "Quat Pump", "Power"));
            }
            finally
            {
                form.Dispose();
                instrument.Host.Stop();
            }
        }

        [Fact]
        public void TheStatusPanelShowsTheModulesOfADeviceWithoutAConnectedValue()
        {
            Instrument instrument = Start();
            var control = new ICFPanelControl();
            // The same device that Table builds, but without a Connected child, so
            // Child("Connected") returns null.
            var device = new Symbol { Name = "LC" }.Add("DriverID", new StringValue { Value = "Mivotor.Agilent.ICF.System" })
                .Add("ThirdPartyData", new StringValue { Value = Modules });
            Form form = Open(control, instrument, new Symbol().Add(device));
            try
            {
                var values = Wait(() => { var found = Find<ListView>(control, "Values"); return found != null && found.Items.Count > 0 ? found : null; });
                Assert.Equal("Off", Row(values, "Quat Pump", "Power"));
            }
            finally
            {
                form.Dispose();
                instrument.Host.Stop();
            }
        }

        [Fact]
        public void WithoutTheFrameworkSystemDeviceThePanelsSaySo()
        {
            // No host is started; the driver id names another system, and each panel is expected
            // to show only a message label.
            var instrument = new Instrument(null);
            var status = new ICFPanelControl();
            var config = new ICFSoftConfigControl();
            Form form = Open(status, instrument, Table("Mivotor.Other.System"));
            // The second panel gets its own form, which is disposed through FindForm in the
            // finally block.
            Open(config, instrument, Table("Mivotor.Other.System"));
            try
            {
                Assert.Equal("No instrument control framework system device was found on this instrument.", ((Label)status.Controls[0]).Text);
                Assert.Equal("No instrument control framework system device was found on this instrument.", ((Label)config.Controls[0]).Text);
            }
            finally
            {
                form.Dispose();
                config.FindForm().Dispose();
            }
        }

        [Fact]
        public void TheConfigurationPanelAppliesAnEditedNameToTheInstrumentOrDismissesIt()
        {
            Instrument instrument = Start();
            var control = new ICFSoftConfigControl();
            // Connected is set before opening so the panel starts in the connected state.
            Connected.Value = 1;
            Form form = Open(control, instrument, Table("Mivotor.Agilent.ICF.System"));
            try
            {
                var grid = Wait(() => Find<DataGridView>(control, "Modules"));
                Button apply = Find<Button>(control, "btnApply"), dismiss = Find<Button>(control, "btnDismiss");
                // Column 2 of the Modules grid holds the display name, and the pump is the first
                // row.
                Assert.Equal("Quat Pump", grid.Rows[0].Cells[2].Value);
                Assert.False(apply.Enabled);

                // Editing a cell enables Apply; switching Connected to 0 disables it again while
                // Dismiss stays enabled.
                grid.Rows[0].Cells[2].Value = "Main Pump";
                Assert.True(apply.Enabled);
                // Not connected: nothing can be applied, but the edits can be dismissed.
                Connected.Value = 0;
                Assert.False(apply.Enabled);
                Assert.True(dismiss.Enabled);
                Connected.Value = 1;
                // Dismiss, pressed once connected again, restores the original name and disables
                // Apply.
                dismiss.PerformClick();
                Assert.Equal("Quat Pump", grid.Rows[0].Cells[2].Value);
                Assert.False(apply.Enabled);

                grid.Rows[0].Cells[2].Value = "Main Pump";
                // Apply sends the edit to the driver and disables itself; the driver's
                // configuration poll then carries the new display name.
                apply.PerformClick();
                Assert.False(apply.Enabled);
                string reply = instrument.RequestExternalDriverData("LC", "<Root><CustomXML>PollingForConfiguration</CustomXML></Root>");
                // The reply's single child element holds the configuration XML as text, which is
                // searched for the new DisplayName attribute.
                Assert.Contains("DisplayName=\"Main Pump\"", SecurityElement.FromString(reply).Children.Cast<SecurityElement>().Single().Text);
            }
            finally
            {
                form.Dispose();
                instrument.Host.Stop();
            }
        }
    }
}
