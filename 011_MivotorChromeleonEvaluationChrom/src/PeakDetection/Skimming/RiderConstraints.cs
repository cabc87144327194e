/*
 * Checks candidate rider baselines against a main peak. A rider must lie within a free time range
 * next to the main peak, slope in the right direction and not collide with the main peak's
 * baseline segment. The constructor fixes the side of the apex, the baseline segment under the
 * apex and the free range, and IsValid applies the tests to each candidate.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.Skimming
{
	internal class RiderConstraints
	{
		public RiderConstraints(ChromatogramModel model, IPeak mainPeak, double startTime, double endTime)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			Signal = model.SignalReader;

			if (mainPeak == null)
				throw new ArgumentNullException("mainPeak");

			if (!(mainPeak.StartPoint.X <= startTime
				  && endTime <= mainPeak.EndPoint.X))
			{
				throw new ArgumentException(Resources.TimeMustBeWithinPeak);
			}

			var dataPointLine = FindBaselineSegmentOfPeak(model, mainPeak);

			if (dataPointLine == null)
				throw new ArgumentException(Resources.ErrorBaselineMissingForPeak);

			MainPeakBaseline = dataPointLine.Value;
			MainPeakBaselineSlope = MainPeakBaseline.Slope;

			// 1 when the range starts after the apex, on the tail side; otherwise -1, on the front
			// side.
			RelationToMainPeak = mainPeak.ApexPoint.X < startTime ? 1 : -1;

			// If no free range is found, AreSatisfiable stays false and IsValid rejects every
			// candidate.
			if (InteractiveSkimming.GetFreeTimeRange(model, mainPeak, startTime, endTime, out m_MinTime, out m_MaxTime))
			{
				AreSatisfiable = true;
			}
		}

		private static DataPointLine? FindBaselineSegmentOfPeak(ChromatogramModel model, IPeak mainPeak)
		{
			var baseline = BaselineListHelper.GetBaselineOfPeak(model.Baselines, mainPeak);

			if (baseline != null)
			{
				return DataPointLine.GetSegmentContaining(baseline, mainPeak.ApexPoint.X);
			}

			return null;
		}

		private DataPointLine MainPeakBaseline { get; set; }

		public double MinTime
		{
			get
			{
				return m_MinTime;
			}
		}

		public double MaxTime
		{
			get
			{
				return m_MaxTime;
			}
		}

		private readonly double m_MinTime;
		private readonly double m_MaxTime;

		public int RelationToMainPeak { get; private set; }
		public IDataPointList Signal { get; private set; }
		private double MainPeakBaselineSlope { get; set; }
		public bool AreSatisfiable { get; private set; }

		public bool IsValid([SuppressMessage("ReSharper", "SuggestBaseTypeForParameter"
			)] RiderBaseline baseline)
		{
			if (baseline == null || !baseline.IsValid || !AreSatisfiable)
				return false;

			if (!(ContainsTime(baseline.StartPoint.X)
				  && ContainsTime(baseline.EndPoint.X)))
			{
				return false;
			}

			// Direction is 1 when the candidate falls left to right, -1 when it rises and 0 when
			// it is flat; RelationToMainPeak is never 0, so a flat candidate always fails. A
			// falling rider must lie after the apex, with an end slope no greater than the main
			// baseline slope. A rising rider must lie before the apex, with a start slope at least
			// that slope.
			var direction = Math.Sign(baseline.StartPoint.Y - baseline.EndPoint.Y);
			var slopeCondition = direction < 0
				? MainPeakBaselineSlope <= baseline.StartSlope
				: baseline.EndSlope <= MainPeakBaselineSlope;

			if (RelationToMainPeak == direction && slopeCondition)
			{
				var startIndex = Signal.IndexAtOrBefore(baseline.StartPoint.X);
				var endIndex = Signal.IndexAtOrBefore(baseline.EndPoint.X);

				if (!ExponentialSkimming.IsColliding(baseline, Signal, MainPeakBaseline, startIndex, endIndex))
				{
					return true;
				}
			}

			return false;
		}

		public bool ContainsTime(double time)
		{
			// Both bounds are inclusive.
			return MinTime <= time && time <= MaxTime;
		}

		internal bool IsValidSignalIndex(int index)
		{
			return (index >= 0) && (index < Signal.Count);
		}
	}
}
