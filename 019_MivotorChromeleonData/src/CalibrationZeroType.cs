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
    ForceThroughOrigin = 3,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Forced = ForceThroughOrigin,
    Linear = 4,
    Quadratic = 5
  }
}
