/*
 * Describes the UV spectra settings report variables, giving each id a display name, a column
 * header, a value type and a help topic, all registered in the private constructor. One shared
 * instance is made on the first access to NeutralInstance and is reused afterwards, so the
 * descriptions are built only once. The id constants are the keys under which the variables are
 * registered. The match, threshold, derivative and wavelength ids use the same strings as the
 * spectra library screening variables.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using System;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    public class UVSettingsReportCategory : ReportCategory
    {
        private static UVSettingsReportCategory m_NeutralInstance;
        /// <summary>
        /// Private, so instances come only from NeutralInstance; every id constant below is
        /// registered here exactly once.
        /// </summary>
        private UVSettingsReportCategory() : base(UVSettingsVariableResources.NAME_UV_SPECTRA_SETTINGS_CATEGORY, HelpTopicId.RepVar_UvSettings)
        {
            // The three bunch variables are strings that take no parameters; the quoted literal
            // and pattern after the value type vary per variable further down.
            AddVariableDescription(UVSettingsReportCategory.PeakSpectrumBunchId, UVSettingsVariableResources.PEAK_SPECTRUM_BUNCH, UVSettingsVariableResources.PEAK_SPECTRUM_BUNCH_HEADER, ReportValue.ValueType.String, "\"\"", "0", ReportCategory.NoParameters, HelpTopicId.RepVar_UvSettings_peak_spectrum_bunch);
            AddVariableDescription(UVSettingsReportCategory.LeftRegionBunchId, UVSettingsVariableResources.LEFT_REGION_BUNCH, UVSettingsVariableResources.LEFT_REGION_BUNCH_HEADER, ReportValue.ValueType.String, "\"\"", "0", ReportCategory.NoParameters, HelpTopicId.RepVar_UvSettings_left_region_bunch);
            AddVariableDescription(UVSettingsReportCategory.RightRegionBunchId, UVSettingsVariableResources.RIGHT_REGION_BUNCH, UVSettingsVariableResources.RIGHT_REGION_BUNCH_HEADER, ReportValue.ValueType.String, "\"\"", "0", ReportCategory.NoParameters, HelpTopicId.RepVar_UvSettings_right_region_bunch);
            // Baseline correction, match and derivative use the shorter string overload, without
            // the literal and pattern arguments.
            AddStringVariableDescription(UVSettingsReportCategory.BaselineCorrectionId, UVSettingsVariableResources.BASELINE_CORRECTION, UVSettingsVariableResources.BASELINE_CORRECTION_HEADER, HelpTopicId.RepVar_UvSettings_baseline_correction);
            // Built once and shared by both fixed-range variables, the only ones here that do not
            // use NoParameters; their parameter is described by the UVFixedRangeParameters type.
            IReportVariableParameterDescription fixedRangeParameterDescription = ReportCategory.CreateAutoParameterDescription(1, 1, typeof(UVFixedRangeParameters));
            AddVariableDescription(UVSettingsReportCategory.FixedBlCorrectionRangeMinId, UVSettingsVariableResources.FIXED_BL_CORRECTION_RANGE_MIN, UVSettingsVariableResources.FIXED_BL_CORRECTION_RANGE_MIN_HEADER, ReportValue.ValueType.String, "\"min\"", "0.000", fixedRangeParameterDescription, HelpTopicId.RepVar_UvSettings_fixed_blcorrection_range_min);
            AddVariableDescription(UVSettingsReportCategory.FixedBlCorrectionRangeMaxId, UVSettingsVariableResources.FIXED_BL_CORRECTION_RANGE_MAX, UVSettingsVariableResources.FIXED_BL_CORRECTION_RANGE_MAX_HEADER, ReportValue.ValueType.String, "\"min\"", "0.000", fixedRangeParameterDescription, HelpTopicId.RepVar_UvSettings_fixed_blcorrection_range_max);
            AddStringVariableDescription(UVSettingsReportCategory.MatchId, UVSettingsVariableResources.MATCH, UVSettingsVariableResources.MATCH_HEADER, HelpTopicId.RepVar_UvSettings_match);
            AddVariableDescription(UVSettingsReportCategory.ThresholdId, UVSettingsVariableResources.THRESHOLD, UVSettingsVariableResources.THRESHOLD_HEADER, ReportValue.ValueType.String, "\"%\"", "0", ReportCategory.NoParameters, HelpTopicId.RepVar_UvSettings_threshold);
            AddStringVariableDescription(UVSettingsReportCategory.DerivativeId, UVSettingsVariableResources.DERIVATIVE, UVSettingsVariableResources.DERIVATIVE_HEADER, HelpTopicId.RepVar_UvSettings_derivative);
            AddVariableDescription(UVSettingsReportCategory.WavelengthMaxId, UVSettingsVariableResources.WAVELENGTH_MAX, UVSettingsVariableResources.WAVELENGTH_MAX_HEADER, ReportValue.ValueType.String, "\"nm\"", "0.0", ReportCategory.NoParameters, HelpTopicId.RepVar_UvSettings_wavelength_max);
            AddVariableDescription(UVSettingsReportCategory.WavelengthMinId, UVSettingsVariableResources.WAVELENGTH_MIN, UVSettingsVariableResources.WAVELENGTH_MIN_HEADER, ReportValue.ValueType.String, "\"nm\"", "0.0", ReportCategory.NoParameters, HelpTopicId.RepVar_UvSettings_wavelength_min);
        }

        #region Variable Ids
        public const string PeakSpectrumBunchId = "peak_spectrum_bunch";
        public const string LeftRegionBunchId = "left_region_bunch";
        public const string RightRegionBunchId = "right_region_bunch";
        public const string BaselineCorrectionId = "baseline_correction";
        public const string FixedBlCorrectionRangeMinId = "fixed_blcorrection_range_min";
        public const string FixedBlCorrectionRangeMaxId = "fixed_blcorrection_range_max";
        public const string MatchId = "match";
        public const string ThresholdId = "threshold";
        public const string DerivativeId = "derivative";
        public const string WavelengthMinId = "wavelength_min";
        public const string WavelengthMaxId = "wavelength_max";
        #endregion

        public static UVSettingsReportCategory NeutralInstance
        {
            // The first call constructs the instance and stores it in the static field; later
            // calls return the stored one. The getter takes no lock.
            get { return (UVSettingsReportCategory.m_NeutralInstance = (UVSettingsReportCategory.m_NeutralInstance ?? new UVSettingsReportCategory())); }
        }
    }
}
