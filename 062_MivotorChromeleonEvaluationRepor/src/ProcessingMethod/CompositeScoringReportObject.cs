using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    /// <summary>
    /// This class contains report variables related to the Composite
    /// </summary>
    public class CompositeScoringReportObject : ReportObjectBase
    {
        #region Construction

        /// <summary>
        /// Wraps one composite scoring setting set; every variable below reads from it on each
        /// call, so later changes to the object show up in reports without rebuilding this wrapper.
        /// </summary>
        public CompositeScoringReportObject(ICompositeScoring compositeScoring)
        {
            // No null check here, unlike the library screening object; a null value only surfaces
            // when a variable is evaluated.
            CompositeScoring = compositeScoring;
        }

        #endregion Construction

        #region Properties

        // The composite scoring.
        public ICompositeScoring CompositeScoring { get; private set; }

        // The CustomReportObject description.
        public override IReportObjectDescription Description => CompositeScoringReportCategory.NeutralInstance;

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Returns the value of the specified report variable.
        /// </summary>
        /// <param name="identifier">The variable name without the category name.</param>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed variable value.</returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            CompositeScoringReportCategory category = CompositeScoringReportCategory.NeutralInstance;

            // The category maps the identifier to its canonical id regardless of case, so the case
            // labels must match the ids exactly as the category declares them.
            switch (category.GetIdCaseInsensitively(identifier))
            {
                case "amountRatioUsed":
                    return GetIsAmountRatioUsed(arguments);
                case "amountRatioRefChannel":
                    return GetAmountRatioRefChannel(arguments);
                case "amountRatioConfChannel":
                    return GetAmountRatioConfirmationChannel(arguments);
                case "amountRatioTolerance":
                    return GetAmountRatioTolerance(arguments);
                case "passThreshold":
                    return ComputePassThreshold(arguments);
                case "failThreshold":
                    return ComputeFailThreshold(arguments);
                case "confIonRatioUsed":
                    return ComputeIsConfIonRatioUsed(arguments);
                case "dotProductUsed":
                    return ComputeIsDotProductUsed(arguments);
                case "dotProductThreshold":
                    return ComputeDotProductThreshold(arguments);
                case "massAccuracyUsed":
                    return ComputeIsMassAccuracyUsed(arguments);
                case "massAccuracyThreshold":
                    return ComputeMassAccuracyThreshold(arguments);
                case "massAccuracyUnit":
                    return ComputeMassAccuracyUnit(arguments);
                case "apexAlignUsed":
                    return ComputeIsApexAlignUsed(arguments);
                case "apexAlignThreshold":
                    return ComputeApexAlignThreshold(arguments);
                // Any identifier the category does not resolve to one of the ids above lands here
                // and becomes an error value rather than an exception.
                default:
                    return UnknownVariableError(CompositeScoringVariableResources.CompositeScoringCategory, identifier);
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Gets if amount ratio is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>True if the amount ratio is used, false otherwise</returns>
        private ReportValue GetIsAmountRatioUsed(IReportVariableArguments arguments)
        {
            // Every variable in this class takes no arguments; passing any yields a parameter
            // count error instead of ignoring the extras.
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // Reports whether the amount ratio criterion is required by the scoring, read through
            // the indexer keyed by scoring type.
            return new ReportValue(CompositeScoring[ScoringType.AmountRatio].Required);
        }

        /// <summary>
        /// Gets the amount ratio reference channel name.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The amount ratio reference channel name</returns>
        private ReportValue GetAmountRatioRefChannel(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // The channel is converted with ToString, so the report shows whatever text that type
            // produces, not a localized label.
            return new ReportValue(CompositeScoring.GetAmountRatioRefChannel().ToString());
        }

        /// <summary>
        /// Gets the amount ratio confirmation channel name.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The amount ratio confirmation channel name</returns>
        private ReportValue GetAmountRatioConfirmationChannel(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            return new ReportValue(CompositeScoring.GetAmountRatioConfChannel().ToString());
        }

        /// <summary>
        /// Gets the amount ratio tolerance.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The amount ratio tolerance</returns>
        private ReportValue GetAmountRatioTolerance(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            // A missing threshold is reported as the default of its numeric type, zero, so a
            // report cannot tell an unset tolerance from a zero one.
            return new ReportValue(CompositeScoring.GetAmountRatioThreshold().Value.GetValueOrDefault());
        }

        /// <summary>
        /// Computes the pass threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputePassThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // Converted through ToReportValue rather than a plain constructor, so the threshold's
            // own conversion decides how an absent value is shown.
            return CompositeScoring.PassThreshold.ToReportValue();
        }

        /// <summary>
        /// Computes the fail threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeFailThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // Same conversion as the pass threshold; the two are reported independently and no
            // ordering between them is checked here.
            return CompositeScoring.FailThreshold.ToReportValue();
        }

        /// <summary>
        /// Computes if confirm confirmation ratio is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeIsConfIonRatioUsed(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // The variable name says confirmation ion ratio; it reads the ConfirmIonRatio scoring
            // entry.
            return new ReportValue(CompositeScoring[ScoringType.ConfirmIonRatio].Required);
        }

        /// <summary>
        /// Computes if isotopic dot product is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeIsDotProductUsed(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            return new ReportValue(CompositeScoring[ScoringType.IsoDotProduct].Required);
        }

        /// <summary>
        /// Computes the isotopic dot product threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeDotProductThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // As with the tolerance, an unset dot product threshold comes out as zero.
            return new ReportValue(CompositeScoring.GetIsoDotProductThreshold().Value.GetValueOrDefault());
        }

        /// <summary>
        /// Computes if mass accuracy is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeIsMassAccuracyUsed(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            return new ReportValue(CompositeScoring[ScoringType.MassAccuracy].Required);
        }

        /// <summary>
        /// Computes the mass accuracy threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeMassAccuracyThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // An unset mass accuracy threshold comes out as zero; read it together with the unit
            // variable to interpret the number.
            return new ReportValue(CompositeScoring.GetMassAccuracyThreshold().Value.GetValueOrDefault());
        }

        /// <summary>
        /// Computes the mass accuracy unit.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeMassAccuracyUnit(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }
            // The unit is reported as its ToString text, so renaming the underlying member changes
            // the report output.
            return new ReportValue(CompositeScoring.GetMassAccuracyUnit().ToString());
        }

        /// <summary>
        /// Computes if apex alignment is used.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeIsApexAlignUsed(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            return new ReportValue(CompositeScoring[ScoringType.ApexAlignment].Required);
        }

        /// <summary>
        /// Computes the apex alignment threshold.
        /// </summary>
        /// <param name="arguments">The variable arguments used.</param>
        /// <returns>The computed result.</returns>
        private ReportValue ComputeApexAlignThreshold(IReportVariableArguments arguments)
        {
            if (arguments.Count > 0)
            {
                return InvalidParameterCountError(0);
            }

            // An unset apex alignment threshold comes out as zero, like the other thresholds read
            // through GetValueOrDefault.
            return new ReportValue(CompositeScoring.GetApexAlignmentThreshold().Value.GetValueOrDefault());
        }

        #endregion Private methods
    }
}
