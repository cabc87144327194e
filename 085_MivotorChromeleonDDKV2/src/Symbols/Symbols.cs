using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.Symbols
{
  public enum SymbolType
  {
    Device,
    Struct,
    Property,
    Command,
    /// <summary>A channel: a property that receives data.</summary>
    PropertySink
  }

  /// <summary>Who sees a symbol; higher levels are for more experienced users.</summary>
  public enum AuditLevel
  {
    Hidden = 0,
    Readonly = 1,
    Normal = 2,
    Advanced = 3,
    Expert = 4
  }

  public enum AttributeCategory
  {
    Standard,
    ThirdParty
  }

  public class NumericFormatInfo
  {
    /// <summary>Appends the unit of the type to a formatted value.</summary>
    public bool UseUnits { get; set; }
  }

  /// <summary>A time in a method, e.g. a step's offset from the start of its stage.</summary>
  public struct MethodTime
  {
    private MethodTime(double minutes)
      : this()
    {
      Minutes = minutes;
    }

    public double Minutes { get; private set; }

    public static MethodTime FromMinutes(double minutes)
    {
      return new MethodTime(minutes);
    }

    public static MethodTime FromSeconds(double seconds)
    {
      return new MethodTime(seconds / 60.0);
    }
  }

  /// <summary>Finds the standard symbols of generic device kinds.</summary>
  public static class DeviceHelper
  {
    public static class GenericDevice
    {
      /// <summary>The ModelNo property's value (online first), or null when the device has none.</summary>
      public static string GetModelNo(ISymbol device)
      {
        var modelNo = device.Child("ModelNo") as IStringProperty;
        return modelNo == null ? null : modelNo.OnlineValue ?? modelNo.Value;
      }
    }

    public static class GenericPump
    {
      /// <summary>A flow unit: a device with a numeric Flow property.</summary>
      public static bool IsFlowDevice(ISymbol symbol)
      {
        return symbol is IDevice && GetFlowSymbol(symbol) != null;
      }

      public static INumericProperty GetFlowSymbol(ISymbol device)
      {
        return device.Child("Flow") as INumericProperty;
      }

      /// <summary>The solvent channels ("%A", "%B", ...), with or without the computed first one (which has no set property).</summary>
      public static IEnumerable<IStruct> GetSolventSymbols(ISymbol device, bool includeComputed)
      {
        return device.ChildrenOfType(SymbolType.Struct).OfType<IStruct>()
          .Where(s => s.Name.StartsWith("%", StringComparison.Ordinal) && (includeComputed || s.DefaultSetProperty != null));
      }
    }
  }
}
