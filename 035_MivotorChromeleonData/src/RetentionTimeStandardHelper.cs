#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Utilities;

#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A helper class that contains methods to determine the RetentionTimeStandardInjection staus.
    /// </summary>
    public static class RetentionTimeStandardHelper
    {
        /// <summary>
        /// Gets the RetentionTimeStandardInjection status for a Retention Time Standard Injection.
        /// If the injection is not an applicable RetentionTimeStandardInjection, then RetentionTimeStandardStatus.NotApplicable will be returned.
        /// </summary>
        /// <param name="retTimeStdInjection">The injection. If the injection is null, then an exception will throw.</param>
        /// <returns>RetentionTimeStandardInjection status.</returns>
        /// <remarks>Calculation of RetentionTimeStandardInjection status is base on the following conditions:-
        ///   (1) Number of default channels is not zero.
        ///   (2) If any of default channels is assigned "All Channels", all processed channels should have only one peak found;
        ///          otherwise, all processed channels should have only one peak of entry that has channel assigned found.
        /// </remarks>
        public static RetentionTimeStandardStatus GetRetentionTimeStandardStatus(this IInjection retTimeStdInjection)
        {
            if (retTimeStdInjection == null)
            {
                throw new ArgumentNullException("retTimeStdInjection");
            }

            if (!IsRetentionTimeStandardApplicable(retTimeStdInjection))
            {
                return RetentionTimeStandardStatus.NotApplicable;
            }

            // If chromatogram is not available, we cannot find the peak, mark the injection as invalid.
            if (retTimeStdInjection.Signals == null || !retTimeStdInjection.Signals.Any<ISignal>(item => item.Metadata.IsEvaluated))
            {
                return RetentionTimeStandardStatus.Invalid;
            }

            // Components are checked in order, and the first component that fails makes the whole
            // injection Invalid.
            foreach (IComponent component in retTimeStdInjection.ProcessingMethod.Components)
            {
                if (component.Retention.Interpretation != RetentionInterpretation.RetentionTimeStandard)
                {
                    continue;
                }

                // Specified channel name
                if (!String.IsNullOrEmpty(component.Channel.Value) && component.Channel.Value != "All_Channels")
                {
                    ISignal signal =
                        retTimeStdInjection.Signals.FirstOrDefault<ISignal>(
                            item =>
                            String.Equals(item.Name, component.Channel,
                                          StringComparison.
                                              InvariantCultureIgnoreCase));
                    if (signal != null &&
                        signal.Chromatogram != null &&
                        IsComponentIdentified(signal.Chromatogram.Peaks, component))
                    {
                        continue;
                    }

                    return RetentionTimeStandardStatus.Invalid;
                }
                else if (component.Channel.Value == "All_Channels")
                {
                    // Check on all channels
                    foreach (ISignal signalItem in retTimeStdInjection.Signals)
                    {
                        // For All_Channels, only evaluated signals are checked. Each of them must
                        // hold exactly one matching peak.
                        if (signalItem.Metadata.IsEvaluated && !IsComponentIdentified(signalItem.Chromatogram.Peaks, component))
                        {
                            return RetentionTimeStandardStatus.Invalid;
                        }
                    }
                    continue;
                }
                // A component with no channel assigned always makes the injection Invalid.
                return RetentionTimeStandardStatus.Invalid;
            }

            // This is reached only when every retention-time-standard component was identified. A
            // method with no such components never gets here, because the applicability check
            // excludes it.
            return RetentionTimeStandardStatus.Valid;
        }

        /// <summary>
        /// Gets the Retention Time Standard validity error strings.
        /// </summary>
        /// <param name="retTimeStdInjection">The injection.</param>
        /// <returns></returns>
        public static IEnumerable<string> GetRetentionTimeStandardErrorCollection(IInjection retTimeStdInjection)
        {
            if (retTimeStdInjection == null)
            {
                throw new ArgumentNullException("retTimeStdInjection");
            }

            if (!IsRetentionTimeStandardApplicable(retTimeStdInjection))
            {
                // A non-applicable injection returns null, while a valid one returns an empty
                // list. Callers must tell these two apart.
                return null;
            }

            // Error collection
            List<string> errors = new List<string>();

            // If chromatogram is not available, we cannot find the peak, mark the injection as invalid.
            if (retTimeStdInjection.Signals == null || !retTimeStdInjection.Signals.Any<ISignal>(item => item.Metadata.IsEvaluated))
            {
                errors.Add(ProcessingMethodResources.RetentionTimeStandard_Err_NoEvaluatedChannel);
                return errors;
            }

            string error;
            // Unlike the status check, this loop does not stop at the first failure. It collects
            // one error per failing component and channel.
            foreach (IComponent component in retTimeStdInjection.ProcessingMethod.Components)
            {
                if (component.Retention.Interpretation != RetentionInterpretation.RetentionTimeStandard)
                {
                    continue;
                }

                if (!String.IsNullOrEmpty(component.Channel.Value) && component.Channel.Value != "All_Channels")
                {
                    // Specified channel name
                    ISignal signal =
                        retTimeStdInjection.Signals.FirstOrDefault<ISignal>(
                            item =>
                            String.Equals(item.Name, component.Channel,
                                          StringComparison.
                                              InvariantCultureIgnoreCase));
                    if (signal == null)
                    {
                        errors.Add(
                            String.Format(
                                ProcessingMethodResources.RetentionTimeStandard_Err_InvalidChannelAssigned,
                                component.Name, component.Channel.Value));
                    }
                    else if (!IsComponentIdentified(signal.Chromatogram, component, out error))
                    {
                        errors.Add(error);
                    }
                }
                else
                {
                    // If all channels is assigned
                    if (component.Channel.Value == "All_Channels")
                    {
                        // Unevaluated signals are skipped here, matching the status check.
                        foreach (ISignal signal in retTimeStdInjection.Signals)
                        {
                            if (!signal.Metadata.IsEvaluated)
                            {
                                continue;
                            }

                            if (!IsComponentIdentified(signal.Chromatogram, component, out error))
                            {
                                errors.Add(error);
                            }
                        }
                        continue;
                    }

                    // Always mark it unidentified if no channel is assigned
                    errors.Add(String.Format(ProcessingMethodResources.RetentionTimeStandard_Err_InvalidChannelAssigned,
                        component.Name, String.Empty));
                }
            }

            return errors;
        }

        /// <summary>
        /// Gets the valid retention time standard for an injection
        /// </summary>
        /// <param name="injection">An injection.</param>
        /// <returns></returns>
        /// <remarks>
        /// (1) Use Retention Time Standard of previous injection if available and valid for the injection submitted
        /// (2) If (1) failed, use Retention Time Standard of next injection if available and valid for the injection submitted
        /// </remarks>
        public static IInjection GetValidRetentionTimeStandard(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }

            IInjection validRetentionTimeStandard = null;
            IInjectionList injections = injection.Sequence.Injections;
            // If the injection is not in the list, IndexOf gives -1. The backward search then does
            // nothing and the forward search scans the whole list from 0.
            int index = injections.IndexOf(injection);

            // Check if the injection is a retention time standard
            if (injection.IsRetentionTimeStandard)
            {
                if (injection.GetRetentionTimeStandardStatus() == RetentionTimeStandardStatus.Valid)
                {
                    validRetentionTimeStandard = injection;
                }
            }
            else
            {
                // Find the retention time standard in previous
                for (int i = index - 1; i >= 0; i--)
                {
                    IInjection previousInjection = injections[i];
                    if (previousInjection.ProcessingMethod != null &&
                        previousInjection.ProcessingMethod == injection.ProcessingMethod &&
                        previousInjection.GetRetentionTimeStandardStatus() == RetentionTimeStandardStatus.Valid)
                    {
                        validRetentionTimeStandard = previousInjection;
                        break;
                    }
                }

                // If previous retention time standard failed, check in next injection
                if (validRetentionTimeStandard == null && index < injections.Count - 1)
                {
                    for (int i = index + 1; i < injections.Count; i++)
                    {
                        IInjection nextInjection = injections[i];
                        if (nextInjection.ProcessingMethod != null && nextInjection.ProcessingMethod == injection.ProcessingMethod &&
                            nextInjection.GetRetentionTimeStandardStatus() == RetentionTimeStandardStatus.Valid)
                        {
                            validRetentionTimeStandard = nextInjection;
                            break;
                        }
                    }
                }
            }

            return validRetentionTimeStandard;
        }

        /// <summary>
        /// Gets the expected retention time value on the specified retention time standard peaks.
        /// </summary>
        /// <param name="retTimeStdPeaks">The RetentionTimeStandardInjection peaks. Usually the identified RetentionTimeStandardInjection peaks with processing result.</param>
        /// <param name="component">The component.</param>
        /// <returns>New retention time or null if expected RetentionTimeStandardInjection peak not found.</returns>
        public static double? GetExpectedRetentionTime(IPeakList retTimeStdPeaks, IComponent component)
        {
            IPeak retentionTimeStandardPeak = null;
            double? result = null;
            if (retTimeStdPeaks != null)
            {
                // If the list is empty or every area is 0 or less, no peak is searched and the
                // result stays null.
                double referencePeakArea = GetLargestPeakArea(retTimeStdPeaks);
                if (referencePeakArea > 0d)
                {
                    // Only the first matching peak is used, even when several peaks match.
                    retentionTimeStandardPeak =
                        retTimeStdPeaks.FirstOrDefault(
                            peak => IsComponentMatchedPeak(component, referencePeakArea, peak));
                }
            }
            if (retentionTimeStandardPeak != null)
            {
                // The expected retention time is the X coordinate of the matched peak's apex.
                result = retentionTimeStandardPeak.ApexPoint.X;
            }
            return result;
        }

        /// <summary>
        /// Tests Retention Time Standard method is used in the processing method
        /// </summary>
        /// <param name="componentList">The component list defined in the injection or processing method</param>
        /// <returns>True if the processing uses the Retention Time Standard method otherwise false</returns>
        public static bool IsRetentionTimeStandardInterpretationUsed(IComponentList componentList)
        {
            if (componentList == null)
            {
                throw new ArgumentNullException("componentList");
            }

            bool retTimeStdInterpretation =
                componentList.Any(item => item.Retention.Interpretation == RetentionInterpretation.RetentionTimeStandard);

            return retTimeStdInterpretation;
        }

        /// <summary>
        /// Tests Previous Retention is used in the processing method
        /// </summary>
        /// <param name="componentList">The component list defined in the injection or processing method</param>
        /// <returns>True if the processing uses the Previous Retention otherwise false</returns>
        public static bool IsPreviousRetentionUsed(IComponentList componentList)
        {
            if (componentList == null)
            {
                throw new ArgumentNullException("componentList");
            }

            bool prevRetention =
                componentList.Any(item => item.PreviousRetention.Enabled == true);

            return prevRetention;
        }

        public static bool IsGuid(string text)
        {
            Guid result;
            bool isGuid = Guid.TryParse(text, out result);
            return isGuid;
        }

        #region Private methods

        /// <summary>
        /// Gets the number of component in the specified peak list.
        /// </summary>
        /// <param name="peaks">The peaks.</param>
        /// <param name="component">The component to be found.</param>
        /// <returns></returns>
        private static int GetMatchedPeakCount(IPeakList peaks, IComponent component)
        {
            int count = 0;
            double referencePeakArea = GetLargestPeakArea(peaks);
            // A reference area of 0 or less gives a count of 0, so the component counts as not
            // identified.
            if (referencePeakArea > 0d)
            {
                count = peaks.Count(peak => IsComponentMatchedPeak(component, referencePeakArea, peak));
            }

            return count;
        }

        /// <summary>
        /// Determines whether one and only one peak matches the component criteria.
        /// </summary>
        /// <param name="peaks">The peaks.</param>
        /// <param name="component">The component.</param>
        /// <returns></returns>
        private static bool IsComponentIdentified(IPeakList peaks, IComponent component)
        {
            int foundCount = GetMatchedPeakCount(peaks, component);
            // Exactly one match is required. Both zero matches and several matches count as not
            // identified.
            return foundCount == 1;
        }

        /// <summary>
        /// Determines whether one and only one peak matches the component criteria.
        /// </summary>
        /// <param name="chromatogram">The chromatogram.</param>
        /// <param name="component">The component.</param>
        /// <param name="error"></param>
        /// <returns></returns>
        private static bool IsComponentIdentified(IChromatogram chromatogram, IComponent component, out string error)
        {
            error = null;
            int foundCount = GetMatchedPeakCount(chromatogram.Peaks, component);

            // Zero matches and several matches produce different messages. Exactly one match
            // leaves the error null.
            if (foundCount == 0)
            {
                error = String.Format(
                    ProcessingMethodResources.RetentionTimeStandard_Err_ComponentNotMatched,
                    component.Name, chromatogram.Channel.ChannelName);
            }
            else if (foundCount > 1)
            {
                error = String.Format(
                    ProcessingMethodResources.RetentionTimeStandard_Err_ComponentMatchesMultiplePeaks,
                    component.Name, chromatogram.Channel.ChannelName);
            }
            return error == null;
        }

        /// <summary>
        /// Determines whether the specified peak meets the component criteria.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="referencePeakArea">The reference peak area. Should be the largest peak area.</param>
        /// <param name="peak">The peak.</param>
        /// <returns>
        /// 	<c>true</c> if the specified peak is matched with the component; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsComponentMatchedPeak(IComponent component, double referencePeakArea, IPeak peak)
        {
            // This guards the division below against a zero reference area.
            if (referencePeakArea.EpsilonEquals(0))
            {
                return false;
            }
            // This is the peak area as a percentage of the largest area. For example, 50 against a
            // largest area of 200 gives 25. The largest peak itself always gives 100.
            double ratio = peak.Area / referencePeakArea * 100.0;

            // The percentage must fall within Retention.Time plus or minus
            // RetentionStandardRatioTolerance, inclusive, with epsilon comparison. For example, 25
            // and 2 accept 23 to 27.
            return ratio.EpsilonLessOrEqual((double)component.Retention.Time + (double)component.RetentionStandardRatioTolerance) &&
                   ratio.EpsilonGreaterOrEqual((double)component.Retention.Time - (double)component.RetentionStandardRatioTolerance);
        }

        /// <summary>
        /// Gets the largest peak area in the specified peak list.
        /// </summary>
        /// <param name="peaks">The peaks.</param>
        /// <returns></returns>
        private static double GetLargestPeakArea(IEnumerable<IPeak> peaks)
        {
            double largestArea = 0;
            // Max throws on an empty sequence, so an empty list yields 0 instead.
            if (peaks.Any())
            {
                largestArea = peaks.Max(peak => peak.Area);
            }

            return largestArea;
        }

        /// <summary>
        /// Determines whether an injection is Retention Time standard applicable
        /// </summary>
        /// <param name="injection">The injection.</param>
        /// <returns>
        /// Returns true if injection state is either handled or reviewed, is a retention time standard type
        /// and its processing method is not null.
        /// </returns>
        /// <summary>The injection has run to its end (the finished status is the handled one; reviewing keeps it).</summary>
        private static bool IsHandled(IInjection injection)
        {
            double? status = injection.Status?.Value;
            return status.HasValue && (int)status.Value == (int)InjectionStatus.Finished;
        }

        private static bool IsRetentionTimeStandardApplicable(IInjection injection)
        {
            // An injection is applicable only if it is a standard, its status is Handled or
            // Reviewed, and its method holds at least one component with RetentionTimeStandard
            // interpretation.
            return (injection.IsRetentionTimeStandard && IsHandled(injection) &&
               (injection.ProcessingMethod != null && injection.ProcessingMethod.Components != null &&
               IsRetentionTimeStandardInterpretationUsed(injection.ProcessingMethod.Components)));
        }


        #endregion
    }
}
