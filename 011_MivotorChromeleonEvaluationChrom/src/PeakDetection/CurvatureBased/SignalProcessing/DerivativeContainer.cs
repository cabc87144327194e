using System;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing
{
  /// <summary>
  /// Derivative provider that is simply an in-memory container.
  /// </summary>
  /// <seealso cref="Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing.IDerivatives" />
  internal class DerivativeContainer : IDerivatives
  {
    /// <summary>
    /// Constructor arguments are stored as given; this type neither copies nor validates their
    /// contents.
    /// </summary>
    private readonly IDataPointList m_Signal;

    private readonly IDataPointList m_Smoothed;

    private readonly IDataPointList m_Slope;

    private readonly IDataPointList m_Curvature;

    /// <summary>
    /// Initializes a new instance of the <see cref="DerivativeContainer"/> class.
    /// </summary>
    /// <param name="signal">The signal.</param>
    /// <param name="smoothed">The smoothed.</param>
    /// <param name="slope">The slope.</param>
    /// <param name="curvature">The curvature.</param>
    public DerivativeContainer(IDataPointList signal, IDataPointList smoothed, IDataPointList slope, IDataPointList curvature)
    {
      if (signal == null)
      {
        throw new ArgumentNullException("signal");
      }
      if (smoothed == null)
      {
        throw new ArgumentNullException("smoothed");
      }
      if (slope == null)
      {
        throw new ArgumentNullException("slope");
      }
      if (curvature == null)
      {
        throw new ArgumentNullException("curvature");
      }

      m_Signal = signal;
      m_Smoothed = smoothed;
      m_Slope = slope;
      m_Curvature = curvature;
    }

    /// <summary>
    /// Gets the signal.
    /// </summary>
    public IDataPointList Signal
    {
      get { return m_Signal; }
    }

    /// <summary>
    /// Gets the smoothed signal.
    /// </summary>
    public IDataPointList Smoothed
    {
      get { return m_Smoothed; }
    }

    /// <summary>
    /// Gets the slope of the signal.
    /// </summary>
    public IDataPointList Slope
    {
      get { return m_Slope; }
    }

    /// <summary>
    /// Gets the curvature of the signal.
    /// </summary>
    public IDataPointList Curvature
    {
      get { return m_Curvature; }
    }

    /// <summary>
    /// Precomputes the specified source.
    /// </summary>
    /// <remarks>
    /// This method is intended to convert lazy implementations of IDerivatives
    /// into container implementations (i.e. DerivativeContainer). Once this
    /// method is invoked, the derivative data resides completely in memory.
    /// </remarks>
    public static DerivativeContainer Precompute(IDerivatives source)
    {
      if (source == null)
      {
        throw new ArgumentNullException("source");
      }

      var signal = source.Signal;
      var smoothed = source.Smoothed;
      var slope = source.Slope;
      var curvature = source.Curvature;

      // Count comes from the signal, so each derivative list must have at least that many points;
      // any extra points are dropped.
      var count = signal.Count;
      var precomputedSmoothed = new DataPointList(count);
      var precomputedSlope = new DataPointList(count);
      var precomputedCurvature = new DataPointList(count);

      // Reads every derivative by index exactly once, so lazy sources do all their evaluation
      // here.
      for (var i = 0; i < count; i++)
      {
        precomputedSmoothed.Add(smoothed[i]);
        precomputedSlope.Add(slope[i]);
        precomputedCurvature.Add(curvature[i]);
      }

      // The signal is passed through as it stands; only the three derivative lists are rebuilt.
      return new DerivativeContainer(signal, precomputedSmoothed, precomputedSlope, precomputedCurvature);
    }

  }
}
