using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
  /// <summary>
  /// Tools to detect baseline segments, i.e., horizontal baseline segments inside peaks.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The algorithm detects baseline segments by searching for segments with an absolute second derivative less
  /// than #BaselineThreshold, while at the same time enforcing a minimum duration of #MinBaselineBoxWidth.
  /// </para>
  /// <para>
  /// The detected segments are extended tangentially and overlaps are removed. Afterwards #ResolvePeakGroupCollisions
  /// shrinks each segment to auto peak group regions. The resulting segment limits are output as a list of limits.
  /// </para>
  /// <para>
  /// In "SkimSingle" mode (see #LowCurvatureBaselineMode) the baselines are extended once. In "SkimRecursively" mode
  /// each baseline is refit repeatedly and adjacent baselines are merged using #RemoveAdjacentBaselines until the
  /// number of baselines no longer decreases.
  /// </para>
  /// </remarks>
  internal class LowCurvatureBaselineDetector
  {

    private TangentialBaselineEstimator m_TangentialEstimator = new TangentialBaselineEstimator();

    /// <summary>
    /// Get or set the tangential estimator used to estimate limits of straight lines.
    /// </summary>
    public TangentialBaselineEstimator TangentialEstimator
    {
      get { return m_TangentialEstimator; }
      set
      {
        if (value == null)
          throw new ArgumentNullException("value");

        m_TangentialEstimator = value;
      }
    }



    /// <summary>
    /// Detect the areas around the baseline.
    /// </summary>
    /// <returns>List of baseline limits.</returns>
    private static IList<IBaseline> EstimateBaseline(PeakDetectionResult pdResult, IDataPointList signal)
    {
      var indices = new List<int>();

      // Start index of the current segment and the parameter signals used to qualify the segment.
      int startIndex = 0;
      // MinBaselineBoxWidth, IsDetecting and BaselineThreshold are signals over time, so each is
      // read at the current point's X rather than once.
      var duration = pdResult.DetectionParameterSignals.MinBaselineBoxWidth;
      var isDetecting = pdResult.DetectionParameterSignals.IsDetecting;
      var threshold = pdResult.DetectionParameterSignals.BaselineThreshold;
      // Starting as Inhibited means a stretch that is already inside the band at index 0 still
      // counts as a transition and sets startIndex.
      State state = State.Inhibited;

      double currentDurationRequirement = 0;

      for (int i = 0; i < signal.Count; i++)
      {
        // Curvature is indexed with the signal's indices, so the two lists are assumed to have the
        // same length and alignment.
        var point = pdResult.Derivatives.Curvature[i];

        State newState;
        // Check if the point qualifies for a baseline point
        if (isDetecting.At(point.X))
          // the point is below the threshold, that means it is inside a baseline outside its limits
          newState = Math.Abs(point.Y) < threshold.At(point.X) ? State.InsideBand : State.OutsideBand;
        else
          newState = State.Inhibited;

        // maximum of all durations passed
        currentDurationRequirement = Math.Max(currentDurationRequirement, duration.At(point.X));

        // Work is done only on state changes; a run of equal states just carries the largest
        // duration requirement forward.
        if (newState != state)
        {
          switch (newState)
          {
            case State.OutsideBand:
              // Only an InsideBand run that ends at an OutsideBand point closes a segment; a run
              // ended by an Inhibited point is dropped without output.
              if (state == State.InsideBand)
              {
                // The width is measured from the first in-band point to the first out-of-band
                // point, so it is one sample wider than the stored segment [startIndex, i - 1].
                double diffTime = signal[i].X - signal[startIndex].X;

                // A zero requirement rejects the segment instead of accepting everything, so a
                // zero MinBaselineBoxWidth turns detection off in that region.
                if (diffTime >= currentDurationRequirement && !Accuracy.IsEpsilonZero(currentDurationRequirement))
                {
                  indices.Add(startIndex);
                  indices.Add(i - 1);
                }
              }
              break;
            case State.InsideBand:
              // Entering the band from either OutsideBand or Inhibited starts a new candidate
              // segment here.
              startIndex = i;

              // reset current duration requirement
              currentDurationRequirement = duration.At(point.X);
              break;
            case State.Inhibited:
              break;
          }
          state = newState;
        }
      }


      // Last baseline point has no ending point. Therefore it's simply cut off at the end of the chromatogram.
      if (state == State.InsideBand && startIndex != signal.Count - 1)
      {
        indices.Add(startIndex);
        indices.Add(signal.Count - 1);
      }

      // The indices are flat start/end pairs of low-curvature segments, in ascending order.
      return CreateBaselineFromIndices(signal, indices);
    }

    /// <summary>
    /// Create a new list of baselines using the given signal and the given indices of data points.
    /// </summary>
    /// <param name="signal"></param>
    /// <param name="indices">
    /// A flat list of indices of segment start/end points. Baselines are created between the end of one segment and
    /// the start of the next one. For example [1, 5, 7, 8] yields the baseline (signal[5], signal[7]).
    /// </param>
    /// <returns>List of baseline limits.</returns>
    private static IList<IBaseline> CreateBaselineFromIndices(IDataPointList signal, IList<int> indices)
    {
      var limits = new List<IBaseline>();
      // Pairing indices[i] with indices[i + 1] for odd i joins the end of one segment to the start
      // of the next; the outer first start and last end are skipped. For example, 2 or fewer
      // indices give no baselines.
      for (var i = 1; i < indices.Count - 1; i += 2)
      {
        var x = indices[i];
        var y = indices[i + 1];

        var baseline = new Baseline(signal[x], signal[y]);

        limits.Add(baseline);
        Log.DebugFormat("baseline segment {0}", baseline);
      }
      return limits;
    }

    /// <summary>
    /// Find the point of maximal distance from a line.
    /// </summary>
    /// <remarks>
    /// This method is used when there is no well defined results returned by the algorithm. For example, when the
    /// region contains a spike of over several data points, the second derivative will anominally remain in the
    /// threshold band. In this case, it's not possible to find any feasible zero crossings or threshold boxes. Therefore
    /// we simply extract a region where two signal tangents meet. A signal spike will automatically be recognized as a
    /// feasible point, thus creating an additional zero crossing. The tangential limits can nun be constructed (as long
    /// as the signal is noisy).
    /// </remarks>
    private static DataPoint GetPointOfMaximalDeviationToLine(DataPointLine line, IDataPointList points, int startIndex,
                                                              int endIndex)
    {
      // Starting from zero with a strict comparison means that if no point lies off the line,
      // line.Start is returned.
      double maxDistance = 0;
      DataPoint maxDeviationPoint = line.Start;

      for (int i = startIndex; i <= endIndex; ++i)
      {
        var point = points[i];
        var distance = Math.Abs(line.VerticalDistance(point));
        if (distance > maxDistance)
        {
          maxDistance = distance;
          maxDeviationPoint = point;
        }
      }

      return maxDeviationPoint;
    }

    /// <summary>
    /// Extend a baseline tangentially.
    /// </summary>
    /// <remarks>
    /// The slopes at the inflection points next to the baseline limits are used to extend the baseline. If these
    /// cannot be determined, the slopes towards the point of maximal deviation from the baseline are used instead.
    /// </remarks>
    /// <param name="baseline">The baseline to extend</param>
    private Baseline ExtendBaseline(IDerivatives derivatives, DataPointLine limits, IBaseline baseline)
    {
      var timeStart = baseline[0].X;
      var timeEnd = baseline[1].X;

      var points = derivatives.Signal;
      // The index range is widened outwards, at-or-before the start and at-or-after the end, so
      // both limits are covered.
      var indexStart = points.IndexAtOrBefore(timeStart);
      var indexEnd = points.IndexAtOrAfter(timeEnd);

      var curvatures = derivatives.Curvature;
      // The two searches run in opposite directions, giving the inflection point nearest each end
      // of the baseline.
      var inflectionPointIndexStart = DataPointListUtilities.DetectZeroCrossing(curvatures, indexStart, indexEnd);
      var inflectionPointIndexEnd = DataPointListUtilities.DetectZeroCrossing(curvatures, indexEnd, indexStart);

      var line = new DataPointLine(baseline[0], baseline[1]);

      DataPoint pointOfHighestDeviation = new DataPoint(0.0, 0.0);
      bool findPointOfHighestDeviation = false;

      // int.MaxValue when either inflection point is missing, so the "fewer than 3 samples apart"
      // test below cannot fire on its own in that case.
      var numIterationBetweenIpLeftIpRight = inflectionPointIndexStart != null && inflectionPointIndexEnd != null
                                            ? inflectionPointIndexEnd.Value - inflectionPointIndexStart.Value
                                            : int.MaxValue;

      // The deviation point is computed whenever either slope has to fall back;
      // findPointOfHighestDeviation makes both sides fall back when the inflection points are
      // fewer than 3 samples apart.
      if (inflectionPointIndexStart == null ||
          inflectionPointIndexEnd == null || numIterationBetweenIpLeftIpRight < 3)
      {
        if (numIterationBetweenIpLeftIpRight < 3)
        {
          findPointOfHighestDeviation = true;
        }
        pointOfHighestDeviation = GetPointOfMaximalDeviationToLine(line, points, indexStart, indexEnd);
      }

      double leftSlope;
      double signLeftSlope;

      if (inflectionPointIndexStart != null && !findPointOfHighestDeviation)
      {
        var slopePoint = derivatives.Slope[inflectionPointIndexStart.Value];
        leftSlope = slopePoint.Y;
        signLeftSlope = leftSlope < 0 ? -1 : 1;
      }
      else
      {
        var tangentialLine = new DataPointLine(line.Start, pointOfHighestDeviation);
        // A zero-length tangent, e.g. when the deviation point is line.Start itself, gives slope 0
        // instead of dividing by a zero Dx.
        leftSlope = Accuracy.IsEpsilonZero(tangentialLine.Dx) ? 0 : tangentialLine.Slope;
        signLeftSlope = line.VerticalDistance(pointOfHighestDeviation) >= 0 ? 1 : -1;
      }

      double rightSlope;
      double signRightSlope;
      if (inflectionPointIndexEnd != null && !findPointOfHighestDeviation)
      {
        var slopePoint = derivatives.Slope[inflectionPointIndexEnd.Value];
        rightSlope = slopePoint.Y;
        // The sign rule is mirrored against the left side: a falling right slope gives +1 and a
        // rising one gives -1.
        signRightSlope = rightSlope <= 0 ? 1 : -1;
      }
      else
      {
        var tangentialLine = new DataPointLine(pointOfHighestDeviation, line.End);
        rightSlope = Accuracy.IsEpsilonZero(tangentialLine.Dx) ? 0 : tangentialLine.Slope;
        signRightSlope = line.VerticalDistance(pointOfHighestDeviation) >= 0 ? 1 : -1;
      }

      var slopeMidPoint = line.Slope;
      // The lift-off and touch-down scales grow with how much the edge slope differs from the
      // baseline's own slope.
      var scaleFLeft = m_TangentialEstimator.LiftOff.At(line.Start.X) * Math.Abs(leftSlope - slopeMidPoint);
      var scaleFRight = m_TangentialEstimator.TouchDown.At(line.End.X) * Math.Abs(rightSlope - slopeMidPoint);

      return TangentialBaselineEstimator.GetBaselineByIndex(derivatives, limits, signLeftSlope, indexStart, scaleFLeft, signRightSlope, indexEnd, scaleFRight);
    }


    /// <summary>
    /// Extend all baselines tangentially, each limited by its neighbouring baselines, and remove overlaps of the
    /// extended baselines.
    /// </summary>
    /// <param name="baselines">The baselines to extend</param>
    private IList<IBaseline> ExtendBaselines(PeakDetectionResult pdResult, IList<IBaseline> baselines)
    {
      var points = pdResult.Derivatives.Signal;

      // The limits line sits at a far-negative Y so that only its time range matters.
      var endTimeLastBaseline = -1e12;

      IList<IBaseline> extendedBaselines = new List<IBaseline>();
      for (int i = 0; i < baselines.Count; i++)
      {
        var minTime = points[0].X;
        var maxTime = points[points.Count - 1].X;
        if (i > 0)
          minTime = baselines[i - 1][1].X;

        // The right neighbour limits every baseline but the last, which reaches to the signal end;
        // any remaining overlaps are removed afterwards.
        if (i < baselines.Count - 1)
          maxTime = baselines[i + 1][0].X;

        var limits = new DataPointLine(minTime, endTimeLastBaseline, maxTime, endTimeLastBaseline);

        var extendedBaseline = ExtendBaseline(pdResult.Derivatives, limits, baselines[i]);
        extendedBaselines.Add(extendedBaseline);
      }

      return BaselineListHelper.RemoveOverlaps(extendedBaselines, points);
    }

    /// <summary>
    /// Check if the baseline lies above the chromatogram by more than half the signal noise at any point.
    /// </summary>
    private static bool IsBaselineAbove(IDataPointList points, ISignal<double> signalNoise, IBaseline baseline)
    {
      DataPointLine baselineLimits = new DataPointLine(baseline[0], baseline[1]);
      int start = points.IndexAtOrAfter(baselineLimits.Start.X);
      int end = points.IndexAtOrBefore(baselineLimits.End.X);
      for (int i = start; i <= end; ++i)
      {
        DataPoint p = points[i];
        // A negative vertical distance means the point lies below the line; half the local noise
        // is allowed before the baseline counts as lying above the signal.
        if (baselineLimits.VerticalDistance(p) < -signalNoise.At(p.X) / 2)
          return true;
      }
      return false;
    }


    private static IList<IBaseline> RemoveBaselinesAboveChromatogram(PeakDetectionResult result, IList<IBaseline> baselines)
    {
      // Returns a new list; the input list is not changed.
      return baselines.Where(p => !IsBaselineAbove(result.Derivatives.Signal, result.DetectionParameterSignals.SignalNoise, p)).ToList();
    }

    /// <summary>
    /// Merge neighbouring baselines.
    /// </summary>
    private static IList<IBaseline> RemoveAdjacentBaselines(IList<IBaseline> baselines)
    {
      IList<IBaseline> filteredBaselines = new List<IBaseline>();

      if (baselines.Count > 0)
      {
        // The cast expects concrete Baseline instances. Merging sets the EndPoint on the first
        // baseline of each touching run, so the input objects are changed in place.
        var current = (Baseline) baselines[0];
        filteredBaselines.Add(current);
        for (var i = 1; i < baselines.Count; i++)
        {
          DataPoint currentBaselineEndPoint = current.EndPoint;
          // Baselines are merged only when one's end time equals the next one's start within
          // epsilon; an overlap or gap keeps them apart.
          if (Accuracy.EpsilonEquals(currentBaselineEndPoint.X, baselines[i][0].X))
            current.EndPoint = baselines[i][1];
          else
          {
            current = (Baseline) baselines[i];
            filteredBaselines.Add(current);
          }
        }
      }

      return filteredBaselines;
    }

    private static readonly ILog Log = LogManager.GetLogger(typeof (LowCurvatureBaselineDetector));


    /// <summary>
    /// Construct inverted baselines, i.e., the baselines inside the peaks from high low curvature baselines.
    /// </summary>
    private static List<IBaseline> Invert(PeakDetectionResult result, IList<IBaseline> baselines)
    {
      var invertedBaselines = new List<IBaseline>();

      var points = result.Derivatives.Signal;
      // The complement is built across the whole signal: the gaps before, between and after the
      // given baselines, skipping gaps of zero width.
      DataPoint startPoint = points[0];

      foreach (var baseline in baselines)
      {
        if (!Accuracy.EpsilonEquals(startPoint.X, baseline[0].X))
          invertedBaselines.Add(new Baseline(startPoint, baseline[0]));
        startPoint = baseline[1];
      }
      if (!Accuracy.EpsilonEquals(startPoint.X, points[points.Count - 1].X))
        invertedBaselines.Add(new Baseline(startPoint, points[points.Count - 1]));

      return invertedBaselines;
    }

    static IList<IBaseline> ResolvePeakGroupCollisions(IEnumerable<IBaseline> baselines, IDataPointList signal,
      StepSignal<Grouping> grouping)
    {
      IList<IBaseline> filteredBaselines = new List<IBaseline>();

      double startSignalTime = signal[0].X;
      double endSignalTime = signal[signal.Count - 1].X;

      foreach (var baseline in baselines)
      {
        double startTime = baseline[0].X;
        double endTime = baseline[1].X;

        // iterate through baseline until they don't overlap with non-autogroup regions
        while (grouping.At(startTime) != Grouping.Auto && startTime < endTime)
        {
          // Update start time
          double nextStartTime = grouping.GetNextStartTime(startTime);
          if (nextStartTime < endSignalTime)
          {
            var nextIndex = signal.IndexAtOrAfter(nextStartTime);
            nextStartTime = signal[nextIndex].X;
          }
          else
          {
            // When there is no later change inside the signal, the start jumps to the signal end,
            // and the width check below then drops the baseline.
            startTime = endSignalTime;
            break;
          }
          startTime = nextStartTime;
        }

        // Update end time now.
        while (grouping.At(endTime) != Grouping.Auto && startTime < endTime)
        {
          // Moves the end back to the start of its non-Auto region, snapped to a sample at or
          // before it.
          double previousEndTime = grouping.GetStartTime(endTime);
          if (startSignalTime < previousEndTime)
          {
            var previousIndex = signal.IndexAtOrBefore(previousEndTime);
            previousEndTime = signal[previousIndex].X;
          }
          else
          {
            endTime = startSignalTime;
            break;
          }
          endTime = previousEndTime;
        }

        // Baselines squeezed to about zero width are dropped; the rest are re-cut by interpolation
        // at the new times, which keeps the original line.
        if (endTime - startTime > 1e-12)
        {
          var newBaseline = baseline.Interpolate(startTime);
          var finalBaseline = baseline.Interpolate(endTime);
          var interpolatedBaseline = new Baseline(newBaseline, finalBaseline);
          filteredBaselines.Add(interpolatedBaseline);
        }
      }

      return filteredBaselines;
    }

    /// <summary>
    /// Underlying implementation of low curvature baseline detection algorithm.
    /// </summary>
    private LowCurvatureBaselines DetectInternal(PeakDetectionResult result)
    {
      var baselineResult = new LowCurvatureBaselines(result);

      IList<IBaseline> baselines = EstimateBaseline(result, result.Derivatives.Signal);
      // DetectedBaselines stores the raw complements before any extension, as a record of what was
      // detected.
      baselineResult.DetectedBaselines.AddRange(Invert(result, baselines));

      switch (Configuration.Instance.LowCurvatureBaselineMode)
      {
        case LowCurvatureBaselineMode.SkimSingle:
          baselines = ExtendBaselines(result, baselines);
          baselines = RemoveBaselinesAboveChromatogram(result, baselines);
          break;
        case LowCurvatureBaselineMode.SkimRecursively:
          baselines = ExtendBaselines(result, baselines);
          baselines = RemoveAdjacentBaselines(baselines);
          // Each pass must reduce the count or the loop stops, so it ends after at most as many
          // passes as there are baselines.
          while (true)
          {
            int numberOfBaselines = baselines.Count;
            baselines = ExtendBaselines(result, baselines);
            baselines = RemoveAdjacentBaselines(baselines);
            baselines = RemoveBaselinesAboveChromatogram(result, baselines);
            if (baselines.Count >= numberOfBaselines)
              break;
          }
          break;
      }

      // Clipping to Auto regions is the last step, so extension and merging never see the clipped
      // limits.
      baselines = ResolvePeakGroupCollisions(baselines, result.Derivatives.Signal, result.DetectionParameterSignals.PeakGrouping);

      baselineResult.Baselines.AddRange(baselines);

      return baselineResult;
    }


    private enum State
    {
      InsideBand,
      OutsideBand,
      Inhibited,
    }


    /// <summary>
    /// Detect the baseline limits around un-detected baselines.
    /// </summary>
    /// <remarks>
    /// When the MinBaselineBoxWidth is constantly 0, no detection is performed and an empty result is returned.
    /// </remarks>
    public LowCurvatureBaselines Detect(PeakDetectionResult result)
    {
      // The cast expects MinBaselineBoxWidth to be a StepSignal.
      var min = (StepSignal<double>) result.DetectionParameterSignals.MinBaselineBoxWidth;
      var chroma = result.ChromatogramModel;
      var reader = chroma.SignalReader;
      var startTime = reader[0].X;
      var endTime = reader[reader.Count - 1].X;

      // Skips all work only when the width is zero over the whole chromatogram; a width that is
      // zero in some regions is handled inside EstimateBaseline.
      return min.IsConstant(startTime, endTime) && Accuracy.IsEpsilonZero(min.At(startTime)) ? new LowCurvatureBaselines(result) : DetectInternal(result);
    }
  }
}
