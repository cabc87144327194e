using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
  internal static class PeakGroupBuilder
  {
    public static void GroupPeaks(PeakDetectionResult result, IList<Peak> peaks)
    {
      if (result == null)
        throw new ArgumentNullException("result");
      if (peaks == null)
        throw new ArgumentNullException("peaks");

      // The algorithm version chooses the builder, so results stored with an older version keep
      // their old grouping.
      if (result.AlgorithmVersion.Contains(CobraFix.CM7_12280_ConsiderPeakGroupEndMode))
      {
        var builder = new PeakGroupBuilderV2(result);
        builder.GroupPeaks(peaks);
      }
      else
      {
        var builder = new PeakGroupBuilderV1(result);
        builder.GroupPeaks(peaks);
      }

    }

    class PeakGroupBuilderV1
    {
      private Peak CurrentPeak { get; set; }

      private PeakDetectionResult Result { get; set; }

      internal PeakGroupBuilderV1(PeakDetectionResult result)
      {
        Result = result;
        CurrentPeak = null;
      }

      /// <summary>
      /// Finishes the last peak group.
      /// </summary>
      private void CloseLastPeakGroupIfAny()
      {
        if (CurrentPeak != null)
        {
          Result.Add(CurrentPeak);
          CurrentPeak = null;
        }
      }

      /// <summary>
      /// Returns the timestamp of the next forced baseline point after the given time or infinity if 
      /// no such time exists.
      /// </summary>
      private double GetNextForcedBaselinePoint(double time)
      {
        double next = double.PositiveInfinity;
        foreach (var t in Result.ForcedBaselinePoints)
        {
          var t2 = (double)t;
          if (t2 > time)
          {
            next = Math.Min(next, t2);
          }
        }
        return next;
      }

      /// <summary>
      /// Process a peak in an auto group.
      /// </summary>
      private void ProcessPeakInAutoGroup(Peak peak)
      {
        // Check if a new peak group must be created
        if (CurrentPeak == null)
        {
          CurrentPeak = peak;
        }
        else
        {
          double endTimePreviousPeak = CurrentPeak.EndPoint.X;
          double startTimeCurrentPeak = peak.StartPoint.X;
          // The forced-point check is inclusive at both ends, so a point exactly at a peak
          // boundary still splits the group.
          var containsForcedBaselinePoint = Result.ForcedBaselinePoints.Any(pt => endTimePreviousPeak <= pt && pt <= startTimeCurrentPeak);

          // Any change in IsDetecting between the peaks, or detection being off at the midpoint of
          // the gap, ends the group.
          var noDetection = !Result.DetectionParameterSignals.IsDetecting.IsConstant(endTimePreviousPeak, startTimeCurrentPeak) || 
            !Result.DetectionParameterSignals.IsDetecting.At((startTimeCurrentPeak + endTimePreviousPeak) / 2);

          // a change of the locked baseline value between the peaks separates peak groups
          var constantLockedBaselineChange = !Result.DetectionParameterSignals.LockedBaselineSignalValue.IsConstant(
            endTimePreviousPeak, startTimeCurrentPeak);

          if (containsForcedBaselinePoint || noDetection || constantLockedBaselineChange)
          {
            this.CloseLastPeakGroupIfAny();
            CurrentPeak = peak;
          }
        }

        // Apex handling is different comparing fixed and auto peaks
        {
          DataPoint peakApex = peak.ApexPoint;
          // The merged group takes the highest apex and the right tangent and end of the last peak
          // it takes in, while keeping the start of its first peak.
          if (peakApex.Y > CurrentPeak.ApexPoint.Y)
          {
            CurrentPeak.PrimaryResults.ApexPoint = peak.ApexPoint;
          }

          // No other value should be changed when the peak is changed
          CurrentPeak.PrimaryResults.RightTangentPoint = peak.RightTangentPoint;
          CurrentPeak.PrimaryResults.RightTangentSlope = peak.RightTangentSlope;
          CurrentPeak.EndPoint = peak.EndPoint;
        }
      }

      /// <summary>
      /// Process a fixed peak.
      /// </summary>
      private void ProcessPeakInFixedGroup(Peak peak)
      {
        // Just simply add the peak to the list of resulting peaks, nothing else has to be done
        CloseLastPeakGroupIfAny();
        Result.Add(peak);
      }


      /// <summary>
      /// Process a peak outside any specified peak group similar to ProcessPeakInFixedGroup.
      /// </summary>
      private void ProcessPeakOutsideOfPeakGroup(Peak peak)
      {
        // Just simply add the peak to the list of resulting peaks, nothing else has to be done
        CloseLastPeakGroupIfAny();
        Result.Add(peak);
      }

      /// <summary>
      /// Extends all fixed groups in such a way that all other peaks are excluded.
      /// </summary>
      /// <remarks>
      /// This method is necessary since peaks are allowed to start inside a fixed group. Hence the fixed group must be
      /// extended such that all peaks are excluded. Otherwise peak areas will be wrong since we do not track the peaks
      /// inside the groups.
      /// </remarks>
      IEnumerable<Peak> CreateFixedPeakGroups(IList<Peak> otherPeaks)
      {
        // Find fixed groups and pick first and last peak in the corresponding time range. Their actual boundaries will
        // then be extended such that all other peaks are filtered out.
        IList<Peak> peaks = new List<Peak>();
        var points = Result.Derivatives.Signal;

        var groups = Result.DetectionParameterSignals.PeakGrouping;
        var pointsXStart = points[0].X;
        var pointsXEnd = points[points.Count - 1].X;

        // The loop walks through grouping regions, and each fixed region is cut further at
        // detection, locked-baseline and forced-point changes.
        for (double time = pointsXStart; time < pointsXEnd;)
        {
          // Time of new grouping mode ...
          var nextGroupStartTime = groups.GetNextStartTime(time);

          // If group is fixed ...
          if (groups.At(time) == Grouping.Fixed)
          {
            do
            {
              var nextIsDetectingStartTime = Result.DetectionParameterSignals.IsDetecting.GetNextStartTime(time);
              var nextLockedBaselineStartTime =
                Result.DetectionParameterSignals.LockedBaselineSignalValue.GetNextStartTime(time);
              var nextForcedBaselinePointTime = GetNextForcedBaselinePoint(time);

              // time of next state change
              var newTime = Math.Min(Math.Min(nextGroupStartTime, nextIsDetectingStartTime),
                Math.Min(nextLockedBaselineStartTime, nextForcedBaselinePointTime));

              // Compute boundaries such that a group includes all peaks in it
              if (Result.DetectionParameterSignals.IsDetecting.At(time))
              {
                var center = (time + newTime) / 2.0;

                var indexLeft = time;
                var indexRight = newTime;

                // Extend left boundary of group such that no peak left of center is included in it
                foreach (var peakPassed in otherPeaks)
                {
                  if (peakPassed.ApexPoint.X < center)
                  {
                    // Peaks whose apex lies left of the centre push the left edge to their end;
                    // all others pull the right edge to their start, so each fixed sub-range keeps
                    // out every non-fixed peak.
                    indexLeft = Math.Max(peakPassed.EndPoint.X, indexLeft);
                  }
                  else
                  {
                    indexRight = Math.Min(peakPassed.StartPoint.X, indexRight);
                  }
                }

                // Compute positions in the signals per computed time. Boundaries are enclosing.
                var startPosition = points.IndexAtOrAfter(indexLeft);
                var endPosition = points.IndexAtOrBefore(indexRight);
                // Sub-ranges spanning fewer than 4 samples make no group peak.
                if (endPosition - startPosition >= 3)
                {
                  // Compute index of highest apex and add new peak
                  var indexApex =
                    DataPointListUtilities.GetIndexOfMaximumInIndexRange(points, startPosition, endPosition);
                  var newPeak = new Peak();
                  newPeak.PrimaryResults = new PrimaryResults();
                  newPeak.PrimaryResults.ApexPoint = points[indexApex];
                  newPeak.StartPoint = points[startPosition];
                  newPeak.EndPoint = points[endPosition];
                  peaks.Add(newPeak);
                }
              }
              time = newTime;
            } while (time < nextGroupStartTime);
          }

          time = nextGroupStartTime;
        }

        return peaks;
      }


      /// <summary>
      /// Replace the peaks inside fixed groups by peaks spanning the fixed groups.
      /// </summary>
      private IList<Peak> ReplaceFixedGroupPeaks(IList<Peak> peaks)
      {
        // We cannot track if a peak starts inside a fixed group hence it is necessary to extend fixed groups with peaks
        if (Result.DetectionParameterSignals.PeakGrouping.Any(p => p == Grouping.Fixed))
        {
          var otherPeaks = peaks.Where(peak => !(Result.DetectionParameterSignals.PeakGrouping.At(peak.ApexPoint.X) == Grouping.Fixed)).ToList();
          var extendedPeaks = CreateFixedPeakGroups(otherPeaks);
          // Union compares by reference here; the result is re-sorted by apex because the grouping
          // loop below expects ascending order.
          peaks = otherPeaks.Union(extendedPeaks).OrderBy(peak => peak.ApexPoint.X).ToList();
        }
        return peaks;
      }

      /// <summary>
      /// Group all peaks such that peaks that qualify for being in an auto group are consecutively assigned to a
      /// peak group. We assume that peaks have already been sorted ascending by apex values time.
      /// </summary>
      internal void GroupPeaks(IList<Peak> peaks)
      {
        // This pre-processing step has to be executed first to make sure that fixed peak groups don't interfere with
        // auto peak group creation
        peaks = ReplaceFixedGroupPeaks(peaks);

        foreach (var p in peaks)
        {
          // Decide based on mode which action has to be performed
          var grouping = Result.DetectionParameterSignals.PeakGrouping.At(p.ApexPoint.X);
          switch (grouping)
          {
            case Grouping.Auto:
              ProcessPeakInAutoGroup(p);
              break;
            case Grouping.Fixed:
              ProcessPeakInFixedGroup(p);
              break;
            case Grouping.Off:
              ProcessPeakOutsideOfPeakGroup(p);
              break;
            default:
              throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(grouping);
          }
        }
        // Tidy up ...
        CloseLastPeakGroupIfAny();
        // Result is cleared, so an instance can group only once.
        Result = null;
      }
    }



    class PeakGroupBuilderV2
    {
      private readonly PeakDetectionResult m_Result;

      public PeakGroupBuilderV2(PeakDetectionResult result)
      {
        m_Result = result;
      }
      
      internal void GroupPeaks(IEnumerable<Peak> peaks)
      {
        var ranges = m_Result.PeakGroupingRanges;
        var groups = new List<Tuple<PeakGroupingRange, List<Peak>>>();
        PeakGroupingRange currentRange = null;
        List<Peak> currentGroup = null;

        bool useCenterOfPeak = m_Result.AlgorithmVersion.Contains(CobraFix.CM7_20715_UsePeakCenterForBuildingPeakGroups);

        foreach (var peak in peaks)
        {
          PeakGroupingRange currentPeakGroupingRange;

          if (useCenterOfPeak)
            currentPeakGroupingRange = ranges.FindRange(PeakListHelper.GetCenterTime(peak));
          else
            currentPeakGroupingRange = ranges.FindRange(peak.ApexPoint.X);

          // A peak outside every range always opens its own group; peaks in the same range join
          // only while consecutive.
          if (currentPeakGroupingRange == null || currentPeakGroupingRange != currentRange)
          {
            currentGroup = new List<Peak>();
            groups.Add(Tuple.Create(currentPeakGroupingRange, currentGroup));
          }

          currentGroup.Add(peak);
          currentRange = currentPeakGroupingRange;
        }

        foreach (var group in groups)
        {
          CreatePeakGroup(group.Item1, group.Item2);
        }
      }

      private void CreatePeakGroup(PeakGroupingRange range, List<Peak> peaksInGroup)
      {
        if (range == null)
        {
          // Groups without a range hold exactly one peak, which is passed on unchanged.
          m_Result.Add(peaksInGroup.FirstOrDefault());
          return;
        }

        var dataPoints = m_Result.Derivatives.Signal;

        var peakGroup = new Peak();

        if (range.StartMode == Grouping.Fixed)
        {
          var indexStart = dataPoints.IndexAtOrAfter(range.StartTime);
          peakGroup.StartPoint = dataPoints[indexStart];
        }
        else
        {
          peakGroup.StartPoint = peaksInGroup[0].StartPoint;
        }

        if (range.EndMode == Grouping.Fixed)
        {
          var indexEnd = dataPoints.IndexAtOrBefore(range.EndTime);
          peakGroup.EndPoint = dataPoints[indexEnd];
        }
        else
        {
          peakGroup.EndPoint = peaksInGroup[peaksInGroup.Count - 1].EndPoint;
        }
        peakGroup.PrimaryResults = new PrimaryResults();
        peakGroup.PrimaryResults.ApexPoint = GetHighestApex(peaksInGroup);
        // The flags mark which group edges were taken from peaks rather than fixed by the range.
        m_Result.Add(peakGroup, range.StartMode != Grouping.Fixed, range.EndMode != Grouping.Fixed);

        m_Result.DisabledRiderIdentification.Add(peakGroup);
      }

      private static DataPoint GetHighestApex(IEnumerable<IPeak> peaks)
      {
        DataPoint? highest = null;
        foreach (var peak in peaks)
        {
          var apex = peak.ApexPoint;

          // On equal heights the earlier apex is kept. An empty sequence would throw when .Value
          // is read.
          if (highest != null && highest.Value.Y >= apex.Y)
            continue;
          highest = apex;
        }
        return highest.Value;
      }
    }


  }
}
