/*
 * Loads the autosampler driver assembly into an InstrumentHost on a chosen instrument slot and
 * configuration, then drives it through property reads and writes, generic XML requests, timed
 * programs and a sequence, checking values and audit trail lines. Config builds the host
 * configuration, with the DataInfo and settings documents nested as escaped text; Request builds a
 * request of a numeric type. Start returns a running host or stops it before rethrowing, and every
 * test that gets a host stops it in finally, which frees the slot. WaitFor polls a condition and
 * Audited searches the audit trail.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Brimerel.TriPlusII.CmDDK.Driver.Tests
{
    /// <summary>
    /// The TriPlus 100 LS driver loaded by the stand-in instrument host, on the simulated autosampler
    /// (a PAL Plus robot at 127.0.0.2, a TriPlus robot at 127.0.0.1). Each test takes its own
    /// instrument (the driver allows one instance per instrument) and its own InstID (service ports).
    /// </summary>
    public class TriPlus100LSDriverTests
    {
        /// <summary>
        /// The folder the test assembly was loaded from, read from CodeBase as a file URI; the
        /// driver DLL and the sequence file are found relative to it.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(TriPlus100LSDriverTests).Assembly.CodeBase).LocalPath);

        private static string DataInfo(string address)
        {
            return "<TriPlusIIConfigurationData><IPAddressString>" + address +
                "</IPAddressString><TriPlusType>TriPlus100</TriPlusType></TriPlusIIConfigurationData>";
        }

        /// <summary>
        /// The address defaults to the simulated autosampler and maxVial to 54; each test passes
        /// its own instID, which goes into the settings document.
        /// </summary>
        private static string Config(int instID, string address = "127.0.0.2", int maxVial = 54)
        {
            // SecurityElement.Escape turns the inner documents' angle brackets and quotes into
            // entities, so each one travels as the Parameter's text rather than as child elements.
            return "<Configuration><Driver><Device name=\"TriPlus100LS_Autosampler\">" +
                "<Parameter name=\"Device Name\">Sampler</Parameter>" +
                "<Parameter name=\"DataInfo\">" + System.Security.SecurityElement.Escape(DataInfo(address)) + "</Parameter>" +
                "<Parameter name=\"ConfigurationSettings\">" + System.Security.SecurityElement.Escape(
                    "<ConfigurationSettings><MinVial>1</MinVial><MaxVial>" + maxVial + "</MaxVial><InstID>" + instID +
                    "</InstID></ConfigurationSettings>") + "</Parameter>" +
                "</Device></Driver></Configuration>";
        }

        private static string Request(int type, string data = "")
        {
            // The data is escaped the same way, so a DataInfo document arrives as text; the
            // default empty data gives an empty Data element.
            return "<SendReceiveCmd><Type>" + type + "</Type><Data>" + System.Security.SecurityElement.Escape(data) +
                "</Data></SendReceiveCmd>";
        }

        private static InstrumentHost Start(int instrument, string configuration)
        {
            // InstrumentMap has one bit per instrument, so instrument 4 gives 1 << 4 = 16; the
            // host writes to a StringWriter that nothing reads afterwards.
            var host = new InstrumentHost(new StringWriter()) { InstrumentMap = 1 << instrument };
            try
            {
                host.Start(InstrumentHost.LoadDriver(Path.Combine(Folder, "Brimerel.TriPlusII.CmDDK.dll")), configuration);
            }
            catch
            {
                // The host is stopped even when the start fails, which includes the tests that
                // expect Start to throw.
                host.Stop();
                throw;
            }
            return host;
        }

        private static void WaitFor(InstrumentHost host, Func<bool> condition)
        {
            // The condition is checked before each sleep, so one that is already true returns at
            // once; the 102nd failed check, after about 10 s of 100 ms sleeps, throws with the
            // whole audit trail joined by newlines as the message.
            for (int i = 0; !condition(); i++)
            {
                if (i > 100)
                    throw new TimeoutException(string.Join("\n", host.AuditTrail));
                Thread.Sleep(100);
            }
        }

        private static bool Audited(InstrumentHost host, string text)
        {
            // A substring match against any line, so the expected text may be only part of a
            // logged line.
            return host.AuditTrail.Any(line => line.Contains(text));
        }

        [Fact]
        public void TheConfigurationSetsInstrumentIdAndVialRange()
        {
            InstrumentHost host = Start(1, Config(351, maxVial: 60));
            try
            {
                Assert.Equal("351", host.GetValue("Sampler.InstID"));
                Assert.Equal("No", host.GetValue("Sampler.IsDisableHandheld"));
                // 61 lies above the configured MaxVial of 60, so setting it must throw.
                Assert.ThrowsAny<Exception>(() => host.Set("Sampler.Position", "61"));
                // 57 is inside the configured range, but the autosampler's single tray holds 54 vials
                host.Set("Sampler.Position", "57");
                // 57 is not rejected: the position reads back as 1 and a warning line is audited
                // instead.
                Assert.Equal("1", host.GetValue("Sampler.Position"));
                Assert.True(Audited(host, "Warning Sampler: Sampler: "));
                host.Set("Sampler.Position", "54");
                // 54, the tray's last vial, is kept exactly as set.
                Assert.Equal("54", host.GetValue("Sampler.Position"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConnectReadsTheSimulatedAutosampler()
        {
            InstrumentHost host = Start(2, Config(352));
            try
            {
                // The status and the firmware version come from the simulated autosampler only
                // after the connection, so the test waits for the status instead of reading it at
                // once.
                WaitFor(host, () => host.GetValue("Sampler.StatusMessage") == "Idle");
                Assert.Equal("1.0", host.GetValue("Sampler.FirmwareVersion"));
                // The tray is read after the status: wait for it rather than race it.
                WaitFor(host, () => host.GetValue("Sampler._TrayDescription").Contains("VT54 Tray Holder1 Tray 1"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ATriPlus100LSDoesNotConnectToATriPlusRobot()
        {
            // The address belongs to the other kind of simulated robot, so Start throws
            // ApplicationException, and its catch stops the host first.
            Assert.Throws<ApplicationException>(() => Start(3, Config(353, "127.0.0.1")));
        }

        [Fact]
        public void OnlyOneDriverRunsOnAnInstrument()
        {
            InstrumentHost host = Start(4, Config(354));
            try
            {
                // The second start uses the same instrument 4 with another InstID while the first
                // host still runs; it must fail with a message naming the one-instance rule.
                Exception error = Assert.ThrowsAny<Exception>(() => Start(4, Config(355)));
                Assert.Contains("Only one instance", error.Message);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void TheDriverStartsAgainOnItsInstrumentAfterItWasStopped()
        {
            // Stopping must free the instrument; otherwise the second start on slot 10 would fail
            // as in the one-instance test.
            Start(10, Config(361)).Stop();
            InstrumentHost host = Start(10, Config(362));
            host.Stop();
        }

        [Fact]
        public void ConfigurationRequestsAreAnswered()
        {
            InstrumentHost host = Start(5, Config(356));
            try
            {
                // Each assertion pins the driver's answer to one numeric request type, for example
                // type 6 answers with this machine's name.
                Assert.Equal(Environment.MachineName, host.SendReceive(Request(6)));
                Assert.Equal("true", host.SendReceive(Request(0, DataInfo("127.0.0.2"))));
                // The same type 0 request answers "false" for an address where no simulated
                // autosampler runs.
                Assert.Equal("false", host.SendReceive(Request(0, DataInfo("192.0.2.10"))));
                Assert.Contains("<MaxVial>54</MaxVial>", host.SendReceive(Request(1, DataInfo("127.0.0.2"))));
                Assert.Contains("<Entry Key=\"Tray1\">54</Entry>", host.SendReceive(Request(4)));
                // connecting as a TriPlus 100 LS to the TriPlus robot fails
                Assert.Equal("false", host.SendReceive(Request(2, DataInfo("127.0.0.1"))));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void LogRequestsGoToTheAuditTrail()
        {
            InstrumentHost host = Start(6, Config(357));
            try
            {
                // OnGenericXmlRequest is called on the driver directly, not through SendReceive,
                // with the host as the first argument; its output is never checked.
                string output;
                ((IDriverGenericXmlRequest)host.Driver).OnGenericXmlRequest(host,
                    "<SendReceiveCmd><Type>7</Type><Data>vial 3</Data><Command>Syringe wash</Command></SendReceiveCmd>", out output);
                ((IDriverGenericXmlRequest)host.Driver).OnGenericXmlRequest(host,
                    "<SendReceiveCmd><Type>7</Type><Data>not logged</Data></SendReceiveCmd>", out output);
                // With a Command, both the Command and the Data of a type 7 request are audited;
                // without one, nothing is logged, not even the data.
                Assert.True(Audited(host, "Normal Sampler: Syringe wash"));
                Assert.True(Audited(host, "Normal Sampler: vial 3"));
                Assert.False(Audited(host, "not logged"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ASampleRunInjectsAtTheSetPositionAndVolume()
        {
            InstrumentHost host = Start(7, Config(358));
            try
            {
                // Each program line is a time and then a command; the volume set at 0.02 comes
                // after the inject at 0, so the injection uses 2.5 µL, while the late set still
                // takes effect and adds a warning.
                host.RunProgram(new[] { "0 set Sampler.Position=5", "0 set Sampler.Volume=2.5", "0 run Sampler.Inject",
                    "0.02 set Sampler.Volume=3" });
                Assert.True(Audited(host, "Sampler injecting 2.5 [µL] from position 5."));
                Assert.True(Audited(host, "Warning Sampler: The volume is set after the inject command."));
                Assert.Equal("3", host.GetValue("Sampler.Volume"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ThePreflightReportsMisplacedInjects()
        {
            InstrumentHost host = Start(8, Config(359));
            try
            {
                // The lines break three preflight rules at once: the inject at 0.01 breaks the
                // retention time rule, a second inject follows, and a Stop broadcast comes after
                // them; all three messages must appear.
                host.RunProgram(new[] { "0.01 run Sampler.Inject", "0.02 run Sampler.Inject", "0.02 broadcast Stop" });
                Assert.True(Audited(host, "The inject command must be at retention time"));
                Assert.True(Audited(host, "Sampler.Inject is used more than once in the program."));
                Assert.True(Audited(host, "The broadcast Stop is not allowed after the inject command."));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ASequenceInjectsEachSampleFromItsPositionWithItsVolume()
        {
            InstrumentHost host = Start(9, Config(360));
            try
            {
                // Waits for the connection first, because the sequence's injections run on the
                // connected autosampler.
                WaitFor(host, () => host.GetValue("Sampler.StatusMessage") == "Idle");
                // The sequence file lies two folders above the assembly folder, under 045.
                host.RunSequence(Path.Combine(Folder, "..", "..", "045", "TriPlus100LS.seq"));
                var trail = host.AuditTrail.ToList();
                // IndexOf matches whole audit lines, prefix included; the injection from position
                // 3 at 1.5 µL must be logged before the one from position 8 at 2.5 µL.
                int first = trail.IndexOf("Message Sampler: Sampler injecting 1.5 [µL] from position 3.");
                int second = trail.IndexOf("Message Sampler: Sampler injecting 2.5 [µL] from position 8.");
                Assert.True(first >= 0 && second > first, string.Join("\n", trail));
                // Each sample's method block reached the driver, and each injection was answered.
                Assert.Equal(2, trail.Count(l => l == "Message Sampler: Method parameters:"));
                Assert.Equal(2, trail.Count(l => l == "Message Sampler: inject response"));
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
