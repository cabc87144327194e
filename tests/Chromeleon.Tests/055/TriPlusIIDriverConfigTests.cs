/*
 * Builds a DDK configuration string for one TriPlusRSH_Autosampler device, with DataInfo, Device
 * Name and ConfigurationSettings parameters. It sets that string on a DriverConfig through
 * IConfigurationPlugin and checks the report and connect information. The configuration
 * DriverConfig gives back is then fed to a second instance.
 */
using System;
using Brimerel.TriPlusII.CmDDK;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;
using Mivotor.Chromeleon.DDK;
using TriPlusII.CmDDK.Common;
using Xunit;

namespace Brimerel.TriPlusII.CmDDK.Tests
{
    public class DriverConfigTests
    {
        static string Configuration(string deviceName, TriPlusIIConfigurationData data)
        {
            var device = new DeviceValue { Name = "TriPlusRSH_Autosampler" };
            // Parameter values are the string forms of the data objects.
            device.Parameters.Add(new DeviceParameterValue { Name = "DataInfo", Value = data.ToString() });
            device.Parameters.Add(new DeviceParameterValue { Name = "Device Name", Value = deviceName });
            device.Parameters.Add(new DeviceParameterValue { Name = "ConfigurationSettings", Value = new ConfigurationSettingsValue().ToString() });
            var configuration = new ConfigurationValue();
            configuration.Driver.Devices = new[] { device };
            return configuration.ToString();
        }

        [Fact]
        public void ConfigurationIsReadReportedAndWrittenBack()
        {
            var data = new TriPlusIIConfigurationData { IPAddressString = "127.0.0.1", IsReadBarcode = true };
            var config = new DriverConfig();
            var plugin = (IConfigurationPlugin)config;

            plugin.Configuration = Configuration("RSH 1", data);

            // The report starts with a tab, the device name line and CRLF.
            Assert.StartsWith("\tDevice Name: RSH 1\r\n\t", plugin.ConfigurationReport);
            Assert.Contains("127.0.0.1", plugin.ConfigurationReport);
            // Connect info is the IP address, a dash and the instrument mode's text.
            Assert.Equal("127.0.0.1-" + EnumToStringUtility.EnumToString(data.InstrumentMode), ((IConfigurationDescriptors)config).ConnectInfo);

            var reread = new DriverConfig();
            ((IConfigurationPlugin)reread).Configuration = plugin.Configuration;
            // After the round trip the name reads "RSH_1", because the space was replaced when the
            // configuration was written back.
            Assert.StartsWith("\tDevice Name: RSH_1", ((IConfigurationPlugin)reread).ConfigurationReport);
        }

        [Fact]
        public void AnEmptyConfigurationIsRefused()
        {
            // An empty configuration string throws.
            Assert.ThrowsAny<Exception>(() => ((IConfigurationPlugin)new DriverConfig()).Configuration = "");
        }
    }
}
