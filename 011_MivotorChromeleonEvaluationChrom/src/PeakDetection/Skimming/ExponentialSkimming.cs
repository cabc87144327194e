/*
 * Fits a single exponential rider baseline below a group of riders on the left or right flank of a
 * main peak. The public SkimLeftRiders and SkimRightRiders methods turn peak times into signal
 * indices and may pre-skim tangentially. They then call the private index-based skimmers, which
 * return null when no fit is found; on null, TangentialSkimming is used, otherwise every rider
 * gets the same baseline. SkimRidersExponentially first widens the index range until the
 * exponential is valid and lies between the signal and the group baseline. It then keeps widening
 * and records the widened range with the best consensus. If no range works,
 * SkimRidersExponentiallyAndCollisionFree bisects over a fixed end slope instead. GetBaseline runs
 * the same search from times and picks the flank by comparing the range midpoint with the apex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
	internal class ExponentialSkimming : ISkimming
	{
		/// <summary>
		/// Used to build the TangentialSkimming fallback and pre-skim; the setter and constructor
		/// both reject null.
		/// </summary>
		private TangentialBaselineEstimator m_TangentialBaselineEstimator;

		public TangentialBaselineEstimator Estimator
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_TangentialBaselineEstimator = value;
			}
			get
			{
				return m_TangentialBaselineEstimator;
			}
		}

		public ExponentialSkimming() :
			this(new TangentialBaselineEstimator())
		{
		}

		public ExponentialSkimming(TangentialBaselineEstimator estimator)
		{
			if (estimator == null)
			{
				throw new ArgumentNullException("estimator");
			}
			Estimator = estimator;
		}

		/// <summary>
		/// A missing start slope is computed between startIndex − 1 and startIndex, and a missing
		/// end slope at endIndex alone.
		/// </summary>
		internal static RiderBaseline CreateExponentialRiderBaseline(IDerivatives derivatives, int startIndex, double? startSlope, int endIndex, double? endSlope)
		{
			var signal = derivatives.Signal;
            var leftSlope = startSlope ?? TangentialBaselineEstimator.ComputeSlope(derivatives, startIndex - 1, startIndex);
            var rightSlope = endSlope ?? TangentialBaselineEstimator.ComputeSlope(derivatives, endIndex, endIndex);
			return RiderBaseline.CreateExponential(signal[startIndex], leftSlope, signal[endIndex], rightSlope);
		}

		/// <summary>
		/// A collision exists if, at any index from startIndex to endIndex inclusive, the rider
		/// baseline lies more than 1e-12 above the signal or more than 1e-12 below the group
		/// baseline.
		/// </summary>
		public static bool IsColliding(RiderBaseline baseline, IDataPointList signal, DataPointLine groupBaseline, int startIndex, int endIndex)
		{
			// Move i through peak range, and check if baseline goes above the signal
			for (int i = startIndex; i <= endIndex; i++)
			{
				var signalPoint = signal[i];
				var baselineValue = baseline.SignalValue(signalPoint.X);
				if (baselineValue > signalPoint.Y + 1e-12)
				{
					return true;
				}
				// this part introduces an additional check: make sure the rider baseline fits inside the link baseline
				if (baselineValue < groupBaseline.SignalValue(signalPoint.X) - 1e-12)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A skim counts as valid only if RiderBaseline reports itself valid and the curve stays
		/// between the signal and the group baseline.
		/// </summary>
		private static bool IsValidExponentialSkim(IDerivatives derivatives, DataPointLine groupBaseline, int startIndex, double? startSlope, int endIndex, double? endSlope)
		{
			var exponentialRider = CreateExponentialRiderBaseline(derivatives, startIndex, startSlope, endIndex, endSlope);
			return exponentialRider.IsValid && !IsColliding(exponentialRider, derivatives.Signal, groupBaseline, startIndex, endIndex);
		}

		/// <summary>
		/// On the side with the smaller absolute slope, points past the endpoint are taken from a
		/// straight line along that endpoint's slope. Consensus points can lie outside the current
		/// start and end indices.
		/// </summary>
		private static double SafeRiderBaselineSignalValue(RiderBaseline baseline, double x)
		{
			var smallerSlope = Math.Abs(baseline.StartSlope) < Math.Abs(baseline.EndSlope);
			if (smallerSlope)
			{
				var start = baseline.StartPoint;
				if (x <= start.X)
				{
					return baseline.StartSlope * (x - start.X) + start.Y;
				}
				return baseline.SignalValue(x);
			}
			else
			{
				var end = baseline.EndPoint;
				if (x >= end.X)
				{
					return baseline.EndSlope * (x - end.X) + end.Y;
				}
				return baseline.SignalValue(x);
			}

		}

        /// <summary>
        /// Gaussian weight of the baseline-to-signal distance d: exp(−d²/(2σ²)). d = 0 gives 1, and
        /// d = σ gives about 0.61. A NaN or infinite baseline value scores 0.
        /// </summary>
        private static double ComputeConsensus(IDataPointList signal, RiderBaseline riderBaseline, int index, double noiseSigma)
		{
			var p = signal[index];
			var baselineSignalValue = SafeRiderBaselineSignalValue(riderBaseline, p.X);

			if (double.IsNaN(baselineSignalValue) || double.IsInfinity(baselineSignalValue))
			{
				// This may happen if the slopes are big and the distance x[startIndex]-x[endIndex] is relatively small.
				return 0.0;
			}

			var diff = baselineSignalValue - p.Y;
			return Math.Exp((-diff * diff) / (2 * noiseSigma * noiseSigma));
		}

		/// <summary>
		/// Consensus is a measure how well the raw signal matches the tangential baseline.
		/// </summary>
		private static double ComputeConsensus(IDerivatives derivatives, Predicate<int> leftPredicate, Predicate<int> rightPredicate,
											   int startIndex, double? startSlope, int maxStartIndex, int minEndIndex, int endIndex,
											   double? endSlope, double noiseSigma)
		{
			var signal = derivatives.Signal;
			// With the option off, every candidate scores 1. Because the caller compares with >=,
			// the last valid widening, which is the widest range, then wins.
			if (Configuration.Instance.ConsensusMaximizingExponentialSkimming)
			{
				var riderBaseline = CreateExponentialRiderBaseline(derivatives, startIndex, startSlope, endIndex, endSlope);
				double consensus = 0.0;
				int dataPointsInConsensus = 0;

				// Consensus is sampled leftward from the original start while leftPredicate holds,
				// and rightward from the original end while rightPredicate holds. The sampled
				// points therefore do not depend on the candidate's own indices.
				var i = maxStartIndex;
				for (; leftPredicate(i); i--)
				{
					consensus += ComputeConsensus(signal, riderBaseline, i, noiseSigma);
					dataPointsInConsensus++;
				}

				i = minEndIndex;
				for (; rightPredicate(i); i++)
				{
					consensus += ComputeConsensus(signal, riderBaseline, i, noiseSigma);
					dataPointsInConsensus++;
				}

				// Averaging keeps scores between 0 and 1, so candidates are compared fairly; with
				// no sampled points the score is 0.
				return dataPointsInConsensus > 0 ? consensus / dataPointsInConsensus : 0.0;
			}

			return 1.0;
		}

		private static RiderBaseline SkimRidersExponentially(IDerivatives derivatives, DataPointLine groupBaseline,
															 Predicate<int> leftPredicate, Predicate<int> rightPredicate,
															 int startIndex, double? startSlope, int endIndex, double? endSlope, double noiseSigma)
		{
			// start skimming from current baseline and return null if not possible
			bool modified = true;
			// The original bounds are kept as the fixed anchors for consensus sampling.
			int maxStartIndex = startIndex;
			int minEndIndex = endIndex;

			// First phase: both ends are widened by one index per round while their predicates
			// allow it, until the skim becomes valid or neither end can move.
			while (modified && !IsValidExponentialSkim(derivatives, groupBaseline, startIndex, startSlope, endIndex, endSlope))
			{
				modified = false;
				if (leftPredicate(startIndex - 1))
				{
					startIndex--;
					modified = true;
				}

				if (rightPredicate(endIndex + 1))
				{
					endIndex++;
					modified = true;
				}
			}
			// Leaving the loop with modified false means the range could not be widened any
			// further while the skim was still invalid.
			if (!modified)
			{
				// we couldn't skim
				return null;
			}

			int bestStartIndex = startIndex;
			int bestEndIndex = endIndex;
			// Starting at −1 makes the first accepted widening, whose consensus is at least 0,
			// become the best. If no widening is accepted, the first-phase range is returned.
			double maximumConsensus = -1;
			while (modified)
			{
				modified = false;
				// Second phase: each side is widened by one index only if the wider skim stays
				// valid; ties in consensus favour the later, wider range.
				if (leftPredicate(startIndex - 1) && IsValidExponentialSkim(derivatives, groupBaseline, startIndex - 1, startSlope, endIndex, endSlope))
				{
					startIndex--;

					// calculate consensus
					var consensus = ComputeConsensus(derivatives, leftPredicate, rightPredicate, startIndex, startSlope, maxStartIndex, minEndIndex, endIndex, endSlope, noiseSigma);
					if (consensus >= maximumConsensus)
					{
						maximumConsensus = consensus;
						bestStartIndex = startIndex;
						bestEndIndex = endIndex;
					}

					modified = true;
				}

				if (rightPredicate(endIndex + 1) && IsValidExponentialSkim(derivatives, groupBaseline, startIndex, startSlope, endIndex + 1, endSlope))
				{
					endIndex++;

					// calculate consensus
					var consensus = ComputeConsensus(derivatives, leftPredicate, rightPredicate, startIndex, startSlope, maxStartIndex, minEndIndex, endIndex, endSlope, noiseSigma);
					if (consensus >= maximumConsensus)
					{
						maximumConsensus = consensus;
						bestStartIndex = startIndex;
						bestEndIndex = endIndex;
					}

					modified = true;
				}
			}

			// The baseline is rebuilt from the best indices with the same fixed or computed
			// slopes.
			return CreateExponentialRiderBaseline(derivatives, bestStartIndex, startSlope, bestEndIndex, endSlope);
		}

		/// <summary>
		/// This function applies bisection to find a rider baseline that starts from the roots of an exponential,
		/// correcting invalid starting points by searching for valid points in a given predicate and goes through as
		/// many points of the signal as possible.
		/// </summary>
		/// <returns>Returns the maximum skimmed rider baseline or null
		/// if it was not possible to skim the rider.</returns>
		private static RiderBaseline SkimRidersExponentiallyAndCollisionFree(Func<double, RiderBaseline> baselineOfSlope,
																			 double invalidSlope, double validSlope)
		{
			// start skimming from endpoints of exponential and return null if not possible
			RiderBaseline bestBaseline = baselineOfSlope(validSlope);
			if (bestBaseline == null)
			{
				// we couldn't skim
				return null;
			}

			// find better rider fit with bisection
			const double tolerance = 0.00000001;
			const int maximumIterations = 2500;
			int iteration = 0;
			double lastTestSlope = 0.0;
			// Stops when the bounds are within 1e-8 of each other or after 2500 iterations; the
			// last slope that produced a baseline wins.
			while (Math.Abs(invalidSlope - validSlope) > tolerance && iteration < maximumIterations)
			{
				var testSlope = (invalidSlope + validSlope) / 2.0;

				// Terminate if the algorthm is progressing onto the same slope again.
				if (iteration > 0 && testSlope == lastTestSlope)
				{
					break;
				}

				lastTestSlope = testSlope;

				var testModel = baselineOfSlope(testSlope);
				if (testModel != null)
				{
					bestBaseline = testModel;
					validSlope = testSlope;
				}
				else
				{
					invalidSlope = testSlope;
				}
				iteration++;
			}
			return bestBaseline;
		}

		/// <summary>
		/// Noise sigma is the apex height above the baseline times a configured factor; for
		/// example, apex 100, baseline 10 and factor 0.05 give 4.5.
		/// </summary>
		private static double EstimateNoiseSigma(IPeak mainPeak, DataPointLine baseline)
		{
			var apex = mainPeak.ApexPoint;
			return Math.Abs(apex.Y - baseline.SignalValue(apex.X)) * Configuration.Instance.ConsensusNoiseSigmaFactor;
		}

		private static RiderBaseline SkimLeftRiders(IDerivatives derivatives, DataPointLine baseline,
													int minIndex, int startIndex, int endIndex, int maxIndex, double noiseSigma)
		{
			// Left flank: the start may move left while it stays above minIndex and the signal
			// slope exceeds the baseline slope. The end may move right while it stays below
			// maxIndex and the curvature is positive.
			var result = SkimRidersExponentially(derivatives, baseline,
													s => (s > minIndex) && (baseline.Slope < derivatives.Slope[s].Y),
													e => (e < maxIndex) && (derivatives.Curvature[e].Y > 0),
													startIndex, null, endIndex, null, noiseSigma);
			if (result == null)
			{
				// Fallback: the start is pinned at minIndex with an imposed start slope, and only
				// the end may move. Bisection runs from the baseline slope, as the valid bound,
				// towards the signal slope at minIndex, as the invalid bound.
				Func<double, RiderBaseline> baselineOfSlope =
					testSlope => SkimRidersExponentially(derivatives, baseline,
													s => false,
													e => (e < maxIndex) && (derivatives.Curvature[e].Y > 0),
													minIndex, testSlope, endIndex, null, noiseSigma);
				var minSlope = derivatives.Slope[minIndex].Y;
				var slope = baseline.Slope;
				result = SkimRidersExponentiallyAndCollisionFree(baselineOfSlope, minSlope, slope);
			}
			return result;
		}

		public void SkimLeftRiders(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline, IList<Peak> riders)
		{
			// Calculate indices if range
			var signal = derivatives.Signal;
			// On the left flank the search is bounded by the main peak's start and its apex.
			var minIndex = signal.IndexAtOrAfter(mainPeak.StartPoint.X);
			if (Configuration.Instance.TangentialPreskimmingForExponentialSkimming)
			{
				var tangentialSkimming = new TangentialSkimming(Estimator, false);
				tangentialSkimming.SkimLeftRiders(derivatives, mainPeak, baseline, riders);
			}
			// At this point the riders should at least be skimmed tangentially. The exponential skimming only
			// skims more than the tangential skimming when it has enough tolerance
			var startIndex = signal.IndexAtOrAfter(riders[0].StartPoint.X);
			var endIndex = signal.IndexAtOrBefore(riders[riders.Count - 1].EndPoint.X);
			var maxIndex = signal.IndexAtOrBefore(mainPeak.ApexPoint.X);
			var noiseSigma = EstimateNoiseSigma(mainPeak, baseline);

			var riderBaseline = SkimLeftRiders(derivatives, baseline, minIndex, startIndex, endIndex, maxIndex, noiseSigma);
			if (riderBaseline == null)
			{
				// fall back to tangential skimming
				var tangentialSkimming = new TangentialSkimming(Estimator, false);
				tangentialSkimming.SkimLeftRiders(derivatives, mainPeak, baseline, riders);
			}
			else
			{
				// One exponential is assigned to all riders from index 0 to the last.
				SkimmingHelper.SetRiderBaselines(riders, 0, riders.Count - 1, riderBaseline, PeakTypes.None);
			}
		}

		private static RiderBaseline SkimRightRiders(IDerivatives derivatives, DataPointLine baseline,
													int minIndex, int startIndex, int endIndex, int maxIndex, double noiseSigma)
		{
			// Right flank, mirrored: the start may move left while above minIndex, which is the
			// apex, and the curvature is positive. The end may move right while below maxIndex,
			// which is the peak end, and the signal slope is below the baseline slope.
			var result = SkimRidersExponentially(derivatives, baseline,
												s => (s > minIndex) && (derivatives.Curvature[s].Y > 0),
												e => (e < maxIndex) && (derivatives.Slope[e].Y < baseline.Slope),
												startIndex, null, endIndex, null, noiseSigma);
			if (result == null)
			{
				// Fallback: the end is pinned at maxIndex with an imposed end slope, and the start
				// stays movable; bisection runs from the baseline slope towards the signal slope
				// at maxIndex.
				Func<double, RiderBaseline> baselineOfSlope =
					testSlope => SkimRidersExponentially(derivatives, baseline,
												s => (s > minIndex) && (derivatives.Curvature[s].Y > 0),
												e => false,
												startIndex, null, maxIndex, testSlope, noiseSigma);
				var slope = baseline.Slope;
				var maxSlope = derivatives.Slope[maxIndex].Y;
				result = SkimRidersExponentiallyAndCollisionFree(baselineOfSlope, maxSlope, slope);
			}
			return result;
		}

		public void SkimRightRiders(IDerivatives derivatives, Peak mainPeak, DataPointLine baseline, IList<Peak> riders)
		{
			// Calculate indices if range
			var signal = derivatives.Signal;
			var minIndex = signal.IndexAtOrAfter(mainPeak.ApexPoint.X);
			if (Configuration.Instance.TangentialPreskimmingForExponentialSkimming)
			{
				var tangentialSkimming = new TangentialSkimming(Estimator, false);
				tangentialSkimming.SkimRightRiders(derivatives, mainPeak, baseline, riders);
			}
			// At this point the riders should at least be skimmed tangentially. The exponential skimming only
			// skims more than the tangential skimming when it has enough tolerance
			var startIndex = signal.IndexAtOrAfter(riders[0].StartPoint.X);
			var endIndex = signal.IndexAtOrBefore(riders[riders.Count - 1].EndPoint.X);
			var maxIndex = signal.IndexAtOrBefore(mainPeak.EndPoint.X);
			var noiseSigma = EstimateNoiseSigma(mainPeak, baseline);

			var riderBaseline = SkimRightRiders(derivatives, baseline, minIndex, startIndex, endIndex, maxIndex, noiseSigma);
			if (riderBaseline == null)
			{
				// fall back to tangential skimming
				var tangentialSkimming = new TangentialSkimming(Estimator, false);
				tangentialSkimming.SkimRightRiders(derivatives, mainPeak, baseline, riders);
			}
			else
			{
				SkimmingHelper.SetRiderBaselines(riders, 0, riders.Count - 1, riderBaseline, PeakTypes.None);
			}
		}

		/// <summary>
		/// Works from times rather than riders. The group baseline is the segment of the
		/// chromatogram baseline at or before the midpoint of start and end.
		/// </summary>
		public RiderBaseline GetBaseline(IDerivatives derivatives, IPeak mainPeak, double minTime,
										 double start, double end, double maxTime)
		{
			var middle = (start + end) / 2.0;

			var signal = derivatives.Signal;
			var minIndex = signal.IndexAtOrAfter(minTime);
			var startIndex = signal.IndexAtOrAfter(start);
			var endIndex = signal.IndexAtOrBefore(end);
			var maxIndex = signal.IndexAtOrBefore(maxTime);

			// The chromatogram baseline is cast to Baseline, so a different implementation throws
			// InvalidCastException.
			var fullBaseline = (Baseline)mainPeak.Chromatogram.GetBaseline(middle);
			var baseline = DataPointLine.GetSegment(fullBaseline, fullBaseline.IndexAtOrBefore(middle));

			var noiseSigma = EstimateNoiseSigma(mainPeak, baseline);

			// A midpoint before the apex selects the left-flank rules; otherwise the right-flank
			// rules are used.
			if (middle < mainPeak.ApexPoint.X)
			{
				return SkimLeftRiders(derivatives, baseline, minIndex, startIndex, endIndex, maxIndex, noiseSigma);
			}
			return SkimRightRiders(derivatives, baseline, minIndex, startIndex, endIndex, maxIndex, noiseSigma);
		}
	}
}
