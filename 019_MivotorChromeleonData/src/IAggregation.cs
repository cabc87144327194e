using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Aggregations are used to automatically create reportable results (aggregated injections) from successfully acquired data by computing a specific value from them.
  /// This class provides access to the behavior of injection aggregations.
  /// </summary>
  public interface IAggregation : IValue, ISupportUpdate<IAggregation>, System.ICloneable
  {
    /// <summary>
    /// Identifies the mechanism used to compute the aggregation.
    /// </summary>
    AggregationMode Mode { get; set; }

    /// <summary>
    /// Specifies the minimum number of successfully acquired runs that are required to compute the aggregation.
    /// </summary>
    INumericValue MinimumNumberOfInjections { get; }

    /// <summary>
    /// Specifies the maximum number of successfully acquired runs used to compute the aggregation. Excess values will be discarded.
    /// </summary>
    INumericValue MaximumNumberOfInjections { get; }

    /// <summary>
    /// Specifies if the <seealso cref="AggregatedInjectionCondition"/> shall be used to specify the injections that shall be aggregated.
    /// </summary>
    bool UseAggregatedInjectionCondition { get; set; }

    /// <summary>
    /// Specifies the injections that shall be aggregated using an condition based on the injection properties.
    /// </summary>
    IInjectionPropertyCondition AggregatedInjectionCondition { get;}
  }
}
