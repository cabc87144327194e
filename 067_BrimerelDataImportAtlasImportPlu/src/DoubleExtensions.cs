/*
 * Unit-conversion shortcuts on double that pass through to PhysicalUnits.Convert, with fixed pairs
 * for seconds to minutes and milliliters to microliters.
 */
using Mivotor.Common;
using Unit = Mivotor.Common.PhysicalUnits.Unit;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    internal static class DoubleExtensions
    {
        public static double FromSecondsToMinutes(this double seconds)
        {
            return seconds.Convert(Unit.Second, Unit.Minute);
        }

        public static double FromMilliLiterToMicroLiters(this double milliLiter)
        {
            return milliLiter.Convert(Unit.MilliLiter, Unit.MicroLiter);
        }

        /// <summary>
        /// Reorders the arguments: PhysicalUnits.Convert takes the source unit, the target unit,
        /// then the value.
        /// </summary>
        public static double Convert(this double value, Unit from, Unit to)
        {
            return PhysicalUnits.Convert(from, to, value);
        }
    }
}
