/*
 * Checks PhysicalUnits in three ways: converting a value between units of one quantity, refusing
 * to convert between quantities, and finding a unit from its plain-text name.
 */
using System;
using Xunit;
using Unit = Mivotor.Common.PhysicalUnits.Unit;

namespace Mivotor.Common.Tests
{
    /// <summary>Unit lookup by name and conversion within a quantity.</summary>
    public class PhysicalUnitsTests
    {
        [Fact]
        public void ConvertsByFactorAndOffsetWithinAQuantity()
        {
            Assert.Equal(2.54, PhysicalUnits.Convert(Unit.INCH, Unit.CENTIMETER, 1), 10);
            // Celsius to Kelvin needs an offset as well as a factor: 25 + 273.15 = 298.15.
            Assert.Equal(298.15, PhysicalUnits.Convert(Unit.Celsius, Unit.Kelvin, 25), 10);
            // One hundredth of a second is 0.01 s, and 0.01 / 60 = 1/6000 of a minute, compared to
            // 12 places.
            Assert.Equal(1.0 / 6000, PhysicalUnits.Convert(Unit.Hundredth_Second, Unit.Minute, 1), 12);
            Assert.Equal(1000, PhysicalUnits.Convert(Unit.Absorbance, Unit.mAu, 1), 10);
        }

        [Fact]
        public void UnitsOfOtherQuantitiesDoNotConvert()
        {
            Assert.False(PhysicalUnits.IsConvertible(Unit.Bar, Unit.Celsius));
            // Unknown is not convertible even to itself, so sharing a unit does not make two units
            // convertible.
            Assert.False(PhysicalUnits.IsConvertible(Unit.Unknown, Unit.Unknown));
            Assert.Throws<ArgumentException>(() => PhysicalUnits.Convert(Unit.Counts, Unit.CountsPerSecond, 1));
        }

        [Fact]
        public void FindsUnitsByNameIgnoringBlanksAndCase()
        {
            Assert.Equal(Unit.MilliBar, PhysicalUnits.FindForNonLocalizedName("mBar"));
            // The blanks around the slash and the mixed case must not stop the name from matching.
            Assert.Equal(Unit.Microliter_per_Minute, PhysicalUnits.FindForNonLocalizedName("µl / min"));
            Assert.Equal(Unit.Unknown, PhysicalUnits.FindForNonLocalizedName("furlong"));
        }
    }
}
