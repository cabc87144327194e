using System;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

using Brimerel.Chromeleon.IntactDeconvolutionData.Parameters;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    /// <summary>
    /// Deconvolutions Chromatogram Parameter report category.
    /// </summary>
    public sealed class ChromatogramParameterReportCategory : ReportCategory
    {
        #region Public Constants

        /// <summary>
        /// The identifier of the restricted time report value.
        /// </summary>
        public const string RestrictedTimeId = "restrictedTime";

        /// <summary>
        /// The identifier of the range display type report value.
        /// </summary>
        public const string RangeDisplayTypeId = "rangeDisplayType";

        /// <summary>
        /// The identifier of the chromatogram start time report value.
        /// </summary>
        public const string ChromatogramStartTimeId = "startTime";

        /// <summary>
        /// The identifier of the chromatogram end time report value.
        /// </summary>
        public const string ChromatogramEndTimeId = "endTime";

        /// <summary>
        /// The identifier of the start scan number report value.
        /// </summary>
        public const string StartScanNumberId = "startScanNumber";

        /// <summary>
        /// The identifier of the end scan number report value.
        /// </summary>
        public const string EndScanNumberId = "endScanNumber";

        /// <summary>
        /// The identifier of the chromatogram type report value.
        /// </summary>
        public const string ChromatogramTypeId = "chromatogramType";

        /// <summary>
        /// The identifier of the high sensitivity report value.
        /// </summary>
        public const string IsHighSensitivityId = "isHighSensitivity";

        /// <summary>
        /// The identifier of the relative intensity threshold report value.
        /// </summary>
        public const string RelativeIntensityThresholdId = "relativeIntensityThreshold";

        /// <summary>
        /// The identifier of the low mass range report value.
        /// </summary>
        public const string MassRangeLowId = "massRangeLow";

        /// <summary>
        /// The identifier of the high mass range report value.
        /// </summary>
        public const string MassRangeHighId = "massRangeHigh";
        #endregion // Public Constants

        #region Singleton

        /// <summary>
        /// Built lazily in NeutralInstance with no locking; concurrent first calls may each build
        /// an instance.
        /// </summary>
        private static ChromatogramParameterReportCategory s_NeutralInstance;

        private ChromatogramParameterReportCategory()
            : base(IntactDeconvolutionResources.CategoryName, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParameters)
        {
            // Display names and descriptions come from the ChromatogramParameters property
            // metadata, so each string passed here must name an existing property of that type.
            AddVariableDescription(RestrictedTimeId, GetDisplayName("RestrictedTime"), GetDescription("RestrictedTime"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat,
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersRestrictChromatogram);

            AddStringVariableDescription(RangeDisplayTypeId, GetDisplayName("RangeDisplayType"), GetDescription("RangeDisplayType"),
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersScanningMode);

            // Times are formatted with two decimals and the unit min, for example 1.5 is shown as
            // 1.50 min.
            AddVariableDescription(ChromatogramStartTimeId, GetDisplayName("StartTime"), GetDescription("StartTime"),
                ReportValue.ValueType.Number, "\"min\"", "0.00",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersStartTime);

            AddVariableDescription(ChromatogramEndTimeId, GetDisplayName("EndTime"), GetDescription("EndTime"),
                ReportValue.ValueType.Number, "\"min\"", "0.00",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersEndTime);

            // Scan numbers are formatted with no decimals.
            AddVariableDescription(StartScanNumberId, GetDisplayName("StartScanNumber"), GetDescription("StartScanNumber"),
                ReportValue.ValueType.Number, "\"\"", "0",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersStartScanNumber);

            AddVariableDescription(EndScanNumberId, GetDisplayName("EndScanNumber"), GetDescription("EndScanNumber"),
                ReportValue.ValueType.Number, "\"\"", "0",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersEndScanNumber);

            AddStringVariableDescription(ChromatogramTypeId, GetDisplayName("ChromatogramType"), GetDescription("ChromatogramType"),
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersChromatogramType);

            AddVariableDescription(IsHighSensitivityId, GetDisplayName("IsHighSensitivity"), GetDescription("IsHighSensitivity"),
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat,
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersOverlayingMode);

            // Shown as a percentage with two decimals, for example 5 as 5.00 %.
            AddVariableDescription(RelativeIntensityThresholdId, GetDisplayName("RelativeIntensityThreshold"), GetDescription("RelativeIntensityThreshold"),
                ReportValue.ValueType.Number, "\"%\"", "0.00",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersRelativeIntensityThreshold);

            // Mass limits are formatted with four decimals in m/z, for example 400 as 400.0000
            // m/z.
            AddVariableDescription(MassRangeLowId, GetDisplayName("MassRangeLow"), GetDescription("MassRangeLow"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersMassRangeLow);

            AddVariableDescription(MassRangeHighId, GetDisplayName("MassRangeHigh"), GetDescription("MassRangeHigh"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000",
                NoParameters, Chromeleon.Help.HelpTopicId.ChromeleonIntactDeconvolutionChromatogramParametersMassRangeHigh);
        }

        /// <summary>
        /// Gets the neutral instance of the report category.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new ChromatogramParameterReportCategory();
                }

                return s_NeutralInstance;
            }
        }

        #endregion Singleton

        /// <summary>
        /// propertyName is looked up on ChromatogramParameters, so renaming a property there
        /// changes or breaks the text shown here.
        /// </summary>
        private static string GetDisplayName(string propertyName)
        {
            return ParameterBase.GetDisplayName(typeof(ChromatogramParameters), propertyName);
        }

        private static string GetDescription(string propertyName)
        {
            // Unlike the display name, the description is returned quoted.
            return StringHelper.Quote(ParameterBase.GetDescription(typeof(ChromatogramParameters), propertyName));
        }
    }
}
