// Stands in for the GC's driver-configuration library: the configuration XML a driver keeps (one
// entry per GC module), its version check and the configuration read back from a GC.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
  /// <summary>The settings of one module as the configuration dialog stores them (union of all modules).</summary>
  public class ExtendedConfig
  {
    public bool BCRInstalled { get; set; }
    public int BackInstrument { get; set; }
    public double ChannelFactor { get; set; }
    public string ChannelInfoID { get; set; }
    public double ChannelOffset { get; set; }
    public string ChannelRef_0 { get; set; }
    public string ChannelRef_1 { get; set; }
    public string ChannelUnit { get; set; }
    public string CommunicationType { get; set; }
    public string CryoType { get; set; }
    public string DepthDriverUnit { get; set; }
    public string DeviceName { get; set; }
    public string DwellTimeDriverUnit { get; set; }
    public int FrontInstrument { get; set; }
    public char GCSide { get; set; }
    public int Index { get; set; }
    public bool Installed { get; set; }
    public TimebaseLocation InstalledOnInstrument { get; set; }
    public string Location { get; set; }
    public double MaxCryoTimeout { get; set; }
    public double MaxDepthOffset { get; set; }
    public double MaxDiameter { get; set; }
    public double MaxDuration { get; set; }
    public double MaxDwellTime { get; set; }
    public double MaxEquilibrationTime { get; set; }
    public double MaxFilmThickness { get; set; }
    public double MaxFlow { get; set; }
    public double MaxFlowRate { get; set; }
    public double MaxFuel { get; set; }
    public double MaxGasSaverFlow { get; set; }
    public double MaxGasSaverTime { get; set; }
    public int MaxInjectCount { get; set; }
    public int MaxInjectDelay { get; set; }
    public double MaxInjectTime { get; set; }
    public double MaxLength { get; set; }
    public double MaxLitOffset { get; set; }
    public double MaxLoadTime { get; set; }
    public double MaxLoopVolume { get; set; }
    public double MaxMakeup { get; set; }
    public int MaxMultiPosition { get; set; }
    public double MaxPressure { get; set; }
    public double MaxPressureRate { get; set; }
    public double MaxPulseTime { get; set; }
    public double MaxPurgeFlow { get; set; }
    public double MaxPurgeTime { get; set; }
    public int MaxRepetition { get; set; }
    public double MaxSamplingEnd { get; set; }
    public double MaxSeptumPurgeFlow { get; set; }
    public double MaxSplitRatio { get; set; }
    public double MaxSwitchingTime { get; set; }
    public double MaxTemp { get; set; }
    public double MaxTemperature { get; set; }
    public double MaxTemperatureRate { get; set; }
    public double MaxUtil { get; set; }
    public double MaxVentEndTime { get; set; }
    public double MaxVentFlow { get; set; }
    public double MaxVentPressure { get; set; }
    public double MaxViscosityDelay { get; set; }
    public double MinCryoTimeout { get; set; }
    public double MinDepthOffset { get; set; }
    public double MinDiameter { get; set; }
    public double MinDuration { get; set; }
    public double MinDwellTime { get; set; }
    public double MinEquilibrationTime { get; set; }
    public double MinFilmThickness { get; set; }
    public double MinFlow { get; set; }
    public double MinFuel { get; set; }
    public double MinGasSaverFlow { get; set; }
    public double MinGasSaverTime { get; set; }
    public int MinInjectCount { get; set; }
    public int MinInjectDelay { get; set; }
    public double MinInjectTime { get; set; }
    public double MinLength { get; set; }
    public double MinLitOffset { get; set; }
    public double MinLoadTime { get; set; }
    public double MinLoopVolume { get; set; }
    public double MinMakeup { get; set; }
    public int MinMultiPosition { get; set; }
    public double MinPressure { get; set; }
    public double MinPulseTime { get; set; }
    public double MinPurgeFlow { get; set; }
    public double MinPurgeTime { get; set; }
    public int MinRepetition { get; set; }
    public double MinSamplingEnd { get; set; }
    public double MinSeptumPurgeFlow { get; set; }
    public double MinSplitRatio { get; set; }
    public double MinSwitchingTime { get; set; }
    public double MinTemp { get; set; }
    public double MinTemperature { get; set; }
    public double MinUtil { get; set; }
    public double MinVentEndTime { get; set; }
    public double MinVentFlow { get; set; }
    public double MinVentPressure { get; set; }
    public double MinViscosityDelay { get; set; }
    public string Model { get; set; }
    public int Port { get; set; }
    public int Positions { get; set; }
    public string PressureUnit { get; set; }
    public string SignalSinkIP { get; set; }
    public int TurretMaxSamples { get; set; }
    public string ViscosityDelayDriverUnit { get; set; }
  }

  public class DetectorExtendedConfig : ExtendedConfig
  {
    public DeviceTypeID TypeID { get; set; }
  }

  public class InletExtendedConfig : ExtendedConfig
  {
    public string TypeID { get; set; }
  }

  public class ValveExtendedConfig : ExtendedConfig
  {
    public ValveType Type { get; set; }
  }

  public enum ValveType { None, Undefined, Switching, GasSampler, Multiposition, MULTI_POSITION = Multiposition, Other }

  public static class GC7890ValveTypeEnumHelper
  {
    public static string GetFriendlyName(ValveType type) { return type.ToString(); }
  }

  /// <summary>One configured module; what the driver builds a device from.</summary>
  public class DeviceConfig
  {
    [XmlAttribute] public string Name { get; set; }
  }

  public class DeviceConfig<T> : DeviceConfig where T : ExtendedConfig, new()
  {
    public T ExtendedConfiguration { get; set; } = new T();
    /// <summary>What the module reports about itself (model, type).</summary>
    public StandardFixedConfig FixedConfiguration { get; set; } = new Standard2FixedConfig();
  }

  [XmlInclude(typeof(Standard2FixedConfig))]
  public class StandardFixedConfig
  {
    public string Model { get; set; }
    public bool Aligned { get; set; }
    public bool ConfiguredForGC { get; set; }
    public bool Mounted { get; set; }
    public bool BCRPresent { get; set; }
    public NumberOfStops NumberOfSampleStops { get; set; }
  }

  public class Standard2FixedConfig : StandardFixedConfig
  {
    public DeviceTypeID TypeID { get; set; }
  }

  public class ValveVariableConfig
  {
    public ValveType Type { get; set; }
  }

  public class MainDeviceConfig : DeviceConfig<ExtendedConfig> { }
  public class OvenConfig : DeviceConfig<ExtendedConfig> { }
  public class ColumnConfig : DeviceConfig<ExtendedConfig> { }
  public class AuxEPCConfig : DeviceConfig<ExtendedConfig> { }
  public class ChannelInfoConfig : DeviceConfig<ExtendedConfig> { }
  public class InletConfig : DeviceConfig<InletExtendedConfig> { }
  public class ValveConfig : DeviceConfig<ValveExtendedConfig>
  {
    public ValveVariableConfig VariableConfiguration { get; set; } = new ValveVariableConfig();
  }
  public class EPCConfig : DeviceConfig<ExtendedConfig> { }

  public class DetectorConfig : DeviceConfig<DetectorExtendedConfig>
  {
    public EPCConfig EPCConfig { get; set; } = new EPCConfig();
  }

  public class InjectorConfig : DeviceConfig<ExtendedConfig> { }
  public class ControllerConfig : DeviceConfig<ExtendedConfig> { }
  public class TrayConfig : DeviceConfig<ExtendedConfig> { }

  public class SamplerConfig : DeviceConfig<ExtendedConfig>
  {
    public ControllerConfig ControllerConfiguration { get; set; } = new ControllerConfig();
    public TrayConfig TrayConfiguration { get; set; } = new TrayConfig();
  }

  /// <summary>The whole driver configuration as stored in XML.</summary>
  [XmlRoot("GC7890Configuration")]
  public class DriverConfiguration
  {
    [XmlAttribute] public int Version { get; set; }
    public MainDeviceConfig Main { get; set; }
    public OvenConfig Oven { get; set; }
    public SamplerConfig Sampler { get; set; }
    [XmlElement("Injector")] public List<InjectorConfig> Injectors { get; set; } = new List<InjectorConfig>();
    [XmlElement("Inlet")] public List<InletConfig> Inlets { get; set; } = new List<InletConfig>();
    [XmlElement("Column")] public List<ColumnConfig> Columns { get; set; } = new List<ColumnConfig>();
    [XmlElement("Detector")] public List<DetectorConfig> Detectors { get; set; } = new List<DetectorConfig>();
    [XmlElement("Channel")] public List<ChannelInfoConfig> Channels { get; set; } = new List<ChannelInfoConfig>();
    [XmlElement("AuxEPC")] public List<AuxEPCConfig> AuxEPCs { get; set; } = new List<AuxEPCConfig>();
    [XmlElement("Valve")] public List<ValveConfig> Valves { get; set; } = new List<ValveConfig>();
  }

  /// <summary>
  /// Holds the driver configuration: reads and writes its XML, compares its version with the one this
  /// driver understands, and builds one from what a GC reports.
  /// </summary>
  public class ConfigManager
  {
    public enum ConfigurationVersionState { Equal, DriverOlder, DriverNewer }

    /// <summary>The configuration version this driver reads.</summary>
    public static readonly int DefaultConfigVersion = 3;

    private const string EncodedElement = "EncodedConfiguration";
    private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(DriverConfiguration));

    private DriverConfiguration m_Config = new DriverConfiguration { Version = DefaultConfigVersion };

    public int ActualConfigVersion { get { return m_Config.Version; } }

    public ConfigurationVersionState ConfigVersionState
    {
      get
      {
        if (m_Config.Version == DefaultConfigVersion)
          return ConfigurationVersionState.Equal;
        return m_Config.Version > DefaultConfigVersion ? ConfigurationVersionState.DriverOlder : ConfigurationVersionState.DriverNewer;
      }
    }

    public string GetXmlDriverConfig()
    {
      using (var writer = new StringWriter())
      {
        s_Serializer.Serialize(writer, m_Config);
        return writer.ToString();
      }
    }

    public void SetXmlDriverConfig(string xml)
    {
      using (var reader = new StringReader(xml))
        m_Config = (DriverConfiguration)s_Serializer.Deserialize(reader);
    }

    /// <summary>Stores the configuration as one base64 element, the form the host keeps.</summary>
    public static void EncodeDriverConfig(ref XmlDocument configXml)
    {
      var encoded = new XmlDocument();
      XmlElement root = encoded.CreateElement(EncodedElement);
      root.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(configXml.DocumentElement.OuterXml));
      encoded.AppendChild(root);
      configXml = encoded;
    }

    /// <summary>Undoes EncodeDriverConfig; a configuration that is not encoded stays as it is.</summary>
    public static void DecodeDriverConfig(ref XmlDocument configXml)
    {
      if (configXml.DocumentElement == null || configXml.DocumentElement.Name != EncodedElement)
        return;
      var decoded = new XmlDocument();
      decoded.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(configXml.DocumentElement.InnerText)));
      configXml = decoded;
    }

    public MainDeviceConfig GetMainDeviceConfig() { return m_Config.Main; }
    public OvenConfig GetOvenConfig() { return m_Config.Oven; }
    public SamplerConfig GetSamplerConfig() { return m_Config.Sampler; }
    public List<InjectorConfig> GetInjectorConfig() { return m_Config.Injectors; }
    public List<InletConfig> GetInletConfig() { return m_Config.Inlets; }
    public List<ColumnConfig> GetColumnConfig() { return m_Config.Columns; }
    public List<DetectorConfig> GetDetectorConfig() { return m_Config.Detectors; }
    public List<ChannelInfoConfig> GetChannelInfoConfig() { return m_Config.Channels; }
    public List<AuxEPCConfig> GetAuxEPCConfig() { return m_Config.AuxEPCs; }
    public List<ValveConfig> GetValveConfig() { return m_Config.Valves; }

    /// <summary>Takes over the configuration a GC reports (its driver configuration as it holds it).</summary>
    public void CreateConfigFromHardware(GC_Configuration effectiveConfiguration)
    {
      SetXmlDriverConfig(effectiveConfiguration.DriverConfiguration);
    }
  }

  /// <summary>Brings a configuration of another version to the given one.</summary>
  public class ConfigUpdater
  {
    private readonly string m_Xml;

    public ConfigUpdater(string xml)
    {
      m_Xml = xml;
    }

    /// <summary>Only older configurations can be updated: the version is raised, missing modules keep their defaults.</summary>
    public bool Update(out string newXml, int version)
    {
      var manager = new ConfigManager();
      manager.SetXmlDriverConfig(m_Xml);
      newXml = m_Xml;
      if (manager.ActualConfigVersion >= version)
        return false;
      var doc = new XmlDocument();
      doc.LoadXml(m_Xml);
      doc.DocumentElement.SetAttribute("Version", version.ToString());
      newXml = doc.OuterXml;
      return true;
    }
  }
}
