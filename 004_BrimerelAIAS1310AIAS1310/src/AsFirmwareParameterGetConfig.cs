/*
 * Reads a GetFirmwareParameters XML message into properties and can write the firmware results
 * back into the same message. The constructor keeps the original text, then reads the
 * communication settings from the Communication section and the firmware results from
 * FirmwareParameters. A missing node or an unparsable value throws. GetConfigAsXmlString reloads
 * the stored text and overwrites only the TrayType, FirmwareVersion, Success and ErrorMessage
 * parameters, so port and simulation settings come out as originally received even if those
 * properties were changed.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Brimerel.AIAS1310.AIAS1310
{
    public class AsFirmwareParameterGetConfig
    {
        private string m_sXML { get; set; }
        public bool SimulationMode { get; set; }
        public UInt16 MaxSamplePosition { get; set; }

        public string ExternalGenericPort { get; set; }
        public string COMPortName { get; set; }
        public string PortType { get; set; }

        public string FirmwareVersion { get; set; }

        public bool Success { get; set; }
        public string ErrorMessage { get; set; }

        public AsFirmwareParameterGetConfig(string sXml)
        {
            m_sXML = sXml;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(sXml);

            this.COMPortName = xmlDocument.SelectSingleNode(@"GetFirmwareParameters/Communication/Parameter[@name=""Port""]").InnerText;
            this.SimulationMode = Boolean.Parse(xmlDocument.SelectSingleNode(@"GetFirmwareParameters/Communication/Parameter[@name=""Simulation Mode""]").InnerText);
            this.ExternalGenericPort = xmlDocument.SelectSingleNode(@"GetFirmwareParameters/Communication/Parameter[@name=""ExternalGenericPort""]").InnerText;
            this.PortType = xmlDocument.SelectSingleNode(@"GetFirmwareParameters/Communication/Parameter[@name=""PortType""]").InnerText;

            // TrayType feeds MaxSamplePosition here, and GetConfigAsXmlString writes it back from
            // that property.
            this.MaxSamplePosition = System.Convert.ToUInt16(xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""TrayType""]").InnerText);
            this.FirmwareVersion = xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""FirmwareVersion""]").InnerText;

            this.Success = Boolean.Parse(xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""Success""]").InnerText);
            this.ErrorMessage = xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""ErrorMessage""]").InnerText;
            
        }

        public string GetConfigAsXmlString()
        {

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(this.m_sXML);

            xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""TrayType""]").InnerText = MaxSamplePosition.ToString(CultureInfo.InvariantCulture);
            xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""FirmwareVersion""]").InnerText = FirmwareVersion;

            // Boolean.ToString writes "True" or "False", which the constructor's Boolean.Parse
            // reads back.
            xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""Success""]").InnerText = this.Success.ToString();
            xmlDocument.SelectSingleNode(@"GetFirmwareParameters/FirmwareParameters/Parameter[@name=""ErrorMessage""]").InnerText = this.ErrorMessage;

            // OuterXml is already a string, and String.ToString with a culture returns the same
            // text.
            return xmlDocument.OuterXml.ToString(CultureInfo.InvariantCulture);
        }

 
    }
}
