using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    /// <summary>
    /// Holds report descriptions for 'Composite Scoring' variables.
    /// </summary>
    public sealed class CompositeScoringReportCategory : ReportCategory
    {
        #region Constant variable identifiers
        /// <summary>report variable identifier for check, if amount ratio is used</summary>
        public const string AmountRatioUsedId = "amountRatioUsed";
        /// <summary>report variable identifier for the amount ratio reference channel</summary>
        public const string AmountRatioRefChannelId = "amountRatioRefChannel";
        /// <summary>report variable identifier for the amount ratio confirmation channel</summary>
        public const string AmountRatioConfChannelId = "amountRatioConfChannel";
        /// <summary>report variable identifier for the amount ratio tolerance</summary>
        public const string AmountRatioToleranceId = "amountRatioTolerance";
        /// <summary>report variable identifier for the pass threshold</summary>
        public const string PassThresholdId = "passThreshold";
        /// <summary>report variable identifier for the fail threshold</summary>
        public const string FailThresholdId = "failThreshold";

        /// <summary>report variable identifier for check, if the isotopic model is used</summary>
        public const string ConfIonRatioUsedId = "confIonRatioUsed";
        /// <summary>report variable identifier for check, if the isotopic dot product is used</summary>
        public const string DotProductUsedId = "dotProductUsed";
        /// <summary>report variable identifier for the threshold of the isotopic dot product</summary>
        public const string DotProductThresholdId = "dotProductThreshold";

        /// <summary>report variable identifier for check, if the mass accuracy is used</summary>
        public const string MassAccuracyUsedId = "massAccuracyUsed";
        /// <summary>report variable identifier for the threshold of the mass accuracy</summary>
        public const string MassAccuracyThresholdId = "massAccuracyThreshold";
        /// <summary>report variable identifier for the unit of the mass accuracy</summary>
        public const string MassAccuracyUnitId = "massAccuracyUnit";

        /// <summary>report variable identifier for check, if the apex alignment is used</summary>
        public const string ApexAlignUsedId = "apexAlignUsed";
        /// <summary>report variable identifier for the threshold of the apex alignment</summary>
        public const string ApexAlignThresholdId = "apexAlignThreshold";

        #endregion

        #region Singleton

        /// <summary>
        /// The lazy singleton is created without locking, so concurrent first access may build more
        /// than one instance; each is constructed identically, so any of them serves.
        /// </summary>
        private static CompositeScoringReportCategory m_NeutralInstance;

        /// <summary>
        /// Singleton representing a category with correct <see cref="VariableDescription" />s and
        /// <see cref="FunctionDescription" />s.
        /// </summary>
        public static CompositeScoringReportCategory NeutralInstance
        {
            get
            {
                if (m_NeutralInstance == null)
                {
                    m_NeutralInstance = new CompositeScoringReportCategory();
                }

                return m_NeutralInstance;
            }
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Creates a new instance of <see cref="CompositeScoringReportCategory" />.
        /// </summary>
        private CompositeScoringReportCategory()
            : base(CompositeScoringVariableResources.CompositeScoringCategory, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring)
        {
            // The order of registration defines the variables this category offers; each
            // identifier constant above must be registered exactly once here for it to be
            // resolvable.
            AddVariableDescription(AmountRatioUsedId, CompositeScoringVariableResources.AmountRatioUsed, CompositeScoringVariableResources.AmountRatioUsedHeader,
                ReportValue.ValueType.Boolean, "\"\"",
                Constants.GeneralFormat, NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_amountRatioUsed);

            AddStringVariableDescription(AmountRatioConfChannelId,
                CompositeScoringVariableResources.AmountRatioConfirmationChannel, CompositeScoringVariableResources.AmountRatioConfirmationChannelHeader,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_amountRatioConfirmationChannel);

            AddStringVariableDescription(AmountRatioRefChannelId,
                CompositeScoringVariableResources.AmountRatioRefChannel, CompositeScoringVariableResources.AmountRatioRefChannelHeader,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_amountRatioRefChannel);

            // The tolerance is a percentage shown with one decimal, e.g. 12.5 displays as 12.5 %.
            AddVariableDescription(AmountRatioToleranceId, CompositeScoringVariableResources.AmountRatioTolerance, CompositeScoringVariableResources.AmountRatioToleranceHeader,
                ReportValue.ValueType.Number, "\"%\"", "0.0", NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_amountRatioTolerance);

            // Pass and fail thresholds are shown as whole numbers with no unit.
            AddVariableDescription(PassThresholdId, CompositeScoringVariableResources.PassThreshold, CompositeScoringVariableResources.PassThresholdHeader,
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_passThreshold);

            AddVariableDescription(FailThresholdId, CompositeScoringVariableResources.FailThreshold, CompositeScoringVariableResources.FailThresholdHeader,
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_failThreshold);

            AddVariableDescription(ConfIonRatioUsedId, CompositeScoringVariableResources.ConfIonRatioUsed, CompositeScoringVariableResources.ConfIonRatioUsedHeader,
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_confIonRatioUsed);

            AddVariableDescription(DotProductUsedId, CompositeScoringVariableResources.DotProductUsed, CompositeScoringVariableResources.DotProductUsedHeader,
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_dotProductUsed);

            // The dot product threshold is shown with four decimals, e.g. 0.95 displays as 0.9500.
            AddVariableDescription(DotProductThresholdId, CompositeScoringVariableResources.DotProductThreshold, CompositeScoringVariableResources.DotProductThresholdHeader,
                ReportValue.ValueType.Number, "\"\"", "0.0000",
                NoParameters, Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_dotProductThreshold);

            AddVariableDescription(MassAccuracyUsedId, CompositeScoringVariableResources.MassAccuracyUsed, CompositeScoringVariableResources.MassAccuracyUsedHeader,
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_massAccuracyUsed);

            // The mass accuracy threshold carries no unit of its own; its unit is reported
            // separately through the mass accuracy unit variable.
            AddVariableDescription(MassAccuracyThresholdId, CompositeScoringVariableResources.MassAccuracyThreshold, CompositeScoringVariableResources.MassAccuracyThresholdHeader,
                ReportValue.ValueType.Number, "\"\"", "0.00", NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_massAccuracyThreshold);

            AddStringVariableDescription(MassAccuracyUnitId,
                CompositeScoringVariableResources.MassAccuracyUnit, CompositeScoringVariableResources.MassAccuracyUnitHeader,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_massAccuracyUnit);

            AddVariableDescription(ApexAlignUsedId, CompositeScoringVariableResources.ApexAlignUsed, CompositeScoringVariableResources.ApexAlignUsedHeader,
                ReportValue.ValueType.Boolean, "\"\"", Constants.GeneralFormat, NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_apexAlignUsed);

            // The apex alignment threshold is a time in minutes, shown with two decimals.
            AddVariableDescription(ApexAlignThresholdId, CompositeScoringVariableResources.ApexAlignThreshold, CompositeScoringVariableResources.ApexAlignThresholdHeader,
                ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters,
                Mivotor.Chromeleon.Help.HelpTopicId.RepVar_CompositeScoring_apexAlignThreshold);
        }

        #endregion
    }
}
