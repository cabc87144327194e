/*
 * Parses a driver configuration XML string into typed settings, all inside the constructor. Each
 * setting comes from an XPath query under Configuration/Driver, taken from the MainDevice device,
 * from the Communication section or from the driver itself. A missing node makes InnerText throw a
 * NullReferenceException, and an unparsable value makes Boolean.Parse or Convert.ToUInt16 throw,
 * so construction either fills every property or fails.
 */
using System;
using System.Xml;

namespace Brimerel.AIAS1310.AIAS1310
{
    public class AsConfigEx
    {

        /// <summary>
        /// Read from the configuration as a number; the cast at the end of the constructor does not
        /// check the range, so a value such as 2 is stored even though no member has that value.
        /// </summary>
        public enum MissingVialTreatment
        {
            SkipAndRunNextSample =0,
            AbortSequence = 1,
        };

        private string m_sConfiguration { get; set; }
        public string DeviceName { get; set; }
        public string SyringeVolume { get; set; }
        public bool SimulationMode { get; set; }
        public bool DebugMode { get; set; }
        public UInt16 MaxSamplePosition { get; set; }

        public string ExternalGenericPort { get; set; }
        public string COMPortName { get; set; }
        public string PortType { get; set; }

        public string FirmwareVersion { get; set; }

        public MissingVialTreatment MissingVialMode { get; set; }

        public AsConfigEx(string sConfiguration)
        {
            m_sConfiguration = sConfiguration;

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(sConfiguration);

            this.DeviceName = xmlDocument.SelectSingleNode(@"Configuration/Driver/Device[@name=""MainDevice""]/Parameter[@name=""Device Name""]").InnerText;
            this.COMPortName = xmlDocument.SelectSingleNode(@"Configuration/Driver/Communication/Parameter[@name=""Port""]").InnerText;
            // Boolean.Parse accepts "True" or "False" in any letter case, with surrounding white
            // space, but not "1" or "0".
            this.SimulationMode = Boolean.Parse(xmlDocument.SelectSingleNode(@"Configuration/Driver/Parameter[@name=""Simulation Mode""]").InnerText);
            this.DebugMode = Boolean.Parse(xmlDocument.SelectSingleNode(@"Configuration/Driver/Parameter[@name=""Debug Mode""]").InnerText);
            this.SyringeVolume = xmlDocument.SelectSingleNode(@"Configuration/Driver/Device[@name=""MainDevice""]/Parameter[@name=""SyringeVolume""]").InnerText;
            // MaxSamplePosition is taken from the parameter named TrayType; Convert.ToUInt16
            // throws for text that is not a whole number from 0 to 65535.
            this.MaxSamplePosition = System.Convert.ToUInt16(xmlDocument.SelectSingleNode(@"Configuration/Driver/Device[@name=""MainDevice""]/Parameter[@name=""TrayType""]").InnerText);
            this.ExternalGenericPort = xmlDocument.SelectSingleNode(@"Configuration/Driver/Communication/Parameter[@name=""ExternalGenericPort""]").InnerText;
            this.PortType = xmlDocument.SelectSingleNode(@"Configuration/Driver/Communication/Parameter[@name=""PortType""]").InnerText;

            this.FirmwareVersion = xmlDocument.SelectSingleNode(@"Configuration/Driver/Device[@name=""MainDevice""]/Parameter[@name=""FirmwareVersion""]").InnerText;

            UInt16 iDummy = System.Convert.ToUInt16(xmlDocument.SelectSingleNode(@"Configuration/Driver/Device[@name=""MainDevice""]/Parameter[@name=""MissingVialTreatment""]").InnerText);
            this.MissingVialMode = (MissingVialTreatment)iDummy;

        }
    }
}
