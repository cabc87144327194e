using System;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.ClassicCM6;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection
{
  internal class PeakTangents
  {
    /// <summary>
    /// The left tangent
    /// </summary>
    /// <remarks>
    /// This property is internally computed only when there are enough data points between the
    /// start and the apex. Otherwise this property is always the empty Nullable<DataPointLine>.
    /// </remarks>
    public DataPointLine? LeftTangent
    {
      get;
      private set;
    }

    /// <summary>
    /// The right tangent
    /// </summary>
    /// <remarks>
    /// This property is internally computed only when there are enough data points between the
    /// apex and the end. Otherwise this property is always the empty Nullable<DataPointLine>. 
    /// </remarks>
    public DataPointLine? RightTangent
    {
      get;
      private set;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PeakTangents"/> class.
    /// </summary>
    /// <param name="points">The points.</param>
    /// <param name="start">The start time of the peak.</param>
    /// <param name="apex">The apex time of the peak.</param>
    /// <param name="end">The end time of the peak.</param>
    public PeakTangents(IDataPointList points, double start, double apex, double end)
    {
      if (points == null)
      {
        throw new ArgumentNullException("points");
      }
      if (start < points[0].X || end > points[points.Count - 1].X)
      {
        throw new ArgumentException("peak is not within time range of chromatogram");
      }
      // The negated comparisons also reject NaN times.
      if (!(start <= apex) || !(apex <= end))
      {
        throw new ArgumentException("apex must be between start and end");
      }

      int iStart = points.IndexAtOrAfter(start);
      int iEnd = points.IndexAtOrBefore(end);
      // Fewer than 5 index steps between start and end leave both tangents null.
      if (iEnd - iStart < 5)
      {
        return;
      }

      // determine the indexes of the apex
      int iApex = points.IndexAtOrBefore(apex);

      // Spike tolerance is 1% of the larger height difference between the apex and either end.
      // Example: Y of 2, 102 and 12 give max(100, 90) * 0.01 = 1.0.
      double maxSpikeWidthSum = 0.01 * Math.Max(Math.Abs(points[iStart].Y - points[iApex].Y), Math.Abs(points[iApex].Y - points[iEnd].Y));
      SmoothSpline spline = SmoothSpline.FitSpline(points, iStart, iEnd, maxSpikeWidthSum);

      // Spline indices are relative to iStart; the left search walks down from the apex toward
      // index 0.
      LeftTangent = FindTangentAtZeroCurvature(points, spline, iApex - iStart, 0);

      iApex = points.IndexAtOrAfter(apex); // Apex has to be on exactly the same point for left and right tangent.
      RightTangent = FindTangentAtZeroCurvature(points, spline, iApex - iStart, iEnd - iStart);
    }

    /// <summary>
    /// Walks from start toward end and stops at the first index where the curvature meets or
    /// crosses zero against the previous index; end itself is never tested. Returns null when start
    /// equals end or no such index is found.
    /// </summary>
    private static DataPointLine? FindTangentAtZeroCurvature(IDataPointList points, SmoothSpline spline, int start, int end)
    {
      // find set of points with different signs
      int sign = Math.Sign(end - start);
      if (sign != 0)
      {
        int lastIndex = start + sign;
        while (lastIndex != end)
        {
          if (spline.GetCurve(lastIndex - sign) * spline.GetCurve(lastIndex) <= 0)
          {
            // The line runs through the spline point with the spline slope; its second point lies
            // one X unit back toward start.
            return new DataPointLine(
              spline.GetX(lastIndex), 
              spline.GetY(lastIndex), 
              spline.GetX(lastIndex) - sign, 
              spline.GetY(lastIndex) - sign * spline.GetSlope(lastIndex));
          }
          lastIndex += sign;
        }
      }
      return null;
    }

    public static void ComputeForAllPeaks(ChromatogramModel model)
    {
      var spline = model.SignalReader;

      foreach (Peak peak in model.Peaks)
      {
        // Riders are skipped and keep their existing tangent results; a null tangent also leaves
        // the earlier values unchanged.
        if (!peak.IsRider)
        {
          var tangents = new PeakTangents(spline, peak.StartPoint.X, peak.ApexPoint.X, peak.EndPoint.X);
          if (tangents.LeftTangent != null)
          {
            peak.PrimaryResults.LeftTangentPoint = tangents.LeftTangent.Value.Start;
            peak.PrimaryResults.LeftTangentSlope = tangents.LeftTangent.Value.Slope;
          }
          if (tangents.RightTangent != null)
          {
            peak.PrimaryResults.RightTangentPoint = tangents.RightTangent.Value.Start;
            peak.PrimaryResults.RightTangentSlope = tangents.RightTangent.Value.Slope;
          }
        }
      }
    }
  }
}
