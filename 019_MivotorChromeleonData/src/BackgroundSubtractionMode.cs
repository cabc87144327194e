using System.ComponentModel;
using Mivotor.Common.Utilities;

// ReSharper disable InconsistentNaming
namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Values are shown to the user through the localized descriptions on each member.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum BackgroundSubtractionMode
  {
    [ResourceDescription("NoSubtraction", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    NoSubtraction = 0,
    [ResourceDescription("PeakDependantSubtraction", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    PeakDependantSubtraction = 1,
    [ResourceDescription("FixedSubtraction", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    FixedSubtraction = 2,
    /// <summary>
    /// Has no localized description; it comes after the real modes.
    /// </summary>
    UnknownEnumValue = 3,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Off = NoSubtraction,
    Automatic = PeakDependantSubtraction,
    Manual = FixedSubtraction
  }
  // ReSharper restore InconsistentNaming
}
