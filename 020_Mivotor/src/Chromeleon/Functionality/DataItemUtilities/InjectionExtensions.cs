namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
    using Mivotor.Common.Utilities;

    /// <summary>
    /// Extensions of <see cref="IInjection"/> and related classes.
    /// </summary>
    public static class InjectionExtensions
    {
        /// <summary>
        /// Reads the status of <paramref name="injection"/>; false when the injection has no status value.
        /// </summary>
        public static bool TryGetStatus(this IInjection injection, out InjectionStatus status)
        {
            double? value = injection == null || injection.Status == null ? null : injection.Status.Value;
            status = value.HasValue ? (InjectionStatus)(int)value.Value : InjectionStatus.Idle;
            return value.HasValue;
        }

        /// <summary>
        /// Gets the IProcessingMethod associated with <paramref name="injection"/>.
        /// </summary>
        /// <param name="injection">The object to examine.</param>
        /// <returns>IProcessingMethod associated with <paramref name="injection"/>.</returns>
        public static IProcessingMethod TryGetProcessingMethodOrParent(this IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            IProcessingMethod pm = null;
            // The effective parent is either a sequence, where the method is looked up by the
            // injection's ProcessingMethodName, or a processing method used directly; any other
            // parent gives null.
            var injectionParent = InjectionSelectorUtilities.GetEffectiveParent(injection);
            ISequence sequence = injectionParent as ISequence;
            if (sequence != null)
            {
                // get the PM associated with this injection
                sequence.ProcessingMethods.TryGetValue(injection.ProcessingMethodName, out pm);
            }
            else
            {
                pm = injectionParent as IProcessingMethod;
            }

            return pm;
        }

        /// <summary>
        /// Returns the associated process method is available for the injection,
        /// otherwise null
        /// </summary>
        /// <param name="injection"></param>
        /// <returns></returns>
        public static IProcessingMethod TryGetProcessingMethod(this IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            IProcessingMethod retVal = null;
            // Unlike TryGetProcessingMethodOrParent, a processing method parent is not accepted
            // here; only a sequence lookup can return a value.
            var sequence = InjectionSelectorUtilities.GetEffectiveParent(injection) as ISequence;
            if (sequence != null)
            {
                sequence.ProcessingMethods.TryGetValue(injection.ProcessingMethodName, out retVal);
            }

            return retVal;
        }

        /// <summary>
        /// Check whether the injection type is the same as <paramref name="sampleType"/>
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="sampleType"></param>
        /// <returns></returns>
        public static bool Is(this IInjection injection, SampleType sampleType)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            // Compares the raw integer of Type with the enum value, so the two numberings must
            // stay in step.
            return injection.Type.Value == (int)sampleType;
        }

        /// <summary>
        /// Tries to get the channel of the given name of an injection (see <see cref="ChannelHelpers.TryGetChannel(IInjection, string)"/>).
        /// </summary>
        public static IChannel TryGetChannel(this IInjection injection, string channelName)
        {
            return ChannelHelpers.TryGetChannel(injection, channelName);
        }

        /// <summary>
        /// Tries to get a signal from an injection.
        /// </summary>
        /// <param name="injection">The Injection object</param>
        /// <param name="channel">The channel information</param>
        /// <returns>The signal data correspond to the injection and channel</returns>
        public static ISignal TryGetSignal(this IInjection injection, IChannel channel)
        {
            if (injection == null || channel == null)
            {
                return null;
            }

            // Sieve channels are served by their own lookup before any MS extraction logic.
            if (channel.IsSieveAlignedChannel() || channel.IsSieveReferenceChannel())
            {
                return injection.GetSieveSignal(channel);
            }

            if (channel.MSSignalExtractionParameters != null)
            {
                // There is a few ways to get an XIC signal from an injection:
                // 1. if the injection is from a Sequence using "Fixed Component Retention Times" option.
                // 2. if the injection isn't from a Sequence or not using the "Fixed Component Retention Times" option.
                // 3. if the injection could be Runtime Post Run.
                var msRawItem = injection.MSRawItems.FirstOrDefault();
                // With no MS raw item the XIC parameters are ignored and the signal is looked up
                // by channel name like any other channel.
                if (msRawItem != null)
                {
                    if (channel.ComponentCopiedId != null && channel.TraceId != null)
                    {
                        var procMethod = injection.Parent as IProcessingMethod;
                        if (procMethod != null)
                        {
                            // if the injection is under a Sequence using "Fixed Component Retention Times" option.
                            if (injection.ParentRelation == ParentChildRelationType.HistoryChild ||
                                injection.ParentRelation == ParentChildRelationType.Child)
                            {
                                // the injection's Parent is Injection/Sequence, and the injection is under a Sequence.
                                var component =
                                    procMethod.Components.FirstOrDefault(
                                        c => c.CopiedId == channel.ComponentCopiedId);
                                // A channel whose component is no longer in the processing method
                                // yields null rather than falling back to the raw MS trace.
                                if (component != null)
                                {
                                    var editableTraceName = FixedInjectionsSynchronizationHelper.GetFixedComponentTraceName(component);
                                    return TryGetSignal(injection, editableTraceName);
                                }
                                else
                                {
                                    // The instance which created the channel has been removed from the PM?
                                    return null;
                                }
                            }
                        }

                        // if the injection isn't under a Sequence
                        return msRawItem.GetOrCreateSignal(
                            (Guid)channel.ComponentCopiedId,
                            (Guid)channel.TraceId,
                            channel.MSSignalExtractionParameters,
                            channel.SmoothingParameters);
                    }

                    // other injections
                    return msRawItem.GetOrCreateSignal(
                        channel.ChannelName,
                        channel.MSSignalExtractionParameters,
                        channel.SmoothingParameters,
                        MatchMode.ByNameExtractionAndSmoothing);
                }
            }

            // channel is known to be non-null here, so channelName is always the channel's own
            // name; the empty fallback is never taken.
            var channelName = channel != null ? channel.ChannelName : string.Empty;
            return TryGetSignal(injection, channelName);
        }

        /// <summary>
        /// Tries to get a signal from an injection.
        /// </summary>
        /// <param name="injection">The Injection object</param>
        /// <param name="channelName">The channel name</param>
        /// <returns>The signal data correspond to the injection and channel</returns>
        private static ISignal TryGetSignal(IInjection injection, string channelName)
        {
            if (injection != null)
            {
                // The name may contain a macro that resolves to an empty string, which is why the
                // emptiness test follows.
                var resolvedName = ResolveMacro(injection, channelName);

                // both resovedName and channelName could be "".
                // so TryGetValue() should be called only when resolvedName isn't null or empty.
                ISignal signal;
                if (!string.IsNullOrEmpty(resolvedName) &&
                    injection.Signals.TryGetValue(resolvedName, out signal))
                {
                    return signal;
                }
            }

            return null;
        }

        /// <summary>
        /// Tries to get a chromatogram based on injection and channel
        /// </summary>
        /// <param name="injection">The injection for which the channel is applicable</param>
        /// <param name="channel">The channel to try to find</param>
        /// <returns>A chromatogram for the given injection if available; otherwise, null.</returns>
        public static IChromatogram TryGetChromatogram(this IInjection injection, IChannel channel)
        {
            var signal = TryGetSignal(injection, channel);

            if (signal != null)
            {
                return signal.Chromatogram;
            }

            return null;
        }

        /// <summary>
        /// Tries to get a chromatogram based on injection and channel if the injection is done before the specified
        /// time threshold.
        /// </summary>
        /// <param name="injection">The injection for which the channel is applicable</param>
        /// <param name="channel">The channel to try to find</param>
        /// <param name="threshold">An optional timestamp representing the "latest allowed" injection time.
        /// If this time stamp is null, the time check is skipped.</param>
        /// <returns>A chromatogram for the given injection if available and the injection happened before the supplied threshold</returns>
        public static IChromatogram TryGetChromatogramIfInjectedBefore(IInjection injection, IChannel channel, DateTimeOffset? threshold)
        {
            IChromatogram retVal = null;

            if (injection != null && IsInjectedBefore(injection, threshold))
            {
                retVal = TryGetChromatogram(injection, channel);
            }

            return retVal;
        }

        /// <summary>
        /// Gets the start time of a log entry of an injection that was locked invidually,
        /// i.e. not when a complete sequence is locked.
        /// Falls back to last modification time, if no explicit log entry is present. 
        /// </summary>
        /// <param name="injection">The injection to check</param>
        /// <returns>A Timestamp or null if injection was not locked invidually</returns>
        public static DateTimeOffset? GetTimeOfSingleInjectionLockOrNull(this IInjection injection)
        {
            DateTimeOffset? retVal = null;

            // Are we locked?
            if (injection.SingleInjectionLockLogEntry != null)
            {
                retVal = injection.SingleInjectionLockLogEntry.StartTime;
            }

            // If we are older version, is this the reason we are locked?
            else if (!injection.IsCurrentVersion)
            {
                var sequence = injection.Sequence;
                if (sequence != null)
                {
                    // Fetch parent version number and search for audit trail entry that has been created at the time of store.
                    // We use this to fetch the entry that was created on the parent, store time.
                    var seqVersionTransactionNumber = sequence.VersionTransactionNumber;
                    // LastOrDefault picks the most recent audit entry with the sequence's version
                    // transaction number, so a repeated transaction number resolves to the latest
                    // entry.
                    var itemEntry = sequence.ItemAuditTrail.LastOrDefault(p => p.TransactionNumber == seqVersionTransactionNumber);
                    // Only an Update entry at the stored version is taken as the lock moment; any
                    // other operation leaves the result null.
                    if (itemEntry != null && itemEntry.Operation == ItemOperation.Update)
                    {
                        retVal = itemEntry.TransactionLogEntry.StartTime;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns a value indicating whether the injection is done before the specified time.
        /// </summary>
        /// <param name="injection">The injection to be examined</param>
        /// <param name="threshold">A threshold time</param>
        /// <returns></returns>
        public static bool IsInjectedBefore(this IInjection injection, DateTimeOffset? threshold)
        {
            // An injection that never ran (no InjectTime) is never "before" anything, even when
            // threshold is null; a null threshold otherwise accepts any time, and equality counts
            // as before.
            return injection.InjectTime.Value.HasValue && (!threshold.HasValue || injection.InjectTime.Value.Value <= threshold.Value);
        }

        /// <summary>
        /// Check whether the injection is in the FixedCalibrationInjectionList
        /// </summary>
        /// <param name="injection"></param>
        /// <returns></returns>
        public static bool IsFixedCalibrationInjection(this IInjection injection)
        {
            var retVal = false;

            IProcessingMethod pm = injection.TryGetProcessingMethodOrParent();
            if (pm != null)
            {
                retVal = pm.Calibration.FixedInjectionList.Contains(injection);
            }

            return retVal;
        }

        /// <summary>
        /// Gets a preferred channel from sequence and resolves macros that might be embedded inside it
        /// </summary>
        /// <param name="injection"></param>
        /// <returns>Resolved macro. In case of missing macro value empty string is returned</returns>
        public static string GetResolvedPreferredChannel(this IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            var result = string.Empty;

            // This uses the direct Parent, not the effective parent, so an injection under a
            // processing method returns an empty string.
            var sequence = injection.Parent as ISequence;
            if (sequence != null)
            {
                result = ResolveMacro(injection, sequence.PreferredChannel);
            }

            return result;
        }

        /// <summary>
        /// Tries to resolve ${<paramref name="rawIdentifier"/>} as one of known macros if they are defined
        /// for this injection (otherwise they are removed).
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="rawIdentifier"></param>
        /// <returns>
        /// Value corresponding to requested macro. In case of missing one an empty string is returned.
        /// </returns>
        /// <exception cref="ArgumentNullException">If any of the parameters is null</exception>
        public static string ResolveMacro(this IInjection injection, string rawIdentifier)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            return TryResolveMacro(injection, rawIdentifier);
        }

        /// <summary>
        /// Tries to resolve ${<paramref name="rawIdentifier"/>} as one of known macros if they are defined
        /// for this injection (otherwise they are removed).
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="rawIdentifier"></param>
        /// <returns>
        /// Value corresponding to requested macro. In case of missing one an empty string is returned.
        /// </returns>
        public static string TryResolveMacro(this IInjection injection, string rawIdentifier)
        {
            var retVal = rawIdentifier;

            // Non-macro identifiers, a null injection or a missing audit trail all return
            // rawIdentifier unchanged, not an empty string; IsMacro is called on rawIdentifier
            // directly, so its null handling decides what happens on null input.
            if (injection != null && rawIdentifier.IsMacro())
            {
                var auditTrail = injection.AuditTrail;
                if (auditTrail != null)
                {
                    retVal = auditTrail.ResolveMacro(rawIdentifier);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the last injection of Type "Blank" in the sequence up to and including the specified injection.
        /// </summary>
        /// <param name="injection">The IInjection object</param>
        /// <returns>The preceding blank injection</returns>
        public static IInjection GetRecentBlankRunInjection(this IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            IInjection retVal = null;
            var sequence = InjectionSelectorUtilities.GetEffectiveParent(injection) as ISequence;
            if (sequence != null)
            {
                var injectionList = sequence.Injections;

                // foreach predecessor injections
                foreach (var item in injectionList)
                {
                    if (item.Is(SampleType.Blank))
                    {
                        retVal = item;
                    }

                    // The Id check comes after the Blank check so the injection itself counts when
                    // it is a blank; the loop therefore returns the last blank at or before it in
                    // sequence order, or null if none precedes it.
                    if (item.Id == injection.Id)
                    {
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets macro's name/resolved value dictionary.
        /// </summary>
        /// <param name="injection"></param>
        /// <returns></returns>
        public static IDictionary<string, string> GetMacros(this IInjection injection)
        {
            if (injection != null)
            {
                // get macro value by macro name
                var auditTrail = injection.AuditTrail;
                if (auditTrail != null)
                {
                    return auditTrail.Macros;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks whether the specified injection is imported from Chromeleon 6.
        /// </summary>
        /// <param name="injection">The value for which to check the Versioninfo.</param>
        /// <returns>A Boolean value indicating whether this injection is imported from Chromeleon 6.</returns>
        public static bool IsImportedFromCm6(IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            bool retVal = false;

            // Only the first signal's chromatogram is inspected; an injection with no signals
            // counts as not imported.
            var signal = injection.Signals.FirstOrDefault();
            if (signal != null)
            {
                var channel = signal.Chromatogram;
                if (channel.ImportType == "Chromeleon 6")
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns if <paramref name="injection"/> has mass spec data.
        /// </summary>
        /// <param name="injection"></param>
        /// <returns>True - if injection has any mass spec data. False - if injection doesn't have mass spec data</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static bool HasMsData(this IInjection injection)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            // We can't tell if there is or not mass spec data if there is a problem with the NetCDF file:
            //  It may be missing, be corrupted or inaccessable
            // If so, no need to show error, let other coordinator do it
            try
            {
                var rawRawData = injection.MSRawItems.FirstOrDefault();
                if (rawRawData != null && rawRawData.HasMSDetector)
                {
                    return true;
                }
            }
            catch (DataAdapterException)
            {
            }

            return false;
        }

        /// <summary>
        /// Sets the tentative ID data for the specified channel, all its sieve channel siblings and parent channel if any.
        /// </summary>
        /// <param name="injection">The injection</param>
        /// <param name="channel">The name for the channel, this data is provided for</param>
        /// <param name="modifiedPeaks">The data to be set</param>
        /// <exception cref="ArgumentNullException">If <paramref name="injection"/> is null.</exception>
        public static void SetTentativeIds(this IInjection injection, string channel, IEnumerable<TentativePeak> modifiedPeaks)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            var dataObject = injection as Injection;
            if (dataObject != null && dataObject.Data != null && dataObject.Data.ExtensibleInjectionData != null)
            {
                // The dictionary holds a List, so a sequence that is not a List is copied into one;
                // the entry for channel is replaced, not merged.
                dataObject.Data.ExtensibleInjectionData.TentativePeaks[channel] = modifiedPeaks as List<TentativePeak> ?? modifiedPeaks?.ToList();

                // SetChanged is called only when the data was actually written, so nothing is
                // marked dirty for other injection types.
                dataObject.SetChanged();
            }
        }

        /// <summary>
        /// Updates the id info by keeping only data relevant for traces of channels available.
        /// </summary>
        /// <param name="injection">The injection to be updated.</param>
        /// <param name="channels">Channels available. If null, all info will be cleared.</param>
        public static void UpdateTentativeIds(this IInjection injection, IEnumerable<IChannel> channels)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            var dataObject = injection as Injection;
            if (dataObject != null && dataObject.Data != null && dataObject.Data.ExtensibleInjectionData != null)
            {
                // ToList snapshots the entries so removing from TentativePeaks inside the loop
                // does not invalidate the enumeration.
                foreach (var channelGroup in dataObject.Data.ExtensibleInjectionData.TentativePeaks.ToList())
                {
                    // Entries are kept only when some available channel has exactly the same name;
                    // a null channel list removes everything.
                    if (channels == null || channels.FirstOrDefault(item => (item.ChannelName == channelGroup.Key)) == null)
                    {
                        dataObject.Data.ExtensibleInjectionData.TentativePeaks.Remove(channelGroup);

                        dataObject.SetChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the tentative IDs for the specified channel.
        /// </summary>
        /// <param name="injection"></param>
        /// <param name="channel">The channel for which to get the tentative identification.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="injection"/> is null.
        /// </exception>
        public static IEnumerable<TentativePeak> GetTentativeIds(this IInjection injection, string channel)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            var dataObject = injection as Injection;
            if (dataObject != null)
            {
                if (dataObject.Data != null && dataObject.Data.ExtensibleInjectionData != null)
                {
                    var tentativePeakData = dataObject.Data.ExtensibleInjectionData.TentativePeaks;
                    if (tentativePeakData.ContainsKey(channel))
                    {
                        // Return the data cache memory.
                        return tentativePeakData[channel];
                    }
                }
            }

            // Null means no data for that channel or an injection that is not the concrete
            // Injection type.
            return null;
        }

        /// <summary>
        /// Loads XIC signal for given channels of given injections.
        /// </summary>
        /// <param name="injections">
        /// Injections to be processed.
        /// </param>
        /// <param name="channels">
        /// Channels to be processed.
        /// </param>
        /// <param name="loadIfChromatogramRequiresSignal">
        /// Indicates whether the signals for the requested channel should be loaded if the target chromatogram requires these signals e.g. custom/feature spectrum channel.
        /// </param>
        public static void PreloadXicSignals(this IEnumerable<IInjection> injections, IEnumerable<IChannel> channels, bool loadIfChromatogramRequiresSignal = false)
        {
            // One scope spans all injections so the raw file work for the whole batch shares it;
            // each inner call opens a nested scope.
            using (new RawFileOperationScope())
            {
                // The foreach casts every item to Injection, so an element of another IInjection
                // type throws InvalidCastException.
                foreach (Injection concreteInjection in injections)
                {
                    if (concreteInjection != null)
                    {
                        PreloadXicSignals(concreteInjection, channels, loadIfChromatogramRequiresSignal);
                    }
                }
            }
        }

        /// <summary>
        /// Loads XIC signal for given channels of given injection.
        /// </summary>
        /// <param name="injection">
        /// Injection to be processed.
        /// </param>
        /// <param name="channelList">
        /// Channels to be processed.
        /// </param>
        /// <param name="loadIfChromatogramRequiresSignal">
        /// Indicates whether the signals for the requested channel should be loaded if the target chromatogram requires these signals e.g. custom/feature spectrum channel.
        /// </param>
        /// <remarks>
        /// This method is used in automation also (Injection.PreloadXicSignals()).
        /// </remarks>
        public static void PreloadXicSignals(this IInjection injection, IEnumerable<IChannel> channelList, bool loadIfChromatogramRequiresSignal = false)
        {
            // channelList is enumerated here without a null check, so a null list throws rather
            // than returning.
            if (injection == null || !channelList.Any())
            {
                return;
            }

            using (new RawFileOperationScope())
            {
                // Only the first MS raw item is preloaded, and only when it is the concrete
                // MSRawItem.
                var rawData = injection.MSRawItems.FirstOrDefault() as MSRawItem;
                if (rawData != null)
                {
                    rawData.PreloadXicSignals(channelList, loadIfChromatogramRequiresSignal);
                }
            }
        }

        /// <summary>
        /// Waits until the injection status is Finished or Interrupted, reloading the injection
        /// whenever it has been changed externally.
        /// </summary>
        /// <param name="injection">Injection to check</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Result of waiting.</returns>
        public static async Task<bool> WaitForReplication(this IInjection injection, CancellationToken cancellationToken)
        {
            if (injection == null)
            {
                throw new ArgumentNullException(nameof(injection));
            }

            // Returning early avoids creating a timer at all when the run has already ended, so a
            // finished injection completes synchronously with true.
            if (IsFinishedOrInterrupted(injection))
            {
                return true;
            }

            using (var timer = new System.Windows.Forms.Timer())
            {
                const int TimerIntervalMilliseconds = 1000;
                timer.Interval = TimerIntervalMilliseconds;

                // The lambda runs once per tick on the thread that owns the Windows Forms message
                // loop, so the injection is reloaded and read there; a one-second interval bounds
                // how stale the status can be while polling.
                return await timer.WaitForTimerAsync(() =>
                {
                    // Reload only when another process changed the stored injection, otherwise the
                    // in-memory Status would never advance past the value read at the start.
                    if (injection.HasChangedExternally())
                    {
                        injection.Reload();
                    }

                    return IsFinishedOrInterrupted(injection);
                }, cancellationToken);
            }
        }

        private static bool IsFinishedOrInterrupted(IInjection injection)
        {
            // I don't have distinct injection and sequence statuses yet, so I need to check each explicitly
            return (int)injection.Status == (int)InjectionStatus.Finished || (int)injection.Status == (int)InjectionStatus.Interrupted;
        }
    }
}
