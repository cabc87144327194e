using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring
{
    /// <summary>
    /// Provides extension methods for various scoring-related data items.
    /// </summary>
    public static class CompositeScoringExtensions
    {
        #region Public Extension Methods

        /// <summary>
        /// Determines whether the specified scoring method can score the
        /// given chromatogram and component.
        /// </summary>
        /// <param name="scoringMethod">The tested scoring method.</param>
        /// <param name="chromatogram">The chromatogram for the scoring.</param>
        /// <param name="component">The component for the scoring.</param>
        /// <returns>True if the available data allows scoring with the method.</returns>
        public static bool CanScore(
            this IScoringMethod scoringMethod,
            IChromatogram chromatogram,
            IComponent component)
        {
            var result = ((scoringMethod != null) && (chromatogram != null) && (component != null));
            if (result)
            {
                switch (scoringMethod.ScoringType)
                {
                    case ScoringType.ConfirmIonRatio:
                    case ScoringType.IsoDotProduct:
                    case ScoringType.MassAccuracy:
                    case ScoringType.ApexAlignment:
                        // The four MS-based checks need raw MS data and at least one trace setting
                        // other than the quantification peak to confirm against.
                        result = ((chromatogram.Injection != null) && (chromatogram.Injection.MSRawItems.Count > 0) &&
                                  (component.MassTraceExtractionSettings != null) &&
                                  (component.MassTraceExtractionSettings.QuanPeak != null) &&
                                  (component.MassTraceExtractionSettings.MassTraceSettingsList != null) &&
                                          component.MassTraceExtractionSettings.MassTraceSettingsList.Except(new[] { component.MassTraceExtractionSettings.QuanPeak }).Any());
                        break;

                    case ScoringType.AmountRatio:
                        // Amount ratio needs a signal and an existing peak for the component in
                        // this chromatogram.
                        result = ((chromatogram.Injection != null) && (chromatogram.Injection.Signals.Count > 0) && (chromatogram.Peaks != null) && (chromatogram.Peaks.GetPeakOfComponent(component) != null));
                        break;

                    // Any unlisted scoring type is reported as not scorable, which keeps
                    // CreateScoring from throwing for it through the checked paths.
                    default:
                        result = false;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Scores the given component using the specified scoring method for the given chromatogram.
        /// This method behaves the same as ICompositeScoring.Score().
        /// </summary>
        /// <param name="method">The scoring method</param>
        /// <param name="chromatogram">The chromatogram that belongs to the specified component.</param>
        /// <param name="component">The component that should be scored.</param>
        /// <returns>The result of the scoring.</returns>
        public static CompositeScoringResult Score(this IScoringMethod method, IChromatogram chromatogram, IComponent component)
        {
            // Detection is checked before scorability, so an undetected component reports "not
            // found" even if the method could not have run.
            var isComponentDetected = IsComponentDetected(chromatogram, component);

            if (isComponentDetected)
            {
                if (!CanScore(method, chromatogram, component))
                {
                    return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ScoringFailed, CompositeScoringResources.ErrorCannotScoreWithCurrentData);
                }

                // A new scoring instance is created on each call, so error descriptions do not
                // carry over between calls.
                var sm = CreateScoring(method.ScoringType);
                if (!sm.Confirm(chromatogram, component, method.Parameters))
                {
                    // Only the first error of the single method is reported. This may be null if
                    // the scoring gave no description.
                    var errorText = sm.ErrorDescriptions.FirstOrDefault();
                    return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ScoringFailed, errorText);
                }

                return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ScoringPassed, string.Empty);
            }

            return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ComponentNotFound, CompositeScoringResources.StatusComponentNotFound);
        }

        /// <summary>
        /// Scores the given component for the given chromatogram using all scoring methods of a given scoring data item.
        /// The result depends on the scoring data items type (enhanced composite scoring) and the parameters of that type
        /// (i.e. "PassThreshold", "FailThreshold" and "RequiredMethods").
        /// </summary>
        /// <param name="compositeScoring">The composite scoring data item.</param>
        /// <param name="chromatogram">The chromatogram that belongs to the specified component.</param>
        /// <param name="component">The component that should be scored.</param>
        /// <returns>The result of the scoring.</returns>
        public static CompositeScoringResult Score(this ICompositeScoring compositeScoring, IChromatogram chromatogram, IComponent component)
        {
            var result = null as CompositeScoringResult;
            if (compositeScoring == null)
            {
                throw new ArgumentNullException("compositeScoring");
            }

            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }

            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            if (chromatogram.Injection != null)
            {
                var injectionId = null as string;
                Tuple<Guid, Guid> key = null;
                // Results are cached only when the injection has a parent. The parent id groups
                // the cache entries, and the key is component plus chromatogram.
                if (chromatogram.Injection.Parent != null)
                {
                    injectionId = chromatogram.Injection.Parent.Id.ToString();
                    key = CreateCacheResultKey(component.Id, chromatogram.Id);
                    // A cached result is returned before any detection or scoring, so later
                    // changes to the data are not reflected until the cache entry is replaced or
                    // cleared.
                    if (CompositeScoringResultCache.TryGetFromCache(injectionId, key, out result))
                    {
                        return result;
                    }
                }

                var isComponentDetected = IsComponentDetected(chromatogram, component);
                if (isComponentDetected)
                {
                    // Methods whose data is not available are dropped rather than counted as
                    // failures. The thresholds are therefore compared against a smaller set of
                    // methods, and may be unreachable.
                    var filteredMethods = compositeScoring.RequiredMethods.Where(method => CanScore(method, chromatogram, component))
                                                                          .ToList();
                    if (filteredMethods.Any())
                    {
                        // The thresholds are truncated to int, and a missing value becomes 0. With
                        // both at 0, any set of methods passes. Example: PassThreshold 2.9 is
                        // treated as 2.
                        result = Score(chromatogram, component, filteredMethods, (int)compositeScoring.PassThreshold.Value.GetValueOrDefault(), (int)compositeScoring.FailThreshold.Value.GetValueOrDefault());
                    }
                    else
                    {
                        // When no required method can run, the result is "found" and not a scoring
                        // outcome.
                        result = new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ComponentFound, CompositeScoringResources.StatusComponentFound);
                    }
                }
                else
                {
                    result = new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ComponentNotFound, CompositeScoringResources.StatusComponentNotFound);
                }

                // The "not found" and "found" outcomes are cached too, not just scored results.
                if (injectionId != null)
                {
                    CompositeScoringResultCache.AddToCache(injectionId, key, result);
                }

                return result;
            }
            else
            {
                // Without an injection, only the presence of a peak is reported and no method is
                // run. This branch dereferences Peaks without a null check, unlike CanScore.
                var peak = chromatogram.Peaks.GetPeakOfComponent(component);
                if (peak == null)
                {
                    return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ComponentNotFound, CompositeScoringResources.StatusComponentNotFound);
                }
                else
                {
                    return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ComponentFound, CompositeScoringResources.StatusComponentFound);
                }
            }
        }

        /// <summary>
        /// Extracts the dot product parameter from a method for <see cref="ScoringType.IsoDotProduct"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetIsoDotProductThreshold(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            // Asking for a parameter of another scoring type throws, because parameters are told
            // apart only by value type and position.
            if (method.ScoringType != ScoringType.IsoDotProduct)
            {
                throw new InvalidOperationException();
            }

            return GetIsoDotProductThreshold(method.Parameters);
        }

        /// <summary>
        /// Extracts the mass accuracy parameter from a method for <see cref="ScoringType.MassAccuracy"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetMassAccuracyThreshold(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (method.ScoringType != ScoringType.MassAccuracy)
            {
                throw new InvalidOperationException();
            }

            return GetMassAccuracyThreshold(method.Parameters);
        }

        /// <summary>
        /// Extracts the mass accuracy unit parameter from a method for <see cref="ScoringType.MassAccuracy"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static IStringValue GetMassAccuracyUnit(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (method.ScoringType != ScoringType.MassAccuracy)
            {
                throw new InvalidOperationException();
            }

            return GetMassAccuracyUnit(method.Parameters);
        }

        /// <summary>
        /// Extracts the apex alignment threshold parameter from a method for <see cref="ScoringType.ApexAlignment"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetApexAlignmentThreshold(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (method.ScoringType != ScoringType.ApexAlignment)
            {
                throw new InvalidOperationException();
            }

            return GetApexAlignmentThreshold(method.Parameters);
        }

        /// <summary>
        /// Extracts the amount ratio reference channel parameters from a method for <see cref="ScoringType.AmountRatio"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static IStringValue GetAmountRatioRefChannel(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (method.ScoringType != ScoringType.AmountRatio)
            {
                throw new InvalidOperationException();
            }

            return GetAmountRatioRefChannel(method.Parameters);
        }

        /// <summary>
        /// Extracts the amount ratio confirmation channel parameters from a method for <see cref="ScoringType.AmountRatio"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static IStringValue GetAmountRatioConfChannel(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (method.ScoringType != ScoringType.AmountRatio)
            {
                throw new InvalidOperationException();
            }

            return GetAmountRatioConfChannel(method.Parameters);
        }

        /// <summary>
        /// Extracts the amount ratio threshold parameter from a method for <see cref="ScoringType.AmountRatio"/>.
        /// </summary>
        /// <param name="method">The method from which to extract the parameter.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetAmountRatioThreshold(this IScoringMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (method.ScoringType != ScoringType.AmountRatio)
            {
                throw new InvalidOperationException();
            }

            return GetAmountRatioThreshold(method.Parameters);
        }

        /// <summary>
        /// Extracts the parameter from the method of type <see cref="ScoringType.IsoDotProduct"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static INumericValue GetIsoDotProductThreshold(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            // The indexer lookup by scoring type is passed straight to the per-method overload,
            // which throws if the result is null.
            return GetIsoDotProductThreshold(scoringData[ScoringType.IsoDotProduct]);
        }

        /// <summary>
        /// Extracts the parameter from the method of type <see cref="ScoringType.ApexAlignment"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static INumericValue GetApexAlignmentThreshold(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            return GetApexAlignmentThreshold(scoringData[ScoringType.ApexAlignment]);
        }

        /// <summary>
        /// Extracts the parameter from the method of type <see cref="ScoringType.MassAccuracy"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static INumericValue GetMassAccuracyThreshold(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            return GetMassAccuracyThreshold(scoringData[ScoringType.MassAccuracy]);
        }

        /// <summary>
        /// Extracts the parameter from the method of type <see cref="ScoringType.MassAccuracy"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static IStringValue GetMassAccuracyUnit(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            return GetMassAccuracyUnit(scoringData[ScoringType.MassAccuracy]);
        }

        /// <summary>
        /// Extracts the reference channel parameter from the method of type <see cref="ScoringType.AmountRatio"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static IStringValue GetAmountRatioRefChannel(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            return GetAmountRatioRefChannel(scoringData[ScoringType.AmountRatio]);
        }

        /// <summary>
        /// Extracts the confirmation channel parameter from the method of type <see cref="ScoringType.AmountRatio"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static IStringValue GetAmountRatioConfChannel(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            return GetAmountRatioConfChannel(scoringData[ScoringType.AmountRatio]);
        }

        /// <summary>
        /// Extracts the threshold parameter from the method of type <see cref="ScoringType.AmountRatio"/>.
        /// </summary>
        /// <param name="scoringData">The scoring data item.</param>
        /// <returns>The parameter.</returns>
        public static INumericValue GetAmountRatioThreshold(this ICompositeScoring scoringData)
        {
            if (scoringData == null)
            {
                throw new ArgumentNullException("scoringData");
            }

            return GetAmountRatioThreshold(scoringData[ScoringType.AmountRatio]);
        }
        #endregion

        /// <summary>
        /// Extracts the dot product parameter from the lst of parameters
        /// given on construction.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetIsoDotProductThreshold(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Single throws if there is not exactly one numeric parameter, so a method's parameter
            // list must hold exactly one numeric value.
            return parameters.OfType<INumericValue>()
                             .Single();
        }

        /// <summary>
        /// Extracts the mass accuracy threshold parameter from the lst of parameters
        /// given on construction.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetMassAccuracyThreshold(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            return parameters.OfType<INumericValue>()
                             .Single();
        }

        /// <summary>
        /// Extracts the mass accuracy unit parameter from the lst of parameters
        /// given on construction.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static IStringValue GetMassAccuracyUnit(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Mass accuracy must carry exactly one string parameter, or Single throws.
            return parameters.OfType<IStringValue>()
                             .Single();
        }

        /// <summary>
        /// Extracts the apex alignment threshold parameter from the lst of parameters
        /// given on construction.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetApexAlignmentThreshold(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            return parameters.OfType<INumericValue>()
                             .Single();
        }

        /// <summary>
        /// Extracts the reference channel parameter from the list of parameters.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static IStringValue GetAmountRatioRefChannel(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Amount ratio stores two string parameters. The first is taken as the reference
            // channel and the last as the confirmation channel. With only one string, both return
            // the same value.
            return parameters.OfType<IStringValue>()
                             .First();
        }

        /// <summary>
        /// Extracts the confirmation channel parameters from the given list of parameters.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static IStringValue GetAmountRatioConfChannel(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            return parameters.OfType<IStringValue>()
                             .Last();
        }

        /// <summary>
        /// Extracts the threshold parameter from the given list of parameters.
        /// </summary>
        /// <param name="parameters">The parameter list.</param>
        /// <returns>The extracted parameter.</returns>
        public static INumericValue GetAmountRatioThreshold(IEnumerable<IValue> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Amount ratio must also carry exactly one numeric parameter, or Single throws.
            return parameters.OfType<INumericValue>()
                             .Single();
        }

        /// <summary>
        /// Extracts the quantification peak from the given information.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="componentTraces">The component traces.</param>
        /// <param name="errorDescription">The error description if there is one.</param>
        /// <returns>The extracted <see cref="IPeak"/> or <c>null</c> if the
        /// peak could not be extracted.</returns>
        internal static IPeak GetQuantificationPeak(IInjection injection, ComponentTraces componentTraces, out string errorDescription)
        {
            var channel = componentTraces.QuantificationChannel;
            if (channel == null)
            {
                errorDescription = CompositeScoringResources.ErrorCreateQuanTrace;
                return null;
            }

            // Any failure to get the quantification trace yields the same error text. A
            // chromatogram error message is appended directly, without a separator.
            var quanChromatogram = injection.TryGetChromatogram(channel);
            if (quanChromatogram == null)
            {
                errorDescription = CompositeScoringResources.ErrorCreateQuanTrace;
                return null;
            }

            if (quanChromatogram.Error != null)
            {
                errorDescription = CompositeScoringResources.ErrorCreateQuanTrace + quanChromatogram.Error.Message;
                return null;
            }

            // The peak is looked up in the trace chromatogram, not in the one being scored.
            var result = quanChromatogram.Peaks.GetPeakOfComponent(componentTraces.Component);
            if (result == null)
            {
                errorDescription = CompositeScoringResources.ErrorComponentNotFoundInQuanTrace;
                return null;
            }

            // On success the error output is empty rather than null.
            errorDescription = string.Empty;
            return result;
        }

        /// <summary>
        /// Extracts the confirmation peak from the given information.
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <param name="traces">The component traces.</param>
        /// <param name="traceIndex">The index of the trace in the componentTrace list.</param>
        /// <param name="errorDescription">The error description if there is one.</param>
        /// <returns>The extracted <see cref="IPeak"/> or <c>null</c> if the
        /// peak could not be extracted.</returns>
        internal static IPeak GetConfirmationPeak(IInjection injection, ComponentTraces traces, int traceIndex, out string errorDescription)
        {
            // An out-of-range index yields an error text instead of an exception. The index is
            // still reported through GetConfirmingTraceNumber.
            if ((traceIndex < 0) || (traceIndex >= traces.Channels.Count))
            {
                errorDescription = string.Format(CompositeScoringResources.FormatCreateConfTraceError, GetConfirmingTraceNumber(traces, traceIndex));
                return null;
            }

            var channel = traces.Channels[traceIndex];
            var chromatogram = injection.TryGetChromatogram(channel);
            if (chromatogram == null)
            {
                errorDescription = string.Format(CompositeScoringResources.FormatCreateConfTraceError, GetConfirmingTraceNumber(traces, traceIndex));
                return null;
            }

            if (chromatogram.Error != null)
            {
                // The chromatogram's own error message is placed into the number slot of the
                // format, after the trace number.
                errorDescription = string.Format(CompositeScoringResources.FormatCreateConfTraceError, GetConfirmingTraceNumber(traces, traceIndex) + " - " + chromatogram.Error.Message);
                return null;
            }

            var result = chromatogram.Peaks.GetPeakOfComponent(traces.Component);
            if (result == null)
            {
                errorDescription = string.Format(CompositeScoringResources.FormatComponentNotFoundInConfTraceError, GetConfirmingTraceNumber(traces, traceIndex));
                return null;
            }

            errorDescription = string.Empty;
            return result;
        }

        /// <summary>
        /// Extracts the number of the confirming trace based on the <paramref name="traces"/>.
        /// If a traceIndex for a quantificationId is given, the TraceIndex equals the number
        /// of the trace. If no QuantificationChannel is given, the trace needs to be increased by 1.
        /// </summary>
        /// <param name="traces">The component traces.</param>
        /// <param name="traceIndex">The index of the trace in the componentTrace list.</param>
        /// <returns>The number of the current trace.</returns>
        internal static int GetConfirmingTraceNumber(this ComponentTraces traces, int traceIndex)
        {
            // With a quantification channel present, the shown index is used as is. Without one,
            // it is shifted to be 1-based. Example: with no quantification channel, index 0 is
            // reported as trace 1; with one, index 2 is reported as trace 2.
            var result = (traces.QuantificationChannel != null) ? traceIndex : traceIndex + 1;
            return result;
        }

        /// <summary>
        /// Extracts the number of the confirming trace based on the traceId.
        /// </summary>
        /// <param name="traces">The component traces.</param>
        /// <param name="traceId">The traceId of the trace in the componentTrace list.</param>
        /// <returns>The number of the current trace.</returns>
        internal static int GetConfirmingTraceNumber(this ComponentTraces traces, Guid traceId)
        {
            // If no channel matches traceId, the count equals Channels.Count, so the reported
            // number points one past the last trace rather than failing.
            var index = traces.Channels.TakeWhile(item => item.TraceId != traceId)
                      .Count();

            return GetConfirmingTraceNumber(traces, index);
        }

        /// <summary>
        /// Creates a <see cref="IScoring"/> instance for the given <see cref="ScoringType"/>.
        /// </summary>
        /// <param name="scoringType">The scoring type.</param>
        /// <returns>The created <see cref="IScoring"/> instance.</returns>
        private static IScoring CreateScoring(ScoringType scoringType)
        {
            switch (scoringType)
            {
                case ScoringType.ApexAlignment:
                    return new ApexAlignmentScoring();

                case ScoringType.ConfirmIonRatio:
                    return new ConfirmIonRatioScoring();

                case ScoringType.MassAccuracy:
                    return new MassAccuracyScoring();

                case ScoringType.IsoDotProduct:
                    return new IsoDotProductScoring();

                case ScoringType.AmountRatio:
                    return new AmountRatioScoring();

                default:
                    throw new InvalidOperationException(scoringType.ToString());
            }
        }

        /// <summary>
        /// Scores the given component using all given methods for the given chromatogram.
        /// </summary>
        /// <param name="chromatogram">The chromatogram that belongs to the specified component.</param>
        /// <param name="component">The component that should be scored.</param>
        /// <param name="scoringMethods">The scoring methods.</param>
        /// <param name="passThreshold">The amount of successful methods for successful scoring.</param>
        /// <param name="failThreshold">The amount of successful methods for indeterminate scoring.</param>
        /// <returns>The result of the scoring.</returns>
        private static CompositeScoringResult Score(IChromatogram chromatogram, IComponent component, IEnumerable<IScoringMethod> scoringMethods, int passThreshold, int failThreshold)
        {
            var amountOfSucceededMethods = 0;
            var methodErrors = new List<string>();
            foreach (var method in scoringMethods)
            {
                // A new instance is created per method, so each one's ErrorDescriptions holds only
                // its own failures.
                var sm = CreateScoring(method.ScoringType);

                if (sm.Confirm(chromatogram, component, method.Parameters))
                {
                    amountOfSucceededMethods++;
                }
                else
                {
                    // Errors are collected only from failed methods. Distinct is applied later,
                    // before they are merged.
                    methodErrors.AddRange(sm.ErrorDescriptions);
                }
            }

            // The fail threshold is checked first, so a count below both thresholds reports failed
            // rather than indeterminate. Example: pass 3, fail 2, 1 success gives failed; 2
            // successes gives indeterminate.
            if (amountOfSucceededMethods < failThreshold)
            {
                // With no collected errors, only the status word and a period are shown.
                var errorText = methodErrors.Any()
                              ? string.Format(CultureInfo.CurrentCulture, CompositeScoringResources.FormatScoringError, CompositeScoringResources.StatusScoringFailed, CreateErrorText(methodErrors.Distinct()))
                              : string.Format(CultureInfo.CurrentCulture, "{0}.", CompositeScoringResources.StatusScoringFailed);

                return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ScoringFailed, errorText);
            }

            if (amountOfSucceededMethods < passThreshold)
            {
                var errorText = methodErrors.Any()
                              ? string.Format(CultureInfo.CurrentCulture, CompositeScoringResources.FormatScoringError, CompositeScoringResources.StatusScoringIndeterminate, CreateErrorText(methodErrors.Distinct()))
                              : string.Format(CultureInfo.CurrentCulture, "{0}.", CompositeScoringResources.StatusScoringIndeterminate);

                return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ScoringIndeterminate, errorText);
            }

            return new CompositeScoringResult(CompositeScoringResult.ScoringStatus.ScoringPassed, CompositeScoringResources.StatusScoringPassed);
        }

        /// <summary>
        /// Creates an error text for multiple methods. Concatenates the errors.
        /// </summary>
        /// <param name="errorDescriptions">The error descriptions from each scoring.</param>
        /// <returns>The new error text.</returns>
        private static string CreateErrorText(IEnumerable<string> errorDescriptions)
        {
            var errorDictionary = new Dictionary<string, string>();
            foreach (var errorDescription in errorDescriptions)
            {
                string errorString = null;
                var traceOrChannel = string.Empty;

                // Splits off a trailing number so that messages differing only in a trace or
                // channel number merge into one line. Example: "Ion ratio out of range in trace
                // 2." and "Ion ratio out of range in trace 3." become "Ion ratio out of range in
                // trace: 2, 3".
                var index = errorDescription.LastIndexOf(' ');
                // An index of 0 or -1 means there is no space after the first character, so the
                // whole description is kept as a single key with no number list.
                if (index > 0)
                {
                    // Trailing periods and spaces are trimmed so that "trace 3." still parses as
                    // 3. Anything that is not an integer leaves errorString null, and the full
                    // text is used as the key.
                    var number = errorDescription.Substring(index)
                                                 .Trim(' ', '.');
                    int numberAsInteger;
                    if (!string.IsNullOrEmpty(number) && int.TryParse(number, out numberAsInteger))
                    {
                        errorString = errorDescription.Substring(0, index)
                                                      .TrimEnd();
                        string value;
                        // Numbers are appended in the order the descriptions arrive. Duplicate
                        // full descriptions were already removed by Distinct before this call, but
                        // the same number can still appear twice if two different texts share the
                        // same prefix.
                        traceOrChannel = errorDictionary.TryGetValue(errorString, out value)
                                             ? value + ", " + numberAsInteger
                                             : numberAsInteger.ToString();
                    }
                }

                // A description without a number overwrites any earlier entry with the same key
                // and gets an empty value. It is then printed without a colon.
                errorDictionary[errorString ?? errorDescription] = traceOrChannel;
            }

            var errorText = new StringBuilder();
            // Dictionary enumeration order is not guaranteed by .NET, so the order of the bullet
            // lines is not a contract.
            foreach (var item in errorDictionary)
            {
                var errorDescription = (!string.IsNullOrEmpty(item.Value))
                                           ? string.Format(CultureInfo.CurrentCulture, "{0}: {1}", item.Key, item.Value)
                                           : item.Key;

                errorText.AppendLine("- " + errorDescription);
            }

            return errorText.ToString();
        }

        /// <summary>
        /// Checks if a given component has a peak at the rt of the component.
        /// If yes, the component should be scored.
        /// </summary>
        /// <param name="chromatogram">The chromatogram.</param>
        /// <param name="component">The component.</param>
        /// <returns>True if there is a peak.</returns>
        private static bool IsComponentDetected(IChromatogram chromatogram, IComponent component)
        {
            if ((chromatogram != null) && (component != null) && (chromatogram.Channel != null))
            {
                // For the MS quantitation channel, detection uses the component's quantification
                // peak for the injection. Other channels look for a peak in the chromatogram
                // itself.
                return (chromatogram.Channel.ChannelName == "MS_Quantitation")
                           ? (component.GetMSQuantificationPeak(chromatogram.Injection) != null)
                           : (chromatogram.Peaks.GetPeakOfComponent(component) != null);
            }

            return false;
        }

        /// <summary>
        /// Creates a key for identifying cached results.
        /// </summary>
        /// <param name="componentId">The component ID.</param>
        /// <param name="chromatogramId">The chromatogram ID.</param>
        /// <returns>The new key.</returns>
        private static Tuple<Guid, Guid> CreateCacheResultKey(Guid componentId, Guid chromatogramId)
        {
            // The order of the key is component id then chromatogram id. Swapping the arguments
            // would miss existing cache entries.
            return new Tuple<Guid, Guid>(componentId, chromatogramId);
        }
    }
}
