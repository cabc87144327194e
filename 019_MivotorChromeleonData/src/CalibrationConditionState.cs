using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the calibration condition state. A given calibration condition can be either enabled,
  /// disabled, or enabled with restrictions.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum CalibrationConditionState
  {
    /// <summary>
    /// Describes an enabled calibration condition, i.e. it is available for starting a
    /// new calibration.
    /// </summary>
    [ResourceDescription("CalibrationConditionEnabled", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Enabled = 0,

    /// <summary>
    /// Describes a disabled calibration condition, i.e. it is grayed out and available to start a
    /// new calibration run with.
    /// </summary>
    [ResourceDescription("CalibrationConditionDisabled", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Disable = 1,

    /// <summary>
    /// Describes an enabled calibration condition with some restriction, i.e. the condition is
    /// written in italics, but still available to reorganize and subsequently start a new calibration
    /// run.
    /// </summary>
    [ResourceDescription("CalibrationConditionEnabledWithRestriction", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    EnabledWithRestrictions = 2
  }
}
