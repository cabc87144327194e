// Stands in for the real-time kernel: the symbol table it publishes for an instrument, made from the devices the
// instrument's driver created in the stand-in host. Each symbol gets a number (its "pointer"), by which a compiled
// method names it; a device also gets a property space, and a property its offset in it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.InstrumentHost;

namespace Mivotor.Chromeleon.Kernel
{
  /// <summary>A symbol of the table: its kind, its path in the host, and (a command) its parameters in their order.</summary>
  internal class KernelSymbol
  {
    public string Kind;
    public string Path;
    public string Name;
    public List<string> Parameters = new List<string>();
  }

  internal class KernelSymbols
  {
    /// <summary>The system commands every instrument has, with their parameters.</summary>
    private static readonly Dictionary<string, string[]> s_SystemCommands = new Dictionary<string, string[]>
    {
      { "Wait", new[] { "Condition", "Value", "Timeout" } },
      { "Delay", new[] { "Duration" } },
      { "Message", new[] { "Text" } },
      { "Protocol", new[] { "Text" } },
      { "Log", new[] { "Symbol" } },
      { "End", new string[0] },
    };

    private readonly Dictionary<int, KernelSymbol> m_ByPointer = new Dictionary<int, KernelSymbol>();
    private readonly Dictionary<int, KernelSymbol> m_ByAddress = new Dictionary<int, KernelSymbol>();
    private int m_NextPointer = 1;

    public KernelSymbols(string instrument, Mivotor.Chromeleon.InstrumentHost.InstrumentHost host)
    {
      // The controller names the table after the instrument (its attribute System).
      var root = new XElement("Symbols");
      var system = Symbol(new XElement("System", new XAttribute("Name", "System")), "System", "System");
      foreach (KeyValuePair<string, string[]> command in s_SystemCommands)
      {
        var element = Symbol(new XElement("Command", new XAttribute("Name", command.Key), new XAttribute("Command-ID", 0)), "SystemCommand", command.Key);
        foreach (string parameter in command.Value)
        {
          element.Add(Symbol(new XElement("Parameter", new XAttribute("Name", parameter),
            parameter == "Symbol" ? new XAttribute("Type", "Reference") : null), "Parameter", parameter));
        }
        m_ByPointer[Pointer(element)].Parameters.AddRange(command.Value);
        system.Add(element);
      }
      root.Add(system);

      int deviceSpace = 0;
      foreach (HostDevice device in host.Devices)
      {
        deviceSpace += 0x10000;
        var element = Symbol(new XElement("Device", new XAttribute("Name", device.Name),
          new XAttribute("Device-Pointer", deviceSpace), new XAttribute("Property-Space-Offset", 0),
          device is HostChannel ? new XAttribute("Kind", "Channel") : null), "Device", device.Name);
        var structs = new Dictionary<string, XElement>();
        int offset = 0;
        foreach (HostProperty property in device.Properties)
        {
          offset += 8;
          XElement owner = element;
          string relative = property.Path.Substring(device.Name.Length + 1);
          int dot = relative.LastIndexOf('.');
          if (dot > 0)
          {
            string structName = relative.Substring(0, dot);
            if (!structs.TryGetValue(structName, out owner))
            {
              owner = Symbol(new XElement("Struct", new XAttribute("Name", structName), new XAttribute("Property-Offset", 0)), "Struct", device.Name + "." + structName);
              structs[structName] = owner;
              element.Add(owner);
            }
          }
          XElement propertyElement = Property(property, offset);
          owner.Add(propertyElement);
          m_ByAddress[deviceSpace + offset] = Last;
        }
        int commandId = 0;
        foreach (HostCommand command in device.Commands)
        {
          var commandElement = Symbol(new XElement("Command", new XAttribute("Name", command.Name), new XAttribute("Command-ID", ++commandId)), "Command", command.Path);
          KernelSymbol symbol = Last;
          foreach (HostParameter parameter in command.Parameters)
          {
            commandElement.Add(Symbol(new XElement("Parameter", new XAttribute("Name", parameter.Name)), "Parameter", parameter.Name));
            symbol.Parameters.Add(parameter.Name);
          }
          element.Add(commandElement);
        }
        root.Add(element);
      }
      Xml = new XDocument(root);
    }

    /// <summary>The table as the kernel hands it out.</summary>
    public XDocument Xml { get; private set; }

    private KernelSymbol Last { get; set; }

    private XElement Symbol(XElement element, string kind, string path)
    {
      int pointer = m_NextPointer++;
      element.Add(new XAttribute("Symbol-Pointer", pointer));
      Last = new KernelSymbol { Kind = kind, Path = path, Name = (string)element.Attribute("Name") };
      m_ByPointer[pointer] = Last;
      return element;
    }

    private static int Pointer(XElement element)
    {
      return (int)element.Attribute("Symbol-Pointer");
    }

    private XElement Property(HostProperty property, int offset)
    {
      var element = new XElement("Property", new XAttribute("Name", property.Name), new XAttribute("Property-Offset", offset));
      var intType = property.DataType as TypeInt;
      var doubleType = property.DataType as TypeDouble;
      if (property.DataType is TypeString)
        element.Add(new XAttribute("Internal-Type", "string"), new XAttribute("Type", "String"));
      else
      {
        element.Add(new XAttribute("Internal-Type", doubleType != null ? "double" : "long"), new XAttribute("Type", "Numeric"));
        double? minimum = doubleType != null ? doubleType.Minimum : intType == null ? null : intType.Minimum;
        double? maximum = doubleType != null ? doubleType.Maximum : intType == null ? null : intType.Maximum;
        if (minimum.HasValue)
          element.Add(new XAttribute("Min", minimum.Value.ToString("R", CultureInfo.InvariantCulture)));
        if (maximum.HasValue)
          element.Add(new XAttribute("Max", maximum.Value.ToString("R", CultureInfo.InvariantCulture)));
        element.Add(new XAttribute("Digits", doubleType != null ? doubleType.Digits : 0));
      }
      string unit = ((HostType)property.DataType).Unit;
      if (!string.IsNullOrEmpty(unit))
        element.Add(new XAttribute("Unit", unit));
      return Symbol(element, "Property", property.Path);
    }

    /// <summary>The symbol of a pointer (null for an unknown one).</summary>
    public KernelSymbol ByPointer(int pointer)
    {
      KernelSymbol symbol;
      return m_ByPointer.TryGetValue(pointer, out symbol) ? symbol : null;
    }

    /// <summary>The property at an address of a property space (null for an unknown one).</summary>
    public KernelSymbol ByAddress(int address)
    {
      KernelSymbol symbol;
      return m_ByAddress.TryGetValue(address, out symbol) ? symbol : null;
    }

    /// <summary>The paths of the properties, for their current values.</summary>
    public IEnumerable<string> PropertyPaths
    {
      get { return m_ByPointer.Values.Where(s => s.Kind == "Property").Select(s => s.Path); }
    }
  }
}
