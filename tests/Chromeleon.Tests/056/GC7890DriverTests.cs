/*
 * Loads GC7890Driver.dll from the test assembly's folder into an InstrumentHost and runs it
 * against the simulated GC that DemoConfig describes. Each test derives its configuration from
 * DemoConfig by string replacement, changing the channel port, version, detector type,
 * communication type or EPC installation. It then checks what Execute and SendReceive return, the
 * host's audit trail, its log text or the FID data. Start connects as part of starting, so tests
 * whose start must fail build the host themselves and can still call Stop in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace GC7890Driver.Tests
{
    /// <summary>The GC7890 driver loaded by the stand-in instrument host, on the simulated GC.</summary>
    public class GC7890DriverTests
    {
        /// <summary>
        /// CodeBase gives the assembly's original location even when it runs from a shadow copy;
        /// LocalPath turns that file URI into a path.
        /// </summary>
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(GC7890DriverTests).Assembly.CodeBase).LocalPath);

        /// <summary>The main device, the oven and the front FID of the simulated GC (as 056/GC7890Demo.xml).</summary>
        private const string DemoConfig =
            "<GC7890Configuration Version=\"3\">" +
            "<Main><ExtendedConfiguration><DeviceName>GC</DeviceName><Installed>true</Installed>" +
            "<InstalledOnInstrument>Front</InstalledOnInstrument><FrontInstrument>1</FrontInstrument>" +
            "<SignalSinkIP>127.0.0.1</SignalSinkIP><PressureUnit>bar</PressureUnit>" +
            "<CommunicationType>Simulation</CommunicationType></ExtendedConfiguration></Main>" +
            "<Oven><ExtendedConfiguration><DeviceName>Oven</DeviceName><Installed>true</Installed>" +
            "<InstalledOnInstrument>Front</InstalledOnInstrument><CryoType>NONE</CryoType><MinTemperature>-80</MinTemperature>" +
            "<MaxTemperature>450</MaxTemperature><MaxTemperatureRate>120</MaxTemperatureRate>" +
            "<MaxEquilibrationTime>999.99</MaxEquilibrationTime></ExtendedConfiguration></Oven>" +
            "<Detector><ExtendedConfiguration><DeviceName>FID</DeviceName><Installed>true</Installed>" +
            "<InstalledOnInstrument>Front</InstalledOnInstrument><Location>Front</Location><TypeID>FID</TypeID>" +
            "<ChannelRef_0>FrontSignal</ChannelRef_0><MaxTemp>450</MaxTemp><MaxFuel>100</MaxFuel><MaxUtil>800</MaxUtil>" +
            "<MaxMakeup>100</MaxMakeup><MaxLitOffset>10</MaxLitOffset></ExtendedConfiguration>" +
            "<EPCConfig><ExtendedConfiguration><Installed>true</Installed></ExtendedConfiguration></EPCConfig></Detector>" +
            "<Channel><ExtendedConfiguration><ChannelInfoID>FrontSignal</ChannelInfoID><ChannelFactor>1</ChannelFactor>" +
            "<ChannelUnit>pA</ChannelUnit><Port>9602</Port></ExtendedConfiguration></Channel>" +
            "</GC7890Configuration>";

        /// <summary>
        /// Each call loads a fresh driver instance.
        /// </summary>
        private static IDriver Load()
        {
            return InstrumentHost.LoadDriver(Path.Combine(Folder, "GC7890Driver.dll"));
        }

        private static InstrumentHost Start(string configuration, TextWriter log = null)
        {
            // Without a log writer, the host writes into a StringWriter nobody reads.
            var host = new InstrumentHost(log ?? new StringWriter());
            host.Start(Load(), configuration);
            return host;
        }

        private static string Decode(string encoded)
        {
            var doc = new XmlDocument();
            doc.LoadXml(encoded);
            // The document element's text is base64 of the configuration's UTF-8 bytes, decoded
            // back to XML text.
            return Encoding.UTF8.GetString(Convert.FromBase64String(doc.DocumentElement.InnerText));
        }

        [Fact]
        public void ConfigurationIsReadFromTheGCAndKeptEncoded()
        {
            InstrumentHost host = Start(DemoConfig);
            try
            {
                // The request separates its name and arguments with '#'; the answer is the encoded
                // configuration.
                string fromGC = host.SendReceive("RetrieveConfiguration#Simulation#0");
                Assert.StartsWith("<EncodedConfiguration>", fromGC);
                Assert.Contains("<TypeID>FID</TypeID>", Decode(fromGC));

                // The driver hands its configuration out encoded and takes the encoded form back.
                string stored = host.Driver.Configuration;
                Assert.Contains("<DeviceName>Oven</DeviceName>", Decode(stored));
                IDriver other = Load();
                // A second driver given the stored string is expected to hand back the same
                // string.
                other.Configuration = stored;
                Assert.Equal(stored, other.Configuration);
                // The default version equals DemoConfig's Version attribute, and an unknown
                // request gives an empty answer.
                Assert.Equal("3", host.SendReceive("DefaultConfigVersion"));
                Assert.Equal("", host.SendReceive("NoSuchRequest"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConnectsToTheSimulatedGCAndFollowsItsStatus()
        {
            var text = new StringWriter();
            // Driver threads write the log while the test reads it.
            var log = TextWriter.Synchronized(text);
            InstrumentHost host = Start(DemoConfig, log);
            try
            {
                Assert.True(host.Connected);
                Assert.Equal("SIM-7890-0001", host.Execute("get GC.SerialNumber"));
                Assert.Equal("A.01.12", host.Execute("get GC.FirmwareVersion"));
                // Waits before reading the status below.
                host.Execute("wait 1.5");
                // The oven's actual temperature (standard property on the GC device) comes from the GC's status.
                Assert.Equal("35", host.Execute("get GC.Temperature.IsController"));
            }
            finally
            {
                host.Stop();
            }
            // TextWriter.Synchronized locks on the writer it returns, so locking log keeps driver
            // threads from writing while the text is read; "disconnected" comes from stopping the
            // host.
            lock (log) Assert.Contains("disconnected", text.ToString());
        }

        [Fact]
        public void PrivilegeLevelCommandIsRefusedForUnknown()
        {
            InstrumentHost host = Start(DemoConfig);
            try
            {
                // Level 2 is expected to pass without that audit entry, while Level 0 is refused
                // as Unknown.
                host.Execute("run GC.PrivilegeLevel Level=2");
                Assert.DoesNotContain(host.AuditTrail, e => e.Contains("Privilege level not set"));
                host.Execute("run GC.PrivilegeLevel Level=0");
                Assert.Contains(host.AuditTrail, e => e.Contains("Privilege level not set: Unknown"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void RunDownloadsTheMethodAndAcquiresTheFidSignal()
        {
            // Each acquiring test moves the channel port off 9602 to a port no other test uses.
            InstrumentHost host = Start(DemoConfig.Replace("<Port>9602</Port>", "<Port>9611</Port>"));
            try
            {
                // A sample run: the oven setpoint goes to the GC with the method, the injection waits
                // until the GC is ready and starts its run, and the FID streams its signal from then.
                host.RunProgram(new[]
                {
                    "0 set GC.Temperature.SetPoint=45",
                    "0 run FID.AcquisitionOn",
                    "0 broadcast Inject",
                    "0.08 run FID.AcquisitionOff",
                });
                // After the run, the oven's actual temperature is expected to be at the 45 set
                // point.
                Assert.Equal("45", host.Execute("get GC.Temperature.IsController"));
                var data = host.Data("FID");
                // 50 points a second for about 4.8 s; the peaks rise far above the 2 pA baseline.
                Assert.InRange(data.Count, 150, 260);
                Assert.True(data.Max() > 10 * data.Min());
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void DataCollectionRateStaysDuringAnAcquisition()
        {
            InstrumentHost host = Start(DemoConfig.Replace("<Port>9602</Port>", "<Port>9612</Port>"));
            try
            {
                host.RunProgram(new[]
                {
                    "0 run FID.AcquisitionOn",
                    "0 broadcast Inject",
                    "0.02 set FID.Data_Collection_Rate=20",
                    "0.03 run FID.AcquisitionOff",
                });
                // The set at 0.02 min falls inside the acquisition, so the rate keeps its 50, and
                // two audit entries explain the refusal.
                Assert.Equal("50", host.Execute("get FID.Data_Collection_Rate"));
                Assert.Contains(host.AuditTrail, e => e.Contains("DCRMode has to be switched before acquisition off"));
                Assert.Contains(host.AuditTrail, e => e.Contains("DataCollectionRate can not be set during acquisition"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void FidWithoutGasControlsStillChecksItsFlameAtAcquisition()
        {
            // Without EPC the FID has no fuel or utility flow control.
            string noEpc = DemoConfig.Replace("<Port>9602</Port>", "<Port>9614</Port>")
                .Replace("<EPCConfig><ExtendedConfiguration><Installed>true</Installed>", "<EPCConfig><ExtendedConfiguration><Installed>false</Installed>");
            InstrumentHost host = Start(noEpc);
            try
            {
                // The flame is off when acquisition starts, so a FID warning naming the flame is
                // expected.
                host.RunProgram(new[]
                {
                    "0 set FID.Flame=Off",
                    "0 run FID.AcquisitionOn",
                    "0 broadcast Inject",
                    "0.02 run FID.AcquisitionOff",
                });
                Assert.Contains(host.AuditTrail, e => e.StartsWith("Warning FID:") && e.Contains("Flame"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void OlderConfigurationIsUpdatedAndConnects()
        {
            // A version 2 configuration is accepted, and the driver's stored configuration is
            // rewritten as version 3.
            InstrumentHost host = Start(DemoConfig.Replace("Version=\"3\"", "Version=\"2\""));
            try
            {
                Assert.True(host.Connected);
                Assert.Contains("Version=\"3\"", Decode(host.Driver.Configuration));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConfigurationOfAnotherDetectorDoesNotConnect()
        {
            // Built directly because Start would throw before returning a host; Stop still runs in
            // finally.
            var host = new InstrumentHost(new StringWriter());
            string tcd = DemoConfig.Replace("<TypeID>FID</TypeID>", "<TypeID>TCD</TypeID>");
            // The configuration says TCD while the simulated GC reports a FID, so start fails with
            // a mismatch.
            Exception error = Assert.ThrowsAny<Exception>(() => host.Start(Load(), tcd));
            try
            {
                Assert.StartsWith("The GC7890 Configuration does not match", error.Message);
                Assert.Contains(host.AuditTrail, e => e.Contains("configured 'TCD', found 'FID'"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void NewerConfigurationVersionIsRefusedAtConnect()
        {
            var host = new InstrumentHost(new StringWriter());
            // Version 4 is newer than the 3 the driver knows, so it is refused with an error
            // entry.
            string newer = DemoConfig.Replace("Version=\"3\"", "Version=\"4\"");
            Exception error = Assert.ThrowsAny<Exception>(() => host.Start(Load(), newer));
            try
            {
                Assert.Contains("is more recent than the GC Unit version", error.Message);
                Assert.Contains(host.AuditTrail, e => e.StartsWith("Error") && e.Contains("revision number"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void NoGCOnTheNetworkFailsToConnect()
        {
            var host = new InstrumentHost(new StringWriter());
            // An IP address in place of Simulation makes the driver look for a GC on the network.
            string network = DemoConfig.Replace("<CommunicationType>Simulation</CommunicationType>", "<CommunicationType>127.0.0.1</CommunicationType>");
            Exception error = Assert.ThrowsAny<Exception>(() => host.Start(Load(), network));
            try
            {
                Assert.StartsWith("Failed to connect to the device", error.Message);
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void PointsInPicoampereAreKeptAndShownAsTheDriverGivesThem()
        {
            var text = new StringWriter();
            var log = TextWriter.Synchronized(text);
            InstrumentHost host = Start(DemoConfig.Replace("<Port>9602</Port>", "<Port>9613</Port>"), log);
            try
            {
                host.RunProgram(new[] { "0 run FID.AcquisitionOn", "0 broadcast Inject", "0.02 run FID.AcquisitionOff" });
                // Before its peaks the simulated FID gives a 2 pA baseline.
                Assert.InRange(host.Data("FID")[0], 1.95, 2.05);
            }
            finally
            {
                host.Stop();
            }
            string line;
            // Takes the first log line starting "data FID: +"; it must show the last value with
            // two decimals, as 2.0x pA.
            lock (log) line = text.ToString().Split('\n').First(l => l.StartsWith("data FID: +"));
            Assert.Matches(@"last 2\.0\d pA", line);
        }
    }
}
