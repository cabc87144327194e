using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring {
    /// <summary>
    /// The component scoring AmountRatio.
    /// </summary>
    internal class AmountRatioScoring : IScoring {
        /// <summary>
        /// Gets AmountRatio scoring errors. Not empty, in the case of Confirm method returns false.
        /// </summary>
        public IEnumerable<string> ErrorDescriptions {
            get {
                return m_ErrorDescriptions;
            }
        }

        /// <summary>
        /// Confirms component's chromatogram peak according AmountRatio thersehold.
        /// </summary>
        /// <param name="chromatogram">The chromatogram.</param>
        /// <param name="component">The component.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>
        /// <c>true</c> if confimed, false otherwise (errors).
        /// </returns>
        public bool Confirm(IChromatogram chromatogram, IComponent component, IEnumerable<IValue> parameters) {
            if (chromatogram == null) {
                throw new ArgumentNullException("chromatogram");
            }

            if (component == null) {
                throw new ArgumentNullException("component");
            }

            if (parameters == null) {
                throw new ArgumentNullException("parameters");
            }

            var threshold = CompositeScoringExtensions.GetAmountRatioThreshold(parameters);
            double value = (threshold != null) ? threshold.Value.GetValueOrDefault() : 0.0;

            // The threshold has to lie between 0.1 and 50 inclusive, within epsilon tolerance.
            // Outside that range this throws instead of recording an error, so a bad method
            // setting surfaces as an exception, not as a failed score.
            if (threshold != null && threshold.Value.HasValue && (!value.EpsilonGreaterOrEqual(s_ToleranceLowLimit) || !value.EpsilonLessOrEqual(s_ToleranceHighLimit))) {
                throw new ArgumentOutOfRangeException("parameters");
            }

            var injection = chromatogram.Injection;
            if (injection == null) {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoInjection);
                return false;
            }

            var processingMethod = component.GetProcessingMethod();
            if (processingMethod == null) {
                m_ErrorDescriptions.Add(CompositeScoringResources.ErrorNoProcessingMethod);
                return false;
            }

            // get the path ref channel from the parameters
            string refChannelPath = CompositeScoringExtensions.GetAmountRatioRefChannel(parameters).BindingValue;

            // The reference channel is mandatory. If it cannot be resolved, scoring stops here
            // with an error and the confirming channel is never looked up.
            var refChromatogram = GetChromatogram(injection, refChannelPath);
            if (refChromatogram == null) {
                m_ErrorDescriptions.Add(CompositeScoringResources.InvalidRefChromatogram);
                return false;
            }

            // in the case of 2D data same value as chromatogram caller "might" be expected
            var confChromatogram = chromatogram;

            // if the path for the potentiel confirming channel exists 
            // the confirmign chromatogram might differ from the chromatogram
            // the confirmation scoring is called with - .e.g. in multi-channel 2D data
            var confChannelPath = CompositeScoringExtensions.GetAmountRatioConfChannel(parameters).BindingValue;
            // An empty confirming path keeps the chromatogram the scoring was called with. A
            // non-empty path replaces it, and may resolve to null, which the difference
            // computation reports as an invalid confirming chromatogram.
            if (!string.IsNullOrEmpty(confChannelPath)) {
                confChromatogram = GetChromatogram(injection, confChannelPath);
            }

            string errorDescription;
            var value2Ds = Get2DChannelPeakAmountDifference(injection, component, confChromatogram, refChromatogram, out errorDescription);

            // Success depends only on the difference computation leaving no error text. Its 0.0
            // return on error is never compared against the threshold.
            bool result = string.IsNullOrEmpty(errorDescription);
            if (result) {
                // The band is symmetric around zero. With threshold 20: reference 100 and
                // confirming 130 gives 30%, which fails. Confirming 85 gives -15%, which passes.
                // Without a threshold value, no band check is done.
                if (threshold != null && threshold.Value.HasValue && Math.Abs(value2Ds) > threshold.Value.GetValueOrDefault()) {
                    // amount difference is greater than threshold - error
                    result = false;

                    // construct error description
                    errorDescription = String.Format(System.Globalization.CultureInfo.CurrentCulture, CompositeScoringResources.Format2DChannelError, value2Ds, (-threshold.Value), threshold.Value);
                }
            }

            // The description is added even on success, so the list can hold empty strings. It
            // also keeps growing across calls on the same instance.
            m_ErrorDescriptions.Add(errorDescription);
            return result;
        }

        /// <summary>
        /// Gets the (composite scoring specific) chromatogram for the passed channel path.
        /// </summary>
        public static IChromatogram GetChromatogram(IInjection injection, string channelName) {
            // check which channel should be used for confirming
            var channel = ChannelHelpers.TryGetChannel(injection, channelName);

            return injection.TryGetChromatogram(channel);
        }

        /// <summary>
        /// Gets the amount percent difference value (for the passed "2D" channels)
        /// for the passed (scoring) component.
        /// Main channel (2D) is allways confirmation channel.
        /// </summary>
        /// <returns>
        /// 0.0 if the passed confirming or reference chromatogram is null or an error occurred, otherwise
        /// 
        /// AmountPeak(confChrom) - AmountPeak(refChrom) / AmountPeak(refChrom) * 100.0
        /// </returns>
        public static double Get2DChannelPeakAmountDifference(IInjection injection, IComponent component, IChromatogram confirmingChromatogram, IChromatogram refChromatogram, out string errorDescription) {
            errorDescription = String.Empty;

            if (refChromatogram == null) {
                // reference chromatogram could not be found
                errorDescription = CompositeScoringResources.InvalidRefChromatogram;
                return 0.0;
            }

            // The reference amount is read first. The confirming channel is only examined when
            // that read succeeded, so a reference error hides any confirming-channel error.
            var uvAmount = GetChannelPeakAmount(injection, refChromatogram, component, out errorDescription);

            // avoid "Can't get peak information: Peak not found in channel <channel.ChannelName>."
            if (String.IsNullOrEmpty(errorDescription)) {
                if (confirmingChromatogram == null) {
                    // confirming chromatogram could not be found
                    errorDescription = CompositeScoringResources.InvalidConfChromatogram;
                    return 0.0;
                }

                var mainAmount = GetChannelPeakAmount(injection, confirmingChromatogram, component, out errorDescription);
                // avoid "Can't get peak information: Peak not found in channel <channel.ChannelName>."
                if (String.IsNullOrEmpty(errorDescription) && uvAmount != 0.0) {
                    // Example: reference 200, confirming 250 gives ((250 - 200) / 200) * 100 =
                    // 25.0. A reference amount of exactly 0 returns 0.0 with no error text.
                    return ((mainAmount - uvAmount) / uvAmount) * 100.0;
                }
            }

            return 0.0;
        }

        internal static double GetChannelPeakAmount(IInjection injection, IChromatogram chromatogram, IComponent component, out string errorDescription) {
            double? result = 0.0;
            errorDescription = String.Empty;

            if (chromatogram.Error != null) {
                errorDescription = String.Format(CompositeScoringResources.FormatChromatogramError, chromatogram.Error.Message);
                return result.Value;
            }

            var peak = chromatogram.Peaks.GetPeakOfComponent(component);

            if (peak == null) {
                errorDescription = String.Format(CompositeScoringResources.FormatPeakNotFoundInChannel, chromatogram.Channel.ChannelName);
                return result.Value;
            }

            // The peak is wrapped so its amount comes from evaluating the "amount" report variable
            // with no arguments.
            var compPeak = new PeakReportObject(peak, null, null);

            var retValue = compPeak.GetValue("amount", ReportVariableArguments.Empty);

            if (retValue != null && !retValue.IsError) {
                result = retValue.NumericValue;
            } else {
                errorDescription = retValue.ErrorValue.Message;
            }

            return result.Value;
        }

        private readonly List<string> m_ErrorDescriptions = new List<string>();

        /// <summary>
        /// These limits bound the threshold, which is compared against a percentage difference.
        /// </summary>
        private static readonly float s_ToleranceLowLimit = 0.1f;
        private static readonly float s_ToleranceHighLimit = 50.0f;
    }
}
