/*
 * Exposes a processing method, together with the injection it is evaluated for, to report
 * formulas. GetSpecializedCategoryValue maps each formula identifier to one of three results: a
 * plain value read from the method, localized text for an enum or flag, or a nested report object
 * (component, peak group, sequence, injection, system suitability test, settings) that later
 * formula steps can drill into. The constructor stores the injection, query and formula source,
 * and these are handed on to the nested objects it creates. Component and unidentified peak group
 * lookups share generic helpers. These helpers sort by a peak identification comparer, then pick
 * an element by position or by a case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Component;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Injection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
	/// <summary>
	/// Report object for one processing method. Identifiers common to data items are left to the
	/// base class, which sees the method through the DataItem override. Identifiers specific to
	/// processing methods are resolved here.
	/// </summary>
	public class ProcessingMethodReportObject : Chromeleon.Evaluation.ReportCategories.DataItem.DataItemReportObject
	{
		/// <summary>
		/// Stores the arguments without checking them. A null method is tolerated here and reported
		/// later by GetSpecializedCategoryValue. The injection, query and formula source are only
		/// passed through to nested report objects.
		/// </summary>
		public ProcessingMethodReportObject(IProcessingMethod procMethod, IInjection injection, IInjectionQueryDataItem query, ICustomFormulaSource source)
		{
			ProcessingMethod = procMethod;
			Injection = injection;
			CustomFormulaSource = source;
			Query = query;
		}

		protected override IDataItem DataItem
		{
			get { return ProcessingMethod; }
		}

		public IProcessingMethod ProcessingMethod { get; private set; }

		public IInjection Injection { get; private set; }

		protected ICustomFormulaSource CustomFormulaSource { get; private set; }

		protected IInjectionQueryDataItem Query { get; private set; }

		/// <summary>
		/// Turns an unset numeric setting into an empty string rather than an error, so a report
		/// shows a blank cell. For example, if no dead time is set, Value is null and the result is
		/// "". The INumericValue wrapper itself must not be null.
		/// </summary>
		private ReportValue CreateNumericReportValueOrEmptyString(INumericValue value)
		{
			if (value.Value == null)
			{
				return new ReportValue(string.Empty);
			}

			return new ReportValue(value.Value.Value);
		}

		public override IReportObjectDescription Description
		{
			get { return ProcessingMethodReportCategory.NeutralInstance; }
		}

		/// <summary>
		/// Lets a formula that references the object without naming a variable fall back to the
		/// "name" variable with no arguments. That variable is resolved through GetValue like any
		/// other.
		/// </summary>
		public override ReportValue GetDefaultValue()
		{
			return GetValue("name", ReportVariableArguments.Empty);
		}

		/// <summary>
		/// The null check must come first, because every case below dereferences ProcessingMethod.
		/// Stacked case labels are aliases for the same variable, such as "calFuncType" and
		/// "curveFitting". Identifiers not listed fall to UnknownVariableError, which is tagged
		/// with the category name.
		/// </summary>
		protected override ReportValue GetSpecializedCategoryValue(string identifier, IReportVariableArguments arguments)
		{
			if (ProcessingMethod == null)
				return new ReportValue(new FormulaEvaluationException(ProcessingMethodVariableResources.ERR_NO_PROCESSING_METHOD));

			switch (identifier)
			{
				case "calFuncType":
				case "curveFitting":
					return ToLocalizedReportValue(ProcessingMethod.GlobalCalibrationSettings.CurveFitting);

				case "calMode":
					return ToLocalizedReportValue(ProcessingMethod.GlobalCalibrationSettings.CalibrationMode);

                case "separateCal":
                    return ComputeSeparateCalibration();

				case "retTimeDet":
				case "retTimeMode":
					return ToLocalizedReportValue(ProcessingMethod.RetentionTimeDetermination);

				case "peakWidthDet":
					return ToLocalizedReportValue(ProcessingMethod.PeakWidthDetermination);

				case "deadTime":
					return CreateNumericReportValueOrEmptyString(ProcessingMethod.DelayTimeSettings.DeadTime);

				case "delayTimeValue":
				case "delayTime":
					return ComputeDelayTime(arguments);

				case "delayTimeDetector":
					return ComputeDelayTimeDetector(arguments);

				case "blankRunMode":
					return ToLocalizedReportValue(ProcessingMethod.BlankRunSubtraction.SubtractionMode);

				case "matrixCor":
				case "matrixBlank":
					return ComputeMatrixCorrection();

				// The count depends on which detection algorithm is active; see
				// ComputeNumberOfDetectionParameter.
				case "nDet":
					return ComputeNumberOfDetectionParameter();

				case "nComp":
				case "nPeaks":
					return new ReportValue(ProcessingMethod.Components.Count);

				case "detAlgorithm":
					return ToLocalizedReportValue(ProcessingMethod.DetectionAlgorithm);

				// Counts the concentration levels defined across the component table, not the
				// components themselves.
				case "nCalLevel":
				case "nAmount":
					return new ReportValue(ProcessingMethod.Components.ConcentrationLevelCollection.Count);
				
				case "calLevelName":
				case "amountColName":
                    return SelectCalibrationLevelName(arguments); 
				
				case "component":
				case "peakTabLine":
					return SelectComponent(arguments);

				case "nUIPeakGroup":
					return new ReportValue(ProcessingMethod.UnidentifiedPeakGroups.Count);

				case "uiPeakGroup":
					return SelectUIPeakGroup(arguments);

				case "sst_tc":
					return SelectSstDefinition(arguments);

				// Test results need the injection and query as well as the method, so the work is
				// delegated to the results report object.
				case "sst_result":
					return SystemSuitabilityTest.SystemSuitabilityTestResultsReportObject.ComputeTestResult(Injection, ProcessingMethod, Query, CustomFormulaSource);

				case "sst_rows":
					return new ReportValue(ProcessingMethod.SystemSuitabilityTests.Count);

				case "sls":
					return ComputeSpectraLibraryScreening();

                case "msls":
                    return ComputeMSLibraryScreening();

                case "uv_settings":
                    return ComputeUVSpectra();

				case "fixedCalibrationStandardsOrigin":
					return ComputeFixedCalibrationStandardsOrigin(arguments);

                case "referenceInjectVolume":
                    return ComputeReferenceInjectVolume(arguments);

				case "version":
                    return ComputeVersion(ProcessingMethod, arguments);

				case "seq_name":
				case "seqName":
					return GetParentSequenceName();

				case "sequence":
					return ComputeParentSequenceHeaderRecord();

				case "blankRunSample":
				case "blankRunInjection":
					return ComputeBlankRunInjectionRecord();

				case "msDetAlgorithm":
					return GetMsDetectionAlgorithm();

				case "msSettings":
					return GetMsSettings();

				case "effAlgVer":
					return GetEffectiveAlgorithmVersion(arguments);

				case "availAlgVer":
					return GetAvailableAlgorithmVersion(arguments);

				case "isLatestAlgVer":
					return IsLatestAlgorithmVersion(arguments);

                case "compScoring":
                    return GetCompositeScoring();

                case "fixedCalibrationUpdateTime":
                    return ComputeFixedCalibrationUpdateTime(arguments);

                case "fixedCalibrationUpdateOperator":
                    return ComputeFixedCalibrationUpdateOperator(arguments);

				default:
					return UnknownVariableError(ProcessingMethodVariableResources.NAME_PROCESSINGMETHOD_CATEGORY, identifier);
			}
		}

        /// <summary>
        /// Takes no arguments. The operator of the last synchronization of fixed calibration
        /// injections is wrapped as a user data object so formulas can read its fields.
        /// </summary>
        private ReportValue ComputeFixedCalibrationUpdateOperator(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            return new ReportValue(new UserDataReportObject(ProcessingMethod.Calibration.LastFixedInjectionsSynchronizationOperator));
        }

        /// <summary>
        /// Takes no arguments. The synchronization time is wrapped as a time report object so
        /// formulas can format it.
        /// </summary>
        private ReportValue ComputeFixedCalibrationUpdateTime(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            return new ReportValue(new TimeReportObject(ProcessingMethod.Calibration.LastFixedInjectionsSynchronizationTime, false));
        }


        /// <summary>
        /// Composite scoring is optional on a method, so its absence yields a can't-compute error
        /// instead of a null object.
        /// </summary>
        private ReportValue GetCompositeScoring()
        {
            if (ProcessingMethod.CompositeScoring == null)
                return ReportUtilities.CantComputeError("compScoring");

            return new ReportValue(new CompositeScoringReportObject(ProcessingMethod.CompositeScoring));
        }


        private ReportValue GetMsSettings()
		{
			if (ProcessingMethod.MsSettings == null)
				return ReportUtilities.CantComputeError("msSettings");

			return new ReportValue(new MSSettingsReportObject(ProcessingMethod.MsSettings));
		}

		private ReportValue GetMsDetectionAlgorithm()
		{
            return new ReportValue(ProcessingMethod.MsDetection.Algorithm.ToLocalizedString());
		}

        /// <summary>
        /// Takes no arguments. With first-standard mode, the result is localized text rather than a
        /// number, because the volume is only known from the sequence. With fixed mode, it is the
        /// stored numeric volume. Any other enum value yields an error value that wraps an
        /// unknown-enum exception.
        /// </summary>
        private ReportValue ComputeReferenceInjectVolume(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
                return InvalidParameterCountError(0);

            var amountInterpretation = ProcessingMethod.AmountInterpretation;
            switch (amountInterpretation.ReferenceInjectVolumeType)
            {
                case ReferenceInjectVolumeType.UseFirstStandardVolume:
                    return new ReportValue(ProcessingMethodVariableResources.INJECT_VOLUME_OF_FIRST_STANDARD);
                case ReferenceInjectVolumeType.UseFixedVolume:
                    return new ReportValue(amountInterpretation.InjectVolume);
                default:
                    return new ReportValue(ReportUtilities.UnknownEnumValueException(amountInterpretation.ReferenceInjectVolumeType));
            }
        }

        /// <summary>
        /// Reports the flag as localized on/off text instead of a boolean, so it prints readably.
        /// </summary>
        private ReportValue ComputeSeparateCalibration()
        {
            if (ProcessingMethod.GlobalCalibrationSettings.SeparateCalibration)
            {
                return new ReportValue(ProcessingMethodVariableResources.SeparateCalibration_On);
            }

            return new ReportValue(ProcessingMethodVariableResources.SeparateCalibration_Off);

        }

		/// <summary>
		/// The optional first argument defaults to "2nd". For example, delayTime() and
		/// delayTime("2nd") both return the second detector's delay, and "3rd" selects the third.
		/// An unset delay prints as an empty string, and any other argument is returned as an
		/// invalid-parameter error.
		/// </summary>
		private ReportValue ComputeDelayTime(IReportVariableArguments arguments)
		{
			var arg = arguments.GetStringEnumArgument(0, "2nd");

			switch (arg)
			{
				case "2nd":
					return CreateNumericReportValueOrEmptyString(ProcessingMethod.DelayTimeSettings.SecondDetectorDelayTime);

				case "3rd":
					return CreateNumericReportValueOrEmptyString(ProcessingMethod.DelayTimeSettings.ThirdDetectorDelayTime);

			}
			return InvalidParameterValueError(arg);
		}

		/// <summary>
		/// Uses the same "2nd"/"3rd" argument rule as ComputeDelayTime, but returns which detector
		/// is configured rather than its delay.
		/// </summary>
		private ReportValue ComputeDelayTimeDetector(IReportVariableArguments arguments)
		{
			var arg = arguments.GetStringEnumArgument(0, "2nd");

			switch (arg)
			{
				case "2nd":
					return new ReportValue(ProcessingMethod.DelayTimeSettings.SecondDetector.Value);

				case "3rd":
					return new ReportValue(ProcessingMethod.DelayTimeSettings.ThirdDetector.Value);

			}
			return InvalidParameterValueError(arg);
		}

		/// <summary>
		/// The argument is lowercased before the switch, so "Cobra" and "COBRA" both match, and an
		/// omitted argument falls back to the library's Cobra formula string. This mapping from
		/// strings to algorithm modes is repeated in GetAvailableAlgorithmVersion and
		/// IsLatestAlgorithmVersion. A new algorithm must be added to all three. The version
		/// returned is the one stored in this method, formatted with two fields.
		/// </summary>
		private ReportValue GetEffectiveAlgorithmVersion(IReportVariableArguments arguments)
		{
			var arg = arguments.GetStringEnumArgument(0, DetectionAlgorithmVersionParameters.CobraFormulaString).ToLower();
			DetectionAlgorithmMode algorithm;

			switch (arg)
			{
				case "cm6":
					algorithm = DetectionAlgorithmMode.Classic;
					break;

				case "cobra":
					algorithm = DetectionAlgorithmMode.Smart;
					break;

				case "genesis":
					algorithm = DetectionAlgorithmMode.Genesis;
					break;

				case "icis":
					algorithm = DetectionAlgorithmMode.ICIS;
					break;


				default:
					return InvalidParameterValueError(arg);
			}
			var version = ProcessingMethod.AlgorithmVersions[algorithm];
			return new ReportValue(version.ToString(2));
		}

		/// <summary>
		/// Same argument mapping, but the version comes from the globally known versions. It
		/// therefore describes what is available, independent of this method, and can be compared
		/// with effAlgVer.
		/// </summary>
		private ReportValue GetAvailableAlgorithmVersion(IReportVariableArguments arguments)
		{
			var arg = arguments.GetStringEnumArgument(0, DetectionAlgorithmVersionParameters.CobraFormulaString).ToLower();
			DetectionAlgorithmMode algorithm;

			switch (arg)
			{
				case "cm6":
					algorithm = DetectionAlgorithmMode.Classic;
					break;

				case "cobra":
					algorithm = DetectionAlgorithmMode.Smart;
					break;

				case "genesis":
					algorithm = DetectionAlgorithmMode.Genesis;
					break;

				case "icis":
					algorithm = DetectionAlgorithmMode.ICIS;
					break;


				default:
					return InvalidParameterValueError(arg);
			}
			var version = KnownAlgorithmVersions.GetLatest(algorithm);
			return new ReportValue(version.ToString(2));
		}

		/// <summary>
		/// Same argument mapping. Returns a boolean saying whether the version stored in this
		/// method equals the latest known one for that algorithm.
		/// </summary>
		private ReportValue IsLatestAlgorithmVersion(IReportVariableArguments arguments)
		{
			var arg = arguments.GetStringEnumArgument(0, DetectionAlgorithmVersionParameters.CobraFormulaString).ToLower();
			DetectionAlgorithmMode algorithm;

			switch (arg)
			{
				case "cm6":
					algorithm = DetectionAlgorithmMode.Classic;
					break;

				case "cobra":
					algorithm = DetectionAlgorithmMode.Smart;
					break;

				case "genesis":
					algorithm = DetectionAlgorithmMode.Genesis;
					break;

				case "icis":
					algorithm = DetectionAlgorithmMode.ICIS;
					break;


				default:
					return InvalidParameterValueError(arg);
			}
			var isLatest = ProcessingMethod.AlgorithmVersions.IsLatest(algorithm);
			return new ReportValue(isLatest);
		}

		/// <summary>
		/// Only the Classic algorithm keeps its parameters in DetectionSettings. Any other mode is
		/// counted from the smart detection settings list.
		/// </summary>
		private ReportValue ComputeNumberOfDetectionParameter()
		{
			if (ProcessingMethod.DetectionAlgorithm == DetectionAlgorithmMode.Classic)
			{
				return new ReportValue(ProcessingMethod.DetectionSettings.Count);
			}

			return new ReportValue(ProcessingMethod.SmartDetection.SmartDetectionSettings.Count);
		}

		/// <summary>
		/// Reports the flag as localized enabled/disabled text rather than a boolean.
		/// </summary>
		private ReportValue ComputeMatrixCorrection()
		{
			if (ProcessingMethod.MatrixBlankSubtractionEnabled)
			{
				return new ReportValue(ProcessingMethodVariableResources.MatrixCorrection_Enabled);
			}
			else
			{
				return new ReportValue(ProcessingMethodVariableResources.MatrixCorrection_Disabled);
			}
		}

		/// <summary>
		/// Takes no arguments. The result stays an empty string, not an error, unless calibration
		/// mode is Fixed and a fixed injection sequence is set. For example, in any other
		/// calibration mode the result is "".
		/// </summary>
		private ReportValue ComputeFixedCalibrationStandardsOrigin(IReportVariableArguments arguments)
		{
			if (arguments.Count > 0)
				return InvalidParameterCountError(0);

			var result = string.Empty;
			var globalCalibrationSettings = ProcessingMethod.GlobalCalibrationSettings;
			if (globalCalibrationSettings.CalibrationMode == CalibrationMode.Fixed)
			{
				var fixedInjectionSequence = globalCalibrationSettings.FixedInjectionSequence;
				if (fixedInjectionSequence != null)
				{
					result = fixedInjectionSequence.ToString();
				}
			}

			return new ReportValue(result);
		}

		/// <summary>
		/// With no arguments or a numeric first argument, it reuses the component object's level
		/// lookup, so both categories resolve levels the same way. Otherwise the first argument is
		/// a lowercased sub-command. The second argument then identifies an injection in the
		/// method's sequence, and the result is that injection's concentration level.
		/// </summary>
		private ReportValue SelectCalibrationLevelName(IReportVariableArguments arguments)
		{
			string name;
			if (arguments.Count == 0 || arguments[0].IsNumeric)
			{
				var result = Mivotor.Chromeleon.Evaluation.ReportCategories.Component.ComponentReportObject.GetConcentrationLevelName(arguments, Injection, ProcessingMethod);
				if (result.HasError)
				{
					return result.ToReportValue();
				}

				name = result.Value;
			}
			else
			{
				// An omitted or non-string first argument becomes the empty string. That string
				// matches no sub-command and ends in an invalid-parameter error.
				var subCommand = arguments.GetStringEnumArgument(0, string.Empty).ToLower();

				switch (subCommand)
				{
					case "samplename":
					case "injectionname":
						{
							if (arguments.Count < 2)
								return InvalidParameterCountError(2);

							var injectionName = arguments.GetStringArgument(1, 2);
							var sequence      = Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportUtilities.GetSequence(ProcessingMethod);
							// Names are compared case-insensitively in the current culture. The
							// first match in sequence order wins when several injections share a
							// name.
							var injection     = sequence.Injections.FirstOrDefault(i => string.Compare(i.Name, injectionName, StringComparison.CurrentCultureIgnoreCase) == 0);
							if (injection == null)
								return InvalidParameterValueError(injectionName);

							name = injection.ConcentrationLevel.Value;
							break;
						}

					case "position":
						{
							if (arguments.Count < 2)
								return InvalidParameterCountError(2);

							var position  = arguments.GetStringArgument(1, 2);
							var sequence  = Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.ReportUtilities.GetSequence(ProcessingMethod);
							// Positions are matched with plain Equals, so unlike the name lookup
							// this comparison is not made case-insensitive here.
							var injection = sequence.Injections.FirstOrDefault(i => i.Position.Value.Equals(position));
							if (injection == null)
								return InvalidParameterValueError(position);

							name = injection.ConcentrationLevel.Value;
							break;
						}

					default:
						return InvalidParameterValueError(subCommand);
				}
			}
			
			return new ReportValue(name);
		}

		private ReportValue ComputeSpectraLibraryScreening()
		{
			return new ReportValue(new SpectraLibraryScreeningReportObject(ProcessingMethod, Injection));
		}

        private ReportValue ComputeMSLibraryScreening()
        {
            return new ReportValue(new MSLibraryScreeningReportObject(ProcessingMethod, Injection));
        }

        /// <summary>
        /// The first argument is a lowercased filter. "by name", "by group" and "by number" need
        /// exactly two arguments, a check enforced by the helpers. "istd" and "ref" take an
        /// optional 1-based index that defaults to the first match. For example, component("istd")
        /// returns the first ISTD component in sorted order, and component("by number", 3) returns
        /// the third component in sorted order. An unknown filter throws an
        /// InvalidParameterValueException.
        /// </summary>
        private ReportValue SelectComponent(IReportVariableArguments arguments)
		{
			if (arguments.Count != 1 && arguments.Count != 2)
				return InvalidParameterCountError(1, 2);

			var arg0 = arguments[0];
			if (!arg0.IsString)
				return StringExpectedError(0);
			
			Errorable<IComponent> result;

			var filter = arg0.StringValue.ToLower();
			switch (filter)
			{
				case "by name":
					result = GetByString(ProcessingMethod.Components, arguments, c => c.Name);
					break;

				case "by group":
					result = GetByString(ProcessingMethod.Components, arguments, c => c.Group);
					break;

				case "by number":
					result = GetByNumber(ProcessingMethod.Components, arguments);
					break;

				case "istd":
					result = GetByNumberOrFirst(ProcessingMethod.Components.Where(c => c.StandardMethod.IsISTDComponent), arguments);
					break;

				case "ref":
					result = GetByNumberOrFirst(ProcessingMethod.Components.Where(c => c.Retention.IsReferenceComponent), arguments);
					break;

				default:
					throw ReportUtilities.InvalidParameterValueException(filter);
			}

			// On success, the component is wrapped with this injection so its values are evaluated
			// for it. An error passes through unchanged.
			return result.ToReportValue(v => new ReportValue(new ComponentReportObject(v, Injection)));
		}

		/// <summary>
		/// Works like SelectComponent but always needs exactly two arguments. It has no "istd" or
		/// "ref" filters.
		/// </summary>
		private ReportValue SelectUIPeakGroup(IReportVariableArguments arguments)
		{
			if (arguments.Count != 2)
				return InvalidParameterCountError(2);

			var arg0 = arguments[0];
			if (!arg0.IsString)
				return StringExpectedError(0);

			var unidentifiedPeakGroups = ProcessingMethod.UnidentifiedPeakGroups;
			Errorable<IUnidentifiedPeakGroup> result;

			var filter = arg0.StringValue.ToLower();
			switch (filter)
			{
				case "by name":
					result = GetByString(unidentifiedPeakGroups, arguments, g => g.Name);
					break;

				case "by group":
					result = GetByString(unidentifiedPeakGroups, arguments, g => g.Group);
					break;

				case "by number":
					result = GetByNumber(unidentifiedPeakGroups, arguments);
					break;

				default:
					throw ReportUtilities.InvalidParameterValueException(filter);
			}

			return result.ToReportValue(v => new ReportValue(new UnidentifiedPeakGroupReportObject(v)));
		}

		/// <summary>
		/// A method outside a sequence has no parent, so the result is a not-in-sequence error
		/// rather than an empty name.
		/// </summary>
		private ReportValue GetParentSequenceName()
		{
			var sequence = ProcessingMethod.Sequence;

			if (sequence == null)
				return ReportUtilities.Error(ProcessingMethodVariableResources.ERR_NOT_IN_SEQ);

			return new ReportValue(sequence.Name);
		}

		private ReportValue ComputeParentSequenceHeaderRecord()
		{
			var sequence = ProcessingMethod.Sequence;
			return new ReportValue(new SequenceReportObject(sequence));
		}

		/// <summary>
		/// Only the fixed-injection subtraction mode names a single blank injection, so every other
		/// mode gives a can't-compute error. The injection object shares this object's query and
		/// formula source.
		/// </summary>
		private ReportValue ComputeBlankRunInjectionRecord()
		{
			if (ProcessingMethod.BlankRunSubtraction.SubtractionMode != BlankRunSubtractionMode.SubtractFixedInjection)
				return ReportUtilities.CantComputeError("blankRunInjection");

			var injection = ProcessingMethod.BlankRunSubtraction.FixedInjection;
			return new ReportValue(new InjectionReportObject(injection, Query, CustomFormulaSource, null));
		}




		/// <summary>
		/// Selects an element from an enumerable by a 1-starting index.
		/// </summary>
		/// <param name="ids">Enumerable to select from.</param>
		/// <param name="arguments">List of <see cref="ReportValue"/> containing
		/// the <c>ProcessingMethod</c> command and the 1-based index for the selection.</param>
		/// <returns>The selected element or an error.</returns>
		private static Errorable<T> GetByNumber<T>(IEnumerable<T> ids, IReportVariableArguments arguments) where T : IPeakIdentification
		{
			// The count check includes the filter argument, so exactly one selector value is
			// expected after it.
			if (arguments.Count != 2)
				return ReportUtilities.InvalidParameterCountException(2);

			var arg1 = arguments[1];
			if (!arg1.IsNumeric)
				return ReportUtilities.NumericExpectedException(1);

			var index = ToIndex(arg1);

			// ElementAtOrDefault returns null for an index outside the sorted list, and null
			// becomes an invalid-parameter error. For example, with four components, "by number",
			// 5 fails and reports 5.
			var result = Sorted(ids).ElementAtOrDefault(index);
			if (result == null)
				return ReportUtilities.InvalidParameterValueException(arg1.NumericValue);

			return new Errorable<T>(result);
		}

		/// <summary>
		/// A missing second argument gives index 0, the first element after sorting. An empty
		/// filtered list, or an index past its end, gives a not-found error. Unlike GetByNumber,
		/// the argument is not checked for being numeric here.
		/// </summary>
		private static Errorable<T> GetByNumberOrFirst<T>(IEnumerable<T> ids, IReportVariableArguments arguments) where T: IPeakIdentification
		{
			var index = ToIndexOrZero(arguments, 1);
			var result = Sorted(ids).ElementAtOrDefault(index);

			return ReturnOrNotFoundError(result);
		}

		/// <summary>
		/// Selects an element from an enumerable by a string value.
		/// </summary>
		/// <param name="ids">Enumerable to select from.</param>
		/// <param name="arguments">List of <see cref="ReportValue"/> containing
		/// the <c>ProcessingMethod</c> command and the string to match.</param>
		/// <param name="selector">A function to get the string to match with
		/// from an element of <c>ids</c>.</param>
		/// <returns>The selected element or an error.</returns>
		private static Errorable<T> GetByString<T>(IEnumerable<T> ids, IReportVariableArguments arguments, Func<T, StringValue> selector) where T: IPeakIdentification
		{
			if (arguments.Count != 2)
				return ReportUtilities.InvalidParameterCountException(2);

			var arg1 = arguments[1];
			if (!arg1.IsString)
				return new Errorable<T>(ReportUtilities.StringExpectedException(1));

			var name = arg1.StringValue;
			// Matching elements are sorted before FirstOrDefault, so among duplicates the one
			// first in comparer order is returned, not the one first in collection order.
			var result = Sorted(ids.Where(g => NameEquals(selector(g), name))).FirstOrDefault();

			return ReturnOrNotFoundError(result);
		}

		/// <summary>
		/// The shared comparer is cast through object to IComparer&lt;T&gt;. Each T used here must
		/// be a type the comparer implements IComparer for, or the cast fails at runtime. OrderBy
		/// is stable and lazy, so sorting happens when callers enumerate.
		/// </summary>
		private static IEnumerable<T> Sorted<T>(IEnumerable<T> list) where T: IPeakIdentification
		{
			return list.OrderBy(x => x, (IComparer<T>)(object)Chromeleon.Functionality.DataItemUtilities.PeakIdentificationComparer.Instance);
		}

		/// <summary>
		/// A null element becomes the peak-identification-not-found error. Any other value becomes
		/// a successful Errorable through conversion.
		/// </summary>
		private static Errorable<T> ReturnOrNotFoundError<T>(T value)
		{
			return value == null ? Errorable<T>.CreateError(ProcessingMethodVariableResources.ERR_PEAK_IDENTIFICATION_NOT_FOUND) : value;
		}

		/// <summary>
		/// Compares names case-insensitively using current culture rules, the same rule used for
		/// injection names.
		/// </summary>
		private static bool NameEquals(IStringValue value, string name)
		{
			return String.Equals(value.Value, name, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Argument parsing and test-case lookup are left to FindTestCase. A failure is returned as
		/// it is, and a success is wrapped with the full test list so the definition can be read in
		/// context.
		/// </summary>
		private ReportValue SelectSstDefinition(IReportVariableArguments arguments)
		{
			var result = ReportUtilities.FindTestCase(ProcessingMethod.SystemSuitabilityTests, arguments);
			if (result.HasError)
			{
				return result;
			}

			return new ReportValue(new SystemSuitabilityTest.SystemSuitabilityTestDefinitionReportObject(ProcessingMethod.SystemSuitabilityTests, result.Value, Query, CustomFormulaSource));
		}

        /// <summary>
        /// Settings are paired with the injection so that injection-dependent spectra values can be
        /// resolved.
        /// </summary>
        private ReportValue ComputeUVSpectra()
        {
            return new ReportValue(new UVSettingsReportObject(ProcessingMethod.UVSettings, Injection));
        }

		/// <summary>
		/// The base class reads the method title as its comment text.
		/// </summary>
		protected override string Comment
		{
			get { return ProcessingMethod.Title.Value; }
		}
	}
}
