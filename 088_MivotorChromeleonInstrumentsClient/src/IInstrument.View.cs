// Namespace Mivotor.Chromeleon.Instruments.Client: what the instrument views (044) and the report manager (063)
// read of an instrument beyond the basics: its run state, its server, its audit trail and the operations on its
// queue. Written from the callers in 044.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Client
{
    public partial interface IInstrument
    {
        /// <summary>The name of the instrument server the instrument runs on.</summary>
        string ServerName { get; }

        /// <summary>The description the instrument's configuration gives it; empty when it has none.</summary>
        string Description { get; }

        /// <summary>What the instrument does now.</summary>
        InstrumentRunState RunState { get; }

        /// <summary>The injections the queue prepares next (null before the instrument told them).</summary>
        IEnumerable<Uri> PreparingInjectionUris { get; }

        /// <summary>Whether the instrument's queue runs.</summary>
        QueueState QueueState { get; }

        /// <summary>Whether the instrument is registered on its server (an unregistered one cannot be connected).</summary>
        bool Registered { get; }

        /// <summary>Why the instrument cannot be reached; empty when it can.</summary>
        string Error { get; }

        /// <summary>Whether the user has the privilege to take control of the instrument.</summary>
        bool UserCanTakeControl { get; }

        /// <summary>What the connection to the instrument has provided so far.</summary>
        ConnectionDemands DemandsFulfilled { get; }

        /// <summary>What the instrument does once its queue is done.</summary>
        QueueCompletionOperation CompletionOperation { get; }

        void SetCompletionOperation(QueueCompletionOperation completionOperation);

        /// <summary>The instrument's audit trail messages of today, as they come.</summary>
        SafeBindingList<IInstrumentLogItem> EventLog { get; }

        /// <summary>Fills the list with the messages of the instrument's audit trail the filter matches; the callback reports the search.</summary>
        void AttachEventList(IList<IInstrumentLogItem> list, EventLogFilter filter, Action<EventLogProgress> progressCallback);

        /// <summary>Stops filling the list.</summary>
        void DetachEventList(IList<IInstrumentLogItem> list);

        /// <summary>Appends the sequence to the queue.</summary>
        void AddQueueItem(Uri sequenceUri);

        void RemoveQueueItem(int index);

        /// <summary>Removes the sequence from the queue; its data go to the destination.</summary>
        void RemoveQueueItem(int index, Uri destination);

        void RemoveQueueItems(Func<ISequenceQueueUiItem, bool> match);

        void MoveQueueItem(int index, int newIndex);

        /// <summary>Replaces the settings of the queued sequence (start time, smart startup) with those of the item given.</summary>
        void UpdateQueueItem(int index, ISequenceQueueUiItem item);

        /// <summary>Makes the sequence ready to run again.</summary>
        void ResetQueueItemState(Uri sequenceUri);

        void CancelQueueItemUpload(int index);

        /// <summary>Per device name, the consumables the device reports.</summary>
        IDictionary<string, DeviceConsumablesInfo> DeviceConsumables { get; }

        /// <summary>The screens that read the instrument's symbol values as they change.</summary>
        ICollection<ISymbolValueWatcher> SymbolValueWatchers { get; }

        /// <summary>The method the instrument runs when its queue meets an error; null when none is set.</summary>
        EmergencyMethod EmergencyMethod { get; }

        ReadyCheckResults SetEmergencyMethod(EmergencyMethod emergencyMethod);

        /// <summary>Runs the command of the instrument (its symbol path) with the parameters; ignoreReadyCheck runs it despite its ready check.</summary>
        ReadyCheckResults ExecuteCommand(string command, IDictionary<string, string> parameters, bool ignoreReadyCheck);

        /// <summary>Runs smart startup, shutdown or standby.</summary>
        ReadyCheckResults ExecuteSmartStartup(StartSmartXParameters parameters, bool ignoreReadyCheck);

        /// <summary>The signals (channels) the instrument records.</summary>
        IEnumerable<ISignal> Signals { get; }

        /// <summary>Records the signals' baseline (an acquisition outside a sequence).</summary>
        ReadyCheckResults MonitorBaseline(IEnumerable<string> signals, bool resetRetentionTime, bool ignoreReadyCheck);

        void Stop(StopOption option);

        void StopQueue(StopOption option);

        void ResumeSequenceQueue();

        /// <summary>Gives up this client's control of the instrument.</summary>
        void ReleaseControl();

        /// <summary>The extracts (channels computed from the mass spectra as they come) started on the instrument.</summary>
        SafeBindingList<SingleOnlineExtractRequest> OnlineExtracts { get; }

        /// <summary>The spectra the instrument has delivered of the injection that runs.</summary>
        SafeBindingList<SingleSpectrumData> Spectra { get; }
    }

    public partial interface ISequenceQueueUiItem : INotifyPropertyChanged
    {
        /// <summary>When the sequence is to start; null for as soon as it can.</summary>
        DateTimeOffset? StartTime { get; }

        /// <summary>Whether the instrument equilibrates (smart startup) before the sequence.</summary>
        bool Equilibrate { get; }

        bool IsRunningOrPaused { get; }

        /// <summary>Whether the sequence runs (acquires) now.</summary>
        bool IsRunning { get; }

        /// <summary>Whether the user has looked at the sequence since it ended.</summary>
        bool SequenceVisited { get; set; }

        /// <summary>The processing the scheduler does after the run, null when none.</summary>
        TaskStatus SchedulerTaskStatus { get; }

        /// <summary>The transfer of the results to their vault, null when none.</summary>
        TaskStatus SynchronizationStatus { get; }

        /// <summary>A copy of the item that starts at the time given.</summary>
        ISequenceQueueUiItem Synthesize(DateTimeOffset? startTime);

        /// <summary>A copy of the item with smart startup on or off.</summary>
        ISequenceQueueUiItem Synthesize(bool equilibrate);

        /// <summary>Keeps the item's values while the user edits them.</summary>
        void SuspendServerUpdates();

        void ResumeServerUpdates();
    }

    /// <summary>Names of the ISequenceQueueUiItem properties in PropertyChanged.</summary>
    public static class SequenceQueueUiItemPropertyNames
    {
        public const string RunState = "RunState";
        public const string StartTime = "StartTime";
        public const string Equilibrate = "Equilibrate";
        public const string SchedulerTaskStatus = "SchedulerTaskStatus";
        public const string SynchronizationStatus = "SynchronizationStatus";
    }

    /// <summary>How far a task on a queued sequence has come.</summary>
    public class TaskStatus
    {
        public TaskStatus(int itemCount, int completedItems, bool terminated, bool succeeded, string error)
        {
            ItemCount = itemCount;
            CompletedItems = completedItems;
            Terminated = terminated;
            Succeeded = succeeded;
            Error = error;
        }

        public int ItemCount { get; private set; }

        public int CompletedItems { get; private set; }

        public bool Terminated { get; private set; }

        public bool Succeeded { get; private set; }

        public string Error { get; private set; }
    }

    /// <summary>What an instrument does.</summary>
    public enum InstrumentRunState
    {
        Idle,
        Initializing,
        Starting,
        Running,
        SequenceRun,
        NonSequenceRun,
        PreparingForRun,
        PreparingForWarmupConditioningRun,
        WarmupConditioningRun,
        SmartStartupRun,
        SmartShutdownRun,
        MonitorBaseline,
        Standby,
        ShuttingDown,
        Shutdown,
        Stop,
        /// <summary>Waits for a condition before the run goes on.</summary>
        Waiting,
        // The names the sequence control bar (038) gives: an idle instrument is ready to start; warming up is the warm-up run.
        ReadyToStart = Idle,
        Warmup = WarmupConditioningRun,
    }

    /// <summary>A signal (channel) an instrument records.</summary>
    public interface ISignal
    {
        /// <summary>The signal's name in the instrument's symbol table.</summary>
        string Name { get; }

        /// <summary>How the signal is audited; NoAuditForceSuggested signals are offered only in service mode.</summary>
        Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel AuditLevel { get; }
    }

    /// <summary>A message of an instrument's audit trail.</summary>
    public interface IInstrumentLogItem
    {
        DateTimeOffset Time { get; }

        string Message { get; }

        Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel Level { get; }
    }

    /// <summary>A time range of audit trail messages.</summary>
    public class DateTimeOffsetRange
    {
        public DateTimeOffsetRange(DateTimeOffset start, DateTimeOffset end)
        {
            Start = start;
            End = end;
        }

        public DateTimeOffset Start { get; private set; }

        public DateTimeOffset End { get; private set; }

        public bool Contains(DateTimeOffset time)
        {
            return time >= Start && time <= End;
        }
    }

    /// <summary>Which audit trail messages a search finds.</summary>
    public class EventLogFilter
    {
        private readonly List<DateTimeOffsetRange> m_TimeConstraints = new List<DateTimeOffsetRange>();

        /// <summary>The time ranges a message lies in; all messages when empty.</summary>
        public IList<DateTimeOffsetRange> TimeConstraints
        {
            get { return m_TimeConstraints; }
        }

        public bool IsMatch(IInstrumentLogItem item)
        {
            return m_TimeConstraints.Count == 0 || m_TimeConstraints.Exists(range => range.Contains(item.Time));
        }
    }

    /// <summary>The search of one daily audit trail.</summary>
    public class EventLogSearchInfo
    {
        public EventLogSearchInfo(DateTime day)
        {
            Day = day;
        }

        public DateTime Day { get; private set; }

        /// <summary>Where the day's log is read from.</summary>
        public Uri Url { get; set; }

        /// <summary>Whether the day's log was searched.</summary>
        public bool Checked { get; set; }

        /// <summary>Whether the day's log holds a message the filter matches.</summary>
        public bool IsMatch { get; set; }

        /// <summary>Why the day's log could not be read, null when it could.</summary>
        public Exception Exception { get; set; }
    }

    /// <summary>How far an audit trail search has come.</summary>
    public class EventLogProgress
    {
        public EventLogProgress(Progress progress, int matchingEntriesFound, IList<EventLogSearchInfo> dailyLogs)
        {
            Progress = progress;
            MatchingEntriesFound = matchingEntriesFound;
            DailyLogs = dailyLogs;
        }

        public Progress Progress { get; private set; }

        public int MatchingEntriesFound { get; private set; }

        public IList<EventLogSearchInfo> DailyLogs { get; private set; }
    }
}
