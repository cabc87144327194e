/*
 * Registers the ReSpect deconvolution settings as report variables on one shared category
 * instance. The constructor adds one description per identifier constant, 28 in all, fetching each
 * display name and description through ParameterBase for ReSpectDeconvParameters by property name,
 * and fixing the value type, unit and number format. Numeric settings get a unit and a format,
 * flags are Boolean with the general format and an empty unit, and three settings are strings. No
 * value lookup happens here; the public constants are the identifiers a report object can switch
 * on.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.IntactDeconvolutionData.Parameters;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    /// <summary>
    /// Provides access to ReSpect parameters used in intact protein analysis.
    /// </summary>
    public sealed class ReSpectParameterReportCategory : ReportCategory
    {
        /// <summary>
        /// Variable identifiers; each is registered exactly once in the constructor, so renaming
        /// one renames the variable it stands for.
        /// </summary>
        public const string OutputMassLimitLowId = "outputMassLimitLow";
        public const string OutputMassLimitHighId = "outputMassLimitHigh";
        public const string DoUseIsotopicProfilesId = "doUseIsotopicProfiles";
        /// <summary>
        /// Same string as the MassTolerance identifier of the MulticonsensusMerge category; the two
        /// are separate constants in separate categories.
        /// </summary>
        public const string MassToleranceId = "massTolerance";
        public const string IsPpmToleranceId = "isPpmTolerance";
        public const string ChoiceOfPeakModelIndexId = "choiceOfPeakModelIndex";
        public const string ResolutionAt400Id = "resolutionAt400";
        public const string IsCalculateXICId = "isCalculateXIC";
        public const string OutputMassLowId = "outputMassLow";
        public const string OutputMassHighId = "outputMassHigh";
        public const string ChargeLowId = "chargeLow";
        public const string ChargeHighId = "chargeHigh";
        public const string LowNumberAdjacentChargesId = "lowNumberAdjacentCharges";
        public const string HighNumberAdjacentChargesId = "highNumberAdjacentCharges";
        public const string RelativeAbundanceThresholdId = "relativeAbundanceThreshold";
        public const string QualityScoreThresholdId = "qualityScoreThreshold";
        public const string TargetPeakMassId = "targetPeakMass";
        public const string NumberOfPeakModelsId = "numberOfPeakModels";
        public const string TargetPeakShapeLId = "targetPeakShapeL";
        public const string TargetPeakShapeRId = "targetPeakShapeR";
        public const string MinPeakSignificanceId = "minPeakSignificance";
        public const string NoiseRejectionId = "noiseRejection";
        public const string PeakModelWidthScaleId = "peakModelWidthScale";
        public const string IntensityThresholdScaleId = "intensityThresholdScale";
        public const string NoiseCompensationId = "noiseCompensation";
        /// <summary>
        /// The identifier drops the Respect prefix that the property name used for this variable
        /// carries (RespectChargeCarrierType).
        /// </summary>
        public const string ChargeCarrierTypeId = "chargeCarrierType";
        public const string AdductMassId = "adductMass";
        public const string NegativeChargeId = "negativeCharge";

        /// <summary>
        /// Filled by NeutralInstance on first use.
        /// </summary>
        private static ReSpectParameterReportCategory s_NeutralInstance;

        /// <summary>
        /// Private, so the single instance comes from NeutralInstance. Each call below pairs an
        /// identifier with one property name, used for both its display name and its description.
        /// </summary>
        private ReSpectParameterReportCategory()
            : base(IntactDeconvolutionResources.CategoryName, HelpTopicId.ReSpectParameterizationCategory)
        {
            // Mass limits and tolerances use the unit "m/z", written with its quotes, and four
            // decimal places.
            AddVariableDescription(OutputMassLimitLowId, GetDisplayName("OutputMassLimitLow"), GetDescription("OutputMassLimitLow"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_OutputMassLimitLow);
            AddVariableDescription(OutputMassLimitHighId, GetDisplayName("OutputMassLimitHigh"), GetDescription("OutputMassLimitHigh"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_OutputMassLimitHigh);
            // Flags are Boolean with an empty quoted unit and Constants.GeneralFormat instead of a
            // numeric pattern.
            AddVariableDescription(DoUseIsotopicProfilesId, GetDisplayName("DoUseIsotopicProfiles"), GetDescription("DoUseIsotopicProfiles"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                HelpTopicId.ReSpectParameterization_DoUseIsotopicProfiles);
            // Unit "m/z" with four decimals, fixed once at registration.
            AddVariableDescription(MassToleranceId, GetDisplayName("MassTolerance"), GetDescription("MassTolerance"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_MassTolerance);
            AddVariableDescription(IsPpmToleranceId, GetDisplayName("IsPpmTolerance"), GetDescription("IsPpmTolerance"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                HelpTopicId.ReSpectParameterization_IsPpmTolerance);
            // Registered with AddStringVariableDescription, which is given no value type, unit or
            // format, so no number pattern is set for this setting.
            AddStringVariableDescription(ChoiceOfPeakModelIndexId, GetDisplayName("ChoiceOfPeakModelIndex"), GetDescription("ChoiceOfPeakModelIndex"), NoParameters,
                HelpTopicId.ReSpectParameterization_ChoiceOfPeakModelIndex);
            // Unlike the neighbouring mass settings, this one carries the unit "ppm", as does
            // TargetPeakMass further down.
            AddVariableDescription(ResolutionAt400Id, GetDisplayName("ResolutionAt400"), GetDescription("ResolutionAt400"),
                ReportValue.ValueType.Number, "\"ppm\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_ResolutionAt400);
            AddVariableDescription(IsCalculateXICId, GetDisplayName("IsCalculateXIC"), GetDescription("IsCalculateXIC"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                HelpTopicId.ReSpectParameterization_IsCalculateXIC);
            // OutputMassLow and OutputMassHigh are separate variables from OutputMassLimitLow and
            // OutputMassLimitHigh, each with its own identifier and property name.
            AddVariableDescription(OutputMassLowId, GetDisplayName("OutputMassLow"), GetDescription("OutputMassLow"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_OutputMassLow);
            AddVariableDescription(OutputMassHighId, GetDisplayName("OutputMassHigh"), GetDescription("OutputMassHigh"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_OutputMassHigh);
            // Charge limits, adjacent-charge counts and NumberOfPeakModels use format "0", showing
            // whole numbers with no unit.
            AddVariableDescription(ChargeLowId, GetDisplayName("ChargeLow"), GetDescription("ChargeLow"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                HelpTopicId.ReSpectParameterization_ChargeLow);
            AddVariableDescription(ChargeHighId, GetDisplayName("ChargeHigh"), GetDescription("ChargeHigh"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                HelpTopicId.ReSpectParameterization_ChargeHigh);
            AddVariableDescription(LowNumberAdjacentChargesId, GetDisplayName("LowNumberAdjacentCharges"), GetDescription("LowNumberAdjacentCharges"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                HelpTopicId.ReSpectParameterization_LowNumberAdjacentCharges);
            AddVariableDescription(HighNumberAdjacentChargesId, GetDisplayName("HighNumberAdjacentCharges"), GetDescription("HighNumberAdjacentCharges"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                HelpTopicId.ReSpectParameterization_HighNumberAdjacentCharges);
            // The only percentage setting: unit "%" with two decimals; QualityScoreThreshold and
            // IntensityThresholdScale also use two decimals but no unit.
            AddVariableDescription(RelativeAbundanceThresholdId, GetDisplayName("RelativeAbundanceThreshold"), GetDescription("RelativeAbundanceThreshold"),
                ReportValue.ValueType.Number, "\"%\"", "0.00", NoParameters,
                HelpTopicId.ReSpectParameterization_RelativeAbundanceThreshold);
            AddVariableDescription(QualityScoreThresholdId, GetDisplayName("QualityScoreThreshold"), GetDescription("QualityScoreThreshold"),
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters,
                HelpTopicId.ReSpectParameterization_QualityScoreThreshold);
            // Number variable with the "ppm" unit and four decimals.
            AddVariableDescription(TargetPeakMassId, GetDisplayName("TargetPeakMass"), GetDescription("TargetPeakMass"),
                ReportValue.ValueType.Number, "\"ppm\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_TargetPeakMass);
            AddVariableDescription(NumberOfPeakModelsId, GetDisplayName("NumberOfPeakModels"), GetDescription("NumberOfPeakModels"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                HelpTopicId.ReSpectParameterization_NumberOfPeakModels);
            // The left and right peak shape values share the same unitless four-decimal format, as
            // do MinPeakSignificance and PeakModelWidthScale.
            AddVariableDescription(TargetPeakShapeLId, GetDisplayName("TargetPeakShapeL"), GetDescription("TargetPeakShapeL"),
                ReportValue.ValueType.Number, "\"\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_TargetPeakShapeL);
            AddVariableDescription(TargetPeakShapeRId, GetDisplayName("TargetPeakShapeR"), GetDescription("TargetPeakShapeR"),
                ReportValue.ValueType.Number, "\"\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_TargetPeakShapeR);
            AddVariableDescription(MinPeakSignificanceId, GetDisplayName("MinPeakSignificance"), GetDescription("MinPeakSignificance"),
                ReportValue.ValueType.Number, "\"\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_MinPeakSignificance);
            // String variable, like ChoiceOfPeakModelIndex and ChargeCarrierType.
            AddStringVariableDescription(NoiseRejectionId, GetDisplayName("NoiseRejection"), GetDescription("NoiseRejection"), NoParameters,
                HelpTopicId.ReSpectParameterization_NoiseRejection);
            AddVariableDescription(PeakModelWidthScaleId, GetDisplayName("PeakModelWidthScale"), GetDescription("PeakModelWidthScale"),
                ReportValue.ValueType.Number, "\"\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_PeakModelWidthScale);
            // Two decimals and no unit.
            AddVariableDescription(IntensityThresholdScaleId, GetDisplayName("IntensityThresholdScale"), GetDescription("IntensityThresholdScale"),
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters,
                HelpTopicId.ReSpectParameterization_IntensityThresholdScale);
            AddVariableDescription(NoiseCompensationId, GetDisplayName("NoiseCompensation"), GetDescription("NoiseCompensation"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                HelpTopicId.ReSpectParameterization_NoiseCompensation);
            // The property name passed here differs from the identifier; both the display name and
            // description are fetched with it.
            AddStringVariableDescription(ChargeCarrierTypeId, GetDisplayName("RespectChargeCarrierType"), GetDescription("RespectChargeCarrierType"), NoParameters,
                HelpTopicId.ReSpectParameterization_ChargeCarrierType);
            // Given the "m/z" unit with four decimals.
            AddVariableDescription(AdductMassId, GetDisplayName("AdductMass"), GetDescription("AdductMass"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.ReSpectParameterization_AdductMass);
            // Last Boolean flag; with DoUseIsotopicProfiles, IsPpmTolerance, IsCalculateXIC and
            // NoiseCompensation it makes five.
            AddVariableDescription(NegativeChargeId, GetDisplayName("NegativeCharge"), GetDescription("NegativeCharge"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                HelpTopicId.ReSpectParameterization_NegativeCharge);
        }

        /// <summary>
        /// Creates the category on the first read and hands back that same object on every later
        /// read, so every report object shares one set of descriptions.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new ReSpectParameterReportCategory();
                }

                return s_NeutralInstance;
            }
        }

        private static string GetDisplayName(string propertyName)
        {
            // Fetches the display name of the named property on ReSpectDeconvParameters through
            // ParameterBase.
            return ParameterBase.GetDisplayName(typeof(ReSpectDeconvParameters), propertyName);
        }

        private static string GetDescription(string propertyName)
        {
            // The description is wrapped by StringHelper.Quote before registration; display names
            // are not.
            return StringHelper.Quote(ParameterBase.GetDescription(typeof(ReSpectDeconvParameters), propertyName));
        }
    }
}
