using System.ComponentModel;
using Mivotor.Common.Utilities;

// ReSharper disable InconsistentNaming
namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Describes the Allowed values for CURVEFIT parameter.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum CurveFitting
  {
    /// <summary>
    /// Default value of 0 for Normal.
    /// </summary>
    [ResourceDescription("Normal", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Normal = 0,
    /// <summary>
    /// Default value of 1 for Inverted
    /// </summary>
    [ResourceDescription("Inverted", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Inverted = 1,
    /// <summary>
    /// Placed after Inverted with value two; zero is Normal, so a default-initialized value reads
    /// as Normal, not unknown.
    /// </summary>
    UnknownEnumValue = 2,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Linear = 3,
    Quadratic = 4
  }
  // ReSharper restore InconsistentNaming
}
