/*
 * Maps each physical unit of the kit to two texts, a unit name and a Latin-1 spelling, and looks
 * units up by either text. The enum gives several driver names the same numeric value, and one
 * static table keyed by that value holds both texts of each unit. Because aliases share the value,
 * PhysUnitName(PhysUnitEnum.UL) and PhysUnitName(PhysUnitEnum.Microliter) read the same entry and
 * both return "ul". A reverse lookup scans the table and returns the key, so it gives back the
 * shared value and not the alias the caller used. UnitConversionEx makes the name lookup callable
 * without creating an instance.
 */
using System;
using System.Collections.Generic;

namespace CmHelpers
{
  /// <summary>
  /// The physical units of the kit. A unit has a name (the text a type's Unit holds) and a Latin-1
  /// spelling (the text a user reads and types, e.g. "µl"). Drivers name the same unit in several
  /// ways, so several enum names share a value.
  /// </summary>
  public class UnitConversion
  {
    /// <summary>
    /// Aliases are equal to the value they are set from, so UL == Microliter holds and code that
    /// switches or compares on this enum cannot tell them apart; a new alias must be set from an
    /// existing member so that it shares that member's table entry.
    /// </summary>
    public enum PhysUnitEnum
    {
      None = 0,
      Celsius = 2,
      DegreeCelsius = Celsius, Degree_Celsius = Celsius, DEGREE_CELSIUS = Celsius, C = Celsius,
      eUnitTemperatureCelsius = Celsius, Temperature = Celsius,
      Percent = 51,
      PERCENT = Percent, kPhysUnitPercent = Percent, p = Percent,
      Second = 100,
      second = Second, s = Second, PHYSUNIT_Second = Second, PhysUnitSeconds = Second, physUnitSeconds = Second,
      SecondInPrecise = Second, eStChromTimeSecond = Second, UnitTime = Second, UP_SEC = Second,
      Minute = 101,
      PHYSUNITS_Time = Minute,
      Hour = 102,
      HOUR = Hour, hour = Hour,
      DAY = 103,
      Millisecond = 104,
      Milliseconds = Millisecond, ms = Millisecond, eUnitTimeMillisecond = Millisecond,
      eUnitTimeMicrosecond = 105,
      s_div_100 = 106,
      Hertz = 107,
      CM_UNIT_T = Hertz, eUnitMultiplierHertz = Hertz,
      Volt = 108,
      VOLT = Volt, CM_UNIT_U = Volt,
      Volt_10pow_minus_3 = 109,
      Microliter = 110,
      UL = Microliter, PHYSUNIT_ul = Microliter, physUnitUlitres = Microliter,
      Millimeter = 111,
      PHYSUNIT_MM = Millimeter,
      Nanometer = 112,
      Nanometre = Nanometer, nm = Nanometer, NanometerForOptSys = Nanometer, PHYSUNITS_Wavelength = Nanometer,
      AbsorbanceUnit = 113,
      PHYSUNITS_Absorbance = AbsorbanceUnit, PhysSignalAU = AbsorbanceUnit,
      PhysSignalPM = 114,
      mAU_per_h = 115,
      degree = 116,
      STEP = 117,
      eStChromUnitCounts = 118,
      RSD = 119,
      PH = 120,
      Ohm = 121,
      Resistance = Ohm,
      ResistanceAlt = 122,
      Ies500_Constants = ResistanceAlt,
      Conductivity = 123,
      UP_SIEMPERC = Conductivity,
      SpecificConductance = 124,
      CellConstant = 125,
      TemperatureSlope = 126,
      RevPerMin = 127,
      mlpm = 128,
      umol_mol = 129,
    }

    /// <summary>
    /// Keys are enum values, so only one member of each alias group can appear here; adding an
    /// alias of a listed unit makes the initializer's Add throw on a duplicate key, and the class
    /// then fails when it is first used.
    /// </summary>
    private static readonly Dictionary<PhysUnitEnum, string[]> s_Units = new Dictionary<PhysUnitEnum, string[]>
    {
      // unit: { name, Latin-1 spelling }
      { PhysUnitEnum.None, new[] { "", "" } },
      { PhysUnitEnum.Celsius, new[] { "degC", "°C" } },
      { PhysUnitEnum.Percent, new[] { "%", "%" } },
      { PhysUnitEnum.Second, new[] { "s", "s" } },
      { PhysUnitEnum.Minute, new[] { "min", "min" } },
      { PhysUnitEnum.Hour, new[] { "h", "h" } },
      { PhysUnitEnum.DAY, new[] { "d", "d" } },
      { PhysUnitEnum.Millisecond, new[] { "ms", "ms" } },
      { PhysUnitEnum.eUnitTimeMicrosecond, new[] { "us", "µs" } },
      { PhysUnitEnum.s_div_100, new[] { "s/100", "s/100" } },
      { PhysUnitEnum.Hertz, new[] { "Hz", "Hz" } },
      { PhysUnitEnum.Volt, new[] { "V", "V" } },
      { PhysUnitEnum.Volt_10pow_minus_3, new[] { "mV", "mV" } },
      { PhysUnitEnum.Microliter, new[] { "ul", "µl" } },
      { PhysUnitEnum.Millimeter, new[] { "mm", "mm" } },
      { PhysUnitEnum.Nanometer, new[] { "nm", "nm" } },
      { PhysUnitEnum.AbsorbanceUnit, new[] { "mAU", "mAU" } },
      { PhysUnitEnum.PhysSignalPM, new[] { "pm", "pm" } },
      { PhysUnitEnum.mAU_per_h, new[] { "mAU/h", "mAU/h" } },
      { PhysUnitEnum.degree, new[] { "deg", "°" } },
      { PhysUnitEnum.STEP, new[] { "step", "step" } },
      { PhysUnitEnum.eStChromUnitCounts, new[] { "counts", "counts" } },
      { PhysUnitEnum.RSD, new[] { "%RSD", "%RSD" } },
      { PhysUnitEnum.PH, new[] { "pH", "pH" } },
      { PhysUnitEnum.Ohm, new[] { "Ohm", "Ω" } },
      { PhysUnitEnum.ResistanceAlt, new[] { "kOhm", "kΩ" } },
      { PhysUnitEnum.Conductivity, new[] { "uS", "µS" } },
      { PhysUnitEnum.SpecificConductance, new[] { "uS/cm", "µS/cm" } },
      { PhysUnitEnum.CellConstant, new[] { "1/cm", "1/cm" } },
      { PhysUnitEnum.TemperatureSlope, new[] { "%/degC", "%/°C" } },
      { PhysUnitEnum.RevPerMin, new[] { "rpm", "rpm" } },
      { PhysUnitEnum.mlpm, new[] { "ml/min", "ml/min" } },
      { PhysUnitEnum.umol_mol, new[] { "umol/mol", "µmol/mol" } },
    };

    /// <summary>The name of a unit, as a type's Unit holds it.</summary>
    public string PhysUnitName(PhysUnitEnum unit)
    {
      string[] texts;
      // Any value missing from the table, such as an integer cast to the enum that no member
      // defines, yields an empty string rather than an exception.
      return s_Units.TryGetValue(unit, out texts) ? texts[0] : string.Empty;
    }

    /// <summary>The Latin-1 spelling of a unit.</summary>
    public string PhysUnitLatin(PhysUnitEnum unit)
    {
      string[] texts;
      return s_Units.TryGetValue(unit, out texts) ? texts[1] : string.Empty;
    }

    /// <summary>The unit with the given name; None when no unit has it.</summary>
    public PhysUnitEnum PhysUnitFindName(string name)
    {
      // Index 0 selects the name column of the table.
      return Find(name, 0);
    }

    /// <summary>The unit with the given Latin-1 spelling; None when no unit has it.</summary>
    public PhysUnitEnum PhysUnitFindLatin(string latin)
    {
      // Index 1 selects the Latin-1 column, so "µl" finds Microliter while "ul" does not.
      return Find(latin, 1);
    }

    /// <summary>
    /// Scans the table in a linear pass and returns the first key whose text in the given column
    /// matches exactly. The ordinal comparison is case-sensitive, so "UL" does not match "ul" and
    /// gives None. A null text finds nothing, because every entry holds non-null strings.
    /// </summary>
    private static PhysUnitEnum Find(string text, int index)
    {
      foreach (KeyValuePair<PhysUnitEnum, string[]> unit in s_Units)
      {
        if (string.Equals(unit.Value[index], text, StringComparison.Ordinal))
          return unit.Key;
      }
      // Reached when no entry matched, so a failed lookup cannot be told apart from a real match
      // on None.
      return PhysUnitEnum.None;
    }
  }

  /// <summary>The unit names without an instance.</summary>
  public static class UnitConversionEx
  {
    /// <summary>
    /// One shared instance is enough, because UnitConversion has no instance fields and every
    /// lookup reads only the static table.
    /// </summary>
    private static readonly UnitConversion s_Conversion = new UnitConversion();

    public static string PhysUnitName(UnitConversion.PhysUnitEnum unit)
    {
      return s_Conversion.PhysUnitName(unit);
    }
  }
}
