using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Unlike most enums here, the unknown value is zero, so an uninitialized field reads as unknown
  /// rather than as no subtraction.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum BlankRunSubtractionMode
  {
    /// <summary>
    /// Zero carries no localized description.
    /// </summary>
    UnknownEnumValue = 0,
    [ResourceDescription("NoBlankRunSubtraction", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    NoBlankRunSubtraction = 1,
    [ResourceDescription("SubtractRecentInjection", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    SubtractRecentInjection = 2,
    [ResourceDescription("SubtractFixedInjection", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    SubtractFixedInjection = 3,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    None = NoBlankRunSubtraction,
    FixedInjection = SubtractFixedInjection,
    Fixed = SubtractFixedInjection,
    SameVial = NoBlankRunSubtraction,
    All = SubtractRecentInjection
  }
}
