// The sequence queue of an instrument as the controller keeps it (stored with the CM serializer) and hands it
// to its clients (WCF data contracts).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;

namespace Mivotor.InstrumentServerInterfaces
{
    /// <summary>Whether the queue runs.</summary>
    public enum QueueState
    {
        Inactive,
        Running,
        /// <summary>The instrument wakes up (its wake-up method runs) before the queue.</summary>
        ExecutingWakeUp,
        ExecutingSmartStartup,
        ExecutingSmartShutdown,
        ExecutingSmartStandby,
        // The queue on its way to run or to stop (the sequence control bar, 038, shows them; the
        // queue of this build changes state at once and reports neither), and the stopped queue.
        Starting,
        Stopping,
        Stopped = Inactive
    }

    /// <summary>What the instrument does once the queue is done.</summary>
    public enum QueueCompletionOperation
    {
        None,
        Shutdown,
        CustomChange,
        ReturnToOriginalPosition,
        ReturnToSafePosition,
        DoNothing,
        RunSmartShutdown,
        RunSmartStandby
    }

    /// <summary>Where a sequence of the queue stands.</summary>
    public enum SequenceQueueItemState
    {
        Ready,
        Waiting,
        Downloading,
        DownloadFailed,
        Preparing,
        StartingUp,
        Equilibrating,
        Running,
        Paused,
        Stopped,
        Finished,
        Succeeded,
        Failed,
        Canceled,
        Uploading,
        UploadFailed,
        NoAnalysisRequired,
        PreProcessingSkipped,
        SequenceRun,
        SequenceAcquiring,
        SequenceError,
        Failing,
        DeviceSynchronizationError,
        MethodSynchronizationError,
        WaitingForCloudResults,
        InTransit,
        TransitionError
    }

    /// <summary>When the sequences of a queue are uploaded to their vault.</summary>
    public enum AutomaticUploadOption
    {
        Never,
        AfterRun
    }

    /// <summary>How a task of the scheduler ended.</summary>
    public enum SchedulerTaskResult
    {
        None,
        Success,
        Failure
    }

    /// <summary>A task of the scheduler (a download or an upload of a sequence) and its progress.</summary>
    [CmDataContract]
    [DataContract]
    public class SchedulerTaskStatus
    {
        [CmDataMember(MemberName = "Id")]
        private string m_Id;

        [CmDataMember(MemberName = "CompletedItems")]
        private int m_CompletedItems;

        [CmDataMember(MemberName = "ItemCount")]
        private int m_ItemCount;

        [CmDataMember(MemberName = "Result")]
        private EnumSerializationAdapter<SchedulerTaskResult> m_Result = new EnumSerializationAdapter<SchedulerTaskResult>(SchedulerTaskResult.None);

        [CmDataMember(MemberName = "Error")]
        private string m_Error;

        protected SchedulerTaskStatus()
        {
        }

        public SchedulerTaskStatus(string id)
        {
            m_Id = id;
        }

        [DataMember]
        public string Id { get { return m_Id; } set { m_Id = value; } }

        [DataMember]
        public int CompletedItems { get { return m_CompletedItems; } set { m_CompletedItems = value; } }

        [DataMember]
        public int ItemCount { get { return m_ItemCount; } set { m_ItemCount = value; } }

        [DataMember]
        public SchedulerTaskResult Result { get { return m_Result.Value; } set { m_Result = new EnumSerializationAdapter<SchedulerTaskResult>(value); } }

        [DataMember]
        public string Error { get { return m_Error; } set { m_Error = value; } }

        /// <summary>Whether the task has ended (well or not).</summary>
        public bool Terminated { get { return Result != SchedulerTaskResult.None; } }

        /// <summary>Whether the task has ended well.</summary>
        public bool Succeeded { get { return Result == SchedulerTaskResult.Success; } }
    }

    /// <summary>The synchronization of a downloaded sequence's raw data with its vault.</summary>
    [CmDataContract]
    [DataContract]
    public class SynchronizationStatus : SchedulerTaskStatus
    {
        [CmDataMember(MemberName = "PendingSynchronization")]
        private bool m_PendingSynchronization;

        private SynchronizationStatus()
        {
        }

        public SynchronizationStatus(string id)
            : base(id)
        {
        }

        /// <summary>Whether a synchronization is to be (re)started.</summary>
        [DataMember]
        public bool PendingSynchronization { get { return m_PendingSynchronization; } set { m_PendingSynchronization = value; } }
    }

    /// <summary>A sequence in the queue: where it is, where it runs from and where it goes.</summary>
    [CmDataContract]
    [DataContract]
    public class SequenceQueueItem
    {
        [CmDataMember(MemberName = "SequenceUrl")]
        private Uri m_SequenceUrl;

        [CmDataMember(MemberName = "LocalUrl")]
        private Uri m_LocalUrl;

        [CmDataMember(MemberName = "TargetUrl")]
        private Uri m_TargetUrl;

        [CmDataMember(MemberName = "DestinationUrl")]
        private Uri m_DestinationUrl;

        [CmDataMember(MemberName = "State")]
        private EnumSerializationAdapter<SequenceQueueItemState> m_State = new EnumSerializationAdapter<SequenceQueueItemState>(SequenceQueueItemState.Ready);

        [CmDataMember(MemberName = "StartTime")]
        private DateTimeOffset? m_StartTime;

        [CmDataMember(MemberName = "Equilibrate")]
        private bool m_Equilibrate;

        [CmDataMember(MemberName = "IsAutomaticallyUploaded")]
        private bool m_IsAutomaticallyUploaded;

        [CmDataMember(MemberName = "IsWanImprovedChromeleonClient")]
        private bool m_IsWanImprovedChromeleonClient;

        [CmDataMember(MemberName = "SchedulerTaskStatus")]
        private SchedulerTaskStatus m_SchedulerTaskStatus;

        [CmDataMember(MemberName = "SynchronizationStatus")]
        private SynchronizationStatus m_SynchronizationStatus;

        private SequenceQueueItem()
        {
        }

        public SequenceQueueItem(Uri sequenceUrl)
            : this(sequenceUrl, false, false)
        {
        }

        public SequenceQueueItem(Uri sequenceUrl, bool equilibrate, bool isWanImprovedChromeleonClient)
        {
            m_SequenceUrl = sequenceUrl;
            m_Equilibrate = equilibrate;
            m_IsWanImprovedChromeleonClient = isWanImprovedChromeleonClient;
        }

        /// <summary>A copy (the queue hands out copies of its items).</summary>
        public SequenceQueueItem(SequenceQueueItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            m_SequenceUrl = item.m_SequenceUrl;
            m_LocalUrl = item.m_LocalUrl;
            m_TargetUrl = item.m_TargetUrl;
            m_DestinationUrl = item.m_DestinationUrl;
            m_State = new EnumSerializationAdapter<SequenceQueueItemState>(item.State);
            m_StartTime = item.m_StartTime;
            m_Equilibrate = item.m_Equilibrate;
            m_IsAutomaticallyUploaded = item.m_IsAutomaticallyUploaded;
            m_IsWanImprovedChromeleonClient = item.m_IsWanImprovedChromeleonClient;
            m_SchedulerTaskStatus = item.m_SchedulerTaskStatus;
            m_SynchronizationStatus = item.m_SynchronizationStatus;
        }

        /// <summary>The sequence as the user queued it (in its vault).</summary>
        [DataMember]
        public Uri SequenceUrl { get { return m_SequenceUrl; } set { m_SequenceUrl = value; } }

        /// <summary>
        /// The sequence the instrument runs: a downloaded sequence's copy on the controller, else the sequence itself (the
        /// queue sets null for a sequence of this controller's vaults).
        /// </summary>
        [DataMember]
        public Uri LocalUrl { get { return m_LocalUrl ?? m_SequenceUrl; } set { m_LocalUrl = value; } }

        /// <summary>Where the sequence is uploaded to after its run.</summary>
        [DataMember]
        public Uri TargetUrl { get { return m_TargetUrl; } set { m_TargetUrl = value; } }

        /// <summary>The folder the user asked the sequence to be uploaded into.</summary>
        [DataMember]
        public Uri DestinationUrl { get { return m_DestinationUrl; } set { m_DestinationUrl = value; } }

        [DataMember]
        public SequenceQueueItemState State
        {
            get { return m_State.Value; }
            set { m_State = new EnumSerializationAdapter<SequenceQueueItemState>(value); }
        }

        /// <summary>When the sequence is to start (null: as soon as its turn comes).</summary>
        [DataMember]
        public DateTimeOffset? StartTime { get { return m_StartTime; } set { m_StartTime = value; } }

        /// <summary>Whether a smart start-up equilibrates the instrument before the sequence.</summary>
        [DataMember]
        public bool Equilibrate { get { return m_Equilibrate; } set { m_Equilibrate = value; } }

        [DataMember]
        public bool IsAutomaticallyUploaded { get { return m_IsAutomaticallyUploaded; } set { m_IsAutomaticallyUploaded = value; } }

        [DataMember]
        public bool IsWanImprovedChromeleonClient { get { return m_IsWanImprovedChromeleonClient; } set { m_IsWanImprovedChromeleonClient = value; } }

        /// <summary>The download or upload of the sequence (null when none runs).</summary>
        [DataMember]
        public SchedulerTaskStatus SchedulerTaskStatus { get { return m_SchedulerTaskStatus; } set { m_SchedulerTaskStatus = value; } }

        [DataMember]
        public SynchronizationStatus SynchronizationStatus { get { return m_SynchronizationStatus; } set { m_SynchronizationStatus = value; } }

        /// <summary>Whether the instrument runs a downloaded copy.</summary>
        public bool IsDownloaded
        {
            get { return m_LocalUrl != null && State != SequenceQueueItemState.Downloading && State != SequenceQueueItemState.DownloadFailed; }
        }

        public bool IsDownloading { get { return State == SequenceQueueItemState.Downloading; } }

        public bool IsRunning
        {
            get
            {
                SequenceQueueItemState state = State;
                return state == SequenceQueueItemState.Preparing || state == SequenceQueueItemState.StartingUp
                    || state == SequenceQueueItemState.Equilibrating || state == SequenceQueueItemState.Running
                    || state == SequenceQueueItemState.Paused;
            }
        }

        public bool IsWaitingOrRunning { get { return State == SequenceQueueItemState.Waiting || IsRunning; } }

        /// <summary>Whether the sequence has run (well or not) or was cancelled.</summary>
        public bool IsFinished
        {
            get
            {
                SequenceQueueItemState state = State;
                return state == SequenceQueueItemState.Finished || state == SequenceQueueItemState.Succeeded
                    || state == SequenceQueueItemState.Failed || state == SequenceQueueItemState.Canceled
                    || state == SequenceQueueItemState.Stopped || state == SequenceQueueItemState.Uploading
                    || state == SequenceQueueItemState.UploadFailed || state == SequenceQueueItemState.NoAnalysisRequired;
            }
        }

        /// <summary>Whether the sequence may start: it is ready (a downloaded one once its copy is there).</summary>
        public bool CanRun
        {
            get { return State == SequenceQueueItemState.Ready && !IsDownloading; }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", m_SequenceUrl, State);
        }
    }

    /// <summary>The method the instrument runs when a run fails (as queued: its URL and where its copy is).</summary>
    [CmDataContract]
    [DataContract]
    public class EmergencyMethod
    {
        [CmDataMember(MemberName = "OriginalUrl")]
        private Uri m_OriginalUrl;

        [CmDataMember(MemberName = "LocalUrl")]
        private Uri m_LocalUrl;

        [CmDataMember(MemberName = "IsWanImprovedClient")]
        private bool m_IsWanImprovedClient;

        public EmergencyMethod()
        {
        }

        public EmergencyMethod(Uri originalUrl)
        {
            m_OriginalUrl = originalUrl;
        }

        /// <summary>A method downloaded to the controller: its original and its local copy.</summary>
        public EmergencyMethod(Uri originalUrl, Uri localUrl)
            : this(originalUrl)
        {
            m_LocalUrl = localUrl;
        }

        /// <summary>The method as the user chose it (in its vault).</summary>
        [DataMember]
        public Uri OriginalUrl { get { return m_OriginalUrl; } set { m_OriginalUrl = value; } }

        /// <summary>The copy the instrument runs; the original where it is not downloaded.</summary>
        [DataMember]
        public Uri LocalUrl { get { return m_LocalUrl ?? m_OriginalUrl; } set { m_LocalUrl = value; } }

        /// <summary>The downloaded copy alone (null where none is).</summary>
        public Uri PureLocalUrl { get { return m_LocalUrl; } }

        public bool IsDownloaded { get { return m_LocalUrl != null; } }

        [DataMember]
        public bool IsWanImprovedClient { get { return m_IsWanImprovedClient; } set { m_IsWanImprovedClient = value; } }

        /// <summary>A method the client handed over that is in no vault (the instrument method item), kept while the controller runs.</summary>
        public object TransientMethod { get; set; }
    }

    /// <summary>How the queue of an instrument works.</summary>
    [CmDataContract]
    [DataContract]
    public class QueueSettings
    {
        [CmDataMember(MemberName = "AutomaticUpload")]
        private EnumSerializationAdapter<AutomaticUploadOption> m_AutomaticUpload = new EnumSerializationAdapter<AutomaticUploadOption>(AutomaticUploadOption.Never);

        [DataMember]
        public AutomaticUploadOption AutomaticUpload
        {
            get { return m_AutomaticUpload.Value; }
            set { m_AutomaticUpload = new EnumSerializationAdapter<AutomaticUploadOption>(value); }
        }
    }

    /// <summary>The queue as a client sees it.</summary>
    [DataContract]
    public class SequenceQueue
    {
        public SequenceQueue(IList<SequenceQueueItem> items, string eTag, QueueState state, QueueCompletionOperation completionOperation, IList<SequenceQueueItem> recentHistory)
        {
            Items = items;
            ETag = eTag;
            State = state;
            CompletionOperation = completionOperation;
            RecentHistory = recentHistory;
            EmergencyMethod = new EmergencyMethod();
        }

        [DataMember]
        public IList<SequenceQueueItem> Items { get; private set; }

        /// <summary>The version of the queue; a change names it so that it applies to the queue as seen.</summary>
        [DataMember]
        public string ETag { get; private set; }

        [DataMember]
        public QueueState State { get; private set; }

        [DataMember]
        public QueueCompletionOperation CompletionOperation { get; private set; }

        /// <summary>The sequences removed from the queue lately.</summary>
        [DataMember]
        public IList<SequenceQueueItem> RecentHistory { get; private set; }

        [DataMember]
        public EmergencyMethod EmergencyMethod { get; private set; }

        /// <summary>Which controller prints the reports of the instrument's runs.</summary>
        [DataMember]
        public PrintingOwner PrintingOwner { get; set; }
    }

    /// <summary>Which controller prints an instrument's reports.</summary>
    public enum PrintingOwner
    {
        None,
        NoOwnerDefined,
        ThisController,
        OtherController,
        Released,
        Stolen,
        Client,
        Unclaimed
    }
}
