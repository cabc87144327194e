using Mivotor.Chromeleon.RawData;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing
{
  /// <summary>
  /// Provides access to signal data and first- and second-derivatives.
  /// </summary>
  interface IDerivatives
  {
    /// <summary>
    /// Signal to detect peaks in
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    IDataPointList Signal { get; }
    /// <summary>
    /// Source smoothed and translated by 0 to suppress oscillation around baselines
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "1#")]
    [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    IDataPointList Smoothed { get; }
    /// <summary>
    /// Slope: first-derivative of smoothed source
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "1#")]
    [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    IDataPointList Slope { get; }
    /// <summary>
    /// Curvature: second-derivative of smoothed source
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "1#")]
    [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
    IDataPointList Curvature { get; }
  }
}
