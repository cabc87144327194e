/*
 * Resolves report-formula variables of the component category for one peak identification, which
 * may be a component or an unidentified peak group, optionally paired with an injection. GetValue
 * turns the identifier into a canonical id, then tries variables that any peak identification
 * supports, then variables that need a component, and finally reports an unknown variable.
 * Component-only variables either read component settings directly or go through helpers that
 * parse formula arguments, choose a concentration level, look up amounts in the component's
 * concentration values, or build nested report objects for MS detection and extraction parameters.
 * The component list, group list and processing method are recomputed on every access by following
 * Parent links from the peak identification. Failures found here come back as error report values
 * rather than exceptions, except for a null argument list passed to GetConcentrationLevelName.
 */
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation;
using Mivotor.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Plotting;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// Report object that answers component-category variables for a single peak identification,
    /// evaluated in the context of an optional injection.
    /// </summary>
    public class ComponentReportObject : ReportObjectBase
    {
        /// <summary>
        /// Single backing state for the object; Component and UnidentifiedPeakGroup are both
        /// type-tests of this value, so at most one of them is non-null at a time.
        /// </summary>
        private IPeakIdentification m_PeakIdentification;

        /// <summary>
        /// Gets the   <see cref="Component" />  if the peak identification is a component otherwise null.
        /// </summary>
        public IComponent Component
        {
            get { return m_PeakIdentification as IComponent; }
        }

        /// <summary>
        /// Gets the  <see cref="UnidentifiedPeakGroup" /> if the peak identification is a unidentified peak group otherwise null.
        /// </summary>
        public IUnidentifiedPeakGroup UnidentifiedPeakGroup
        {
            get { return m_PeakIdentification as IUnidentifiedPeakGroup; }
        }

        public IPeakIdentification PeakIdentification
        {
            get { return m_PeakIdentification; }
            private set { m_PeakIdentification = value; }
        }

        /// <summary>
        /// Component list that owns the component, found through its Parent; null for an
        /// unidentified peak group or for a component whose parent is not a component list.
        /// </summary>
        private IComponentList ComponentList
        {
            get
            {
                if (Component != null)
                {
                    return Component.Parent as IComponentList;
                }
                return null;
            }
        }

        /// <summary>
        /// Group list that owns the unidentified peak group; null when the identification is a
        /// component or the parent has another type.
        /// </summary>
        private IUnidentifiedPeakGroupList UnidentifiedPeakGroupList
        {
            get
            {
                if (UnidentifiedPeakGroup != null)
                {
                    return UnidentifiedPeakGroup.Parent as IUnidentifiedPeakGroupList;
                }
                return null;
            }
        }


        /// <summary>
        /// Processing method reached by walking up the parent chain: component to component list to
        /// method, or group to group list to that list's component list to method. Null when any
        /// link in the chain is missing, which the amount and level helpers report as an error.
        /// </summary>
        private IProcessingMethod ProcessingMethod
        {
            get
            {
                // The component path is tried first; the group path is only reached when the
                // identification is not a component in a component list.
                if (ComponentList != null)
                {
                    return ComponentList.Parent;
                }
                if (UnidentifiedPeakGroupList != null && UnidentifiedPeakGroupList.ComponentList != null)
                {
                    return UnidentifiedPeakGroupList.ComponentList.Parent;
                }
                return null;
            }
        }


        /// <summary>
        /// Injection used for amount and level lookups when the formula gives no level argument; it
        /// may be null, in which case those lookups return a no-injection error.
        /// </summary>
        public IInjection Injection { get; private set; }


        public ComponentReportObject(IPeakIdentification peakIdentification, IInjection injection)
        {
            PeakIdentification = peakIdentification;
            Injection = injection;
        }


        /// <summary>
        /// Every instance shares the category's neutral description, which GetValue also uses to
        /// resolve identifiers.
        /// </summary>
        public override Mivotor.Common.ReportFormula.Categories.IReportObjectDescription Description
        {
            get
            {
                return ComponentReportCategory.NeutralInstance;
            }
        }

        /// <summary>
        /// The default value is the identification name, obtained through the ordinary variable
        /// lookup with an empty argument list.
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            return GetValue("name", ReportVariableArguments.Empty);
        }


        /// <summary>
        /// Entry point for every variable. The lookup order matters: identification-wide variables
        /// are matched first, so a name such as "window" or "name" also works for unidentified peak
        /// groups, and component-only ids are tried only afterwards.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Without an identification none of the variables can be read, so this is checked
            // before any identifier lookup.
            if (PeakIdentification == null)
            {
                return ReportUtilities.Error(ComponentVariableResources.ERR_NO_COMPONENT);
            }

            var instance = (ComponentReportCategory)ComponentReportCategory.NeutralInstance;
            // The switch statements below compare against exact-case literals, so the identifier
            // the user typed is first turned into its canonical id through the category instance.
            string id = instance.GetIdCaseInsensitively(identifier);

            ReportValue result = TryComputeComponentIndependentVariable(id);
            if (result == null)
            {
                // For an unidentified peak group this call returns the no-component error, so
                // unknown names on a group yield that error and not the unknown-variable message.
                result = TryComputeComponentDependentVariable(id, arguments);
            }
            if (result == null)
            {
                // Reached only when both lookups return null; the message uses the identifier as
                // the user wrote it, not the canonical id.
                result = UnknownVariableError(ComponentVariableResources.NAME_COMPONENT_CATEGORY, identifier);
            }
            return result;
        }


        /// <summary>
        /// Handles variables that exist only for components. Each case reads one component property
        /// or hands its arguments to a helper; ids not listed fall through to custom fields.
        /// </summary>
        private ReportValue TryComputeComponentDependentVariable(string id, IReportVariableArguments arguments)
        {
            // Guards every case below, so the branches may dereference Component freely.
            if (Component == null)
            {
                return ReportUtilities.Error(ComponentVariableResources.ERR_NO_COMPONENT);
            }

            switch (id)
            {
                case "amount_unit":
                case "amount_dimension":
                    // Both ids share one branch and return the same concentration unit text.
                    return new ReportValue(Component.ConcentrationUnit.ToString(FormatInfo.DefaultFormat));
                case "amount":
                    return ComputeAmount(arguments);
                case "left_limit":
                    return ReportUtilities.ToReportValue(Component.LeftLimit);
                case "confLowerProbability":
                    return ReportUtilities.ToReportValue(Component.LowerConfidenceLimit);
                case "number":
                    return ComputeNumber();
                case "type":
                    return ToLocalizedReportValue(Component.ComponentType);
                case "reference_spectrum":
                    // Builds a nested spectrum report object from the reference spectrum, with the
                    // formula arguments passed on for that object to interpret.
                    return SpectrumReportObject.CreateFromArgumentList(Component.ReferenceSpectrumSettings.ReferenceSpectrum, arguments).ToReportValue();
                case "ri":
                    return ReportUtilities.ToReportValue(Component.RetentionIndex);
                case "retention_time":
                    // The canonical id is passed on so that error messages produced there can name
                    // the variable.
                    return ComputeRetentionTime(id, arguments);
                case "retention_type":
                    return ToLocalizedReportValue(Component.Retention.Interpretation);
                case "right_limit":
                    return ReportUtilities.ToReportValue(Component.RightLimit);
                case "spec_check_extrema":
                    return new ReportValue(Component.ReferenceSpectrumSettings.CheckNumberOfRelativeExtrema.ToString());
                case "spec_compare_method":
                    return ToLocalizedReportValue(Component.ReferenceSpectrumSettings.SpectraMatchConditions.MatchCriterion);
                case "spec_derivative":
                    return ToLocalizedReportValue(Component.ReferenceSpectrumSettings.SpectraMatchConditions.SpectrumDerivative);
                case "spec_max_wavelength":
                    return ReportUtilities.MaximumToReportValue(Component.ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange);
                case "spec_min_wavelength":
                    return ReportUtilities.MinimumToReportValue(Component.ReferenceSpectrumSettings.SpectraMatchConditions.WavelengthRange);
                case "spec_relmaxdev":
                    return ReportUtilities.ToReportValueWithDiscreteValues(Component.ReferenceSpectrumSettings.RelativeMaximumDeviation);
                case "spec_threshold":
                    return ReportUtilities.ToReportValue(Component.ReferenceSpectrumSettings.SpectraMatchConditions.Threshold);
                case "standard_method":
                    return new ReportValue(Component.StandardMethod.ToString());
                case "use_previous_rettime":
                    return new ReportValue(Component.PreviousRetention.ToString());
                case "confUpperProbability":
                    return ReportUtilities.ToReportValue(Component.UpperConfidenceLimit);
                case ("customVar"):
                    return ComputeCustomVar(Component.CustomFieldValues, arguments);
                case "msDet":
                    return CreateMsDetectionParameterCategory(arguments);
                case "indvMsDet":
                    return CreateIndividualMsDetectionParametersReportValue(arguments);
                case "msExt":
                    return CreateMsExtractionParametersCategory(arguments);
                case "casNumber":
                    return new ReportValue(Component.CasId.ToString(FormatInfo.DefaultFormat));
                case "chemFormula":
                    return new ReportValue(Component.ChemicalFormula.ToString(FormatInfo.DefaultFormat));
                case "massToChargeRatio":
                    return ReportUtilities.ToReportValue(Component.MolecularWeight);
                case "cal_mass":
                    return CalculatedMassHelper.CalculateMass(Component, arguments);
                case "levelTolerance":
                    return ComputeLevelTolerance(arguments);
                case "levelToleranceLowAmount":
                    return ComputeLevelToleranceAmount(arguments, true);
                case "levelToleranceHighAmount":
                    return ComputeLevelToleranceAmount(arguments, false);
                // Any other id is looked up as a custom field of the component, which returns an
                // unknown-variable error itself when nothing matches.
                default:
                    return TryComputeCustomFieldReportValue(Component.CustomFieldValues, id);
            }
        }

        /// <summary>
        /// Answers whether a mass trace of the component has its own detection settings, returning
        /// one of two localized texts. The arguments select the trace in the same way as the other
        /// MS variables: none or an unrecognized key leave index -1, ("Quan") gives 0, ("Conf", n)
        /// gives n truncated to int.
        /// </summary>
        private ReportValue CreateIndividualMsDetectionParametersReportValue(IReportVariableArguments arguments)
        {
            const string ConfArrayKey = "Conf";
            const string QuanArrayKey = "Quan";

            // At most a key string and a trace number are accepted.
            if (arguments.Count > 2)
            {
                return ReportUtilities.Error(ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT);
            }
            // Because && binds tighter than ||, this reads: the first argument, if present, must
            // be a string, and the second, if present, must be numeric.
            if (arguments.Count >= 1 && !arguments[0].IsString || (arguments.Count == 2 && !arguments[1].IsNumeric))
            {
                return ReportUtilities.Error(ReportUtilityResources.ERR_INVALID_PARAMETER_TYPE);
            }
            if (Component == null)
            {
                return ReportUtilities.Error(ComponentVariableResources.ERR_NO_COMPONENT);
            }

            // A component without mass trace extraction settings is reported as having no
            // individual settings rather than as an error.
            if (Component.MassTraceExtractionSettings == null)
            {
                return new ReportValue(ComponentVariableResources.IndMsDetParams_Result_HasNoIndvSettings);
            }


            // Stays -1 unless the arguments name a trace explicitly, and is passed to the lookup
            // unchanged.
            int traceIndex = -1;

            if (arguments.Count == 1)
            {
                // The key is compared case-insensitively with the invariant culture, so "quan" and
                // "QUAN" also select trace 0.
                if (string.Equals(arguments[0].StringValue, QuanArrayKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    traceIndex = 0;
                }
            }
            else if (arguments.Count == 2)
            {
                if (string.Equals(arguments[0].StringValue, ConfArrayKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The numeric value is truncated toward zero; for example ("Conf", 2.7)
                    // selects trace 2.
                    traceIndex = (int)arguments[1].NumericValue;
                }
            }

            IMassTraceSettings traceSettings = MsHelper.TryGetMassTraceSettingsByTraceNumber(Component.MassTraceExtractionSettings, traceIndex);

            // Individual settings are reported only when a trace was found and it does not use the
            // default detection; a missing trace falls through to the "no individual settings"
            // text.
            if (traceSettings != null && !traceSettings.UseDefaultDetection)
            {
                return new ReportValue(ComponentVariableResources.IndMsDetParams_Result_HasIndvSettings);
            }

            return new ReportValue(ComponentVariableResources.IndMsDetParams_Result_HasNoIndvSettings);
        }


        /// <summary>
        /// Builds a nested MS detection parameter report object for the component. Argument checks
        /// and trace selection match CreateIndividualMsDetectionParametersReportValue; the object
        /// also receives the chromatogram and peak found for the component's channel in the current
        /// injection, when there is one.
        /// </summary>
        private ReportValue CreateMsDetectionParameterCategory(IReportVariableArguments arguments)
        {
            IChromatogram chromatogram = null;
            ISignal signal;
            IPeak peak = null;

            const string ConfArrayKey = "Conf";
            const string QuanArrayKey = "Quan";

            if (arguments.Count > 2)
            {
                return ReportUtilities.Error(ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT);
            }
            if (arguments.Count >= 1 && !arguments[0].IsString || (arguments.Count == 2 && !arguments[1].IsNumeric))
            {
                return ReportUtilities.Error(ReportUtilityResources.ERR_INVALID_PARAMETER_TYPE);
            }

            int traceIndex = -1;
            if (arguments.Count == 1)
            {
                if (string.Equals(arguments[0].StringValue, QuanArrayKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    traceIndex = 0;
                }
            }
            else if (arguments.Count == 2)
            {
                if (string.Equals(arguments[0].StringValue, ConfArrayKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    traceIndex = (int)arguments[1].NumericValue;
                }
            }

            // The signal is looked up by the component's channel; when there is no injection or no
            // matching signal, chromatogram and peak stay null and are passed on as such.
            if (Injection != null && Injection.Signals.TryGetValue(Component.Channel, out signal))
            {
                chromatogram = signal.Chromatogram;
            }
            if (chromatogram != null)
            {
                // The peak is only searched for once a chromatogram exists, so peak is null
                // whenever chromatogram is.
                peak = chromatogram.Peaks.GetPeakOfComponent(Component);
            }
            // The injection type is converted through its integer value into a SampleType; without
            // an injection the object is treated as an ordinary sample.
            SampleType sampleType = Injection != null ? (SampleType)(int)Injection.Type.Value.Value : SampleType.Sample;
            return new ReportValue(new MsDetectionParameterReportObject(ProcessingMethod, chromatogram, peak, Component, string.Empty, traceIndex, Component.Channel, sampleType));
        }

        /// <summary>
        /// Builds a nested MS extraction parameter report object for the component and the trace
        /// chosen by the arguments, using the same count, type and key rules as the two methods
        /// above.
        /// </summary>
        private ReportValue CreateMsExtractionParametersCategory(IReportVariableArguments arguments)
        {
            const string ConfArrayKey = "Conf";
            const string QuanArrayKey = "Quan";

            if (arguments.Count > 2)
            {
                return ReportUtilities.Error(ReportUtilityResources.ERR_INVALID_PARAMETER_COUNT);
            }
            if (arguments.Count >= 1 && !arguments[0].IsString || (arguments.Count == 2 && !arguments[1].IsNumeric))
            {
                return ReportUtilities.Error(ReportUtilityResources.ERR_INVALID_PARAMETER_TYPE);
            }
            int traceIndex = -1;
            if (arguments.Count == 1)
            {
                if (string.Equals(arguments[0].StringValue, QuanArrayKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    traceIndex = 0;
                }
            }
            else if (arguments.Count == 2)
            {
                if (string.Equals(arguments[0].StringValue, ConfArrayKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    traceIndex = (int)arguments[1].NumericValue;
                }
            }

            return new ReportValue(new MsExtractionParameterReportObject(Component, traceIndex));
        }


        /// <summary>
        /// Returns the component's 1-based position in its component list when the list is sorted
        /// with PeakIdentificationComparer; for example a sorted index of 0 is reported as 1.
        /// </summary>
        private ReportValue ComputeNumber()
        {
            int pos = -1;
            if (Component != null)
            {
                IComponentList componentList = ComponentList;
                if (componentList != null)
                {
                    pos = ReportUtilities.IndexWhenSortedOf(componentList, Component, PeakIdentificationComparer.Instance);
                }
            }
            // Both a missing component list and a component that is not found in it leave pos at
            // -1 and produce the same error.
            if (pos == -1)
            {
                return ReportUtilities.Error(ComponentVariableResources.ERR_COMPONENT_NOT_PART_OF_PROCESSINGMETHOD);
            }
            return new ReportValue((pos + 1));
        }


        /// <summary>
        /// Handles variables that every peak identification supports. It returns null, not an
        /// error, for ids it does not know, which tells GetValue to continue with the
        /// component-only variables.
        /// </summary>
        private ReportValue TryComputeComponentIndependentVariable(string id)
        {
            switch (id)
            {
                case "C0":
                    return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC0);
                case "C1":
                    return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC1);
                case "C2":
                    return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC2);
                case "C3":
                    return ReportUtilities.ToReportValue(PeakIdentification.CalibrationType.ManualC3);
                case "calibration_type":
                    return new ReportValue(PeakIdentification.CalibrationType.ToString());
                case "channel":
                    return new ReportValue(PeakIdentification.Channel.ToString(FormatInfo.DefaultFormat));
                case "comment":
                    return new ReportValue(PeakIdentification.Comment.ToString(FormatInfo.DefaultFormat));
                case "group":
                    return new ReportValue(PeakIdentification.Group);
                case ("integration_type"):
                // Both ids return the same integration text.
                case ("evaluation_type"):
                    return new ReportValue(PeakIdentification.Integration.ToString());
                case "name":
                    return new ReportValue(PeakIdentification.Name);
                case "response_factor":
                    return ReportUtilities.ToReportValue(PeakIdentification.Factor);
                case "window":
                    return ComputeWindow();
            }
            return null;
        }

        /// <summary>
        /// For a component this is the component's window text; otherwise it is built from the
        /// unidentified peak group as "start - end", with each time in its own ToString form.
        /// </summary>
        private ReportValue ComputeWindow()
        {
            if (Component != null)
            {
                return new ReportValue(Component.Window.ToString());
            }
            string startTime = UnidentifiedPeakGroup.StartTime.ToString();
            string endTime = UnidentifiedPeakGroup.EndTime.ToString();
            return new ReportValue(string.Format("{0} - {1}", startTime, endTime));
        }


        /// <summary>
        /// Resolves an id as a custom field: first by its exact name, then by its "user_"-prefixed
        /// form. It returns an unknown-variable error, never null, when neither matches.
        /// </summary>
        private static ReportValue TryComputeCustomFieldReportValue(ICustomFieldValueCollection values, string identifier)
        {
            ReportValue reportValue = ReportUtilities.TryGetReportValue(values, identifier);
            if (reportValue == null)
            {
                reportValue = TryComputeCm6UDCReportValue(values, identifier);
            }
            if (reportValue == null)
            {
                return UnknownVariableError(ComponentVariableResources.NAME_COMPONENT_CATEGORY, identifier);
            }
            return reportValue;
        }


        /// <summary>
        /// Supports identifiers with a "user_" prefix by removing it and looking up the rest; for
        /// example "user_Lot" is looked up as "Lot". The prefix test is ordinal, so it is
        /// case-sensitive, and other identifiers give null.
        /// </summary>
        private static ReportValue TryComputeCm6UDCReportValue(ICustomFieldValueCollection values, string identifier)
        {
            ReportValue reportValue = null;
            if (identifier.StartsWith("user_", StringComparison.Ordinal))
            {
                string cm6Identfier = identifier.Substring("user_".Length);
                reportValue = ReportUtilities.TryGetReportValue(values, cm6Identfier);
            }
            return reportValue;
        }


        /// <summary>
        /// Returns the component's amount for a concentration level chosen by the arguments. With
        /// no arguments the level comes from the current injection; a number picks the n-th sorted
        /// level; a keyword selects min/max over all levels, a named column, or an injection found
        /// by name or position; any other string is treated as a level short name.
        /// </summary>
        private ReportValue ComputeAmount(IReportVariableArguments arguments)
        {
            if (arguments.Count == 0)
            {
                return GetAmountForInjection(Injection, null);
            }
            // A numeric first argument is resolved by GetConcentrationLevelName; the injection
            // passed is null because that method only uses it when there are no arguments, which
            // is ruled out here.
            if (arguments[0].IsNumeric)
            {
                Errorable<string> nameResult = GetConcentrationLevelName(arguments, null, ProcessingMethod);
                if (nameResult.HasError)
                {
                    return nameResult.ToReportValue();
                }

                string levelName = nameResult.Value;
                return GetAmountByShortName(levelName);
            }

            // An empty string is the default, and it falls through the switch to the level
            // short-name branch below.
            string concentration = ReportUtilities.GetStringEnumArgument(arguments, 0, "");
            switch (concentration)
            {
                case "min":
                    // Infinity seeds ensure the first real amount always replaces the seed.
                    return GetExtremalAmount(double.PositiveInfinity, Math.Min);
                case "max":
                    return GetExtremalAmount(double.NegativeInfinity, Math.Max);
                case "columnname":
                    string columnName = ReportUtilities.GetStringArgument(arguments, 1, 2);
                    return GetAmountByShortName(columnName);
                case "samplename":
                case "injectionname":
                    string injectionName = ReportUtilities.GetStringArgument(arguments, 1, 2);
                    // Injection names are compared case-insensitively with the current culture,
                    // and the first match in the sequence is used; no match leads to an
                    // invalid-parameter error naming the text given.
                    IInjection injectionByName = TryGetInjection(i => string.Compare(i.Name, injectionName, StringComparison.CurrentCultureIgnoreCase) == 0);
                    return GetAmountForInjection(injectionByName, injectionName);
                case "position":
                    string position = ReportUtilities.GetStringArgument(arguments, 1, 2);
                    // Positions are matched by Equals against the position text given, so no case
                    // folding is applied here.
                    IInjection injectionByPosition = TryGetInjection(i => i.Position.Value.Equals(position));
                    return GetAmountForInjection(injectionByPosition, position);
            }

            // The raw first argument is taken as the level short name; it must exist in the
            // processing method's concentration level collection before its amount is read.
            string level = arguments[0].StringValue;
            IProcessingMethod processingMethod = ProcessingMethod;
            if (processingMethod == null)
            {
                return ReportUtilities.Error(ProcessingMethodVariableResources.ERR_NO_PROCESSING_METHOD);
            }
            // This check rejects names that are not concentration levels of the method, before the
            // component's values are searched.
            IField levelField = processingMethod.Components.ConcentrationLevelCollection.GetByShortName(level);
            if (levelField == null)
            {
                return InvalidParameterValueError(concentration);
            }
            return GetAmountByShortName(level);
        }

        /// <summary>
        /// Folds the selector over all component concentration values that hold a number, skipping
        /// empty ones. For example, with values 3, empty and 5 and Math.Min, the result is 3; if no
        /// value holds a number the result stays NaN.
        /// </summary>
        private ReportValue GetExtremalAmount(double init, Func<double, double, double> selector)
        {
            double result = double.NaN;
            double valueToCompare = init;
            foreach (var customFieldValue in Component.ConcentrationValues)
            {
                // Each concentration value is cast to NumericValue, so every entry is expected to
                // be numeric.
                var amount = (NumericValue) customFieldValue.Value;
                if (amount.Value != null)
                {
                    valueToCompare = selector(valueToCompare, amount.Value.Value);
                    // result is only written when an actual value was seen, which keeps it NaN for
                    // an all-empty collection instead of returning the infinite seed.
                    result = valueToCompare;
                }
            }
            return new ReportValue(result);
        }

        /// <summary>
        /// Searches the injections of the sequence that belongs to the processing method and
        /// returns the first that satisfies the predicate, or null.
        /// </summary>
        private IInjection TryGetInjection(Func<IInjection, bool> predicate)
        {
            ISequence sequence = ReportUtilities.GetSequence(ProcessingMethod);
            return sequence.Injections.FirstOrDefault(predicate);
        }

        /// <summary>
        /// parameterValue tells the two null cases apart: a lookup by name or position that found
        /// nothing reports an invalid value for the text given, while a missing report injection
        /// reports no injection.
        /// </summary>
        private ReportValue GetAmountForInjection(IInjection injection, string parameterValue)
        {
            if (injection == null)
            {
                if (!String.IsNullOrEmpty(parameterValue))
                {
                    return InvalidParameterValueError(parameterValue);
                }
                return ReportUtilities.Error(ComponentVariableResources.ERR_NO_INJECTION);
            }
            // The injection's concentration level short name selects which concentration value of
            // the component is returned.
            return GetAmountByShortName(injection.ConcentrationLevel.Value);
        }

        /// <summary>
        /// Shared final step of every amount lookup; a short name without a matching concentration
        /// value produces an error that names it.
        /// </summary>
        private ReportValue GetAmountByShortName(string name)
        {
            var result = ReportUtilities.TryGetReportValue(Component.ConcentrationValues, name);
            if (result == null)
            {
                result = ReportUtilities.Error(ComponentVariableResources.ERR_NO_CUSTOM_FIELD_FOR_NAME, name);
            }
            return result;
        }

        /// <summary>
        /// Returns the component's retention time. With no argument, or "abs", it gives the
        /// absolute retention time as a number; "text" needs a digit count as second argument and
        /// returns formatted text; any other keyword is an unknown-argument error.
        /// </summary>
        private ReportValue ComputeRetentionTime(string id, IReportVariableArguments arguments)
        {
            string concentration = ReportUtilities.GetStringEnumArgument(arguments, 0, "abs");
            switch (concentration)
            {
                case "abs":
                    if (!Component.Retention.AbsoluteRetentionTime.HasValue)
                    {
                        return new ReportValue(ExceptionCantEvaluateVariable(id));
                    }
                    return new ReportValue(Component.Retention.AbsoluteRetentionTime.Value);
                case "text":
                    // The "text" form requires exactly two arguments, the keyword and the number
                    // of decimal digits.
                    if (arguments.Count != 2)
                    {
                        return new ReportValue(FormulaEvaluationException.WrongParameterCount(id, 2));
                    }
                    if (!arguments[1].IsNumeric)
                    {
                        return new ReportValue(new FormulaEvaluationException(String.Format(ComponentVariableResources.ERROR_NO_NUMERIC_ARGUMENT, arguments[1])));
                    }
                    // The digit count is truncated toward zero; for example 2.9 gives 2 decimals.
                    int numberDecimalDigits = (int)arguments[1].NumericValue;
                    string s = RetentionTimeText(Component, numberDecimalDigits);
                    // An empty text, for instance an absolute-time retention without a time value,
                    // is reported as a variable that cannot be evaluated.
                    if (String.IsNullOrEmpty(s))
                    {
                        return new ReportValue(ExceptionCantEvaluateVariable(id));
                    }
                    return new ReportValue(s);
            }
            return new ReportValue(new FormulaEvaluationException(String.Format(ComponentVariableResources.ERR_UNKNOWN_ARGUMENT, arguments[0])));
        }


        /// <summary>
        /// Wraps a localized "cannot evaluate" message, formatted with the current culture, into
        /// the exception type that the report values carry.
        /// </summary>
        private FormulaEvaluationException ExceptionCantEvaluateVariable(string varID)
        {
            string text = String.Format(CultureInfo.CurrentCulture, ComponentVariableResources.ERROR_CANT_EVALUATE_VAR, varID);
            return new FormulaEvaluationException(text);
        }

        /// <summary>
        /// Formats the retention for display. Absolute times are formatted as numbers with the
        /// requested decimals; every other interpretation uses the retention's own text form.
        /// </summary>
        private string RetentionTimeText(IComponent component, int numberDecimalDigits)
        {
            IRetention rt = component.Retention;
            string s = String.Empty;
            switch (rt.Interpretation)
            {
                case RetentionInterpretation.AbsoluteTime:
                    // The current culture's number format is cloned so its digit count can be
                    // changed without touching the shared culture object; for example with 2
                    // digits and a time of 1234.5, an en-US culture gives "1,234.50".
                    var nfi = (NumberFormatInfo) CultureInfo.CurrentCulture.NumberFormat.Clone();
                    nfi.NumberDecimalDigits = numberDecimalDigits;
                    // A missing time leaves the text empty, which the caller turns into an error.
                    if (rt.Time.Value != null)
                    {
                        s = String.Format(nfi, "{0:N}", rt.Time.Value.Value);
                    }
                    break;
                default:
                    s = rt.ToString();
                    break;
            }
            return s;
        }

        /// <summary>
        /// Turns formula arguments into a concentration level short name. With no arguments the
        /// injection's level is used; a numeric argument is a 1-based index into the sorted levels;
        /// a string is looked up as a short name. Problems come back as an Errorable error, and
        /// only a null argument list throws.
        /// </summary>
        internal static Errorable<string> GetConcentrationLevelName(IReportVariableArguments arguments, IInjection injection, IProcessingMethod processingMethod)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }
            string levelName;
            if (arguments.Count < 1)
            {
                if (injection == null)
                {
                    return Errorable<string>.CreateError(ComponentVariableResources.ERR_NO_INJECTION);
                }
                levelName = injection.ConcentrationLevel.Value;
            }
            else
            {
                if (processingMethod == null)
                {
                    return Errorable<string>.CreateError(PeakVariableResources.ERR_NO_PROCESSING_METHOD);
                }
                IConcentrationLevelCollection levels = processingMethod.Components.ConcentrationLevelCollection;
                IField levelField;
                if (arguments[0].IsNumeric)
                {
                    // The index is rounded with Math.Round's default to-even rule, so 2.4 gives 2
                    // and 2.5 also gives 2; the result must lie between 1 and the number of
                    // levels.
                    int index = (int)Math.Round(arguments[0].NumericValue);
                    if (index < 1 || index > levels.Count)
                    {
                        return Errorable<string>.CreateError(string.Format(ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, arguments[0].NumericValue));
                    }
                    var sortedLevels = levels.GetSortedLevels().ToList();
                    // The index counts from 1 in the formula and from 0 in the list, so level 1 is
                    // the first sorted level.
                    levelField = sortedLevels[index - 1];
                }
                else
                {
                    string parameter2 = ReportUtilities.GetStringEnumArgument(arguments, 0, String.Empty);
                    // An empty or missing string argument is rejected before any lookup.
                    if (String.IsNullOrEmpty(parameter2))
                    {
                        return Errorable<string>.CreateError(string.Format(CultureInfo.CurrentCulture, ReportUtilityResources.ERR_INVALID_PARAMETER_VALUE, parameter2));
                    }
                    levelField = levels.GetByShortName(parameter2);
                }
                // Reached when a short name has no matching level; index lookups are already
                // range-checked above.
                if (levelField == null)
                {
                    return Errorable<string>.CreateError(ReportUtilityResources.ERR_VALUE_NOTSET);
                }
                levelName = levelField.ShortName;
            }
            return new Errorable<string>(levelName);
        }

        /// <summary>
        /// Returns the tolerance of the component for the level chosen by the arguments, using the
        /// report injection when no level argument is given.
        /// </summary>
        private ReportValue ComputeLevelTolerance(IReportVariableArguments arguments)
        {
            IComponent component = Component;
            if (component == null)
            {
                return ReportUtilities.Error(ComponentVariableResources.ERR_NO_COMPONENT);
            }

            Errorable<string> nameResult = GetConcentrationLevelName(arguments, Injection, ProcessingMethod);
            if (nameResult.HasError)
            {
                return nameResult.ToReportValue();
            }
            string levelName = nameResult.Value;

            double value;
            string reason;
            // A failed lookup with a reason becomes an error, while a failure without a reason
            // yields an empty text, so the report shows a blank rather than an error.
            if (!PeakReportHelper.TryGetLevelTolerance(component, levelName, out value, out reason))
            {
                if (!String.IsNullOrEmpty(reason))
                {
                    return ReportUtilities.Error(reason);
                }
                return new ReportValue(String.Empty);
            }

            return new ReportValue(value);
        }

        /// <summary>
        /// Returns the lower or upper end of the amount range expected for the chosen level under
        /// its tolerance; low selects the minimum. Level choice and failure handling match
        /// ComputeLevelTolerance.
        /// </summary>
        private ReportValue ComputeLevelToleranceAmount(IReportVariableArguments arguments, bool low)
        {
            IComponent component = Component;
            if (component == null)
            {
                return ReportUtilities.Error(ComponentVariableResources.ERR_NO_COMPONENT);
            }

            Errorable<string> nameResult = GetConcentrationLevelName(arguments, Injection, ProcessingMethod);
            if (nameResult.HasError)
            {
                return nameResult.ToReportValue();
            }
            string levelName = nameResult.Value;

            double value;
            string reason;
            if (!PeakReportHelper.TryGetLevelTolerance(component, levelName, out value, out reason))
            {
                if (!String.IsNullOrEmpty(reason))
                {
                    return ReportUtilities.Error(reason);
                }
                return new ReportValue(String.Empty);
            }

            // The range is computed from the component, the tolerance just found and the level
            // name, so the tolerance must be resolved first.
            Range expectedRange = PeakReportHelper.GetLevelToleranceExpectedAmountRange(component, value, levelName);

            double result = low ? expectedRange.Minimum : expectedRange.Maximum;

            return new ReportValue(result);
        }
    }
}
