/*
 * Describes the MS settings variables that report formulas can use: each one's identifier, display
 * and short names, value type, format pattern, parameter description and help topic. A single
 * shared instance, built lazily through NeutralInstance, holds all fifteen descriptions, which the
 * private constructor registers through AddVariableDescription. MSSettingsReportObject returns
 * that instance as its Description and uses the identifier constants declared here as the case
 * labels when it resolves a variable to a value, so the constants and that switch must stay in
 * step.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    public class MSSettingsReportCategory : ReportCategory
    {
        #region member

        /// <summary>
        /// These are the identifier strings that formulas use to name each variable. GetValue in
        /// MSSettingsReportObject switches on these exact values after GetIdCaseInsensitively
        /// resolves the caller's spelling, so changing a value here changes which case matches
        /// there. A variable added here without a matching case falls to that switch's
        /// unknown-variable error.
        /// </summary>
        public const string PeakSpectrumBunchId = "peak_spectrum_bunch";
        public const string BaselineCorrectionId = "baseline_correction";
        public const string LeftRegionBunchId = "left_region_bunch";
        public const string RightRegionBunchId = "right_region_bunch";
        public const string FixedBlCorrectionRangeMinId = "fixed_blcorrection_range_min";
        public const string FixedBlCorrectionRangeMaxId = "fixed_blcorrection_range_max";
        /// <summary>
        /// Unlike the ids above, these are camelCase. The help topic ids passed below still use
        /// snake_case names, so the two spellings are independent of each other.
        /// </summary>
        public const string NoiseReductionId = "noiseReduction";
        public const string RelativeThresholdId = "relativeThreshold";
        public const string FixedThresholdId = "fixedThreshold";
        public const string ManuallyDefineMassToleranceId = "manuallyMassTolerance";
        public const string MassToleranceId = "massTolerance";
        public const string MassToleranceUnitId = "massToleranceUnit";
        public const string SmoothingTypeId = "smoothingType";
        public const string NumberSmoothingPointsId = "nSmoothingPoints";
        public const string InhibitIntegrationForTicId = "inhibitIntegrationForTic";

        /// <summary>
        /// Caches the single shared category. It is filled on the first read of NeutralInstance and
        /// reused after that.
        /// </summary>
        private static MSSettingsReportCategory m_NeutralInstance;
        #endregion

        #region public funcs

        /// <summary>
        /// The constructor is private, so NeutralInstance is the only way to get a category. Every
        /// description is registered once, here, when that instance is first built.
        /// </summary>
        private MSSettingsReportCategory()
            : base(MSSettingsVariableResources.NAME_MS_SETTINGS_CATEGORY, HelpTopicId.RepVar_MsSettings)
        {
            // Each call passes the id, display name, short name, value type, a quoted string
            // literal, a format pattern, the parameter description and the help topic. The three
            // bunch variables are typed Double but use the integer pattern "0".
            AddVariableDescription(PeakSpectrumBunchId,
                                   MSSettingsVariableResources.PeakSpectrumBunch_DisplayName,
                                   MSSettingsVariableResources.PeakSpectrumBunch_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   "0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_peak_spectrum_bunch);
            // This uses Constants.GeneralFormat rather than a fixed-decimal pattern, as do the
            // String and Boolean variables below.
            AddVariableDescription(BaselineCorrectionId,
                                   MSSettingsVariableResources.BaselineCorrection_DisplayName,
                                   MSSettingsVariableResources.BaselineCorrection_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   Constants.GeneralFormat,
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_baseline_correction);
            AddVariableDescription(LeftRegionBunchId,
                                   MSSettingsVariableResources.LeftRegionBunch_DisplayName,
                                   MSSettingsVariableResources.LeftRegionBunch_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   "0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_left_region_bunch);
            AddVariableDescription(RightRegionBunchId,
                                   MSSettingsVariableResources.RightRegionBunch_DisplayName,
                                   MSSettingsVariableResources.RightRegionBunch_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   "0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_right_region_bunch);
            // This description is built once and shared by the minimum and maximum range
            // variables, so both take the same single parameter. MSSettingsReportObject expects
            // that parameter to be the string "1st" or "2nd", compared case-insensitively, and
            // returns an error for any other argument count, type or value.
            var fixedRangeParameters = CreateAutoParameterDescription(1, 1, typeof (MSFixedRangeParameters));
            // Both range ends use the "0.000" pattern and pass the literal "min" where most
            // variables pass an empty quoted string.
            AddVariableDescription(
                FixedBlCorrectionRangeMinId,
                MSSettingsVariableResources.FixedBlCorrectionRangeMin_DisplayName,
                MSSettingsVariableResources.FixedBlCorrectionRangeMin_ShortName,
                ReportValue.ValueType.Double,
                "\"min\"",
                "0.000",
                fixedRangeParameters,
                HelpTopicId.RepVar_MsSettings_fixed_blcorrection_range_min);
            AddVariableDescription(
                FixedBlCorrectionRangeMaxId,
                MSSettingsVariableResources.FixedBlCorrectionRangeMax_DisplayName,
                MSSettingsVariableResources.FixedBlCorrectionRangeMax_ShortName,
                ReportValue.ValueType.Double,
                "\"min\"",
                "0.000",
                fixedRangeParameters,
                HelpTopicId.RepVar_MsSettings_fixed_blcorrection_range_max);
            // Typed String because the object side returns the localized name of the noise
            // reduction mode, not a number.
            AddVariableDescription(NoiseReductionId,
                                   MSSettingsVariableResources.NoiseReduction_DisplayName,
                                   MSSettingsVariableResources.NoiseReduction_ShortName,
                                   ReportValue.ValueType.String,
                                   "\"\"",
                                   Constants.GeneralFormat,
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_noise_reduction);
            // This is the only variable that passes "%"; its value uses the "0.0" pattern.
            AddVariableDescription(RelativeThresholdId,
                                   MSSettingsVariableResources.RelativeThreshold_DisplayName,
                                   MSSettingsVariableResources.RelativeThreshold_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"%\"",
                                   "0.0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_relative_threshold);
            AddVariableDescription(FixedThresholdId,
                                   MSSettingsVariableResources.FixedThreshold_DisplayName,
                                   MSSettingsVariableResources.FixedThreshold_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   "0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_fixed_threshold);
            // This and the next variable are Boolean; GetValue returns InhibitIntegrationForTic
            // and MassTolerance.IsEnabled directly as their values.
            AddVariableDescription(InhibitIntegrationForTicId,
                                   MSSettingsVariableResources.InhibitIntegrationForTic_DisplayName,
                                   MSSettingsVariableResources.InhibitIntegrationForTic_ShortName,
                                   ReportValue.ValueType.Boolean,
                                   "\"\"",
                                   Constants.GeneralFormat,
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_inhibit_integration_for_tic);
            AddVariableDescription(ManuallyDefineMassToleranceId,
                                   MSSettingsVariableResources.ManuallyDefinedMassTolerance_DisplayName,
                                   MSSettingsVariableResources.ManuallyDefinedMassTolerance_ShortName,
                                   ReportValue.ValueType.Boolean,
                                   "\"\"",
                                   Constants.GeneralFormat,
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_manually_mass_tolerance);
            AddVariableDescription(MassToleranceId,
                                   MSSettingsVariableResources.MassTolerance_DisplayName,
                                   MSSettingsVariableResources.MassTolerance_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   "0.0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_mass_tolerance);
            // Typed String to match the localized unit text that GetValue returns for this id.
            AddVariableDescription(MassToleranceUnitId,
                                   MSSettingsVariableResources.MassToleranceUnit_DisplayName,
                                   MSSettingsVariableResources.MassTolleranceUnit_ShortName,
                                   ReportValue.ValueType.String,
                                   "\"\"",
                                   Constants.GeneralFormat,
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_mass_tolerance_unit);
            // Typed String because GetValue maps each SmoothingAlgorithm value to a resource text
            // and returns an error for any value it does not list.
            AddVariableDescription(SmoothingTypeId,
                                   MSSettingsVariableResources.SmoothingType_DisplayName,
                                   MSSettingsVariableResources.SmoothingType_ShortName,
                                   ReportValue.ValueType.String,
                                   "\"\"",
                                   Constants.GeneralFormat,
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_smoothing_type);
            // Uses the integer pattern "0". GetValue returns an error instead of a number when no
            // point count is set.
            AddVariableDescription(NumberSmoothingPointsId,
                                   MSSettingsVariableResources.SmoothingPoints_DisplayName,
                                   MSSettingsVariableResources.SmoothingPoints_ShortName,
                                   ReportValue.ValueType.Double,
                                   "\"\"",
                                   "0",
                                   NoParameters,
                                   HelpTopicId.RepVar_MsSettings_smoothing_points);
        }
        /// <summary>
        /// Returns the shared category, building it on first access. Both the report object's
        /// Description and its identifier lookup go through this property, so they always see the
        /// same set of descriptions.
        /// </summary>
        public static MSSettingsReportCategory NeutralInstance
        {
            get { return m_NeutralInstance ?? (m_NeutralInstance = new MSSettingsReportCategory()); }
        }
        #endregion
    }
}
