/*
 * Computes a peak's retention index by interpolating between reference components that have a
 * retention index set in the processing method. The public GetRetentionIndex reads the report
 * arguments and picks the chromatogram that supplies reference times: the current one, or the
 * nearest injection in the list whose condition formula is true. It then passes control to the
 * private overload, which builds time-sorted (time, retention index) points, shifts times by the
 * dead time when asked, selects a neighbouring index for the apex and applies the chosen
 * interpolation. The injection, chromatogram, formula source and query are fixed at construction
 * and shared by every call.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using System.Linq;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	/// <summary>
	/// Evaluates the retention index of a peak.
	/// </summary>
	internal class RetentionIndexEvaluator
	{
		/// <summary>
		/// Arguments are only stored here; the injection and chromatogram are checked for null when
		/// GetRetentionIndex runs.
		/// </summary>
		public RetentionIndexEvaluator([NotNull] IInjection injection, [NotNull] IChromatogram chromatogram,
			[NotNull] ICustomFormulaSource customFormulaSource,
			[NotNull] IInjectionQueryDataItem query)
		{
			CurrentInjection = injection;
			CurrentChromatogram = chromatogram;
			CustomFormulaSource = customFormulaSource;
			Query = query;
		}

		private IInjection CurrentInjection { get; }
		private IChromatogram CurrentChromatogram { get; }
		private ICustomFormulaSource CustomFormulaSource { get; }
		private IInjectionQueryDataItem Query { get; }

		public double GetRetentionIndex(IPeak peak, [NotNull] IReportVariableArguments arguments)
		{
			// Argument 0 picks the interpolation method and defaults to the best-fit mode;
			// argument 1 is a flag string whose substrings switch options on.
			var interpolationArg = ReportUtilities.GetStringEnumArgument(arguments, 0,
				"CM6-NOARGS");
			var extraInterpolationArg = ReportUtilities.GetStringEnumArgument(arguments, 1,
				"extr-incexp");

			// Flags are found by substring, so the default "extr-incexp" turns on extrapolation
			// and expected times but leaves dead time subtraction off unless "ki" appears.
			var extrapolate = extraInterpolationArg.Contains("extr");
			var includeExpectedTimes = extraInterpolationArg.Contains("incexp");
			var subtractDeadTime = extraInterpolationArg.Contains("ki");

			IChromatogram retentionTimeProvider;
			// Argument 2 chooses where reference times come from; argument 3 is read only in the
			// refsample case.
			var retentionTimeSourceArg = ReportUtilities.GetStringEnumArgument(arguments, 2,
				"current");

			if (CurrentChromatogram == null)
			{
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_CHROMATOGRAM);
			}

			if (CurrentInjection == null)
			{
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_INJECTION);
			}

			switch (retentionTimeSourceArg)
			{
				case "current":
					retentionTimeProvider = CurrentChromatogram;
					break;

				case "refsample":
					// The search for the condition tries the current and earlier injections before
					// later ones.
					var refSampleFormula = arguments[3].StringValue;
					retentionTimeProvider = FindRecentChromatogramByCondition(refSampleFormula);

					if (retentionTimeProvider == null)
					{
						throw new FormulaEvaluationException(
							String.Format(PeakVariableResources.ERR_NO_CHROMATOGRAM_FOR_CONDITION,
								refSampleFormula));
					}
					break;

				default:
					throw ReportUtilities.InvalidParameterValueException(retentionTimeSourceArg);
			}

			return GetRetentionIndex(peak, retentionTimeProvider,
				includeExpectedTimes, extrapolate, subtractDeadTime, interpolationArg);
		}

		private double GetRetentionIndex([NotNull] IPeak peak, [NotNull] IChromatogram retentionTimeProvider,
			bool includeExpectedTimes, bool extrapolate, bool subtractDeadTime, string interpolation)
		{
			//determine what (x) is: subtract dead time or not
			var deadTime = 0.0;
			if (subtractDeadTime)
			{
				// A dead time without a value counts as zero. The same shift is applied to the
				// reference points and to the apex, so all x values share one origin.
				deadTime = retentionTimeProvider.ProcessingMethod.DelayTimeSettings.DeadTime.Value ?? 0.0;
			}

			//gather points in order of retention index
			var pointList = CreateRetentionIndexPoints(retentionTimeProvider, includeExpectedTimes, deadTime);

			//determine what (x) is: the apex time
			var apexTime = peak.ApexPoint.X - deadTime;

			//which points to use: extrapolate at either end or interpolate in current range or throw error
			int index;
			// The point list must not be empty before its first element is read, so an empty
			// point list fails with ERR_NOT_ENOUGH_POINTS.
			AssertEnoughPoints(1, pointList);
			// Because the points are sorted by time, comparing with the first and last points is
			// enough to tell whether the apex lies outside the reference range.
			if (apexTime < pointList[0].X) // assumes pointList is sorted
			{
				if (extrapolate)
				{
					index = 0;
				}
				else
				{
					throw new FormulaEvaluationException(PeakVariableResources.ERR_OUTSIDE_OF_INTERPOLATABLE_RANGE);
				}
			}
			else if (pointList[pointList.Count - 1].X < apexTime)
			{
				if (extrapolate)
				{
					// Past the end, the last two points are used, so index + 1 is the last
					// element.
					index = pointList.Count - 2;
				}
				else
				{
					throw new FormulaEvaluationException(PeakVariableResources.ERR_OUTSIDE_OF_INTERPOLATABLE_RANGE);
				}
			}
			else
			{
				// Inside the range, the index from IndexAtOrBefore is the first of the
				// neighbouring points used by the quad and log cases.
				index = pointList.IndexAtOrBefore(apexTime);
			}

			//use interpolation method specified in setup to estimate RI for current rt
			switch (interpolation)
			{
				//do best interpolation
				case "CM6-NOARGS":
					// Outside the reference range this mode scales one end point through the
					// origin instead of extending a line. For example, a first point at 4.0 min
					// with index 800 and an apex at 3.0 min give 800 * 3 / 4 = 600. Between points
					// it uses linear interpolation with offset.
					AssertEnoughPoints(1, pointList);

					if (apexTime <= pointList[0].X) // assumes pointList is sorted
					{
						return InterpolateLinearilyThroughOrigin(pointList[0], apexTime);
					}
					if (pointList.Last.X <= apexTime)
					{
						return InterpolateLinearilyThroughOrigin(pointList.Last, apexTime);
					}
					return InterpolateLinearilyWithOffset(pointList, apexTime);

				case "lin":
					return InterpolateLinearilyWithOffset(pointList, apexTime);

				case "quad":
					AssertEnoughPoints(3, pointList);
					// All three points must fit in the list, so an index too close to the end is
					// pulled back; with five points and index 4, points 2, 3 and 4 are used.
					if (index >= pointList.Count - 2)
					{
						index = pointList.Count - 3;
					}
					var firstQuadPink = pointList[index];
					var secondQuadPink = pointList[index + 1];
					var thirdQuadPink = pointList[index + 2];

					// Three-point Lagrange polynomial through the chosen points, evaluated at the
					// apex time.
					return firstQuadPink.Y * (apexTime - secondQuadPink.X) * (apexTime - thirdQuadPink.X) /
						   ((firstQuadPink.X - secondQuadPink.X) * (firstQuadPink.X - thirdQuadPink.X)) +
						   secondQuadPink.Y * (apexTime - firstQuadPink.X) * (apexTime - thirdQuadPink.X) /
						   ((secondQuadPink.X - firstQuadPink.X) * (secondQuadPink.X - thirdQuadPink.X)) +
						   thirdQuadPink.Y * (apexTime - firstQuadPink.X) * (apexTime - secondQuadPink.X) /
						   ((thirdQuadPink.X - firstQuadPink.X) * (thirdQuadPink.X - secondQuadPink.X));

				case "cubic":
					AssertEnoughPoints(4, pointList);

					// The cubic interpolation is given the whole point list, not only the
					// neighbours of the apex.
					var cubicInterpolation = new CubicInterpolation(pointList);
					return cubicInterpolation.SignalValue(apexTime);

				case "log":
					AssertEnoughPoints(2, pointList);
					// Clamps the index so that index + 1 stays inside the list.
					if (index >= pointList.Count - 1)
					{
						index = pointList.Count - 2;
					}
					var firstLogPink = pointList[index];
					var secondLogPink = pointList[index + 1];
					// Linear interpolation in the logarithm of time. Points (2 min, 100) and (8
					// min, 200) with an apex at 4 min give each point a weight of one half, so the
					// result is 150.
					var logT = Math.Log(apexTime);
					var logN1 = Math.Log(firstLogPink.X);
					var logN2 = Math.Log(secondLogPink.X);

					return firstLogPink.Y * (logT - logN2) / (logN1 - logN2) +
						   secondLogPink.Y * (logT - logN1) / (logN2 - logN1);

				default:
					throw ReportUtilities.InvalidParameterValueException(interpolation);
			}
		}

		private DataPointList CreateRetentionIndexPoints(IChromatogram chromatogram, bool includeExpectedTimes, double correction)
		{
			// get the channel's components sorted by retention index
			var components = chromatogram.ProcessingMethod.Components.GetComponentsOfChannel(chromatogram.Name);
			var pointList = new List<DataPoint>();

			foreach (var component in components)
			{

				var retentionIndex = component.RetentionIndex.Value;
				// A component without a retention index gives no reference point.
				if (retentionIndex == null)
				{
					continue;
				}
				var retentionIndexInDouble = component.RetentionIndex.Value.Value;

				// A detected peak supplies the measured apex time; otherwise, when expected times
				// are included, the time of the component's search window is used.
				var peak = chromatogram.Peaks.GetPeakOfComponent(component);

				if (peak != null)
				{
					pointList.Add(new DataPoint(peak.ApexPoint.X - correction, retentionIndexInDouble));
				}
				else if (includeExpectedTimes)
				{
					// The window is computed against the current chromatogram, even when reference
					// times come from another chromatogram.
					var window = SearchWindowEvaluator.ComputeWindow(CurrentChromatogram, component);
					if (window != null)
					{
						pointList.Add(new DataPoint(window.Time - correction, retentionIndexInDouble));
					}
				}
			}
			// Sorting by time is what the first/last range checks and the index search rely on.
			return new DataPointList(pointList.OrderBy(pt => pt.X));
		}

		private static double InterpolateLinearilyThroughOrigin(DataPoint point, double retentionTime)
		{
			// Scales the point's index by the ratio of times, so the line passes through the
			// origin and the point.
			return point.Y * (retentionTime / point.X);
		}

		private static double InterpolateLinearilyWithOffset(DataPointList points, double retentionTime)
		{
			AssertEnoughPoints(2, points);

			var linearInterpolation = new LinearInterpolation(points);
			return linearInterpolation.SignalValue(retentionTime);
		}

		[JetBrains.Annotations.UsedImplicitly]
		private static void AssertEnoughPoints(int numPoints, DataPointList points)
		{
			if (points.Count < numPoints)
			{
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NOT_ENOUGH_POINTS);
			}
		}

		private IChromatogram FindRecentChromatogramByCondition(string condition)
		{
			// The current injection's position in its containing list is the start of both
			// searches.
			var list = (IInjectionList) CurrentInjection.ContainingList;
			var index = list.IndexOf(CurrentInjection);

			var formula = new Mivotor.Common.ReportFormula.ReportFormula(Mivotor.Common.ReportFormula.ReportFormula.InvariantParserLocalization,
				condition);

			IChromatogram result;

			// Searches backward first, including the current injection, and forward only if
			// nothing matched; with no match in either direction the result is null.
			if (!TryGetFirstMatchingChromatogram(formula, list, index, -1, CurrentChromatogram.Name,
				CustomFormulaSource, Query, out result))
			{
				TryGetFirstMatchingChromatogram(formula, list, index, +1, CurrentChromatogram.Name,
					CustomFormulaSource, Query, out result);
			}

			return result;
		}

		private static bool TryGetFirstMatchingChromatogram(Mivotor.Common.ReportFormula.ReportFormula conditionFormula,
			IInjectionList injections, int startIndex, int direction, string channelName, ICustomFormulaSource customFormulaSource,
			IInjectionQueryDataItem query, out IChromatogram result)
		{
			var numInjections = injections.Count;

			// Walks from startIndex in steps of direction until it leaves the list.
			for (var i = startIndex; 0 <= i && i < numInjections; i += direction)
			{
				IChromatogram chromatogram = null;

				ISignal signal;
				var injection = injections[i];
				// The chromatogram is looked up by the channel name of the current chromatogram.
				if (injection.Signals.TryGetValue(channelName, out signal))
				{
					chromatogram = signal.Chromatogram;
				}

				// Injections with that channel are tested in a chromatogram context, and those
				// without it in an injection context.
				IReportObject context;
				if (chromatogram != null)
				{
					context = new ChromatogramReportContext(chromatogram, query, customFormulaSource);
				}
				else
				{
					context = new InjectionReportContext(injection, query, customFormulaSource);
				}

				var validityValue = conditionFormula.ComputeResult(context);

				// Only a boolean true result counts as a match; any other result moves on to the
				// next injection.
				if (validityValue.IsBoolean && validityValue.BooleanValue)
				{
					// If the matching injection lacks the channel, chromatogram is null here, so
					// true is returned with a null result and the forward search is not tried.
					result = chromatogram;
					return true;
				}
			}

			result = null;
			return false;
		}
	}
}
