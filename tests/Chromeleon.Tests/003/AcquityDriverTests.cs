using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Talrelor.Acquity.Driver.Tests
{
    /// <summary>The LC system driver loaded by the stand-in instrument host, in its demo mode or on the simulated system.</summary>
    public class AcquityDriverTests
    {
        /// <summary>
        /// CodeBase is a URI, so LocalPath turns it into a file path; the driver DLL is expected
        /// beside the test assembly.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(AcquityDriverTests).Assembly.CodeBase).LocalPath);

        private static IDriver Load()
        {
            // Each call loads a fresh driver instance, so every Start and configuration read gets
            // its own.
            return InstrumentHost.LoadDriver(Path.Combine(Folder, "Talrelor.Acquity.Driver.dll"));
        }

        /// <summary>
        /// Starts the driver on its default configuration (demo mode) or the given one, on the given
        /// instrument: one driver a timebase (a named mutex) at a time; each test takes its own
        /// timebase.
        /// </summary>
        private static InstrumentHost Start(int instrument, string configuration = null)
        {
            // The log text is thrown away; these tests inspect only values, replies and the audit
            // trail.
            var host = new InstrumentHost(new StringWriter()) { InstrumentMap = instrument };
            // A null configuration starts the driver on its default, demo mode configuration.
            host.Start(Load(), configuration);
            return host;
        }

        private static string WaitFor(InstrumentHost host, string path, string value)
        {
            // Polls at most 40 times at 0.25 s, so about 10 s. On timeout it returns the last
            // value instead of failing, so the caller's Assert.Equal shows what was actually
            // reported.
            for (int i = 0; i < 40 && host.GetValue(path) != value; i++)
                host.Wait(0.25);
            return host.GetValue(path);
        }

        [Fact]
        public void DemoModeConnectsAndReportsTheModulesStatus()
        {
            InstrumentHost host = Start(1);
            try
            {
                Assert.Equal("On", host.GetValue("Acquity.SimulationMode"));
                // SystemState reaches Ready only after the demo system has connected.
                Assert.Equal("Ready", WaitFor(host, "Acquity.SystemState", "Ready"));
                // Pump values come from the detailed status of the demo system.
                Assert.Equal("412.3", WaitFor(host, "Pump.Pressure", "412.3"));
                Assert.Equal("0.5", host.GetValue("Pump.Flow"));
                Assert.Equal("123BSM456", host.GetValue("Pump.SerialNo"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void SystemSwitchesTheDetectorLampsAndKeepsReadyOverStopAndReset()
        {
            InstrumentHost host = Start(2);
            try
            {
                Assert.Equal("On", WaitFor(host, "UV.Lamp", "On"));
                host.Set("Acquity.SwitchDetectorLamps", "Off");
                // Switching the lamps is asynchronous, so each change is awaited rather than read
                // once.
                Assert.Equal("Off", WaitFor(host, "UV.Lamp", "Off"));
                host.Set("Acquity.SwitchDetectorLamps", "On");
                Assert.Equal("On", WaitFor(host, "UV.Lamp", "On"));

                host.Run("Acquity.Stop");
                // Reset follows Stop, and the state must come back to Ready after both.
                host.Run("Acquity.Reset");
                Assert.Equal("Ready", WaitFor(host, "Acquity.SystemState", "Ready"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void DriverStartsAgainOnItsTimebaseAfterExit()
        {
            // Starting and stopping at once must free timebase 256, or the second Start on the
            // same map could not take it.
            Start(256).Stop();
            InstrumentHost host = Start(256);
            try
            {
                Assert.Equal("Ready", WaitFor(host, "Acquity.SystemState", "Ready"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void SamplerPositionsAreTheStandardVialsThenTheConfiguredPlatesRowByRow()
        {
            InstrumentHost host = Start(4);
            try
            {
                host.Set("Sampler.Position", "3");
                // Index 3 is the last of the standard vials, and the host reads it back one-based
                // as V:4.
                Assert.Equal("V:4", host.GetValue("Sampler.Position"));
                // Four standard vials (0..3), then plate 1 (6 rows of 8): 4 is 1:A1, 13 is 1:B2.
                host.Set("Sampler.Position", "13");
                Assert.Equal("1:B2", host.GetValue("Sampler.Position"));
                // The volume must read back with its decimal part unchanged.
                host.Set("Sampler.Volume", "2.5");
                Assert.Equal("2.5", host.GetValue("Sampler.Volume"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConfigurationOfAnOldVersionIsRebuiltFromTheSystemsModules()
        {
            IDriver driver = Load();
            // The default configuration already carries the current version, 3.3.
            Assert.Contains("ConfigVersion=\"3.3\"", driver.Configuration);

            // A version 2.1 configuration that only sets demo mode forces the driver to rebuild
            // its configuration from the modules it finds.
            InstrumentHost host = Start(8, "<Configuration><Driver ConfigVersion=\"2.1\"><Parameter name=\"Demo Mode\">1</Parameter></Driver></Configuration>");
            try
            {
                string rebuilt = host.Driver.Configuration;
                Assert.Contains("ConfigVersion=\"3.3\"", rebuilt);
                Assert.Contains("TalrelorInstrumentType=\"ACQ-PDA\"", rebuilt);
                Assert.Equal("Ready", WaitFor(host, "Acquity.SystemState", "Ready"));
                // The PDA module found during the rebuild supplies this serial number.
                Assert.Equal("123PDA456", host.GetValue("UV.SerialNo"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConfigurationPageRequestsAreAnsweredByATemporaryDemoSystem()
        {
            InstrumentHost host = Start(64);
            try
            {
                // Replies take the form "Result: <status>#Message: <text>".
                Assert.Equal("Result: Success#Message: AcquityDemo", host.SendReceive("GetDemoFilenames").Trim());
                // The configuration requests need the temporary instance first.
                Assert.Equal("", host.SendReceive("BuildConfiguration"));
                Assert.StartsWith("Result: Success#", host.SendReceive("CreateDemoComandInstance"));
                string system = host.SendReceive("BuildConfiguration");
                Assert.StartsWith("Result: Success#", system);
                Assert.Contains("Type=\"ACQ-PDA\" SerialNumber=\"123PDA456\"", system);
                Assert.Contains("<Name>ANSI-96Well</Name>", host.SendReceive("SupportedPlatesND"));
                // An unknown request is answered with Failed rather than thrown.
                Assert.StartsWith("Result: Failed#", host.SendReceive("NoSuchRequest"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConnectFailsWhenAConfiguredModuleIsNotOnTheSystem()
        {
            IDriver driver = Load();
            // Swaps the sample manager's configured serial for one that the system does not have.
            string configuration = driver.Configuration.Replace("Value=\"123SM456\"", "Value=\"999SM999\"");
            var host = new InstrumentHost(new StringWriter()) { InstrumentMap = 16 };
            try
            {
                // Start itself must throw; host.Stop in finally must still cope with a host that
                // never started.
                Exception error = Assert.ThrowsAny<Exception>(() => host.Start(Load(), configuration));
                Assert.Contains("inconsistent", error.Message, StringComparison.OrdinalIgnoreCase);
            }
            finally
            {
                host.Stop();
            }
        }

        /// <summary>
        /// Each line is a time in minutes, a verb, then a target and arguments; both detectors
        /// acquire from 0 to 0.1 min around one injection.
        /// </summary>
        private const string AcquisitionProgram =
            "0 run UV_VIS_1.AcquisitionOn\n0 run PDA.AcquisitionOn\n0 run Sampler.Inject Position=10 Volume=2\n" +
            "0 broadcast Inject\n0.1 run UV_VIS_1.AcquisitionOff\n0.1 run PDA.AcquisitionOff";

        [Fact]
        public void DemoRunAcquiresTheChromatogramAndTheSpectraOfTheRecording()
        {
            InstrumentHost host = Start(32);
            try
            {
                WaitFor(host, "Acquity.SystemState", "Ready");
                host.RunProgram(AcquisitionProgram.Split('\n'));
                // The range allows for timing jitter in the host rather than expecting an exact
                // count.
                Assert.InRange(host.Data("UV_VIS_1").Count, 30, 70);
                // A line that reports a count other than 0 shows that PDA spectra were actually
                // read.
                Assert.Contains(host.AuditTrail, line => line.Contains("PDA: total number of data points read") && !line.EndsWith(": 0"));
                Assert.DoesNotContain(host.AuditTrail, line => line.Contains("Wrong data format"));
            }
            finally
            {
                host.Stop();
            }
        }

        /// <summary>The pump and sampler have no channels; asking every module for channel data during a run must not fail the worker.</summary>
        [Fact]
        public void DemoRunAsksModulesWithoutChannelsForDataWithoutAnError()
        {
            InstrumentHost host = Start(512);
            try
            {
                WaitFor(host, "Acquity.SystemState", "Ready");
                host.RunProgram(AcquisitionProgram.Split('\n'));
                // Only the worker's exception report is checked, since the pump and sampler give
                // no data.
                Assert.DoesNotContain(host.AuditTrail, line => line.Contains("Exception in worker thread"));
            }
            finally
            {
                host.Stop();
            }
        }

        /// <summary>A system of the simulated network's fluorescence detector, whose spectra a spectrum writer takes.</summary>
        private const string LanConfiguration =
            "<Configuration><Driver ConfigVersion=\"3.3\" OperationMode=\"OperateOnRealSystem\" SystemPressureUnit=\"bar\">" +
            "<MainDevice InstrumentName=\"Acquity\" NumberOfDevices=\"1\" /><DeviceConfigs>" +
            "<Detector DeviceType=\"Detector\" InstrumentName=\"FLR\" SystemName=\"Acquity\" TalrelorInstrumentType=\"ACQ-FLR\" MethodNodeIdentifier=\"FLRDetector\">" +
            "<StringProperties><StringProperty CmPropertyName=\"ModuleState\" TalrelorPath=\"//Module[@Type='ACQ-FLR']/State\" />" +
            "<StringProperty CmPropertyName=\"SerialNo\" Value=\"SIM-FLR-1\" /></StringProperties>" +
            "<Channels><ChannelConfig DisplayName=\"FLR_Spectra\" AcquityDisplayName=\"FLR Spectra\" Type=\"Spectrum\">" +
            "<Signal CmPropertyName=\"Signal\" MinVal=\"0\" MaxVal=\"10000\" Digits=\"3\" Unit=\"EU\" SignalFactor=\"1\" /></ChannelConfig></Channels>" +
            "</Detector></DeviceConfigs></Driver></Configuration>";

        [Fact]
        public void SpectrumWriterSavesTheScannedEmissionSpectraOfTheMethodsRange()
        {
            // The method scans the emission from 300 to 500 nm in 2 nm steps, two spectra a second.
            const string method = "<Method><FLRDetector Type=\"ACQ-FLR\" DetectorMode=\"2\" ScanType=\"0\" FixedWavelength=\"280\">" +
                "<Spectrum Enabled=\"true\" Wavelength=\"300\" Wavelength2=\"500\" Resolution=\"2\" SamplingRate=\"2\" /></FLRDetector></Method>";
            var text = new StringWriter();
            // Host threads write to the log, so the wrapper serialises the writes.
            TextWriter log = TextWriter.Synchronized(text);
            var host = new InstrumentHost(log) { InstrumentMap = 128 };
            try
            {
                // LanConfiguration operates on the simulated network's FLR detector, not on demo
                // mode.
                host.Start(Load(), LanConfiguration);
                Assert.Equal("Ready", WaitFor(host, "Acquity.SystemState", "Ready"));
                // The method goes with the program as its plug-in data; the last step ends the run at 0.1 min.
                host.RunProgram(new[] { "blob Mivotor.Talrelor.Acquity.System.com.mivotor.cm.acquity " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(method)),
                    "0 broadcast Inject", "0.1 broadcast EndOfRun" });
                // Gives the spectrum writer time to log the spectra of the 0.1 min run before the
                // host stops.
                host.Wait(1.5);
            }
            finally
            {
                host.Stop();
            }
            string[] lines;
            // Locking the synchronized wrapper holds off writes from host threads while the text
            // is read.
            lock (log) lines = text.ToString().Split('\n');
            // The method's FixedWavelength of 280 must appear as the excitation wavelength.
            Assert.Contains(lines, line => line.StartsWith("spectrum FLR: ExcitationWavelength = 280"));
            string[] spectra = lines.Where(line => line.StartsWith("spectrum FLR/")).ToArray();
            // 0.1 min at two spectra a second.
            Assert.InRange(spectra.Length, 6, 12);
            // 500 minus 300 nm in 2 nm steps gives 200 / 2 = 100 points per spectrum.
            Assert.All(spectra, line => Assert.Contains(": 100 points, 300-500 nm at ", line));
        }
    }
}
