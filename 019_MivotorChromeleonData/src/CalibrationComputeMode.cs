namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the calibration compute mode
  /// </summary>
  public enum CalibrationComputeMode
  {
    /// <summary>
    /// Zero is the unknown value, so a default-initialized field is unknown rather than no
    /// calibration.
    /// </summary>
    UnknownEnumValue = 0,
    NoCalibration = 1,
    Automatic = 2,
    Manual = 3,
    UseCalibrationOfOtherComponent = 4
  }
}
