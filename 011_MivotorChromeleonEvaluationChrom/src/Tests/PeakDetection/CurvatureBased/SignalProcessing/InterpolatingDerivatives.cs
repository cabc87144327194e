using System;
using System.Collections;
using System.Collections.Generic;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Tests.PeakDetection.CurvatureBased.SignalProcessing
{
  /// <summary>
  /// A class that defines the points of derivative data by interpolating between points of a given
  /// <see cref="IDerivatives"/> implementation according to the x coordinates of the signal.
  /// </summary>
  internal class InterpolatingDerivatives : IDerivatives
  {
    private readonly IDataPointList m_Signal;
    private readonly IDataPointList m_Smoothed;
    private readonly IDataPointList m_Slope;
    private readonly IDataPointList m_Curvature;

    /// <summary>
    /// Initializes a new instance of the <see cref="InterpolatingDerivatives"/> class.
    /// </summary>
    /// <param name="signal">The signal.</param>
    /// <param name="interpolated">The interpolated.</param>
    public InterpolatingDerivatives(IDataPointList signal, IDerivatives interpolated)
    {
      if (signal == null)
      {
        throw new ArgumentNullException("signal");
      }
      if (interpolated == null)
      {
        throw new ArgumentNullException("interpolated");
      }

      // InterpolatingList reads element 0 of each derivative list, so a source without points is
      // rejected here.
      var count = interpolated.Signal.Count;
      if (count == 0)
      {
        throw new ArgumentException(Resources.ErrorNotEnoughDataPoints);
      }

      m_Signal = signal;
      // Each point takes its X from signal and its Y by linear interpolation of the source
      // derivative at that X.
      m_Smoothed = new InterpolatingList(m_Signal, interpolated.Smoothed);
      m_Slope = new InterpolatingList(m_Signal, interpolated.Slope);
      m_Curvature = new InterpolatingList(m_Signal, interpolated.Curvature);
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
    /// Internal class that represents interpolation of a derivative list.
    /// </summary>
    /// <seealso cref="Mivotor.Chromeleon.RawData.IDataPointList" />
    private class InterpolatingList : IDataPointList
    {
      private readonly IDataPointList m_Signal;
      private readonly IDataPointList m_Interpolated;
      private readonly int m_InterpolatedCount;
      private readonly double m_RangeMin;

      private double m_X0;
      private double m_Y0;
      private double m_Y1;
      private double m_InvWidth;

      /// <summary>
      /// Start above end describes an empty range, so the first indexer access always calls MoveTo.
      /// </summary>
      private double m_CurrentRangeStartX = double.PositiveInfinity;
      private double m_CurrentRangeEndX = double.NegativeInfinity;

      /// <summary>
      /// -1 means no segment has been selected yet.
      /// </summary>
      private int m_LastInterpolationIndex = -1;

      /// <summary>
      /// Initializes a new instance of the <see cref="InterpolatingList"/> class.
      /// </summary>
      /// <param name="signal">The signal.</param>
      /// <param name="interpolated">The interpolated.</param>
      public InterpolatingList(IDataPointList signal, IDataPointList interpolated)
      {
        m_Signal = signal;
        m_Interpolated = interpolated;
        // cache the list count to guard against lazy evaluation
        m_InterpolatedCount = m_Interpolated.Count;
        // cache the first coordinate
        m_RangeMin = m_Interpolated[0].X;
      }

      /// <summary>
      /// Gets the count.
      /// </summary>
      public int Count
      {
        get { return m_Signal.Count; }
      }

      /// <summary>
      /// Determines the index at or after given X coordinate.
      /// </summary>
      /// <param name="x">X coordinate.</param>
      /// <returns>Index.</returns>
      public int IndexAtOrAfter(double x)
      {
        return m_Signal.IndexAtOrAfter(x);
      }

      /// <summary>
      /// Determines the index at or before given X coordinate.
      /// </summary>
      /// <param name="x">X coordinate.</param>
      /// <returns>Index.</returns>
      public int IndexAtOrBefore(double x)
      {
        return m_Signal.IndexAtOrBefore(x);
      }

      /// <summary>
      /// Gets the interpolation index.
      /// </summary>
      private int GetInterpolationIndex(double x)
      {
        // if we just move a bit in some direction
        if (x < m_CurrentRangeStartX && m_LastInterpolationIndex > 0)
        {
          // search downwards as we just seem to go downwards in domain
          if (x >= m_Interpolated[m_LastInterpolationIndex - 1].X)
          {
            return m_LastInterpolationIndex - 1;
          }
        }
        else if (x > m_CurrentRangeEndX && m_LastInterpolationIndex < m_InterpolatedCount - 2)
        {
          // search upwards as we just seem to go upwards in domain
          if (x <= m_Interpolated[m_LastInterpolationIndex + 1].X)
          {
            return m_LastInterpolationIndex + 1;
          }
        }

        // An X at or before the first source point uses segment 0 and is extrapolated from it.
        var result = x > m_RangeMin ? m_Interpolated.IndexAtOrBefore(x) : 0;

        // Steps back from the last source point so that iBefore + 1 stays a valid index; X beyond
        // the last point is extrapolated along the last segment.
        if (result == m_InterpolatedCount - 1)
        {
          result--;
        }
        return result;
      }

      /// <summary>
      /// Moves to the interpolation range containing the specified X coordinate.
      /// </summary>
      /// <param name="x">X coordinate.</param>
      private void MoveTo(double x)
      {
        // special case where no interpolation takes place (very low resolution?)
        if (m_InterpolatedCount == 1)
        {
          // With one source point the value is constant over the whole signal: Y0 equals Y1, so
          // ratio has no effect. The range spans the signal, so MoveTo never runs again.
          m_CurrentRangeStartX = m_Signal[0].X;
          m_CurrentRangeEndX = m_Signal[m_Signal.Count - 1].X;
          m_X0 = 0L;
          m_Y0 = m_Y1 = m_Interpolated[0].Y;
          m_InvWidth = 1.0;

          return;
        }

        var iBefore = GetInterpolationIndex(x);

        var dpBefore = m_Interpolated[iBefore];
        var dpAfter = m_Interpolated[iBefore + 1];

        // The first segment's range is widened back to the signal's first X, so earlier points
        // extrapolate without another search.
        m_CurrentRangeStartX = iBefore == 0 ? m_Signal[0].X : dpBefore.X;
        m_CurrentRangeEndX = iBefore == m_InterpolatedCount - 2 ? m_Signal[m_Signal.Count - 2].X : dpAfter.X;

        m_X0 = dpBefore.X;
        m_InvWidth = 1.0 / (dpAfter.X - dpBefore.X);

        m_Y0 = dpBefore.Y;
        m_Y1 = dpAfter.Y;

        // Lets GetInterpolationIndex try the adjacent segment first on the next move.
        m_LastInterpolationIndex = iBefore;
      }

      /// <summary>
      /// Gets the element with the specified index.
      /// </summary>
      public DataPoint this[int index]
      {
        get
        {
          double x = m_Signal[index].X;

          // move to the range containing x if necessary
          if (x < m_CurrentRangeStartX || x > m_CurrentRangeEndX)
          {
            MoveTo(x);
          }

          // Example: X0 = 2, right X = 4 (m_InvWidth = 0.5), Y0 = 10, Y1 = 20 and x = 3 give ratio
          // 0.5 and Y = 15. A ratio outside 0..1 extrapolates linearly.
          double ratio = ((x - m_X0) * m_InvWidth);
          return new DataPoint(x, (m_Y0 * (1.0 - ratio)) + (m_Y1 * ratio));
        }
      }

      public IEnumerator<DataPoint> GetEnumerator()
      {
        return new DataPointEnumerator(this);
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return new DataPointEnumerator(this);
      }
    }
  }
}
