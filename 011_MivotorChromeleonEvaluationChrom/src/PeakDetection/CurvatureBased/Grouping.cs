namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
  /// <summary>
  /// Enumeration of supported grouping modes.
  /// </summary>
  public enum Grouping
  {
    /// <summary>
    /// Grouping algorithm turned-off.
    /// </summary>
    Off,

    /// <summary>
    /// The grouping algorithm automatically identify whether two overlapping peaks
    /// belong to the same compound or not.
    /// </summary>
    Auto,

    /// <summary>
    /// Two overlapping peaks are always grouped together.
    /// </summary>
    Fixed,

    /// <summary>
    /// Overlapping peaks are grouped (peak grouping switched on by a detection setting).
    /// </summary>
    PeakGrouping,

    /// <summary>
    /// Overlapping peaks are separated by perpendicular drops (peak grouping switched off by a detection setting).
    /// </summary>
    PerpendicularDrop,
  }
}
