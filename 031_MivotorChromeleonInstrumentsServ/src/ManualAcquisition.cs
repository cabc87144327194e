/*
 * Runs at most one manual acquisition per instrument, tracked by flags on
 * InstrumentAcquisitionInfo. Start marks the acquisition as running and increments the server-wide
 * running-queue count. It then creates a fresh manual injection in a sequence kept in the
 * instrument's home folder, sends that injection to the real-time kernel through the raw data
 * dispatcher, and retargets unsaved audit messages to it. Stop clears the flags and decrements the
 * count, but only when the acquisition is running, so each Start that passes its early return is
 * balanced by one effective Stop.
 */
using System;
using System.Globalization;
using log4net;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    /// <summary>
    /// The class manages manual acquisitions.
    /// </summary>
    internal static class ManualAcquisition
    {
        private static readonly ILog sm_Log = LogManager.GetLogger(LogNames.ShortName(typeof(ManualAcquisition)));

        /// <summary>
        /// Get the Url of the manual sequence stored in the Instrument folder
        /// </summary>
        /// <param name="instrumentFolder"> The folder which represent the instrument controller</param>
        /// <returns>the URL of the manual sequence</returns>
        public static Uri SequenceLocation(Uri instrumentFolder)
        {
            if (instrumentFolder == null)
            {
                throw new ArgumentNullException("instrumentFolder");
            }

            // The item name is the localized manual sequence name plus ".seq", so the location
            // depends on the current resource culture.
            string itemName = string.Format(CultureInfo.CurrentCulture, "{0}.{1}", Resources.ManualSequenceName, "seq");
            Uri result = UriExtensions.CreateChildUri(instrumentFolder, itemName);

            return result;
        }

        /// <summary>
        /// Start the manual acquisition.  There can be only one manual acquisition runnig at the same time. If the manual acquisition already running, calling this method does nothing.
        /// </summary>
        /// <param name="recorder">The audit trail recorder of the instrument module.</param>
        public static void Start(AuditTrailRecorder recorder)
        {
            if (recorder == null)
            {
                throw new ArgumentNullException("recorder");
            }

            InstrumentAcquisitionInfo acquisitionInfo = recorder.AcquisitionInfo;
            // Returning early keeps repeated Start calls from incrementing the running-queue count
            // more than once.
            if (acquisitionInfo.ManualAcquisitionIsRunning)
            {
                return;
            }

            // The flag and the counter are set before the injection is created. If creation fails,
            // both stay set, so a later Stop still decrements the count.
            acquisitionInfo.ManualAcquisitionIsRunning = true;
            acquisitionInfo.ManualInjection = null;

            WcfInstrumentServer.IncrementRunningQueues();

            try
            {
                CreateNewInjection(acquisitionInfo, recorder.RawDataDispatcher);

                if (acquisitionInfo.ManualInjection != null)
                {
                    // The manual injection becomes the running injection, and already recorded but
                    // unsaved messages are pointed at it as well.
                    acquisitionInfo.RunningInjectionUrl = acquisitionInfo.ManualInjection;

                    // update messages which are not saved yet 
                    foreach (var message in recorder.UnsavedMessages)
                    {
                        message.AddTargetInjectionUrl(acquisitionInfo.ManualInjection);
                    }
                }
            }
            catch (InstrumentServerException ex)
            {
                recorder.RawDataDispatcher.LogAuditTrailMessage(recorder.Instrument, ex.MessageAndDetails, AuditLevel.Error);
            }
        }

        /// <summary>
        /// Stop the manual acqusition if it is running.
        /// </summary>
        /// <param name="acquisitionInfo">The acquisition info of the instrument module.</param>
        public static void Stop(InstrumentAcquisitionInfo acquisitionInfo)
        {
            if (acquisitionInfo == null)
            {
                throw new ArgumentNullException("acquisitionInfo");
            }

            // Stop does nothing when no manual acquisition is running, so the counter is
            // decremented only once per started acquisition.
            if (acquisitionInfo.ManualAcquisitionIsRunning)
            {
                acquisitionInfo.RunningInjectionUrl = null;
                acquisitionInfo.ManualAcquisitionIsRunning = false;
                acquisitionInfo.ManualInjection = null;

                WcfInstrumentServer.DecrementRunningQueues();
            }
        }

        /// <summary>
        /// Create the manual sequence in the Instrument folder, if it does not exists.
        /// </summary>
        /// <param name="acquisitionInfo">The acquisition info of the instrument module</param>
        /// <returns>The manual sequence in the Instrument folder</returns>
        private static ISequence ManualSequence(InstrumentAcquisitionInfo acquisitionInfo)
        {
            IDataItem sequenceItem;
            ISequence sequence;

            IFolder instrumentFolder = acquisitionInfo.HomeFolder();
            Uri url = SequenceLocation(instrumentFolder.Url);

            // Reloading before the lookup makes the cache reflect the stored sequence rather than
            // an older cached copy.
            ItemCache.Reload(url, ItemReloadOptions.None);
            ItemCache.TryGetItem(url, out sequenceItem);

            sequence = sequenceItem as ISequence;
            // If nothing is stored at the URL, or the item is not a sequence, a new sequence is
            // built in memory. It gets the name taken from the URL, the instrument's name and URI,
            // and the localized manual title.
            if (sequence == null)
            {
                string name = url.ItemName();
                string instrument = acquisitionInfo.InstrumentName;
                var instrumentData = new InstrumentData(instrument);

                sequence = new Sequence(name, instrumentFolder);
                sequence.Instrument = instrument;
                sequence.InstrumentUri = instrumentData.Url;
                sequence.Title = Resources.ManualSequenceTitle;
            }

            return sequence;
        }

        private static void CreateNewInjection(InstrumentAcquisitionInfo acquisitionInfo, RawDataThreadDispatcher dispatcher)
        {
            if (acquisitionInfo == null)
            {
                throw new ArgumentNullException("acquisitionInfo");
            }

            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            try
            {
                var transaction = CacheTransactionScopeLockingOption.None;
                string name = Resources.ManualInjectionName;
                IInjection injection;

                // Cleared first, so a failure anywhere below leaves no stale injection URL behind.
                acquisitionInfo.ManualInjection = null;

                ISequence sequence;
                using (var scope = new CacheTransactionScope(transaction))
                {
                    sequence = ManualSequence(acquisitionInfo);
                    IInjectionList injectionList = sequence.Injections;
                    // With existing injections, the last one serves as a template for the new
                    // injection, and then the old entries are removed from the highest index down.
                    // With Count 3, the template is index 2, and indices 2, 1 and 0 are removed.
                    if (injectionList.Count > 0)
                    {
                        int injectionPos = injectionList.Count;
                        IInjection template = injectionList[injectionPos - 1];
                        injection = new Injection(template, name, sequence, template.ParentRelation, delegate { return false; }); // inject children are not supported in realtime module
                        for (int i = injectionPos - 1; i >= 0; i--)
                        {
                            injectionList.RemoveAt(i);
                        }
                    }
                    else
                    {
                        injection = new Injection(name, sequence);
                    }

                    SetConstantProperties(injection);
                    // Complete is reached only if every step above succeeded. An exception
                    // disposes the scope without completing it.
                    scope.Complete();
                }

                // The URL is recorded only after the transaction scope has closed successfully,
                // and before the kernel is notified.
                acquisitionInfo.ManualInjection = injection.Url;

                SendInjectionToRealTimeKernel(dispatcher, acquisitionInfo.InstrumentName, injection, sequence.Name);
            }
            catch (Exception ex)
            {
                // Every failure is logged, except during unit tests, and rethrown wrapped in
                // InstrumentServerRawDataException with the original as the inner exception.
                string error = Resources.ErrorCreateManualInjectionFailed;
                if (!InstrumentAcquisitionInfo.ExecutingUnitTests)
                {
                    sm_Log.Error(error, ex);
                }

                throw new InstrumentServerRawDataException(error, ex);
            }
        }

        private static void SetConstantProperties(IInjection injection)
        {
            // The inject volume is reset to the default of its numeric data type, which is read
            // from the property's type metadata.
            var volumeType = injection.InjectVolume.ChromeleonType as Common.DataTypes.ITypeNumeric;

            injection.InjectTime.UncheckedValue = null;
            injection.Status.Value = 2.0;   // Running
            injection.Type.Value = 0.0;     // Manual
            injection.Position.Value = string.Empty;
            injection.InjectVolume.Value = volumeType.Default;
            injection.Guid.Value = string.Empty;

            // Each injection produced here leaves this method with the same fixed state: running,
            // manual, no inject time, empty position and GUID, and unlocked.
            injection.SingleInjectionLocked = false;
        }

        private static void SendInjectionToRealTimeKernel(RawDataThreadDispatcher dispatcher, string instrument, IInjection injection, string sequenceName)
        {
            const string MessageId = "SetManualInjection";
            // -1 is passed as the chromatogram trace argument, marking that no trace is given.
            const int NoChromatogramTrace = -1;

            InstrumentServerMessage message = PreflightDataMessageCollection.CreateMessage(MessageId, instrument, injection, NoChromatogramTrace);
            // The kernel message carries the sequence name alongside the injection data built by
            // CreateMessage.
            message.SetParameter("SequenceName", sequenceName);

            dispatcher.Send(message);
        }
    }
}
