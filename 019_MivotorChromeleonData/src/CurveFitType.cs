using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies the type of fit to be used for a particular curve.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum CurveFitType
  {
    /// <summary>
    /// Zero is the unknown value without localized text, so an unset fit type is not Linear.
    /// </summary>
    UnknownEnumValue = 0,

    /// <summary>
    /// CurveFitType.Linear for the windows forms controls.
    /// </summary>
    [ResourceDescription("Linear", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Linear = 1,

    /// <summary>
    /// CurveFitType.Quadratic for the windows forms contronls.
    /// </summary>
    [ResourceDescription("Quadratic", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Quadratic = 2,

    /// <summary>
    /// CurveFitType.Cubic for the windows forms controls.
    /// </summary>
    [ResourceDescription("Cubic", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Cubic = 3,

    /// <summary>
    /// CurveFitType.Polynomial for the windows forms controls.
    /// </summary>
    [ResourceDescription("Polynomial", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Polynomial = 4,

    /// <summary>
    /// CurveFitType.Power for the windows forms controls.
    /// </summary>
    [ResourceDescription("Power", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Power = 5,

    /// <summary>
    /// CurveFitType.AverageCalibrationFactor for the windows forms controls.
    /// </summary>
    [ResourceDescription("AverageCalibrationFactor", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    AverageCalibrationFactor = 6,

    /// <summary>
    /// CurveFitType.PointToPoint for the windows forms controls.
    /// </summary>
    [ResourceDescription("PointToPoint", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    PointToPoint = 7,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Exponential = 8,
    CubicSpline = 9
  }
}
