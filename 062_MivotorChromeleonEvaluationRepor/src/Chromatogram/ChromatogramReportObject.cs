/*
 * Answers report-formula variables for one chromatogram. GetValue is the single entry point: it
 * maps an identifier to a canonical id, then sends it to a private Compute method. Those methods
 * read the chromatogram's signal, metadata, peaks or peak-detection intermediate results and wrap
 * the answer in a ReportValue. Peak-based variables such as countIf, sumIf and peak evaluate a
 * nested formula against a PeakReportContext built for each peak. Most bad input comes back as an
 * error ReportValue rather than an exception. Some paths still throw, such as unknown nested
 * variables, unknown selection methods and unknown time units.
 */
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakDetection.CurvatureBased.SignalProcessing;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Exceptions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
	public class ChromatogramReportObject : ReportObjectBase
	{
		private readonly IChromatogram m_Chromatogram;
		/// <summary>
		/// Both the formula source and the injection query are passed unchanged into every peak
		/// context and nested report object built here, so nested formulas resolve against the same
		/// sources as this object.
		/// </summary>
		private readonly ICustomFormulaSource m_CustomFormulaSource;
		private readonly IInjectionQueryDataItem m_Query;
		public IChromatogram Chromatogram => m_Chromatogram;

		/// <summary>
		/// Time offset subtracted from the axis limits by start_time and end_time. It is 0.0 when
		/// there is no chromatogram or no processing method, so those variables then report the raw
		/// axis limits.
		/// </summary>
		private double DelayTime
		{
			get
			{
				var delayTime = 0.0;
				if (Chromatogram != null)
				{
					var method = Chromatogram.ProcessingMethod;
					if (method != null)
						delayTime = method.GetDelayTime(Chromatogram.Signal);
				}
				return delayTime;
			}
		}

		public ChromatogramReportObject(IChromatogram chromatogram, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			m_Chromatogram = chromatogram;
			m_CustomFormulaSource = customFormulaSource;
			m_Query = query;
		}

		/// <summary>
		/// The category description depends on the wrapped chromatogram, while GetValue resolves
		/// identifiers against the neutral category instance.
		/// </summary>
		public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description => ChromatogramReportCategory.GetInstance(Chromatogram);

		/// <summary>
		/// With no variable name given, the object evaluates to its channel name.
		/// </summary>
		public override ReportValue GetDefaultValue() => GetValue("channel", ReportVariableArguments.Empty);

		/// <summary>
		/// Resolves one report variable by identifier. Aliases share one case, and any identifier
		/// not matched falls through to a metadata lookup before it counts as unknown.
		/// </summary>
		public override Mivotor.Common.ReportFormula.ReportValue GetValue(string identifier, Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			// This guard runs before any dispatch, so every Compute method below can dereference
			// Chromatogram without a null check of its own.
			if (m_Chromatogram == null)
				return ReportUtilities.Error(ChromatogramVariableResources.ERR_NO_CHROMATOGRAM);

			// The identifier is normalised to its canonical id whatever its case, so the case
			// labels below only need the canonical spelling.
			var category = ChromatogramReportCategory.NeutralInstance;
			switch (category.GetIdCaseInsensitively(identifier))
			{
				case "channel":
					return ComputeChannelName();

				case "channelGuid":
					return ComputeMsChannelGuid();

				case "countIf":
					return ComputeCountIf(arguments);

				case "detector":
				case "delayTimeDetector":
					return ComputeDetectorDevice();

				case "delayTime":
				case "delayTimeValue":
					return ComputeDelayTime();

				case "drift":
					return ComputeSignalDrift(arguments);

				case "end_time":
					return ComputeEndTime();

				case "manipulated":
					return new ReportValue(Chromatogram.Manipulated);

				case "flSpectrum":
					return CreateFlSpectrum(arguments);

				// A chromatogram context is built on each call so that the nested formula sees the
				// same query and formula source as this object.
				case "evaluate":
					return ComputeEvaluate(arguments, new ChromatogramReportContext(Chromatogram, m_Query, m_CustomFormulaSource));

				case "manip_operator":
					return ComputeLastManipulationOperator();

				case "manip_time":
					return ComputeLastManipulationDateTime();

				case "nPeaks":
					return new ReportValue(Chromatogram.Peaks.Count);

				case "rawpath":
					// Same text as the url variable, but without url's check that no arguments
					// were passed.
					return new ReportValue(m_Chromatogram.Url.ToString());

				case "signalUnit":
				case "sig_dim":
					return ComputeSignalUnit();

				case "signalDesc":
					return ComputeSignalDescription();

				case "noise":
					return ComputeSignalNoise(arguments);

				case "sig_step":
					return ComputeSampleStep(arguments);

				case "sig_rate":
					return ComputeSampleRate(arguments);

				// sig_value takes the older, looser argument form; signalValue below accepts
				// exactly one numeric time.
				case "sig_value":
					return ComputeCm6SignalValue(arguments);

				case "signalValue":
					return ComputeSignalValue2(arguments);

				case "signalStatistic":
					return ComputeSignalStatistic(arguments);

				case "start_time":
					return ComputeStartTime();

				case "sumIf":
					return ComputeSumIf(arguments);

				case "peak":
					return ComputeSelectPeak(arguments);

				case "uvSpectrum":
					return CreateUVSpectrum(arguments);

				case "version":
					return ComputeVersion(m_Chromatogram, arguments);
				case "autoNoise":
					return ComputeAutoNoise(arguments);

				// The detection-signal variables evaluate a time-dependent signal from the
				// peak-detection intermediate results at a time given as the first argument, or at
				// the axis start when no argument is passed.
				case "baselineThreshold":
					return ComputeCobraVariableAtRetentionTime(
						arguments,
						(result, retentionTime) => result.DetectionParameterSignals.BaselineThreshold.At(retentionTime));

				// Slope and curvature need a time argument and read the derivative sample found
				// for that time.
				case "curvature":
					return ComputeCobraDerivativeAtRetentionTime(
						"curvature", 
						arguments, 
						(derivatives, index) => derivatives.Curvature[index].Y);

				case "curvatureNoise":
					return ComputeCobraVariableAtRetentionTime(arguments, (result, retentionTime) => result.DetectionParameterSignals.CurvatureNoise.At(retentionTime));

				case "effMinArea":
					return ComputeCobraVariableAtRetentionTime(arguments, (result, retentionTime) => result.DetectionParameterSignals.MinPeakArea.At(retentionTime));
				
				case "effMinHeight":
					return ComputeCobraVariableAtRetentionTime(arguments, (result, retentionTime) => result.DetectionParameterSignals.MinPeakHeight.At(retentionTime));

				// The noise-determination range limits are single values that take no arguments.
				case "noiseDetEnd":
					return ComputeCobraVariable(result => result.NoiseDeterminationRangeEndTime);

				case "noiseDetStart":
					return ComputeCobraVariable(result => result.NoiseDeterminationRangeStartTime);

				case "peakThreshold":
					return ComputeCobraVariableAtRetentionTime(arguments, (result, retentionTime) => result.DetectionParameterSignals.PeakDetectionThreshold.At(retentionTime));

				case "slope":
					return ComputeCobraDerivativeAtRetentionTime(
						"slope",
						arguments,
						(derivatives, index) => derivatives.Slope[index].Y);

				case "metadata":
					return ComputeMetadataValue(arguments);

				case "import_type":
					return new ReportValue(Chromatogram.ImportType ?? string.Empty);

				case "massSpectrum":
					return MassSpectrometryReportObject.GetMassSpectrumValue(Chromatogram, arguments, m_Query, m_CustomFormulaSource);

				case "msExt":
					return GetMsExtReportValue();

				case "detAlgorithm":
					return GetDetectionAlgorithmValue();

				case "url":
					return ComputeUrl(arguments);

				// The `as` cast yields null when the chromatogram is not cacheable, and that null
				// is what gets passed on.
				case "$renew_cache_data":
					return new ReportValue(ChromatogramCacheManager.IsRegisteredForCacheWrite(Chromatogram as ICacheableChromatogram));

				// The three hash variables share one formatter and differ only in which hash of
				// the set they select.
				case "$peak_list_hash":
					return ComputeDependencyHash(d => d.PeakListHash);

				case "$primary_results_hash":
					return ComputeDependencyHash(d => d.PrimaryResultsHash);

				case "$component_match_hash":
					return ComputeDependencyHash(d => d.ComponentMatchHash);

				case "$cache_size":
					return new ReportValue(ChromatogramCacheManager.GetItemCacheSize(Chromatogram));

				// Fallback: any metadata item whose short name matches the identifier, ignoring
				// case, acts as a variable. Only when no item matches is the unknown-variable
				// error returned.
				default:
					var ret = ComputeMetadataValue(identifier);
					if (ret != null)
						return ret;
					return UnknownVariableError(ChromatogramVariableResources.NAME_CHROMATOGRAM_CATEGORY, identifier);
			}
		}

		/// <summary>
		/// Shifts the axis start by the delay time, for example an axis from 0 to 30 with a delay
		/// of 0.5 gives -0.5 here and 29.5 for end_time.
		/// </summary>
		private ReportValue ComputeStartTime()
		{
			return new ReportValue(Chromatogram.Signal.Metadata.TimeAxis.Min - DelayTime);
		}

		private ReportValue ComputeEndTime()
		{
			return new ReportValue(Chromatogram.Signal.Metadata.TimeAxis.Max - DelayTime);
		}
		private ReportValue ComputeDelayTime()
		{
			return new ReportValue(DelayTime);
		}
		private ReportValue ComputeDetectorDevice()
		{
			return new ReportValue(Chromatogram.Signal.Metadata.DetectorDevice);
		}

		private ReportValue ComputeSignalUnit()
		{
			return new ReportValue(Chromatogram.Signal.Metadata.SignalAxis.Unit);
		}

		/// <summary>
		/// For a component trace, the result is a quantification or numbered confirmation label
		/// derived from the component's mass-trace settings. For any other signal, or when nothing
		/// matches, it is the chromatogram name.
		/// </summary>
		private ReportValue ComputeChannelName()
		{
			if (ChannelHelpers.IsComponentTrace(Chromatogram.Signal))
			{
				// The channel's component is found by its copied id among the processing method's
				// components, and the first match is taken.
				var components = from c in Chromatogram.ProcessingMethod.Components
								 where c.CopiedId == Chromatogram.Channel.ComponentCopiedId
								 select c;
				var component = components.FirstOrDefault();

				if (component != null)
				{
					// Mass Shift Detector is selected in Quantification Peak combo box,
					// "No Detector Selected" string value is stored in MassShiftExtractionSettings.QuanPeak.Id.
					if (component.MassTraceExtractionSettings.QuanPeak != null && Chromatogram.Channel.TraceId == component.MassTraceExtractionSettings.QuanPeak.Id)
						return new ReportValue(ComponentVariableResources.MsDetSettings_QuantificationPeak_ComboBox_DisplayValue);

					// Counts the non-quantification traces up to and including the channel's own
					// trace. For example, with quantification trace A and list [A, B, C], a
					// channel on C skips A, counts B as 1 and C as 2, and yields confirmation 2.
					var confirmationCount = 0;
					foreach (var traceId in component.MassTraceExtractionSettings.MassTraceSettingsList)
					{
						// The quantification trace is skipped; when QuanPeak is null, every
						// trace counts as a confirmation trace.
						if (component.MassTraceExtractionSettings.QuanPeak != null && component.MassTraceExtractionSettings.QuanPeak.Id == traceId.Id)
							continue;

						++confirmationCount;

						// Stopping here fixes the count at the channel's position. If the
						// channel's trace is not in the list, the loop runs to the end and the
						// count is the number of non-quantification traces.
						if (Chromatogram.Channel.TraceId == traceId.Id)
							break;
					}
					// A count of zero means the list held no traces other than the quantification
					// one, and the method then falls back to the name.
					if (confirmationCount > 0)
						return new ReportValue(string.Format(ComponentVariableResources.MsDetSettings_ConfirmationPeak_ComboBox_DisplayValue, confirmationCount));
				}
			}

			return new ReportValue(Chromatogram.Name);
		}

		/// <summary>
		/// For component traces the chromatogram name itself serves as the channel identifier; any
		/// other signal gives a can't-compute error.
		/// </summary>
		private ReportValue ComputeMsChannelGuid()
		{
			return ChannelHelpers.IsComponentTrace(Chromatogram.Signal)
				? new ReportValue(Chromatogram.Name)
				: ReportUtilities.CantComputeError("channelGuid");
		}

		/// <summary>
		/// Wraps the channel and injection in a nested report object, so that msExt sub-variables
		/// are resolved there.
		/// </summary>
		private ReportValue GetMsExtReportValue()
		{
			return new ReportValue(new MsSignalReportObject(Chromatogram.Channel, Chromatogram.Injection));
		}

		private ReportValue GetDetectionAlgorithmValue()
		{
			if (Chromatogram == null)
				return ReportUtilities.CantComputeError("detAlgorithm");

			// The detection-parameter location decides which peak-detection algorithm applies, and
			// its algorithm is reported as localized text.
			var loc = DetectionParametersLocation.GetLocation(Chromatogram);
			return new ReportValue(loc.Algorithm.ToLocalizedString());
		}

		/// <summary>
		/// Used by the explicit metadata variable: it takes the metadata name from the first
		/// argument and turns a missing item into a not-found error, unlike the null returned by
		/// the overload below.
		/// </summary>
		private ReportValue ComputeMetadataValue(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			var name = arguments.GetStringArgument(0, arguments.Count);
			var value = ComputeMetadataValue(name);
			if (value != null) return value;
			return ReportUtilities.Error(ChromatogramVariableResources.ERR_METADATA_NOT_FOUND);
		}

		/// <summary>
		/// Returns null instead of an error so that GetValue's default case can tell "no such
		/// metadata" from a real result. Null is also returned when the reader or its metadata is
		/// absent.
		/// </summary>
		private ReportValue ComputeMetadataValue(string name)
		{
			if (Chromatogram == null || Chromatogram.SignalReader == null || Chromatogram.SignalReader.Metadata == null)
				return null;
			// The first item whose short name matches, ignoring case, wins, so later duplicates
			// are never reached.
			foreach (var metadataItem in Chromatogram.SignalReader.Metadata.MetadataItems)
				if (string.Equals(metadataItem.ShortName, name, StringComparison.OrdinalIgnoreCase))
				{
					// A numeric value takes precedence, and the string value is used only when no
					// number is stored.
					if (metadataItem.NumericValue != null)
						return new ReportValue(metadataItem.NumericValue.Value);
					return new ReportValue(metadataItem.StringValue);
				}
			return null;
		}

		/// <summary>
		/// Sums the first formula over the peaks for which the second, condition formula is true.
		/// For example, areas 2, 3 and 5 with the condition true for the first and third give 7,
		/// and no peaks give 0.
		/// </summary>
		private ReportValue ComputeSumIf(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			var resultFormula = new ReportFormula(ReportFormula.InvariantParserLocalization, arguments.GetStringArgument(0, arguments.Count));
			var conditionFormula = new ReportFormula(ReportFormula.InvariantParserLocalization, arguments.GetStringArgument(1, arguments.Count));

			var sum = 0.0;
			foreach (var peak in Chromatogram.Peaks)
			{
				var peakContext = new PeakReportContext(peak, Chromatogram, m_Query, m_CustomFormulaSource);

				// A condition that evaluates to an error other than an unknown variable just skips
				// that peak. An unknown variable aborts the whole evaluation with an exception.
				ReportValue flag = conditionFormula.ComputeResult(peakContext);
				if (!flag.IsError)
				{
					if (!flag.IsBoolean)
						return new ReportValue(BooleanValueExpected(flag));

					if (flag.BooleanValue)
					{
						// Once the condition is true, any non-numeric result ends the sum with an
						// error value. This includes errors other than unknown variables.
						ReportValue result = resultFormula.ComputeResult(peakContext);
						if (result.IsError && result.ErrorValue is UnknownReportVariableException)
							throw new FormulaParameterException(result.ErrorValue.Message);

						if (!result.IsNumeric)
							return new ReportValue(NumericValueExpected(result));

						sum += result.NumericValue;
					}
				}
				else if (flag.ErrorValue is UnknownReportVariableException)
					throw new FormulaParameterException(flag.ErrorValue.Message);
			}

			return new ReportValue(sum);
		}

		/// <summary>
		/// Optional arguments are a mode (min by default) and a start and end time. The full time
		/// axis is used unless at least two arguments are given.
		/// </summary>
		private ReportValue ComputeSignalStatistic(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			// handle optional mode parameter
			var mode = ReportUtilities.GetStringEnumArgument(arguments, 0, "min"); // default is min

			var xAxis = Chromatogram.SignalReader.TimeAxis;
			var start = xAxis.Min;
			var end = xAxis.Max;
			// The mode is checked against the formula strings of the statistic-mode enum before
			// any signal access, so an unknown mode gives an error value here rather than the
			// exception thrown by the overload.
			if (!ChoiceHelper.ContainsFormulaString(typeof(SignalStatisticParameters.SignalStatisticMode), mode))
				return InvalidParameterValueError(mode);

			// handle optional time range parameters
			if (arguments.Count >= 2)
			{
				start = arguments.GetNumericArgument(1, 3);
				end = arguments.GetNumericArgument(2, 3);
			}

			return ComputeSignalStatistic(mode, start, end);
		}

		/// <summary>
		/// Strict form: exactly one numeric time argument, otherwise a count or type error.
		/// </summary>
		private ReportValue ComputeSignalValue2(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			if (arguments.Count != 1)
				return InvalidParameterCountError(1);
			if (!arguments[0].IsNumeric)
				return NumberExpectedError(0);
			return ComputeSignalValue(arguments[0].NumericValue);
		}

		/// <summary>
		/// The first argument is either a time, which returns the interpolated signal value there,
		/// or a statistic mode.
		/// </summary>
		private ReportValue ComputeCm6SignalValue(Mivotor.Common.ReportFormula.IReportVariableArguments arguments) // CM6 SYNTAX
		{
			if (arguments.Count > 0 && arguments[0].IsNumeric)
				return ComputeSignalValue(arguments[0].NumericValue);

			// The statistic mode is not checked against the enum here, so an unknown mode reaches
			// the throwing default of the overload.
			var mode = arguments.Count == 0
				? "min"
				: ReportUtilities.GetStringEnumArgument(arguments, 0, "min");

			var xAxis = Chromatogram.SignalReader.TimeAxis;
			// handle optional time range parameters
			var start = xAxis.Min;
			var end = xAxis.Max;
			// A time range is taken only when more than two arguments are present, and those
			// values are read without a numeric check.
			if (arguments.Count > 2)
			{
				start = arguments[1].NumericValue;
				end = arguments[2].NumericValue;
			}

			return ComputeSignalStatistic(mode, start, end);
		}

		/// <summary>
		/// Sampling rate in points per second. The minimum rate comes from the largest step and the
		/// maximum rate from the smallest step.
		/// </summary>
		private ReportValue ComputeSampleRate(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			var mode = arguments.Count > 0
				? ReportUtilities.GetStringEnumArgument(arguments, 0, "min")
				: "min";

			var signal = Chromatogram.Signal;
			double sampling;
			switch (mode)
			{
				case "min":
					// Step and rate are inverse: a step of 0.5 time units gives a rate of 2 per
					// time unit.
					sampling = 1 / signal.Metadata.StepMax;
					break;
				case "max":
					sampling = 1 / signal.Metadata.StepMin;
					break;
				case "average":
					sampling = signal.SignalReader.GetAverageRate(0, signal.SignalReader.Count - 1);
					break;
				default:
					return InvalidParameterValueError(mode);
			}

			// CHROM-21349 sampling rate is in min while time axis in s 
			return new ReportValue(sampling / GetConversionFactorToSeconds(signal));
		}

		/// <summary>
		/// Sample step in seconds. For example, a smallest step of 0.01 on a minute axis gives 0.01
		/// × 60 = 0.6.
		/// </summary>
		private ReportValue ComputeSampleStep(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			var mode = arguments.Count > 0
				? ReportUtilities.GetStringEnumArgument(arguments, 0, "min")
				: "min";
			var signal = Chromatogram.Signal;
			double step;
			switch (mode)
			{
				// Any mode other than min, max or average returns an invalid-value error instead
				// of a step.
				case "min":
					step = signal.Metadata.StepMin;
					break;
				case "max":
					step = signal.Metadata.StepMax;
					break;
				case "average":
					step = signal.SignalReader.GetAverageStep(0, signal.SignalReader.Count - 1);
					break;
				default:
					return InvalidParameterValueError(mode);
			}

			// CHROM-21349 sampling rate is in min while time axis in s 
			return new ReportValue(step * GetConversionFactorToSeconds(signal));
		}

		/// <summary>
		/// Counts the peaks whose condition formula is true. Error handling matches sumIf: other
		/// errors skip the peak, unknown variables throw, and a non-boolean result returns an error
		/// value.
		/// </summary>
		private ReportValue ComputeCountIf(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			var conditionFormula = new ReportFormula(ReportFormula.InvariantParserLocalization, arguments.GetStringArgument(0, arguments.Count));

			var count = 0;
			foreach (var peak in Chromatogram.Peaks)
			{
				var peakContext = new PeakReportContext(peak, Chromatogram, m_Query, m_CustomFormulaSource);

				var condition = conditionFormula.ComputeResult(peakContext);
				if (!condition.IsError)
				{
					if (!condition.IsBoolean)
						return new ReportValue(BooleanValueExpected(condition));

					if (condition.BooleanValue)
						++count;
				}
				else if (condition.ErrorValue is UnknownReportVariableException)
					throw new FormulaParameterException(condition.ErrorValue.Message);
			}

			return new ReportValue(count);
		}

		/// <summary>
		/// The selected peak may be null, for example when an index is out of range, and it is
		/// wrapped as it is.
		/// </summary>
		private ReportValue ComputeSelectPeak(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			var peak = SelectPeak(Chromatogram, arguments, m_Query, m_CustomFormulaSource);
			return new ReportValue(new PeakReportObject(peak, m_Query, m_CustomFormulaSource));
		}

		/// <summary>
		/// Chooses one peak by a method named in the first argument, compared in lower case. Every
		/// method needs at least one detected peak, and the selectors built on ElementAtOrDefault
		/// or FirstOrDefault give null when nothing matches.
		/// </summary>
		internal static IPeak SelectPeak(IChromatogram chromatogram, Mivotor.Common.ReportFormula.IReportVariableArguments arguments, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource)
		{
			var peaks = chromatogram.Peaks;
			if (peaks == null || peaks.Count == 0)
				throw new FormulaEvaluationException(Resources.ChromatogramHasZeroDetectedPeaks);

			var methodArgument = ReportUtilities.GetStringArgument(arguments, 0, arguments.Count);
			switch (methodArgument.ToLower()) // Cm6 strings
			{
				case "by name":
					return peaks.GetPeakByName(arguments.GetStringArgument(1, arguments.Count));
				case "by number":
					return peaks[ToIndex(arguments, 1)];
				case "by tab.number":
					return GetPeakByComponentNumber(chromatogram, peaks, arguments);
				// Returns the first peak whose assigned component belongs to the given group, and
				// skips peaks with no assigned component.
				case "by group":
					var searchedGroup = arguments.GetStringArgument(1, arguments.Count);
					return peaks.FirstOrDefault(p => p.AssignedComponent != null && p.AssignedComponent.Group.Value.Equals(searchedGroup));
				// Takes the n-th peak assigned to an internal-standard component, counting from
				// zero and defaulting to the first when no index is given.
				case "istd":
					var istdNumber = ToIndexOrZero(arguments, 1); 
					return peaks.Where(p => p.AssignedComponent != null && p.AssignedComponent.StandardMethod.IsISTDComponent).ElementAtOrDefault(istdNumber);
				case "ref":
					var refNumber = ToIndexOrZero(arguments, 1); 
					return peaks.Where(p => p.AssignedComponent != null && p.AssignedComponent.Retention.IsReferenceComponent).ElementAtOrDefault(refNumber);
				// Returns the first peak, in list order, whose condition formula is true. A
				// non-boolean condition throws here, where countIf returns an error value.
				case "by condition":
					var condition = new ReportFormula(ReportFormula.InvariantParserLocalization, arguments.GetStringArgument(1, arguments.Count));
					foreach (var peak in peaks)
					{
						IReportObject peakContext = new PeakReportContext(peak, chromatogram, query, customFormulaSource);

						ReportValue result = condition.ComputeResult(peakContext);
						if (!result.IsError)
						{
							if (!result.IsBoolean)
								throw BooleanValueExpected(result);

							if (result.BooleanValue)
								return peak;
						}
						else if (result.ErrorValue is UnknownReportVariableException)
							throw new FormulaParameterException(result.ErrorValue.Message);
					}
					return null;
				// The fourth argument, in lower case, sets both how the window is read and how
				// component matching is applied.
				case "by retention time":

					var startRetentionTime = arguments.GetNumericArgument(1, arguments.Count);
					var windowSize = arguments.GetNumericArgument(2, arguments.Count);
					var subtype = arguments.GetStringArgument(3, arguments.Count).ToLower();

					var windowInterpretation = SelectPeakParameters.GetWindowInterpretation(subtype);
					var componentMatch = SelectPeakParameters.GetComponentMatch(subtype);

					var retentionTimePeak = peaks.GetPeakByRetentionTime(
						startRetentionTime,
						windowInterpretation,
						windowSize,
						componentMatch);
					return retentionTimePeak;

				// The descending sort is stable, so peaks of equal height keep their list order
				// when indexed.
				case "by greatest height":
					return peaks.OrderByDescending(p => p.Height).ElementAtOrDefault(ToIndex(arguments, 1));

				case "by greatest area":
					return peaks.OrderByDescending(p => p.Area).ElementAtOrDefault(ToIndex(arguments, 1));

				// Spectral-library hits are used when the channel has no MS extraction parameters;
				// MS-library hits are used otherwise.
				case "by sls hit":
					var peakNumber = ToIndexOrZero(arguments, 1);

					if (chromatogram.Channel == null || chromatogram.Channel.MSSignalExtractionParameters == null)
						return peaks.Where(p => p.GetSpectralLibraryScreeningHitList().Count > 0).ElementAtOrDefault(peakNumber);

					return peaks.Where(p => p.GetMSLibraryScreeningHitList().Any()).ElementAtOrDefault(peakNumber);
			}
			// Reached only when no method string matched, and it throws instead of returning an
			// error value.
			throw ReportUtilities.InvalidParameterValueException(arguments[0].StringValue);
		}

		/// <summary>
		/// The n-th component is chosen after sorting with the peak-identification comparer, not in
		/// the method's own order, and that component's peak is returned.
		/// </summary>
		private static IPeak GetPeakByComponentNumber(IChromatogram chromatogram, IPeakList peaks, IReportVariableArguments arguments)
		{
			var peakNumber = ToIndex(arguments, 1);
			// components of chromatogram.ProcessingMethod already contains a flag of the column about peak identification settings validation status
			var components = chromatogram.ProcessingMethod.Components;
			var sortedComponents = components.OrderBy(x => x, PeakIdentificationComparer.Instance);
			var component = sortedComponents.ElementAtOrDefault(peakNumber);
			return peaks.GetPeakOfComponent(component);
		}

		/// <summary>
		/// A stored label takes precedence; when it is empty, a description built from the signal
		/// metadata and the injection is used instead.
		/// </summary>
		private ReportValue ComputeSignalDescription()
		{
			var label = Chromatogram.Signal.Metadata.Label;
			if (string.IsNullOrEmpty(label))
				label = Chromatogram.Signal.Metadata.SignalDescription(Chromatogram.Injection);
			return new ReportValue(label);
		}

		/// <summary>
		/// Computes one statistic over the time range from start to end. Min and max return error
		/// values when no point is found in the range, while an unknown mode throws.
		/// </summary>
		private ReportValue ComputeSignalStatistic(string mode, double start, double end)
		{
			switch (mode.ToLower()) // CM6: ToLowerInvariant
			{
				case "min":
					DataPoint min;
					if (Chromatogram.SignalReader.TryGetMinimum(start, end, out min))
						return new ReportValue(min.Y);
					return new ReportValue(new FormulaEvaluationException(ChromatogramVariableResources.ERR_CANT_COMPUTE_MINIMUM));
				case "max":
					DataPoint max;
					if (Chromatogram.SignalReader.TryGetMaximum(start, end, out max))
						return new ReportValue(max.Y);
					return new ReportValue(new FormulaEvaluationException(ChromatogramVariableResources.ERR_CANT_COMPUTE_MAXIMUM));
				case "average":
					return new ReportValue(Chromatogram.SignalReader.GetAverage(start, end));
				// Drift and noise both come from one noise estimation weighted by range divided by
				// area; drift reads its slope and noise its range.
				case "drift":
					var driftEst = NoiseEstimation.FromTimeRange(Chromatogram.SignalReader, start, end, NoiseEstimationWeighting.RangeDividedByArea);
					// CHROM-30002: drift is the slope of trend line in the normalized axis multiplied by the signal axis range in the selected range,
					// We use drift as ForceOn from LC3000,
					// And LC3000 only affects graph header displaying of ForceOn,
					// So there is no changes for Cobra.
					return new ReportValue(driftEst.Slope); 
				case "noise":
					// CHROM-18376: noise is the range of values in the normalized axis multiplied by the signal axis range in the selected range
					var noiseEst = NoiseEstimation.FromTimeRange(Chromatogram.SignalReader, start, end, NoiseEstimationWeighting.RangeDividedByArea);
					return new ReportValue(noiseEst.Range);
				default:
					throw ReportUtilities.InvalidParameterValueException(mode);
			}
		}

		/// <summary>
		/// Times outside the axis limits give an invalid-value error; times inside are linearly
		/// interpolated between the neighbouring points.
		/// </summary>
		private ReportValue ComputeSignalValue(double time)
		{
			var reader = Chromatogram.SignalReader;
			var xAxis = reader.TimeAxis;
			if (time < xAxis.Min || time > xAxis.Max)
				return InvalidParameterValueError(time);

			return new ReportValue(LinearInterpolation.InterpolateAt(time, reader).Y);
		}

		/// <summary>
		/// Noise and drift share one dispatcher and differ only in the legacy value they take,
		/// range or slope, and in the statistic mode passed on.
		/// </summary>
		private ReportValue ComputeSignalNoise(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			return ComputeNoiseOrDrift(
				arguments,
				() => new ReportValue(ComputeLegacyPeakDetectionNoise().Range),
				"noise");
		}

		private ReportValue ComputeSignalDrift(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			return ComputeNoiseOrDrift(
				arguments,
				() => new ReportValue(ComputeLegacyPeakDetectionNoise().Slope),
				"drift");
		}

		/// <summary>
		/// Legacy noise estimate. Imported results with a stored value use that value directly.
		/// Otherwise the method compares a short window at each end of the signal and keeps the
		/// quieter one, after both ranges are raised to a floor.
		/// </summary>
		private NoiseEstimation ComputeLegacyPeakDetectionNoise()
		{
			if (Chromatogram.UsesImportedResults)
			{
                var additionalValue = ((ISupportAdditionalValues)Chromatogram).GetAdditionalValue(Brimerel.ImportFramework.BaseImportFramework.ImportCategory.AuditTrail, "cm6Noise");
			    if(additionalValue != null)
			    {
			        // Built with a minimum of zero and the stored value as the upper bound,
			        // following the argument order used at the end of this method, with zero slope
			        // and intercept.
			        var noise = (double)additionalValue;
			        return new NoiseEstimation(0d, noise, 0d, 0d);
                } 
			}

			var signal = Chromatogram.SignalReader;

			// upscale absolute minimum noise to legacy detector range max (100 mV for UV)
			var legacyRangeMax = signal.LegacyDetectorRangeMax / 10000.0;
			// A zero legacy range would reduce the floor to zero, so 1.0 is used instead, which
			// gives a floor of 0.02.
			if (legacyRangeMax == 0)
				legacyRangeMax = 1.0;
			// Each end window covers one sixth of a time-axis unit.
			var noiseSampleTime = 10.0 / 60;

			var timeRange = signal.TimeAxis;
			var minTime = timeRange.Min;
			var endTime = timeRange.Max;

			var noiseEstStart = NoiseEstimation.FromTimeRange(signal, minTime, minTime + noiseSampleTime, NoiseEstimationWeighting.One);
			var startRange = noiseEstStart.Range;
			// Worked example: a LegacyDetectorRangeMax of 10000 gives 1.0, so a start range of
			// 0.01 is raised to the floor of 0.02.
			if (startRange < 0.02 * legacyRangeMax)
				startRange = 0.02 * legacyRangeMax;

			var noiseEstEnd = NoiseEstimation.FromTimeRange(signal, endTime - noiseSampleTime, endTime, NoiseEstimationWeighting.One);
			var endRange = noiseEstEnd.Range;
			if (endRange < 0.02 * legacyRangeMax)
				endRange = 0.02 * legacyRangeMax;

			// The window with the smaller floored range wins, and a tie goes to the end window.
			// The result keeps that window's minimum, slope and intercept with the floored range
			// on top.
			var noiseEst = startRange < endRange ? noiseEstStart : noiseEstEnd;
			var legacyRange = startRange < endRange ? startRange : endRange;
			return new NoiseEstimation(noiseEst.Min, noiseEst.Min + legacyRange, noiseEst.Slope, noiseEst.Intercept);
		}

		/// <summary>
		/// No arguments: the result depends on the detection algorithm. Classic uses the legacy
		/// estimate, and Smart uses the noise-determination range from the intermediate results.
		/// Two numeric arguments give an explicit time range, and any other count is an error.
		/// </summary>
		private ReportValue ComputeNoiseOrDrift(
			Mivotor.Common.ReportFormula.IReportVariableArguments arguments,
			Func<ReportValue> classicNoArgs,
			string sigStatistic)
		{
			if (arguments.Count == 0)
			{
				var algorithm = DetectionParametersLocation.GetLocation(Chromatogram).Algorithm;
				if (algorithm == DetectionAlgorithmMode.Classic)
				{
					return classicNoArgs();
				}
				else if (algorithm == DetectionAlgorithmMode.Smart)
				{
					// No intermediate results returns an error instead of falling back to the
					// legacy estimate.
					var cobraResults = PeakDetector.GetIntermediateResults(Chromatogram);
					if (cobraResults != null)
					{
						var startTime = cobraResults.NoiseDeterminationRangeStartTime;
						var endTime = cobraResults.NoiseDeterminationRangeEndTime;
						return ComputeSignalStatistic(sigStatistic, startTime, endTime);
					}
					else
					{
						return ReportUtilities.Error(
							ChromatogramVariableResources.ERR_COBRA_RESULTS_NOT_AVAILABLE);
					}
				}
				else
				{
					var msg = string.Format(
						CultureInfo.CurrentCulture,
						ChromatogramVariableResources.ERR_NOT_SUPPORTED_PEAK_DETECTION_ALGORITHM,
						algorithm);
					return ReportUtilities.Error(msg);
				}
			}
			else if (arguments.Count == 2)
			{
				if (!arguments[0].IsNumeric)
					return NumberExpectedError(0);
				if (!arguments[1].IsNumeric)
					return NumberExpectedError(1);
				return ComputeSignalStatistic(sigStatistic, arguments[0].NumericValue, arguments[1].NumericValue);
			}

			return InvalidParameterCountError(0, 2);
		}

		/// <summary>
		/// Only minute and second axes are accepted, with the unit compared in lower case; any
		/// other unit throws NotSupportedException.
		/// </summary>
		private static double GetConversionFactorToSeconds(Mivotor.Chromeleon.Data.ISignal signal)
		{
			switch (signal.Metadata.TimeAxis.Unit.ToLower())
			{
				case "min":
					return 60.0;
				case "s":
					return 1.0;
			}
			throw new NotSupportedException("unhandled time unit " + signal.Metadata.TimeAxis.Unit);
		}

		private static FormulaEvaluationException BooleanValueExpected(ReportValue value)
		{
			return new FormulaEvaluationException(string.Format(ChromatogramVariableResources.ERR_BOOLEAN_VALUE_FOR_CONDITION_EXPECTED, value));
		}

		private static FormulaEvaluationException NumericValueExpected(ReportValue value)
		{
			return new FormulaEvaluationException(string.Format(ChromatogramVariableResources.ERR_NUMERIC_VALUE_FOR_SUMMING_EXPECTED, value));
		}

		/// <summary>
		/// One to three arguments: a required retention time, then an optional
		/// background-subtraction choice (on by default) and an optional filter description.
		/// </summary>
		private ReportValue CreateUVSpectrum(IReportVariableArguments arguments)
		{
			if (arguments.Count < 1 || arguments.Count > 3)
				return InvalidParameterCountError(1, 3);

			var retentionTimeResult = GetRetentionTime(arguments, 0);
			var useBackgroundSubtraction = GetOptionalBaselineCorrection(arguments, 1);
			var spectrumFilter = GetOptionalFilter(arguments, 2);

			// Argument problems are collected as error values and checked before the evaluator is
			// created, so spectrumFilter.Value is read only after this check.
			var firstError = GetFirstError(
				retentionTimeResult,
				useBackgroundSubtraction,
				spectrumFilter);

			if (firstError != null)
				return firstError;

			var evaluator = GetSpectrumEvaluator(DetectorType.Pda, spectrumFilter.Value);
			return ComputeTimeSpectrum(evaluator, retentionTimeResult, useBackgroundSubtraction);
		}

		/// <summary>
		/// Spectrum errors thrown while the fluorescence evaluator is created are turned into error
		/// values here. The UV path has no such catch.
		/// </summary>
		private ReportValue CreateFlSpectrum(IReportVariableArguments arguments)
		{
			if (arguments.Count != 1 && arguments.Count != 2)
				return InvalidParameterCountError(1);

			var retentionTimeResult = GetRetentionTime(arguments, 0);
			var spectrumFilter = GetOptionalFilter(arguments, 1);

			var firstError = GetFirstError(
				retentionTimeResult,
				spectrumFilter);

			if (firstError != null)
				return firstError;

			ISpectrumEvaluator evaluator;
			try
			{
				evaluator = GetSpectrumEvaluator(DetectorType.Fluorescence, spectrumFilter.Value);
			}
			catch (SpectrumEvaluationException e)
			{
				return new ReportValue(new FormulaEvaluationException(e.Message));
			}
			return ComputeTimeSpectrum(evaluator, retentionTimeResult);
		}

		/// <summary>
		/// Virtual, so that a derived class can supply another evaluator for both spectrum
		/// variables.
		/// </summary>
		protected internal virtual ISpectrumEvaluator GetSpectrumEvaluator(DetectorType detectorType, ISpectrumFilter filter)
		{
			return SpectrumEvaluator.GetSpectrumEvaluator(
				Chromatogram,
				detectorType,
				filter);
		}

		/// <summary>
		/// Passing the same time as both start and end asks for the spectrum at that single time.
		/// </summary>
		private static ReportValue ComputeTimeSpectrum(ISpectrumEvaluator evaluator, double retentionTime, bool useBackgroundSubtraction)
		{
			var spectra = evaluator.GetTimeSpectrum(retentionTime, retentionTime, useBackgroundSubtraction);
			return new ReportValue(new SpectrumReportObject(spectra));
		}

		private static ReportValue ComputeTimeSpectrum(ISpectrumEvaluator evaluator, double retentionTime)
		{
			var spectra = evaluator.GetTimeSpectrum(retentionTime);
			return new ReportValue(new SpectrumReportObject(spectra));
		}

		/// <summary>
		/// A missing argument yields a default filter. A non-string argument gives a
		/// string-expected error with index + 1, and a string is parsed as a filter description.
		/// </summary>
		internal static Errorable<ISpectrumFilter> GetOptionalFilter(IReportVariableArguments arguments, int index)
		{
			if (index >= arguments.Count)
				return new SpectrumFilter();

			var filterValue = arguments[index];

			if (!filterValue.IsString)
				return ReportUtilities.StringExpectedException(index + 1);

			var filterString = filterValue.StringValue;
			return GetFilter(filterString);
		}

		private static Errorable<ISpectrumFilter> GetFilter(string filter)
		{
			SpectrumFilter spectrumFilter;
			// Parsing uses the invariant culture, so the filter text reads the same whatever the
			// report's locale. A parse failure becomes an error value.
			if (SpectrumFilter.TryParseDescription(filter, CultureInfo.InvariantCulture, out spectrumFilter))
				return spectrumFilter;
			return new FormulaEvaluationException(ChromatogramVariableResources.ERR_INVALID_SPECTRUM_FILTER);
		}

		/// <summary>
		/// These helpers return through Errorable's implicit conversions from both a value and an
		/// exception. An absent argument reports index + 1 as the count needed, for example 1 for
		/// index 0.
		/// </summary>
		internal static Errorable<double> GetRetentionTime(IReportVariableArguments arguments, int index)
		{
			if (index >= arguments.Count)
				return ReportUtilities.InvalidParameterCountException(index + 1);

			var retentionTimeArgument = arguments[index];
			if (!retentionTimeArgument.IsNumeric)
				return ReportUtilities.NumericExpectedException(index);

			return retentionTimeArgument.NumericValue;
		}

		internal static Errorable<bool> GetOptionalBaselineCorrection(IReportVariableArguments arguments, int index)
		{
			// Background subtraction is on unless an argument is present and parses to a different
			// choice.
			var useBaselineCorrection = true;

			if (index < arguments.Count)
			{
				var baselineCorrectionArgument = arguments[index];
				if (!baselineCorrectionArgument.IsString)
					return ReportUtilities.StringExpectedException(index);

				var baselineCorrectionString = baselineCorrectionArgument.StringValue;
				if (!UVSpectrumParameters.TryGetBaselineCorrection(baselineCorrectionString, out useBaselineCorrection))
					return ReportUtilities.InvalidParameterValueException(baselineCorrectionString);
			}
			return useBaselineCorrection;
		}

		/// <summary>
		/// No manipulation timestamp is reported as an error, not as an empty value.
		/// </summary>
		private ReportValue ComputeLastManipulationDateTime()
		{
			var timestamp = Chromatogram.ManipulationDateTime;
			return timestamp == null
				? ReportUtilities.Error(ChromatogramVariableResources.ERR_MODIFICATION_DATE_NOT_AVAILABLE)
				: new ReportValue(new Time.TimeReportObject(timestamp, false));
		}

		private ReportValue ComputeLastManipulationOperator()
		{
			return new ReportValue(new UserDataReportObject(Chromatogram.ManipulationUser));
		}

		/// <summary>
		/// Accepts no arguments; any argument gives an invalid-count error.
		/// </summary>
		private ReportValue ComputeUrl(Mivotor.Common.ReportFormula.IReportVariableArguments arguments)
		{
			return arguments.Count != 0
				? new ReportValue(ReportUtilities.InvalidParameterCountException(0))
				: new ReportValue(Chromatogram.Url.ToString());
		}

		/// <summary>
		/// Intermediate results are available only when the detection parameters implement
		/// ISmartDetection. The two error messages tell "not enabled" apart from "enabled but no
		/// results".
		/// </summary>
		private Errorable<PeakDetectionIntermediateResults> GetPeakDetectionIntermediateResults()
		{
			if (DetectionParametersLocation.GetDetectionParameters(Chromatogram) is ISmartDetection)
			{
				var results = PeakDetector.GetIntermediateResults(Chromatogram);
				if (results == null)
				{
					return new Errorable<PeakDetectionIntermediateResults>(
						new FormulaEvaluationException(ChromatogramVariableResources.ERR_COBRA_RESULTS_NOT_AVAILABLE));
				}
				return new Errorable<PeakDetectionIntermediateResults>(results);
			}
			else
			{
				return new Errorable<PeakDetectionIntermediateResults>(
					new FormulaEvaluationException(ChromatogramVariableResources.ERR_COBRA_NOT_ENABLED));
			}
		}

		private ReportValue ComputeAutoNoise(IReportVariableArguments arguments)
		{
			// The results are checked before the arguments, so with smart detection off even a
			// call with no arguments returns the not-enabled error.
			var errorableResults = GetPeakDetectionIntermediateResults();
			if (errorableResults.HasError)
				return errorableResults.ToReportValue();
			var results = errorableResults.Value;

			// The first argument is required; calling autoNoise with no arguments is a parameter
			// count error.
			if (arguments.Count < 1)
				return InvalidParameterCountError(1, 2);
			switch (arguments[0].StringValue.ToLower())
			{
				case "actual":
					// actual reads the noise signal at the second argument, or at the axis start
					// when no time is given.
					var actualTime = arguments.Count <= 1 ? Chromatogram.SignalReader.TimeAxis.Min : arguments[1].NumericValue;
					var actual = results.DetectionParameterSignals.SignalNoise.At(actualTime);
					return new ReportValue(actual);
				case "search":
					return new ReportValue(results.NoiseLevelUsedForSearch);
				case "rank":
					// The second argument is a percentage, for example 90 becomes 0.9, passed to
					// the noise-level estimate together with the effective smoothing width.
					var p = arguments[1].NumericValue / 100;
					var rank = AutoBaselineDetection.EstimateNoiseLevel(
						Chromatogram.SignalReader,
						results.EffectiveSmoothingFilterWidth,
						p);
					return new ReportValue(rank);
			}
			return InvalidParameterValueError(arguments[0].StringValue);
		}

		private ReportValue ComputeCobraVariableAtRetentionTime(
			IReportVariableArguments arguments, 
			Func<PeakDetectionIntermediateResults, double, double> func)
		{
			var errorableResults = GetPeakDetectionIntermediateResults();
			if (errorableResults.HasError)
				return errorableResults.ToReportValue();
			var results = errorableResults.Value;
			// The time is read without a numeric check, and the axis start is used when no
			// argument is given.
			var retentionTime = arguments.Count > 0 
				? arguments[0].NumericValue
				: Chromatogram.SignalReader.TimeAxis.Min;
			return new ReportValue(func(results, retentionTime));
		}

		/// <summary>
		/// For values that do not depend on time; the selector is applied only when the
		/// intermediate results are available.
		/// </summary>
		private ReportValue ComputeCobraVariable(Func<PeakDetectionIntermediateResults, double> func)
		{
			var errorableResults = GetPeakDetectionIntermediateResults();
			if (errorableResults.HasError)
				return errorableResults.ToReportValue();
			var results = errorableResults.Value;
			return new ReportValue(func(results));
		}

		private ReportValue ComputeCobraDerivativeAtRetentionTime(
			string variable, 
			IReportVariableArguments arguments, 
			Func<IDerivatives, int, double> function)
		{
			// As in autoNoise, missing intermediate results are reported before a missing time
			// argument.
			var errorableResults = GetPeakDetectionIntermediateResults();
			if (errorableResults.HasError)
				return errorableResults.ToReportValue();

			// The time is required; without it this is a parameter count error.
			if (arguments.Count < 1)
				return InvalidParameterCountError(1);
			var results = errorableResults.Value;
			// The derivatives are rebuilt from the signal on every call.
			var derivatives = results.CreateDynamicDerivatives(Chromatogram.SignalReader);
			// An empty slope series, or a time before its first point, cannot be mapped to a
			// sample and gives a can't-compute error naming the variable.
			if (derivatives.Slope.Count == 0 || derivatives.Slope[0].X > arguments[0].NumericValue)
				return ReportUtilities.CantComputeError(variable);

			// The index is looked up in the slope series, and the selector applies the same index
			// to the curvature series too.
			int index = derivatives.Slope.IndexAtOrBefore(arguments[0].NumericValue);
			return new ReportValue(function(derivatives, index));
		}

		private ReportValue ComputeDependencyHash(Func<DependencyHashSet, DependencyHash> select)
		{
			// Hashes exist only for cacheable chromatograms; a null or other chromatogram gets an
			// error value.
			var chromatogram = Chromatogram as ICacheableChromatogram;
			if (chromatogram == null)
				return ReportUtilities.Error("chromatogram null or not a ICacheableChromatogram");

			// Hashes are computed with the highest algorithm version the provider offers.
			var hashes = chromatogram.ComputeDependencyHashes(DependencyHashProvider.MaximumHashAlgorithmVersion);

			if (hashes == null)
				return ReportUtilities.Error("failed to compute dependency hash set");

			var hashBytes = select(hashes).Bytes;
			// Each byte becomes two uppercase hex digits, for example bytes 0x0A and 0xFF give
			// "0AFF".
			var hashString = string.Join("", hashBytes.Select(b => b.ToString("X2")));
			return new ReportValue(hashString);
		}
	}
}
