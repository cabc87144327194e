/*
 * Watches one sequence on its instrument and, as its injections finish, prints and exports their
 * reports through the batch reporter. Run resolves the sequence from the item cache and waits for
 * instrument access to initialize. It then finds the instrument and hands off to
 * StartMonitoringInstrument, which connects for monitoring and seeds an InjectionWatcher with
 * finished injections, split by a cutoff time. It then loops on a ten-second heartbeat while
 * SequenceTracker reports the sequence as still queued or seen within the last 30 seconds. The
 * watcher gathers ended-injection URIs from instrument events into locked lists and signals an
 * AutoResetEvent so the loop processes them. When the loop wakes for any other reason, it sweeps
 * the sequence for finished injections that were never recorded.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.InstrumentViews;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

using log4net;

using ReportingOption = Mivotor.InstrumentServerInterfaces.ReportingOption;

namespace Brimerel.Chromeleon.ReportManager {
  public static class SequenceMonitor {
    #region Constants and Fields

    /// <summary>
    /// Number of attempts PrintExport makes per injection; every failed attempt, including the
    /// last, is followed by a RetryTimeoutMs sleep, so three failures cost about 30 seconds.
    /// </summary>
    private const int MAX_RETRIES = 3;

    private static readonly ILog s_Log = LogManager.GetLogger(typeof(SequenceMonitor));

    /// <summary>
    /// Used both for waiting on instrument access initialization in Run and for waiting on the
    /// connection demands in StartMonitoringInstrument.
    /// </summary>
    private static readonly TimeSpan s_DefaultConnectionTimeout = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Upper bound for each Wait in the monitoring loop; when it elapses with no signal the loop
    /// sweeps for missed injections and re-evaluates ShouldTrack.
    /// </summary>
    private static readonly TimeSpan s_ProcessingHeartBeat = TimeSpan.FromSeconds(10);
    #endregion

    #region Public Methods

    /// <summary>
    ///   Monitors a specific sequence.
    /// </summary>
    /// <param name="sequenceUri">URI for the sequence that should be monitored.</param>
    /// <param name="startTime">Time when user pressed start.</param>
    public static void Run(Uri sequenceUri, DateTimeOffset startTime) {
      // Every ItemCache lookup in this method and in the watcher it starts happens while this
      // scope is alive.
      using (var scope = new CacheScope(new ItemCache())) {
        ISequence sequence = null;
        // A null sequenceUri leaves sequence null, so the method does nothing and returns; a
        // non-null URI that the cache cannot resolve throws instead.
        if (sequenceUri != null && !ItemCache.TryGetItem(sequenceUri, out sequence)) {
          throw new ArgumentException("Sequence does not exist", "sequenceUri");
        }
        if (sequence != null && sequence.InstrumentUri == null) {
          throw new ArgumentException("Sequence is not associated with an instrument");
        }
        if (sequence != null) {
          Uri instrumentUri = sequence.InstrumentUri;
          // The finally block below resets this access object whether monitoring ends normally or
          // by an exception.
          var instrumentAccess = new InstrumentAccess(DiscoveryAccess.Ambient);
          try {
            using (var handler = new SimpleNotificationHandler()) {
              handler.Timeout = s_DefaultConnectionTimeout;
              instrumentAccess.InitializationComplete += handler.OnEventRaised;
              // Initialization counts as successful only if the handler reports the notification
              // and the access object recorded no exception.
              if (handler.NotificationReceived && instrumentAccess.Exception == null) {
                instrumentAccess.InitializationComplete -= handler.OnEventRaised;
                IInstrument instrument;
                if (instrumentAccess.TryFindInstrument(instrumentUri, out instrument)) {
                  StartMonitoringInstrument(sequence, instrument, startTime);
                } else {
                  throw new InvalidOperationException("Instrument not found: " + instrumentUri);
                }
              } else {
                // Logs whichever reason applies, then throws the stored exception, or a generic
                // one when none was recorded.
                s_Log.ErrorFormat("Instrument Access failed: {0}",
                                  instrumentAccess.Exception != null
                                    ? instrumentAccess.Exception.Message
                                    : "Notification not received.");
                instrumentAccess.InitializationComplete -= handler.OnEventRaised;
                throw instrumentAccess.Exception ?? new Exception("Could not initialize InstrumentAccess");
              }
            }
          }
          finally {
            instrumentAccess.Reset();
            s_Log.DebugFormat("Monitor exiting");
          }
        }
      }
    }
    #endregion

    #region Implementation
    /// <summary>
    /// The watcher is created before connecting so injection-ended events and symbol snapshots from
    /// the start of the connection are caught. Connection succeeds when DemandsFulfilled reaches
    /// the monitoring demands within one minute; otherwise a TimeoutException escapes.
    /// WaitForInitialization returns only once a snapshot has supplied a computer name, so
    /// QueueStartTime has been read by then. DisconnectAsync runs only when the loop ends normally;
    /// an exception leaves through the using blocks, which dispose the watcher and handler.
    /// </summary>
    private static void StartMonitoringInstrument(ISequence sequence, IInstrument instrument, DateTimeOffset startTime) {
      using (var injectionWatcher = new InjectionWatcher(instrument, sequence.Url)) {
        using (var done = new PropertyChangeNotificationHandler(instrument)) {
          done.Timeout = s_DefaultConnectionTimeout;
          var connectionDemandsProvider = new ConnectionDemandsProvider();
          instrument.ConnectAsync(connectionDemandsProvider);
          if (done.WaitValue(typeof(IConnectionDemandsFulfiller),
                             ConnectionDemandsFulfillerPropertyNames.DemandsFulfilled,
                             connectionDemandsProvider.ConnectionDemands)) {
            // wait until the events have been initialized before continuing
            injectionWatcher.WaitForInitialization();
            // Example: queue started 10:00, user pressed start 10:02, so checkTime is 10:00; if
            // the snapshot had no parsable queue start time, QueueStartTime is default and the
            // user's start time is used.
            DateTimeOffset sequenceStartTime = injectionWatcher.QueueStartTime;
            // Use whichever is earlier, user's pressed start or instrument says queue started
            DateTimeOffset checkTime = sequenceStartTime != default(DateTimeOffset) && sequenceStartTime < startTime
                                         ? sequenceStartTime
                                         : startTime;
            var tracker = new SequenceTracker(sequence, instrument);
            // Injections finished after checkTime are queued for reporting and also marked
            // completed; PushInjectionUris sets the injection-end event even for an empty array,
            // so the first Wait returns InjectionEnded at once.
            injectionWatcher.PushInjectionUris(
              GetCompletedInjectionsToProcess(sequence, checkTime).Select(inj => inj.Url).ToArray());
            // Injections finished at or before checkTime are only marked completed, so
            // CheckForMissedInjections will not report them later.
            injectionWatcher.AddCompletedInjectionUris(GetCompletedInjectionsToIgnore(sequence, checkTime)
                                                         .Select(inj => inj.Url)
                                                         .ToArray());
            // A QueueChanged or Timeout response both lead to the missed-injection sweep; only
            // InjectionEnded drains the pushed URIs.
            while (tracker.ShouldTrack) {
              InjectionWatcher.WaitResponse response = injectionWatcher.Wait(s_ProcessingHeartBeat);
              if (response == InjectionWatcher.WaitResponse.InjectionEnded) {
                s_Log.DebugFormat("WaitResponse: InjectionEnded");
                injectionWatcher.ProcessInjections();
              } else {
                injectionWatcher.CheckForMissedInjections();
              }
            }
            instrument.DisconnectAsync(connectionDemandsProvider);
          } else {
            throw new TimeoutException("Connection to instrument timed out.");
          }
        }
      }
    }

    /// <summary>
    /// An injection's finish time is the later of its last log entry's start plus duration and its
    /// inject time, or MinValue if neither exists. Example: log entry 10:00 lasting 5 minutes and
    /// inject time 10:01 give 10:05, which is kept when checkTime is 10:02. The query is lazy and
    /// runs when the caller calls ToArray.
    /// </summary>
    private static IEnumerable<IInjection> GetCompletedInjectionsToProcess(ISequence sequence, DateTimeOffset checkTime) {
      IEnumerable<IInjection> injections =
        sequence.Injections.OfType<IInjection>().Where(injection => {
          if (injection.IsInjectionFinished()) {
            DateTimeOffset injectionTime = DateTimeOffset.MinValue;
            if (injection.LastUpdateLogEntry != null) {
              injectionTime = injection.LastUpdateLogEntry.StartTime + injection.LastUpdateLogEntry.Duration;
            }
            if (injection.InjectTime.Value.HasValue && injection.InjectTime.Value.Value > injectionTime) {
              injectionTime = injection.InjectTime.Value.Value;
            }
            return injectionTime > checkTime;
          }
          return false;
        });

      return injections;
    }

    /// <summary>
    /// Same finish-time rule as GetCompletedInjectionsToProcess but with &lt;=, so for unchanged
    /// data each finished injection falls into exactly one of the two sets; unfinished injections
    /// fall into neither.
    /// </summary>
    private static IEnumerable<IInjection> GetCompletedInjectionsToIgnore(ISequence sequence, DateTimeOffset checkTime) {
      IEnumerable<IInjection> injections =
        sequence.Injections.OfType<IInjection>().Where(injection => {
          if (injection.IsInjectionFinished()) {
            DateTimeOffset injectionTime = DateTimeOffset.MinValue;
            if (injection.LastUpdateLogEntry != null) {
              injectionTime = injection.LastUpdateLogEntry.StartTime + injection.LastUpdateLogEntry.Duration;
            }
            if (injection.InjectTime.Value.HasValue && injection.InjectTime.Value.Value > injectionTime) {
              injectionTime = injection.InjectTime.Value.Value;
            }
            return injectionTime <= checkTime;
          }
          return false;
        });

      return injections;
    }

    /// <summary>
    /// Decides when the monitoring loop may stop, giving a sequence a 30-second grace period after
    /// it leaves the instrument queue.
    /// </summary>
    private class SequenceTracker
    {
      private ISequence Sequence {
        get;
        set;
      }
      private IInstrument Instrument {
        get;
        set;
      }
      /// <summary>
      /// Local time of the last poll that found the sequence queued; default means ShouldTrack has
      /// not run yet.
      /// </summary>
      private DateTime SequenceLastSeen {
        get;
        set;
      }
      public SequenceTracker(ISequence sequence, IInstrument instrument) {
        this.Sequence = sequence;
        this.Instrument = instrument;
      }

      /// <summary>
      /// The first call sets SequenceLastSeen even when the sequence is absent, so an unqueued
      /// sequence still gets 30 seconds. Matching goes through IsSequenceMatch, so redirected URLs
      /// count. Example: last seen at 10:00:00, a call at 10:00:25 returns true and one at 10:00:35
      /// returns false; with ten-second waits that is about three more loop passes. If reading the
      /// queue throws, the same grace window decides without updating the timestamp.
      /// </summary>
      public bool ShouldTrack
      {
        get
        {
          try {
            var listQItems = ((IQueueControl)Instrument).QueueItems.SafeToList(true);
            bool isInQueue = listQItems.Any(item => InjectionWatcher.IsSequenceMatch(item.SequenceUri, Sequence));

            if (isInQueue || SequenceLastSeen == default(DateTime)) {
              SequenceLastSeen = DateTime.Now;
            }
            if (!isInQueue) {
              s_Log.DebugFormat("ShouldTrack: Sequence gone from queue: LastSeen={0}, Seq={1}", SequenceLastSeen, Sequence.Url);
            }
            return isInQueue || DateTime.Now - SequenceLastSeen < TimeSpan.FromSeconds(30);
          }
          catch (Exception ex) {
            s_Log.DebugFormat("ShouldTrack: Exception: {0}", ex);
            return DateTime.Now - SequenceLastSeen < TimeSpan.FromSeconds(30);
          }
        }
      }
    }


    /// <summary>
    /// Assigning Instrument registers the watcher in the instrument's SymbolValueWatchers, which is
    /// how UpdateValues receives snapshots. InjectionEnded and queue ListChanged events feed two
    /// AutoResetEvents that Wait turns into a WaitResponse. Pending URIs and the set of already
    /// handled URIs are kept in separate lists, each locked on itself. The live-to-request map is
    /// guarded by its own lock object.
    /// </summary>
    private class InjectionWatcher: ISymbolValueWatcher, IDisposable {
      // when waiting for the value watchers to be initialized, the time is checked every 100 milliseconds
      private const int InitTimeoutMs = 100;

      // the amount of time to wait after the sequence/injection has completed and sequence/injection is still missing
      private const int RetryTimeoutMs = 10000;

      // the amount of time to wait while polling for replication
      private const int ReplicationTimeoutMs = 1000;

      // the number of minutes to wait for replication
      private const int ReplicationWaitMins = 10;

      #region Constructors

      /// <summary>
      /// Assigning through the Instrument property, not the field, is what adds this watcher to
      /// SymbolValueWatchers; Dispose undoes the registration and both event subscriptions.
      /// </summary>
      public InjectionWatcher(IInstrument instrument, Uri sequenceUri) {
        this.Instrument = instrument;
        this.SequenceUri = sequenceUri;
        this.Instrument.InjectionEnded += OnInjectionEnded;
        this.Instrument.QueueControl.QueueItems.ListChanged += OnQueueChanged;
      }
      #endregion

      #region Public Methods

      /// <summary>
      ///   Adds injection URIs that are already completed but
      ///   whose report generation should be ignored.
      /// </summary>
      /// <param name="injectionUris">URIs of completed injections.</param>
      public void AddCompletedInjectionUris(params Uri[] injectionUris) {
        s_Log.DebugFormat("AddCompletedInjectionUris");
        // A null array is ignored; duplicates are skipped with ContainsUri so each URI is recorded
        // once.
        if (injectionUris == null) {
          return;
        }
        lock (m_CompletedInjectionUris) {
          foreach (Uri uri in injectionUris) {
            if (!m_CompletedInjectionUris.ContainsUri(uri)) {
              m_CompletedInjectionUris.Add(uri);
            }
          }
        }
      }

      /// <summary>
      ///   Adds new injection URIs to the internal list that have been completed.
      /// </summary>
      /// <param name="injectionUris">Collection containing new injection URIs.</param>
      public void PushInjectionUris(params Uri[] injectionUris) {
        s_Log.DebugFormat("PushInjectionUris");
        if (injectionUris == null) {
          return;
        }

        // Recording the URIs as completed first keeps the missed-injection sweep from reporting
        // them a second time.
        AddCompletedInjectionUris(injectionUris);
        lock (m_InjectionUris) {
          foreach (Uri uri in injectionUris) {
            if (!m_InjectionUris.ContainsUri(uri)) {
              m_InjectionUris.Add(uri);
            }
          }
          // The event is set inside the lock and even when nothing new was added, which wakes Wait
          // with InjectionEnded.
          m_InjectionEndEvent.Set();
        }
      }

      /// <summary>
      /// Copying and clearing under one lock hands each pending URI to exactly one processing pass;
      /// URIs pushed while that pass runs wait for the next one.
      /// </summary>
      private IEnumerable<Uri> PopInjectionUris() {
        lock (m_InjectionUris) {
          var uris = m_InjectionUris.ToList();
          m_InjectionUris.Clear();
          return uris;
        }
      }

      /// <summary>
      /// Updates the latest snapshot parameters.
      /// Remembers which injection is linked to a specific request(local) injection so that when the request injection ends... 
      /// It can be processed
      /// </summary>
      /// <param name="valueRetriever">A function that returns the snapshot values.</param>
      public void UpdateValues(Func<string, string> valueRetriever) {
        // A mapping is stored only when both URLs are present and parse, their last path segments
        // match case-insensitively, and the live URL has no mapping yet, so the first mapping seen
        // wins. Parse or segment failures are swallowed so the queue start time and computer name
        // are still read.
        string requestInjectionUriStr = valueRetriever("System.Injection.URL");
        string liveInjectionUriStr = valueRetriever("System.Injection.LocalURL");

        if (!String.IsNullOrWhiteSpace(requestInjectionUriStr) && !String.IsNullOrWhiteSpace(liveInjectionUriStr))
        {
          try
          {
            var liveInjectionUri = new Uri(liveInjectionUriStr);
            var requestInjectionUri = new Uri(requestInjectionUriStr);
            lock (m_InjectionMapLock)
            {
              if (!m_InjectionMap.ContainsKey(liveInjectionUri) &&
                        string.Equals(liveInjectionUri.Segments.Last(),
                                      requestInjectionUri.Segments.Last(),
                            StringComparison.OrdinalIgnoreCase))
              {
                m_InjectionMap[liveInjectionUri] = requestInjectionUri;
              }
            }
          }
          catch (UriFormatException)
          {
          }
          catch (InvalidOperationException)
          {
          }
        }

        string startTime = valueRetriever("System.QueueStartTime");
        // Every snapshot overwrites QueueStartTime; a missing or unparsable value resets it to
        // default, which StartMonitoringInstrument treats as unknown.
        QueueStartTime = string.IsNullOrWhiteSpace(startTime) || !DateTimeOffset.TryParse(startTime, out var time)
                           ? default(DateTimeOffset)
                           : time;

        // Also overwritten on every snapshot; WaitForInitialization polls this property until it
        // is non-empty.
        ControllerName = valueRetriever("System.ComputerName");
      }

      /// <summary>
      ///   Called when an injection ended.
      /// </summary>
      /// <param name="sender">Sender of this event handler.</param>
      /// <param name="args">Event arguments.</param>
      private void OnInjectionEnded(object sender, InjectionChangedEventArgs args) {
        // A mapped live URL is translated back to its request URL and its map entry removed, so a
        // repeat event for it falls through and the raw URL is pushed instead. Pushing happens
        // while the map lock is held, so locks are taken in the order map, completed list, pending
        // list.
        if (args != null && args.InjectionUri != null) {
          s_Log.DebugFormat("OnInjectionEnded {0}", args.InjectionUri);

          lock (m_InjectionMapLock) {
            Uri originalInjectionUri;
            if (m_InjectionMap.TryGetValue(args.InjectionUri, out originalInjectionUri) &&
              originalInjectionUri != null) {
              PushInjectionUris(originalInjectionUri);
              m_InjectionMap.Remove(args.InjectionUri);
            } else {
              s_Log.WarnFormat("OnInjectionEnded: fallback - ideally should not come here");
              PushInjectionUris(args.InjectionUri);
            }
          }
        } else {
          s_Log.ErrorFormat("OnInjectionEnded: Missing Args!");
        }
      }

      /// <summary>
      ///   Called when the queue has changed.
      /// </summary>
      /// <param name="sender">Sender of this event handler.</param>
      /// <param name="args">Event arguments.</param>
      private void OnQueueChanged(object sender, ListChangedEventArgs args) {
        // Only signals; Wait reports it as QueueChanged, which the loop handles like a timeout.
        m_QueueChangeEvent.Set();
      }

      /// <summary>
      /// Each URI is handled independently: ones outside this sequence are skipped, and an
      /// exception is logged so the remaining URIs are still processed.
      /// </summary>
      internal void ProcessInjections() {
        IEnumerable<Uri> injectionUris = PopInjectionUris();
        foreach (Uri injectionUri in injectionUris) {
          try {
            s_Log.DebugFormat("ProcessInjections: {0}", injectionUri);
            if (!this.InjectionBelongsToSequence(injectionUri)) {
              // Skipping here moves on to the next popped URI of this pass.
              continue;
            }

            s_Log.DebugFormat("ProcessInjections: Injection belongs to sequence.");
            PrintExport(injectionUri);
          }
          catch (Exception exception) {
            s_Log.DebugFormat("ProcessInjections: PrintExport failed for: {0} - {1}", injectionUri, exception.Message);
          }
        }
      }

      /// <summary>
      /// Refreshes and reloads the sequence, then reports every finished injection that is not yet
      /// in the completed list, marking it first so later pushes and sweeps skip it. The
      /// completed-list lock is held across PrintExport, including its retry sleeps, so concurrent
      /// pushes block until the sweep finishes.
      /// </summary>
      internal void CheckForMissedInjections() {
        // just print/export any missed injections at the end
        s_Log.DebugFormat("CheckForMissedInjections");
        Mivotor.Chromeleon.InstrumentViews.SequenceExtensions.RefreshCache(this.SequenceUri);
        ISequence sequence;
        if (ItemCache.TryGetItem(this.SequenceUri, out sequence)) {
          sequence.Reload();
          lock (m_CompletedInjectionUris) {
            foreach (IInjection injection in sequence.Injections) {
              if (!m_CompletedInjectionUris.Contains(injection.Url) && injection.IsInjectionFinished(false)) {
                s_Log.DebugFormat("CheckForMissedInjections: Found a missed injection {0}", injection.Url);
                m_CompletedInjectionUris.Add(injection.Url);
                PrintExport(injection.Url);
              }
            }
          }
        } else {
          s_Log.ErrorFormat("CheckForMissedInjections: Failed to retrieve sequence from cache: {0}", this.SequenceUri);
        }
      }

      /// <summary>
      ///   Waits until an injection has ended, the queue has changed or the timeout has elapsed.
      /// </summary>
      /// <param name="timeout">Maximum time to wait.</param>
      /// <returns>The reason the wait ended.</returns>
      public WaitResponse Wait(TimeSpan timeout) {
        // WaitAny returns the lowest signaled index, so a pending injection end wins over a queue
        // change; the matching AutoResetEvent is reset by the wait itself, and a timeout falls to
        // the default branch.
        switch (WaitHandle.WaitAny(new WaitHandle[] {m_InjectionEndEvent, m_QueueChangeEvent}, timeout)) {
          case 0:
            return WaitResponse.InjectionEnded;
          case 1:
            return WaitResponse.QueueChanged;
          default:
            return WaitResponse.Timeout;
        }
      }

      #endregion

      #region Implementation

      /// <summary>
      /// A true result ends the loop with no sleep; a false result or an exception counts an
      /// attempt and sleeps ten seconds. After MAX_RETRIES failures the injection is dropped with
      /// only the logged errors.
      /// </summary>
      private void PrintExport(Uri injectionUri) {
        int retries = 0;
        while (retries < MAX_RETRIES) {
          try {
            if (RetryPrintExport(injectionUri)) {
              break;
            }
            retries++;
            s_Log.ErrorFormat("PrintExport - Retrying, attempt {0}", retries);
          }
          catch (Exception exception) {
            retries++;
            s_Log.ErrorFormat("PrintExport - Exception occurred - Retry {0}:\n{1}", retries, exception);
          }
          Thread.Sleep(RetryTimeoutMs);
        }
      }

      /// <summary>
      /// Returns false only when the injection and sequence cannot be gathered. When
      /// TriggerPrintExport declines, the injection still counts as done and true is returned.
      /// Print or export failures are rethrown, so PrintExport retries the whole attempt,
      /// reprinting too if only the export failed.
      /// </summary>
      private bool RetryPrintExport(Uri injectionUri) {
        InjectionEndedInfo workingItems;

        if (!this.TryGetWorkingItems(injectionUri, out workingItems)) {
          s_Log.ErrorFormat("PrintExport - WorkingItems not retrieved");
          return false;
        }

        s_Log.DebugFormat("PrintExport: Got working items");

        if (this.TriggerPrintExport(workingItems)) {
          s_Log.InfoFormat("Completed injection {0}", workingItems.Injection.Url);

          var batchReporter = new BatchReporter(Instrument);
          var isLastInjection = IsLastInjectionOfCompletedInjectionList(workingItems.Injection);
          // Starts with no flags; each enabled output, from the sequence or from instrument
          // enforcement, ORs its flag in, and a zero result skips printing.
          var PrintType = default(BatchPrintEngine.PrintOutType);

          if (workingItems.Sequence.PrintReport || this.Instrument.EnforcePrintReport) {
            PrintType |= BatchPrintEngine.PrintOutType.CreatePrintout;
            s_Log.DebugFormat("Set CreatePrintout flag");
          }

          if (workingItems.Sequence.SaveElectronicReport || this.Instrument.EnforceSaveElectronicReport) {
            PrintType |= BatchPrintEngine.PrintOutType.CreateElectronicReport;
              s_Log.DebugFormat("Set CreateElectronicReport flag");
          }

          if (PrintType != 0) {
            try {
             
              batchReporter.Print(workingItems.Injection, workingItems.Sequence, isLastInjection, PrintType);

              s_Log.Info("Printed injection " + workingItems.Injection.Url);
            }
            catch (Exception ex) {
              s_Log.Error("Failed to print after injection " + workingItems.Injection.Url, ex);
              throw;
            }
          }

          if (workingItems.Sequence.ExportReport || this.Instrument.EnforceExportReport) {
            try {
              batchReporter.Export(workingItems.Injection, workingItems.Sequence);
              s_Log.Info("Exported injection " + workingItems.Injection.Url);
            }
            catch (Exception ex) {
              s_Log.Error("Failed to export after injection " + workingItems.Injection.Url, ex);
              throw;
            }
          }
        }

        s_Log.Debug("PrintExport: Complete");

        return true;
      }

      /// <summary>
      /// If the cache cannot resolve the injection, the parent sequence is guessed from the
      /// directory part of the injection's local path, resolved against the injection URI. An
      /// unresolved parent gives false.
      /// </summary>
      private bool InjectionBelongsToSequence(Uri injectionUri) {
        ISequence parentSequence;
        IInjection injection;
        if (ItemCache.TryGetItem(injectionUri, out injection)) {
          parentSequence = injection.Sequence;
        } else {
          s_Log.DebugFormat("InjectionBelongsToSequence: Could not get injection - {0}", injectionUri);

          // the injection URI might be incorrect, check the directory name which is the sequence signature
          var sequenceUri = new Uri(injectionUri, System.IO.Path.GetDirectoryName(injectionUri.LocalPath));
          ItemCache.TryGetItem(sequenceUri, out parentSequence);
        }
        s_Log.DebugFormat("InjectionBelongsToSequence: Parent sequence = {0}", parentSequence);
        return parentSequence != null && IsSequenceMatch(this.SequenceUri, parentSequence);
      }

      /// <summary>
      /// If the sequence is still in the instrument queue, matched by download or sequence URI,
      /// replication must finish first. The sequence is then refreshed and reloaded so the
      /// injection is read from current data. Any exception, including the WaitForReplication
      /// timeout, becomes false, which PrintExport retries.
      /// </summary>
      private bool TryGetWorkingItems(Uri injectionUri, out InjectionEndedInfo workingItems) {
        workingItems = null;
        try {
          s_Log.DebugFormat("TryGetWorkingItems: Trying to get working items");

          s_Log.DebugFormat("TryGetWorkingItems: SequenceUri = {0}", SequenceUri);

          ISequenceQueueUiItem queueItem =
            this.Instrument.QueueItems.FirstOrDefault(
              item =>
              (item.DownloadUri != null && item.DownloadUri.IsUriMatch(this.SequenceUri)) ||
              (item.SequenceUri != null && item.SequenceUri.IsUriMatch(this.SequenceUri)));
          if (queueItem != null) {
            bool replicationSuccess = WaitForReplication(injectionUri);

            s_Log.DebugFormat("TryGetWorkingItems: Replication finished - result = {0}", replicationSuccess);

            if (!replicationSuccess) {
              return false;
            }
          s_Log.DebugFormat("TryGetWorkingItems: queueItem.State = {0}, seqUri = {1}", new EnumSerializationAdapter<SequenceQueueItemState>(queueItem.RunState).ValueName, this.SequenceUri);
          }

          s_Log.DebugFormat("TryGetWorkingItems: seqUri = {0}", this.SequenceUri);

          Mivotor.Chromeleon.InstrumentViews.SequenceExtensions.RefreshCache(this.SequenceUri);
          ISequence sequence;
          IInjection injection;
          if (ItemCache.TryGetItem(this.SequenceUri, out sequence)) {
            sequence.Reload();
            injection = sequence.GetInjectionFromSequence(injectionUri);
            if (injection == null) {
              s_Log.ErrorFormat("TryGetWorkingItems: Failed to retrieve injection: {0}", injectionUri);
              return false;
            }
          } else {
            s_Log.ErrorFormat("TryGetWorkingItems: Failed to retrieve sequence from cache: {0}", this.SequenceUri);
            return false;
          }

          workingItems = new InjectionEndedInfo {Injection = injection, Sequence = sequence};

          return true;
        }
        catch (Exception ex) {
          s_Log.ErrorFormat("TryGetWorkingItems: Failed: {0}", ex);
          return false;
        }
      }

      /// <summary>
      /// Polls once a second for up to ten minutes, about 600 checks, reloading the parent without
      /// its buffer between checks. Returns false at once if the cache cannot resolve the
      /// injection. Returns true once the injection reports finished, and throws when the time runs
      /// out.
      /// </summary>
      private static bool WaitForReplication(Uri injectionUri) {
        DateTime startTime = DateTime.Now;

        s_Log.DebugFormat("WaitForReplication: Waiting for replication");
        while (DateTime.Now - startTime < TimeSpan.FromMinutes(ReplicationWaitMins)) {
          IInjection injection;
          if (!ItemCache.TryGetItem(injectionUri, out injection)) {
            return false;
          }

          s_Log.DebugFormat("WaitForReplication... RedirectUrl={0}", injection.RedirectInfo.RedirectUrl);
          if (injection.IsInjectionFinished(false)) {
            s_Log.DebugFormat("WaitForReplication: Injection {0} replicated in {1} ms", injectionUri, (long)(DateTime.Now - startTime).TotalMilliseconds);
            return true;
          }

          // wait a bit, then refresh the parent from the server and try again
          Thread.Sleep(ReplicationTimeoutMs);

          ((IDataItem)injection.Parent).Reload(ItemReloadOptions.IgnoreBuffer);
        }

        throw new Exception(string.Format("Waited {0} minutes for replication. It seems stuck.", ReplicationWaitMins));
      }

      /// <summary>
      /// Matches either the sequence's own URL or, when it has redirect info, its original or
      /// redirect URL; null arguments throw.
      /// </summary>
      internal static bool IsSequenceMatch(Uri sequenceUri, ISequence sequence) {
        if (sequenceUri == null) {
          throw new ArgumentNullException("sequenceUri");
        }
        if (sequence == null) {
          throw new ArgumentNullException("sequence");
        }

        IRedirectInfo redirectInfo;
        return sequenceUri.IsUriMatch(sequence.Url) ||
               (sequence.TryGetRedirectInfo(out redirectInfo) &&
                redirectInfo != null && (sequenceUri.IsUriMatch(redirectInfo.OriginalUrl) || sequenceUri.IsUriMatch(redirectInfo.RedirectUrl)));
      }

      /// <summary>
      /// After reloading, the injection may belong to a different sequence instance, so it is
      /// swapped for the reloaded sibling with the same CopiedId when one exists. The last
      /// completed injection always triggers reporting. Otherwise reporting happens only when the
      /// effective option is EndOfInjection, where the instrument's enforced option overrides the
      /// sequence's.
      /// </summary>
      private bool TriggerPrintExport(InjectionEndedInfo info) {
        s_Log.DebugFormat("Entered TriggerPrintExport");

        info.Sequence.Reload();
        if (info.Sequence != null && info.Sequence != info.Injection.Sequence) {
          // reloading changes the copied ID (all instances that shared the ID get the new ID)
          // to ensure the correct injection instance, we search by copied ID, which at this point
          // is the new copied ID alerted by reloading the sequence
          // the copied ID to search by is no longer the local/request injection but the snapshot
          var sameInjection =
            info.Sequence.Injections.OfType<IInjection>().FirstOrDefault(item => item.CopiedId == info.Injection.CopiedId);
          if (sameInjection != null) {
            info.Injection = sameInjection;
          }
        }

        if (IsLastInjectionOfCompletedInjectionList(info.Injection)) {
          s_Log.DebugFormat("IsLastInjectionOfCompletedInjectionList = true");

          return true;
        }

        return ((this.Instrument.EnforceReportingOption
                   ? this.Instrument.EnforcedReportingOption
                   : info.Sequence.ReportingOption) == ReportingOption.EndOfInjection);
      }

      /// <summary>
      /// True only if the injection is finished and every injection in its sequence has an inject
      /// time, with each other one finished and injected strictly earlier. Example: finished
      /// injections at 10:00, 10:10 and 10:20 make only the 10:20 one last; if another at 10:30 is
      /// still running, none of them is last.
      /// </summary>
      private static bool IsLastInjectionOfCompletedInjectionList(IInjection injection) {
        if (injection == null) {
          throw new ArgumentNullException("injection");
        }

        if (injection.IsInjectionFinished()) {
          IEnumerable<IInjection> injections = injection.Sequence.Injections.OfType<IInjection>();

          // Check to see if any of the other injections are completed and have an inject time
          // that is greater than the current injection. If so, then this injection is not the
          // last in the completed list
          bool isLast = injections.All(
            item => {
              if (item.InjectTime.Value.HasValue && injection.InjectTime.Value.HasValue) {
                if (item != injection) {
                  if (item.IsInjectionFinished()) {
                    return injection.InjectTime.Value.Value > item.InjectTime.Value.Value;
                  }
                  return false;
                }
                return true;
              }
              return false;
            });

          s_Log.DebugFormat("IsLastInjection: {0}", isLast);

          return isLast;
        }

        s_Log.DebugFormat("IsLastInjection: Injection not finished {0}", injection.Url);
        return false;
      }

      #endregion

      #region Nested type: WaitResponse

      /// <summary>
      /// Values 0 and 1 line up with the handle order passed to WaitAny.
      /// </summary>
      internal enum WaitResponse {
        InjectionEnded = 0,
        QueueChanged = 1,
        Timeout = 2
      }
      #endregion

      #region Properties

      private IInstrument Instrument {
        get { return m_Instrument; }
        // Assigning the same value is a no-op; otherwise the old instrument drops this watcher and
        // the new one registers it, and null only unregisters.
        set {
          if (Equals(value, m_Instrument)) return;
          if (m_Instrument != null) {
            m_Instrument.SymbolValueWatchers.Remove(this);
          }
          m_Instrument = value;
          if (m_Instrument != null) {
            m_Instrument.SymbolValueWatchers.Add(this);
          }
        }
      }

      private Uri SequenceUri {
        get;
        set;
      }

      private string ControllerName {
        get;
        set;
      }

      /// <summary>
      /// Default means no parsable queue start time has been received.
      /// </summary>
      internal DateTimeOffset QueueStartTime {
        get;
        private set;
      }

      #endregion

      #region Fields

      /// <summary>
      /// URIs already reported or deliberately skipped; the missed-injection sweep consults it.
      /// </summary>
      private readonly List<Uri> m_CompletedInjectionUris = new List<Uri>();
      /// <summary>
      /// URIs waiting for the next ProcessInjections pass.
      /// </summary>
      private readonly List<Uri> m_InjectionUris = new List<Uri>();
      private readonly AutoResetEvent m_QueueChangeEvent = new AutoResetEvent(false);
      private readonly AutoResetEvent m_InjectionEndEvent = new AutoResetEvent(false);
      /// <summary>
      /// Maps a live injection URL from snapshots to the request injection URL that reports should
      /// use.
      /// </summary>
      private readonly Dictionary<Uri, Uri> m_InjectionMap = new Dictionary<Uri, Uri>();
      private readonly object m_InjectionMapLock = new object();
      private IInstrument m_Instrument;
      private bool m_Disposed;
      #endregion

      /// <summary>
      /// Polls every 100 ms until a snapshot has set ControllerName.
      /// </summary>
      internal void WaitForInitialization() {
        while (string.IsNullOrEmpty(this.ControllerName)) {
          Thread.Sleep(InitTimeoutMs);
        }
      }

      #region IDisposable Members

      [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
        Justification = "Cant compile if fxCop satisfied")]
      public void Dispose() {
        // The lock and flag make the cleanup run once even if Dispose is called again or from
        // several threads.
        lock (this) {
          if (!m_Disposed) {
            Dispose(true);

            m_Disposed = true;
            GC.SuppressFinalize(this);
          }
        }
      }

      /// <summary>
      /// Events are unhooked through Instrument before it is cleared, since clearing it is what
      /// removes the watcher registration; the wait handles are closed last, after the handlers
      /// that set them are detached.
      /// </summary>
      private void Dispose(bool disposing) {
        if (disposing) {
          // unhook any events
          this.Instrument.QueueControl.QueueItems.ListChanged -= OnQueueChanged;
          this.Instrument.InjectionEnded -= OnInjectionEnded;
          // release the instrument
          this.Instrument = null;
          // dispose of handles that can be handled by the gc when there are no more references
          m_InjectionEndEvent.Close();
          m_QueueChangeEvent.Close();
        }
      }
      #endregion

      #region Destructor

      /// <summary>
      /// Calls Dispose(false), which does no work, so the finalizer releases nothing.
      /// </summary>
      ~InjectionWatcher() {
        Dispose(false);
      }
      #endregion
    }

    /// <summary>
    /// Always requests Monitoring demands; PropertyChanged is never raised by this class.
    /// </summary>
    private class ConnectionDemandsProvider: IConnectionDemandsProvider {
      public ConnectionDemands ConnectionDemands {
        get { return ConnectionDemands.Monitoring; }
      }

      public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Pairs the injection to report with the reloaded sequence; TriggerPrintExport may replace
    /// Injection with the matching sibling from that sequence.
    /// </summary>
    private class InjectionEndedInfo {
      #region Public Methods

      public IInjection Injection {
        get;
        set;
      }
      public ISequence Sequence {
        get;
        set;
      }
      #endregion
    }
    #endregion
  }
}
