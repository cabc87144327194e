using System.Text;
using System.Xml;
using Agilent.InstrumentControl.Framework;
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Gives the device name for a module of the instrument: the name the driver configuration assigns to
    /// the module (SubDevices/Device with "Device Name" and "Injector ID", the ID being the module's
    /// DeviceID), otherwise the module's display name with every character that a symbol name cannot hold
    /// replaced by '_'.
    /// </summary>
    internal class DeviceNameMapper
    {
        private readonly XmlDocument m_driverConfiguration = new XmlDocument();
        private readonly string m_icfConfiguration;

        public DeviceNameMapper(string driverConfiguration, string icfConfiguration)
        {
            m_driverConfiguration.LoadXml(driverConfiguration);
            m_icfConfiguration = icfConfiguration;
        }

        public string DeviceNameFromDisplayName(string displayName)
        {
            using (IICConfig config = new Config())
            {
                config.Configuration = m_icfConfiguration;
                foreach (IICDeviceDescription device in config.GetDeviceDescriptions())
                {
                    if (device.DisplayName != displayName)
                        continue;
                    foreach (XmlNode node in m_driverConfiguration.SelectNodes("Configuration/Driver/SubDevices/Device"))
                    {
                        SubDevice subDevice = new SubDevice(node);
                        if (subDevice.InjectorID == device.DeviceID && subDevice.DeviceName.Length > 0)
                            return subDevice.DeviceName;
                    }
                }
            }
            StringBuilder name = new StringBuilder(displayName);
            for (int i = 0; i < name.Length; i++)
            {
                if (!char.IsLetterOrDigit(name[i]) && name[i] != '_')
                    name[i] = '_';
            }
            return name.ToString();
        }
    }
}
