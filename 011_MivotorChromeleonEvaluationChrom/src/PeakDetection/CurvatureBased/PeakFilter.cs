/*
 * Removes peaks from a PeakDetectionResult that fail the detection settings: absolute area, height
 * and width limits, relative area and height limits, shoulder and negative-peak settings, too few
 * raw data points, and riders without a main peak. Each threshold is a time-dependent signal read
 * at the peak's apex time with At. Each filter gathers its victims in a list, calls RemoveMany
 * once after the loop, and returns whether anything was removed. The loop's sequence may be a lazy
 * Where over result.Peaks, so it is not changed mid-loop. ApplyAbsoluteFilters and
 * ApplyRelativeFilters run several filters in sequence, so each filter sees only the peaks the
 * earlier ones kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	internal static class PeakFilter
	{
		/// <summary>
		/// When AvoidRiderRemoval is set, riders are skipped by every filter that calls this.
		/// RemovePeaksWithoutEnoughDataPoints and RemoveOrphanedRiderPeaks do not call it, so they
		/// still look at riders.
		/// </summary>
		private static IEnumerable<IPeak> GetRemovablePeaks(PeakDetectionResult result)
		{
			if (Configuration.Instance.AvoidRiderRemoval)
			{
				return result.Peaks.Where(p => !p.IsRider);
			}
			return result.Peaks;
		}

		public static bool RemovePeaksWithAreaBelowThreshold(PeakDetectionResult result)
		{
			var detectionMinArea = result.DetectionParameterSignals.MinPeakArea;
			IList<Peak> removablePeaks = new List<Peak>();
			// The foreach casts each IPeak to Peak, so a peak of any other implementation would
			// throw InvalidCastException here.
			foreach (Peak peak in GetRemovablePeaks(result))
			{
				// The magnitude is used so that negative peaks, whose area is below zero, are
				// judged by size like positive ones.
				var area = Math.Abs(peak.Area);
				var time = peak.ApexPoint.X;
				var minArea = detectionMinArea.At(time);
				if (area < minArea)
				{
					removablePeaks.Add(peak);
				}
			}
			result.RemoveMany(removablePeaks);
			// True tells the caller that at least one peak was dropped; ApplyAbsoluteFilters ORs
			// these flags.
			return removablePeaks.Count > 0;
		}

		public static bool RemovePeaksWithHeightBelowThreshold(PeakDetectionResult result)
		{
			var detectionMinHeight = result.DetectionParameterSignals.MinPeakHeight;
			IList<Peak> removablePeaks = new List<Peak>();
			foreach (Peak peak in GetRemovablePeaks(result))
			{
				var height = Math.Abs(peak.Height);
				var time = peak.ApexPoint.X;
				var minHeight = detectionMinHeight.At(time);
				if (height < minHeight)
				{
					removablePeaks.Add(peak);
				}
			}
			result.RemoveMany(removablePeaks);
			return removablePeaks.Count > 0;
		}

		public static bool RemovePeaksOutsideValidWidthRange(PeakDetectionResult result)
		{
			var detectionMinWidth = result.DetectionParameterSignals.MinPeakWidth;
			var detectionMaxWidth = result.DetectionParameterSignals.MaxPeakWidth;
			IList<Peak> removablePeaks = new List<Peak>();
			foreach (Peak peak in GetRemovablePeaks(result))
			{
				// When GetWidth(0) yields no value, the full start-to-end span is used instead;
				// for example, start 1.2 and end 1.5 give a width of 0.3.
				var width = peak.GetWidth(0) ?? peak.EndPoint.X - peak.StartPoint.X;
				var time = peak.ApexPoint.X;
				var minWidth = detectionMinWidth.At(time);
				var maxWidth = detectionMaxWidth.At(time);
				// Both comparisons are strict, so a width exactly equal to the minimum or maximum
				// keeps the peak.
				if (width < minWidth)
				{
					removablePeaks.Add(peak);
				}
				else if (width > maxWidth)
				{
					removablePeaks.Add(peak);
				}
			}
			result.RemoveMany(removablePeaks);
			return removablePeaks.Count > 0;
		}

		public static bool RemovePeaksWithRelativeAreaBelowThreshold(PeakDetectionResult result)
		{
			// The total covers every peak still in the result, including riders that
			// GetRemovablePeaks may protect, so riders still count in the denominator.
			double totalArea = 0.0;
			foreach (var peak in result.Peaks)
			{
				totalArea += Math.Abs(peak.Area);
			}
			var minPeakArea = result.DetectionParameterSignals.MinRelativePeakArea;
			IList<Peak> peaksToRemove = new List<Peak>();
			// With a total of about zero no ratio is formed, nothing is removed, and the method
			// returns false.
			if (!Accuracy.EpsilonEquals(totalArea, 0.0))
			{
				foreach (Peak peak in GetRemovablePeaks(result))
				{
					// Example: two peaks with areas 8 and −2 give a total of 10, so the smaller
					// one has relative area 0.2 and is removed if the threshold at its apex
					// exceeds 0.2.
					var relativeArea = Math.Abs(peak.Area / totalArea);
					var time = peak.ApexPoint.X;
					var minArea = minPeakArea.At(time);
					if (relativeArea < minArea)
					{
						// This peak is too small, remove it
						peaksToRemove.Add(peak);
					}
				}
			}

			result.RemoveMany(peaksToRemove);
			return peaksToRemove.Count > 0;
		}

		public static bool RemovePeaksWithRelativeHeightBelowThreshold(PeakDetectionResult result)
		{
			// The reference is the largest absolute height among all remaining peaks, including
			// riders.
			double maxHeight = 0.0;
			foreach (var peak in result.Peaks)
			{
				maxHeight = Math.Max(Math.Abs(peak.Height), maxHeight);
			}
			var minPeakHeight = result.DetectionParameterSignals.MinRelativePeakHeight;
			IList<Peak> peaksToRemove = new List<Peak>();
			if (!Accuracy.EpsilonEquals(maxHeight, 0.0))
			{
				foreach (Peak peak in GetRemovablePeaks(result))
				{
					// Example: heights 50 and 5 give a relative height of 0.1 for the smaller
					// peak; the tallest peak always scores 1.
					var relativeHeight = Math.Abs(peak.Height / maxHeight);
					var time = peak.ApexPoint.X;
					var minHeight = minPeakHeight.At(time);
					if (relativeHeight < minHeight)
					{
						// This peak is too small, remove it
						peaksToRemove.Add(peak);
					}
				}
			}

			result.RemoveMany(peaksToRemove);
			return peaksToRemove.Count > 0;
		}

		public static bool ApplyAbsoluteFilters(PeakDetectionResult result)
		{
			var anyChanges = false;
			// The |= operator does not short-circuit, so all three filters always run, in the
			// order area, height, width.
			anyChanges |= RemovePeaksWithAreaBelowThreshold(result);
			anyChanges |= RemovePeaksWithHeightBelowThreshold(result);
			anyChanges |= RemovePeaksOutsideValidWidthRange(result);
			return anyChanges;
		}

		public static bool ApplyRelativeFilters(PeakDetectionResult result)
		{
			var anyChanges = false;
			anyChanges |= RemovePeaksWithRelativeAreaBelowThreshold(result);
			anyChanges |= RemovePeaksWithRelativeHeightBelowThreshold(result);
			return anyChanges;
		}

		public static bool RemoveShoulders(PeakDetectionResult result)
		{
			var shoulders = result.DetectionParameterSignals.DetectShoulders;
			IList<Peak> removedPeaks = new List<Peak>();
			foreach (Peak peak in GetRemovablePeaks(result))
			{
				var time = peak.ApexPoint.X;
				// Shoulders are dropped only where shoulder detection is switched off at the apex
				// time; elsewhere they are kept.
				if (!shoulders.At(time))
				{
					if (peak.Is(PeakTypes.IsShoulder))
					{
						removedPeaks.Add(peak);
					}
				}
			}

			result.RemoveMany(removedPeaks);
			return removedPeaks.Count > 0;
		}

		public static bool RemoveDontLabelNegativePeaks(PeakDetectionResult result)
		{
			var detectNegativePeaksMode = result.DetectionParameterSignals.DetectNegativePeaksMode;
			IList<Peak> removedPeaks = new List<Peak>();
			foreach (Peak peak in GetRemovablePeaks(result))
			{
				if (peak.Is(PeakTypes.IsNegative))
				{
					// Negative peaks are removed only where the mode at their apex is OnDontLabel;
					// other modes keep them.
					if (detectNegativePeaksMode.At(peak.ApexPoint.X) == DetectNegativePeaks.OnDontLabel)
					{
						removedPeaks.Add(peak);
					}
				}
			}
			result.RemoveMany(removedPeaks);
			return removedPeaks.Count > 0;
		}

		public static bool RemovePeaksWithoutEnoughDataPoints(PeakDetectionResult result,
															  int requiredNumberOfPoints)
		{
			var signal = result.RawSignal;
			IList<Peak> removedPeaks = new List<Peak>();
			// Every peak is checked here, including riders, regardless of AvoidRiderRemoval.
			foreach (Peak peak in result.Peaks)
			{
				var startIndex = signal.IndexAtOrAfter(peak.StartPoint.X);
				var endIndex = signal.IndexAtOrBefore(peak.EndPoint.X);
				// The index difference is compared, not the point count: a peak covering indices
				// 10 to 14 holds 5 points but scores 4, so with 5 required it is removed.
				if (endIndex - startIndex < requiredNumberOfPoints)
				{
					removedPeaks.Add(peak);
				}
			}
			result.RemoveMany(removedPeaks);
			return removedPeaks.Count > 0;
		}

		public static bool RemoveOrphanedRiderPeaks(PeakDetectionResult result)
		{
			var orphanedRiders = new List<Peak>();
			foreach (var rider in result.Peaks)
			{
				if (rider.IsRider)
				{
					// A rider for which the chromatogram model finds no main peak is treated as
					// orphaned and removed.
					var mainPeak = (Peak) result.ChromatogramModel.GetMainPeak(rider);
					if (mainPeak == null)
					{
						orphanedRiders.Add((Peak) rider);
					}
				}
			}
			result.RemoveMany(orphanedRiders);
			return orphanedRiders.Count > 0;
		}
	}
}
