using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Talrelor.Acquity.Common
{
    /// <summary>Builds and adjusts the driver configuration from the default one and what the system reports.</summary>
    public class ConfigHelper : XmlHelper
    {
        private static readonly string[] PressureUnits = { "bar", "psi", "kpa", "mpa" };

        /// <summary>
        /// The mapping of the system's names to the data system's (embedded resource ending in
        /// CmTalrelorMapping.xml of the calling driver), or null.
        /// </summary>
        public string LoadCmTalrelorMapping()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("CmTalrelorMapping.xml", StringComparison.OrdinalIgnoreCase));
            return name == null ? null : GetXmlDataFromResource(assembly, name);
        }

        /// <summary>"type#serial" entries as serial number to module type; an entry without '#' is a serial number of unknown type.</summary>
        public Dictionary<string, string> GetConnectedDevicesDictionaryFromString(IEnumerable<string> devices)
        {
            var result = new Dictionary<string, string>();
            if (devices == null)
            {
                return result;
            }
            foreach (string device in devices.Where(d => !string.IsNullOrEmpty(d)))
            {
                string[] parts = device.Split('#');
                result[parts.Length > 1 ? parts[1] : parts[0]] = parts.Length > 1 ? parts[0] : string.Empty;
            }
            return result;
        }

        /// <summary>Shows every pressure property of the configuration in the system's pressure unit.</summary>
        public void UpdatePresssureUnits(Configuration config, string pressureUnit)
        {
            if (config == null || config.Driver == null || config.Driver.DeviceConfigs == null || string.IsNullOrEmpty(pressureUnit))
            {
                return;
            }
            foreach (NumericProperty property in AllNumericProperties(config.Driver.DeviceConfigs))
            {
                if (property.Unit != null && PressureUnits.Contains(property.Unit.ToLowerInvariant()))
                {
                    property.Unit = pressureUnit;
                }
            }
        }

        private static IEnumerable<NumericProperty> AllNumericProperties(IEnumerable<DeviceConfig> devices)
        {
            foreach (DeviceConfig device in devices)
            {
                foreach (NumericProperty property in device.NumericProperties ?? new List<NumericProperty>())
                {
                    yield return property;
                }
                foreach (ChannelConfig channel in device.Channels ?? new List<ChannelConfig>())
                {
                    foreach (NumericProperty property in channel.NumericProperties ?? new List<NumericProperty>())
                    {
                        yield return property;
                    }
                }
                if (device.SubModules != null)
                {
                    foreach (NumericProperty property in AllNumericProperties(device.SubModules))
                    {
                        yield return property;
                    }
                }
            }
        }

        /// <summary>
        /// A configuration for the system: the default configuration's devices whose module type
        /// the system's configuration lists (Instrument elements, attribute Type), assigned to the
        /// main device, with the plate setup the system reports.
        /// </summary>
        public Configuration ConvertConfigOldToNew(ParamtersForBuildingConfig parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            Configuration config = Deserialize<Configuration>(parameters.CmDefaultConfig);
            XmlNode system = CreateDocument(parameters.TalrelorConfig);
            if (config == null || config.Driver == null || system == null)
            {
                throw new InvalidOperationException("The default configuration or the system's configuration cannot be read.");
            }
            var types = new HashSet<string>(system.SelectNodes("//Instrument/@Type").Cast<XmlNode>().Select(n => n.Value));
            config.Driver.DeviceConfigs = (config.Driver.DeviceConfigs ?? new List<DeviceConfig>())
                .Where(d => string.IsNullOrEmpty(d.TalrelorInstrumentType) || types.Contains(d.TalrelorInstrumentType)).ToList();
            foreach (DeviceConfig device in config.Driver.DeviceConfigs)
            {
                if (config.Driver.MainDevice != null)
                {
                    device.SystemName = config.Driver.MainDevice.InstrumentName;
                }
                var sampler = device as SamplerConfig;
                if (sampler != null && !string.IsNullOrEmpty(parameters.TalrelorPlateSetup))
                {
                    sampler.SupportedPlateTypes = parameters.TalrelorPlateSetup;
                }
            }
            if (config.Driver.MainDevice != null)
            {
                config.Driver.MainDevice.NumberOfDevices = config.Driver.DeviceConfigs.Count;
            }
            return config;
        }

        /// <summary>The plate types (PlateDef elements) of the supported plates XML.</summary>
        public List<Plate> ExtractPlateDefinitionsFromXml(string xml)
        {
            var plates = new List<Plate>();
            XmlNode root = CreateDocument(xml);
            if (root != null)
            {
                foreach (XmlNode node in root.SelectNodes("//PlateDef"))
                {
                    plates.Add(XmlSerializerDeserializer.Deserialize<Plate>(node.OuterXml));
                }
            }
            return plates;
        }
    }
}
