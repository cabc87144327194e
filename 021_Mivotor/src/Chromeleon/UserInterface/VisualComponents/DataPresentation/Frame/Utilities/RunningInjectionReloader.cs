using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using ISignal = Mivotor.Chromeleon.Data.ISignal;
using Mivotor.Common.Utilities;

using Mivotor.Chromeleon.Functionality.DataItemUtilities;

using Environment = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    /// <summary>
    /// This class contains common functionality for re-importing/reloading the data of a running injection.
    /// </summary>
	/// <see cref="DataPresentationDataProvider"/>
	/// <seealso cref="LinkedDataDocumentBase"/>
	internal static class RunningInjectionReloader
    {
        /// <summary>
        /// Both events are static and shared by all sequences. Subscribers tell injections apart by
        /// the Uri in the event data.
        /// </summary>
        static readonly DataEventManager<Uri> s_ReloadStartedManager = new DataEventManager<Uri>();
        static readonly DataEventManager<Uri> s_ReloadEndedManager = new DataEventManager<Uri>();

        /// <summary>
        /// Event indicating the start of a re-import/reload of raw data pertaining to the basic injection/sequence/audit trail data item.
        /// </summary>
        public static event EventHandler<DataEventArgs<Uri>> ReloadStarted
        {
            add { s_ReloadStartedManager.Add(value); }
            remove { s_ReloadStartedManager.Remove(value); }
        }

        /// <summary>
        /// Event indicating the end of a re-import/reload of raw data pertaining to the basic injection/sequence/audit trail data item.
        /// </summary>
        public static event EventHandler<DataEventArgs<Uri>> ReloadEnded
        {
            add { s_ReloadEndedManager.Add(value); }
            remove { s_ReloadEndedManager.Remove(value); }
        }

        /// <summary>
        /// Determines if the specified <paramref name="injection"/> is currently running.
        /// </summary>
        /// <param name="injection">The running injection, or null.</param>
        /// <returns>True if the specified <paramref name="injection"/> is the currently running injection; otherwise, false.</returns>
        public static bool IsRunning(IInjection injection)
        {
            //Octopus [CPS-50304]: Make sure the parent sequence hasn't been deleted
            return injection != null && injection.Sequence != null && injection == GetRunningInjection(injection.Sequence);
        }


        /// <summary>
        /// Determines if the specified <paramref name="injection"/> is currently index while other the running injection is fetching raw data.
        /// </summary>
        /// <param name="injection">The injection to be checked.</param>
        /// <returns>True if the specified <paramref name="injection"/> is the currently running injection; otherwise, false.</returns>
        public static bool IsReloading(IInjection injection)
        {
            // This is true only while ReloadInjectionAsync has the injection in the reloading
            // list, which runs from the start event until the end event.
            return injection != null && s_ReloadingInjectionUris.Contains(injection.Url);
        }

        /// <summary>
        /// Gets the injection currently running from the specified <paramref name="sequence"/>.
        /// </summary>
        /// <returns>The running injection if the specified <paramref name="sequence"/> is active; otherwise, null.</returns>
        /// <param name="sequence">The sequence from which the running injection is to be returned.</param>
        /// <exception cref="ArgumentNullException">Throws if this parameter is null.</exception>
        public static IInjection GetRunningInjection(ISequence sequence)
        {
            if (sequence == null) { throw new ArgumentNullException("sequence"); }

            IInstrument instrument;
            // The instrument must be both running and positioned on an injection. Otherwise there
            // is nothing running in this sequence and null is returned.
            if (TryGetInstrument(sequence, out instrument)
                && instrument != null
                && instrument.Running
                && instrument.CurrentInjectionUri != null)
            {
                return sequence.GetInjectionFromSequence(instrument.CurrentInjectionUri);
            }

            return null;
        }

        /// <summary>
        /// Gets the running injection from the specified <paramref name="sequence"/>, and reloads the raw data if one exists.
        /// </summary>
        /// <param name="sequence">The sequence from which the running injection raw data is to be reloaded.</param>
        /// <exception cref="ArgumentNullException">Throws if this parameter is null.</exception>
        public static void ReloadRunningInjection(ISequence sequence)
        {
            if (sequence == null) { throw new ArgumentNullException("sequence"); }

            var runningInjection = GetRunningInjection(sequence);
            if (runningInjection != null) { ReloadInjection(runningInjection); }
        }
        
        /// <summary>
        /// Reloads raw data for a *running* injection, or does nothing if the injection is not running.
        /// </summary>
        /// <param name="injection">The running injection for which the raw data is to be reloaded.</param>
        /// <exception cref="ArgumentNullException">Throws if this parameter is null.</exception>
        /// <remarks>
        /// Checks should be done before calling this method to make sure the specified injection is a running injection. If it's not, this method will simply return.
        /// </remarks>
        public static void ReloadInjection(IInjection injection)
        {
            if (injection == null) { throw new ArgumentNullException("injection"); }

            // Instruments without reload support, and sequences that use an MS device, fall back
            // to the lazy reloader. Its predicate accepts on the first check, so no start or end
            // events are raised.
            if (SupportsAsyncReload(injection))
            {
                ReloadInjectionAsync(injection);
            }
            else
            {
                var lazyReloader = new LazyInjectionReloader();
                lazyReloader.Reload(injection, inj => true);
            }
        }

        /// <summary>
        /// Determines whether the specified injection's data can be asynchronously reloaded.
        /// </summary>
        /// <param name="injection">The injection to check for asynchronous reload.</param>
        /// <returns>True if the injection can be asynchronously reloaded; otherwise, false.</returns>
        public static bool SupportsAsyncReload(IInjection injection)
        {
            if (injection == null) { throw new ArgumentNullException("injection"); }

            return injection.Sequence != null && SupportsAsyncReload(injection.Sequence);
        }

        /// <summary>
        /// Determines whether asynchronous data reloads are supported for the specified sequence.
        /// </summary>
        /// <param name="sequence">The sequence whose injections are to be checked for asynchronous reloads.</param>
        /// <returns>True if asynchronous reloads are supported for the specified sequence; otherwise, false.</returns>
        public static bool SupportsAsyncReload(ISequence sequence)
        {
            if (sequence == null) { throw new ArgumentNullException("sequence"); }

            IInstrument instrument;
            if (TryGetInstrument(sequence, out instrument)
                && instrument.SupportsFeature(InstrumentFeature.InjectionReloading))
            {
                IRedirectInfo redirectInfo;
                if (sequence.TryGetRedirectInfo(out redirectInfo)
                    && redirectInfo.UsesMSDevice)
                {
                    // Sequences that use an MS device never take the async path, even when the
                    // instrument supports reloading.
                    return false;
                }
                return true;
            }

            return false;
        }

        static readonly List<Uri> s_ReloadingInjectionUris = new List<Uri>(); // Keeps the URI of the injections being reloaded As an Injection object.
        static readonly int s_ReloadTimeout = (int) TimeSpan.FromSeconds(10).TotalMilliseconds; // Keeps the Reload Timeout that is 10 seconds

        /// <summary>
        /// Reloads the data for the injection, asynchronously.
        /// </summary>
        /// <param name="injection">The injection to reload.</param>
        static async void ReloadInjectionAsync(IInjection injection)
        {
            //Get a list of data objects to be updated (i.e., URIs of raw data items as key, and their last update timestamps as value).
            var rawDataUpdateInfo = new Dictionary<Uri, DateTime?>();

            // A second request for the same injection first drops the old entry, so the list keeps
            // at most one entry per URI when it is added again below.
            if (s_ReloadingInjectionUris.Contains(injection.Url))
            {
                s_ReloadingInjectionUris.Remove(injection.Url); //Removing injection URI from the URI list.
            }

            foreach (IDataItem child in injection.Children)
            {
                if (child is ISignal ||
                    child is ISpectralField ||
                    child is IAuditTrail)
                {
                    // A child that has no update log entry is stored as null. IsRawDataReloaded
                    // treats null as outdated, so any later update of that child counts as a
                    // reload.
                    rawDataUpdateInfo[child.Url] = (child.LastUpdateLogEntry == null) ? null : (DateTime?)child.LastUpdateLogEntry.StartTime.LocalDateTime;
                }
            }

            // With no signal, spectral field or audit trail children there is nothing to compare
            // against, so no events are raised.
            if (rawDataUpdateInfo.Count <= 0)
            {
                return;
            }

            IInstrument instrument = null;

            // This check reads QueueControl.CurrentInjectionUri, unlike GetRunningInjection, and
            // returns quietly unless this exact injection is still the one being acquired.
            if (injection.Sequence == null || !TryGetInstrument(injection.Sequence, out instrument)
                || instrument == null
                || !instrument.Running
                || instrument.QueueControl.CurrentInjectionUri == null
                || injection.Sequence.GetInjectionFromSequence(instrument.QueueControl.CurrentInjectionUri) != injection)
                {
                    return;
                }
            

            // The URI is added before the start event, so handlers that call IsReloading during
            // ReloadStarted already see true.
            s_ReloadingInjectionUris.Add(injection.Url); //Adding injections being reloaded, URI to the list
            s_ReloadStartedManager.RaiseEvent(injection.Url, injection);    //Raise reload start event this event is to inform subscribers anytime raw data is reloaded so that documents under the injection will be eventually updated using the newer raw data, if raw data update is to happen

            //Ensure the raw data doesn't remain empty too long, so force a FlushRawData before re-importing (see CPS-44678)...
            //Run on a background thread to keep UI responsive until the query below can complete.
            await Task.Run(() =>
            {
                try
                {
                    // Running is checked again because acquisition can stop between the check
                    // above and this background run.
                    if (instrument.Running) // make sure the acquisition is still running before flushing the raw data
                    {
                        instrument.FlushRawData();  
                    }
                }
                catch
                {
                    //Method may throw when run against a non-running injection.  Not production-blocking, but *will* cause
                    //all documents in the workspace to be automatically closed (due to the data PE at the root of the
                    //workspace hierarchy being deleted).  Eat the exception and move on.
                }
            });

            
            // TickCount wraps after about 24.9 days, but the subtraction below still gives the
            // right elapsed time across one wrap, because int arithmetic overflows without a
            // checked context.
            int reloadStartTick = System.Environment.TickCount;

            //Now asynchronously query the injection for which raw data items are newer than those referenced above...
            var reloader = new LazyInjectionReloader();
            // The predicate is called repeatedly until it returns true. It ends the reload either
            // after 10000 ms (10 seconds) or once newer raw data appears, and in either case it
            // raises the end event exactly once.
            reloader.Reload(injection, inj =>
            {
                if (System.Environment.TickCount - reloadStartTick > s_ReloadTimeout ||
                    IsRawDataReloaded(inj, rawDataUpdateInfo))
                {
                    // The URI is removed before the end event, so handlers that call IsReloading
                    // during ReloadEnded see false.
                    if (s_ReloadingInjectionUris.Contains(inj.Url))
                    {
                        s_ReloadingInjectionUris.Remove(inj.Url); //Removing injection URI from the URI list.
                    }

                    s_ReloadEndedManager.RaiseEvent(inj.Url, inj);  //Raise reload ended event.
                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Tries to obtain the specified <paramref name="sequence"/>'s intrument.
        /// </summary>
        /// <param name="sequence">The sequence from which the <paramref name="instrument"/> is to be obtained.</param>
        /// <param name="instrument">The sequence's instrument, if available; otherwise, null.</param>
        /// <returns>True if the sequence's intrument is available; otherwise, false.</returns>
        static bool TryGetInstrument(ISequence sequence, out IInstrument instrument)
        {
            instrument = null;
            // The method succeeds only if the sequence has an instrument URI and the lookup
            // returns a non-null instrument. On any failure, instrument stays null.
            return sequence.InstrumentUri != null && Environment.DataPresentation_Extensions.InstrumentAccess.TryFindInstrument(sequence.InstrumentUri, out instrument) && instrument != null;
        }

		/// <summary>
		/// Determines if raw data for the specified <paramref name="injection"/> was reloaded based on the specified raw data file update information.
		/// </summary>
		/// <param name="injection">The injection to check.</param>
		/// <param name="rawDataUpdateInfo">Dictionary of raw data URIs and their respective last update timestamps.</param>
		/// <returns>True if the specified <paramref name="injection"/> was reloaded; otherwise, false.</returns>
		/// <remarks>
		/// Any child item of the specified <paramref name="injection"/> that has been *deleted* will cause this method to
		/// return true, because any deleted child item means at least one signal or audit trail has been added or removed.
		/// </remarks>
		static bool IsRawDataReloaded(IInjection injection, IDictionary<Uri, DateTime?> rawDataUpdateInfo)
        {
            // Make sure the actiuosition is still running and injection is still running
            bool isReloaded = injection.Sequence == null || injection != GetRunningInjection(injection.Sequence);

            // If the injection is no longer running, or its sequence is gone, this already counts
            // as reloaded so that polling stops.
            if (!isReloaded)
            {

                IDataItem item;
                foreach (var kvp in rawDataUpdateInfo)
                {
                    // Children missing from the cache, or still without a log entry, are skipped
                    // rather than treated as changed.
                    if (!Mivotor.Chromeleon.Data.ItemCache.TryGetItem(kvp.Key, out item) || item.LastUpdateLogEntry == null)
                    {
                        continue;
                    }

                    // A single newer child is enough. For example, a value stored as 10:00:00
                    // against a current entry of 10:00:05 counts as reloaded.
                    if (kvp.Value == null || kvp.Value < item.LastUpdateLogEntry.StartTime.LocalDateTime)
                    {
                        isReloaded = true;
                        break;
                    }
                }
            }

            return isReloaded;
        }
    }
}
