using System;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.InstrumentHost;
using Xunit;

namespace Mivotor.VWD3000.Tests
{
    /// <summary>
    /// The UV detector driver loaded by the stand-in instrument host: on the simulated detector
    /// behind the USB link stand-in, and in virtual mode playing back a recorded demo file.
    /// </summary>
    public class VWD3000DriverTests
    {
        private static readonly string Folder =
            Path.GetDirectoryName(new Uri(typeof(VWD3000DriverTests).Assembly.CodeBase).LocalPath);

        /// <summary>A driver configuration with a main device "UV" and channels "UV_VIS_n".</summary>
        private static string Config(string type, string address, string virtualMode, string demoFile, params int[] channels)
        {
            string devices = "<Device id=\"main\"><Name>UV</Name><Enabled>True</Enabled></Device>" +
                string.Concat(channels.Select(i => string.Format(
                    "<Device id=\"uv_vis_{0}\"><Name>UV_VIS_{0}</Name><Enabled>True</Enabled></Device>", i)));
            return "<Configuration><Driver><General><Connection><Address>" + address + "</Address></Connection>" +
                   "<VirtualMode><State>" + virtualMode + "</State><FileName>" + demoFile + "</FileName></VirtualMode></General>" +
                   "<Detector><Type>" + type + "</Type><DACBoard>False</DACBoard><VISLamp>True</VISLamp><UVLamp>True</UVLamp>" +
                   "<AdditionalDebugInfo>False</AdditionalDebugInfo></Detector>" +
                   "<SEBoard><Available>False</Available></SEBoard><Devices>" + devices + "</Devices></Driver></Configuration>";
        }

        private static InstrumentHost Start(string configuration)
        {
            var host = new InstrumentHost(new StringWriter());
            host.Start(InstrumentHost.LoadDriver(Path.Combine(Folder, "Mivotor.VWD3000.dll")), configuration);
            return host;
        }

        /// <summary>The driver talks to the detector on its own threads: waits for a value.</summary>
        private static string WaitFor(InstrumentHost host, string property, string value)
        {
            string current = null;
            for (int i = 0; i < 100 && (current = host.GetValue(property)) != value; ++i)
                Thread.Sleep(50);
            return current;
        }

        /// <summary>Acquires on UV_VIS_1 and returns the signal in mAU.</summary>
        private static double[] Acquire(InstrumentHost host, double seconds)
        {
            host.Run("UV_VIS_1.AcquisitionOn");
            host.Wait(seconds);
            host.Run("UV_VIS_1.AcquisitionOff");
            double factor = double.Parse(host.GetValue("UV_VIS_1.SignalFactor"), System.Globalization.CultureInfo.InvariantCulture);
            return host.Data("UV_VIS_1").Select(v => Convert.ToDouble(v) * factor).ToArray();
        }

        [Fact]
        public void ConfigurationDecidesTheChannels()
        {
            InstrumentHost host = Start(Config("VWD-3400", "", "off", "", 1, 3));
            try
            {
                // Each channel starts at its own wavelength: 200 nm + 25 nm a channel.
                Assert.Equal("225", host.GetValue("UV_VIS_1.Wavelength"));
                Assert.Equal("275", host.GetValue("UV_VIS_3.Wavelength"));
                Assert.Throws<ArgumentException>(() => host.GetValue("UV_VIS_2.Wavelength"));
            }
            finally
            {
                host.Stop();
            }
            // The single-wavelength model makes only the first channel, whatever else is enabled.
            host = Start(Config("VWD-3100", "", "off", "", 1, 3));
            try
            {
                Assert.Throws<ArgumentException>(() => host.GetValue("UV_VIS_3.Wavelength"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void ConnectsToTheDetectorAndReadsItsIdentity()
        {
            InstrumentHost host = Start(Config("VWD-3400", "SIM-CONNECT", "off", "", 1));
            try
            {
                Assert.True(host.Connected);
                Assert.Equal("3.10", WaitFor(host, "UV.FirmwareVersion", "3.10"));
                Assert.Equal("SIM-0001", WaitFor(host, "UV.SerialNumber", "SIM-0001"));
                Assert.Empty(host.AuditTrail.Where(e => e.Contains("Unknown response")));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void WavelengthAndAutozeroCommandsReachTheDetector()
        {
            InstrumentHost host = Start(Config("VWD-3400", "SIM-COMMANDS", "off", "", 1, 2));
            try
            {
                WaitFor(host, "UV.FirmwareVersion", "3.10");
                host.Set("UV_VIS_2.Wavelength", "262");
                // The detector answers with all four wavelengths; only the second one changed.
                Assert.Equal("262", WaitFor(host, "UV_VIS_2.Wavelength", "262"));
                Assert.Equal("254", host.GetValue("UV_VIS_1.Wavelength"));
                host.Run("UV.Autozero");
                Assert.Equal("0.05", WaitFor(host, "UV_VIS_1.BaselineAbsorbance", "0.05"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void AcquiresTheSignalAndPlaysItBackInVirtualMode()
        {
            string demoFile = "test-" + Guid.NewGuid().ToString("N") + ".vwd3000";
            InstrumentHost host = Start(Config("VWD-3400", "SIM-ACQUIRE", "write", demoFile, 1));
            double[] signal;
            try
            {
                WaitFor(host, "UV.FirmwareVersion", "3.10");
                host.Run("UV.Autozero");
                WaitFor(host, "UV_VIS_1.BaselineAbsorbance", "0.05");
                signal = Acquire(host, 2.6);
            }
            finally
            {
                host.Stop();
            }
            // Zeroed baseline, then the 400 mAU peak at 2 s, smoothed by the low-pass filter (time
            // constant 1 s) to about 125 mAU.
            Assert.True(signal.Length > 15, "points: " + signal.Length);
            Assert.InRange(signal[0], -1.0, 1.0);
            Assert.InRange(signal.Max(), 90.0, 200.0);

            // Virtual mode plays the recorded run back; without the detector's time constant the
            // low-pass filter cannot run, so it is switched off.
            host = Start(Config("VWD-3400", "", "read", demoFile, 1));
            try
            {
                host.Set("UV.FilterType", "Off");
                double[] played = Acquire(host, 2.6);
                Assert.True(played.Length > 15, "points: " + played.Length);
                Assert.InRange(played.Max(), 350.0, 410.0);
            }
            finally
            {
                host.Stop();
                File.Delete(Path.Combine(Folder, demoFile));
            }
        }

        [Fact]
        public void BesselFilterKeepsTheSignalBounded()
        {
            InstrumentHost host = Start(Config("VWD-3400", "SIM-BESSEL", "off", "", 1));
            double[] signal;
            try
            {
                WaitFor(host, "UV.FirmwareVersion", "3.10");
                host.Run("UV.Autozero");
                WaitFor(host, "UV_VIS_1.BaselineAbsorbance", "0.05");
                host.Set("UV.FilterType", "Bessel");
                signal = Acquire(host, 2.6);
            }
            finally
            {
                host.Stop();
            }
            // The second-order filter smooths the 400 mAU peak like the low-pass one; it neither
            // amplifies the signal nor runs away.
            Assert.True(signal.Length > 15, "points: " + signal.Length);
            Assert.InRange(signal.Min(), -1.0, 1.0);
            Assert.InRange(signal.Max(), 10.0, 400.0);
        }

        [Fact]
        public void AverageOfOneChannelReachesItsSlot()
        {
            InstrumentHost host = Start(Config("VWD-3400", "SIM-AVERAGE", "off", "", 1));
            try
            {
                WaitFor(host, "UV.FirmwareVersion", "3.10");
                // The detector answers with the averages of all four channels; only B is set.
                host.Set("UV.AdcAverage_B", "7");
                Assert.Equal("7", WaitFor(host, "UV.AdcAverage_B", "7"));
                Assert.NotEqual("7", host.GetValue("UV.AdcAverage_A"));
                Assert.NotEqual("7", host.GetValue("UV.AdcAverage_C"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void LampCounterReplySetsTheLampHours()
        {
            InstrumentHost host = Start(Config("VWD-3400", "", "off", "", 1));
            try
            {
                var driver = (Mivotor.VWD3000.Driver)host.Driver;
                // Warning and limit in quarter hours, then operating and burning time as h:mm.
                driver.OnTextModeResponse(">WCnt=U,40,80,12:30,3:15\n");
                Assert.Equal("3.25", host.GetValue("UV.UVLampOnTime"));
                Assert.Empty(host.AuditTrail.Where(e => e.Contains("Unknown response")));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void HardwareBrowsingFindsTheAttachedDetector()
        {
            InstrumentHost host = Start(Config("VWD-3400", "SIM-BROWSE", "off", "", 1));
            try
            {
                Assert.Equal("<HardwareList />", host.SendReceive("<BrowseForHardware state=\"begin\" />"));
                // Each poll reports one detector found on the link, until none is left.
                string found = "", answer;
                while ((answer = host.SendReceive("<BrowseForHardware state=\"poll\" />")) != "<HardwareList />")
                    found += answer;
                Assert.Contains("<Address>SIM-BROWSE</Address><SerialNumber>SIM-0001</SerialNumber>", found);
                Assert.Equal("<HardwareList />", host.SendReceive("<BrowseForHardware state=\"end\" />"));
                // After the end of browsing a poll finds nothing.
                Assert.Equal("<HardwareList />", host.SendReceive("<BrowseForHardware state=\"poll\" />"));
                Assert.Throws<NotSupportedException>(() => host.SendReceive("<Unknown />"));
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void RepliesWithoutDirectionMarkAreRefused()
        {
            InstrumentHost host = Start(Config("VWD-3400", "", "off", "", 1));
            try
            {
                var driver = (Mivotor.VWD3000.Driver)host.Driver;
                Assert.Throws<FormatException>(() => driver.OnTextModeResponse("Run=OK\n"));
                // With the mark a reply reaches the main device: a Run reply starts the run state.
                driver.OnTextModeResponse("<Run=OK\n");
                Assert.Equal("Running", host.GetValue("UV.AcqState"));
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
