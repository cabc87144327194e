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
    UseCalibrationOfOtherComponent = 4,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Calibration = Automatic,
    Relative = UseCalibrationOfOtherComponent,
    RelativeResonseFactor = 5
  }
}
