/*
 * Resolves the peak sets and amounts that peak report formulas ask for. GetPeaks picks peaks by a
 * mode string. When the current chromatogram is a component trace, the peak list is rebuilt from
 * each component's trace of the same trace type instead of the chromatogram's own peaks.
 * Calibrations are requested through EvaluationCache and come back as Errorable values, so most
 * failures become error results rather than exceptions. The amount methods then run the
 * calibration's standard method over the chosen peaks, dropping a standard-addition offset for
 * that call and optionally subtracting spiked amounts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Calibration;
using Mivotor.Chromeleon.Evaluation.Calibration.ModelFunctions;
using Mivotor.Chromeleon.Evaluation.Calibration.StandardMethods;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities.Memoization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak {
	// wraps a Mivotor.Chromeleon.Data.IPeak and provides useful properties and methods for evaluation
	public partial class PeakReportObject : ReportObjectBase {
		/// <summary>
		/// Yields null when the component has no channel for this trace type or the injection has
		/// no chromatogram for that channel; otherwise the component's peak in that chromatogram.
		/// </summary>
		IPeak TryGetPeakForComponentTrace(IComponent component, int traceType) {
			var channel = TryGetChannelOfTraceType(component, traceType);
			if(channel != null) {
				var chromatogram = CurrentInjection.TryGetChromatogram(channel);
				if(chromatogram != null)
					return chromatogram.Peaks.GetPeakOfComponent(component);
			}
			return null;
		}

		/// <summary>
		/// A null component, or one bound to "All_Channels" or "MS_Quantitation", yields null,
		/// because only a component bound to a single ordinary channel names a channel that can be
		/// looked up.
		/// </summary>
		IPeak TryGetPeakForComponentRegularChannel(IComponent component) {
			if(component != null && IsRegularChannelName(component.Channel.Value)) {
				var channel = ChannelHelpers.TryGetChannel(CurrentInjection, component.Channel.Value);
				if(channel != null) {
					var chromatogram = CurrentInjection.TryGetChromatogram(channel);
					if(chromatogram != null)
						return chromatogram.Peaks.GetPeakOfComponent(component);
				}
			}
			return null;
		}

		/// <summary>
		/// Orders by PeakIdentificationComparer and takes the first, so an empty sequence gives
		/// null.
		/// </summary>
		private static IComponent GetFirstComponent(IEnumerable<IComponent> components) {
			return components.OrderBy(x => x, PeakIdentificationComparer.Instance).FirstOrDefault();
		}

		private static bool IsRegularChannelName(string channelName) {
			return !IdEquals(channelName, "All_Channels") && !IdEquals(channelName, "MS_Quantitation");
		}

		/// <summary>
		/// A component counts for a channel if it is bound to that channel by name or to
		/// "All_Channels", compared case-insensitively.
		/// </summary>
		private static bool IsDefinedForChannel(IComponent component, string channel) {
			string componentChannel = component.Channel.Value;
			return IdEquals(componentChannel, "All_Channels") || IdEquals(componentChannel, channel);
		}

		/// <summary>
		/// Two null strings compare equal here, while null against any non-null string does not.
		/// </summary>
		private static bool IdEquals(string a, string b) {
			return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
		}

		// get the peaks selected by the given mode
		IList<IPeak> GetPeaks(string mode) {
			// Mode names are matched case-sensitively by the switch, so "Total" falls through to
			// the default and throws.
			IList<IPeak> peaks;
			switch(mode) {
				case "total":
					peaks = new List<IPeak>(EnumeratePeaksOrComponentTracePeaks(component => true));
					break;
				// Needs the current peak to be identified, although the result is every peak with
				// an assigned component, not only peaks of the current component.
				case "identified":
					if(Component == null)
						throw new FormulaEvaluationException(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
					peaks = new List<IPeak>(EnumeratePeaksOrComponentTracePeaks(component => true).Where(p => p.AssignedComponent != null));
					break;
				// The group is checked twice because the component-trace path filters components
				// by group, while the plain CurrentPeaks path does not filter at all; the check on
				// each peak's identification covers both paths.
				case "group":
					peaks = new List<IPeak>();
					{
						var componentIdentification = PeakIdentification;
						if(componentIdentification != null) {
							string searchedGroup = componentIdentification.Group.Value;
							foreach(var p in EnumeratePeaksOrComponentTracePeaks(component => HasGroup(component, searchedGroup))) {
								var ci = p.AssignedPeakIdentification;
								if(HasGroup(ci, searchedGroup))
									peaks.Add(p);
							}
						} else {
							// With no identification, the result is the unidentified peaks of the
							// current chromatogram, taken from CurrentPeaks even on a component
							// trace.
							foreach(IPeak p in CurrentPeaks) {
								if(p.AssignedPeakIdentification == null)
									peaks.Add(p);
							}
						}
					}
					break;
				// Three outcomes: the peak itself if its component is the internal standard, the
				// single internal standard peak if exactly one non-null peak is found, or an empty
				// list if none is found. More than one match throws.
				case "istd":
					if(Component == null)
						throw new FormulaEvaluationException(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
					peaks = new List<IPeak>();
					{
						var method = Component.StandardMethod;
						if(method.IsISTDComponent)
							peaks.Add(Peak); // the peak itself is the internal standard
						else {
							var istdPeaks = CalibrationHelper.GetInternalStandardPeaks(method, CurrentChromatogram);
							if(istdPeaks.Length == 1 && istdPeaks[0] != null)
								peaks.Add(istdPeaks[0]); // one internal standard found
							if(istdPeaks.Length > 1) { // ambiguous internal standards
								string msg = string.Format(PeakVariableResources.ERR_AMBIGUOUS_COMPONENT, method.AssociatedISTDComponent.Name);
								throw new FormulaEvaluationException(msg);
							}
						}
					}
					break;
				// A peak with a reference peak returns only that peak; otherwise the peak itself
				// is returned when its component is a reference component, and an empty list is
				// returned in all other cases.
				case "ref":
					peaks = new List<IPeak>();
					var referencePeak = Peak.ReferencePeak;
					if(referencePeak != null) {
						peaks.Add(referencePeak); // the referenced peak
						break;
					} else {
						var c = Peak.AssignedComponent;
						if(c != null && c.Retention.IsReferenceComponent)
							peaks.Add(Peak); // the peak itself is a reference peak
					}
					break;
				default:
					throw ReportUtilities.InvalidParameterValueException(mode);
			}
			return peaks;
		}

		private static bool HasGroup(IPeakIdentification identification, string groupName) {
			return identification != null && IdEquals(identification.Group.Value, groupName);
		}

		/// <summary>
		/// The predicate only matters on a component trace; otherwise CurrentPeaks is returned
		/// unfiltered and callers must filter it themselves.
		/// </summary>
		private IEnumerable<IPeak> EnumeratePeaksOrComponentTracePeaks(Predicate<IComponent> componentPredicate) {
			return CurrentChromatogram != null && ChannelHelpers.IsComponentTrace(CurrentChromatogram.Signal)
				? EnumerateComponentTracePeaks(componentPredicate)
				: CurrentPeaks;
		}

		/// <summary>
		/// The peaks of the components that pass the predicate, each taken from the component's trace
		/// of the same trace type as the current chromatogram.
		/// </summary>
		private IEnumerable<IPeak> EnumerateComponentTracePeaks(Predicate<IComponent> componentPredicate) {
			// Lazily evaluated iterator; it yields nothing without a processing method, and it
			// skips components that have no mass traces specified.
			var processingMethod = CurrentChromatogram.ProcessingMethod;
			if(processingMethod == null)
				yield break;
			int traceType = GetTraceType(CurrentChromatogram);
			foreach(var component in processingMethod.Components) {
				if(!componentPredicate(component) || !ComponentTraces.HasAnyComponentMassTracesSpecified(component))
					continue;
				var peak = TryGetPeakForComponentTrace(component, traceType);
				if(peak != null)
					yield return peak;
			}
		}

		/// <summary>
		/// Finds the component that owns this chromatogram's trace by CopiedId. It returns 0 if the
		/// trace is the quan peak, a 1-based position among the other mass trace settings, or -1
		/// when nothing matches. Example: settings [A, Q, B] with quan peak Q; a trace B skips Q
		/// and gets index 2.
		/// </summary>
		static int GetTraceType(IChromatogram chromatogram) {
			var channel = chromatogram.Channel;
			var pm = chromatogram.ProcessingMethod;
			if(pm != null) {
				var component = pm.Components.FirstOrDefault(c => c.CopiedId == channel.ComponentCopiedId);
				if(component != null) {
					var settings = component.MassTraceExtractionSettings;
					var quanPeak = settings.QuanPeak;
					if(quanPeak != null && quanPeak.Id == channel.TraceId)
						return 0;
					int index = 0;
					foreach(var traceSetting in settings.MassTraceSettingsList) {
						if(quanPeak != null && quanPeak.Id == traceSetting.Id)
							continue;
						++index;
						if(channel.TraceId == traceSetting.Id)
							return index;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps a trace type from GetTraceType back to a channel of another component. Type 0 is
		/// the quantification channel. Other types index Channels directly, or one lower when the
		/// component has no quantification channel, so type 1 then picks Channels[0].
		/// ElementAtOrDefault returns null for out-of-range or negative indexes, so type -1 finds
		/// no channel.
		/// </summary>
		static IChannel TryGetChannelOfTraceType(IComponent component, int traceType) {
			var traces = ComponentTraces.CreateComponentMassTraces(component);
			if(traceType == 0)
				return traces.QuantificationChannel;
			int traceIndex = traceType;
			if(traces.QuantificationChannel == null)
				--traceIndex;
			return traces.Channels.ElementAtOrDefault(traceIndex);
		}

		// compute the calibration result for the selected peak (identification) - might be expensive!
		static Errorable<CalibrationResult> GetCalibrationResult(IPeak peak) {
			if(peak == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_PEAK);
			if(peak.AssignedComponent == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
			var identification = peak.AssignedPeakIdentification;
			if(identification == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
			var chromatogram = peak.Chromatogram;
			if(chromatogram == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_CHROMATOGRAM);
			var injection = chromatogram.Injection;
			if(injection == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_INJECTION);
			var method = injection.ProcessingMethod;
			if(method == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
			var errorableResult = GetCalibration(chromatogram, method, injection, identification);
			if(errorableResult.HasError)
				return Errorable<CalibrationResult>.CreateError(errorableResult.Error.Message);
			var result = errorableResult.Value;
			if(!result.IsSuccess)
				return Errorable<CalibrationResult>.CreateError(string.Format(CultureInfo.InvariantCulture, PeakVariableResources.ERR_FAILED_CALIBRATION, result.ErrorMessage));
			return errorableResult;
		}

		/// <summary>
		/// The factory passed to EvaluationCache uses only its own parameters, so the lookup
		/// depends solely on the method, injection, identification and channel handed in. Unlike
		/// GetCalibrationResult, it does not reject a result that is not IsSuccess.
		/// </summary>
		static Errorable<CalibrationResult> GetCalibration(IChromatogram chromatogram, IProcessingMethod processingMethod, IInjection injection, IPeakIdentification peakIdentification) {
			if(chromatogram == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_CHROMATOGRAM);
			if(processingMethod == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
			if(injection == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_INJECTION);
			if(peakIdentification == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
			var channel = ChannelHelpers.GetChannel(chromatogram);
			return EvaluationCache.Get(processingMethod, injection, peakIdentification, channel, (p, i, pi, chl) => new Errorable<CalibrationResult>(CalibrationHelper.Calibrate(p, i, pi, chl, null, false)));
		}

		/// <summary>
		/// Combines the report's current processing method and injection with a caller-chosen
		/// chromatogram.
		/// </summary>
		private Errorable<CalibrationResult> GetCalibration(IPeakIdentification peakIdentification, IChromatogram chromatogram) {
			return GetCalibration(chromatogram, CurrentProcessingMethod, CurrentInjection, peakIdentification);
		}

		/// <summary>
		/// Uses the peak's own chromatogram, which on a component trace may differ from
		/// CurrentChromatogram.
		/// </summary>
		private Errorable<CalibrationResult> GetCalibration(IPeak peak) {
			var chromatogram = peak.Chromatogram;
			var identification = peak.AssignedPeakIdentification;
			if(identification == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
			return GetCalibration(identification, chromatogram);
		}

		/// <summary>
		/// Without a peak (m_Peak null), the identification is calibrated against the current
		/// chromatogram, so a component with no detected peak still gets a calibration.
		/// </summary>
		private Errorable<CalibrationResult> GetCalibration() {
			if(PeakIdentification == null)
				return Errorable<CalibrationResult>.CreateError(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);
			return m_Peak == null
				? GetCalibration(PeakIdentification, CurrentChromatogram)
				: GetCalibration(m_Peak);
		}

		// returns the absolute amount of the given peak
		private Errorable<double> GetAmount(IPeak peak) {
			// Empty arguments take the defaults below: useOffset false and subtractSpikedAmount
			// true.
			return GetAmount(peak, ReportVariableArguments.Empty);
		}

		private Errorable<double> GetAmount(IPeak peak, IReportVariableArguments arguments) {
			var result = GetCalibration(peak);
			if(result.HasError)
				return new Errorable<double>(result.Error);
			var peaks = new List<IPeak> { peak };
			return GetAmount(result.Value, peaks, arguments);
		}

		/// <summary>
		/// Requires a chromatogram, an identification and a non-empty group name. It then
		/// calibrates the current identification once and applies that single calibration to every
		/// group peak accepted by IsInEvaluatedPeakGroup; no such peak is an error.
		/// </summary>
		private Errorable<double> GetGroupAmount(IReportVariableArguments arguments) {
			if(CurrentChromatogram == null)
				return Errorable<double>.CreateError(PeakVariableResources.ERR_NO_CHROMATOGRAM);
			IPeakIdentification identification = PeakIdentification;
			if(identification == null)
				return Errorable<double>.CreateError(PeakVariableResources.ERR_NO_PEAK_IDENTIFICATION);
			string searchedGroup = identification.Group.Value;
			if(string.IsNullOrEmpty(searchedGroup))
				return Errorable<double>.CreateError(PeakVariableResources.ERR_MISSING_PEAK_GROUP_FOR_COMPONENT);
			var calibrationResult = GetCalibration();
			if(calibrationResult.HasError)
				return new Errorable<double>(calibrationResult.Error);
			var calibration = calibrationResult.Value;
			var peaks = EnumeratePeaksOrComponentTracePeaks(component => HasGroup(component, searchedGroup)).Where(p => calibration.IsInEvaluatedPeakGroup(p.AssignedPeakIdentification)).ToList();
			if(peaks.Count <= 0)
				return Errorable<double>.CreateError(PeakVariableResources.ERR_NO_PEAKS_FOR_GROUP);
			return GetAmount(calibration, peaks, arguments);
		}

		private static Errorable<double> GetAmount(CalibrationResult calibration, IList<IPeak> peaks, IReportVariableArguments arguments) {
			// Each flag is set only when the argument string equals the exact option text; any
			// other value leaves it false.
			bool useOffset = ReportUtilities.GetStringEnumArgument(arguments, 0, "dontuseoffset").Equals("useoffset");
			bool subtractSpikedAmount = ReportUtilities.GetStringEnumArgument(arguments, 1, "subtractspike").Equals("subtractspike");
			return GetAmount(calibration, peaks, useOffset, subtractSpikedAmount);
		}

		/// <summary>
		/// The calibration object may be shared through EvaluationCache, so the offset-free
		/// function is installed only for the GetAmount call. The finally block restores it even if
		/// GetAmount throws, so later users of the same calibration still see the offset.
		/// </summary>
		private static Errorable<double> GetAmount(CalibrationResult calibration, IList<IPeak> peaks, bool useOffset, bool subtractSpikedAmount) {
			if(peaks == null || peaks.Count == 0)
				return Errorable<double>.CreateError(PeakVariableResources.ERR_NO_PEAK);
			if(calibration == null)
				return Errorable<double>.CreateError(PeakVariableResources.ERR_CALIBRATION_NOT_AVAILABLE);
			if(!calibration.IsSuccess)
				return Errorable<double>.CreateError(calibration.ErrorMessage);

			StandardAdditionModelFunction multipointFunc = calibration.Function as StandardAdditionModelFunction;

			if(!useOffset && multipointFunc != null) {
				calibration.Function = multipointFunc.GetWithoutOffset();
			}

			AmountResult result;
			try {
				result = calibration.StandardMethod.GetAmount(calibration, peaks);
			} finally {
				// add back the offset term if changed
				if(multipointFunc != null) {
				calibration.Function = multipointFunc;
			}
			}

			if(!result.IsSuccess)
				return Errorable<double>.CreateError(result.ErrorMessage);
			var amount = result.Amount;
			// Spike subtraction applies only to standard-addition calibrations. The spiked amounts
			// are taken from the injection of the first peak. Example: amount 5.0 with this
			// injection's direct points at 2.0 and 1.5 gives 1.5. A negative result is not
			// rejected on this branch.
			if(subtractSpikedAmount && multipointFunc != null) {
				var peak = peaks.First();
				var injection = peak.Chromatogram.Injection;
				amount -= GetSpikedAmount(calibration, amount, injection);
			} else {
				// Outside the spike branch, a negative amount is reported as an error naming the
				// calibrated identification instead of being returned.
				if(amount < 0.0) {
					string msg = string.Format(PeakVariableResources.ERR_NEGATIVE_AMOUNT, amount, calibration.PeakIdentification.Name);
					return Errorable<double>.CreateError(msg);
				}
			}
			return new Errorable<double>(amount);
		}

		private static double GetSpikedAmount(CalibrationResult calibration, double amount, IInjection injection) {
			// Sums the source amounts of only those direct calibration points that belong to the
			// given injection; with none, the result is 0.0.
			double spikedAmount = 0.0;
			foreach(var point in calibration.DirectPoints) {
				var directPoint = point as DirectCalibrationPoint;
				if(directPoint != null && directPoint.IsPointOf(injection))
					spikedAmount += directPoint.Source.Amount;
			}
			return spikedAmount;
		}

		/// <summary>
		/// Unlike the amount methods, this throws FormulaEvaluationException rather than returning
		/// an error value. The level name comes from the peak's injection.
		/// </summary>
		private static double GetExpectedAmount(IPeak peak) {
			if(peak == null)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_PEAK);
			var component = peak.AssignedComponent;
			if(component == null)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_PEAK_IS_NOT_IDENTIFIED);
			var injection = peak.Chromatogram.Injection;
			if(injection == null)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_INJECTION);
			string levelName = injection.ConcentrationLevel.Value;
			if(string.IsNullOrEmpty(levelName))
				throw new FormulaEvaluationException(PeakVariableResources.ERR_INJECTION_LEVEL_IS_NOT_ASSIGNED);
			return GetExpectedAmount(component, levelName);
		}

		/// <summary>
		/// Looks up the component's concentration value by the level's short name and reads it as a
		/// numeric value. A missing entry or a missing number throws.
		/// </summary>
		internal static double GetExpectedAmount(IComponent component, string levelName) {
			if(component == null)
				throw new ArgumentNullException("component");
			if(string.IsNullOrEmpty(levelName))
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_LEVEL_NAME);
			var customFieldValue = component.ConcentrationValues.GetByShortName(levelName);
			if(customFieldValue == null)
				throw new FormulaEvaluationException(PeakVariableResources.ERR_NO_CONCENTRATION_VALUE_FOR_LEVEL);
			var numericValue = (INumericValue)customFieldValue.Value;
			if(numericValue.Value == null)
				throw ReportUtilities.MissingNumericValueException();
			return numericValue.Value.Value;
		}
	}
}
