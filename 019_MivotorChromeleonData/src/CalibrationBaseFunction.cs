using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// The CalibrationBaseFunction specifies the function.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum CalibrationBaseFunction
  {
    /// <summary>
    ///Describes a unknown calibration base function
    /// </summary>
    UnknownEnumValue = 0,

    /// <summary>
    /// Describes the square root function base function
    /// </summary>
    [ResourceDescription("SquareRoot", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    SquareRoot = 1,

    /// <summary>
    /// Describes the identity base function
    /// </summary>
    [ResourceDescription("Identity", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Identity = 2,

    /// <summary>
    /// Describes the square base function
    /// </summary>
    [ResourceDescription("Square", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Square = 3,

    /// <summary>
    /// Describes the logarithm base function
    /// </summary>
    [ResourceDescription("Logarithmic", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Logarithmic = 4,
  }
}
