/*
 * Publishes four MulticonsensusMerge processing settings as report variables. The category type
 * registers each variable once, on a shared singleton, with its display name, quoted description,
 * value type, unit and number format. The report object resolves the injection's processing method
 * on every lookup and reads the matching setting. Both types use the same identifier constants for
 * registration and lookup.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.IntactDeconvolutionData.Parameters;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.IntactDeconvolution
{
    /// <summary>
    /// Provides access to MulticonsensusMerge parameters used in intact protein analysis.
    /// </summary>
    public sealed class MulticonsensusMergeParameterReportCategory : ReportCategory
    {
        /// <summary>
        /// Identifier strings shared by the registrations in the constructor and the case labels in
        /// MulticonsensusMergeParameterReportObject.GetValue.
        /// </summary>
        public const string MassToleranceId = "massTolerance";
        public const string MassToleranceTypeId = "massToleranceType";
        public const string RtToleranceId = "rtTolerance";
        public const string MinimumRequiredOccurrencesId = "minimumRequiredOccurrences";

        private static MulticonsensusMergeParameterReportCategory s_NeutralInstance;

        /// <summary>
        /// Private, so the only instance comes from NeutralInstance. Units are passed with their
        /// quotes included, and the empty unit is the quoted empty string.
        /// </summary>
        private MulticonsensusMergeParameterReportCategory()
            : base(IntactDeconvolutionResources.CategoryName, HelpTopicId.MulticonsensusMergeParameterizationCategory)
        {
            AddVariableDescription(MassToleranceId, GetDisplayName("MassTolerance"), GetDescription("MassTolerance"),
                ReportValue.ValueType.Number, "\"m/z\"", "0.0000", NoParameters,
                HelpTopicId.MulticonsensusMergeParameterization_MassTolerance);
            // Registered as a string variable because GetValue returns the tolerance type as text.
            AddStringVariableDescription(MassToleranceTypeId, GetDisplayName("MassToleranceType"), GetDescription("MassToleranceType"), NoParameters, HelpTopicId.MulticonsensusMergeParameterization_MassToleranceType);
            AddVariableDescription(RtToleranceId, GetDisplayName("RtTolerance"), GetDescription("RtTolerance"),
                ReportValue.ValueType.Number, "\"min\"", "0.00", NoParameters,
                HelpTopicId.MulticonsensusMergeParameterization_RtTolerance);
            // Format "0" suits the whole-number count, which GetValue casts to double.
            AddVariableDescription(MinimumRequiredOccurrencesId, GetDisplayName("MinimumRequiredOccurrences"), GetDescription("MinimumRequiredOccurrences"),
                ReportValue.ValueType.Number, "\"\"", "0", NoParameters,
                HelpTopicId.MulticonsensusMergeParameterization_MinimumRequiredOccurrences);
        }

        /// <summary>
        /// Built on first access and reused for every later call.
        /// </summary>
        public static IReportObjectDescription NeutralInstance => s_NeutralInstance ?? (s_NeutralInstance = new MulticonsensusMergeParameterReportCategory());

        private static string GetDisplayName(string propertyName)
        {
            return ParameterBase.GetDisplayName(typeof(MulticonsensusMergeParameters), propertyName);
        }

        private static string GetDescription(string propertyName)
        {
            // Only the description is quoted; the display name is used as returned.
            return StringHelper.Quote(ParameterBase.GetDescription(typeof(MulticonsensusMergeParameters), propertyName));
        }
    }

    /// <summary>
    /// Provides access to selected Multiconsensus merge parameters used in intact protein analysis.
    /// </summary>
    public class MulticonsensusMergeParameterReportObject : ReportObjectBase
    {
        public MulticonsensusMergeParameterReportObject(IInjection injection)
        {
            // A null injection fails here at construction rather than when a report is evaluated.
            if (injection == null) { throw new ArgumentNullException(nameof(injection)); }
            Injection = injection;
        }

        private IInjection Injection { get; }

        /// <summary>
        /// Looked up afresh on each read, so a change to the injection's processing method is seen
        /// by later GetValue calls; null when there is no processing method.
        /// </summary>
        private MulticonsensusMergeParameters MulticonsensusMergeParameters
        {
            get
            {
                IProcessingMethod processingMethod = Injection?.ProcessingMethod;
                if (processingMethod == null)
                {
                    return null;
                }

                var intactDeconvolutionParameters = processingMethod.GetIntactDeconvolutionParameters();
                return intactDeconvolutionParameters.MulticonsensusMergeParameters;
            }

        }

        public override IReportObjectDescription Description
        {
            get { return MulticonsensusMergeParameterReportCategory.NeutralInstance; }
        }

        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Read once into a local so the lookup chain runs a single time per call.
            MulticonsensusMergeParameters multiconsensusMergeParameters = MulticonsensusMergeParameters;

            if (multiconsensusMergeParameters == null)
            {
                // Any identifier, known or not, yields this error when no parameters are
                // available.
                return ReportUtilities.Error(IntactDeconvolutionResources.ErrorNoMulticonsensusMergeParameters);
            }

            switch (identifier)
            {
                case MulticonsensusMergeParameterReportCategory.MassToleranceId:
                    return new ReportValue(multiconsensusMergeParameters.MassTolerance);
                case MulticonsensusMergeParameterReportCategory.MassToleranceTypeId:
                    // The tolerance type is reported through ToString, matching its string
                    // registration.
                    return new ReportValue((multiconsensusMergeParameters.MassToleranceType).ToString());
                case MulticonsensusMergeParameterReportCategory.RtToleranceId:
                    return new ReportValue(multiconsensusMergeParameters.RtTolerance);
                case MulticonsensusMergeParameterReportCategory.MinimumRequiredOccurrencesId:
                    return new ReportValue((double)multiconsensusMergeParameters.MinimumRequiredOccurrences);
            }

            // Unknown identifiers come back as a value wrapping the exception instead of being
            // thrown.
            return new ReportValue(new UnknownReportVariableException(identifier));
        }
    }
}
