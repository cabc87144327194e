// Stands in for the GC's driver toolbox: reads and writes values in the method/status/configuration
// objects by a dotted path, and converts values between units.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace GC7890Toolbox
{
  /// <summary>
  /// Walks a path such as "GC_Method.GC.Oven.Setpoints.Temperature.InitialValue" or "GC_Status.Valve[2]"
  /// through public properties and indexers.
  /// </summary>
  public class PropertyReflector<T>
  {
    /// <summary>The value at the path; default(T) when a part of the path does not exist or is not set.</summary>
    public T GetPropertyValueByReflection(string path, object root)
    {
      object value;
      if (!TryGet(root, path, out value) || value == null)
        return default(T);
      return (T)ConvertTo(value, typeof(T));
    }

    /// <summary>Writes the value at the path; false when the path does not lead to a writable property.</summary>
    public bool AssignPropertyValueByReflection(string path, object root, T value)
    {
      if (string.IsNullOrEmpty(path) || root == null)
        return false;
      int last = path.LastIndexOf('.');
      object owner = root;
      if (last > 0 && !TryGet(root, path.Substring(0, last), out owner))
        return false;
      if (owner == null)
        return false;
      string name = path.Substring(last + 1);
      int index;
      string member = SplitIndex(name, out index);
      PropertyInfo property = owner.GetType().GetProperty(member);
      if (property == null)
        return false;
      if (index >= 0)
      {
        var list = property.GetValue(owner, null) as IList;
        if (list == null || index >= list.Count)
          return false;
        list[index] = ConvertTo(value, list.GetType().IsArray ? list.GetType().GetElementType() : typeof(object));
        return true;
      }
      if (!property.CanWrite)
        return false;
      property.SetValue(owner, ConvertTo(value, property.PropertyType), null);
      return true;
    }

    private static bool TryGet(object root, string path, out object value)
    {
      value = root;
      if (string.IsNullOrEmpty(path))
        return false;
      foreach (string part in path.Split('.'))
      {
        if (value == null)
          return false;
        int index;
        string member = SplitIndex(part, out index);
        PropertyInfo property = value.GetType().GetProperty(member);
        if (property == null)
          return false;
        value = property.GetValue(value, null);
        if (index >= 0)
        {
          var list = value as IList;
          if (list == null || index >= list.Count)
            return false;
          value = list[index];
        }
      }
      return true;
    }

    private static string SplitIndex(string part, out int index)
    {
      index = -1;
      int open = part.IndexOf('[');
      if (open < 0)
        return part;
      // an index by name (e.g. Inlet[Front]) names no element of these lists
      if (!int.TryParse(part.Substring(open + 1, part.IndexOf(']') - open - 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
        index = int.MaxValue;
      return part.Substring(0, open);
    }

    private static object ConvertTo(object value, Type type)
    {
      if (value == null || type.IsInstanceOfType(value))
        return value;
      Type target = Nullable.GetUnderlyingType(type) ?? type;
      if (target.IsEnum)
        return Enum.ToObject(target, Convert.ToInt32(value, CultureInfo.InvariantCulture));
      if (value.GetType().IsEnum)
        value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
      return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Units of the GC (driver units) and of the symbols, and conversion between them.</summary>
  public static class UnitConverter
  {
    public enum Unit_Type { Unknown, Pressure, Temperature, Flow, Volume, Distance, Time }

    public enum Unit_SubType
    {
      UnitSubType_Pressure_PSIG, UnitSubType_Pressure_Bar, UnitSubType_Pressure_kPa,
      UnitSubType_Temperature_Celsius, UnitSubType_Flow_mlmin, UnitSubType_Volume_microliter,
      UnitSubType_Distance_meter, UnitSubType_Distance_Millimeter, UnitSubType_Distance_Micrometer,
      UnitSubType_Time_min, UnitSubType_Time_sec,
    }

    private class UnitInfo
    {
      public string Name;
      public Unit_Type Type;
      public double Factor;   // value in this unit times Factor gives the base unit of the type
    }

    private static readonly Dictionary<Unit_SubType, UnitInfo> s_Units = new Dictionary<Unit_SubType, UnitInfo>
    {
      { Unit_SubType.UnitSubType_Pressure_PSIG, new UnitInfo { Name = "psi", Type = Unit_Type.Pressure, Factor = 6.894757 } },
      { Unit_SubType.UnitSubType_Pressure_Bar, new UnitInfo { Name = "bar", Type = Unit_Type.Pressure, Factor = 100.0 } },
      { Unit_SubType.UnitSubType_Pressure_kPa, new UnitInfo { Name = "kPa", Type = Unit_Type.Pressure, Factor = 1.0 } },
      { Unit_SubType.UnitSubType_Temperature_Celsius, new UnitInfo { Name = "°C", Type = Unit_Type.Temperature, Factor = 1.0 } },
      { Unit_SubType.UnitSubType_Flow_mlmin, new UnitInfo { Name = "ml/min", Type = Unit_Type.Flow, Factor = 1.0 } },
      { Unit_SubType.UnitSubType_Volume_microliter, new UnitInfo { Name = "µl", Type = Unit_Type.Volume, Factor = 1.0 } },
      { Unit_SubType.UnitSubType_Distance_meter, new UnitInfo { Name = "m", Type = Unit_Type.Distance, Factor = 1000.0 } },
      { Unit_SubType.UnitSubType_Distance_Millimeter, new UnitInfo { Name = "mm", Type = Unit_Type.Distance, Factor = 1.0 } },
      { Unit_SubType.UnitSubType_Distance_Micrometer, new UnitInfo { Name = "µm", Type = Unit_Type.Distance, Factor = 0.001 } },
      { Unit_SubType.UnitSubType_Time_min, new UnitInfo { Name = "min", Type = Unit_Type.Time, Factor = 60.0 } },
      { Unit_SubType.UnitSubType_Time_sec, new UnitInfo { Name = "s", Type = Unit_Type.Time, Factor = 1.0 } },
    };

    public static string GetUnitSubTypeAsString(Unit_SubType subType)
    {
      return s_Units[subType].Name;
    }

    private static UnitInfo Find(string unit)
    {
      if (string.IsNullOrEmpty(unit))
        return null;
      foreach (UnitInfo info in s_Units.Values)
        if (string.Equals(info.Name, unit, StringComparison.OrdinalIgnoreCase))
          return info;
      return null;
    }

    public static Unit_Type GetUnitType(string unit)
    {
      UnitInfo info = Find(unit);
      return info == null ? Unit_Type.Unknown : info.Type;
    }

    /// <summary>Converts between two units of one type; unknown or different types leave the value as it is.</summary>
    public static double ConvertValue(double value, string fromUnit, string toUnit)
    {
      UnitInfo from = Find(fromUnit), to = Find(toUnit);
      if (from == null || to == null || from.Type != to.Type || from == to)
        return value;
      return value * from.Factor / to.Factor;
    }
  }
}
