/*
 * Switches peak detection off at the start of a chromatogram so that the void-volume disturbance
 * is not integrated. GetVoidVolumeTreatmentRange picks a search window only when ConsiderVoidPeak
 * is set. If the dead time exceeds 1/60, the window lies around the dead time; otherwise it runs
 * from the signal start to the earliest end of any active component's retention window.
 * TreatVoidVolume finds the raw-signal minimum in that window and walks forward from it over the
 * curvature. It then writes false into the IsDetecting signal from the first curvature time to the
 * point where the walk stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.RawData;
using log4net;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased
{
	internal static class VoidVolumeTreatment
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof (VoidVolumeTreatment));

		/// <summary>
		/// Turns the component's retention into an absolute time, then adds the window width.
		/// Example: TimeRatio 50 with a reference retention of 4 gives 2; a Relative window of 10
		/// gives 0.2; the result is 2.2.
		/// </summary>
		private static double GetEndOfComponentWindow(IComponent component)
		{
			var window = component.Window;
			var retention = component.Retention;
			var retentionTime = retention.Time.Value.Value;
			var widthTime = window.Width.Value.Value;
			switch (retention.Interpretation)
			{
				case RetentionInterpretation.RetentionTimeStandard:
					break;
				case RetentionInterpretation.TimeDistance:
					retentionTime += (double)retention.ReferenceComponent.Retention.Time;
					break;
				case RetentionInterpretation.TimeRatio:
					// For TimeRatio the stored value is a percentage of the reference component's
					// retention time.
					retentionTime *= (double)retention.ReferenceComponent.Retention.Time / 100;
					break;
				case RetentionInterpretation.Absolute:
					// Absolute retention falls back to 0 when no absolute time is set.
					retentionTime = retention.AbsoluteRetentionTime ?? 0.0;
					break;
				default:
					throw Mivotor.Common.Utilities.EnumHelper.NotSupportedEnumerationValueException(retention.Interpretation);
			}
			// Window interpretations other than these two leave the width unchanged; unlike the
			// retention switch, no exception is thrown.
			switch (window.Interpretation)
			{
				case WindowInterpretation.Absolute:
					// window.Width is just the width of the window
					break;
				case WindowInterpretation.Relative:
					// window.Width is given in percent of retention time
					widthTime *= retentionTime;
					widthTime /= 100;
					break;
			}
			return retentionTime + widthTime;
		}

		/// <summary>
		/// Returns false when ConsiderVoidPeak is off, because start and end are both 0, and also
		/// when the computed range has collapsed to a point.
		/// </summary>
		private static bool GetVoidVolumeTreatmentRange(PeakDetectionResult result, out double start, out double end)
		{
			var signal = result.Derivatives.Signal;
			var considerVoidPeak = result.DetectionParameterSignals.ConsiderVoidPeak;
			if (considerVoidPeak)
			{
				start = signal[0].X;
				end = signal[signal.Count - 1].X;

				// If a dead time is defined use it else use the GetEndOfFirstComponentWindow method to determine the start.
				var processingMethod = result.ChromatogramModel.ProcessingMethod;
				var deadTime = processingMethod.DelayTimeSettings.DeadTime.Value ?? 0.0;
				if (deadTime > 1.0 / 60.0)
				{
					// This equals start plus half the dead time. Example: signal starting at 0
					// with dead time 0.6 gives start 0.3 and end min(0.9, last signal time).
					start = Math.Max(start + deadTime - (deadTime / 2.0), start);
					// The end is taken from the signal start, not the shifted start, and clipped
					// to the end of the signal.
					end = Math.Min(signal[0].X + deadTime + (deadTime / 2.0), end);
				}
				else
				{
					var componentEnd = GetEndOfFirstComponentWindow(result.ActiveComponents);
					if (componentEnd.HasValue)
					{
						// The component end is clipped to the signal end and raised to at least
						// start. A window ending before the signal starts therefore yields an
						// empty range and no treatment.
						end = Math.Max(start, Math.Min(componentEnd.Value, end));
					}
				}
			}
			else
			{
				start = 0.0;
				end = 0.0;
			}
			return !Accuracy.EpsilonEquals(start, end);
		}

		public static double? GetEndOfFirstComponentWindow(IList<IComponent> components)
		{
			if (components.Count > 0)
			{
    	            // Taking the minimum over all components gives the earliest window end; an
    	            // empty list yields null, and the end of the signal is kept.
    	            return components.Min(c => GetEndOfComponentWindow( c));
			}
			return null;
		}

		public static void TreatVoidVolume(PeakDetectionResult result)
		{
			double start;
			double end;
			if (GetVoidVolumeTreatmentRange(result, out start, out end))
			{
				Log.DebugFormat("Search void volume in {0} to {1}", start, end);

				int minIndex;
				var signal = result.RawSignal;
				// If no minimum is found in the range, only a warning is logged and detection
				// stays untouched.
				if (DataPointListUtilities.TryGetIndexOfMinimum(signal, start, end, out minIndex))
				{
					var time = signal[minIndex].X;

					var curvature = result.Derivatives.Curvature;
					// The walk over the curvature runs from the time of the raw minimum up to the
					// end of the search range.
					var startIndex = curvature.IndexAtOrAfter(time);
					var endIndex = curvature.IndexAtOrBefore(end);

					int inhibitIntegrationIndex = startIndex;
					var negativeLimit = double.PositiveInfinity;
					var filterSignal = result.Derivatives.Signal;

					// Search from the start to the time of the minimum the maximum of the signal
					if (startIndex > 0) {
						// The stop level is the largest smoothed-signal value between index 0 and
						// startIndex. With startIndex 0 the level stays at +infinity, so this
						// condition never stops the walk.
						negativeLimit = DataPointListUtilities.GetMaximumInIndexRange(filterSignal, 0, startIndex).Y;
					}

					// The walk stops at endIndex, where the signal reaches the stop level, or
					// where the curvature turns from negative to non-negative between the index
					// and its successor. Because the index stays below endIndex, reading index + 1
					// stays within the range.
					while (inhibitIntegrationIndex < endIndex && filterSignal[inhibitIntegrationIndex].Y < negativeLimit &&
					       !(curvature[inhibitIntegrationIndex].Y < 0 && curvature[inhibitIntegrationIndex + 1].Y >= 0))
					{
						inhibitIntegrationIndex++;
					}

					var inhibitIntegrationPoint = curvature[inhibitIntegrationIndex];
					var inhibitIntegrationTime = inhibitIntegrationPoint.X;
					var determinationOfPeakSpan = result.DetectionParameterSignals.IsDetecting;
					var timeOfStart = curvature[0].X;
					// Detection is switched off from the very first curvature time, not from the
					// search start, up to the stop point.
					determinationOfPeakSpan.Insert(timeOfStart, inhibitIntegrationTime, false);

					Log.DebugFormat("Inhibit integration in {0} to {1} to handle void volume", timeOfStart, inhibitIntegrationTime);
				}
				else
				{
					Log.WarnFormat("no inhibit integration for void volume because time-range {0} to {1} is invalid", start, end);
				}
			}
		}
	}
}
