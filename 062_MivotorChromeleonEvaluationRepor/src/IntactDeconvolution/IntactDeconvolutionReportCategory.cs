using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.IntactDeconvolutionData.Parameters;
using Brimerel.Chromeleon.IntactDeconvolutionData.Results;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    /// <summary>
    /// Report object that exposes the chromatogram parameters of the intact deconvolution
    /// settings in the processing method of a given injection.
    /// </summary>
    public class ChromatogramParameterReportObject : ReportObjectBase
    {
        private IInjection Injection { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChromatogramParameterReportObject(IInjection injection)
        {
            // The injection is required. Every value is read through it when a formula is
            // evaluated.
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }

            Injection = injection;
        }

        /// <summary>
        /// Gets the chromatogram parameters.
        /// </summary>
        /// <value>The chromatogram parameters.</value>
        /// <returns>Null if injection or processing method is null.</returns>
        private ChromatogramParameters ChromatogramParameters
        {
            get
            {
                // Returns null when there is no processing method, so GetValue can report a
                // readable error instead of throwing.
                var processingMethod = Injection == null ? null : Injection.ProcessingMethod;
                if (processingMethod == null)
                {
                    return null;
                }
                // The parameters are fetched anew on each access, so a report reflects the
                // method's current settings.
                var intactParameters = processingMethod.GetIntactDeconvolutionParameters();
                return intactParameters.ChromatogramParameters;
            }
        }
        /// <inheritdoc />
        public override IReportObjectDescription Description
        {
            // All instances share one category description, so the set of available variables does
            // not depend on the injection.
            get { return ChromatogramParameterReportCategory.NeutralInstance; }
        }

        /// <inheritdoc />
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // The parameters are read once per call. While they are missing, every identifier gets
            // the same error, including unknown ones.
            var parameters = ChromatogramParameters;
            if (parameters == null)
            {
                return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoChromatogramParameters);
            }

            switch (identifier)
            {
                // These strings are the names that report formulas use. Renaming one breaks any
                // saved formula that refers to it.
                case "restrictedTime":
                    return new ReportValue(parameters.RestrictedTime);
                case "rangeDisplayType":
                    // Enum values are reported by their member names, so renaming an enum member
                    // changes the report text.
                    return new ReportValue(parameters.RangeDisplayType.ToString());
                case "startTime":
                    return new ReportValue(parameters.StartTime);
                case "endTime":
                    return new ReportValue(parameters.EndTime);
                case "startScanNumber":
                    // The cast selects the double overload, so scan numbers are reported as
                    // numeric values. For example, scan 120 becomes 120.0.
                    return new ReportValue((double)parameters.StartScanNumber);
                case "endScanNumber":
                    return new ReportValue((double)parameters.EndScanNumber);
                case "chromatogramType":
                    return new ReportValue(parameters.ChromatogramType.ToString());
                case "isHighSensitivity":
                    return new ReportValue(parameters.IsHighSensitivity);
                case "relativeIntensityThreshold":
                    return new ReportValue(parameters.RelativeIntensityThreshold);
                case "massRangeLow":
                    return new ReportValue(parameters.MassRangeLow);
                case "massRangeHigh":
                    return new ReportValue(parameters.MassRangeHigh);
                default:
                    // An unknown identifier comes back as a value that carries the exception
                    // rather than being thrown, so one bad formula does not abort the rest of the
                    // report.
                    return new ReportValue(new UnknownReportVariableException(identifier));
            }
        }
    }

    /// <summary>
    /// Category that handles report variables related to the Intact Protein Deconvolution extension
    /// </summary>
    public sealed class IntactDeconvolutionReportCategory : ReportCategory
    {
        /// <summary>
        /// Component report variable id for extracting information about a particular component.
        /// This is an indexed report variable and it needs a component identifier parameter.
        /// </summary>
        public const string ComponentId = "ipdComponent";

        /// <summary>
        /// Component count report variable id.
        /// </summary>
        public const string ComponentCountId = "componentCount";

        /// <summary>
        /// Chromatogram parameters report variable collection identifier.
        /// </summary>
        public const string ChromatogramParameterId = "chromatogram";
        /// <summary>
        /// These identifiers name the parameter collections in report formulas. Changing any of
        /// them breaks saved formulas.
        /// </summary>
        public const string ReSpectPrameterId = "reSpect";
        public const string XtractPrameterId = "xtract";
        public const string MulticonsensusMergeParameterId = "multiconsensusMerge";
        public const string SlidingWindowParameterId = "slidingWindow";

        /// <summary/>
        private static IntactDeconvolutionReportCategory s_NeutralInstance;

        /// <summary />
        private IntactDeconvolutionReportCategory()
            : base(IntactDeconvolutionResources.CategoryName, HelpTopicId.IntactDeconvolution)
        {
            // The count is a plain number shown without decimals and without a unit, for example
            // "3".
            AddVariableDescription(
                ComponentCountId,
                IntactDeconvolutionResources.ComponentCount_Name,
                IntactDeconvolutionResources.ComponentCount_Header,
                ReportValue.ValueType.Number, "\"\"", "0",
                NoParameters, HelpTopicId.IntactDeconvolutionComponentCount);

            // Built before the registration below because the component variable needs it.
            var parameterDescription = CreateParameterDescription();
            // This is a nested category whose variables are resolved by
            // IntactDeconvolutionComponentReportCategory. The component number parameter picks the
            // component.
            AddVariableDescription(
                ComponentId,
                IntactDeconvolutionResources.Component_Name,
                IntactDeconvolutionResources.Component_Header,
                IntactDeconvolutionComponentReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, parameterDescription, HelpTopicId.IntactDeconvolutionComponent);

            // The parameter collections are nested categories with no parameters. Each one is
            // described by the neutral instance of its own category.
            AddVariableDescription(ChromatogramParameterId, IntactDeconvolutionResources.ChromatogramParameters_Name,
                IntactDeconvolutionResources.ChromatogramParameters_Header, ChromatogramParameterReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.IntactDeconvolutionChromatogramParameters);

            AddVariableDescription(ReSpectPrameterId, IntactDeconvolutionResources.ReSpectParameters_Name,
                IntactDeconvolutionResources.ReSpectParameters_Header, ReSpectParameterReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.IntactDeconvolutionReSpectParameters);

            AddVariableDescription(XtractPrameterId, IntactDeconvolutionResources.XtractParameters_Name,
                IntactDeconvolutionResources.XtractParameters_Header, XtractParameterReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.IntactDeconvolutionXtractParameters);

            AddVariableDescription(MulticonsensusMergeParameterId, IntactDeconvolutionResources.MulticonsensusMergeParameters_Name,
                IntactDeconvolutionResources.MulticonsensusMergeParameters_Header, MulticonsensusMergeParameterReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.IntactDeconvolutionMulticonsensusMergeParameters);

            AddVariableDescription(SlidingWindowParameterId, IntactDeconvolutionResources.SlidingWindowParameters_Name,
                IntactDeconvolutionResources.SlidingWindowParameters_Header, SlidingWindowParameterReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.IntactDeconvolutionSlidingWindowParameters);
        }

        /// <summary>
        /// The neutral instance used to construct a report object in the absence of a real object instances.
        /// Do not use this for anything else bump.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // Created on first access. The private constructor registers every variable
                // description, so this happens once per instance.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new IntactDeconvolutionReportCategory();
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// This category has a parameter the index of a <see cref="Component"/>.
        /// </summary>
        /// <returns>parameter description for indexed variables</returns>
        private static IReportVariableParameterDescription CreateParameterDescription()
        {
            // Exactly one parameter, the component number, is required and allowed. The
            // ipdComponent variable cannot be evaluated without it.
            return new ReportVariableParameterDescription(1, 1)
            {
                ParameterContainerType = typeof(ComponentNumberParameterDescription),
                EditorControlType = typeof(AutoParameterEditorControl)
            };
        }
    }

    /// <summary>
    /// Category that hanldes details of components detected by Intact Protein Deconvolution algorithm.
    /// </summary>
    public sealed class IntactDeconvolutionComponentReportCategory : ReportCategory
    {
        /// <summary>
        /// Component idenfier report variable Id.
        /// </summary>
        public const string ComponentId = "componentId";

        /// <summary>
        /// Mass report variable Id.
        /// </summary>
        public const string MassId = "mass";

        /// <summary>
        /// Mass percent CV report variable Id.
        /// </summary>
        public const string MassPercentCvId = "massPercentCv";

        /// <summary>
        /// Fractional abundance report variable Id.
        /// </summary>
        public const string FractionalAbundanceId = "fractionalAbundance";

        /// <summary>
        /// Relative abundance report variable Id.
        /// </summary>
        public const string RelativeAbundanceId = "relativeAbundance";

        /// <summary>
        /// RT range low report variable Id.
        /// </summary>
        public const string RtRangeLowId = "rtRangeLow";

        /// <summary>
        /// RT range high report variable Id.
        /// </summary>
        public const string RtRangeHighId = "rtRangeHigh";

        /// <summary>
        /// Start RT report variable Id.
        /// </summary>
        public const string StartRtId = "startRt";

        /// <summary>
        /// End RT report variable Id.
        /// </summary>
        public const string EndRtId = "endRt";

        /// <summary>
        /// Apex RT report variable Id.
        /// </summary>
        public const string ApexRtId = "apexRt";

        /// <summary>
        /// Apex RT percent CV report variable Id.
        /// </summary>
        public const string ApexRtPercentCvId = "apexRtPercentCv";

        /// <summary>
        /// Intensity report variable Id.
        /// </summary>
        public const string IntensityId = "intensity";

        /// <summary>
        /// Intensity percent CV report variable Id.
        /// </summary>
        public const string IntensityPercentCvId = "intensityPercentCv";

        /// <summary>
        /// Charge state count report variable Id.
        /// </summary>
        public const string ChargeStateCountId = "chargeStateCount";

        /// <summary>
        /// Detected interval count report variable Id.
        /// </summary>
        public const string DetectedIntervalCountId = "detectedIntervalCount";

        /// <summary>
        /// Scan range low report variable Id.
        /// </summary>
        public const string ScanRangeLowId = "scanRangeLow";

        /// <summary>
        /// Scan range high report variable Id.
        /// </summary>
        public const string ScanRangeHighId = "scanRangeHigh";

        /// <summary>
        /// Delta mass report variable Id.
        /// </summary>
        public const string DeltaMassId = "deltaMass";

        /// <summary>
        /// Protein name report variable Id.
        /// </summary>
        public const string ProteinNameId = "proteinName";

        /// <summary>
        /// Modification report variable Id.
        /// </summary>
        public const string ModificationId = "modification";

        /// <summary>
        /// Matched mass error report variable Id.
        /// </summary>
        public const string MatchedMassErrorId = "matchedMassError";

        /// <summary>
        /// Theoretical mass report variable Id.
        /// </summary>
        public const string TheoreticalMassId = "theoreticalMass";

        /// <summary>
        /// Drug load report variable Id.
        /// </summary>
        public const string DrugLoadId = "drugLoad";

        /// <summary>
        /// Average charge report variable Id.
        /// </summary>
        public const string AverageChargeId = "averageCharge";

        /// <summary>
        /// Charge state range low report variable Id.
        /// </summary>
        public const string ChargeStateRangeLowId = "chargeStateRangeLow";

        /// <summary>
        /// Charge state range high report variable Id.
        /// </summary>
        public const string ChargeStateRangeHighId = "chargeStateRangeHigh";

        /// <summary>
        /// Number of files observed report variable Id.
        /// </summary>
        public const string NumberOfFilesObservedId = "numberOfFilesObserved";

        /// <summary>
        /// Score report variable Id.
        /// </summary>
        public const string ScoreId = "score";

        /// <summary>
        /// Score percent CV report variable Id.
        /// </summary>
        public const string ScorePercentCvId = "scorePercentCv";

        /// <summary>
        /// Mass standard deviation report variable Id.
        /// </summary>
        public const string MassStdDevId = "massStdDev";

        /// <summary>
        /// Ppm standard deviation report variable Id.
        /// </summary>
        public const string PpmStdDevId = "ppmStdDev";

        /// <summary>
        /// Matched charges report variable collection Id.
        /// </summary>
        public const string MatchedChargesId = "matchedCharges";

        /// <summary>
        /// Condition report variable Id.
        /// </summary>
        public const string ConditionId = "condition";

        /// <summary>
        /// Instance of an category object.
        /// </summary>
        private static IntactDeconvolutionComponentReportCategory s_NeutralInstance;

        /// <summary />
        private IntactDeconvolutionComponentReportCategory()
            : base(IntactDeconvolutionResources.ComponentCategoryName, HelpTopicId.IntactDeconvolutionComponent)
        {
            // A string variable, so it takes no unit or numeric format.
            AddStringVariableDescription(ComponentId, IntactDeconvolutionResources.ComponentId_Name,
                IntactDeconvolutionResources.ComponentId_Header, NoParameters, HelpTopicId.IntactDeconvolutionComponentId);

            // The unit is passed as a quoted formula literal. The format "0.0000" shows four
            // decimals, for example 15123.4567.
            AddVariableDescription(MassId, GetDisplayName("Mass"), GetDescription("Mass"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.IntactDeconvolutionComponentMass);

            // Percent values use two decimals, for example a CV of 0.0153 % shows as "0.02".
            AddVariableDescription(MassPercentCvId, GetDisplayName("MassPercentCv"), GetDescription("MassPercentCv"),
                ReportValue.ValueType.Number, "\"%\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentMassPercentCv);

            AddVariableDescription(FractionalAbundanceId, GetDisplayName("FractionalAbundance"), GetDescription("FractionalAbundance"),
                ReportValue.ValueType.Number, "\"counts\"", "0.0000", NoParameters, HelpTopicId.IntactDeconvolutionComponentFractionalAbundance);

            AddVariableDescription(RelativeAbundanceId, GetDisplayName("RelativeAbundance"), GetDescription("RelativeAbundance"),
                ReportValue.ValueType.Number, "\"%\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentRelativeAbundance);

            AddVariableDescription(RtRangeLowId, IntactDeconvolutionResources.RtRangeLow_Name,
                IntactDeconvolutionResources.RtRangeLow_Header, ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentRtRangeLow);

            AddVariableDescription(RtRangeHighId, IntactDeconvolutionResources.RtRangeHigh_Name,
                IntactDeconvolutionResources.RtRangeHigh_Header, ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentRtRangeHigh);

            AddVariableDescription(StartRtId, GetDisplayName("StartRt"), GetDescription("StartRt"),
                ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentStartRt);

            AddVariableDescription(EndRtId, GetDisplayName("EndRt"), GetDescription("EndRt"),
                ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentEndRt);

            AddVariableDescription(ApexRtId, GetDisplayName("ApexRt"), GetDescription("ApexRt"),
                ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentApexRt);

            AddVariableDescription(ApexRtPercentCvId, GetDisplayName("ApexRtPercentCv"), GetDescription("ApexRtPercentCv"),
                ReportValue.ValueType.Number, "\"%\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentApexRtPercentCv);

            // The condition parameter description is built once here and reused for the three
            // variables that accept an optional condition.
            var componentCountDescription = CreateConditionParameterDescription();

            AddVariableDescription(IntensityId, GetDisplayName("Intensity"), GetDescription("Intensity"),
                ReportValue.ValueType.Number, "\"counts\"", "0.0000", componentCountDescription, HelpTopicId.IntactDeconvolutionComponentIntensity);

            AddVariableDescription(IntensityPercentCvId, GetDisplayName("IntensityPercentCv"), GetDescription("IntensityPercentCv"),
                ReportValue.ValueType.Number, "\"%\"", "0.00", componentCountDescription, HelpTopicId.IntactDeconvolutionComponentIntensityPercentCv);

            AddVariableDescription(ChargeStateCountId, GetDisplayName("NumberOfChargeStates"), GetDescription("NumberOfChargeStates"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentChargeStateCount);

            AddVariableDescription(DetectedIntervalCountId, GetDisplayName("NumberOfDetectedIntervals"), GetDescription("NumberOfDetectedIntervals"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentDetectedIntervalCount);

            AddVariableDescription(ScanRangeLowId, IntactDeconvolutionResources.ScanRangeLow_Name,
                IntactDeconvolutionResources.ScanRangeLow_Header, ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentScanRangeLow);

            AddVariableDescription(ScanRangeHighId, IntactDeconvolutionResources.ScanRangeHigh_Name,
                IntactDeconvolutionResources.ScanRangeHigh_Header, ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentScanRangeHigh);

            AddVariableDescription(DeltaMassId, GetDisplayName("DeltaMass"), GetDescription("DeltaMass"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.IntactDeconvolutionComponentDeltaMass);

            AddStringVariableDescription(ProteinNameId, GetDisplayName("ProteinName"), GetDescription("ProteinName"), NoParameters, HelpTopicId.IntactDeconvolutionComponentProteinName);

            AddStringVariableDescription(ModificationId, GetDisplayName("Modification"), GetDescription("Modification"), NoParameters, HelpTopicId.IntactDeconvolutionComponentModification);

            AddVariableDescription(MatchedMassErrorId, GetDisplayName("MatchedMassError"), GetDescription("MatchedMassError"),
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentMatchedMassError);

            AddVariableDescription(TheoreticalMassId, GetDisplayName("TheoreticalMass"), GetDescription("TheoreticalMass"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.IntactDeconvolutionComponentTheoreticalMass);

            AddVariableDescription(DrugLoadId, GetDisplayName("DrugLoad"), GetDescription("DrugLoad"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentDrugLoad);

            AddVariableDescription(AverageChargeId, GetDisplayName("AverageCharge"), GetDescription("AverageCharge"),
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentDrugLoad);

            AddVariableDescription(ChargeStateRangeLowId, IntactDeconvolutionResources.ChargeStateRangeLow_Name,
                IntactDeconvolutionResources.ChargeStateRangeLow_Header, ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentChargeStateRangeLow);

            AddVariableDescription(ChargeStateRangeHighId, IntactDeconvolutionResources.ChargeStateRangeHigh_Name,
                IntactDeconvolutionResources.ChargeStateRangeHigh_Header, ReportValue.ValueType.Number, "\"\"", "0", NoParameters, HelpTopicId.IntactDeconvolutionComponentChargeStateRangeHigh);

            AddVariableDescription(NumberOfFilesObservedId, GetDisplayName("NumberOfFilesObserved"), GetDescription("NumberOfFilesObserved"),
                ReportValue.ValueType.Number, "\"\"", "0", componentCountDescription, HelpTopicId.IntactDeconvolutionComponentNumberOfFilesObserved);

            AddVariableDescription(ScoreId, GetDisplayName("Score"), GetDescription("Score"),
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentScore);

            AddVariableDescription(ScorePercentCvId, GetDisplayName("ScorePercentCv"), GetDescription("ScorePercentCv"),
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters, HelpTopicId.IntactDeconvolutionComponentScorePercentCv);

            AddVariableDescription(MassStdDevId, GetDisplayName("MassStdDev"), GetDescription("MassStdDev"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.IntactDeconvolutionComponentMassStdDev);

            AddVariableDescription(PpmStdDevId, GetDisplayName("PpmStdDev"), GetDescription("PpmStdDev"),
                ReportValue.ValueType.Number, "\"ppm\"", "0.0000", NoParameters, HelpTopicId.IntactDeconvolutionComponentPpmStdDev);

            // The condition is reported as text, so the general format is used instead of a
            // numeric pattern.
            AddVariableDescription(ConditionId, GetDisplayName("Condition"), GetDescription("Condition"),
                ReportValue.ValueType.String, "\"\"", Constants.GeneralFormat, NoParameters, HelpTopicId.IntactDeconvolutionComponentCondition);

            // The matched charges collection is indexed, so it takes the charge number description
            // instead of NoParameters.
            var chargeNumberParameterDescription = CreateChargeNumberParameterDescription();

            // This is a nested category. Its variables are resolved by
            // MatchedChargesReportCategory for the charge chosen by the parameter.
            AddVariableDescription(MatchedChargesId, IntactDeconvolutionResources.MatchedCharges_Name,
                IntactDeconvolutionResources.MatchedCharges_Header, MatchedChargesReportCategory.NeutralInstance,
                "\"\"", Constants.GeneralFormat, chargeNumberParameterDescription, HelpTopicId.IntactDeconvolutionComponentMatchedCharges);
            
        }

        /// <summary>
        /// The neutral instance used to construct a report object in the absence of a real object instances.
        /// Do not use this for anything else bump.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                // Created on first access. The constructor registers all component variables on
                // that single instance.
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new IntactDeconvolutionComponentReportCategory();
                }
                return s_NeutralInstance;
            }
        }

        private static IReportVariableParameterDescription CreateChargeNumberParameterDescription()
        {
            // Exactly one parameter, the charge number, selects which matched charge entry is
            // read.
            return new ReportVariableParameterDescription(1, 1)
            {
                ParameterContainerType = typeof(ChargeNumberParameterDescription),
                EditorControlType = typeof(AutoParameterEditorControl)
            };
        }

        private static IReportVariableParameterDescription CreateConditionParameterDescription()
        {
            // Zero or one parameter, so the condition may be omitted. This description is shared
            // by Intensity, IntensityPercentCv and NumberOfFilesObserved.
            return new ReportVariableParameterDescription(0, 1)
            {
                ParameterContainerType = typeof(ConditionParameterDescription),
                EditorControlType = typeof(AutoParameterEditorControl)
            };
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private static string GetDisplayName(string propertyName)
        {
            // Display names come from the Component result type, so they follow whatever names
            // that type gives each property.
            return Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component.GetDisplayName(propertyName);
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private static string GetDescription(string propertyName)
        {
            // The display name is quoted so that it is passed as a string literal where a
            // description is expected.
            return StringHelper.Quote(Brimerel.Chromeleon.IntactDeconvolutionData.Results.Component.GetDisplayName(propertyName));
        }
    }

}
