/*
 * Extension methods that decide which run state an injection of a sequence is in, combining the
 * stored Status value with what the instrument reports live. Most checks first resolve the
 * instrument's current and preparing injection URIs through the sequence and compare the results
 * with the injection, then fall back to the stored status read by TryGetStatus. Overloads without
 * an instrument look it up through SequenceEditorHelper.GetInstrument and delegate.
 * IsSynchronizing also consults online injection-list status, from the instrument queue or
 * OnlineInjectionListStatusCache, to find injections whose stored status lags behind the
 * instrument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal static class InjectionStatusHelper
    {
        public static bool IsPreparing(this IInjection injection)
        {
            // With a null instrument, only the stored status is used.
            return IsPreparing(injection, SequenceEditorHelper.GetInstrument(injection));
        }

        public static bool IsPreparing(this IInjection injection, IInstrument instrument)
        {
            // If the instrument has already moved to the next injection, the injection with the PreparingStatus can only be one that is behind the current injection of the instrument.
            // We have seen this scenario in cases of the instrument being deactivated during a Re-run after status refresh commands, since at times the instrument statuses are reported asynchronously.
            // See CTKH-16708 for details.
            if (injection.Sequence != null && instrument != null && instrument.Connection == Progress.Ready && instrument.CurrentInjectionUri != null && instrument.PreparingInjectionUris != null && instrument.PreparingInjectionUris.Any(uri => injection.Sequence.GetInjectionFromSequence(uri) == injection))
            {
                // If the current injection cannot be resolved, the stored status alone decides.
                var currentInjection = injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri);
                if (currentInjection != null && currentInjection.ContainingList != null)
                {
                    var avoidCurrentInjIndex = currentInjection.ContainingList.IndexOf(currentInjection);
                    var injIndx = currentInjection.ContainingList.IndexOf(injection);
                    // Example: current injection at index 4, this one listed as preparing at index
                    // 6, gives true; at index 3 it lies behind the current one, so the stored
                    // status decides instead.
                    if (avoidCurrentInjIndex < injIndx)
                    {
                        return true;
                    }
                }
            }

            InjectionStatus status;
            // Returns false when the status cannot be read.
            return TryGetStatus(injection, out status) && status == InjectionStatus.Preparing;
        }

        public static bool IsRunning(this IInjection injection)
        {
            return IsRunning(injection, SequenceEditorHelper.GetInstrument(injection));
        }

        public static bool IsRunning(this IInjection injection, IInstrument instrument)
        {
            // While connected, the instrument's current injection counts as running whatever its
            // stored status says.
            if (injection.Sequence != null && instrument != null && instrument.Connection == Progress.Ready && instrument.CurrentInjectionUri != null && injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri) == injection)
            {
                return true;
            }

            InjectionStatus status;
            return TryGetStatus(injection, out status) && status == InjectionStatus.Running;
        }

        public static bool IsBetweenRunningAndPreparing(this IInjection injection)
        {
            return IsBetweenRunningAndPreparing(injection, SequenceEditorHelper.GetInstrument(injection));
        }

        /// <summary>
        /// Decides whether the injection lies after the running injection and no later than the
        /// last preparing one, using instrument data first and stored statuses to fill gaps.
        /// </summary>
        public static bool IsBetweenRunningAndPreparing(this IInjection injection, IInstrument instrument)
        {
            IInjection currentRunningInjection = null;
            IInjection nextPreparingInjection = null;
            if (instrument != null)
            {
                if (instrument.CurrentInjectionUri != null)
                {
                    currentRunningInjection = injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri);
                }

                if (instrument.PreparingInjectionUris != null && instrument.PreparingInjectionUris.Any())
                {
                    // The last preparing URI is taken as the upper bound.
                    nextPreparingInjection = injection.Sequence.GetInjectionFromSequence(instrument.PreparingInjectionUris.Last());
                }
            }

            IInjectionList injections = injection.Sequence.Injections;
            var currentInjectionIndex = injections.IndexOf(injection);

            // Searches backwards from this injection, itself included, for the nearest injection
            // whose stored status is Running.
            if (currentRunningInjection == null)
            {
                for (var injectionIndex = currentInjectionIndex; injectionIndex >= 0; injectionIndex--)
                {
                    var temp = injections[injectionIndex];
                    InjectionStatus tempStatus;
                    if (TryGetStatus(temp, out tempStatus) && tempStatus == InjectionStatus.Running)
                    {
                        currentRunningInjection = temp;
                        break;
                    }
                }
            }

            if (nextPreparingInjection == null)
            {
                // Searches forwards, this injection included, for the nearest injection whose
                // stored status is Preparing.
                for (var injectionIndex = currentInjectionIndex; injectionIndex < injections.Count; injectionIndex++)
                {
                    var temp = injections[injectionIndex];
                    InjectionStatus tempStatus;
                    if (TryGetStatus(temp, out tempStatus) && tempStatus == InjectionStatus.Preparing)
                    {
                        nextPreparingInjection = temp;
                        break;
                    }
                }
            }

            // Lower bound exclusive, upper inclusive: with running at 2 and preparing at 5,
            // indices 3 to 5 give true and 2 gives false. A stored Running injection finds itself
            // and so fails, while a stored Preparing one can be its own upper bound.
            return currentRunningInjection != null && nextPreparingInjection != null &&
                currentInjectionIndex > injections.IndexOf(currentRunningInjection) && currentInjectionIndex <= injections.IndexOf(nextPreparingInjection);
        }

        public static bool IsPreparingOrRunning(this IInjection injection)
        {
            return IsPreparingOrRunning(injection, SequenceEditorHelper.GetInstrument(injection));
        }

        public static bool IsPreparingOrRunning(this IInjection injection, IInstrument instrument)
        {
            // The same instrument is passed to both checks, so it is looked up only once.
            return (IsRunning(injection, instrument) || IsPreparing(injection, instrument));
        }

        /// <summary>
        /// Uses only the stored status; the instrument is not consulted.
        /// </summary>
        public static bool IsFinishedOrInterrupted(this IInjection injection)
        {
            InjectionStatus status;
            return TryGetStatus(injection, out status) && (status == InjectionStatus.Finished || status == InjectionStatus.Interrupted);
        }

        public static bool IsFinished(this IInjection injection)
        {
            InjectionStatus status;
            return TryGetStatus(injection, out status) && (status == InjectionStatus.Finished);
        }

        public static bool IsInterrupted(this IInjection injection)
        {
            InjectionStatus status;
            return TryGetStatus(injection, out status) && (status == InjectionStatus.Interrupted);
        }

        public static bool IsIdle(this IInjection injection)
        {
            InjectionStatus status;
            return TryGetStatus(injection, out status) && (status == InjectionStatus.Idle);
        }

        public static bool IsSynchronizing(this IInjection injection)
        {
            return IsSynchronizing(injection, SequenceEditorHelper.GetInstrument(injection));
        }

        public static bool IsSynchronizing(this IInjection injection, IInstrument instrument)
        {
            // Synchronizing applies only while the instrument is connected and the injection has
            // no open transaction.
            if ((instrument == null) || (instrument.Connection != Progress.Ready) || (injection.Transaction != null))
            {
                return false;
            }

            IRedirectInfo redirectInfo;
            // Needs redirect info with a URL that does not require redirection; otherwise the
            // injection is never reported as synchronizing.
            if ((injection.Sequence == null) ||
                !injection.Sequence.TryGetRedirectInfo(out redirectInfo) ||
                (redirectInfo == null) ||
                (redirectInfo.RedirectUrl == null) ||
                redirectInfo.RequiresRedirection())
            {
                return false;
            }

            bool result = false;
            InjectionStatus statusId;
            if (TryGetStatus(injection, out statusId))
            {
                // Statuses without a case here, such as Finished or Interrupted, leave the result
                // false.
                switch (statusId)
                {
                    case InjectionStatus.Running:
                        var currentInjection = instrument.CurrentInjectionUri != null ? injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri) : null;
                        // A stored Running injection that is not the instrument's current one is
                        // synchronizing; with no current injection, the online list decides
                        // whether it has actually finished or been interrupted.
                        result = (currentInjection != null) ? (injection != currentInjection) : IsFinishedOrInterruptedOnline(injection, instrument, redirectInfo.RedirectUrl);
                        break;
                    case InjectionStatus.Preparing:
                        var nextPreparingInjection = (instrument.CurrentInjectionUri != null) ? injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri) : null;
                        // A stored Preparing injection is synchronizing when the instrument runs
                        // another injection and no longer lists this one as preparing; otherwise
                        // the online list decides.
                        if ((nextPreparingInjection != null) && (nextPreparingInjection != injection) && instrument.PreparingInjectionUris != null && instrument.PreparingInjectionUris.Any())
                        {
                            result = !instrument.PreparingInjectionUris.Any(uri => injection.Sequence.GetInjectionFromSequence(uri) == injection);
                        }
                        else
                        {
                            result = IsFinishedOrInterruptedOnline(injection, instrument, redirectInfo.RedirectUrl);
                        }

                        break;
                    case InjectionStatus.Idle:
                        // without chromatogram, a currIdle injections is always synchronization
                        // if idle injection is not the preparing injection, then the non-idle injection paragraph stuff applies
                        // otherwise process it the same as a preparing injection
                        // see CTKH-12471 and CTKH-17282
                        if (((instrument.CurrentInjectionUri != null) && injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri) == injection) ||
                            ((instrument.PreparingInjectionUris != null) && instrument.PreparingInjectionUris.Any(uri => injection.Sequence.GetInjectionFromSequence(uri) == injection)))
                        {
                            // Do nothing. I'm just doing it this way to clarify the structure
                        }
                        else
                        {
                            // An Idle injection that the instrument neither runs nor prepares is
                            // synchronizing if the online list reports it finished or interrupted,
                            // or if it sits between a completed and a running injection.
                            result = IsFinishedOrInterruptedOnline(injection, instrument, redirectInfo.RedirectUrl) || IsIdleInjectionSynchronizing(injection, instrument);
                        }

                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Iterator: the instrument is looked up when enumeration starts, and Injections.Count is
        /// read again on every step.
        /// </summary>
        public static IEnumerable<int> GetRunningAndPreparingIndices(ISequence sequence)
        {
            var instrument = SequenceEditorHelper.GetInstrument(sequence);
            for (var index = 0; index < sequence.Injections.Count; index++)
            {
                var injection = sequence.Injections[index];
                if (InjectionStatusHelper.IsPreparingOrRunning(injection, instrument))
                {
                    yield return index;
                }
            }
        }

        public static bool TryGetStatus(IInjection injection, out InjectionStatus status)
        {
            try
            {
                // A missing Status value becomes 0 through GetValueOrDefault and still returns
                // true; false comes only from an exception.
                status = (InjectionStatus)(int)injection.Status.Value.GetValueOrDefault();
                return true;
            }
            catch
            {
                status = 0;
                return false;
            }
        }

        /// <summary>
        /// Returns false when any signal's chromatogram has an open transaction or when reading the
        /// signals throws; an injection with no signals returns true.
        /// </summary>
        public static bool CanResetToIdle(IInjection injection)
        {
            try
            {
                foreach (var temp in injection.Signals)
                {
                    if (temp.Chromatogram != null && temp.Chromatogram.Transaction != null)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        // To use this method, the instrument connection state must be completed and injection should not be
        // on transaction state.
        private static bool IsIdleInjectionSynchronizing(IInjection injection, IInstrument instrument)
        {
            var isIdleInjectionSynchronizing = false;
            // Expects a connected instrument and no open transaction, as IsSynchronizing checks
            // before calling.
            var currentRunningInjection = (instrument.CurrentInjectionUri != null) ? injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri) : null;
            if (injection != currentRunningInjection)
            {
                var injections = injection.Sequence.Injections;
                var injIndex = injections.IndexOf(injection);
                // Without an instrument-reported current injection, only injections after this one
                // are searched for the status value 2.0.
                if (currentRunningInjection == null)
                {
                    // attempt to find current running injection, among injections in later sequence paragraph.
                    currentRunningInjection = injections.Cast<IInjection>().Skip(injIndex + 1).FirstOrDefault(inj => inj.Status.Value == 2.0);
                }

                if (currentRunningInjection != null)
                {
                    var currentInjectionIndex = injections.IndexOf(currentRunningInjection);
                    // Example: idle at 3 and running at 7; if the last injection before 7 with
                    // status value 3.0 or 4.0 sits at 1, then 3 > 1 gives true, but if it sits at
                    // 5 the result is false.
                    if (currentInjectionIndex > injIndex)
                    {
                        // Take(currentInjectionIndex) limits the search to indices below the
                        // running injection.
                        var completedInjection = injections.Cast<IInjection>().Take(currentInjectionIndex).LastOrDefault(inj => (inj.Status.Value == 3.0 || inj.Status.Value == 4.0));
                        isIdleInjectionSynchronizing = (completedInjection != null && (injIndex > injections.IndexOf(completedInjection)));
                    }
                }
            }

            return isIdleInjectionSynchronizing;
        }

        private static bool TryGetOnlineInjectionStatus(IInjection injection, IInstrument instrument, Uri redirectUrl, out InjectionStatus statusId)
        {
            // Uses the instrument's live queue status when its current injection belongs to this
            // sequence, otherwise the cached online status for the redirect URL and the
            // instrument's application URI.
            var injectionListStatus = (instrument.CurrentInjectionUri != null) && injection.Sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri) != null ?
                                      instrument.QueueControl.CurrentInjectionListStatus : OnlineInjectionListStatusCache.Instance.Get(redirectUrl, instrument.ApplicationUri);
            int id;
            // Entries are keyed by the injection's RelativeId; a missing list or entry returns
            // false with status 0.
            if (injectionListStatus != null && injectionListStatus.TryGetValue(injection.RelativeId, out id))
            {
                statusId = (InjectionStatus)id;
                return true;
            }

            statusId = 0;
            return false;
        }

        private static bool IsFinishedOrInterruptedOnline(IInjection injection, IInstrument instrument, Uri redirectUrl)
        {
            InjectionStatus status;
            // False also when no online status is found for the injection.
            return TryGetOnlineInjectionStatus(injection, instrument, redirectUrl, out status) && (status == InjectionStatus.Finished || status == InjectionStatus.Interrupted);
        }
    }
}
