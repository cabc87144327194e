// Stands in for the instrument host's client symbol table (what method editor and smart start-up plug-ins see):
// built from the devices a driver created in this host, or from a symbol file for devices without a driver here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using V2 = Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.InstrumentHost
{
  /// <summary>A symbol; its path is its device's path and its name (a channel, below its device, keeps its own name).</summary>
  internal class ClientSymbol : V2.ISymbol
  {
    private readonly List<ClientSymbol> m_Children = new List<ClientSymbol>();

    public ClientSymbol(ClientSymbol parent, string name, SymbolType type)
    {
      Parent = parent;
      Name = name;
      Type = type;
      AuditLevel = AuditLevel.Normal;
      if (parent != null)
        parent.m_Children.Add(this);
    }

    public ClientSymbol Parent { get; }
    public string Name { get; }
    public SymbolType Type { get; }
    public AuditLevel AuditLevel { get; set; }
    public string Path { get { return Parent == null || Parent.Parent == null || Type == SymbolType.PropertySink ? Name : Parent.Path + "." + Name; } }
    public IEnumerable<V2.ISymbol> Children { get { return m_Children; } }

    /// <summary>A child not listed among the children (e.g. a command the host finds by name), or null.</summary>
    protected virtual ClientSymbol FindMore(string name)
    {
      return null;
    }

    public V2.ISymbol Child(string path)
    {
      int dot = path.IndexOf('.');
      string name = dot < 0 ? path : path.Substring(0, dot);
      ClientSymbol child = m_Children.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) ?? FindMore(name);
      return child == null || dot < 0 ? child : child.Child(path.Substring(dot + 1));
    }

    public IEnumerable<V2.ISymbol> ChildrenOfType(SymbolType type)
    {
      return m_Children.Where(c => c.Type == type);
    }

    /// <summary>The symbol files and drivers of this host give no attributes: always empty.</summary>
    public string GetAttribute(AttributeCategory category, string name)
    {
      return string.Empty;
    }

    public override string ToString()
    {
      return Path;
    }
  }

  internal class ClientDevice : ClientSymbol, V2.IDevice
  {
    private readonly HostDevice m_HostDevice;

    public ClientDevice(ClientSymbol parent, string name, SymbolType type, HostDevice hostDevice = null)
      : base(parent, name, type)
    {
      m_HostDevice = hostDevice;
    }

    protected override ClientSymbol FindMore(string name)
    {
      HostCommand command = m_HostDevice == null ? null : m_HostDevice.FindCommand(name);
      return command == null ? null : new ClientCommand(this, command.Name);
    }
  }

  internal class ClientStruct : ClientSymbol, V2.IStruct
  {
    public ClientStruct(ClientSymbol parent, string name)
      : base(parent, name, SymbolType.Struct)
    {
    }

    public V2.IProperty DefaultSetProperty { get; set; }
  }

  internal class ClientCommand : ClientSymbol, V2.ICommand
  {
    public ClientCommand(ClientSymbol parent, string name)
      : base(parent, name, SymbolType.Command)
    {
    }
  }

  internal class ClientNumericType : V2.ITypeNumeric
  {
    public double? Minimum { get; set; }
    public double? Maximum { get; set; }
    public int Digits { get; set; }
    public string Unit { get; set; }
    public IDictionary<string, double> NamedValues { get; } = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

    public string ToString(double value, NumericFormatInfo format)
    {
      string name = NamedValues.Where(n => n.Value == value).Select(n => n.Key).FirstOrDefault();
      string text = name ?? value.ToString("F" + Digits, CultureInfo.CurrentCulture);
      return name == null && format != null && format.UseUnits && !string.IsNullOrEmpty(Unit) ? text + " " + Unit : text;
    }
  }

  internal class ClientStringType : V2.IType
  {
  }

  internal class ClientNumericProperty : ClientSymbol, V2.INumericProperty
  {
    private readonly Func<double?> m_Online;
    private double? m_Value;

    /// <summary>With online, the value is the instrument's (read each time); else the stored one.</summary>
    public ClientNumericProperty(ClientSymbol parent, string name, ClientNumericType type, Func<double?> online = null)
      : base(parent, name, SymbolType.Property)
    {
      DataType = type;
      m_Online = online;
    }

    public V2.ITypeNumeric DataType { get; }
    public V2.IType ValueType { get { return DataType; } }
    public double? OnlineValue { get { return m_Online == null ? null : m_Online(); } }
    public double? Value { get { return m_Online != null ? m_Online() : m_Value; } set { m_Value = value; } }
  }

  internal class ClientStringProperty : ClientSymbol, V2.IStringProperty
  {
    private readonly Func<string> m_Online;
    private string m_Value;

    public ClientStringProperty(ClientSymbol parent, string name, Func<string> online = null)
      : base(parent, name, SymbolType.Property)
    {
      m_Online = online;
    }

    public V2.IType ValueType { get; } = new ClientStringType();
    public string OnlineValue { get { return m_Online == null ? null : m_Online(); } }
    public string Value { get { return m_Online != null ? m_Online() : m_Value; } set { m_Value = value; } }
  }

  /// <summary>Builds client symbol tables.</summary>
  internal static class ClientSymbols
  {
    /// <summary>The symbol table root with the system commands every method has (Message, Wait).</summary>
    public static ClientSymbol CreateRoot()
    {
      var root = new ClientSymbol(null, string.Empty, SymbolType.Device);
      new ClientCommand(root, "Message");
      new ClientCommand(root, "Wait");
      return root;
    }

    /// <summary>A host device as a client sees it, with online values; channels go below it as property sinks.</summary>
    public static ClientDevice AddHostDevice(ClientSymbol parent, HostDevice device, SymbolType type = SymbolType.Device)
    {
      var client = new ClientDevice(parent, device.Name, type, device);
      if (type == SymbolType.PropertySink)
        client.AuditLevel = AuditLevel.Readonly;
      var structs = new Dictionary<HostStruct, ClientStruct>();
      foreach (HostProperty property in device.Properties)
      {
        var hostStruct = property.Owner as HostStruct;
        ClientSymbol owner = client;
        if (hostStruct != null && !structs.ContainsKey(hostStruct))
          structs[hostStruct] = new ClientStruct(client, hostStruct.Name);
        if (hostStruct != null)
          owner = structs[hostStruct];
        ClientSymbol added = AddHostProperty(owner, property);
        if (hostStruct != null && hostStruct.DefaultSetProperty == property)
          structs[hostStruct].DefaultSetProperty = (V2.IProperty)added;
      }
      return client;
    }

    private static ClientSymbol AddHostProperty(ClientSymbol owner, HostProperty property)
    {
      var intProperty = property as HostIntProperty;
      var doubleProperty = property as HostDoubleProperty;
      if (intProperty != null)
      {
        var hostType = (TypeInt)intProperty.DataType;
        var type = new ClientNumericType { Minimum = hostType.Minimum, Maximum = hostType.Maximum, Unit = hostType.Unit };
        foreach (Mivotor.Chromeleon.Symbols.INamedInt named in hostType.NamedValues)
          type.NamedValues[named.Name] = named.Value;
        return new ClientNumericProperty(owner, property.Name, type, () => intProperty.Value);
      }
      if (doubleProperty != null)
      {
        var hostType = (TypeDouble)doubleProperty.DataType;
        var type = new ClientNumericType { Minimum = hostType.Minimum, Maximum = hostType.Maximum, Digits = hostType.Digits, Unit = hostType.Unit };
        return new ClientNumericProperty(owner, property.Name, type, () => doubleProperty.Value);
      }
      var stringProperty = (HostStringProperty)property;
      return new ClientStringProperty(owner, property.Name, () => stringProperty.Value);
    }

    /// <summary>
    /// Reads devices from a symbol file: "Device Name" starts a device; then one line a symbol (dots make structs):
    /// "Name: A, B, C" (value names), "Name: min..max [unit]" (a range), "Name: 'text'" (a string), "Name()" (a command),
    /// and "Name = value: ..." (a numeric value).
    /// </summary>
    public static ClientSymbol Read(string file)
    {
      ClientSymbol root = CreateRoot();
      ClientSymbol device = null;
      foreach (string raw in File.ReadAllLines(file))
      {
        string line = raw.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
          continue;
        if (line.StartsWith("Device ", StringComparison.Ordinal))
        {
          device = new ClientDevice(root, line.Substring(7).Trim(), SymbolType.Device);
          continue;
        }
        if (device == null)
          throw new FormatException(file + ": a symbol before the first Device line: " + line);
        ReadSymbol(device, line);
      }
      return root;
    }

    private static void ReadSymbol(ClientSymbol device, string line)
    {
      int colon = line.IndexOf(':');
      string head = colon < 0 ? line : line.Substring(0, colon).Trim();
      string spec = colon < 0 ? string.Empty : line.Substring(colon + 1).Trim();
      double? value = null;
      int equals = head.IndexOf('=');
      if (equals > 0)
      {
        value = double.Parse(head.Substring(equals + 1), CultureInfo.InvariantCulture);
        head = head.Substring(0, equals).Trim();
      }
      string[] names = head.Split('.');
      ClientSymbol owner = device;
      for (int i = 0; i < names.Length - 1; i++)
        owner = (ClientSymbol)owner.Child(names[i]) ?? new ClientStruct(owner, names[i]);
      string name = names[names.Length - 1];
      if (name.EndsWith("()"))
      {
        new ClientCommand(owner, name.Substring(0, name.Length - 2));
        return;
      }
      if (spec.StartsWith("'"))
      {
        new ClientStringProperty(owner, name) { Value = spec.Trim('\'') };
        return;
      }
      var type = new ClientNumericType();
      int range = spec.IndexOf("..", StringComparison.Ordinal);
      if (range >= 0)
      {
        string[] limits = spec.Split(new[] { "..", " " }, StringSplitOptions.RemoveEmptyEntries);
        type.Minimum = double.Parse(limits[0], CultureInfo.InvariantCulture);
        type.Maximum = double.Parse(limits[1], CultureInfo.InvariantCulture);
        type.Unit = limits.Length > 2 ? limits[2] : null;
        type.Digits = limits[0].Contains(".") ? limits[0].Length - limits[0].IndexOf('.') - 1 : 0;
      }
      else
      {
        string[] named = spec.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < named.Length; i++)
          type.NamedValues[named[i].Trim()] = i;
      }
      new ClientNumericProperty(owner, name, type) { Value = value };
    }
  }
}
