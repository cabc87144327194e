// Stands in for the instrument vendor's control framework (Agilent.InstrumentControl.Framework): the
// configuration of a simulated instrument, its modules, signals and settings ("resources").
//
// A configuration is XML the framework reads:
//   <Configuration FullSequenceExecution="NotSupported">
//     <Module DeviceID="DAD1" RoleID="DAD" RoleName="DAD" Index="0" ModuleType="SIM-DAD" SerialNumber="SIM01" DisplayName="DAD">
//       <Signal Kind="Chrom|Aux|Monitor|Spectrum" ID="DAD1A" Name="DAD1 A" Unit="mAU" Rate="10" YScale="1" Integrable="true"
//               From="190" To="400" Step="2"/>
//       <Injector ID="ALS1" Vials="100" Volume="5" MaxVolume="100" Unit="µl"/>
//       <FractionCollector Locations="40"/>
//       <Property Resource="method|config|status|pretreatment" ID="Signal_Wavelength" Type="Double|Int|Bool|String"
//                 Default="254" Min="190" Max="950" Digits="0" Unit="nm"/>
//     </Module>
//   </Configuration>
// A method is <Method Runtime="seconds"><Value Device="DAD1" ID="Signal_Wavelength">230</Value></Method>;
// a pretreatment has the same form with the root <Pretreatment>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Agilent.InstrumentControl.Interface;

namespace Agilent.InstrumentControl.Framework
{
  internal static class Xml
  {
    internal static XmlDocument Load(string xml)
    {
      var doc = new XmlDocument();
      if (string.IsNullOrEmpty(xml))
        throw new InstrumentControlException("no configuration");
      try { doc.LoadXml(xml); }
      catch (XmlException e) { throw new InstrumentControlException("not readable: " + e.Message); }
      return doc;
    }

    internal static string Text(XmlNode node, string attribute, string otherwise = "")
    {
      XmlAttribute a = node.Attributes[attribute];
      return a != null ? a.Value : otherwise;
    }

    internal static double Number(XmlNode node, string attribute, double otherwise)
    {
      double value;
      return double.TryParse(Text(node, attribute), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : otherwise;
    }
  }

  internal class DeviceInfo : IICDeviceInfo, IICDeviceDescription
  {
    internal DeviceInfo(XmlNode module)
    {
      Node = module;
      DeviceID = Xml.Text(module, "DeviceID");
      RoleID = Xml.Text(module, "RoleID");
      RoleName = Xml.Text(module, "RoleName", RoleID);
      IndexWithinRole = (int)Xml.Number(module, "Index", 0);
      ModuleType = Xml.Text(module, "ModuleType");
      SerialNumber = Xml.Text(module, "SerialNumber");
      DisplayName = Xml.Text(module, "DisplayName", DeviceID);
    }

    internal XmlNode Node { get; }
    public string DeviceID { get; }
    public string RoleID { get; }
    public string RoleName { get; }
    public int IndexWithinRole { get; }
    public int indexWithinRole { get { return IndexWithinRole; } }
    public string ModuleType { get; }
    public string SerialNumber { get; }
    public string DisplayName { get; }
  }

  /// <summary>One signal a module delivers (chromatogram, auxiliary trace, monitor trace or spectra).</summary>
  internal class SignalInfo : IICSignalInfo, IICMonitorSignalInfo
  {
    /// <summary>The signal a node describes; spectra also have their wavelength range.</summary>
    internal static SignalInfo Create(XmlNode node, DeviceInfo source)
    {
      return Xml.Text(node, "Kind") == "Spectrum" ? new SpectrumSignalInfo(node, source) : new SignalInfo(node, source);
    }

    protected SignalInfo(XmlNode node, DeviceInfo source)
    {
      Node = node;
      Kind = Xml.Text(node, "Kind", "Chrom");
      ID = Xml.Text(node, "ID");
      Name = Xml.Text(node, "Name", ID);
      SignalSource = source;
      SamplingFrequency = Xml.Number(node, "Rate", 10);
      YAxisScaleFactor = Xml.Number(node, "YScale", 1);
      YAxisTitle = Xml.Text(node, "Unit", "mAU");
      IsIntegrable = Xml.Text(node, "Integrable", "true") == "true";
      XAxisTitle = Kind == "Spectrum" ? "nm" : "s";
    }

    internal XmlNode Node { get; }
    internal string Kind { get; }
    public string ID { get; }
    public string Name { get; }
    public bool Acquire { get { return true; } }
    public bool IsEquidistant { get { return true; } }
    public bool IsIntegrable { get; }
    public double SamplingFrequency { get; }
    public IICDeviceInfo SignalSource { get; }
    public double XAxisScaleFactor { get { return 1.0; } }
    public double YAxisScaleFactor { get; }
    public string XAxisTitle { get; }
    public string YAxisTitle { get; }
  }

  internal class SpectrumSignalInfo : SignalInfo, IICSpectrumSignalInfo
  {
    internal SpectrumSignalInfo(XmlNode node, DeviceInfo source)
      : base(node, source)
    {
      FromWavelength = Xml.Number(node, "From", 190);
      ToWavelength = Xml.Number(node, "To", 400);
      Step = Xml.Number(node, "Step", 2);
    }

    public bool EnabledBackgroundSpectrum { get { return false; } }
    public double FromWavelength { get; }
    public double ToWavelength { get; }
    public double Step { get; }
  }

  /// <summary>The modules of a configuration.</summary>
  internal class Modules
  {
    internal Modules(string configuration)
    {
      XmlDocument doc = Xml.Load(configuration);
      Root = doc.DocumentElement;
      Devices = doc.SelectNodes("/Configuration/Module").Cast<XmlNode>().Select(n => new DeviceInfo(n)).ToArray();
      Signals = Devices.SelectMany(d => d.Node.SelectNodes("Signal").Cast<XmlNode>().Select(n => SignalInfo.Create(n, d))).ToArray();
    }

    internal XmlNode Root { get; }
    internal DeviceInfo[] Devices { get; }
    internal SignalInfo[] Signals { get; }

    internal SignalInfo[] OfKind(string kind)
    {
      return Signals.Where(s => s.Kind == kind).ToArray();
    }

    internal DeviceInfo Find(string deviceID)
    {
      return Devices.FirstOrDefault(d => d.DeviceID == deviceID);
    }

    /// <summary>The settings a module declares for one resource (method, config, status, pretreatment ...).</summary>
    internal XmlNode[] Properties(string deviceID, string resource)
    {
      DeviceInfo device = Find(deviceID);
      if (device == null)
        return new XmlNode[0];
      return device.Node.SelectNodes("Property").Cast<XmlNode>().Where(p => Xml.Text(p, "Resource", "method") == resource).ToArray();
    }
  }

  /// <summary>Base of the configuration, method and pretreatment objects: a configuration and its resources.</summary>
  public abstract class ConfiguredObject : IICResourceServices, IICSoftConfigHandling, IDisposable
  {
    private string m_Configuration;
    internal Modules Modules { get; private set; }

    public string Configuration
    {
      get { return m_Configuration; }
      set
      {
        Modules = new Modules(value);
        m_Configuration = value;
      }
    }

    public void UpdateConfiguration(string configuration)
    {
      Configuration = configuration;
    }

    internal Modules Checked
    {
      get
      {
        if (Modules == null)
          throw new InstrumentControlException("the configuration is not set");
        return Modules;
      }
    }

    /// <summary>The value of a setting for this object (method, status ...); null gives the default.</summary>
    internal abstract string ValueOf(string deviceID, string resource, string id);

    public IICResourcesProvider GetResourcesProvider(string deviceID)
    {
      DeviceInfo device = Checked.Find(deviceID);
      if (device == null)
        return null;
      return new ResourcesProvider(this, device);
    }

    public virtual void Dispose()
    {
    }
  }

  /// <summary>The configuration: which modules and signals the instrument has.</summary>
  public class Config : ConfiguredObject, IICConfig, IICAuditTrail
  {
    public FullSequenceExecutionMode FullSequenceExecutionMode
    {
      get { return (FullSequenceExecutionMode)Enum.Parse(typeof(FullSequenceExecutionMode), Xml.Text(Checked.Root, "FullSequenceExecution", "NotSupported")); }
    }

    public bool SupportsSoftConfiguration { get { return Xml.Text(Checked.Root, "SoftConfiguration", "false") == "true"; } }
    public bool SupportsPretreatment { get { return Checked.Properties(Checked.Devices.Select(d => d.DeviceID).FirstOrDefault(d => Checked.Properties(d, "pretreatment").Length > 0) ?? "", "pretreatment").Length > 0; } }
    public bool SupportsFractionCollection { get { return Checked.Devices.Any(d => d.Node.SelectSingleNode("FractionCollector") != null); } }

    public IICDeviceDescription[] GetDeviceDescriptions()
    {
      return Checked.Devices.Cast<IICDeviceDescription>().ToArray();
    }

    public IICMonitorSignalInfo[] GetMonitorSignalInfos()
    {
      return Checked.OfKind("Monitor").Cast<IICMonitorSignalInfo>().ToArray();
    }

    internal override string ValueOf(string deviceID, string resource, string id)
    {
      return null;
    }

    public IICAuditTrailResult GetAuditTrail(string oldXml, string newXml)
    {
      return AuditTrailResult.Compare(Lines(oldXml), Lines(newXml));
    }

    private static IEnumerable<Tuple<DeviceInfo, string>> Lines(string configuration)
    {
      return new Modules(configuration).Devices.Select(d => Tuple.Create((DeviceInfo)null, string.Format("{0} {1} ({2}, {3})", d.RoleName, d.IndexWithinRole + 1, d.ModuleType, d.SerialNumber)));
    }
  }

  /// <summary>What differs between two versions of a document: lines of the instrument, or of one module.</summary>
  internal class AuditTrailResult : IICAuditTrailResult
  {
    private readonly List<Tuple<DeviceInfo, string, string>> m_Entries;

    private AuditTrailResult(List<Tuple<DeviceInfo, string, string>> entries)
    {
      m_Entries = entries;
    }

    /// <summary>Compares (module, text) pairs; a null module stands for the whole instrument.</summary>
    internal static AuditTrailResult Compare(IEnumerable<Tuple<DeviceInfo, string>> oldLines, IEnumerable<Tuple<DeviceInfo, string>> newLines)
    {
      var removed = oldLines.Except(newLines).Select(l => Tuple.Create(l.Item1, "Removed", l.Item2));
      var added = newLines.Except(oldLines).Select(l => Tuple.Create(l.Item1, "Added", l.Item2));
      return new AuditTrailResult(removed.Concat(added).ToList());
    }

    public bool IsEmpty()
    {
      return m_Entries.Count == 0;
    }

    public string Format()
    {
      var doc = new XmlDocument();
      XmlElement root = doc.CreateElement("AuditTrail");
      doc.AppendChild(root);
      foreach (var entry in m_Entries)
      {
        XmlElement parent = root;
        if (entry.Item1 != null)
        {
          parent = Child(root, "ModuleAuditTrail", null);
          Child(parent, "RoleName", entry.Item1.RoleName);
          Child(parent, "IndexWithinRole", entry.Item1.IndexWithinRole.ToString(CultureInfo.InvariantCulture));
          parent = Child(parent, "AuditTrailEntryType", null);
        }
        else
          parent = Child(root, "InstrumentAuditTrail", null);
        Child(parent, "Operation", entry.Item2);
        Child(parent, "AuditTrailText", entry.Item3);
      }
      return doc.OuterXml;
    }

    private static XmlElement Child(XmlElement parent, string name, string text)
    {
      XmlElement child = parent.OwnerDocument.CreateElement(name);
      if (text != null)
        child.InnerText = text;
      parent.AppendChild(child);
      return child;
    }
  }
}
