using System.ComponentModel;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// The EnumDescriptionConverter turns each value into the localized text named by its
  /// ResourceDescription attribute; values without one have no localized text of their own.
  /// </summary>
  [TypeConverter(typeof(EnumDescriptionConverter))]
  public enum AggregationMode
  {
    /// <summary>
    /// Specifies that no aggregation takes place.
    /// </summary>
    [ResourceDescription("None", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    None = 0,
    /// <summary>
    /// Specifies that an average value is used for aggregation of results.
    /// </summary>
    [ResourceDescription("Average", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Average = 1,
    /// <summary>
    /// Specifies that the range between the minimum and maximum results are used for aggregation of results.
    /// </summary>
    [ResourceDescription("Range", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Range = 2,
    /// <summary>
    /// Specifies that the relative range between the minimum and maximum results are used for aggregation of results.
    /// </summary>
    [ResourceDescription("RelativeRange", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    RelativeRange = 3,
    /// <summary>
    /// Specifies that the standard deviation of the results are used for aggregation of results.
    /// </summary>
    [ResourceDescription("StandardDeviation", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    StandardDeviation = 4,
    /// <summary>
    /// Specifies that the relative standard deviation of the results are used for aggregation of results.
    /// </summary>
    [ResourceDescription("AggregationMode_RelativeStandardDeviation", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    RelativeStandardDeviation = 5,
    /// <summary>
    /// Specifies that the minimum result is used for aggregation of results.
    /// </summary>
    [ResourceDescription("Minimum", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Minimum = 6,
    /// <summary>
    /// Specifies that the maximum result is used for aggregation of results.
    /// </summary>
    [ResourceDescription("Maximum", typeof(global::Mivotor.Chromeleon.Data.Interfaces.Resources.Enums))]
    Maximum = 7,
    /// <summary>
    /// Has no ResourceDescription, so it carries no localized text; it sits after the last real
    /// mode, and new modes added before it would shift its number, which matters wherever the
    /// integer value is stored.
    /// </summary>
    UnknownEnumValue = 8,

    // Names the processing method objects use; where an existing value means the same, the name stands for it.
    Off = None,
    Mean = Average,
    StatisticalStandardDeviation = StandardDeviation,
    StatisticalStandardDeviationInPercent = RelativeStandardDeviation,
    Median = 9,
    CoefficientOfVariation = 10
  }
}
