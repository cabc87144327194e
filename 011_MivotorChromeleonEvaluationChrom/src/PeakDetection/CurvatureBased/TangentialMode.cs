namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
  /// <summary>
  /// Enumeration of supported tangential modes.
  /// </summary>
  public enum TangentialMode
  {
    /// <summary>
    /// Undefined
    /// </summary>
    UnknownEnumValue = 0,

    /// <summary>
    /// The tangential calculation is done only between actual integration points.
    /// That's about 5 Hz (with BufferCapicity as low as Minimal).
    /// 
    /// This is legacy implementation that is default to 6.80 and may be activated
    /// for further versions. Including the latter, it generates often less and
    /// often larger fail of baseline fit than the other high-frequent approaches.
    /// </summary>
    Resampled = 1,

    /// <summary>
    /// The tangential calculation is done partially(1-5time/s), between all integration points.
    /// (not yet implemented)
    /// </summary>
    Smooth = 2,

    /// <summary>
    /// No tangential distance calculation.
    /// (not yet implemented)
    /// </summary>
    Off = 3
  }
}
