// Missing from the tree; written from its callers (003, 018, 035, 036, 047, 067): the physical units of
// signals, axes, properties and page margins, known by their non-localized names and converted within
// one quantity. Only the members the callers use.
using System;
using System.Collections.Generic;

namespace Mivotor.Common
{
    /// <summary>
    /// Knows a unit by its enum member or by its stored name, and converts between units of one
    /// quantity through a fixed table.
    /// </summary>
    public static class PhysicalUnits
    {
        /// <summary>
        /// Aliases share the value of their member, so mAu, Minute, MicroLiter and the others find
        /// the same table entry; Unknown has no entry.
        /// </summary>
        public enum Unit
        {
            Unknown,
            Absorbance,
            MilliAbsorbanceUnit,
            mAu = MilliAbsorbanceUnit,
            Celsius,
            Kelvin,
            Bar,
            MilliBar,
            Pascal,
            Psi,
            Microliter_per_Minute,
            Milliliter_per_Minute,
            Microliter,
            MicroLiter = Microliter,
            MilliLiter,
            Hours,
            Minutes,
            Minute = Minutes,
            MinutesUnit = Minutes,
            Seconds,
            Second = Seconds,
            Hundredth_Second,
            Dalton,
            PartsPerMillion,
            PercentUnit,
            Counts,
            CountsPerSecond,
            eqPerL,
            normL,
            mval,
            CENTIMETER,
            INCH
        }

        private sealed class UnitInfo
        {
            /// <summary>
            /// The non-localized name, matched by FindForNonLocalizedName and returned by both name
            /// getters.
            /// </summary>
            public string Name;
            /// <summary>
            /// Units convert only between entries whose Quantity text is the same.
            /// </summary>
            public string Quantity;
            public double Factor;
            /// <summary>
            /// Nonzero only for Celsius, whose base unit in the table is Kelvin.
            /// </summary>
            public double Offset;
        }

        // Factor and offset to the quantity's base unit: base = value * Factor + Offset.
        private static readonly Dictionary<Unit, UnitInfo> s_Units = new Dictionary<Unit, UnitInfo>
        {
            { Unit.Absorbance, new UnitInfo { Name = "AU", Quantity = "Absorbance", Factor = 1 } },
            { Unit.MilliAbsorbanceUnit, new UnitInfo { Name = "mAU", Quantity = "Absorbance", Factor = 0.001 } },
            { Unit.Celsius, new UnitInfo { Name = "°C", Quantity = "Temperature", Factor = 1, Offset = 273.15 } },
            { Unit.Kelvin, new UnitInfo { Name = "K", Quantity = "Temperature", Factor = 1 } },
            { Unit.Bar, new UnitInfo { Name = "bar", Quantity = "Pressure", Factor = 100000 } },
            { Unit.MilliBar, new UnitInfo { Name = "mbar", Quantity = "Pressure", Factor = 100 } },
            { Unit.Pascal, new UnitInfo { Name = "Pa", Quantity = "Pressure", Factor = 1 } },
            { Unit.Psi, new UnitInfo { Name = "psi", Quantity = "Pressure", Factor = 6894.757 } },
            { Unit.Microliter_per_Minute, new UnitInfo { Name = "µl/min", Quantity = "Flow", Factor = 0.001 } },
            { Unit.Milliliter_per_Minute, new UnitInfo { Name = "ml/min", Quantity = "Flow", Factor = 1 } },
            { Unit.Microliter, new UnitInfo { Name = "µl", Quantity = "Volume", Factor = 0.001 } },
            { Unit.MilliLiter, new UnitInfo { Name = "ml", Quantity = "Volume", Factor = 1 } },
            { Unit.Hours, new UnitInfo { Name = "h", Quantity = "Time", Factor = 3600 } },
            { Unit.Minutes, new UnitInfo { Name = "min", Quantity = "Time", Factor = 60 } },
            { Unit.Seconds, new UnitInfo { Name = "s", Quantity = "Time", Factor = 1 } },
            { Unit.Hundredth_Second, new UnitInfo { Name = "s/100", Quantity = "Time", Factor = 0.01 } },
            { Unit.Dalton, new UnitInfo { Name = "Da", Quantity = "Mass", Factor = 1 } },
            { Unit.PartsPerMillion, new UnitInfo { Name = "ppm", Quantity = "Ratio", Factor = 0.000001 } },
            { Unit.PercentUnit, new UnitInfo { Name = "%", Quantity = "Ratio", Factor = 0.01 } },
            { Unit.Counts, new UnitInfo { Name = "counts", Quantity = "Counts", Factor = 1 } },
            { Unit.CountsPerSecond, new UnitInfo { Name = "counts/s", Quantity = "CountRate", Factor = 1 } },
            { Unit.eqPerL, new UnitInfo { Name = "eq/L", Quantity = "Normality", Factor = 1 } },
            { Unit.normL, new UnitInfo { Name = "N", Quantity = "Normality", Factor = 1 } },
            { Unit.mval, new UnitInfo { Name = "mval", Quantity = "Equivalents", Factor = 1 } },
            { Unit.CENTIMETER, new UnitInfo { Name = "cm", Quantity = "Length", Factor = 0.01 } },
            { Unit.INCH, new UnitInfo { Name = "in", Quantity = "Length", Factor = 0.0254 } }
        };

        /// <summary>The unit of the name (case-insensitive, blanks ignored), or Unknown.</summary>
        public static Unit FindForNonLocalizedName(string name)
        {
            // Blanks are removed and case is ignored, so "ml / min" finds Milliliter_per_Minute
            // and "MAU" finds MilliAbsorbanceUnit; null is read as empty and gives Unknown.
            string key = (name ?? string.Empty).Replace(" ", string.Empty);
            // Names are unique in the table even without case, so the first match is the only one.
            foreach (var pair in s_Units)
            {
                if (string.Equals(pair.Value.Name, key, StringComparison.OrdinalIgnoreCase))
                    return pair.Key;
            }
            return Unit.Unknown;
        }

        /// <summary>The name the unit is stored under; empty for Unknown.</summary>
        public static string GetNonLocalizedName(Unit unit)
        {
            UnitInfo info;
            // Unknown and any value outside the table give an empty name.
            return s_Units.TryGetValue(unit, out info) ? info.Name : string.Empty;
        }

        /// <summary>The name shown to the user; unit symbols read the same in every culture.</summary>
        public static string GetLocalizedName(Unit unit)
        {
            // Returns the same text as GetNonLocalizedName for every unit.
            return GetNonLocalizedName(unit);
        }

        /// <summary>Whether both units measure the same quantity.</summary>
        public static bool IsConvertible(Unit from, Unit to)
        {
            UnitInfo a, b;
            // False when either unit is missing from the table, for example Unknown, or when the
            // quantities differ, for example Bar and MilliLiter; eqPerL and normL share Normality
            // with factor 1, so they convert one to one.
            return s_Units.TryGetValue(from, out a) && s_Units.TryGetValue(to, out b) && a.Quantity == b.Quantity;
        }

        /// <summary>The value in unit from expressed in unit to.</summary>
        public static double Convert(Unit from, Unit to, double value)
        {
            // For units of different quantities this throws ArgumentException instead of returning
            // a value.
            if (!IsConvertible(from, to))
                throw new ArgumentException(string.Format("{0} cannot be converted to {1}.", from, to));
            UnitInfo a = s_Units[from], b = s_Units[to];
            // Converts through the base unit: 25 °C to Kelvin is (25 * 1 + 273.15 - 0) / 1 =
            // 298.15; 300 K to Celsius is (300 + 0 - 273.15) / 1 = 26.85; 1 bar to psi is 100000 /
            // 6894.757, about 14.504; 5 % to ppm is 0.05 / 0.000001 = 50000.
            return (value * a.Factor + a.Offset - b.Offset) / b.Factor;
        }
    }
}
