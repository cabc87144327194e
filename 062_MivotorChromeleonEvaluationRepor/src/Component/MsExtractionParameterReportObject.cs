/*
 * Answers report-formula variables about the MS extraction parameters of one component's mass
 * trace. GetValue resolves an identifier and hands it to one Create…ReportValue method. Each of
 * these methods checks the chain of settings it needs and returns a localized error value at the
 * first missing link. Per-trace values come from the MassTraceSettings property, which repeats its
 * lookup by trace number on each access. Window and time values come from the component's
 * extraction window, through helpers that also take the component. Filter-based values parse the
 * auto-filter string into a ScanDefinition each time they are requested.
 */
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ExtractionParameters;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.CommonCore.Data;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    /// <summary>
    /// Keeps only the component and the trace number and caches nothing, so every value reflects
    /// the component's settings at the moment GetValue or GetDefaultValue is called.
    /// </summary>
    public class MsExtractionParameterReportObject : ReportObjectBase
    {
        /// <summary>
        /// May be null. GetValue and GetDefaultValue report ERR_NO_COMPONENT for a null component
        /// rather than reading through it.
        /// </summary>
        private readonly IComponent m_Component;
        /// <summary>
        /// Selects which entry of the component's mass trace settings the per-trace variables
        /// describe.
        /// </summary>
        private readonly int m_TraceNumber;

        /// <summary>
        /// Stores both arguments without checking them; a null component is reported later as an
        /// error value.
        /// </summary>
        public MsExtractionParameterReportObject(IComponent component, int traceNumber)
        {
            m_Component = component;
            m_TraceNumber = traceNumber;
        }

        private int TraceNumber
        {
            get { return m_TraceNumber; }
        }

        private IComponent Component
        {
            get { return m_Component; }
        }

        private IMassTraceExtractionSettings MassTraceExtractionSettings
        {
            get { return Component.MassTraceExtractionSettings; }
        }

        /// <summary>
        /// Null when there is no component, no extraction settings or an empty settings list.
        /// Otherwise it is the result of the lookup by TraceNumber, which every caller still checks
        /// for null. Nothing is cached, so each Create method repeats the lookup every time it
        /// reads this property.
        /// </summary>
        private IMassTraceSettings MassTraceSettings
        {
            get
            {
                IMassTraceSettings massTraceSettings = null;

                if (Component != null && Component.MassTraceExtractionSettings != null)
                {
                    var massTraceSettingsList = Component.MassTraceExtractionSettings.MassTraceSettingsList;

                    // Skips the lookup entirely when the component has no trace settings.
                    if (massTraceSettingsList.Any())
                    {
                        massTraceSettings = MsHelper.TryGetMassTraceSettingsByTraceNumber(Component.MassTraceExtractionSettings, TraceNumber);
                    }
                }

                return massTraceSettings;
            }
        }

        /// <summary>
        /// Null when the component or its extraction settings are missing, so the window-based
        /// methods need only one null check.
        /// </summary>
        private IMassTraceExtractionWindow MassTraceExtractionWindow
        {
            get
            {
                if (Component != null && Component.MassTraceExtractionSettings != null)
                {
                    return Component.MassTraceExtractionSettings.ExtractionWindow;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the raw auto-filter string. Only null is rejected here, so an empty filter comes
        /// back as an empty value. The precursor and collision-energy methods report an empty
        /// filter as ERR_NoAutoFilter.
        /// </summary>
        private ReportValue CreateFilterReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.SignalExtraction == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSignalExtractionParameters);
            }

            if (MassTraceSettings.SignalExtraction.AutoFilter == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoAutoFilter);
            }

            return new ReportValue(MassTraceSettings.SignalExtraction.AutoFilter);
        }

        private ReportValue CreatePrecursorMassReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.SignalExtraction == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSignalExtractionParameters);
            }

            // Empty is rejected as well as null because the string is parsed next.
            if (string.IsNullOrEmpty(MassTraceSettings.SignalExtraction.AutoFilter))
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoAutoFilter);
            }

            // Only entry 0 of Precursors is used. For a filter whose Precursors list has two
            // entries, only the first entry's Mass is reported.
            ScanDefinition scanDefinition = ScanDefinition.FromString(MassTraceSettings.SignalExtraction.AutoFilter);

            // Guards the [0] index below, so a filter with no precursors becomes ERR_NoPrecursors.
            if (!scanDefinition.Precursors.Any())
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPrecursors);
            }

            return new ReportValue(scanDefinition.Precursors[0].Mass);
        }

        private ReportValue CreateCollisionEnergyReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.SignalExtraction == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSignalExtractionParameters);
            }

            if (string.IsNullOrEmpty(MassTraceSettings.SignalExtraction.AutoFilter))
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoAutoFilter);
            }

            // Same parse and first-precursor rule as the precursor mass, but this reports that
            // precursor's ActivationEnergy.
            ScanDefinition scanDefinition = ScanDefinition.FromString(MassTraceSettings.SignalExtraction.AutoFilter);

            if (!scanDefinition.Precursors.Any())
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPrecursors);
            }

            return new ReportValue(scanDefinition.Precursors[0].ActivationEnergy);
        }

        /// <summary>
        /// Chooses the text in order of preference: the explicit product mass ranges, then the
        /// ranges parsed from the auto-filter, else the TIC label. Example: with no product ranges
        /// and an empty filter, the value is the TIC label. With no product ranges and a filter
        /// holding one scan range, that range's Low and High are formatted by MassRangeHelper.
        /// </summary>
        private ReportValue CreateMassRangesReportvalue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.SignalExtraction == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSignalExtractionParameters);
            }

            MassRangeHelper massRangeHelper = new MassRangeHelper(3);
            // The fallback used when neither source below yields ranges.
            string massRangesValue = ExtractionParametersResources.EnumValue_TIC;

            IMsSignalExtraction signalExtraction = MassTraceSettings.SignalExtraction;

            // Product ranges win even if the auto-filter also holds ranges. They are converted by
            // building extraction parameters from the whole signal extraction and taking their
            // MassRanges.
            if (signalExtraction.ProductMassRanges.Any())
            {
                massRangesValue = massRangeHelper.ToLocalizedString(
                    MsSignalExtractionHelper.CreateParameters(signalExtraction).MassRanges);
            }
            else if (!string.IsNullOrEmpty(signalExtraction.AutoFilter))
            {
                ScanDefinition scanDefinition = ScanDefinition.FromString(signalExtraction.AutoFilter);

                // A filter that parses to zero ranges keeps the TIC label rather than formatting
                // an empty list.
                if (scanDefinition.Ranges.Count > 0)
                {
                    massRangesValue = massRangeHelper.ToLocalizedString(
                        from range in scanDefinition.Ranges
                        select new MassRange(range.Low, range.High));
                }
            }

            return new ReportValue(massRangesValue);
        }

        /// <summary>
        /// Treats smoothing whose algorithm is None the same as no smoothing at all. The algorithm
        /// and use-default variables instead report those settings as they are.
        /// </summary>
        private ReportValue CreateNumberOfSmoothingPointsReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.Smoothing == null || MassTraceSettings.Smoothing.UsedAlgorithm == SmoothingAlgorithm.None)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSmoothing);
            }

            // Reads the point count through its two nested Value levels.
            return new ReportValue(MassTraceSettings.Smoothing.NumberOfPoints.Value.Value);
        }

        /// <summary>
        /// Reports the trace-level UseDefaultSmoothing flag, but only when a Smoothing object
        /// exists. Its error uses the NoSmoothing_EvaluationResult text rather than
        /// ERR_NoSmoothing. An algorithm of None is not an error here.
        /// </summary>
        private ReportValue CreateUseDefaultSmoothingReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.Smoothing == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.NoSmoothing_EvaluationResult);
            }

            return new ReportValue(MassTraceSettings.UseDefaultSmoothing);
        }

        private ReportValue CreateSmoothingAlgorithmReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.Smoothing == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.NoSmoothing_EvaluationResult);
            }

            // Reports the enum name rather than a localized label, for example "None" when no
            // algorithm is used.
            return new ReportValue(MassTraceSettings.Smoothing.UsedAlgorithm.ToString());
        }

        private ReportValue CreateTraceTypeReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.SignalExtraction == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoSignalExtractionParameters);
            }

            string traceTypeValue;

            // MultiMass is shown with the mass-range label, and TotalIon shares the TIC label used
            // by the massRanges fallback. Any other enum value returns ERR_UnknownSignalType
            // instead of a label.
            switch (MassTraceSettings.SignalExtraction.TraceType)
            {
                case MSTraceType.BasePeak:
                    traceTypeValue = ExtractionParametersResources.EnumValue_BasePeak;
                    break;
                case MSTraceType.Fragment:
                    traceTypeValue = ExtractionParametersResources.EnumValue_Fragment;
                    break;
                case MSTraceType.MultiMass:
                    traceTypeValue = ExtractionParametersResources.EnumValue_MassRange;
                    break;
                case MSTraceType.TotalIon:
                    traceTypeValue = ExtractionParametersResources.EnumValue_TIC;
                    break;
                default:
                    return ReportUtilities.Error(ExtractionParametersResources.ERR_UnknownSignalType);
            }

            return new ReportValue(traceTypeValue);
        }

        /// <summary>
        /// This and the other peak-ratio variables require only that PeakRatio exists. They report
        /// their values whether or not Enabled is set.
        /// </summary>
        private ReportValue CreateRatioEnabledReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.PeakRatio == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPeakRatio);
            }

            return new ReportValue(MassTraceSettings.PeakRatio.Enabled);
        }

        private ReportValue CreateIonCoelutionReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.PeakRatio == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPeakRatio);
            }

            // Unwraps two nested Value levels, as the target and window-width variables also do.
            return new ReportValue(MassTraceSettings.PeakRatio.IonCoelution.Value.Value);
        }

        private ReportValue CreateRatioWindowWidthReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.PeakRatio == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPeakRatio);
            }

            return new ReportValue(MassTraceSettings.PeakRatio.WindowWidth.Value.Value);
        }

        private ReportValue CreateRatioWindowTypeReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.PeakRatio == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPeakRatio);
            }

            // Reports the enum name via ToString, not a localized label.
            return new ReportValue(MassTraceSettings.PeakRatio.WindowType.ToString());
        }

        private ReportValue CreateTargetRatioReportValue()
        {
            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            if (MassTraceSettings.PeakRatio == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoPeakRatio);
            }

            return new ReportValue(MassTraceSettings.PeakRatio.Target.Value.Value);
        }

        /// <summary>
        /// The extraction-window variables need only the window, because the
        /// MassTraceExtractionWindow property already turns a missing component or missing settings
        /// into null.
        /// </summary>
        private ReportValue CreateUseRetentionTimeReportValue()
        {
            if (MassTraceExtractionWindow == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceExtractionWindow);
            }

            return new ReportValue(MassTraceExtractionWindow.UseRetentionTime);
        }

        private ReportValue CreateExtractionTimeReportValue()
        {
            if (MassTraceExtractionWindow == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceExtractionWindow);
            }

            // The effective time is computed by the helper from both the window and the component,
            // not read directly from the window.
            return new ReportValue(MassTraceExtractionWindowHelper.EffectiveExtractionTime(MassTraceExtractionWindow, Component));
        }

        private ReportValue CreateUseRetentionWindowReportValue()
        {
            if (MassTraceExtractionWindow == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceExtractionWindow);
            }

            return new ReportValue(MassTraceExtractionWindow.UseRetentionWindow);
        }

        private ReportValue CreateExtractionWindowReportValue()
        {
            if (MassTraceExtractionWindow == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceExtractionWindow);
            }

            return new ReportValue(MassTraceExtractionWindowHelper.EffectiveExtractionWindow(MassTraceExtractionWindow, Component));
        }

        /// <summary>
        /// Start and end each evaluate the range on their own, so a report that asks for both runs
        /// EvaluateRange twice. This method reports the range's Minimum and the end-time method
        /// reports its Maximum.
        /// </summary>
        private ReportValue CreateStartTimeReportValue()
        {

            if (MassTraceExtractionWindow == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceExtractionWindow);
            }

            var range = MassTraceExtractionWindowHelper.EvaluateRange(MassTraceExtractionWindow, Component);

            return new ReportValue(range.Minimum);
        }

        private ReportValue CreateEndTimeReportValue()
        {

            if (MassTraceExtractionWindow == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceExtractionWindow);
            }

            var range = MassTraceExtractionWindowHelper.EvaluateRange(MassTraceExtractionWindow, Component);

            return new ReportValue(range.Maximum);
        }

        /// <summary>
        /// All instances share the category's NeutralInstance as their description.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return MsExtractionParameterReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Returns the helper's short description of the trace settings after the same component
        /// and settings checks that the variables use.
        /// </summary>
        public override ReportValue GetDefaultValue()
        {
            if (Component == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NO_COMPONENT);
            }

            if (MassTraceSettings == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NoMassTraceSetting);
            }

            return new ReportValue(MassTraceSettingsHelper.GetShortDescription(MassTraceSettings));
        }

        /// <summary>
        /// A null component is caught before the identifier is resolved, so even an unknown
        /// identifier yields ERR_NO_COMPONENT.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            if (Component == null)
            {
                return ReportUtilities.Error(ExtractionParametersResources.ERR_NO_COMPONENT);
            }

            // The cast throws InvalidCastException if NeutralInstance is not this category type.
            // The id it resolves is matched against the exact-cased case labels below.
            var category = (MsExtractionParameterReportCategory)MsExtractionParameterReportCategory.NeutralInstance;

            switch (category.GetIdCaseInsensitively(identifier))
            {
                case "filter":
                    return CreateFilterReportValue();

                case "precursorMass":
                    return CreatePrecursorMassReportValue();

                case "collisionEnergy":
                    return CreateCollisionEnergyReportValue();

                case "massRanges":
                    return CreateMassRangesReportvalue();

                case "nSmoothingPoints":
                    return CreateNumberOfSmoothingPointsReportValue();

                case "smoothingAlgorithm":
                    return CreateSmoothingAlgorithmReportValue();

                case "traceType":
                    return CreateTraceTypeReportValue();

                case "extractionWindow":
                    return CreateExtractionWindowReportValue();

                case "extractionTime":
                    return CreateExtractionTimeReportValue();

                case "targetRatio":
                    return CreateTargetRatioReportValue();

                case "ratioWindowType":
                    return CreateRatioWindowTypeReportValue();

                // "ratioWindow" reports the window width, while "ratioWindowType" reports the
                // window type.
                case "ratioWindow":
                    return CreateRatioWindowWidthReportValue();

                case "ionCoelution":
                    return CreateIonCoelutionReportValue();

                case "useDefaultSmoothing":
                    return CreateUseDefaultSmoothingReportValue();

                case "useRetentionTime":
                    return CreateUseRetentionTimeReportValue();

                case "useRetentionWindow":
                    return CreateUseRetentionWindowReportValue();

                case "ratioEnabled":
                    return CreateRatioEnabledReportValue();

                case "startTime":
                    return CreateStartTimeReportValue();

                case "endTime":
                    return CreateEndTimeReportValue();

                // An unmatched identifier produces the standard unknown-variable error, which
                // names this category and carries the identifier as it was passed in.
                default:
                    return UnknownVariableError(
                        ExtractionParametersResources.Name_MsExtractionParamsReportCategory, identifier);
            }
        }
    }
}
