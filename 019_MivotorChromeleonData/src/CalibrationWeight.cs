using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies the method of computing the calibration, i.e., the type of statistical weighting
  /// that you want to use of the data that you enter when you calibrate a method.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum CalibrationWeight
  {
    /// <summary>
    /// Describes an unknown calibration weight
    /// </summary>
    UnknownEnumValue = 0,

    /// <summary>
    /// Describes that no statistical weighting is used.
    /// </summary>
    [ResourceDescription("NoWeight", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    NoWeight = 1,

    /// <summary>
    /// Requests a linear regression through the x-axis.
    /// </summary>
    [ResourceDescription("Amount", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Amount = 2,

    /// <summary>
    /// Requests a curvilinear regression, with 1/x as the weighting factor.
    /// </summary>
    [ResourceDescription("AmountQuadratic", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    AmountQuadratic = 3,

    /// <summary>
    /// Requests a linear regression not through the x-axis.
    /// </summary>
    [ResourceDescription("Response", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Response = 4,

    /// <summary>
    /// Requests a curvilinear regression, with 1/y as the weighting factor.
    /// </summary>
    [ResourceDescription("ResponseQuadratic", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    ResponseQuadratic = 5,

    /// <summary>
    /// Requests a curvilinear regression, with the amount of analyte on the x-axis.
    /// </summary>
    [ResourceDescription("RelativeStandardDeviation", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    RelativeStandardDeviation = 6,

    /// <summary>
    /// Requests a curvilinear regression, with the amount of analyte on the x-axis.
    /// </summary>
    [ResourceDescription("RelativeStandardDeviationQuadratic", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    RelativeStandardDeviationQuadratic = 7,

    /// <summary>
    /// Requests a curvilinear regression in which the log10 (base 10 logarithm) of the amount values
    /// is plotted (on the ordinate).
    /// </summary>
    [ResourceDescription("LogAmount", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    LogAmount = 8,

    /// <summary>
    /// Requests a curvilinear regression in which the log2 (base 2 logarithm) of the amount values
    /// is plotted (on the ordinate).
    /// </summary>
    [ResourceDescription("Log2Amount", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Log2Amount = 9,

    /// <summary>
    /// Requests a curvilinear regression, with the log10 (base 10 logarithm) of the response on the y-axis.
    /// </summary>
    [ResourceDescription("LogResponse", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    LogResponse = 10,

    /// <summary>
    /// Requests a curvilinear regression, with the log2 (base 2 logarithm) of the response on the y-axis.
    /// </summary>
    [ResourceDescription("Log2Response", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Log2Response = 11,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    None = NoWeight,
    OneOverAmount = Amount,
    OneOverSquaredAmount = AmountQuadratic,
    OneOverResponse = Response,
    OneOverSquaredResponse = ResponseQuadratic,
    External = 12,
    UserDefined = 13
  }
}
