// Stands in for an instrument of an instrument server (the client's connection to it): no instrument server runs
// with this build, so the instrument access (InstrumentAccess) gives, for each instrument published in discovery,
// this stand-in. It keeps what the client hands it: its queue holds the sequences submitted to it, in order, with
// their settings; control, the completion operation and the emergency method are kept as set; what it does is
// written to its audit trail (EventLog). It runs nothing: starting the queue, commands and smart startup are
// refused with a ready check error (there is no instrument server), and no driver answers a request.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public class InstrumentStandIn : IInstrument, IQueueControl
    {
        // One stand-in an instrument, as one instrument server keeps one queue an instrument for all its clients:
        // every instrument access of the process reaches the same stand-in.
        private static readonly Dictionary<string, InstrumentStandIn> s_Instruments = new Dictionary<string, InstrumentStandIn>(StringComparer.OrdinalIgnoreCase);

        private readonly SafeBindingList<ISequenceQueueUiItem> m_QueueItems = new SafeBindingList<ISequenceQueueUiItem>();
        private readonly SafeBindingList<IInstrumentLogItem> m_EventLog = new SafeBindingList<IInstrumentLogItem>();
        private readonly Dictionary<IList<IInstrumentLogItem>, EventLogFilter> m_EventLists = new Dictionary<IList<IInstrumentLogItem>, EventLogFilter>();
        private readonly HashSet<object> m_ConnectionOwners = new HashSet<object>();
        private readonly List<Tuple<string, string, EventHandler<DataEventArgs<string>>>> m_DriverDataSubscriptions = new List<Tuple<string, string, EventHandler<DataEventArgs<string>>>>();
        private readonly Dictionary<string, DeviceConsumablesInfo> m_DeviceConsumables = new Dictionary<string, DeviceConsumablesInfo>();
        private readonly List<ISymbolValueWatcher> m_SymbolValueWatchers = new List<ISymbolValueWatcher>();
        private readonly List<ISignal> m_Signals = new List<ISignal>();
        private readonly SafeBindingList<SingleOnlineExtractRequest> m_OnlineExtracts = new SafeBindingList<SingleOnlineExtractRequest>();
        private readonly SafeBindingList<SingleSpectrumData> m_Spectra = new SafeBindingList<SingleSpectrumData>();
        private Progress m_Connection = Progress.None;
        private string m_UserWithControl = string.Empty;
        private QueueState m_QueueState = QueueState.Inactive;
        private QueueCompletionOperation m_CompletionOperation = QueueCompletionOperation.None;
        private EmergencyMethod m_EmergencyMethod;
        private ReadyCheckResults m_ReadyCheckResults;
        private PrintingOwner m_PrintingOwner = PrintingOwner.Unclaimed;

        /// <summary>The instrument of the server (the host of its published address) and the name given.</summary>
        public InstrumentStandIn(string serverName, string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            ServerName = serverName ?? string.Empty;
            Name = name;
            ApplicationUri = string.IsNullOrEmpty(serverName) ? null : InstrumentUri.ApplicationUriFromNames(serverName, name);
            UserCanTakeControl = true;
        }

        /// <summary>The stand-in of the instrument of the server (made on first use).</summary>
        public static InstrumentStandIn Of(string serverName, string name)
        {
            lock (s_Instruments)
            {
                string key = InstrumentUri.ApplicationUriFromNames(serverName, name).ToString();
                InstrumentStandIn instrument;
                if (!s_Instruments.TryGetValue(key, out instrument))
                {
                    instrument = new InstrumentStandIn(serverName, name);
                    s_Instruments.Add(key, instrument);
                }
                return instrument;
            }
        }

        /// <summary>The stand-ins made so far by <see cref="Of"/>.</summary>
        public static IList<InstrumentStandIn> All
        {
            get
            {
                lock (s_Instruments)
                {
                    return s_Instruments.Values.ToList();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<SequenceTransitEventArgs> SequenceTransitStateChanged;

        public event EventHandler<InjectionsChangedEventArgs> PreparingInjectionsChanged;

        public event EventHandler<InjectionChangedEventArgs> InjectionStarted;

        public event EventHandler<InjectionChangedEventArgs> InjectionEnded;

        public virtual string Name { get; private set; }

        public string UniqueName
        {
            get { return string.IsNullOrEmpty(ServerName) ? Name : ServerName + "/" + Name; }
        }

        public string ServerName { get; private set; }

        public Uri ApplicationUri { get; private set; }

        public Progress Connection
        {
            get { return m_Connection; }
        }

        private ISymbolTable m_SymbolTable;

        /// <summary>The instrument's symbols (those of its configuration); none (null) until they are given.</summary>
        public virtual ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
            set
            {
                m_SymbolTable = value;
                OnPropertyChanged(nameof(SymbolTable));
            }
        }

        public IEnumerable<IDevice> Devices
        {
            get { return SymbolTable == null ? Enumerable.Empty<IDevice>() : SymbolTable.Devices.OfType<IDevice>(); }
        }

        public bool Controlled
        {
            get { return !string.IsNullOrEmpty(m_UserWithControl) && m_UserWithControl == Environment.UserName; }
        }

        public string UserWithControl
        {
            get { return m_UserWithControl; }
        }

        /// <summary>Whether the user may take control (no instrument server checks privileges here: as set, true at first).</summary>
        public bool UserCanTakeControl { get; set; }

        public bool Registered
        {
            get { return ApplicationUri != null; }
        }

        /// <summary>Why the instrument cannot be reached: it has no server name.</summary>
        public string Error
        {
            get { return Registered ? string.Empty : "The instrument " + Name + " has no instrument server."; }
        }

        public InstrumentRunState RunState
        {
            get { return m_QueueState == QueueState.Running ? InstrumentRunState.SequenceRun : InstrumentRunState.Idle; }
        }

        public ConnectionDemands DemandsFulfilled
        {
            get { return m_Connection == Progress.Ready ? ConnectionDemands.Profile | ConnectionDemands.Monitoring : ConnectionDemands.None; }
        }

        public void CheckControl()
        {
            if (!UserCanTakeControl)
                throw new InstrumentException("The user may not control the instrument " + Name + ".");
        }

        public void TakeControl()
        {
            CheckControl();
            m_UserWithControl = Environment.UserName;
            Log("Control taken by " + m_UserWithControl + ".", AuditLevel.Information);
            OnPropertyChanged(InstrumentPropertyNames.Controlled);
            OnPropertyChanged(InstrumentPropertyNames.UserWithControl);
        }

        public void ReleaseControl()
        {
            if (string.IsNullOrEmpty(m_UserWithControl))
                return;
            Log("Control released by " + m_UserWithControl + ".", AuditLevel.Information);
            m_UserWithControl = string.Empty;
            OnPropertyChanged(InstrumentPropertyNames.Controlled);
            OnPropertyChanged(InstrumentPropertyNames.UserWithControl);
        }

        /// <summary>The connection is made at once: the instrument is held by this client.</summary>
        public void ConnectAsync(object owner)
        {
            m_ConnectionOwners.Add(owner);
            SetConnection(Progress.Ready);
        }

        /// <summary>The connection ends with its last owner.</summary>
        public void DisconnectAsync(object owner)
        {
            m_ConnectionOwners.Remove(owner);
            if (m_ConnectionOwners.Count == 0)
                SetConnection(Progress.None);
        }

        private void SetConnection(Progress connection)
        {
            if (m_Connection == connection)
                return;
            m_Connection = connection;
            OnPropertyChanged(InstrumentPropertyNames.Connection);
            OnPropertyChanged(ConnectionDemandsFulfillerPropertyNames.DemandsFulfilled);
        }

        /// <summary>No driver answers: the instrument has no instrument server.</summary>
        public virtual string RequestExternalDriverData(string deviceName, string request)
        {
            throw new EmptyResponseException();
        }

        public virtual string ExecuteExternalDriverCommand(string deviceName, string command)
        {
            throw new EmptyResponseException();
        }

        /// <summary>Keeps the handler; no driver sends updates to it.</summary>
        public virtual void SubscribeToExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler)
        {
            m_DriverDataSubscriptions.Add(Tuple.Create(deviceName, request, handler));
        }

        public virtual void UnsubscribeFromExternalDriverDataUpdates(string deviceName, string request, EventHandler<DataEventArgs<string>> handler)
        {
            m_DriverDataSubscriptions.RemoveAll(entry => entry.Item1 == deviceName && entry.Item2 == request && entry.Item3 == handler);
        }

        #region Queue

        public bool Running
        {
            get { return m_QueueState == QueueState.Running; }
        }

        /// <summary>The injection of the running sequence (none while nothing runs).</summary>
        public Uri CurrentInjectionUri
        {
            get { return m_QueueItems.OfType<QueueItem>().Where(item => item.IsRunningOrPaused).Select(item => item.CurrentInjectionUri).FirstOrDefault(); }
        }

        public IQueueControl QueueControl
        {
            get { return this; }
        }

        /// <summary>The queue is held here, so it is always read.</summary>
        public bool QueueItemsReady
        {
            get { return true; }
        }

        public SafeBindingList<ISequenceQueueUiItem> QueueItems
        {
            get { return m_QueueItems; }
        }

        public QueueState QueueState
        {
            get { return m_QueueState; }
        }

        public ReadyCheckResults ReadyCheckResults
        {
            get { return m_ReadyCheckResults; }
        }

        public PrintingOwner PrintingOwner
        {
            get { return m_PrintingOwner; }
        }

        public void SetPrintingOwner(PrintingOwner printingOwner)
        {
            m_PrintingOwner = printingOwner;
        }

        /// <summary>The features given to the stand-in (none at first).</summary>
        public ICollection<InstrumentFeature> Features { get; } = new HashSet<InstrumentFeature>();

        public bool SupportsFeature(InstrumentFeature feature)
        {
            return Features.Contains(feature);
        }

        /// <summary>Nothing is acquired, so there is no raw data to write: the request is only logged.</summary>
        public void FlushRawData()
        {
            Log("Raw data flush requested; no acquisition runs.", AuditLevel.Information);
        }

        /// <summary>The description the instrument's configuration gives it (kept as set; empty: none).</summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>The injections the queue prepares next: none is told (the stand-in runs nothing).</summary>
        public IEnumerable<Uri> PreparingInjectionUris { get; private set; }

        /// <summary>The status of the running sequence's injections: none runs here.</summary>
        public IReadOnlyDictionary<int, int> CurrentInjectionListStatus { get; private set; }

        /// <summary>What the queue holds of the sequence (no injection of it has run here); null when it is not in the queue.</summary>
        public QueueSequenceData GetSequenceData(Uri sequenceUri)
        {
            return m_QueueItems.Any(item => item.SequenceUri == sequenceUri)
                ? new QueueSequenceData(sequenceUri, new Dictionary<int, int>())
                : null;
        }

        public void AddQueueItem(Uri sequenceUri)
        {
            if (sequenceUri == null)
                throw new ArgumentNullException(nameof(sequenceUri));
            m_QueueItems.Add(new QueueItem(sequenceUri));
            Log("Sequence " + sequenceUri + " added to the queue.", AuditLevel.Information);
        }

        public void RemoveQueueItem(int index)
        {
            Uri sequenceUri = m_QueueItems[index].SequenceUri;
            m_QueueItems.RemoveAt(index);
            Log("Sequence " + sequenceUri + " removed from the queue.", AuditLevel.Information);
        }

        /// <summary>Removes the sequence; it was never downloaded, so no data go to the destination.</summary>
        public void RemoveQueueItem(int index, Uri destination)
        {
            RemoveQueueItem(index);
        }

        public void RemoveQueueItems(Func<ISequenceQueueUiItem, bool> match)
        {
            for (int index = m_QueueItems.Count - 1; index >= 0; index--)
            {
                if (match(m_QueueItems[index]))
                    RemoveQueueItem(index);
            }
        }

        public void MoveQueueItem(int index, int newIndex)
        {
            ISequenceQueueUiItem item = m_QueueItems[index];
            m_QueueItems.RemoveAt(index);
            m_QueueItems.Insert(newIndex, item);
        }

        public void UpdateQueueItem(int index, ISequenceQueueUiItem item)
        {
            var queued = (QueueItem)m_QueueItems[index];
            queued.StartTime = item.StartTime;
            queued.Equilibrate = item.Equilibrate;
        }

        public void ResetQueueItemState(Uri sequenceUri)
        {
            foreach (QueueItem item in m_QueueItems.OfType<QueueItem>().Where(item => SameUri(item.SequenceUri, sequenceUri)))
                item.UpdateRunState(SequenceQueueItemState.Ready);
        }

        /// <summary>Ends the transfer of the sequence's results (the stand-in transfers none, so none is left).</summary>
        public void CancelQueueItemUpload(int index)
        {
            ((QueueItem)m_QueueItems[index]).SynchronizationStatus = null;
        }

        public void ForceSequenceQueueStart(Uri sequenceUri)
        {
            SetReadyCheckResults(RefuseRun());
        }

        public void StartSequenceQueue()
        {
            SetReadyCheckResults(RefuseRun());
        }

        public void ReadyCheck()
        {
            SetReadyCheckResults(RefuseRun());
        }

        private void SetReadyCheckResults(ReadyCheckResults results)
        {
            m_ReadyCheckResults = results;
            OnPropertyChanged(QueueControlPropertyNames.ReadyCheckResults);
        }

        /// <summary>The queue, a command or smart startup cannot run: no instrument server runs the instrument.</summary>
        private ReadyCheckResults RefuseRun()
        {
            string message = "No instrument server runs the instrument " + Name + ".";
            Log(message, AuditLevel.Error);
            return new ReadyCheckResults(new[] { new ReadyCheckResultItem(message, AuditLevel.Error, ApplicationUri, Name) });
        }

        public QueueCompletionOperation CompletionOperation
        {
            get { return m_CompletionOperation; }
        }

        public void SetCompletionOperation(QueueCompletionOperation completionOperation)
        {
            m_CompletionOperation = completionOperation;
            OnPropertyChanged(QueueControlPropertyNames.CompletionOperation);
        }

        public EmergencyMethod EmergencyMethod
        {
            get { return m_EmergencyMethod; }
        }

        public ReadyCheckResults SetEmergencyMethod(EmergencyMethod emergencyMethod)
        {
            m_EmergencyMethod = emergencyMethod;
            OnPropertyChanged(QueueControlPropertyNames.EmergencyMethod);
            return new ReadyCheckResults();
        }

        /// <summary>The queue stops: its running sequence is stopped (none runs in the stand-in).</summary>
        public void Stop(StopOption option)
        {
            StopQueue(option);
        }

        public void StopQueue(StopOption option)
        {
            foreach (QueueItem item in m_QueueItems.OfType<QueueItem>().Where(item => item.IsRunningOrPaused))
                item.UpdateRunState(option == StopOption.PauseQueue ? SequenceQueueItemState.Paused : SequenceQueueItemState.Stopped);
            m_QueueState = QueueState.Inactive;
            OnPropertyChanged(QueueControlPropertyNames.QueueState);
        }

        /// <summary>Paused sequences are ready to run again.</summary>
        public void ResumeSequenceQueue()
        {
            foreach (QueueItem item in m_QueueItems.OfType<QueueItem>().Where(item => item.RunState == SequenceQueueItemState.Paused))
                item.UpdateRunState(SequenceQueueItemState.Ready);
        }

        private static bool SameUri(Uri left, Uri right)
        {
            return left != null && right != null && Uri.Compare(left, right, UriComponents.AbsoluteUri, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        #region Commands, signals and audit trail

        public ReadyCheckResults ExecuteCommand(string command, IDictionary<string, string> parameters, bool ignoreReadyCheck)
        {
            return RefuseRun();
        }

        public ReadyCheckResults ExecuteSmartStartup(StartSmartXParameters parameters, bool ignoreReadyCheck)
        {
            return RefuseRun();
        }

        public ReadyCheckResults MonitorBaseline(IEnumerable<string> signals, bool resetRetentionTime, bool ignoreReadyCheck)
        {
            return RefuseRun();
        }

        /// <summary>The signals the instrument records (none: the stand-in has no detector).</summary>
        public IEnumerable<ISignal> Signals
        {
            get { return m_Signals; }
        }

        public IDictionary<string, DeviceConsumablesInfo> DeviceConsumables
        {
            get { return m_DeviceConsumables; }
        }

        public ICollection<ISymbolValueWatcher> SymbolValueWatchers
        {
            get { return m_SymbolValueWatchers; }
        }

        public SafeBindingList<SingleOnlineExtractRequest> OnlineExtracts
        {
            get { return m_OnlineExtracts; }
        }

        public SafeBindingList<SingleSpectrumData> Spectra
        {
            get { return m_Spectra; }
        }

        public SafeBindingList<IInstrumentLogItem> EventLog
        {
            get { return m_EventLog; }
        }

        /// <summary>Fills the list with the audit trail messages the filter matches, and with those that follow while it is attached.</summary>
        public void AttachEventList(IList<IInstrumentLogItem> list, EventLogFilter filter, Action<EventLogProgress> progressCallback)
        {
            filter = filter ?? new EventLogFilter();
            m_EventLists[list] = filter;
            int found = 0;
            foreach (IInstrumentLogItem item in m_EventLog.ToArray().Where(filter.IsMatch))
            {
                list.Add(item);
                found++;
            }
            if (progressCallback != null)
            {
                var today = new EventLogSearchInfo(DateTime.Today) { Checked = true, IsMatch = found > 0 };
                progressCallback(new EventLogProgress(Progress.Ready, found, new List<EventLogSearchInfo> { today }));
            }
        }

        public void DetachEventList(IList<IInstrumentLogItem> list)
        {
            m_EventLists.Remove(list);
        }

        /// <summary>Writes the message to the audit trail and to the lists attached whose filter matches it.</summary>
        protected void Log(string message, AuditLevel level)
        {
            var item = new LogItem(DateTimeOffset.Now, message, level);
            m_EventLog.Add(item);
            foreach (KeyValuePair<IList<IInstrumentLogItem>, EventLogFilter> entry in m_EventLists.ToList())
            {
                if (entry.Value.IsMatch(item))
                    entry.Key.Add(item);
            }
        }

        #endregion

        #region Reporting

        /// <summary>The instrument's reporting settings, as set (none enforced at first).</summary>
        public bool EnforceReportingOption { get; set; }

        public ReportingOption EnforcedReportingOption { get; set; }

        public bool EnforcePrintReport { get; set; }

        public bool EnforceSaveElectronicReport { get; set; }

        public bool EnforceExportReport { get; set; }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return UniqueName;
        }

        /// <summary>A message of the audit trail.</summary>
        private class LogItem : IInstrumentLogItem
        {
            public LogItem(DateTimeOffset time, string message, AuditLevel level)
            {
                Time = time;
                Message = message;
                Level = level;
            }

            public DateTimeOffset Time { get; private set; }

            public string Message { get; private set; }

            public AuditLevel Level { get; private set; }
        }

        /// <summary>A sequence submitted to the queue, with the settings it is queued with.</summary>
        private class QueueItem : ISequenceQueueUiItem
        {
            private SequenceQueueItemState m_RunState = SequenceQueueItemState.Ready;
            private DateTimeOffset? m_StartTime;
            private bool m_Equilibrate;
            private TaskStatus m_SynchronizationStatus;
            private int m_ServerUpdatesSuspended;
            private SequenceQueueItemState? m_PendingRunState;

            public QueueItem(Uri sequenceUri)
            {
                SequenceUri = sequenceUri;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public Uri SequenceUri { get; private set; }

            /// <summary>Never downloaded: the stand-in has no instrument to copy it to.</summary>
            public Uri DownloadUri
            {
                get { return null; }
            }

            /// <summary>The injection that runs (none runs in the stand-in).</summary>
            public Uri CurrentInjectionUri { get; set; }

            public SequenceQueueItemState RunState
            {
                get { return m_RunState; }
            }

            /// <summary>The instrument's change of the state; held back while the user edits the item.</summary>
            public void UpdateRunState(SequenceQueueItemState runState)
            {
                if (m_ServerUpdatesSuspended > 0)
                    m_PendingRunState = runState;
                else
                    Set(ref m_RunState, runState, SequenceQueueUiItemPropertyNames.RunState);
            }

            public DateTimeOffset? StartTime
            {
                get { return m_StartTime; }
                set { Set(ref m_StartTime, value, SequenceQueueUiItemPropertyNames.StartTime); }
            }

            public bool Equilibrate
            {
                get { return m_Equilibrate; }
                set { Set(ref m_Equilibrate, value, SequenceQueueUiItemPropertyNames.Equilibrate); }
            }

            public bool IsRunningOrPaused
            {
                get { return m_RunState == SequenceQueueItemState.Running || m_RunState == SequenceQueueItemState.Paused; }
            }

            /// <summary>Whether the sequence runs now (not paused).</summary>
            public bool IsRunning
            {
                get { return m_RunState == SequenceQueueItemState.Running; }
            }

            public bool SequenceVisited { get; set; }

            /// <summary>No scheduler processes the results here.</summary>
            public TaskStatus SchedulerTaskStatus
            {
                get { return null; }
            }

            public TaskStatus SynchronizationStatus
            {
                get { return m_SynchronizationStatus; }
                set { Set(ref m_SynchronizationStatus, value, SequenceQueueUiItemPropertyNames.SynchronizationStatus); }
            }

            public ISequenceQueueUiItem Synthesize(DateTimeOffset? startTime)
            {
                return new QueueItem(SequenceUri) { m_RunState = m_RunState, m_StartTime = startTime, m_Equilibrate = m_Equilibrate };
            }

            public ISequenceQueueUiItem Synthesize(bool equilibrate)
            {
                return new QueueItem(SequenceUri) { m_RunState = m_RunState, m_StartTime = m_StartTime, m_Equilibrate = equilibrate };
            }

            /// <summary>While suspended, the instrument's changes of the state wait; the last is taken on resuming.</summary>
            public void SuspendServerUpdates()
            {
                m_ServerUpdatesSuspended++;
            }

            public void ResumeServerUpdates()
            {
                if (m_ServerUpdatesSuspended > 0)
                    m_ServerUpdatesSuspended--;
                if (m_ServerUpdatesSuspended == 0 && m_PendingRunState.HasValue)
                {
                    SequenceQueueItemState runState = m_PendingRunState.Value;
                    m_PendingRunState = null;
                    UpdateRunState(runState);
                }
            }

            private void Set<T>(ref T field, T value, string propertyName)
            {
                if (EqualityComparer<T>.Default.Equals(field, value))
                    return;
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
