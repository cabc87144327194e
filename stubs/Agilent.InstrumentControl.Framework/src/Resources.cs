// Stands in for the instrument vendor's control framework: the settings ("resources") of a module, their
// descriptions (type, default, limits, unit, digits) and their current values.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Agilent.InstrumentControl.Interface;

namespace Agilent.InstrumentControl.Framework
{
  internal class ResourcesProvider : IICResourcesProvider
  {
    private readonly ConfiguredObject m_Owner;
    private readonly DeviceInfo m_Device;

    internal ResourcesProvider(ConfiguredObject owner, DeviceInfo device)
    {
      m_Owner = owner;
      m_Device = device;
    }

    public IICResources[] GetResources()
    {
      return m_Device.Node.SelectNodes("Property").Cast<XmlNode>().Select(p => Xml.Text(p, "Resource", "method")).Distinct()
        .Select(r => (IICResources)new Resources(m_Owner, m_Device, r)).ToArray();
    }

    public IICResources GetResources(string resourceID)
    {
      return GetResources().FirstOrDefault(r => r.ID == resourceID);
    }
  }

  internal class Resources : IICResources, IICResourceDescriptions
  {
    private readonly ConfiguredObject m_Owner;
    private readonly DeviceInfo m_Device;

    internal Resources(ConfiguredObject owner, DeviceInfo device, string id)
    {
      m_Owner = owner;
      m_Device = device;
      ID = id;
    }

    public string ID { get; }
    public IICResourceDescriptions Descriptions { get { return this; } }

    public IICResourcePropertyDescription[] GetPropertyDescriptions()
    {
      return m_Owner.Modules.Properties(m_Device.DeviceID, ID).Select(p => (IICResourcePropertyDescription)PropertyDescription.Create(p)).ToArray();
    }

    public bool GetResourceProperty(string id, out IICResourcePropertyValueEditable property, out IICResourceResult result)
    {
      XmlNode node = m_Owner.Modules.Properties(m_Device.DeviceID, ID).FirstOrDefault(p => Xml.Text(p, "ID") == id);
      property = null;
      if (node == null)
      {
        result = new ResourceResultInfo(ResourceResult.NotApplicable, id + " is not a setting of " + m_Device.DeviceID);
        return false;
      }
      string text = m_Owner.ValueOf(m_Device.DeviceID, ID, id) ?? Xml.Text(node, "Default");
      try
      {
        property = PropertyValue.Parse(id, Xml.Text(node, "Type", "Double"), text);
        result = new ResourceResultInfo(ResourceResult.Ok, string.Empty);
        return true;
      }
      catch (FormatException)
      {
        result = new ResourceResultInfo(ResourceResult.Failed, string.Format("'{0}' is not a value of {1}", text, id));
        return false;
      }
    }
  }

  internal class ResourceResultInfo : IICResourceResult
  {
    internal ResourceResultInfo(ResourceResult result, string description)
    {
      Result = result;
      Description = description;
    }

    public ResourceResult Result { get; }
    public string Description { get; }
  }

  /// <summary>Describes one setting; the kind of its value decides which description interface it has.</summary>
  internal class PropertyDescription : IICResourcePropertyAccessMode, IICResourcePropertyDefault, IICResourcePropertyPrecision, IICResourcePropertyUnit
  {
    private readonly XmlNode m_Node;

    protected PropertyDescription(XmlNode node)
    {
      m_Node = node;
    }

    internal static PropertyDescription Create(XmlNode node)
    {
      switch (Xml.Text(node, "Type", "Double"))
      {
        case "Int": return new IntDescription(node);
        case "Bool": return new BoolDescription(node);
        case "String": return new StringDescription(node);
        default: return new DoubleDescription(node);
      }
    }

    public string ID { get { return Xml.Text(m_Node, "ID"); } }
    public string Name { get { return Xml.Text(m_Node, "Name", ID); } }
    public IICResourcePropertyAccessMode AccessMode { get { return this; } }
    public bool CanRead { get { return true; } }
    public IICResourcePropertyDefault Default { get { return this; } }
    public int DecimalPlaces { get { return (int)Xml.Number(m_Node, "Digits", 0); } }
    public string Unit { get { return Xml.Text(m_Node, "Unit"); } }

    /// <summary>Digits and unit, as the module declares them.</summary>
    public IICResourcePropertyFormattingInfo[] FormattingInfos
    {
      get { return m_Node.Attributes["Digits"] != null || m_Node.Attributes["Unit"] != null ? new IICResourcePropertyFormattingInfo[] { this } : new IICResourcePropertyFormattingInfo[0]; }
    }

    /// <summary>The limits of a number setting, when the module gives them.</summary>
    public IICResourcePropertyContraint[] Constraints
    {
      get
      {
        if (m_Node.Attributes["Min"] == null)
          return new IICResourcePropertyContraint[0];
        double min = Xml.Number(m_Node, "Min", double.MinValue), max = Xml.Number(m_Node, "Max", double.MaxValue);
        return new IICResourcePropertyContraint[] { this is IntDescription ? new IntLimit((int)min, (int)max) : new DoubleLimit(min, max) };
      }
    }

    public IICResourcePropertyValue CreateDefaultValue()
    {
      return PropertyValue.Parse(ID, Xml.Text(m_Node, "Type", "Double"), Xml.Text(m_Node, "Default"));
    }
  }

  internal class IntDescription : PropertyDescription, IICResourcePropertyDescriptionInt { internal IntDescription(XmlNode n) : base(n) { } }
  internal class DoubleDescription : PropertyDescription, IICResourcePropertyDescriptionDouble { internal DoubleDescription(XmlNode n) : base(n) { } }
  internal class BoolDescription : PropertyDescription, IICResourcePropertyDescriptionBool { internal BoolDescription(XmlNode n) : base(n) { } }
  internal class StringDescription : PropertyDescription, IICResourcePropertyDescriptionString { internal StringDescription(XmlNode n) : base(n) { } }

  internal class IntLimit : IICResourcePropertyLimitInt
  {
    internal IntLimit(int min, int max) { MinValue = min; MaxValue = max; }
    public int MinValue { get; }
    public int MaxValue { get; }
  }

  internal class DoubleLimit : IICResourcePropertyLimitDouble
  {
    internal DoubleLimit(double min, double max) { MinValue = min; MaxValue = max; }
    public double MinValue { get; }
    public double MaxValue { get; }
  }

  /// <summary>The value of one setting.</summary>
  internal abstract class PropertyValue
  {
    protected PropertyValue(string id)
    {
      ID = id;
    }

    public string ID { get; }

    /// <summary>A value of the given type; throws FormatException when the text is not one.</summary>
    internal static IICResourcePropertyValueEditable Parse(string id, string type, string text)
    {
      switch (type)
      {
        case "Int": return new IntValue(id) { Value = int.Parse(text, CultureInfo.InvariantCulture) };
        case "Bool": return new BoolValue(id) { Value = bool.Parse(text) };
        case "String": return new StringValue(id) { Value = text };
        default: return new DoubleValue(id) { Value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture) };
      }
    }
  }

  internal class IntValue : PropertyValue, IICResourcePropertyValueIntEditable, IICResourcePropertyValueInt
  {
    internal IntValue(string id) : base(id) { }
    public int Value { get; set; }
  }

  internal class DoubleValue : PropertyValue, IICResourcePropertyValueDoubleEditable, IICResourcePropertyValueDouble
  {
    internal DoubleValue(string id) : base(id) { }
    public double Value { get; set; }
  }

  internal class BoolValue : PropertyValue, IICResourcePropertyValueBoolEditable, IICResourcePropertyValueBool
  {
    internal BoolValue(string id) : base(id) { }
    public bool Value { get; set; }
  }

  internal class StringValue : PropertyValue, IICResourcePropertyValueStringEditable, IICResourcePropertyValueString
  {
    internal StringValue(string id) : base(id) { }
    public string Value { get; set; }
  }
}
