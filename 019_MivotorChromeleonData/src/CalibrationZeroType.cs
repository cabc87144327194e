namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the calibration zero type
  /// </summary>
  public enum CalibrationZeroType
  {
    /// <summary>
    /// Describes an unknown calibration zero type
    /// </summary>
    UnknownEnumValue = 0,
    /// <summary>
    /// Ignores origin during calibration
    /// </summary>
    IgnoreOrigin = 1,
    /// <summary>
    /// Includes origin during calibration
    /// </summary>
    ComputeWithOrigin = 2,
    /// <summary>
    /// Descibes calibration has to go through the origin
    /// </summary>
    ForceThroughOrigin = 3
  }
}
