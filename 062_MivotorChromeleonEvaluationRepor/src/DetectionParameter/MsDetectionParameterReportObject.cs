/*
 * Turns the MS peak detection settings of a processing method, or of one component's mass trace,
 * into report formula values. GetValue rejects a null processing method, lets ParseArguments set
 * the retention time that timed entries are judged against, and then maps the identifier to one
 * creator method. Nearly every creator runs through CheckAndExecute, which resolves the detection
 * settings afresh and, when they exist, branches on their algorithm. An algorithm that lacks the
 * parameter gets the unknown-parameter error. Timed Classic and Cobra entries count only at or
 * before that retention time and for the matching channel and injection type, and because the
 * retention time is per-call state, ParseArguments must run before any lookup.
 */
using System;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
	/// <summary>
	/// Report object for the detection parameter report object.
	/// </summary>
	public class MsDetectionParameterReportObject : ReportObjectBase
	{
		#region Private Members

		/// <summary>
		/// Source of the method-level detection settings, of the component list searched by name
		/// and of the Cobra general settings; GetValue returns an error when it is null.
		/// </summary>
		private readonly IProcessingMethod m_ProcessingMethod;
		/// <summary>
		/// Peak whose apex X value becomes the retention time cut-off when the component name is
		/// "Selected".
		/// </summary>
		private readonly IPeak m_Peak;
		/// <summary>
		/// Channel name that each timed entry must equal, unless the entry is set to
		/// "All_Channels".
		/// </summary>
		private readonly string m_Channel;
		/// <summary>
		/// Injection type matched against each timed entry's sample type; it is also handed to the
		/// Cobra general settings access.
		/// </summary>
		private readonly SampleType m_InjectionType;
		private readonly IChromatogram m_Chromatogram;
		/// <summary>
		/// Component used when the component name is empty or "Selected"; with an empty name and no
		/// component, the method-level settings apply.
		/// </summary>
		private readonly IComponent m_Component;
		/// <summary>
		/// Trace number that picks the mass trace settings of a component whose trace list is not
		/// empty.
		/// </summary>
		private readonly int m_TraceNumber;
		/// <summary>
		/// Component name, resolved case-insensitively against the method's components; "Selected"
		/// and empty have special meanings in GetComponentByName and ParseArguments.
		/// </summary>
		private readonly string m_ComponentName;

		/// <summary>
		/// Retention time cut-off for timed entries, set on each GetValue call by ParseArguments.
		/// Entries timed after it are ignored, so with the default of 0 only entries at or before
		/// time 0 count.
		/// </summary>
		private double m_RetentionTimeParam;
		#endregion Private Members

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="processingMethod">Processing method the values will be taken from.</param>
		/// <param name="chromatogram">Chromatogram</param>
		/// <param name="peak">Peak the values will be taken from.</param>
		/// <param name="component">Component</param>
		/// <param name="componentName">Component name</param>
		/// <param name="traceNumber">Trace number</param>
		/// <param name="channel">Channel</param>
		/// <param name="injectionType">Injection type</param>
		public MsDetectionParameterReportObject(IProcessingMethod processingMethod, IChromatogram chromatogram, IPeak peak, IComponent component, string componentName, int traceNumber, string channel, SampleType injectionType)
		{
			m_ProcessingMethod = processingMethod;
			m_Channel = channel;
			m_InjectionType = injectionType;
			m_Peak = peak;
			m_Chromatogram = chromatogram;
			m_Component = component;
			m_TraceNumber = traceNumber;
			m_ComponentName = componentName;
			// Gives the cut-off a defined value before the first GetValue call.
			ResetParameters();
		}

		#endregion Constructor

		#region Properties

		private IProcessingMethod ProcessingMethod => m_ProcessingMethod;

		private IChromatogram Chromatogram => m_Chromatogram;

		private IComponent Component => m_Component;

		private IPeak Peak => m_Peak;

		private string Channel => m_Channel;

		private SampleType InjectionType => m_InjectionType;

		private string ComponentName => m_ComponentName;

		private int TraceNumber => m_TraceNumber;

		#endregion Properties

		#region Private Methods

		/// <summary>
		/// Checks if the channel and the injection type of the detection settings are the same as 
		/// the channel and injection type of the component.
		/// </summary>
		/// <param name="detSetting">The detection settings to check.</param>
		/// <param name="channel">The channel.</param>
		/// <param name="injectionType">Type of the injection.</param>
		/// <returns>True if the channel is the same, the injection type is the same or has the 'All' value, otherwise false.</returns>
		private bool CheckChannelAndInjectionType(IDetectionSettingBase detSetting, string channel, SampleType injectionType)
		{
			// Plain string equality, so channel names must match exactly, including case;
			// "All_Channels" matches any channel.
			if (detSetting.Channel.Value == channel || detSetting.Channel.Value == "All_Channels")
			{
				// A sample type of -1 accepts every injection type; otherwise the numeric values
				// of both types must be equal.
				if (detSetting.SampleType.Value == -1 || (int)detSetting.SampleType.Value.Value == (int)injectionType)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the retention time, the channel and the injection type of the detection settings are the same as 
		/// the retention time, the channel and injection type of the component.
		/// </summary>
		/// <param name="detSetting">The detection settings to check.</param>
		/// <returns>True if the retention time is equal or earlier, the channel and injection type is equal. Otherwise false.</returns>
		private bool CheckDetectionSetting(IDetectionSettingBase detSetting)
		{
			// Null entries never match.
			if (detSetting != null)
			{
				// The retention time is nullable, and a lifted comparison with null is false, so
				// an entry without a time never matches. With a cut-off of 3.5, an entry at 2.0
				// passes on to the channel check, while one at 5.0 does not.
				if (detSetting.RetentionTime.Value <= m_RetentionTimeParam)
				{
					return CheckChannelAndInjectionType(detSetting, Channel, InjectionType);
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the report value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The report value.</returns>
		private ReportValue CreateReportValue(INumericValue value)
		{
			ReportValue rv;
			// A value that is not set is reported as an empty string, not as an error.
			if (value.Value == null)
				rv = new ReportValue(string.Empty);
			else
			{
				ITypeNumeric tnum = value.ChromeleonType as ITypeNumeric;
				if (tnum != null)
				{
					// When the number is one of the type's discrete values, it is reported through
					// the value's string form; any other number, or a value whose type is not
					// numeric, is reported as the raw number.
					if (tnum.DiscreteValues.Find(value.Value.Value) != null)
						rv = new ReportValue(value.ToString());
					else
						rv = new ReportValue(value.Value.Value);
				}
				else
					rv = new ReportValue(value.Value.Value);
			}

			return rv;
		}

		private ReportValue CreateUnknownDetectionParameter(string identifier)
		{
			// This also goes through CheckAndExecute, so if the settings cannot be resolved, the
			// settings-not-found error is returned instead. The message gets the identifier as
			// given and the algorithm's display name, or an empty string for an algorithm with no
			// name mapped below.
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				string algorithm;
				switch (settings.Algorithm)
				{
					case DetectionAlgorithmMode.Classic:
						algorithm = DetectionParameterVariableResources.Chromeleon6_AlgorithmName;
						break;
					case DetectionAlgorithmMode.Genesis:
						algorithm = DetectionParameterVariableResources.Genesis_AlgorithmName;
						break;
					case DetectionAlgorithmMode.ICIS:
						algorithm = DetectionParameterVariableResources.ICIS_AlgorithmName;
						break;
					case DetectionAlgorithmMode.Smart:
						algorithm = DetectionParameterVariableResources.Cobra_AlgorithmName;
						break;
					default:
						algorithm = string.Empty;
						break;
				}

				return new ReportValue(new FormulaEvaluationException(string.Format(DetectionParameterVariableResources.ERROR_UNKNOWNDETECTIONPARAM_VAR, identifier, algorithm)));
			});
		}

		private void ResetParameters()
		{
			m_RetentionTimeParam = 0;
		}

		/// <summary>
		/// Parses the arguments.
		/// </summary>
		/// <param name="arguments">The arguments to parse.</param>
		/// <returns>True if successful, otherwise false.</returns>
		private bool ParseArguments(IReportVariableArguments arguments)
		{
			bool err = false;

			// Cleared first so that a cut-off from an earlier GetValue call cannot carry over when
			// this call supplies none.
			ResetParameters();
			// For the selected component, the peak apex time is the default cut-off; without a
			// peak it stays 0.
			if (string.Equals(ComponentName, "Selected", StringComparison.InvariantCultureIgnoreCase))
			{
				if (Peak != null)
				{
					m_RetentionTimeParam = Peak.ApexPoint.X;
				}
			}

			// Only a single argument is read, and it overrides the apex time, so an argument of
			// 4.2 gives 4.2 even for a selected peak. With no arguments, or with two or more,
			// nothing changes and no error is raised.
			if (arguments.Count == 1)
			{
				if (arguments[0].IsNumeric)
				{
					m_RetentionTimeParam = arguments[0].NumericValue;
				}
				else
				{
					// A non-numeric single argument makes GetValue return the wrong-parameter-type
					// error.
					err = true;
				}
			}

			return !err;
		}

		private IComponent GetComponentByName(string name)
		{
			// Empty and "Selected" both mean the component passed to the constructor, which may
			// itself be null.
			if (string.IsNullOrEmpty(name) || string.Equals(name, "Selected", StringComparison.InvariantCultureIgnoreCase))
			{
				return Component;
			}
			else
			{
				if (ProcessingMethod != null)
				{
					// The first component whose name matches case-insensitively wins; no match
					// gives null, which later becomes the settings-not-found error.
					foreach (IComponent comp in ProcessingMethod.Components)
					{
						if (string.Equals(comp.Name, name, StringComparison.InvariantCultureIgnoreCase))
						{
							return comp;
						}
					}
				}
			}
			return null;
		}

		private IMsDetection GetMsDetectionSettings()
		{
			IMsDetection settings = null;

			// The method-level settings are used here only when there is neither a name nor a
			// component. An empty name with a component set takes the else branch and reads that
			// component.
			if (string.IsNullOrEmpty(ComponentName) && Component == null)
			{
				// Get data from the processing method
				if (ProcessingMethod != null)
				{
					// A null processing method leaves settings null, which CheckAndExecute reports
					// as not found.
					settings = ProcessingMethod.MsDetection;
				}
			}
			else
			{
				IComponent comp = GetComponentByName(ComponentName);

				// A null component, or one without mass trace extraction settings, leaves settings
				// null.
				if (comp != null && comp.MassTraceExtractionSettings != null)
				{
					IMassTraceSettingsList massTraceSettingsList = comp.MassTraceExtractionSettings.MassTraceSettingsList;
					// When trace entries exist, only the entry for TraceNumber counts, and there
					// is no fallback when none matches; only an empty trace list falls back to the
					// method-level settings.
					if (massTraceSettingsList.Any())
					{
						// A null result from this lookup leaves settings null.
						IMassTraceSettings massTraceSettings = MsHelper.TryGetMassTraceSettingsByTraceNumber(comp.MassTraceExtractionSettings, TraceNumber);
						if (massTraceSettings != null)
						{
							settings = massTraceSettings.Detection;
						}
					}
					else if (ProcessingMethod != null)
					{
						settings = ProcessingMethod.MsDetection;
					}
				}
			}
			return settings;
		}

		/// <summary>
		/// Creates a report value for the specified classic and Cobra detection parameter.
		/// You should use this method for the parameters that can be used by the both algorithms.
		/// </summary>
		/// <param name="identifier">The identifier to check and execute.</param>
		/// <param name="classicName">The name of the chromeleon classic detection parameter.</param>
		/// <param name="cobraName">The name of the Cobra detection parameter.</param>
		/// <returns>A report value.</returns>
		private ReportValue CreateClassicCobraDetectionParameterReportValue(string identifier, DetectionParameterName classicName, SmartDetectionParameterName cobraName)
		{
			// Both algorithms keep timed parameter tables, so the value comes from the table of
			// whichever algorithm is set; Genesis and ICIS get the unknown-parameter error.
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Classic)
				{
					return CreateClassicDetectionParameterReportValue(identifier, classicName, settings);
				}
				else if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateCobraDetectionParameterReportValue(identifier, cobraName, settings);
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Wraps the lookup in CheckAndExecute without checking the algorithm, so the classic table
		/// is searched whatever algorithm is set.
		/// </summary>
		private ReportValue CreateClassicDetectionParameterReportValue(string identifier, DetectionParameterName classicName)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				return CreateClassicDetectionParameterReportValue(identifier, classicName, settings);
			});
		}

		private ReportValue CreateClassicDetectionParameterReportValue(string identifier, DetectionParameterName classicName, IMsDetection settings)
		{
			// OrderByDescending is a stable sort, so reversing first puts later-stored entries
			// ahead of earlier ones with the same time. For entry A at 0.0 and entries B then C at
			// 1.0, a cut-off of 1.5 visits C, B, A, so C is reported if its name matches. A null
			// time sorts as 0 but is rejected by the check.
			foreach (var ds in settings.ChromeleonClassic.Reverse().OrderByDescending(s => s.RetentionTime.Value ?? 0))
			{
				// The latest entry that has this parameter name and passes the time, channel and
				// injection checks wins. Of entries at the same time the last stored wins, as in
				// detection.
				if (ds.ParameterName == classicName && CheckDetectionSetting(ds))
				{
					return CreateReportValue(ds.ParameterValue);
				}
			}
			// Reached when no entry qualifies, for example when every entry with this name lies
			// after the cut-off, so the message reads as if the parameter were unknown.
			return CreateUnknownDetectionParameter(identifier);
		}

		/// <summary>
		/// Like the classic wrapper, this reads the Cobra table without checking the algorithm.
		/// </summary>
		private ReportValue CreateCobraDetectionParameterReportValue(string identifier, SmartDetectionParameterName cobraName)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				return CreateCobraDetectionParameterReportValue(identifier, cobraName, settings);
			});
		}

		private ReportValue CreateCobraDetectionParameterReportValue(string identifier, SmartDetectionParameterName cobraName, IMsDetection settings)
		{
			// The latest qualifying Cobra entry wins, which follows the same rule as the classic
			// lookup.
			foreach (var ds in settings.Cobra.SmartDetectionSettings.Reverse().OrderByDescending(s => s.RetentionTime.Value ?? 0))
			{
				if (ds.ParameterName == cobraName && CheckDetectionSetting(ds))
				{
					return CreateReportValue(ds.ParameterValue);
				}
			}
			return CreateUnknownDetectionParameter(identifier);
		}

		/// <summary>
		/// Reports whether the cut-off lies inside a peak group opened by a start entry and not yet
		/// closed by an end entry. It resolves the settings itself, in addition to the lookup
		/// already made by its caller.
		/// </summary>
		private ReportValue CreateClassicIsPartOfPeakGroupReportValue()
		{
			IDetectionSetting result = null;

			IMsDetection settings = GetMsDetectionSettings();
			if (settings != null)
			{
				// Walks entries in ascending time. With a start at 1.0, an end at 3.0 and a
				// cut-off of 2.0, the start sets the result and the end fails the time check;
				// because 3.0 exceeds 2.0 the loop stops, and the start's value is reported. With
				// a cut-off of 4.0, the end clears the result and the false text is reported.
				foreach (IDetectionSetting d in settings.ChromeleonClassic.OrderBy(ds => ds.RetentionTime.Value ?? 0))
				{
					if (CheckDetectionSetting(d))
					{
						if (d.ParameterName == DetectionParameterName.PeakGroupStart)
						{
							result = d;
						}
						if (d.ParameterName == DetectionParameterName.PeakGroupEnd)
						{
							result = null;
						}
					}
					else if ((d.RetentionTime.Value ?? 0) > m_RetentionTimeParam)
					{
						break;
					}
				}
			}

			if (result != null)
			{
				// The open start entry's own parameter value is reported, not a fixed "true" text.
				return CreateReportValue(result.ParameterValue);
			}

			return new ReportValue(DetectionParameterVariableResources.PartOfPeakGroup_False);
		}

		/// <summary>
		/// Same walk as the classic version, over the Cobra table with the Cobra start and end
		/// names.
		/// </summary>
		private ReportValue CreateSmartIsPartOfPeakGroupReportValue()
		{
			ISmartDetectionSetting result = null;

			IMsDetection settings = GetMsDetectionSettings();
			if (settings != null)
			{
				foreach (ISmartDetectionSetting d in settings.Cobra.SmartDetectionSettings.OrderBy(ds => ds.RetentionTime.Value ?? 0))
				{
					if (CheckDetectionSetting(d))
					{
						if (d.ParameterName == SmartDetectionParameterName.PeakGroupStart)
						{
							result = d;
						}
						if (d.ParameterName == SmartDetectionParameterName.PeakGroupEnd)
						{
							result = null;
						}
					}
					else if ((d.RetentionTime.Value ?? 0) > m_RetentionTimeParam)
					{
						break;
					}
				}
			}

			if (result != null)
			{
				return CreateReportValue(result.ParameterValue);
			}

			return new ReportValue(DetectionParameterVariableResources.PartOfPeakGroup_False);
		}

		/// <summary>
		/// Genesis and ICIS parameters are single values, not timed tables, so the cut-off, channel
		/// and injection type play no part; any other algorithm gets the unknown-parameter error.
		/// </summary>
		private ReportValue CreateValleyDepthReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.ValleyDepth.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Available for both Genesis and ICIS, each read from its own settings.
		/// </summary>
		private ReportValue CreateTailingFactorReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.TailingFactor.ToNumericReportValue();
				}
				else if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.TailingFactor.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateSnThresholdReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.SignalToNoiseThreshold.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Reports enabled or disabled text for ICIS only; the Genesis noise setting is read by
		/// CreateCalculateNoiseAsReportValue instead.
		/// </summary>
		private ReportValue CreateRmsReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					if (settings.Icis.CalculateNoiseAsRms)
						return new ReportValue(DetectionParameterVariableResources.RMS_Enabled);

					return new ReportValue(DetectionParameterVariableResources.RMS_Disabled);
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateRisePercentageReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.RisePercent.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreatePeakSnCutoffReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.PeakSignalToNoiseRatioCutoff.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreatePeakNoiseFactorReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.PeakNoiseFactor.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreatePeakHeightReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.PeakHeight.ToNumericReportValue();
				}
				else if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.PeakHeight.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}


		/// <summary>
		/// Reported as the localized text of the noise method rather than as a number.
		/// </summary>
		private ReportValue CreateNoiseMethodReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return new ReportValue(settings.Icis.NoiseMethod.ToLocalizedString());
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateMultipletResolutionReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.MultipletResolution.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateMinimumScansInBaselineReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.MinScansInBaseline.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateMinimumPeakWidthReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.MinimumPeakWidth.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateExpectedWidthReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.ExpectedPeakWidth.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateEnableValleyDetectionReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					if (settings.Genesis.ValleyDetection)
						return new ReportValue(DetectionParameterVariableResources.EnableValleyDetection_Enabled);

					return new ReportValue(DetectionParameterVariableResources.EnableValleyDetection_Disabled);
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Available for both Genesis and ICIS, giving the same enabled or disabled text from
		/// either.
		/// </summary>
		private ReportValue CreateContrainPeakWidthReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					if (settings.Genesis.ConstrainPeak)
						return new ReportValue(DetectionParameterVariableResources.ConstrainPeakWidth_Enabled);

					return new ReportValue(DetectionParameterVariableResources.ConstrainPeakWidth_Disabled);
				}
				else if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					if (settings.Icis.ConstrainPeakWidth)
						return new ReportValue(DetectionParameterVariableResources.ConstrainPeakWidth_Enabled);

					return new ReportValue(DetectionParameterVariableResources.ConstrainPeakWidth_Disabled);
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Reports the RMS or peak-to-peak display text for Genesis only; for ICIS the rms
		/// identifier applies.
		/// </summary>
		private ReportValue CreateCalculateNoiseAsReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					if (settings.Genesis.CalculateNoiseAsRms)
						return new ReportValue(DetectionParameterVariableResources.RMS_DisplayText);

					return new ReportValue(DetectionParameterVariableResources.PeakToPeak_DisplayText);
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateBaselineWindowReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.BaselineWindow.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateBaselineNoiseToleranceReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.BaselineNoiseTolerance.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateBaselineNoiseRejectionFactorReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Genesis)
				{
					return settings.Genesis.BaselineNoiseRejectionFactor.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateAreaTailExtensionReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.AreaTailExtension.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateAreaScanWindowReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.AreaScanWindow.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateAreaNoiseFactorReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.ICIS)
				{
					return settings.Icis.AreaNoiseFactor.ToNumericReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Cobra general values are read by key through CreateSmartDetectionParameterReportValue;
		/// the key strings passed in these wrappers must match its switch cases exactly.
		/// </summary>
		private ReportValue CreateCobraSmoothingWidthReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateSmartDetectionParameterReportValue(settings, "CobraSmoothingWidth");
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateConsiderVoidPeakReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateSmartDetectionParameterReportValue(settings, "ConsiderVoidPeak");
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateBaselineNoiseAutoRangeReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateSmartDetectionParameterReportValue(settings, "AutoRange");
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateBaselineNoiseEndTimeReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateSmartDetectionParameterReportValue(settings, "EndTime");
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		private ReportValue CreateBaselineNoiseStartTimeReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateSmartDetectionParameterReportValue(settings, "StartTime");
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Only Classic and Smart keep peak group entries; the group walks resolve the settings
		/// again themselves.
		/// </summary>
		private ReportValue CreatePartOfPeakGroupReportValue(string identifier)
		{
			return CheckAndExecute(delegate(IMsDetection settings)
			{
				if (settings.Algorithm == DetectionAlgorithmMode.Classic)
				{
					return CreateClassicIsPartOfPeakGroupReportValue();
				}
				else if (settings.Algorithm == DetectionAlgorithmMode.Smart)
				{
					return CreateSmartIsPartOfPeakGroupReportValue();
				}
				else
				{
					return CreateUnknownDetectionParameter(identifier);
				}
			});
		}

		/// <summary>
		/// Checks the algorithm again, so it gives the unknown-parameter error when called for
		/// another algorithm. The general settings access is built from the method, the Cobra
		/// settings, the injection type and the channel.
		/// </summary>
		private ReportValue CreateSmartDetectionParameterReportValue(IMsDetection settings, string propertyName)
		{
			if (settings.Algorithm == DetectionAlgorithmMode.Smart)
			{
				var cobraDetection = new SmartDetectionGeneralSettingsAccess(this.ProcessingMethod, settings.Cobra, InjectionType, Channel);

				switch (propertyName)
				{
					case "StartTime":
						// Start and end times give an error instead of a time while the automatic
						// baseline noise range is on.
						if (cobraDetection.AutoBaselineNoiseRange)
						{
							return ReportUtilities.Error(DetectionParameterVariableResources.ERR_AUTO_BASELINE_NOISE_RANGE);
						}
						return CreateReportValue(cobraDetection.BaselineNoiseRangeStartTime);

					case "EndTime":
						if (cobraDetection.AutoBaselineNoiseRange)
						{
							return ReportUtilities.Error(DetectionParameterVariableResources.ERR_AUTO_BASELINE_NOISE_RANGE);
						}
						return CreateReportValue(cobraDetection.BaselineNoiseRangeEndTime);

					// The auto-range flag itself is always reported as enabled or disabled text,
					// never as an error.
					case "AutoRange":
						if (cobraDetection.AutoBaselineNoiseRange)
							return new ReportValue(DetectionParameterVariableResources.BaselineNoiseAutoRange_Enabled);

						return new ReportValue(DetectionParameterVariableResources.BaselineNoiseAutoRange_Disabled);

					case "ConsiderVoidPeak":
						return CreateReportValue(cobraDetection.ConsiderVoidPeak);

					case "CobraSmoothingWidth":
						return CreateReportValue(cobraDetection.SmoothingWidth);

					default:
						// An unmatched key is passed on as the identifier, so the message shows
						// the key rather than the user's spelling.
						return CreateUnknownDetectionParameter(propertyName);
				}
			}
			else
			{
				return CreateUnknownDetectionParameter(propertyName);
			}
		}

		/// <summary>
		/// Resolves the settings on every call, so each report value reflects the current component
		/// and trace. When the settings are missing, the settings-not-found error is returned and
		/// the delegate is not run.
		/// </summary>
		private ReportValue CheckAndExecute(Func<IMsDetection, ReportValue> predicate)
		{
			var settings = GetMsDetectionSettings();
			if (settings == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.Err_MsDetSettingsNotFound);
			}
			return predicate(settings);
		}

		/// <summary>
		/// Creates the algorithm report value.
		/// </summary>
		/// <returns>The algorithm report value.</returns>
		private ReportValue CreateAlgorithmReportValue()
		{
			// Shows the algorithm's localized name for any algorithm, including ones that the
			// other creators do not support.
			return CheckAndExecute(delegate(IMsDetection detection)
			{
				return new ReportValue(detection.Algorithm.ToLocalizedString());
			});
		}

		#endregion Private Methods

		#region Overrides

		/// <summary>
		/// Gets the report category object from the Chromeleon report.
		/// </summary>
		/// <returns>The report category object from the Chromeleon report.</returns>
		public override IReportObjectDescription Description
		{
			get
			{
				// Category description built for this object's processing method.
				return DetectionParameterReportCategory.GetInstance(ProcessingMethod);
			}
		}

		/// <summary>
		/// Gets the default value.
		/// </summary>
		/// <returns>The default value.</returns>
		public override ReportValue GetDefaultValue()
		{
			// Reports the no-processing-method error when the method is null.
			return GetNoObjectOrNoDefaultValueError(ProcessingMethod == null, DetectionParameterVariableResources.ERR_NO_PROCESSINGMETHOD);
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The value.</returns>
		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			// Checked before the arguments, so a null method is reported even when an argument is
			// also wrong.
			if (ProcessingMethod == null)
			{
				return ReportUtilities.Error(DetectionParameterVariableResources.ERR_NO_PROCESSINGMETHOD);
			}

			// Parsing sets the retention time cut-off used by all timed lookups below, so it must
			// come before the switch.
			if (!ParseArguments(arguments))
			{
				return new ReportValue(new FormulaEvaluationException(DetectionParameterVariableResources.ERR_WRONG_PARAMETERTYPE));
			}

			// The identifier is mapped case-insensitively to its canonical id through the neutral
			// category instance, while the original identifier text is still passed on for error
			// messages.
			switch (((DetectionParameterReportCategory)DetectionParameterReportCategory.NeutralInstance).GetIdCaseInsensitively(identifier))
			{
				case "algorithm":
					return CreateAlgorithmReportValue();
				case "minArea":
					// Present in both the Classic and Cobra tables, so the value follows the
					// algorithm that is set.
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.MinimumArea, SmartDetectionParameterName.MinimumArea);
				case "minHeight":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.MinimumHeight, SmartDetectionParameterName.MinimumHeight);
				case "maxAreaRj":
					// Classic-only timed parameter, read without an algorithm check.
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.MaximumAreaReject);
				case "maxHeightRj":
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.MaximumHeightReject);
				case "minWidth":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.MinimumWidth, SmartDetectionParameterName.MinimumWidth);
				case "maxWidth":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.MaximumWidth, SmartDetectionParameterName.MaximumWidth);
				case "riderMin":
					// Classic value: rider minimum, cobra doesn't have a suitable parameter
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.RiderThreshold);
				case "riderRatio":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.MaximumRiderRatio, SmartDetectionParameterName.MaximumRiderRatio);
				case "riderSkim":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.RiderSkimming, SmartDetectionParameterName.RiderSkimming);
				case "shoulderThrshld":
					// Classic value: shoulder threshold, cobra doesn't have a suitable parameter
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.PeakShoulderThreshold);
				case "frontRiderToMain":
					// Classic value: front rider threshold, cobra doesn't have a suitable parameter
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.FrontRidersToMainPeak);
				case "negDetect":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.DetectNegativePeaks, SmartDetectionParameterName.DetectNegativePeaks);
				case "lockBl":
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.LockBaseline);
				case "valval":
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.ValleyToValley);
				case "noInteg":
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.InhibitIntegration, SmartDetectionParameterName.InhibitIntegration);
				case "noise":
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.Sensitivity);
				case "filter":
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.PeakSlice);
				case "frontFac":
					// Classic value: front factor, Cobra value front tailing factor
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.FrontingSensitivityFactor, SmartDetectionParameterName.FrontingSensitivityFactor);
				case "tailFac":
					// Classic value: tailing factor, Cobra value: back tailing factor
					return CreateClassicCobraDetectionParameterReportValue(identifier, DetectionParameterName.TailingSensitivityFactor, SmartDetectionParameterName.TailingSensitivityFactor);
				case "voidVolumeTreatment":
					return CreateClassicDetectionParameterReportValue(identifier, DetectionParameterName.VoidVolumeTreatment);
				case "isInGroup":
					// Reports the open peak group's start value or the false text.
					return CreatePartOfPeakGroupReportValue(identifier);
				case "baselineType":
					// Cobra-only timed parameters, read from the Cobra table whatever algorithm is
					// set.
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.BaselineType);
				case "minBaselineBoxWidth":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumBaselineBoxWidth);
				case "minSignalNoiseRatio":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumSignalNoiseRatio);
				case "minRelativeHeight":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumRelativeHeight);
				case "minRelativeArea":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumRelativeArea);
				case "detShoulderPeaks":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.DetectShoulderPeaks);
				case "minRiderRatio":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.MinimumRiderRatio);
				// Cobra general values, not timed, reported only when the algorithm is Smart.
				case "baselineNoiseStartTime":
					return CreateBaselineNoiseStartTimeReportValue(identifier);
				case "baselineNoiseEndTime":
					return CreateBaselineNoiseEndTimeReportValue(identifier);
				case "baselineNoiseAutoRange":
					return CreateBaselineNoiseAutoRangeReportValue(identifier);
				case "considerVoidPeak":
					return CreateConsiderVoidPeakReportValue(identifier);
				case "smoothingWidth":
					return CreateCobraSmoothingWidthReportValue(identifier);
				case "snapBaseline":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.SnapBaseline);
				case "riderDetection":
					return CreateCobraDetectionParameterReportValue(identifier, SmartDetectionParameterName.RiderDetection);
				// From here on, the values are untimed Genesis or ICIS values; each creator
				// decides which of the two supports the parameter.
				case "areaNoiseFac":
					return CreateAreaNoiseFactorReportValue(identifier);
				case "areaScanWin":
					return CreateAreaScanWindowReportValue(identifier);
				case "areaTailExt":
					return CreateAreaTailExtensionReportValue(identifier);
				case "bslineNoiseRjFac":
					return CreateBaselineNoiseRejectionFactorReportValue(identifier);
				case "bslineNoiseTolerance":
					return CreateBaselineNoiseToleranceReportValue(identifier);
				case "bslineWin":
					return CreateBaselineWindowReportValue(identifier);
				case "calcNoiseAs":
					return CreateCalculateNoiseAsReportValue(identifier);
				case "cstrPeakWidth":
					return CreateContrainPeakWidthReportValue(identifier);
				case "enableValDet":
					return CreateEnableValleyDetectionReportValue(identifier);
				case "expWidth":
					return CreateExpectedWidthReportValue(identifier);
				case "minPeakWidth":
					return CreateMinimumPeakWidthReportValue(identifier);
				case "minBslineScans":
					return CreateMinimumScansInBaselineReportValue(identifier);
				case "multipletRes":
					return CreateMultipletResolutionReportValue(identifier);
				case "noiseMeth":
					return CreateNoiseMethodReportValue(identifier);
				case "peakHeight":
					return CreatePeakHeightReportValue(identifier);
				case "peakNoiseFac":
					return CreatePeakNoiseFactorReportValue(identifier);
				case "peakSnCutoff":
					return CreatePeakSnCutoffReportValue(identifier);
				case "risePct":
					return CreateRisePercentageReportValue(identifier);
				case "rms":
					return CreateRmsReportValue(identifier);
				case "snThreshold":
					return CreateSnThresholdReportValue(identifier);
				case "tailingFac":
					return CreateTailingFactorReportValue(identifier);
				case "valDepth":
					return CreateValleyDepthReportValue(identifier);
				default:
					// Any id not handled above is reported as an unknown variable of the MS
					// detection parameters category.
					return UnknownVariableError(DetectionParameterVariableResources.NAME_MSDETECTIONPARAMETERS_CATEGORY, identifier);
			}
		}
		#endregion Overrides
	}
}
