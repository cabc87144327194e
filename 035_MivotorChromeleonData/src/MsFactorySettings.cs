/*
 * Bundles mass precision, mass tolerance and its unit, with a shared default.
 */
namespace Mivotor.Chromeleon.Data
{
  public class MsFactorySettings
  {
    public MsFactorySettings( int massPrecison, double massTolerance, MassToleranceUnit massUnit )
    {
      MassPrecision = massPrecison;
      MassTolerance = massTolerance;
      MassUnit = massUnit;
    }

    /// <summary>
    /// Precision 2, tolerance 0.5 Dalton; its setters are public, so changes reach every user.
    /// </summary>
    public static readonly MsFactorySettings Default = new MsFactorySettings( 2, 0.5, MassToleranceUnit.Dalton );

    public int MassPrecision { get; set; }
    public double MassTolerance { get; set; }
    public MassToleranceUnit MassUnit { get; set; }
  }
}
