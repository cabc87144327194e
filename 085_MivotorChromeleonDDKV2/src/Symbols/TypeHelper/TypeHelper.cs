using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper
{
  public static class TypeHelper
  {
    /// <summary>Factors to a base unit of each quantity (flow: ml/min, pressure: bar).</summary>
    private static readonly Dictionary<string, double> s_UnitFactors = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
    {
      { "ml/min", 1.0 }, { "µl/min", 0.001 }, { "ul/min", 0.001 }, { "nl/min", 1e-6 },
      { "bar", 1.0 }, { "psi", 0.0689475729 }, { "MPa", 10.0 }, { "kPa", 0.01 }
    };

    /// <summary>
    /// Converts a constant given in fromUnit into the unit of the type. With clipToRange the result is
    /// brought into the type's range. Units that are equal or unknown leave the value as it is.
    /// </summary>
    public static double ConvertUnitOfConstant(ITypeNumeric type, string fromUnit, double value, bool clipToRange)
    {
      double from, to;
      if (type != null && !string.IsNullOrEmpty(type.Unit) && s_UnitFactors.TryGetValue(fromUnit, out from) && s_UnitFactors.TryGetValue(type.Unit, out to))
        value = value * from / to;
      return clipToRange ? ClipValueToRange(type, value) : value;
    }

    /// <summary>The value nearest to the given one inside the range of a numeric type.</summary>
    public static double ClipValueToRange(IType type, double value)
    {
      var numeric = type as ITypeNumeric;
      if (numeric == null)
        return value;
      if (numeric.Minimum.HasValue && value < numeric.Minimum.Value)
        value = numeric.Minimum.Value;
      if (numeric.Maximum.HasValue && value > numeric.Maximum.Value)
        value = numeric.Maximum.Value;
      return value;
    }
  }
}
