/*
 * Answers report-formula variables about the detection parameters that apply to a peak, reading
 * them from a processing method. GetValue turns a case-insensitive identifier into a canonical id
 * and dispatches on the method's DetectionAlgorithm. Classic mode reads DetectionSettings; any
 * other mode reads SmartDetection.SmartDetectionSettings, and a variable that exists in only one
 * mode returns an error in the other. Time-based lookups use a retention time taken from a single
 * numeric argument or, failing that, from the peak's apex X. A setting applies when its time is at
 * or before that point and its channel and sample type match; among applying settings, the one
 * last in retention-time order wins.
 */
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
	//========================================================================
	// Classes
	//========================================================================

	/// <summary>
	/// Report object to get the processing parameter configuration of a peak.
	/// </summary>
	public class DetectionParameterReportObject : ReportObjectBase
	{
		#region Fields and constants

		/// <summary>
		/// May be null; GetValue and GetDefaultValue report that as the no-processing-method error
		/// instead of dereferencing it.
		/// </summary>
		private readonly IProcessingMethod m_ProcessingMethod;
		/// <summary>
		/// May be null. A time-based variable called without an argument then has no retention time
		/// and yields the no-peak error.
		/// </summary>
		private readonly IPeak m_Peak;
		/// <summary>
		/// Compared by string equality with each setting's channel in CheckChannelAndInjectionType.
		/// </summary>
		private readonly string m_Channel;
		/// <summary>
		/// Compared as an int with each setting's sample type, and also handed to
		/// SmartDetectionGeneralSettingsAccess.
		/// </summary>
		private readonly SampleType m_InjectionType;
		private readonly IChromatogram m_Chromatogram;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the DetectionParameterReportObject class.
		/// </summary>
		/// <param name="processingMethod">
		/// The processing method which contain the processing parameters.
		/// </param>
		/// <param name="chromatogram">
		/// The chromatogram which contain the peaks.
		/// </param>
		/// <param name="peak">
		/// The peak which has the detection setting.
		/// </param>
		/// <param name="channel">
		/// The channel we are looking at. Essential for the processing method lookup.
		/// </param>
		/// <param name="injectionType">
		/// The injection type of the chromatogram.
		/// </param>
		public DetectionParameterReportObject(IProcessingMethod processingMethod, IChromatogram chromatogram, IPeak peak, string channel, SampleType injectionType)
		{
			this.m_ProcessingMethod = processingMethod;
			this.m_Channel = channel;
			m_InjectionType = injectionType;
			this.m_Peak = peak;
			this.m_Chromatogram = chromatogram;
		}
		#endregion

		#region Properties
		private IProcessingMethod ProcessingMethod
		{
			get { return this.m_ProcessingMethod; }
		}

		private IChromatogram Chromatogram
		{
			get { return this.m_Chromatogram; }
		}

		private IPeak Peak
		{
			get { return this.m_Peak; }
		}

		private string Channel
		{
			get { return this.m_Channel; }
		}

		private SampleType InjectionType
		{
			get { return this.m_InjectionType; }
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Exactly one argument overrides the peak, so isInGroup(2.5) looks up at 2.5 even when no
		/// peak is set. With no argument, or with more than one, the peak apex X is used. Null
		/// means neither source exists, and every caller turns that into the no-peak error.
		/// GetValue has already rejected a single non-numeric argument.
		/// </summary>
		private double? GetRetentionTime(IReportVariableArguments arguments)
		{
			if (arguments.Count == 1)
			{
				return arguments[0].NumericValue;
			}

			if (Peak != null)
			{
				return Peak.ApexPoint.X;
			}

			return null;
		}

		private ReportValue CreateReportValue(INumericValue value)
		{
			// An unset parameter is reported as empty text rather than as an error or a zero.
			if (value.Value.HasValue == false)
			{
				return new ReportValue(string.Empty);
			}

			// When the value's type is numeric and lists discrete values, a value found among them
			// is reported in its string form instead of as the raw number. Any other value is
			// reported numerically.
			var type = value.ChromeleonType as ITypeNumeric;
			if (type != null)
			{
				if (type.DiscreteValues.Find(value.Value.Value) != null)
				{
					return new ReportValue(value.ToString());
				}
			}

			return new ReportValue(value.Value.Value);
		}

		/// <summary>
		/// A setting applies at retTime only if its own time is at or before it; a setting with no
		/// time never applies. For example, settings at 0, 1.5 and 4.0 with retTime 2.0 leave only
		/// the first two as candidates, subject to the channel and sample-type check.
		/// </summary>
		private bool CheckDetectionSetting(IDetectionSettingBase detSetting, double retTime)
		{
			return detSetting.RetentionTime.Value <= retTime && detSetting.RetentionTime.Value != null &&
			       CheckChannelAndInjectionType(detSetting, Channel, InjectionType);
		}

		private bool CheckChannelAndInjectionType(IDetectionSettingBase detSetting, string channel, SampleType injectionType)
		{
			// A setting matches when it names this exact channel or the literal "All_Channels".
			if (detSetting.Channel.Value == channel || detSetting.Channel.Value == "All_Channels")
			{
				// A sample type of -1 matches any injection type; otherwise the integer values of
				// the two types must be equal.
				if ((detSetting.SampleType.Value == -1 && detSetting.SampleType.Value != null) ||
				    ((int) detSetting.SampleType.Value.Value) == ((int) injectionType))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Settings are ordered by retention time, with a missing time sorting as 0. The loop never
		/// breaks, so the last matching setting wins. Example: MinimumArea settings at 0 (value 10)
		/// and 1.5 (value 20) give 20 for retTime 2.0 and 10 for retTime 1.0. OrderBy is stable, so
		/// when two settings share a time, the one later in the method wins.
		/// </summary>
		private IDetectionSetting GetDetectionSetting(DetectionParameterName parameterName, double retTime)
		{
			IDetectionSetting detectionSetting = null;
			foreach (IDetectionSetting detSetting in m_ProcessingMethod.DetectionSettings.OrderBy(ds => ds.RetentionTime.Value ?? 0))
			{
				if (detSetting.ParameterName == parameterName && CheckDetectionSetting(detSetting, retTime))
				{
					detectionSetting = detSetting;
				}
			}

			return detectionSetting;
		}

		/// <summary>
		/// When no setting applies, for example for a peak earlier than every setting of that name,
		/// a new DetectionSetting carrying only the parameter name is returned instead of null.
		/// Null is kept to mean "no retention time".
		/// </summary>
		private IDetectionSetting GetOrCreateDetectionSetting(DetectionParameterName parameterName, IReportVariableArguments arguments)
		{
			var retTime = GetRetentionTime(arguments);
			if (retTime == null)
			{
				return null;
			}

			var detSetting = GetDetectionSetting(parameterName, retTime.Value);
			if (detSetting == null)
			{
				detSetting = new DetectionSetting {ParameterName = parameterName};
			}

			return detSetting;
		}

		private ReportValue CreateClassicDetectionParameterReportValue(DetectionParameterName detParam, IReportVariableArguments arguments)
		{
			// The only null result is a missing retention time, so that is reported as no peak.
			var detSetting = GetOrCreateDetectionSetting(detParam, arguments);
			if (detSetting == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.ERR_NO_PEAK);
			}

			return CreateReportValue(detSetting.ParameterValue);
		}

		/// <summary>
		/// Applying settings are walked in time order: a group start is recorded and a group end
		/// clears it. What remains is the last start not followed by an end at or before retTime.
		/// Example: start at 1.0 and end at 3.0 give the start for retTime 2.0, and nothing for
		/// 3.5.
		/// </summary>
		private ReportValue CreateClassicIsPartOfPeakGroupReportValue(IReportVariableArguments arguments)
		{
			var retTime = GetRetentionTime(arguments);
			if (retTime == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.ERR_NO_PEAK);
			}

			IDetectionSetting detectionSetting = null;

			foreach (IDetectionSetting detSetting in m_ProcessingMethod.DetectionSettings.OrderBy(ds => ds.RetentionTime.Value ?? 0))
			{
				if (CheckDetectionSetting(detSetting, retTime.Value))
				{
					if (detSetting.ParameterName == DetectionParameterName.PeakGroupStart)
					{
						detectionSetting = detSetting;
					}

					if (detSetting.ParameterName == DetectionParameterName.PeakGroupEnd)
					{
						detectionSetting = null;
					}
				}
				else
				{
					// Breaks at the first non-applying setting that lies after retTime; because of
					// the ordering, no later setting could apply. A setting before retTime that
					// fails only the channel or sample-type test does not stop the walk.
					if (((detSetting.RetentionTime.Value != null ? (double) detSetting.RetentionTime.Value.GetValueOrDefault() : 0) > retTime.GetValueOrDefault()) && (retTime != null))
						break;
				}
			}

			// The result is the group-start setting's own parameter value, formatted by
			// CreateReportValue, not a boolean. Only the not-in-group case uses the
			// PartOfPeakGroup_False text.
			if (detectionSetting != null)
			{
				return CreateReportValue(detectionSetting.ParameterValue);
			}

			return new ReportValue(DetectionParameterVariableResources.PartOfPeakGroup_False);
		}

		/// <summary>
		/// Formats the error with the identifier the caller typed. It is returned for smart-only
		/// variables when the method is in Classic mode.
		/// </summary>
		private ReportValue CreateCobraOnlyError(string identifier)
		{
			return new ReportValue(new FormulaEvaluationException(string.Format(DetectionParameterVariableResources.ERR_UNKNOWN_CLASSICDETECTIONPARAM_VAR, identifier)));
		}

		/// <summary>
		/// Mirrors the classic lookup over SmartDetection.SmartDetectionSettings, with the same
		/// ordering, matching rules and last-match-wins result.
		/// </summary>
		private ISmartDetectionSetting GetDetectionSetting(SmartDetectionParameterName parameterName, double retTime)
		{
			ISmartDetectionSetting detectionSetting = null;
			foreach (ISmartDetectionSetting detSetting in m_ProcessingMethod.SmartDetection.SmartDetectionSettings.OrderBy(ds => ds.RetentionTime.Value ?? 0))
			{
				if (detSetting.ParameterName == parameterName && CheckDetectionSetting(detSetting, retTime))
				{
					detectionSetting = detSetting;
				}
			}

			return detectionSetting;
		}

		/// <summary>
		/// Like GetOrCreateDetectionSetting: null only without a retention time; otherwise a fresh
		/// SmartDetectionSetting stands in when nothing applies.
		/// </summary>
		private ISmartDetectionSetting GetOrCreateDefaultDetectionSetting(SmartDetectionParameterName parameterName, IReportVariableArguments arguments)
		{
			var retTime = GetRetentionTime(arguments);
			if (retTime == null)
			{
				return null;
			}

			var detSetting = GetDetectionSetting(parameterName, retTime.Value);
			if (detSetting == null)
			{
				detSetting = new SmartDetectionSetting {ParameterName = parameterName};
			}

			return detSetting;
		}

		private ReportValue CreateSmartDetectionParameterReportValue(SmartDetectionParameterName detParam, IReportVariableArguments arguments)
		{
			var detSetting = GetOrCreateDefaultDetectionSetting(detParam, arguments);
			if (detSetting == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.ERR_NO_PEAK);
			}

			return CreateReportValue(detSetting.ParameterValue);
		}

		/// <summary>
		/// Same start/end walk and early break as the classic version, over the smart settings list
		/// and its PeakGroupStart/PeakGroupEnd names.
		/// </summary>
		private ReportValue CreateSmartIsPartOfPeakGroupReportValue(IReportVariableArguments arguments)
		{
			var retTime = GetRetentionTime(arguments);
			if (retTime == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.ERR_NO_PEAK);
			}

			ISmartDetectionSetting detectionSetting = null;

			foreach (ISmartDetectionSetting detSetting in m_ProcessingMethod.SmartDetection.SmartDetectionSettings.OrderBy(ds => ds.RetentionTime.Value ?? 0))
			{
				if (CheckDetectionSetting(detSetting, retTime.Value))
				{
					if (detSetting.ParameterName == SmartDetectionParameterName.PeakGroupStart)
					{
						detectionSetting = detSetting;
					}

					if (detSetting.ParameterName == SmartDetectionParameterName.PeakGroupEnd)
					{
						detectionSetting = null;
					}
				}
				else
				{
					if (((detSetting.RetentionTime.Value != null ? (double) detSetting.RetentionTime.Value.GetValueOrDefault() : 0) > retTime.GetValueOrDefault()) && (retTime != null))
						break;
				}
			}

			if (detectionSetting != null)
			{
				return CreateReportValue(detectionSetting.ParameterValue);
			}

			return new ReportValue(DetectionParameterVariableResources.PartOfPeakGroup_False);
		}

		/// <summary>
		/// Serves smart settings that are read through SmartDetectionGeneralSettingsAccess rather
		/// than looked up at a retention time, so the arguments are not used here.
		/// </summary>
		private ReportValue CreateSmartDetectionParameterReportValue(string identifier, IReportVariableArguments arguments)
		{
			if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
			{
				return CreateCobraOnlyError(identifier);
			}

			var settingAccess = new SmartDetectionGeneralSettingsAccess(ProcessingMethod, this.ProcessingMethod.SmartDetection, InjectionType, Channel);

			switch (identifier)
			{
				// An explicit start or end time is reported only when the automatic baseline noise
				// range is off; while it is on, asking for one is an error.
				case "baselineNoiseStartTime":
					if (settingAccess.AutoBaselineNoiseRange)
					{
						return ReportUtilities.Error(DetectionParameterVariableResources.ERR_AUTO_BASELINE_NOISE_RANGE);
					}

					return CreateReportValue(settingAccess.BaselineNoiseRangeStartTime);

				case "baselineNoiseEndTime":
					if (settingAccess.AutoBaselineNoiseRange)
					{
						return ReportUtilities.Error(DetectionParameterVariableResources.ERR_AUTO_BASELINE_NOISE_RANGE);
					}

					return CreateReportValue(settingAccess.BaselineNoiseRangeEndTime);

				case "baselineNoiseAutoRange":
					if (settingAccess.AutoBaselineNoiseRange)
					{
						return new ReportValue(DetectionParameterVariableResources.BaselineNoiseAutoRange_Enabled);
					}

					return new ReportValue(DetectionParameterVariableResources.BaselineNoiseAutoRange_Disabled);

				case "considerVoidPeak":
					return CreateReportValue(settingAccess.ConsiderVoidPeak);

				case "smoothingWidth":
					return CreateReportValue(settingAccess.SmoothingWidth);
			}

			// Reached only for identifiers outside this switch; GetValue routes just the five
			// names handled above.
			return null;
		}

		/// <summary>
		/// Returned for classic-only variables when the method is in any non-Classic mode.
		/// </summary>
		private static ReportValue CreateClassicOnlyError(string identifier)
		{
			return new ReportValue(new FormulaEvaluationException(string.Format(DetectionParameterVariableResources.ERR_UNKNOWN_SMARTDETECTIONPARAM_VAR, identifier)));
		}

		/// <summary>
		/// Overload for parameters that exist in both modes: each mode looks up its own parameter
		/// name.
		/// </summary>
		private ReportValue CreateDetectionParameterReportValue(string identifier, DetectionParameterName classicParameter, SmartDetectionParameterName smartParameter, IReportVariableArguments arguments)
		{
			if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
			{
				return CreateClassicDetectionParameterReportValue(classicParameter, arguments);
			}

			return CreateSmartDetectionParameterReportValue(smartParameter, arguments);
		}

		/// <summary>
		/// Overload for classic-only parameters.
		/// </summary>
		private ReportValue CreateDetectionParameterReportValue(string identifier, DetectionParameterName classicParameter, IReportVariableArguments arguments)
		{
			if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
			{
				return CreateClassicDetectionParameterReportValue(classicParameter, arguments);
			}

			return CreateClassicOnlyError(identifier);
		}

		/// <summary>
		/// Overload for smart-only parameters.
		/// </summary>
		private ReportValue CreateDetectionParameterReportValue(string identifier, SmartDetectionParameterName smartParameter, IReportVariableArguments arguments)
		{
			if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
			{
				return CreateCobraOnlyError(identifier);
			}

			return CreateSmartDetectionParameterReportValue(smartParameter, arguments);
		}
		#endregion

		#region IReportObject Members
		public override IReportObjectDescription Description
		{
			get { return DetectionParameterReportCategory.NeutralInstance; }
		}

		/// <summary>
		/// Passes whether the processing method is missing, together with the no-processing-method
		/// message, to the base helper.
		/// </summary>
		public override ReportValue GetDefaultValue()
		{
			return GetNoObjectOrNoDefaultValueError(this.m_ProcessingMethod == null, DetectionParameterVariableResources.ERR_NO_PROCESSINGMETHOD);
		}

		/// <summary>
		/// Checks run in this order: a missing processing method first, then the argument type,
		/// then the identifier. A missing processing method therefore takes precedence even for an
		/// unknown variable.
		/// </summary>
		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			if (this.m_ProcessingMethod == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.ERR_NO_PROCESSINGMETHOD);
			}

			// A single non-numeric argument is rejected before dispatch, so GetRetentionTime only
			// ever reads NumericValue from a numeric argument.
			if (arguments.Count == 1 && !arguments[0].IsNumeric)
			{
				return new ReportValue(new FormulaEvaluationException(DetectionParameterVariableResources.ERR_WRONG_PARAMETERTYPE));
			}

			// The identifier is mapped case-insensitively to its canonical id, so "MINAREA"
			// reaches the "minArea" case. An identifier that maps to none of the cases falls
			// through to UnknownVariableError.
			switch (((DetectionParameterReportCategory)DetectionParameterReportCategory.NeutralInstance).GetIdCaseInsensitively(identifier))
			{
				case "minArea":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MinimumArea, SmartDetectionParameterName.MinimumArea, arguments);

				case "minHeight":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MinimumHeight, SmartDetectionParameterName.MinimumHeight, arguments);

				case "maxAreaRj":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MaximumAreaReject, arguments);

				case "maxHeightRj":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MaximumHeightReject, arguments);

				case "minWidth":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MinimumWidth, SmartDetectionParameterName.MinimumWidth, arguments);

				case "maxWidth":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MaximumWidth, SmartDetectionParameterName.MaximumWidth, arguments);

				case "riderMin":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.RiderThreshold, arguments);

				case "riderRatio":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.MaximumRiderRatio, SmartDetectionParameterName.MaximumRiderRatio, arguments);

				case "riderSkim":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.RiderSkimming, SmartDetectionParameterName.RiderSkimming, arguments);

				case "shoulderThrshld":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.PeakShoulderThreshold, arguments);

				case "frontRiderToMain":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.FrontRidersToMainPeak, arguments);

				case "negDetect":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.DetectNegativePeaks, SmartDetectionParameterName.DetectNegativePeaks, arguments);

				case "lockBl":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.LockBaseline, arguments);

				case "valval":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.ValleyToValley, arguments);

				case "noInteg":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.InhibitIntegration, SmartDetectionParameterName.InhibitIntegration, arguments);

				case "noise":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.Sensitivity, arguments);

				case "filter":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.PeakSlice, arguments);

				case "frontFac":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.FrontingSensitivityFactor, SmartDetectionParameterName.FrontingSensitivityFactor, arguments);

				case "tailFac":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.TailingSensitivityFactor, SmartDetectionParameterName.TailingSensitivityFactor, arguments);

				case "voidVolumeTreatment":
					return CreateDetectionParameterReportValue(identifier, DetectionParameterName.VoidVolumeTreatment, arguments);

				// isInGroup has its own start/end walk in each mode instead of a single parameter
				// lookup.
				case "isInGroup":
					if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
					{
						return CreateClassicIsPartOfPeakGroupReportValue(arguments);
					}
					else
					{
						return CreateSmartIsPartOfPeakGroupReportValue(arguments);
					}

				case "baselineType":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.BaselineType, arguments);

				case "minBaselineBoxWidth":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumBaselineBoxWidth, arguments);

				case "minSignalNoiseRatio":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumSignalNoiseRatio, arguments);

				case "minRelativeHeight":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumRelativeHeight, arguments);

				case "minRelativeArea":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumRelativeArea, arguments);

				case "detShoulderPeaks":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.DetectShoulderPeaks, arguments);

				case "minRiderRatio":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumRiderRatio, arguments);

				// The same Classic check also appears inside
				// CreateSmartDetectionParameterReportValue, so both paths give the same error.
				case "baselineNoiseStartTime":
					if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
					{
						return CreateCobraOnlyError(identifier);
					}
					else
					{
						return CreateSmartDetectionParameterReportValue("baselineNoiseStartTime", arguments);
					}

				case "baselineNoiseEndTime":
					if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
					{
						return CreateCobraOnlyError(identifier);
					}
					else
					{
						return CreateSmartDetectionParameterReportValue("baselineNoiseEndTime", arguments);
					}

				// Classic mode is handled inside the called method, which returns the same error.
				case "baselineNoiseAutoRange":
					return CreateSmartDetectionParameterReportValue("baselineNoiseAutoRange", arguments);

				case "considerVoidPeak":
					return CreateSmartDetectionParameterReportValue("considerVoidPeak", arguments);

				case "smoothingWidth":
					return CreateSmartDetectionParameterReportValue("smoothingWidth", arguments);

				case "snapBaseline":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.SnapBaseline, arguments);

				case "riderDetection":
					return CreateDetectionParameterReportValue(identifier, SmartDetectionParameterName.RiderDetection, arguments);
			}

			// Reports the category name together with the identifier exactly as the caller passed
			// it.
			return UnknownVariableError(DetectionParameterVariableResources.NAME_DETECTIONPARAMETERS_CATEGORY, identifier);
		}
		#endregion
	}
}
