/*
 * Loads the A2D driver assembly into an InstrumentHost and drives it through the host's text
 * commands (get, set, run, send, wait), its AuditTrail and its collected Data. Each test builds an
 * XML configuration with Config, starts a host with Start or by hand, and stops it in a finally
 * block so the driver's threads end even when an assertion fails. Almost all tests use DemoMode 1,
 * the demo box, so no hardware is needed; checks on relays and data therefore wait a second or
 * more for the box to report. The RunProgram tests feed timed program lines, where the leading
 * number is a retention time in minutes, and compare the audit trail's Error, Warning and Abort
 * entries.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Brimerel.A2D.Tests
{
    /// <summary>The A2D driver loaded by the stand-in instrument host, on its demo (simulated) box.</summary>
    public class A2DDriverTests
    {
        /// <summary>
        /// CodeBase is a URI, so Uri.LocalPath turns it into a file path; it names the assembly's
        /// original folder even when xunit shadow copies, unlike Assembly.Location used further
        /// down.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(A2DDriverTests).Assembly.CodeBase).LocalPath);

        /// <summary>
        /// Every test's device is named A2D, and every symbol the tests query (A2D, A2D_Analog,
        /// A2D_Relay3, A2D_ADC) begins with that name; extra Parameter elements are placed after
        /// DeviceName inside the same Device element.
        /// </summary>
        private static string Config(string parameters)
        {
            return "<Configuration><Driver><Device name=\"Brimerel A2D\">" +
                   "<Parameter name=\"DeviceName\">A2D</Parameter>" + parameters +
                   "</Device></Driver></Configuration>";
        }

        /// <summary>
        /// DemoMode 1 selects the demo box; tests append further Parameter elements to this string
        /// to change relays, inputs or the instrument id.
        /// </summary>
        private const string SineWave = "<Parameter name=\"DemoMode\">1</Parameter>";

        private static IDriver Load()
        {
            return InstrumentHost.LoadDriver(Path.Combine(Folder, "Brimerel.A2D.dll"));
        }

        /// <summary>
        /// Defaults to a throwaway StringWriter log and a newly loaded driver; the caller owns the
        /// returned host and must call Stop on it.
        /// </summary>
        private static InstrumentHost Start(string configuration, TextWriter log = null, IDriver driver = null)
        {
            var host = new InstrumentHost(log ?? new StringWriter());
            host.Start(driver ?? Load(), configuration);
            return host;
        }

        [Fact]
        public void ConnectsToTheDemoBoxAndDisconnects()
        {
            var text = new StringWriter();
            // Driver threads write the log while the test reads it.
            var log = TextWriter.Synchronized(text);
            InstrumentHost host = Start(Config(SineWave), log);
            try
            {
                Assert.True(host.Connected);
                // The firmware version Simulation shows that the demo box answered, not hardware.
                Assert.Equal("Simulation", host.Execute("get A2D.FirmwareVersion"));
                Assert.Equal("Idle", host.Execute("get A2D.State"));
                // Home screen: instrument name, then the machine name on the second half.
                Assert.StartsWith("Instrument1   on", host.Execute("get A2D.Screen"));
            }
            finally
            {
                host.Stop();
            }
            // The log is read only after Stop and under a lock on the writer, the object
            // TextWriter.Synchronized locks in each of its calls, so a line a driver thread is
            // still writing can't be cut off.
            lock (log) Assert.Contains("disconnected", text.ToString());
        }

        [Fact]
        public void HardwareModeFailsToConnectWithoutABoxButBuildsItsSymbols()
        {
            // The host is created outside Start because Start is expected to throw here; having
            // the host lets the test read its audit trail and symbols and stop it afterwards.
            var host = new InstrumentHost(new StringWriter());
            var config = Config("<Parameter name=\"SerialNumber\">014999</Parameter>");
            Exception error = Assert.ThrowsAny<Exception>(() =>
                host.Start(Load(), config));
            try
            {
                Assert.Equal("Failed to connect to the A2D with serial number 014999.", error.Message);
                Assert.Contains(host.AuditTrail, e => e.StartsWith("Warning") && e.Contains("014999"));
                // Serial numbers below 15000 have one channel and four relays; relays 1 and 2 carry
                // the ready signals by default, so only relays 3 and 4 become devices.
                Assert.Null(Record.Exception(() => host.Execute("get A2D_Relay4.State")));
                // Relay 5 is beyond a four-relay box and Analog2 beyond its single channel, so
                // both symbol lookups throw ArgumentException; Relay1 throws because its relay
                // carries a ready signal.
                Assert.Throws<ArgumentException>(() => host.Execute("get A2D_Relay5.State"));
                Assert.Throws<ArgumentException>(() => host.Execute("get A2D_Relay1.State"));
                Assert.Throws<ArgumentException>(() => host.Execute("get A2D_Analog2.State"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void DataCollectionRateAndVoltageRangeReachTheChannel()
        {
            InstrumentHost host = Start(Config(SineWave));
            try
            {
                host.Execute("set A2D_Analog.Data_Collection_Rate=25");
                host.Execute("set A2D_Analog.VoltageRange=5");
                // At 25 Hz the step is 1/25 = 0.04 and the divisor 250 is ten times the rate; the
                // values set on the channel also read back from the A2D device.
                Assert.Equal("0.04", host.Execute("get A2D_Analog.Step"));
                Assert.Equal("250", host.Execute("get A2D_Analog.TimeStepDivisor"));
                Assert.Equal("25", host.Execute("get A2D.Data_Collection_Rate"));
                Assert.Equal("5", host.Execute("get A2D.VoltageRange"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void AcquisitionDeliversDataUntilAcquisitionOff()
        {
            InstrumentHost host = Start(Config(SineWave));
            try
            {
                host.Execute("run A2D_Analog.AcquisitionOn");
                Assert.Equal("Monitoring", host.Execute("get A2D_Analog.State"));
                // Waiting 2.5 s leaves time for the demo box's first block, which arrives about a
                // second after the start.
                host.Execute("wait 2.5");
                host.Execute("run A2D_Analog.AcquisitionOff");
                Assert.Equal("0", host.Execute("get A2D_Analog.AcquisitionState"));
                // 10 points a second at the default rate.
                Assert.True(host.Data("A2D_Analog").Count >= 10);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ReplayedPointsAreCalibratedScaledAndOffset()
        {
            // Demo files sit beside the driver assembly (where xunit's shadow copy put it).
            IDriver driver = Load();
            // Location is where the loaded assembly actually sits (the shadow copy folder), which
            // is where the driver looks for demo files; that is why the same driver instance is
            // passed to Start below.
            string file = Path.Combine(Path.GetDirectoryName(driver.GetType().Assembly.Location), "xunit_a2d_replay.a2d");
            // BinaryWriter writes each int as four little-endian bytes: four calibration values,
            // then five points of 5000 and five of -2500.
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                // Calibration header: PosMax, PosMin, NegMax, NegMin, then the raw points.
                foreach (int value in new[] { 10000, -10000, 10000, -10000 })
                    writer.Write(value);
                for (int i = 0; i < 10; i++)
                    writer.Write(i < 5 ? 5000 : -2500);
            }
            // Kept null until Start succeeds so the finally block stops only a started host and
            // still deletes the file when Start throws.
            InstrumentHost host = null;
            try
            {
                host = Start(Config("<Parameter name=\"DemoMode\">3</Parameter><Parameter name=\"DemoFile\">xunit_a2d_replay</Parameter>" +
                                    "<Parameter name=\"VoltageRange\">2</Parameter><Parameter name=\"ScaleFactor\">2</Parameter><Parameter name=\"Offset\">10</Parameter>"), null, driver);
                // The driver lists demo files by name without the .a2d extension, each followed by
                // a semicolon; only the file written above is present.
                Assert.Equal("xunit_a2d_replay;", host.Execute("send GetDemoFiles"));
                host.Execute("run A2D_Analog.AcquisitionOn");
                host.Execute("wait 2.5");
                host.Execute("run A2D_Analog.AcquisitionOff");
                // 2 V range over the raw span -10000..10000: 5000 is 1000 mV, -2500 is -500 mV;
                // times 2 plus 10, in steps of 0.1 µV.
                Assert.Equal(new double[] { 20100000, 20100000, 20100000, 20100000, 20100000, -9900000, -9900000, -9900000, -9900000, -9900000 },
                             host.Data("A2D_Analog").Take(10).ToArray());
            }
            finally
            {
                if (host != null)
                    host.Stop();
                // Deleted after Stop, and even when the test fails, so no replay file stays beside
                // the driver to appear in a later GetDemoFiles list.
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingReplayFileIsReported()
        {
            InstrumentHost host = Start(Config("<Parameter name=\"DemoMode\">3</Parameter><Parameter name=\"DemoFile\">xunit_no_such_file</Parameter>"));
            try
            {
                // A missing replay file does not make Start throw; it is reported as a Warning
                // naming the file with the .a2d extension added.
                Assert.Contains(host.AuditTrail, e => e.StartsWith("Warning") && e.Contains("Cannot open the replay file") && e.Contains("xunit_no_such_file.a2d"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void RelayCloseWithDurationSwitchesBackAfterIt()
        {
            InstrumentHost host = Start(Config(SineWave));
            try
            {
                host.Execute("run A2D_Relay3.Close Duration=3");
                // The demo box reports relay changes about once a second.
                host.Execute("wait 1.5");
                // Checked at 1.5 s and again at 5 s, either side of the 3 s Duration with a
                // second's margin for the box's reports.
                Assert.Equal("Closed", host.Execute("get A2D_Relay3.State"));
                host.Execute("wait 3.5");
                Assert.Equal("Open", host.Execute("get A2D_Relay3.State"));
                // Relay 8 is set through the A2D device's Relay8 property, where 1 closes it; the
                // demo box thus has at least eight relays, unlike a box below serial number 15000.
                host.Execute("set A2D.Relay8=1");
                host.Execute("wait 1.2");
                Assert.Equal("Closed", host.Execute("get A2D_Relay8.State"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void RelaysAndInputsFollowTheirSharingModes()
        {
            // Ready signal off frees relay 1; relay 5 becomes a port, input 6 a port, input 7 unused.
            InstrumentHost host = Start(Config(SineWave +
                "<Parameter name=\"SendReadySignal\">False</Parameter>" +
                "<Parameter name=\"AcquisitionMode_Relay5\">1</Parameter>" +
                "<Parameter name=\"AcquisitionMode_Input6\">1</Parameter>" +
                "<Parameter name=\"AcquisitionMode_Input7\">2</Parameter>"));
            try
            {
                Assert.Equal("Open", host.Execute("get A2D_Relay1.State"));
                Assert.Throws<ArgumentException>(() => host.Execute("get A2D_Relay2.State"));
                // An input left as a device reads Low on the idle demo box.
                Assert.Equal("Low", host.Execute("get A2D_Input8.State"));
                Assert.Equal("Low", host.Execute("get A2D.Input7"));
                // An unused input keeps its A2D.Input7 property but has no device of its own; a
                // port input likewise has no device.
                Assert.Throws<ArgumentException>(() => host.Execute("get A2D_Input7.State"));
                Assert.Throws<ArgumentException>(() => host.Execute("get A2D_Input6.State"));
                // Relay 5 in port mode still accepts Close, and its state is read through the A2D
                // device after the box's next report.
                host.Execute("run A2D_Relay5.Close");
                host.Execute("wait 1.2");
                Assert.Equal("Closed", host.Execute("get A2D.Relay5"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void PortAcquisitionRefusesARateChangeWhileRunning()
        {
            InstrumentHost host = Start(Config(SineWave + "<Parameter name=\"AcquisitionMode\">1</Parameter>"));
            try
            {
                host.Execute("run A2D_ADC.DataCollectionRate 5");
                host.Execute("run A2D_ADC.AcquisitionOn");
                Assert.Equal("Port acquiring", host.Execute("get A2D.State"));
                // A rate change while the port acquires does not make Execute throw; it is refused
                // with an Error in the audit trail, checked after acquisition stops.
                host.Execute("run A2D_ADC.DataCollectionRate 10");
                host.Execute("run A2D_ADC.AcquisitionOff");
                Assert.Equal("Idle", host.Execute("get A2D.State"));
                Assert.Contains(host.AuditTrail, e => e.StartsWith("Error") && e.Contains("cannot be changed while the port is acquiring"));
            }
            finally
            {
                host.Stop();
            }
        }
        [Fact]
        public void SampleRunWaitsForTheInjectionAndAcquires()
        {
            InstrumentHost host = Start(Config(SineWave + "<Parameter name=\"InstrumentId\">1</Parameter>"));
            try
            {
                // Times are in minutes: acquisition runs from 0.02 to 0.07 min, 0.05 min = 3 s,
                // which at 10 Hz gives enough points for the check below despite the first block
                // arriving about a second late.
                host.RunProgram(new[]
                {
                    "0 set A2D_Analog.Data_Collection_Rate=10",
                    "0 broadcast Sample",
                    "0.001 broadcast WaitInjectA2D",
                    "0.002 run A2D.Inject",
                    "0.004 broadcast InjectionResponse",
                    "0.02 run A2D_Analog.AcquisitionOn",
                    "0.07 run A2D_Analog.AcquisitionOff",
                });
                // The demo box presses its start button while the channel waits for the injection.
                Assert.Contains(host.AuditTrail, e => e == "Message A2D: inject response");
                Assert.True(host.Data("A2D_Analog").Count >= 10);
                // Post-run is the channel's state after a program's acquisition ends, unlike
                // Monitoring when AcquisitionOn is run outside a program.
                Assert.Equal("Post-run", host.Execute("get A2D_Analog.State"));
                Assert.DoesNotContain(host.AuditTrail, e => e.StartsWith("Error") || e.StartsWith("Abort"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void SampleRunWithoutAnyPointAborts()
        {
            InstrumentHost host = Start(Config(SineWave + "<Parameter name=\"InstrumentId\">1</Parameter>"));
            try
            {
                // The demo box delivers its first block about a second after the start.
                host.RunProgram(new[] { "0 run A2D_Analog.AcquisitionOn", "0.005 run A2D_Analog.AcquisitionOff" });
                Assert.Contains("Abort A2D_Analog: No data points were acquired.", host.AuditTrail);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void PreflightReportsStepsOutOfOrder()
        {
            InstrumentHost host = Start(Config(SineWave + "<Parameter name=\"InstrumentId\">1</Parameter>"));
            try
            {
                // Both programs run on the same host; the first gives the voltage range and AcqOff
                // errors, the remaining entries come from the second.
                host.RunProgram(new[] { "0.01 set A2D_Analog.VoltageRange=5", "0.02 run A2D_Analog.AcquisitionOff" });
                host.RunProgram(new[] { "0.01 run A2D_Analog.AcquisitionOn", "0.02 set A2D_Analog.Data_Collection_Rate=3" });
                // Message entries are filtered out, and Assert.Equal on arrays checks both count
                // and order, so any new, missing or reordered preflight entry fails this test.
                Assert.Equal(new[]
                {
                    "Error A2D: The voltage range can only be set at the start of the program (retention time 0 or earlier).",
                    "Error A2D: AcqOff is used without AcqOn.",
                    "Warning A2D: AcqOn comes before the data collection rate is set; the current rate is used.",
                    "Error A2D: The data collection rate cannot be changed after AcqOn.",
                    "Error A2D_Analog: 3 Hz is not a valid data collection rate.",
                    "Error A2D: The acquisition time is negative.",
                    "Warning A2D: The data collection rate is set less than 0.01 min before AcqOn; it may not be in effect when the acquisition starts.",
                }, host.AuditTrail.Where(e => !e.StartsWith("Message")).ToArray());
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
