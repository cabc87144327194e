using CmHelpers;
using Xunit;

namespace Mivotor.Chromeleon.DDK.Tests
{
  /// <summary>Unit names (what a type's Unit holds) and their Latin-1 spelling (what users read and type).</summary>
  public class UnitConversionTests
  {
    [Fact]
    public void LatinSpellingAndNameLeadToTheSameUnit()
    {
      var units = new UnitConversion();
      UnitConversion.PhysUnitEnum microliter = units.PhysUnitFindLatin("µl");
      Assert.Equal(UnitConversion.PhysUnitEnum.UL, microliter);
      Assert.Equal("ul", units.PhysUnitName(microliter));
      Assert.Equal("°C", units.PhysUnitLatin(units.PhysUnitFindName("degC")));
      // Drivers give several names to one unit; all name the same text.
      Assert.Equal(units.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometer), units.PhysUnitName(UnitConversion.PhysUnitEnum.nm));
    }

    [Fact]
    public void UnknownTextFindsNoUnit()
    {
      var units = new UnitConversion();
      Assert.Equal(UnitConversion.PhysUnitEnum.None, units.PhysUnitFindLatin("furlong"));
      Assert.Equal(string.Empty, units.PhysUnitName(units.PhysUnitFindName("furlong")));
    }
  }
}
