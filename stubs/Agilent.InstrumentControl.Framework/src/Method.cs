// Stands in for the instrument vendor's control framework: methods and pretreatments of the simulated
// instrument (settings per module, run time) and the injector and fraction collector a method uses.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Agilent.InstrumentControl.Interface;

namespace Agilent.InstrumentControl.Framework
{
  /// <summary>A settings document: &lt;Root Runtime="s"&gt;&lt;Value Device="" ID=""&gt;text&lt;/Value&gt;...&lt;/Root&gt;.</summary>
  public abstract class SettingsDocument : ConfiguredObject, IICAuditTrail
  {
    private readonly string m_Root;
    private XmlDocument m_Document;

    protected SettingsDocument(string root)
    {
      m_Root = root;
    }

    /// <summary>The instrument's status (same form, root Status), as last uploaded.</summary>
    public string Status { get; set; }

    protected string Text
    {
      get { return m_Document != null ? m_Document.OuterXml : null; }
      set { m_Document = Parse(value); }
    }

    protected string Default
    {
      get { return string.Format(CultureInfo.InvariantCulture, "<{0} Runtime=\"{1}\" />", m_Root, Xml.Number(Checked.Root, "Runtime", 300)); }
    }

    private XmlDocument Parse(string text)
    {
      XmlDocument document = Xml.Load(text);
      if (document.DocumentElement.Name != m_Root)
        throw new InstrumentControlException(string.Format("not a {0}: {1}", m_Root, document.DocumentElement.Name));
      return document;
    }

    private static string Value(XmlDocument document, string deviceID, string id)
    {
      XmlNode node = document == null ? null : document.DocumentElement.SelectNodes("Value").Cast<XmlNode>()
        .FirstOrDefault(v => Xml.Text(v, "Device") == deviceID && Xml.Text(v, "ID") == id);
      return node != null ? node.InnerText : null;
    }

    internal override string ValueOf(string deviceID, string resource, string id)
    {
      if (resource == "status")
        return string.IsNullOrEmpty(Status) ? null : Value(Xml.Load(Status), deviceID, id);
      return Value(m_Document, deviceID, id);
    }

    public double Runtime
    {
      get { return m_Document != null ? Xml.Number(m_Document.DocumentElement, "Runtime", 0) : 0; }
    }

    /// <summary>Consistent when every value names a module of the configuration and a setting it has.</summary>
    public DataConsistency IsConsistent(string text, out string preferred)
    {
      string resolved = AutomaticallyResolve(text);
      preferred = resolved;
      return resolved == Parse(text).OuterXml ? DataConsistency.Consistent : DataConsistency.AutomaticResolutionRequired;
    }

    /// <summary>Drops the values no module of the configuration takes.</summary>
    public string AutomaticallyResolve(string text)
    {
      XmlDocument document = Parse(text);
      foreach (XmlNode value in document.DocumentElement.SelectNodes("Value").Cast<XmlNode>().ToList())
      {
        if (!Checked.Properties(Xml.Text(value, "Device"), m_Root.ToLowerInvariant()).Any(p => Xml.Text(p, "ID") == Xml.Text(value, "ID")))
          document.DocumentElement.RemoveChild(value);
      }
      return document.OuterXml;
    }

    public IICAuditTrailResult GetAuditTrail(string oldXml, string newXml)
    {
      Func<string, System.Collections.Generic.IEnumerable<Tuple<DeviceInfo, string>>> lines = text =>
        Parse(text).DocumentElement.SelectNodes("Value").Cast<XmlNode>()
          .Select(v => Tuple.Create(Checked.Find(Xml.Text(v, "Device")), Xml.Text(v, "ID") + " = " + v.InnerText))
          .Concat(new[] { Tuple.Create((DeviceInfo)null, "Runtime = " + Xml.Text(Parse(text).DocumentElement, "Runtime")) });
      return AuditTrailResult.Compare(lines(oldXml), lines(newXml));
    }
  }

  /// <summary>Holds the method text (a class may not declare a member of its own name, so Method inherits it).</summary>
  public abstract class MethodDocument : SettingsDocument
  {
    protected MethodDocument() : base("Method") { }

    public string Method { get { return Text; } set { Text = value; } }
  }

  public class Method : MethodDocument, IICMethod
  {
    private IICDataService m_DataService;

    public string DefaultMethod { get { return Default; } }

    public void SetDataService(IICDataService dataService)
    {
      m_DataService = dataService;
    }

    public IICInjector[] Injectors
    {
      get { return Checked.Devices.Where(d => d.Node.SelectSingleNode("Injector") != null).Select(d => (IICInjector)new Injector(d)).ToArray(); }
    }

    public IICFractionCollector[] FractionCollectors
    {
      get { return Checked.Devices.Where(d => d.Node.SelectSingleNode("FractionCollector") != null).Select(d => (IICFractionCollector)new FractionCollector(d)).ToArray(); }
    }

    public IICSignalInfo[] GetChromSignalInfos() { return Checked.OfKind("Chrom").Cast<IICSignalInfo>().ToArray(); }
    public IICSignalInfo[] GetAuxSignalInfos() { return Checked.OfKind("Aux").Cast<IICSignalInfo>().ToArray(); }
    public IICSpectrumSignalInfo[] GetSpectrumSignalInfos() { return Checked.OfKind("Spectrum").Cast<IICSpectrumSignalInfo>().ToArray(); }
    public IICAnalyticalResultInfo[] GetAnalyticalResultInfos() { return new IICAnalyticalResultInfo[0]; }
  }

  public abstract class PretreatmentDocument : SettingsDocument
  {
    protected PretreatmentDocument() : base("Pretreatment") { }

    public string Pretreatment { get { return Text; } set { Text = value; } }
  }

  public class Pretreatment : PretreatmentDocument, IICPretreatment
  {
    public string DefaultPretreatment { get { return Default; } }
  }

  /// <summary>Places are "Name n", n from 1 to a count the module gives.</summary>
  internal abstract class Places
  {
    private readonly string m_Name;
    private readonly int m_Count;

    protected Places(DeviceInfo device, string name, int count)
    {
      Device = device;
      m_Name = name;
      m_Count = count;
    }

    public IICDeviceInfo Device { get; }

    protected string Place(int number)
    {
      return m_Name + " " + number.ToString(CultureInfo.InvariantCulture);
    }

    protected int Number(string place)
    {
      int number;
      if (place == null || !place.StartsWith(m_Name + " ", StringComparison.OrdinalIgnoreCase)
        || !int.TryParse(place.Substring(m_Name.Length + 1), NumberStyles.None, CultureInfo.InvariantCulture, out number)
        || number < 1 || number > m_Count)
        return 0;
      return number;
    }

    protected bool Validate(string place, out string reason)
    {
      reason = Number(place) > 0 ? string.Empty : string.Format("'{0}' is no place from {1} to {2}", place, Place(1), Place(m_Count));
      return reason.Length == 0;
    }

    protected bool Increment(string place, int increment, out string next)
    {
      int number = Number(place) + increment;
      next = number >= 1 && number <= m_Count ? Place(number) : null;
      return next != null;
    }
  }

  internal class Injector : Places, IICInjector
  {
    private readonly XmlNode m_Node;

    internal Injector(DeviceInfo device)
      : base(device, "Vial", (int)Xml.Number(device.Node.SelectSingleNode("Injector"), "Vials", 100))
    {
      m_Node = device.Node.SelectSingleNode("Injector");
      ID = Xml.Text(m_Node, "ID", device.DeviceID);
    }

    public string ID { get; }

    public void GetDefaultVolume(out double volume, out string unit)
    {
      volume = Xml.Number(m_Node, "Volume", 1);
      unit = Xml.Text(m_Node, "Unit", "µl");
    }

    public string GetDefaultInjectionLocation() { return Place(1); }

    /// <summary>A method overlaps when the sampler prepares the next injection during the run.</summary>
    public bool IsOverlapMethod() { return Xml.Text(m_Node, "Overlap", "false") == "true"; }
    public bool IncrementInjectionLocation(string location, int increment, out string newLocation) { return Increment(location, increment, out newLocation); }
    public bool ValidateInjectionLocation(string location, out string reason) { return Validate(location, out reason); }

    public bool ValidateInjectionVolume(double volume, string location, out string reason)
    {
      double max = Xml.Number(m_Node, "MaxVolume", 100);
      if (!Validate(location, out reason))
        return false;
      reason = volume > 0 && volume <= max ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0} is outside 0..{1}", volume, max);
      return reason.Length == 0;
    }
  }

  internal class FractionCollector : Places, IICFractionCollector
  {
    internal FractionCollector(DeviceInfo device)
      : base(device, "Tube", (int)Xml.Number(device.Node.SelectSingleNode("FractionCollector"), "Locations", 40))
    {
    }

    public string GetDefaultLocation() { return Place(1); }
    public bool ValidateLocation(string location, out string error) { return Validate(location, out error); }
  }
}
