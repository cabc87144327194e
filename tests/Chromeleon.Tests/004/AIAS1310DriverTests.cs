/*
 * Runs the autosampler driver in an InstrumentHost on its simulated sampler and checks connection,
 * configuration requests, commands and the inject cycle. It also builds and parses protocol frames
 * directly through the command classes. The tests follow the driver's state machine by searching
 * the audit trail for transition messages such as "A ---> B", and by polling the Ready property.
 * WaitFor throws with the whole audit trail when its time runs out. The last test runs the host
 * executable as a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.AIAS1310.AIAS1310;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentHost;
using Mivotor.Common.LogicUtil.TrayLayout;
using Xunit;

namespace Brimerel.AIAS1310.AIAS1310.Tests
{
    /// <summary>The autosampler driver loaded by the stand-in instrument host, on its simulated sampler.</summary>
    public class AIAS1310DriverTests
    {
        /// <summary>
        /// The driver DLL, the host executable and the relative configuration path are all resolved
        /// from the test assembly's folder.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(AIAS1310DriverTests).Assembly.CodeBase).LocalPath);

        private static string Config(bool simulation, string port = "&lt;none&gt;")
        {
            return "<Configuration><Driver>" +
                "<Parameter name=\"Simulation Mode\">" + simulation + "</Parameter><Parameter name=\"Debug Mode\">False</Parameter>" +
                "<Communication><Parameter name=\"PortType\">serial</Parameter><Parameter name=\"Port\">" + port + "</Parameter>" +
                "<Parameter name=\"ExternalGenericPort\">&lt;none&gt;</Parameter></Communication>" +
                "<Device name=\"MainDevice\"><Parameter name=\"Device Name\">Sampler</Parameter><Parameter name=\"SyringeVolume\">10</Parameter>" +
                "<Parameter name=\"TrayType\">105</Parameter><Parameter name=\"FirmwareVersion\">00.00</Parameter>" +
                "<Parameter name=\"MissingVialTreatment\">0</Parameter></Device></Driver></Configuration>";
        }

        /// <summary>
        /// The request name comes before "#" and the XML after it. It sends tray type 8, an empty
        /// firmware version and Success True, so the reply shows what the driver filled in from the
        /// sampler.
        /// </summary>
        private static string FirmwareRequest(bool simulation, string port)
        {
            return "GetDeviceParameters#<GetFirmwareParameters><Communication><Parameter name=\"Port\">" + port + "</Parameter>" +
                "<Parameter name=\"Simulation Mode\">" + simulation + "</Parameter><Parameter name=\"ExternalGenericPort\">&lt;none&gt;</Parameter>" +
                "<Parameter name=\"PortType\">serial</Parameter></Communication><FirmwareParameters><Parameter name=\"TrayType\">8</Parameter>" +
                "<Parameter name=\"FirmwareVersion\"></Parameter><Parameter name=\"Success\">True</Parameter>" +
                "<Parameter name=\"ErrorMessage\"></Parameter></FirmwareParameters></GetFirmwareParameters>";
        }

        /// <summary>
        /// No InstrumentMap is set, so every host here uses the host's default.
        /// </summary>
        private static InstrumentHost Start(string configuration)
        {
            var host = new InstrumentHost(new StringWriter());
            host.Start(InstrumentHost.LoadDriver(Path.Combine(Folder, "Brimerel.AIAS1310.AIAS1310.dll")), configuration);
            return host;
        }

        /// <summary>Starts on the simulated sampler and waits until the driver reports Ready.</summary>
        private static InstrumentHost StartReady()
        {
            // Connecting is asynchronous, so the test waits up to 10 s for Ready before any other
            // test step runs.
            InstrumentHost host = Start(Config(true));
            WaitFor(host, () => host.GetValue("Sampler.Ready") == "Ready", 10);
            return host;
        }

        /// <summary>
        /// Checks the condition every 100 ms. It throws only when the condition is still false
        /// after the given time has passed, and puts the audit trail in the message to show where
        /// the state machine stopped.
        /// </summary>
        private static void WaitFor(InstrumentHost host, Func<bool> condition, double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException(string.Join("\n", host.AuditTrail));
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Matches a substring anywhere in any audit line, so messages may carry prefixes.
        /// </summary>
        private static bool Audited(InstrumentHost host, string text)
        {
            return host.AuditTrail.Any(line => line.Contains(text));
        }

        [Fact]
        public void ConnectReadsTheSampler()
        {
            InstrumentHost host = StartReady();
            try
            {
                // These values come from the simulated sampler, not from the configuration's
                // FirmwareVersion of 00.00.
                Assert.Equal("03.05", host.GetValue("Sampler.FirmwareVersion"));
                Assert.Equal("105_vials", host.GetValue("Sampler.TrayType"));
                Assert.Equal("SamplerStandby", host.GetValue("Sampler.FirmwareState"));
                // firmware 03.05 or newer gets the dual injection mode at connect
                Assert.Equal("IfNoAsIsInStandby", host.GetValue("Sampler.ModeDualInjectionSynchronization"));
                // the tray's description, published where the clients (sequence editor, report) read it, as their parser reads it
                var tray = new RackDescription(host.GetValue("Sampler._TrayDescription"));
                // Tube physical names must be "1" to "105" in order, which checks both the tube
                // count and their order.
                Assert.Equal(Enumerable.Range(1, 105).Select(n => n.ToString()), tray.Tubes.Select(tube => tube.PhysicalName));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConnectWithoutPortFails()
        {
            // The host is not stopped here, because Start throws before the driver is running.
            var host = new InstrumentHost(new StringWriter());
            Exception e = Assert.ThrowsAny<Exception>(() =>
                host.Start(InstrumentHost.LoadDriver(Path.Combine(Folder, "Brimerel.AIAS1310.AIAS1310.dll")), Config(false)));
            // With simulation off and the escaped default port, connecting fails with this exact
            // message.
            Assert.Equal("The communication port is none or empty.", e.Message);
        }

        [Fact]
        public void ConfigurationExchangeReadsTrayAndFirmware()
        {
            InstrumentHost host = StartReady();
            try
            {
                // In simulation mode the port COM1 is not opened, and the reply shows tray 105 and
                // firmware 03.05 in place of the request's 8 and empty version.
                string answer = host.SendReceive(FirmwareRequest(true, "COM1"));
                Assert.Contains("<Parameter name=\"TrayType\">105</Parameter>", answer);
                Assert.Contains("<Parameter name=\"FirmwareVersion\">03.05</Parameter>", answer);
                Assert.Contains("<Parameter name=\"Success\">True</Parameter>", answer);

                // With simulation off, the driver tries to open a port that does not exist, and
                // reports failure and the port name inside the XML reply instead of throwing.
                answer = host.SendReceive(FirmwareRequest(false, "/dev/ttyAIAS1310none"));
                Assert.Contains("<Parameter name=\"Success\">False</Parameter>", answer);
                Assert.Contains("Cannot open the connection: /dev/ttyAIAS1310none", answer);
                // Unlike the failed reply of some other drivers, an unknown request here gets an
                // empty string.
                Assert.Equal("", host.SendReceive("NoSuchRequest"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void CommandsSetPositionAndWash()
        {
            InstrumentHost host = StartReady();
            try
            {
                host.Set("Sampler.Position", "7");
                // Setting the position passes through a parameter-processing state, so the test
                // waits for the transition back to ConnectedAndReady as well as for Ready.
                WaitFor(host, () => Audited(host, "ProcessingParameter ---> ConnectedAndReady") && host.GetValue("Sampler.Ready") == "Ready", 5);
                Assert.Equal("7", host.GetValue("Sampler.Position"));
                Assert.False(Audited(host, "Command error") || Audited(host, "refused"));

                host.Run("Sampler.Wash");
                // A wash leaves through a wait for firmware standby, which can take longer than a
                // position change, hence the 15 s limit.
                WaitFor(host, () => Audited(host, "WaitForFirmwareStandby ---> ConnectedAndReady") && host.GetValue("Sampler.Ready") == "Ready", 15);
                Assert.True(Audited(host, "ConnectedAndReady ---> WashRunning"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void AirVolumeIsRoundedUpToTheNextStep()
        {
            InstrumentHost host = StartReady();
            try
            {
                // 0.12 is not a valid air volume, so a direct set rounds it up to 0.2 and records
                // the rounding in the audit trail.
                host.Set("Sampler.AirVolume", "0.12");
                WaitFor(host, () => host.GetValue("Sampler.AirVolume") == "0.2", 5);
                Assert.True(Audited(host, "The air volume will be rounded to the next upper valid value: 0.20"));

                // in a method the same value fails the ready check
                host.RunProgram(new[] { "0 set Sampler.AirVolume=0.12" });
                // Inside a program the value is caught by the ready check, whose message says the
                // value "needs to be" rounded instead of "will be".
                Assert.True(Audited(host, "The air volume needs to be rounded to the next upper valid value: 0.20"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void InjectCycleRunsThroughInjectedToStandby()
        {
            InstrumentHost host = StartReady();
            try
            {
                host.Set("Sampler.Position", "3");
                WaitFor(host, () => host.GetValue("Sampler.Ready") == "Ready", 5);
                host.Run("Sampler.Inject");
                // Injection ends with the "Stop RunInjecting" message, and Ready must return after
                // it, so the test waits for both.
                WaitFor(host, () => Audited(host, "Stop RunInjecting") && host.GetValue("Sampler.Ready") == "Ready", 25);

                var trail = host.AuditTrail.ToList();
                int injected = trail.FindIndex(l => l.Contains("--> SamplerInjected"));
                int response = trail.FindIndex(l => l.Contains("inject response"));
                int standby = trail.FindLastIndex(l => l.Contains("SamplerInjected --> SamplerStandby"));
                // FindIndex returns −1 when nothing matches. The order check therefore also fails
                // if a message is missing: the firmware reaches SamplerInjected, then the inject
                // response is logged, then the last SamplerInjected to SamplerStandby follows.
                Assert.True(injected >= 0 && injected < response && response < standby, string.Join("\n", trail));
                Assert.True(Audited(host, "InjectRunning ---> Injected"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void InjectVolumeIsScaledOnceForTheHalfMicrolitreSyringe()
        {
            // The driver keeps the syringe size in the registry under the device name: a name of its own.
            InstrumentHost host = Start(Config(true).Replace(">Sampler<", ">Syringe05<"));
            try
            {
                // After the device name is replaced, every property path uses Syringe05 in place
                // of Sampler.
                WaitFor(host, () => host.GetValue("Syringe05.Ready") == "Ready", 10);
                // A 0.5 µl syringe makes the driver scale volumes. Reading back the requested 0.2
                // after the inject shows the scaling was not applied twice.
                host.Set("Syringe05.SyringeVolume", "0.5");
                WaitFor(host, () => host.GetValue("Syringe05.Ready") == "Ready", 5);
                host.Run("Syringe05.Inject", "Volume=0.2");
                WaitFor(host, () => Audited(host, "Stop RunInjecting") && host.GetValue("Syringe05.Ready") == "Ready", 25);
                Assert.Equal("0.2", host.GetValue("Syringe05.Volume"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void StopInjectInterruptsTheInjection()
        {
            InstrumentHost host = StartReady();
            try
            {
                host.Run("Sampler.Inject");
                // StopInject is sent while the firmware waits in SamplerWaitingGCReady, which is
                // before the injection itself.
                WaitFor(host, () => host.GetValue("Sampler.FirmwareState") == "SamplerWaitingGCReady", 10);
                host.Run("Sampler.StopInject");
                WaitFor(host, () => Audited(host, "Stop RunStopping") && host.GetValue("Sampler.Ready") == "Ready", 30);
                // The audit text, with its spelling, is matched exactly as the driver writes it.
                Assert.True(Audited(host, "ExecuteWaitForFimeareInjected()  --> interrupted by UrgentInsert"));
                // An interrupted injection must never log the inject response.
                Assert.False(Audited(host, "inject response"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void StopInjectInAMethodIsRefused()
        {
            InstrumentHost host = StartReady();
            try
            {
                // In a program the command is refused with an audit message instead of being run.
                host.RunProgram(new[] { "0 run Sampler.StopInject" });
                Assert.True(Audited(host, "Do not use StopInject in a method."));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void CommandFramesFollowTheProtocol()
        {
            Assert.Equal("#000010", new GetCommand(CommandId.Position, null).GetCommandString());
            Assert.Equal("#980000", new GetCommand(CommandId.Status, null).GetCommandString());
            // volume 2.45 with factor 10 rounds half away from zero
            Assert.Equal("#200025", new SetCommand(CommandId.Volume, null).GetCommandString(2.45));
            // above the register range no command is built
            Assert.Equal("", new SetCommand(CommandId.Volume, null).GetCommandString(5.1));
            // The generator takes the vial and the cycle count as separate arguments; vial 3 and
            // 12 cycles appear as 03 and 12 in the frame.
            Assert.Equal("#370312", ((Command)new AIAS1310CommandGenerator().GenerateCommand(CommandType.Set, CommandId.PreInjectWash, null, (byte)3, (ushort)12)).GetCommandString());
        }

        [Fact]
        public void ResponsesAreCheckedBeforeUse()
        {
            var air = new GetCommand(CommandId.AirVolume, null);
            double value;
            air.SetResponseString("#210025");
            // The parameter 25 is divided by the factor 10, giving 2.5.
            Assert.Equal(StatusCommand.Success, air.ExtractResponse(out value));
            Assert.Equal(2.5, value);
            air.SetResponseString("#210031");
            // A frame with a valid form but a value of 3.1 is reported as out of range.
            Assert.Equal(StatusCommand.ResponseParamOutOfBoundary, air.ExtractResponse(out value));
            air.SetResponseString("#000021");
            // This frame is classed as a refusal.
            Assert.Equal(StatusCommand.ErrorCommandRefused, air.ExtractResponse(out value));
            air.SetResponseString("#200025");
            // A frame with a valid form that carries another command's identifier, 20 instead of
            // 21, is rejected.
            Assert.Equal(StatusCommand.ErrorResponseIdNotMatching, air.ExtractResponse(out value));
            air.SetResponseString("#21002");
            // A frame one character short is rejected before its fields are read.
            Assert.Equal(StatusCommand.ErrorLength, air.ExtractResponse(out value));

            var wash = new GetCommandPrePostInjectWash(CommandId.PreInjectWash, null);
            byte vial;
            ushort cycles;
            wash.SetResponseString("#370312");
            // The two-field parser splits 0312 into vial 3 and cycles 12.
            Assert.Equal(StatusCommand.Success, wash.ExtractResponse(out vial, out cycles));
            Assert.Equal(3, vial);
            Assert.Equal(12, cycles);
            wash.SetResponseString("#370616");
            // Out-of-range fields in a two-field response give the same status as in a one-field
            // response.
            Assert.Equal(StatusCommand.ResponseParamOutOfBoundary, wash.ExtractResponse(out vial, out cycles));
        }

        [Fact]
        public void TheCommandLineInjectsWithoutWaitingForTheConnectionFirst()
        {
            // The README's example, as a program of its own: the inject waits until the sampler has connected.
            var start = new ProcessStartInfo(Path.Combine(Folder, "Mivotor.Chromeleon.InstrumentHost.exe"),
                "Brimerel.AIAS1310.AIAS1310.dll --config ../../004/AIAS1310Simulation.xml " +
                "--set Sampler.Position=3 --set Sampler.Volume=1.5 --run Sampler.Inject --wait 15")
            { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true };
            // The configuration path is relative to WorkingDirectory, and stdout is redirected so
            // the audit lines can be checked.
            using (Process host = Process.Start(start))
            {
                // The output is read to the end before WaitForExit, so a full output pipe cannot
                // block the child process while the test waits for it.
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                // The host process must exit with code 0 and must have logged the sampler's inject
                // response, so the inject ran once the connection was up.
                Assert.Equal(0, host.ExitCode);
                Assert.Contains("audit Message Sampler: inject response", output);
            }
        }
    }
}
