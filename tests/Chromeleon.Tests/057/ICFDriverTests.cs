/*
 * Starts the instrument driver in an instrument host with a generated configuration document. The
 * tests then check how it builds devices and channels, connects, acquires data and validates
 * injections, reading host values, commands, the audit trail and custom XML replies. Config wraps
 * the escaped module description together with channel elements built by Channel, and Start loads
 * the driver from the test output folder onto a host whose instrument map bit comes from a shared
 * counter. Each test stops its host in a finally block, so the driver lets go of the instrument
 * even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Agilent.ICF.Driver.Tests
{
    /// <summary>The instrument control framework driver in the stand-in host, on the simulated instrument.</summary>
    public class ICFDriverTests
    {
        /// <summary>
        /// The directory the test assembly was loaded from; CodeBase is a URI, so it goes through
        /// Uri.LocalPath to become a file path, and both the driver DLL and the sequence files are
        /// found relative to it.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(ICFDriverTests).Assembly.CodeBase).LocalPath);

        // A pump, a sampler with 10 vials (at most 100 µl) and a detector giving a 3 s chromatogram at 10 Hz.
        private const string Modules =
            "<Configuration Runtime=\"3\">" +
            "<Module DeviceID=\"PUMP1\" RoleID=\"PUMP\" RoleName=\"Pump\" ModuleType=\"SIM-QP\" SerialNumber=\"S1\" DisplayName=\"Quat Pump\" />" +
            "<Module DeviceID=\"ALS1\" RoleID=\"SAMPLER\" RoleName=\"Sampler\" ModuleType=\"SIM-AS\" SerialNumber=\"S2\" DisplayName=\"Sampler\">" +
            "<Injector ID=\"ALS1\" Vials=\"10\" Volume=\"5\" />" +
            "<Property Resource=\"config\" ID=\"MaxInjectionVolume\" Type=\"Double\" Default=\"100\" Digits=\"1\" /></Module>" +
            "<Module DeviceID=\"VWD1\" RoleID=\"VWD\" RoleName=\"VWD\" ModuleType=\"SIM-VWD\" SerialNumber=\"S3\" DisplayName=\"Detector\">" +
            "<Signal Kind=\"Chrom\" ID=\"VWD1A\" Rate=\"10\" Peaks=\"0.025:100\" /><Signal Kind=\"Monitor\" ID=\"VWD1A_MON\" /></Module>" +
            "</Configuration>";

        /// <summary>
        /// Builds one channel element bound to the detector's monitor signal; chmAux names the
        /// chromatogram signal, and a channel built with enabled false exposes no SignalFactor, as
        /// the first test expects.
        /// </summary>
        private static string Channel(string name, string chmAux, bool enabled)
        {
            return "<Channel><Name>" + name + "</Name><MonID>VWD1A_MON</MonID><ChmAuxID>" + chmAux + "</ChmAuxID>" +
                   "<Minimum>-100</Minimum><Maximum>2000</Maximum><Digits>3</Digits><Factor>1</Factor><Unit>mAU</Unit>" +
                   "<Enabled>" + (enabled ? "true" : "false") + "</Enabled></Channel>";
        }

        /// <summary>
        /// The module text is XML itself, so SecurityElement.Escape turns its brackets and quotes
        /// into entities to keep it as the text of a single parameter. With channels null, two
        /// channels on the same detector signal are used, the first enabled and the second not. The
        /// default version 1.0 is the one the driver expects, as the version test shows.
        /// </summary>
        private static string Config(string version = "1.0", string modules = Modules, string channels = null)
        {
            return "<Configuration><Driver><Parameter name=\"Driver Version\">" + version + "</Parameter>" +
                   "<Parameter name=\"ICF Configuration\">" + SecurityElement.Escape(modules) + "</Parameter>" +
                   "<Device name=\"MainDevice\"><Parameter name=\"Device Name\">LC</Parameter></Device>" +
                   "<Channels>" + (channels ?? Channel("UV_VIS_1", "CHM VWD1A", true) + Channel("UV_VIS_2", "CHM VWD1A", false)) +
                   "</Channels></Driver></Configuration>";
        }

        /// <summary>
        /// Counter shared by all tests; Interlocked.Increment keeps tests running in parallel from
        /// drawing the same value.
        /// </summary>
        private static int s_instrument;

        /// <summary>
        /// Each test serves its own instrument: the driver takes a named mutex per instrument, and under mono
        /// that name stays taken in the process after the driver closes it.
        /// </summary>
        private static InstrumentHost Host(StringWriter log = null)
        {
            // Modulo 16 keeps the shift within bits 0 to 15: the first call gets 1 << 1 = 2, the
            // fifteenth 1 << 15, and the sixteenth wraps to 1 << 0 = 1, so more than 16 hosts in
            // one process reuse a map.
            return new InstrumentHost(log ?? new StringWriter()) { InstrumentMap = 1 << (Interlocked.Increment(ref s_instrument) % 16) };
        }

        private static InstrumentHost Start(string configuration, StringWriter log = null)
        {
            InstrumentHost host = Host(log);
            // Start hands the loaded driver its configuration; the connection test reads Connected
            // right after this returns, so it relies on the connection being up by then.
            host.Start(InstrumentHost.LoadDriver(Path.Combine(Folder, "Agilent.ICF.Driver.dll")), configuration);
            return host;
        }

        /// <summary>A request as an instrument panel sends it; the text of the reply.</summary>
        private static string Request(InstrumentHost host, string customXml)
        {
            string reply;
            ((IDriverGenericXmlRequest)host.Driver).OnGenericXmlRequest(host,
                "<Request><CustomXML>" + SecurityElement.Escape(customXml) + "</CustomXML></Request>", out reply);
            return reply;
        }

        private static string Answer(InstrumentHost host, string customXml)
        {
            string reply = Request(host, customXml);
            // Fails the test unless the reply opens with a Success element, so error replies never
            // reach the parsing below.
            Assert.StartsWith("<Reply><Success>", reply);
            // Returns the text of the reply's only child element; Single throws if there are none
            // or several.
            return SecurityElement.FromString(reply).Children.Cast<SecurityElement>().Single().Text;
        }

        [Fact]
        public void BuildsTheDevicesAndChannelsTheConfigurationNames()
        {
            InstrumentHost host = Start(Config());
            try
            {
                // The device name is the DisplayName with its space turned into an underscore, and
                // the module type is reported framed by underscores.
                Assert.Equal("_SIM-QP_", host.GetValue("Quat_Pump.ModuleType"));
                Assert.Equal("S3", host.GetValue("Detector.SerialNumber"));
                Assert.Equal("Vial:1", host.GetValue("Sampler.Position"));
                // 2000 mAU, the larger end of the range, spread over 2^30 raw counts.
                Assert.Equal(2000.0 / 1073741824.0, double.Parse(host.GetValue("UV_VIS_1.SignalFactor")), 12);
                // UV_VIS_2 is disabled, so the host has no such value and throws instead of
                // returning one.
                Assert.Throws<ArgumentException>(() => host.GetValue("UV_VIS_2.SignalFactor"));
                // The polling reply gives back the module description unescaped, exactly as Config
                // embedded it.
                Assert.Equal(Modules, Answer(host, "PollingForConfiguration"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConnectsToTheSimulatedInstrumentAndDisconnects()
        {
            var log = new StringWriter();
            InstrumentHost host = Start(Config(), log);
            try
            {
                Assert.True(host.Connected);
                Assert.Equal("Online", host.GetValue("LC.ConnectionState"));
                Assert.Equal("Ok", host.GetValue("LC.ErrorState"));
                // No audit entry raised while connecting may be of Critical level.
                Assert.DoesNotContain(host.AuditTrail, a => a.StartsWith("Critical"));
            }
            finally
            {
                host.Stop();
            }
            // Checked after Stop, because the Offline state is written to the host's log only on
            // disconnect.
            Assert.Contains("LC.ConnectionState = Offline", log.ToString());
        }

        [Fact]
        public void WarnsWhenTheConfigurationHasAnotherDriverVersion()
        {
            InstrumentHost host = Start(Config("0.9"));
            // Start does not throw on the version mismatch; the warning appears only in the audit
            // trail.
            host.Stop();
            Assert.Contains(host.AuditTrail, a => a.EndsWith(" LC: The driver configuration has the wrong version: the driver needs version 1.0, the configuration has version 0.9."));
        }

        [Fact]
        public void TurnsTheInstrumentAndItsModulesOnAndOff()
        {
            InstrumentHost host = Start(Config());
            try
            {
                // The modules start switched off, so the instrument reports NotReady until TurnOn.
                Assert.Equal("NotReady", host.GetValue("LC.ReadyState"));
                host.Execute("run LC.TurnOn");
                Assert.Equal("Ready", host.GetValue("LC.ReadyState"));
                // Switching off one module leaves the pump on, and the instrument stays Ready.
                host.Execute("run Detector.TurnOff");
                Assert.Equal("Off", Answer(host, "GET VWD1 Power"));
                Assert.Equal("On", Answer(host, "GET PUMP1 Power"));
                Assert.Equal("Ready", host.GetValue("LC.ReadyState"));
                // TurnOff on the instrument switches every module off, the pump included.
                host.Execute("run LC.TurnOff");
                Assert.Equal("NotReady", host.GetValue("LC.ReadyState"));
                Assert.Equal("Off", Answer(host, "GET PUMP1 Power"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void AcquiresTheChromatogramOfARunTheInstrumentStarts()
        {
            InstrumentHost host = Start(Config());
            try
            {
                host.Execute("run LC.TurnOn");
                // START replies at once with the run name; the test waits for acquisition to
                // finish.
                Assert.StartsWith("OK Run1", Answer(host, "START"));
                // Polls every 100 ms for at most 100 rounds, about 10 s; if the message never
                // comes, the loop simply ends and the assertions below fail.
                for (int i = 0; i < 100 && !host.AuditTrail.Contains("Message LC: Signal acquisition finished"); i++)
                    Thread.Sleep(100);
                Assert.Contains("Message UV_VIS_1: --- END OF DATA after 30 data values ---", host.AuditTrail);
                // 10 Hz for 3 s; the peak (100 mAU at 0.025 min = 1.5 s) is the 15th point.
                var data = host.Data("UV_VIS_1");
                // 3 s × 10 Hz gives 30 points, indices 0 to 29; the peak at 0.025 min × 60 = 1.5 s
                // lands at 1.5 s × 10 Hz = 15, which is index 14.
                Assert.Equal(30, data.Count);
                Assert.Equal(data.Max(), data[14]);
                // The range 100 to 101 allows a small rise above the configured peak height.
                Assert.InRange(data[14], 100, 101);
                // The first point lies far from the peak, so it must stay clearly below the 100
                // mAU top.
                Assert.True(data[0] < 90);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ARunCompletesWhenASpectrumSignalHasNoChannel()
        {
            // The detector also offers a spectrum, for which the configuration has no 3D channel.
            string modules = Modules.Replace("<Signal Kind=\"Monitor\" ID=\"VWD1A_MON\" />",
                "<Signal Kind=\"Monitor\" ID=\"VWD1A_MON\" /><Signal Kind=\"Spectrum\" ID=\"VWD1S\" />");
            // The named argument changes only the module text; the version and channels keep their
            // defaults.
            InstrumentHost host = Start(Config(modules: modules));
            try
            {
                host.Execute("run LC.TurnOn");
                Assert.StartsWith("OK Run1", Answer(host, "START"));
                // Waits for Complete rather than for the end of acquisition, since the run must
                // reach its end with the spectrum signal left without a channel.
                for (int i = 0; i < 100 && !host.AuditTrail.Contains("Message LC: State changed to 'Complete'"); i++)
                    Thread.Sleep(100);
                Assert.Contains("Message LC: State changed to 'Complete'", host.AuditTrail);
                Assert.Equal(30, host.Data("UV_VIS_1").Count);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void TheInjectionVolumeIsLimitedByTheSamplerAndAProgramChecksItAtTheVial()
        {
            InstrumentHost host = Start(Config());
            try
            {
                // 100 is the sampler's MaxInjectionVolume default, and the bound itself is
                // accepted.
                host.Execute("set Sampler.Volume=100");
                // Just above the bound the setter throws, with a message stating the value and the
                // range.
                Assert.Equal("100.5 is outside 0..100", Assert.ThrowsAny<ArgumentException>(() => host.Execute("set Sampler.Volume=100.5")).Message);
                // The sampler has 10 vials: a program setting a volume is checked at the current position.
                host.Execute("set Sampler.Position=Vial:10");
                // Inside a program no exception is thrown; problems surface as audit entries,
                // which is why the trail is searched.
                host.RunProgram(new[] { "set Sampler.Volume=20" });
                Assert.DoesNotContain(host.AuditTrail, a => a.Contains("is not valid"));
                // Setting Vial:11, one past the 10 vials, is not refused directly; only the
                // program's volume check reports it.
                host.Execute("set Sampler.Position=Vial:11");
                host.RunProgram(new[] { "set Sampler.Volume=20" });
                Assert.Contains(host.AuditTrail, a => a.EndsWith("Sampler: The injection volume 20 at 'Vial 11' is not valid: 'Vial 11' is no place from Vial 1 to Vial 10"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void RequestsTheDriverDoesNotKnowAreAnsweredWithAnError()
        {
            InstrumentHost host = Start(Config());
            try
            {
                // SendReceive answers an unknown command with reply text beginning Exception:
                // rather than throwing.
                Assert.Equal("Exception:Unknown request.", host.SendReceive("Bogus#1"));
                // Auto configuration is refused while connected, and needs an address and a user.
                Assert.Equal("Exception:The instrument is connected. Disconnect it first.", host.SendReceive("AutoconfigPlainIP#127.0.0.1#tester"));
                string reply;
                ((IDriverGenericXmlRequest)host.Driver).OnGenericXmlRequest(host, "<Request><Other/></Request>", out reply);
                Assert.Equal("<Reply><Error>Unknown custom XML</Error></Reply>", reply);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void AutoConfigurationNeedsADisconnectedInstrumentAndEnoughArguments()
        {
            InstrumentHost host = Start(Config());
            // Stopping leaves the instrument disconnected, as auto configuration requires; the
            // stopped host then serves as context for a freshly loaded driver that was never
            // started.
            host.Stop();
            var driver = (IDriverSendReceive)InstrumentHost.LoadDriver(Path.Combine(Folder, "Agilent.ICF.Driver.dll"));
            string reply;
            // Only the address is given and no user, so there are too few arguments.
            driver.OnSendReceive(host, "AutoconfigPlainIP#127.0.0.1", out reply);
            Assert.Equal("Exception:Insufficient number of arguments.", reply);
            driver.OnSendReceive(host, "AutoconfigPlainIP#127.0.0.1#tester", out reply);
            // The reply carries the address and the user as attributes of the generated
            // configuration.
            Assert.Contains("Address=\"127.0.0.1\"", reply);
            Assert.Contains("ConfiguredBy=\"tester\"", reply);
        }

        [Fact]
        public void ASecondDriverForTheSameInstrumentBuildsNothing()
        {
            InstrumentHost first = Start(Config());
            try
            {
                // The second driver builds no devices, so connecting it fails.
                var second = new InstrumentHost(new StringWriter()) { InstrumentMap = first.InstrumentMap };
                // Sharing the first host's InstrumentMap makes the second driver claim the
                // instrument the first one already serves.
                Assert.ThrowsAny<Exception>(() => second.Start(InstrumentHost.LoadDriver(Path.Combine(Folder, "Agilent.ICF.Driver.dll")), Config()));
                // The refusal is recorded in the second host's audit trail even though its Start
                // throws.
                Assert.Contains("Error Mivotor.Agilent.ICF.System: Only one driver instance may serve this instrument.", second.AuditTrail);
                second.Stop();
            }
            finally
            {
                first.Stop();
            }
        }

        private static string Sequence(string file)
        {
            // Sequence files are found two directories above the output folder, in its 057 folder.
            return Path.Combine(Folder, "..", "..", "057", file);
        }

        [Fact]
        public void ASequenceInjectsEachSampleFromItsVialWithItsVolume()
        {
            InstrumentHost host = Start(Config());
            try
            {
                host.Execute("run LC.TurnOn");
                // RunSequence returns after the whole sequence has run, so the audit trail already
                // holds both injections.
                host.RunSequence(Sequence("ICF.seq"));
                Assert.Contains("Message LC: Injecting from Vial 2, volume 5.", host.AuditTrail);
                Assert.Contains("Message LC: Injecting from Vial 7, volume 12.5.", host.AuditTrail);
                // The second sample's chromatogram: 10 Hz for the 3 s run, the peak (100 mAU at 1.5 s) the 15th point.
                var data = host.Data("UV_VIS_1");
                // Data is not accumulated across injections: after two runs it still holds 30
                // points, not 60.
                Assert.Equal(30, data.Count);
                Assert.InRange(data[14], 100, 101);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ASampleAtAVialTheSamplerLacksStopsTheSequenceBeforeAnyInjection()
        {
            InstrumentHost host = Start(Config());
            try
            {
                host.Execute("run LC.TurnOn");
                // Vial 11 is one past the sampler's 10 vials; the sequence is refused up front
                // with an exception, so no Injecting message is ever written.
                var error = Assert.Throws<InvalidOperationException>(() => host.RunSequence(Sequence("ICFRefused.seq")));
                Assert.Contains("Sampler: Position 11 ('Vial 11') is not a valid injection location", error.Message);
                Assert.DoesNotContain(host.AuditTrail, a => a.Contains("Injecting from"));
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
