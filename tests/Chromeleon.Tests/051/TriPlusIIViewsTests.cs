/*
 * Tests the TriPlusII views against their managers. MethodEditorTests drives a MethodEditorView
 * through a MethodEditorManager: setting MethodData with a working mode is expected to swap the
 * tab pages, and Save followed by Load restores a method. Edits in ConfigurationView are read back
 * from its file with a TriPlusIIConfigurationManager. TrayConfigurationTests answers a modal tray
 * dialog from a timer. InstrumentAccessTests starts a TriPlusIIInstrumentManager in its
 * constructor and shuts it down in Dispose, so each of its tests has a running instrument manager.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Views;
using Xunit;

namespace Brimerel.TriPlusII.Views.Tests
{
    public class MethodEditorTests : IDisposable
    {
        /// <summary>
        /// Each test instance owns a GUID-named folder; Dispose checks that it exists, since only
        /// some tests create it.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "TriPlusIIViewsTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_Folder)) Directory.Delete(m_Folder, true);
        }

        static string[] PageNames(Control view)
        {
            // Find searches all descendants because its second argument is true; Single throws
            // unless exactly one TabControl is named "tabControl".
            TabControl tabs = view.Controls.Find("tabControl", true).OfType<TabControl>().Single();
            return tabs.TabPages.Cast<TabPage>().Select(p => p.Name).ToArray();
        }

        [Fact]
        public void EachWorkingModeGetsItsPagesAndAMethodSurvivesSaveAndLoad()
        {
            var view = new MethodEditorView();
            // The view is initialized before the manager holds it, since setting MethodData
            // changes the view's pages.
            view.Initialize();
            var manager = new MethodEditorManager { VirtualInstrumentManager = new VirtualInstrumentManager(), MethodEditorView = view };
            manager.MethodData = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };
            Assert.Contains("tabPageHSMethodGeneral", PageNames(view));
            Assert.DoesNotContain("tabPageSync", PageNames(view));

            // Non-default analysis time and wash cycles, so the load below can show both were
            // kept.
            var method = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_Liquids, AnalysisTime = 7.5 };
            method.PostWashData.NumberOfCycles = 4;
            manager.MethodData = method;
            Assert.Contains("tabPageSync", PageNames(view));
            Assert.DoesNotContain("tabPageHSMethodGeneral", PageNames(view));

            string file = Path.Combine(m_Folder, "liquid.asm");
            Assert.True(manager.Save(file));
            // A head-space method replaces the saved one, so only Load can bring the liquid values
            // back.
            manager.MethodData = new TriPlusIIMethodData { WorkingMode = eWorkingMode.GC_HeadSpace };

            Assert.True(manager.Load(file, false, false));
            Assert.Equal(eWorkingMode.GC_Liquids, manager.MethodData.WorkingMode);
            Assert.Equal(7.5, manager.MethodData.AnalysisTime);
            Assert.Equal(4, manager.MethodData.PostWashData.NumberOfCycles);
            // A freshly loaded method counts as unmodified.
            Assert.False(manager.IsModified());
        }

        [Fact]
        public void ConfigurationViewWritesTheEditedConfigurationToItsFile()
        {
            string file = Path.Combine(m_Folder, "config.xml");
            Directory.CreateDirectory(m_Folder);
            var view = new ConfigurationView { FileName = file, IsDirectServerAccess = false };
            using (var form = new Form())
            {
                form.Controls.Add(view);
                form.Show();
                view.Initialize();
                view.Controls.Find("textBoxDeviceName", true).Single().Text = "RSH_Lab2";
                Assert.True(view.IsCanClose());
            }

            var reloaded = new TriPlusIIConfigurationManager(false);
            Assert.True(reloaded.Load(file));
            Assert.Equal("RSH_Lab2", reloaded.DataInfo.DeviceName);
            // The port was not edited, so it keeps its default.
            Assert.Equal(TriPlusIIConfigurationData.TCPPort_Default, reloaded.DataInfo.TCPPort);
        }
    }

    public class TrayConfigurationTests
    {
        [Fact]
        public void TheEditedVialCountsComeBackAsTrayConfiguration()
        {
            var packet = new Ctc.Palplus.Integration.Driver.Controls.UserControlDataPacket("TrayConfiguration");
            packet.Entries["Tray1"] = "54";
            string xml = packet.ToXml().OuterXml;
            // A Windows Forms timer ticks on the UI thread, so its handler runs inside the modal
            // dialog's message loop.
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Stopping first makes the handler run once; the last open form is the dialog,
                // whose first grid row gets 32 in its second cell before OK closes it.
                timer.Stop();
                Form form = Application.OpenForms[Application.OpenForms.Count - 1];
                form.Controls.OfType<DataGridView>().Single().Rows[0].Cells[1].Value = "32";
                form.DialogResult = DialogResult.OK;
            };
            timer.Start();

            // xml is replaced through ref with the edited packet, so Tray1 changes from 54 to 32.
            Assert.True(MethodExecutionManager.PrepareShowTrayConfiguration2(ref xml));
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            Assert.Equal("32", Ctc.Palplus.Integration.Driver.Controls.UserControlDataPacket.FromXml(doc).Entries["Tray1"]);

            string notAPacket = "not xml";
            // Text that is not a packet makes it return false and leave the string as it was.
            Assert.False(MethodExecutionManager.PrepareShowTrayConfiguration2(ref notAPacket));
            Assert.Equal("not xml", notAPacket);
        }
    }

    public class InstrumentAccessTests : IDisposable
    {
        readonly TriPlusIIInstrumentManager m_Instrument = new TriPlusIIInstrumentManager();

        public InstrumentAccessTests()
        {
            m_Instrument.Startup();
        }

        public void Dispose()
        {
            m_Instrument.Shutdown();
        }

        [Fact]
        public void VirtualInstrumentManagerSeesTheInstrumentOnlyOnceItIsConnected()
        {
            var manager = new VirtualInstrumentManager { VirInstService = new TriPlusIIVirInstService(m_Instrument, 1000) };
            manager.Initialize();
            // Before Connect the manager is expected not to see the instrument.
            Assert.False(manager.IsInstrumentAlive());

            m_Instrument.Connect(IPAddress.Loopback, 64000);
            // Once connected on loopback port 64000, the same manager reports the instrument alive
            // and fills the method's injector list through ref.
            Assert.True(manager.IsInstrumentAlive());
            var method = new TriPlusIIMethodData();
            manager.GetInstrumentData(ref method);
            Assert.Contains(method.InstrumentObjects.Injectors, i => i.ID == "GC Inj1");
        }

        [Fact]
        public void AvailabilityIsCheckedThroughATemporaryInstrumentManager()
        {
            var config = new TriPlusIIConfigurationData();
            config.IPAddressString = "127.0.0.1";
            Assert.True(UIUtility.CheckAvailability(new AppEnvironment(), config, null));

            config.IPAddressString = "192.0.2.10";
            Assert.False(UIUtility.CheckAvailability(new AppEnvironment(), config, null));
        }

        [Fact]
        public void StatusMonitorConnectsOnlyWithAHostAndPort()
        {
            var view = new StatusMonitorView { IsSingleton = false, RouterAddress = "localhost" };
            using (var form = new Form())
            {
                form.Controls.Add(view);
                form.Show();
                view.Initialize();
                // An address without a port leaves the view uninitialized; with host and port,
                // here the port the Connect test uses, it initializes and connects.
                Assert.False(view.IsInit);

                view.RouterAddress = "localhost:64000";
                view.Initialize();
                Assert.True(view.IsInit);
                Assert.True(view.IsConnected());
            }
        }
    }
}
