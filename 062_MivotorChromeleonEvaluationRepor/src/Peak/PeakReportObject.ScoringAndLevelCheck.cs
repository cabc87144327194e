/*
 * Computes peak report values from the current peak: the peak-to-valley ratio, composite-score and
 * tentative-identification report objects, and level-tolerance amounts, responses and a pass/fail
 * check. Most report methods return an error ReportValue for a missing peak or bad input rather
 * than throwing. The level methods share one path: TryGetLevelTolerance supplies a percentage,
 * GetLevelToleranceExpectedAmountRange turns the peak's expected amount into a range, and the
 * calibration result maps that range onto responses. StreamRawPeaks lazily yields the peaks of the
 * chromatograms reached through the processing method's components.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Plotting;
using Mivotor.Common.Plotting.Geometry;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
	public partial class PeakReportObject : ReportObjectBase
	{
		/// <summary>
		/// Divides the apex height by the higher of the two boundary heights, all measured above
		/// the peak's own baseline. For example, apex 10, start 2 and end 4 give 10 / 4 = 2.5. The
		/// ratio takes no arguments.
		/// </summary>
		private ReportValue ComputePeakToValleyRatio(IReportVariableArguments arguments)
		{
			if (arguments.Count > 0)
			{
				return InvalidParameterCountError(0);
			}
			if (Peak == null)
			{
				return PeakVariableResources.ERR_NO_PEAK.Error();
			}
			// Imported data has no signal to measure, so a stored additional value is returned
			// instead.
			if (IsImportedData)
			{
				return CheckForAdditionalValue("peakToValleyRatio");
			}
			if (Peak.IsRider)
			{
				return PeakVariableResources.ERR_NA_RIDER_FOR_PEAK_TO_VALLEY_RATIO.Error();
			}
			IBaseline baselineOfPeak = BaselineListHelper.GetBaselineOfPeak(CurrentChromatogram.Baselines, Peak);
			double? valleyHeight = null;
			// A boundary on a baseline node is not treated as a valley. If both
			// boundaries are excluded or not above the baseline, there is no valley and the ratio
			// is an error.
			if (!Peak.Is(PeakTypes.StartIsBaselineNode))
			{
				double startHeight = Peak.StartPoint.Y - baselineOfPeak.SignalValue(Peak.StartPoint.X);
				if (startHeight > 0.0)
				{
					valleyHeight = startHeight;
				}
			}
			if (!Peak.Is(PeakTypes.EndIsBaselineNode))
			{
				double endHeight = Peak.EndPoint.Y - baselineOfPeak.SignalValue(Peak.EndPoint.X);
				// Keeps the larger positive boundary height, so the ratio is taken against the
				// higher valley.
				if (endHeight > 0.0 && (!valleyHeight.HasValue || valleyHeight.Value < endHeight))
				{
					valleyHeight = endHeight;
				}
			}
			if (valleyHeight.HasValue)
			{
				double apexHeight = Peak.ApexPoint.Y - baselineOfPeak.SignalValue(Peak.ApexPoint.X);
				// A non-positive apex height falls through to the missing-valley error, so the
				// result is never zero or negative.
				if (apexHeight > 0.0)
				{
					return new ReportValue(apexHeight / valleyHeight.Value);
				}
			}
			return PeakVariableResources.ERR_MISSING_VALLEY_FOR_PEAK_TO_VALLEY_RATIO.Error();
		}

		/// <summary>
		/// Arguments are ignored. If the peak has no chromatogram, the injection is null as well,
		/// and both are passed on unchanged.
		/// </summary>
		private ReportValue GetCompositeScoringReportValue(IReportVariableArguments arguments)
		{
			if (Peak == null)
			{
				return PeakVariableResources.ERR_NO_PEAK.Error();
			}
			IChromatogram chromatogram = Peak.Chromatogram;
			IInjection injection = chromatogram?.Injection;
			IComponent component = Component;
			CompositeScoreReportObject reportObject = new CompositeScoreReportObject(component, injection, chromatogram);
			return new ReportValue(reportObject);
		}

		/// <summary>
		/// Lazy iterator that yields nothing when there is no current chromatogram or processing
		/// method. Only components accepted by the predicate are followed.
		/// </summary>
		private IEnumerable<IPeak> StreamRawPeaks(Predicate<IComponent> componentPredicate)
		{
			if (CurrentChromatogram != null && CurrentProcessingMethod != null)
			{
				// The trace type of the current chromatogram picks which channel of each component
				// is read.
				int traceType = GetTraceType(CurrentChromatogram);
				HashSet<IChromatogram> chromatogramsRead = new HashSet<IChromatogram>();
				foreach (IComponent item in CurrentProcessingMethod.Components)
				{
					if (!componentPredicate(item))
					{
						continue;
					}
					IChannel channel = TryGetChannelOfTraceType(item, traceType);
					if (channel != null)
					{
						IChromatogram chromatogram = CurrentInjection.TryGetChromatogram(channel);
						// HashSet.Add returns false for a chromatogram already read, so components
						// sharing a channel do not yield the same peaks twice.
						if (chromatogram != null && chromatogramsRead.Add(chromatogram))
						{
							foreach (IPeak peak in chromatogram.Peaks)
							{
								yield return peak;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Requires MS data on the current injection and the TIC channel. An unassigned peak gets
		/// the first three library-screening hits. A peak assigned to an ISTD component proceeds
		/// with no hits. Any other assigned peak is reported as already identified.
		/// </summary>
		private ReportValue GetTentativeIdentificationReportValue(IReportVariableArguments arguments)
		{
			if (Peak == null)
			{
				return PeakVariableResources.ERR_NO_PEAK.Error();
			}
			IMSRawItem msRawItem = null;
			if (CurrentInjection != null)
			{
				msRawItem = CurrentInjection.MSRawItems.FirstOrDefault();
			}
			if (msRawItem == null)
			{
				return PeakVariableResources.ERR_NO_MS_DATA.Error();
			}
			if (CurrentChromatogram.Channel.ChannelName != "TIC")
			{
				return PeakVariableResources.ERR_TIC_NOT_SELECTED.Error();
			}
			IList<SearchHit> hits = null;
			bool canIdentify = false;
			if (Peak.AssignedComponent == null)
			{
				SearchHitCollection hitList = GetMSLibraryScreeningHitList();
				hits = hitList.Take(3).ToList();
				canIdentify = true;
			}
			else if (Peak.AssignedComponent != null && Peak.AssignedComponent.StandardMethod.IsISTDComponent)
			{
				canIdentify = true;
			}
			if (!canIdentify)
			{
				return PeakVariableResources.ErrorPeakIdentified.Error();
			}
			bool searchCacheFilter = false;
			IMSLibraryScreening libraryScreening;
			if (CurrentProcessingMethod != null)
			{
				libraryScreening = CurrentProcessingMethod.MsLibraryScreening;
				if (libraryScreening != null)
				{
					// The filter is set only for an identity search; it stays false when there is
					// no processing method or no library screening.
					searchCacheFilter = libraryScreening.SearchType == MSSearchType.Identity;
				}
			}
			TentativeIdReportObject reportObject = new TentativeIdReportObject(Peak, hits, searchCacheFilter);
			return new ReportValue(reportObject);
		}

		private static Range GetLevelToleranceExpectedAmountRange(IPeak peak, double amountTolerancePercent)
		{
			double expectedAmount = GetExpectedAmount(peak);
			return PeakReportHelper.GetLevelToleranceExpectedAmountRange(expectedAmount, amountTolerancePercent);
		}

		/// <summary>
		/// When low is true, the minimum of the expected amount range is returned; otherwise the
		/// maximum. A tolerance lookup that fails without a message gives an empty-string value
		/// rather than an error.
		/// </summary>
		private static ReportValue ComputeLevelToleranceAmount(IPeak peak, bool low)
		{
			if (!PeakReportHelper.TryGetLevelTolerance(peak, out var tolerance, out var errorMsg))
			{
				if (!string.IsNullOrEmpty(errorMsg))
				{
					return errorMsg.Error();
				}
				return new ReportValue(string.Empty);
			}
			Range levelToleranceExpectedAmountRange = GetLevelToleranceExpectedAmountRange(peak, tolerance);
			double val = (low ? levelToleranceExpectedAmountRange.Minimum : levelToleranceExpectedAmountRange.Maximum);
			return new ReportValue(val);
		}

		/// <summary>
		/// Works like ComputeLevelToleranceAmount, but the calibration result also maps the amount
		/// range onto a response range. It uses the stored m_Peak rather than a parameter.
		/// </summary>
		private ReportValue ComputeLevelToleranceResponse(bool low)
		{
			if (!PeakReportHelper.TryGetLevelTolerance(m_Peak, out var tolerance, out var errorMsg))
			{
				if (!string.IsNullOrEmpty(errorMsg))
				{
					return errorMsg.Error();
				}
				return new ReportValue(string.Empty);
			}
			Range levelToleranceExpectedAmountRange = GetLevelToleranceExpectedAmountRange(m_Peak, tolerance);
			Errorable<CalibrationResult> calibrationResult = GetCalibrationResult(m_Peak);
			if (calibrationResult.HasError)
			{
				// Only the calibration error message is carried over into the returned report
				// error.
				return (ReportValue)Errorable<bool>.CreateError(calibrationResult.Error.Message);
			}
			CalibrationResult value = calibrationResult.Value;
			Range levelToleranceExpectedResponseRange = PeakReportHelper.GetLevelToleranceExpectedResponseRange(value, levelToleranceExpectedAmountRange);
			double val = (low ? levelToleranceExpectedResponseRange.Minimum : levelToleranceExpectedResponseRange.Maximum);
			return new ReportValue(val);
		}

		/// <summary>
		/// Turns the result of IsLevelCheckPassed into the pass or fail text. Tolerance failures
		/// are handled the same way as in the other level methods.
		/// </summary>
		private ReportValue ComputeLevelCheck()
		{
			if (!PeakReportHelper.TryGetLevelTolerance(m_Peak, out var tolerance, out var errorMsg))
			{
				if (!string.IsNullOrEmpty(errorMsg))
				{
					return errorMsg.Error();
				}
				return new ReportValue(string.Empty);
			}
			Errorable<bool> levelCheckResult = IsLevelCheckPassed(m_Peak, tolerance);
			if (levelCheckResult.HasError)
			{
				return (ReportValue)Errorable<Range>.CreateError(levelCheckResult.Error.Message);
			}
			string val = (levelCheckResult.Value ? PeakVariableResources.LEVEL_CHECK_PASS : PeakVariableResources.LEVEL_CHECK_FAIL);
			return new ReportValue(val);
		}

		/// <summary>
		/// Unlike the report wrappers, a null peak or a missing injection throws
		/// FormulaEvaluationException. A calibration failure or a missing calibration point for the
		/// injection comes back as an Errorable error instead.
		/// </summary>
		internal static Errorable<bool> IsLevelCheckPassed(IPeak peak, double amountTolerancePercent)
		{
			if (peak == null)
			{
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_PEAK);
			}
			IInjection injection = peak.Chromatogram.Injection;
			if (injection == null)
			{
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_INJECTION);
			}
			Range levelToleranceExpectedAmountRange = GetLevelToleranceExpectedAmountRange(peak, amountTolerancePercent);
			Errorable<CalibrationResult> calibrationResult = GetCalibrationResult(peak);
			if (calibrationResult.HasError)
			{
				return Errorable<bool>.CreateError(calibrationResult.Error.Message);
			}
			CalibrationResult value = calibrationResult.Value;
			Range levelToleranceExpectedResponseRange = PeakReportHelper.GetLevelToleranceExpectedResponseRange(value, levelToleranceExpectedAmountRange);
			ICalibrationPoint calibrationPoint = PeakReportHelper.GetCalibrationPoint(injection, value);
			if (calibrationPoint == null)
			{
				return Errorable<bool>.CreateError(PeakVariableResources.ERR_NO_INJECTION_CALIBRATION_POINT);
			}
			// With SwapXY the response is stored on the X axis of the calibration point; otherwise
			// it is on Y.
			double response = ((value.CoordinateMapping == CoordinateMapping.SwapXY) ? calibrationPoint.Point.X : calibrationPoint.Point.Y);
			// Both bounds are inclusive. With a response range of 90 to 110, a response of 110
			// passes and 110.1 fails.
			bool passed = response >= levelToleranceExpectedResponseRange.Minimum && response <= levelToleranceExpectedResponseRange.Maximum;
			return new Errorable<bool>(passed);
		}

		/// <summary>
		/// These four selectors read the X or Y coordinate of a calibration point, and the negative
		/// variants flip its sign.
		/// </summary>
		private static double AreaOfExpectedProperty<T>(ICalibrationPoint p) where T : class, ICalibrationPoint => p.Point.X;

		private static double NegativeAreaOfExpectedProperty<T>(ICalibrationPoint p) where T : class, ICalibrationPoint => -p.Point.X;

		private static double HeightAreaOfExpectedProperty<T>(ICalibrationPoint p) where T : class, ICalibrationPoint => p.Point.Y;

		private static double NegativeHeightAreaOfExpectedProperty<T>(ICalibrationPoint p) where T : class, ICalibrationPoint => -p.Point.Y;
	}
}
