/*
 * Evaluates MS settings report variables against one IMsSettings object supplied at construction.
 * GetValue first turns a null settings object into an evaluation error. It then resolves the
 * requested identifier through the shared MSSettingsReportCategory and dispatches on it: mode,
 * unit and Boolean fields are wrapped directly, and nullable numbers go through helpers that
 * return a named error when no value is set. The fixed baseline-correction range variables first
 * select a range from their single string argument. Description returns the same category
 * instance, so the variables that are described and the variables that are evaluated come from one
 * list.
 */
using System;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    public class MSSettingsReportObject : ReportObjectBase
    {
        #region member

        /// <summary>
        /// Null is accepted here; GetValue checks for it on each call instead of the constructor
        /// throwing.
        /// </summary>
        public MSSettingsReportObject(IMsSettings settings)
        {
            MsSettings = settings;
        }

        /// <summary>
        /// Set only by the constructor; the private setter keeps each object tied to one settings
        /// object.
        /// </summary>
        public IMsSettings MsSettings { get; private set; }

        public override IReportObjectDescription Description
        {
            get { return MSSettingsReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Missing settings, unset numbers, bad arguments and unknown names come back from here as
        /// ReportValues that carry an error.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // This check runs before any case, so the helpers below can use MsSettings without
            // their own null test.
            if (MsSettings == null)
            {
                return new ReportValue(new FormulaEvaluationException(MSSettingsVariableResources.ERR_NO_MS_SETTINGS));
            }
            var cat = MSSettingsReportCategory.NeutralInstance;

            // Maps the caller's spelling to the declared constant so the switch can use exact
            // string cases. An identifier that maps to no case reaches the default branch.
            string id = cat.GetIdCaseInsensitively(identifier);
            switch (id)
            {
                case MSSettingsReportCategory.PeakSpectrumBunchId:
                    return ComputePeakSpectrumBunch();
                case MSSettingsReportCategory.BaselineCorrectionId:
                    // Returns the localized mode text, so this value is a string even though it is
                    // a setting mode.
                    return new ReportValue(MsSettings.BaselineCorrection.Mode.ToLocalizedString());
                case MSSettingsReportCategory.LeftRegionBunchId:
                    return ComputeLeftRegionBunch();
                case MSSettingsReportCategory.RightRegionBunchId:
                    return ComputeRightRegionBunch();
                case MSSettingsReportCategory.FixedBlCorrectionRangeMinId:
                    return ComputeFixedBlCorrectionRangeMin(arguments);
                case MSSettingsReportCategory.FixedBlCorrectionRangeMaxId:
                    return ConputeFixedBLCeorrectionRangeMax(arguments);
                case MSSettingsReportCategory.NoiseReductionId:
                    return new ReportValue(MsSettings.NoiseReduction.Mode.ToLocalizedString());
                case MSSettingsReportCategory.RelativeThresholdId:
                    return ComputeRelativeThreshold();
                case MSSettingsReportCategory.FixedThresholdId:
                    return ComputeFixedThreshold();
                case MSSettingsReportCategory.ManuallyDefineMassToleranceId:
                    return new ReportValue(MsSettings.MassTolerance.IsEnabled);
                case MSSettingsReportCategory.InhibitIntegrationForTicId:
                    return new ReportValue(MsSettings.InhibitIntegrationForTic);
                case MSSettingsReportCategory.MassToleranceId:
                    return ComputeMassTolerance();
                case MSSettingsReportCategory.MassToleranceUnitId:
                    return new ReportValue(MsSettings.MassTolerance.Unit.ToLocalizedString());
                case MSSettingsReportCategory.SmoothingTypeId:
                    return ComputeSmoothingType();
                case MSSettingsReportCategory.NumberSmoothingPointsId:
                    return ComputeSmoothingPoints();
                default:
                    {
                        return UnknownVariableError(MSSettingsVariableResources.NAME_MS_SETTINGS_CATEGORY, identifier);
                    }
            }
        }

        /// <summary>
        /// The numeric helpers share one pattern: read a nullable Value, return its underlying
        /// value when it is set, and otherwise return an error that names that setting.
        /// </summary>
        private ReportValue ComputeSmoothingPoints()
        {
            if (MsSettings.Smoothing.NumberOfPoints.Value != null)
            {
                return new ReportValue(MsSettings.Smoothing.NumberOfPoints.Value.Value);
            }
            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_SMOOTH_POINTS_VALUE);
        }

        private ReportValue ComputeSmoothingType()
        {
            // Each known algorithm maps to its own localized resource text. An enum value not
            // listed here gives the unknown-algorithm error rather than an empty value.
            switch (MsSettings.Smoothing.UsedAlgorithm)
            {
                case SmoothingAlgorithm.Gaussian:
                    return new ReportValue(MSSettingsVariableResources.SmoothingAlgorithmGaussian);
                case SmoothingAlgorithm.MovingAverage:
                    return new ReportValue(MSSettingsVariableResources.SmoothingAlgorithmMovingAverage);
                case SmoothingAlgorithm.None:
                    return new ReportValue(MSSettingsVariableResources.SmoothingAlgorithmNone);
                case SmoothingAlgorithm.Olympic:
                    return new ReportValue(MSSettingsVariableResources.SmoothingAlgorithmOlympic);
                case SmoothingAlgorithm.SavitzkyGolay:
                    return new ReportValue(MSSettingsVariableResources.SmoothingAlgorithmSavitzkyGolay);
                default:
                    return ReportUtilities.Error(MSSettingsVariableResources.ERR_UNKNOWN_SMOOTHING_ALGORITHM);
            }
        }

        private ReportValue ComputeMassTolerance()
        {
            if (MsSettings.MassTolerance.Tolerance.Value != null)
            {
                return new ReportValue(MsSettings.MassTolerance.Tolerance.Value.Value);
            }
            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_MASS_TOLERANCE_VALUE);
        }

        private ReportValue ComputeFixedThreshold()
        {
            if (MsSettings.NoiseReduction.FixedThreshold.Value != null)
            {
                return new ReportValue(MsSettings.NoiseReduction.FixedThreshold.Value.Value);
            }
            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_FIX_THRESHOLD_VALUE);
        }

        private ReportValue ComputeRelativeThreshold()
        {
            if (MsSettings.NoiseReduction.RelativeThreshold.Value != null)
            {
                return new ReportValue(MsSettings.NoiseReduction.RelativeThreshold.Value.Value);
            }
            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_REL_THRESHOLD_VALUE);
        }

        /// <summary>
        /// The Errorable from GetFixedSubtractionRange holds either the selected range or the
        /// argument error. ToReportValue turns it into the result by projecting MaximumValue.
        /// </summary>
        private ReportValue ConputeFixedBLCeorrectionRangeMax(IReportVariableArguments arguments)
        {
            var range = GetFixedSubtractionRange(arguments);

            return range.ToReportValue(r => r.MaximumValue);
        }

        private ReportValue ComputeFixedBlCorrectionRangeMin(IReportVariableArguments arguments)
        {
            var range = GetFixedSubtractionRange(arguments);
            return range.ToReportValue(r => r.MinimumValue);
        }

        /// <summary>
        /// Validates the single parameter declared for the range variables: there must be exactly
        /// one argument, it must be a string, and its lowercase form must be "1st" or "2nd". For
        /// example, "2ND" lowers to "2nd" and returns FixedSecondRange. Two arguments return the
        /// parameter-count error, a number returns the string-expected error for index 0, and "3rd"
        /// returns the invalid-value error naming "3rd".
        /// </summary>
        private Errorable<INumericRange> GetFixedSubtractionRange(IReportVariableArguments arguments)
        {
            if (arguments.Count != 1)
            {
                return ReportUtilities.InvalidParameterCountException(1);
            }
            var arg = arguments[0];
            if (!arg.IsString)
            {
                return ReportUtilities.StringExpectedException(0);
            }
            string rangeType = arg.StringValue;
            // ToLowerInvariant makes the match case-insensitive without depending on the current
            // culture.
            switch (rangeType.ToLowerInvariant())
            {
                case "1st":
                    return new Errorable<INumericRange>(MsSettings.BaselineCorrection.FixedFirstRange);
                case "2nd":
                    return new Errorable<INumericRange>(MsSettings.BaselineCorrection.FixedSecondRange);
            }
            // The error reports the text as the caller wrote it, not the lowered form.
            return ReportUtilities.InvalidParameterValueException(rangeType);
        }

        private ReportValue ComputeRightRegionBunch()
        {
            if(MsSettings.BaselineCorrection.RightRegionBunch.Value!= null)
                return new ReportValue(MsSettings.BaselineCorrection.RightRegionBunch.Value.Value);
            
            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_RIGHT_REGION_BUNCH_VALUE);
        }

        private ReportValue ComputeLeftRegionBunch()
        {
            if (MsSettings.BaselineCorrection.LeftRegionBunch.Value != null)
                return new ReportValue(MsSettings.BaselineCorrection.LeftRegionBunch.Value.Value);

            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_LEFT_REGION_BUNCH_VALUE);
        }

        /// <summary>
        /// Unlike the other numeric helpers, this reads its value directly from MsSettings rather
        /// than from a nested settings group.
        /// </summary>
        private ReportValue ComputePeakSpectrumBunch()
        {
            if(MsSettings.PeakSpectrumBunch.Value != null)
                return new ReportValue(MsSettings.PeakSpectrumBunch.Value.Value);

            return ReportUtilities.Error(MSSettingsVariableResources.ERR_NO_PEAK_SPECTRUM_BUNCH_VALUE);
        }

        #endregion
    }
}
