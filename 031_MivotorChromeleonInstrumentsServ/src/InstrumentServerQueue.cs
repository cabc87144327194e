/*
 * Keeps one instrument's queue of sequence items, writes it to an XML file after each change, and
 * drives a queue run through incoming calls and a periodic poll. Client-facing edits (Add, Remove,
 * Move, Update, ResetState) check an optimistic change id, change m_Items and then call
 * FinishAndSaveChange, which issues a new id and rewrites the file through Save. During a run,
 * each StartNextItem call ends the item that was running and picks the next runnable one. That
 * item then waits for its start time or a download, runs a SmartX equilibration method, or has its
 * injection list sent straight away. ExecuteScheduledOperations polls the scheduler client for
 * download, synchronization and upload tasks, advances long-term commands, pushes edits of the
 * running sequence and applies maintenance-window stops. Load is the way to rebuild an instance
 * from disk, because it reattaches the dispatchers that are not serialized and marks items left
 * running as failed.
 */
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Xml;

using log4net;

using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.InstrumentMethod.Implementation;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
using Mivotor.Chromeleon.Instruments.Server.Bridge;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Instruments.Server
{
    ///<summary>
    /// Manages an XML based queue of injections locally and where necessary in the real time kernel.
    ///</summary>
    ///<remarks>
    /// <para>A modification method requests modifications of queue items by calling the <see cref="Update(QueueItemUpdateParameters)" />
    /// method. In this case, the queue provides a new change id via the <see cref="ChangeId" /> property. This id is automatically
    /// used by the instrument server dispatcher to send a <see cref="WcfInstrumentServer.UpdateInstrumentQueueItemFinished" /> message to
    /// all clients.</para>
    /// <para>Before the updates are done, a client request can optionally specify the expected change id to assure that the queue has
    /// not been changed in the meanwhile. If the calling client passes an expected id that differs from the actual one,
    /// a new <see cref="InstrumentServerException" /> is thrown and no modification is performed.</para>
    /// <para>The static <see cref="Load" /> method instantiates a new queue instance and restores the last state when the
    /// Chromeleon Instrument Service has been stopped.</para>
    /// <para>An instance method changing the internal state should call the <see cref="Save" /> method, because the
    /// state should be restored even after a program crash.</para>
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "Instrument server (sequence) queue is the correct CM7 term for this class.")]
    [CmDataContract(ContractName = "InstrumentServerQueue")]
    public class InstrumentServerQueue : ICmExtensibleDataObject, IAuditTrailLogger
    {
        ///<value>
        /// Maximum number of items in the queue.
        ///</value>
        public const int MaxQueueSize = 100;

        /// <summary>
        /// Save and Load both build the file path from this name, and the XML root object is
        /// written and read under SymbolicName, so the two always agree; the order of const
        /// declarations does not matter to the compiler.
        /// </summary>
        private const string FileName = SymbolicName + ".xml";
        private const string SymbolicName = "SequenceQueue";

        /// <summary>
        /// Sentinel that CheckChangeId accepts without comparing. GenerateNewChangeId skips zero,
        /// so the real ChangeId string can never be "0" and this value cannot be mistaken for a
        /// real id.
        /// </summary>
        internal const string NoChangeIdCheck = "0";

        //very short poll interval for updating the custom variables
        private readonly TimeSpan RunningDataItemUpdateCheckInterval = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Serialized so that ids handed to clients stay comparable after a service restart; it
        /// starts at 1 for a new queue.
        /// </summary>
        [CmDataMember(MemberName = "ChangeId")]
        private int m_ChangeId = 1;
        /// <summary>
        /// Stored in the file, but Load overwrites it with the name it was asked to load, so the
        /// folder name wins over the stored value.
        /// </summary>
        [CmDataMember(MemberName = "InstrumentName")]
        private string m_InstrumentName;
        /// <summary>
        /// The live queue. Order matters: RunningIndex and NextRunnableIndex scan from index 0, and
        /// Add limits it to MaxQueueSize entries.
        /// </summary>
        [CmDataMember(MemberName = "Items", KnownType = typeof(SequenceQueueItem))]
        private List<SequenceQueueItem> m_Items;
        /// <summary>
        /// Wrapped in EnumSerializationAdapter so the enum can go through the custom serializer;
        /// InitialiseDataMembers supplies Inactive when the file has no value.
        /// </summary>
        [CmDataMember(MemberName = "State")]
        private EnumSerializationAdapter<QueueState> m_State;
        [CmDataMember(MemberName = "CompletionOperation")]
        private EnumSerializationAdapter<QueueCompletionOperation> m_CompletionOperation;
        /// <summary>
        /// Never null after InitialiseDataMembers; SetEmergencyMethod replaces it only when its
        /// urls change.
        /// </summary>
        [CmDataMember(MemberName = "EmergencyMethod")]
        private EmergencyMethod m_EmergencyMethod;
        /// <summary>
        /// Counter behind NextDownloadFolderName. It is serialized so that folder names keep
        /// increasing across restarts instead of starting over.
        /// </summary>
        [CmDataMember(MemberName = "LastDownloadFolder")]
        private int m_LastDownloadFolder;
        /// <summary>
        /// History of items taken out of the queue. AddToRecentlyRemovedItems keeps at most 20
        /// entries, one per TargetUrl.
        /// </summary>
        [CmDataMember(MemberName = "RecentItems", KnownType = typeof(SequenceQueueItem))]
        private List<SequenceQueueItem> m_RecentItems;
        /// <summary>
        /// This field and the ones below up to m_MostUrgentStopRequestUser carry no CmDataMember,
        /// so they exist only in memory; ClearRunData resets most of them when a run ends. An empty
        /// run id means no run has been started since the last reset.
        /// </summary>
        private string m_RunId = string.Empty;
        private LogonUserData m_UserWhoStartedQueue;
        private bool m_RunningFirstSequence;
        private ISequence m_RunningSequence;
        /// <summary>
        /// Gate for the periodic running-sequence update check. An Error-level audit message, an
        /// immediate or after-injection stop request and the start of a completion operation switch
        /// it off; starting an injection list or an equilibration switches it back on.
        /// </summary>
        private bool m_RunningSequenceUpdateEnabled = true;
        /// <summary>
        /// Environment.TickCount stamp written after each check and when update information is
        /// memorised; ExecuteScheduledOperations compares it with the current tick count to space
        /// checks at least RunningDataItemUpdateCheckInterval apart.
        /// </summary>
        private int m_LastRunningSequenceUpdateCheck;
        /// <summary>
        /// Baseline used to decide whether the running sequence has changed. Null means no baseline
        /// yet, and the next RunningSequenceShouldBeUpdated call then reports true.
        /// </summary>
        private SequenceUpdateInformation m_SequenceUpdateInfo;
        /// <summary>
        /// The strongest stop requested during the current run. RequestStop replaces it only with a
        /// larger enum value, and StopSequenceIfUnderMaintenance reads it so that a maintenance
        /// stop never weakens an earlier request.
        /// </summary>
        private StopSequenceQueueRequest m_MostUrgentStopRequest;
        /// <summary>
        /// User tied to m_MostUrgentStopRequest; it is used as the canceller in the cancel audit
        /// entry and in the cancel notification email, and may be null for maintenance stops.
        /// </summary>
        private LogonUserData m_MostUrgentStopRequestUser;

        /// <summary>
        /// The instrument data and the two dispatchers are not serialized; the constructor or Load
        /// must set them before any other member is used.
        /// </summary>
        private InstrumentData m_InstrumentData;
        private DataThreadToPreflightDispatcher m_DataToPreflightDispatcher;
        private ExecToDataThreadDispatcher m_ExecThreadDispatcher;
        /// <summary>
        /// DateTime.MinValue makes the first maintenance check run on the first poll.
        /// </summary>
        private DateTime m_TimeOfLastCheck = DateTime.MinValue;
        /// <summary>
        /// StopSequenceIfUnderMaintenance consults the maintenance window at most once per this
        /// interval.
        /// </summary>
        private readonly TimeSpan m_MaintenanceCheckFrequency = TimeSpan.FromSeconds(30);

        private static readonly ILog s_Log = LogManager.GetLogger(Data.Common.LogNames.ShortName(typeof(InstrumentServerQueue)));

        /// <summary>
        /// Backing store for ExtensionData, required by the ICmExtensibleDataObject contract;
        /// nothing else in this class reads or writes it.
        /// </summary>
        private CmExtensionDataObject m_ExtensionData;
        /// <summary>
        /// Throttle for the scheduler polling in UpdateTransferStatesAndTasks. It is not serialized
        /// and is created in InitialiseDataMembers.
        /// </summary>
        private TxpSchedulerPollingIntervalCheck m_TxpSchedulerPollingIntervalCheck;

        /// <summary>
        /// Parameterless construction does no validation and leaves the name, instrument data and
        /// dispatchers unset, so such an instance needs the assignments that Load performs before
        /// use.
        /// </summary>
        InstrumentServerQueue()
        {
            // InitialiseDataMembers only fills members that are still null, so calling it again
            // after deserialization keeps every value already read from the file.
            InitialiseDataMembers();
        }
        /// <summary>
        /// All four arguments are required because nearly every member reaches the instrument data
        /// or a dispatcher. A queue built here is not written to disk until its first saved change.
        /// </summary>
        internal InstrumentServerQueue(string instrumentName, InstrumentData instrumentData,
            DataThreadToPreflightDispatcher dataToPreflightDispatcher, ExecToDataThreadDispatcher execThreadDispatcher)
        {
            if (string.IsNullOrEmpty(instrumentName))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName);
            }
            if (instrumentData == null)
            {
                throw new ArgumentNullException("instrumentData");
            }
            if (dataToPreflightDispatcher == null)
            {
                throw new ArgumentNullException("dataToPreflightDispatcher");
            }
            if (execThreadDispatcher == null)
            {
                throw new ArgumentNullException("execThreadDispatcher");
            }

            m_InstrumentName = instrumentName;
            m_InstrumentData = instrumentData;
            m_DataToPreflightDispatcher = dataToPreflightDispatcher;
            m_ExecThreadDispatcher = execThreadDispatcher;
            InitialiseDataMembers();
        }

        ///<summary>
        /// Returns the name of this instrument.
        ///</summary>
        ///<value>
        /// The instrument name.
        ///</value>
        public string InstrumentName
        {
            get
            {
                return m_InstrumentName;
            }
            // Private so that only Load and RenameInstrument can change the name; both go through
            // this empty-name check.
            private set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Resources.ErrorEmptyInstrumentName, "value");
                }
                m_InstrumentName = value;
            }
        }

        ///<summary>
        /// Returns the url of the instrument that owns this queue.
        ///</summary>
        ///<value>
        /// The instrument url.
        ///</value>
        public Uri InstrumentUri
        {
            get
            {
                // Delegates to InstrumentData, so it fails if the instrument data was never
                // assigned.
                return InstrumentData.Url;
            }
        }

        internal InstrumentStatus Instrument
        {
            get
            {
                return InstrumentData.Instrument;
            }
        }

        internal InstrumentStatusData InstrumentStatusData
        {
            get
            {
                // Looked up by name in a shared collection on every access, so after
                // RenameInstrument this resolves to the entry of the new name.
                return InstrumentStatusDataCollection.Instance[InstrumentName];
            }
        }

        ///<summary>
        /// Returns the number of queue items including the recent ones.
        ///</summary>
        ///<value>
        /// The number of queue items.
        ///</value>
        public int Count
        {
            get
            {
                // Counts only m_Items; the recently removed items are counted by RecentCount.
                return m_Items.Count;
            }
        }

        ///<summary>
        /// Returns the number of recent queue items which have been started before.
        ///</summary>
        ///<value>
        /// The number recent queue items which have been started before.
        ///</value>
        public int RecentCount
        {
            get
            {
                return m_RecentItems.Count;
            }
        }

        ///<summary>
        /// Returns an optimistic concurrency and uniformity check id.
        ///</summary>
        ///<remarks>
        ///<para>Each clients which uses an instance of <see cref="InstrumentServerQueue" /> should store this id for a queue item
        /// retrieved from the server and later, when passed to a modification method like <see cref="Update(QueueItemUpdateParameters)" />,
        /// the actual id is checked against the item's one to get informed when another modification has been done in the meanwhile.</para>
        ///<para>This id has no meaning beyond the comparison with the actual id. Please note that for this reason the arithmetic order is not
        /// necessarily relevant. Never use the id for any sorting purposes. </para>
        ///</remarks>
        ///<value>
        /// Optimistic concurrency and uniformity check id.
        ///</value>
        public string ChangeId
        {
            get
            {
                // Formatted with the invariant culture so the string comparison in CheckChangeId
                // does not depend on the thread culture; for example -5 always becomes "-5".
                return m_ChangeId.ToString(CultureInfo.InvariantCulture);
            }
        }

        ///<summary>
        /// Returns the status of the processing queue.
        ///</summary>
        ///<value>
        /// <see cref="QueueState" /> status of the processing queue
        ///</value>
        public QueueState State
        {
            get
            {
                return m_State.Value;
            }
            internal set
            {
                // Assigning the current value does nothing: no new change id, no save and no
                // event.
                if (m_State.Value != value)
                {
                    // The value is captured before the change so that only a move into or out of
                    // Inactive updates the running-queue counter; a change between two
                    // non-Inactive states leaves that counter alone.
                    bool wasRunningOrExecutingSmartX = IsRunningOrExecutingSmartX;
                    QueueState oldState = m_State.Value;
                    m_State.Value = value;

                    if (IsRunningOrExecutingSmartX != wasRunningOrExecutingSmartX)
                    {
                        if (IsRunningOrExecutingSmartX)
                        {
                            PerformQueueStartOperations();
                            WcfInstrumentServer.IncrementRunningQueues();
                        }
                        else
                        {
                            WcfInstrumentServer.DecrementRunningQueues();
                        }
                    }

                    // Saves with a new change id before the event goes out, so listeners that
                    // reload the queue already find the new state on disk.
                    FinishAndSaveChange();
                    PublishNewState(oldState);
                }
            }
        }

        ///<summary>
        /// Returns the operation to be performed when regular processing of the queue has been finished.
        ///</summary>
        ///<value>
        ///<para>A <see cref="QueueCompletionOperation" /> value specifying the operation to be performed
        /// when regular processing of the queue has been finished.</para>
        ///</value>
        public QueueCompletionOperation CompletionOperation
        {
            get
            {
                return m_CompletionOperation.Value;
            }
            internal set
            {
                // Like State, an unchanged value triggers no save and no new change id.
                if (m_CompletionOperation.Value != value)
                {
                    m_CompletionOperation.Value = value;
                    FinishAndSaveChange();
                }
            }
        }

        ///<summary>
        /// Returns the emergency method of the queue.
        ///</summary>
        internal EmergencyMethod EmergencyMethod
        {
            get
            {
                return m_EmergencyMethod;
            }
        }

        ///<summary>
        /// Returns a unique identifier for the last started queue run.
        ///</summary>
        ///<remarks>
        /// This is just a string usually built from a <see cref="DateTime" /> object. There are no quaranttes
        /// about its particular format as it can be changed in future releases.
        ///</remarks>
        ///<value>
        /// The unique queue run identifier.
        ///</value>
        public string RunId
        {
            get
            {
                return m_RunId;
            }
        }

        ///<summary>
        ///<para>Determines whether the queue is running. This is true when the queue has been started and the
        /// last operation has not been finished yet.</para>
        ///<para>This is true only if the state is <see cref="QueueState.Running" />.</para>
        ///</summary>
        public bool IsRunning
        {
            get
            {
                return (State == QueueState.Running);
            }
        }

        ///<summary>
        ///<para>Determines whether the queue (<see cref="IsRunning" /> is true) or a smartx method is running or executing.</para>
        ///<para>This returns true if the state is not <see cref="QueueState.Inactive" />.</para>
        ///</summary>
        public bool IsRunningOrExecutingSmartX
        {
            get
            {
                return (State != QueueState.Inactive);
            }
        }

        ///<summary>
        /// Returns the index of the running queue item.
        ///</summary>
        ///<value>
        /// The index of the running queue item, -1 if none is running.
        ///</value>
        public int RunningIndex
        {
            get
            {
                // Scans from the front and stops at the first waiting or running item, because the
                // loop condition ends once result is set. For items [Ready, Running, Ready] the
                // result is 1; with no such item it stays -1.
                int index;
                int result = -1;
                for (index = 0; result < 0 && index < m_Items.Count; index++)
                {
                    if (m_Items[index].IsWaitingOrRunning)
                    {
                        result = index;
                    }
                }
                return result;
            }
        }

        internal SequenceQueueItem RunningItem
        {
            get
            {
                // Returns the stored item itself, unlike Get, which builds a new
                // SequenceQueueItem; callers that change its state affect the queue directly.
                int runningIndex = RunningIndex;
                if (runningIndex < 0)
                {
                    return null;
                }
                return m_Items[runningIndex];
            }
        }

        ///<summary>
        /// Returns the user which has started the processing of the queue. This is stored to allow server side
        /// control access checks while the queue is running. In SmartX transfer method startup and shutdown
        /// (before and after the queue run) base methods, however, another mechanism is used.
        ///</summary>
        ///<value>
        /// The user which has started the processing of the queue.
        ///</value>
        public LogonUserData UserWhoStartedQueue
        {
            get
            {
                return m_UserWhoStartedQueue;
            }
            // Set from outside before a run; it stays until ClearRunData nulls it.
            // StartSmartXMethod, StartInjectionList and the start audit entry use it for access
            // checks and attribution.
            internal set
            {
                m_UserWhoStartedQueue = value;
            }
        }

        ///<summary>
        /// Returns true if the first sequence is running.
        ///</summary>
        ///<value>
        /// True if the first sequence is running.
        ///</value>
        public bool RunningFirstSequence
        {
            get
            {
                return m_RunningFirstSequence;
            }
            private set
            {
                m_RunningFirstSequence = value;
            }
        }

        ///<summary>
        /// Returns the running sequence.
        ///</summary>
        ///<value>
        /// The running sequence.
        ///</value>
        public ISequence RunningSequence
        {
            get
            {
                return m_RunningSequence;
            }
            private set
            {
                m_RunningSequence = value;
            }
        }

        ///<summary>
        /// Returns the ticks of the last running sequence update check (<see cref="Environment.TickCount" />).
        ///</summary>
        ///<value>
        /// Ticks of the last running sequence update check (<see cref="Environment.TickCount" />).
        ///</value>
        public int LastRunningSequenceUpdateCheck
        {
            get
            {
                return m_LastRunningSequenceUpdateCheck;
            }
        }

        ///<summary>
        /// Returns whether a running sequence can be updated.
        ///</summary>
        ///<value>
        /// Whether a running sequence can be updated.
        ///</value>
        public bool RunningSequenceUpdateEnabled
        {
            get
            {
                return m_RunningSequenceUpdateEnabled;
            }
            private set
            {
                m_RunningSequenceUpdateEnabled = value;
                // Disabling also drops the update baseline, so after re-enabling the first
                // RunningSequenceShouldBeUpdated call reports true.
                if (!m_RunningSequenceUpdateEnabled)
                {
                    ResetSequenceUpdateInformation();
                }
            }
        }

        internal InstrumentData InstrumentData
        {
            get
            {
                return m_InstrumentData;
            }
            private set
            {
                m_InstrumentData = value;
            }
        }

        internal QueueSettings Settings
        {
            get
            {
                // Read on each access, so changes to the instrument's queue settings (such as
                // AutomaticUpload) take effect at the next use.
                return m_InstrumentData.QueueSettings;
            }
        }

        internal DataThreadToPreflightDispatcher DataToPreflightDispatcher
        {
            get
            {
                return m_DataToPreflightDispatcher;
            }
            private set
            {
                m_DataToPreflightDispatcher = value;
            }
        }

        internal ExecToDataThreadDispatcher ExecThreadDispatcher
        {
            get
            {
                return m_ExecThreadDispatcher;
            }
            private set
            {
                m_ExecThreadDispatcher = value;
            }
        }

        internal WcfRequestDispatcher WcfRequestDispatcher
        {
            get
            {
                // Reached through the preflight dispatcher; ContinueLongTermCommandExecution uses
                // it to report command failures to waiting clients.
                return m_DataToPreflightDispatcher.WcfRequestDispatcher;
            }
        }

        internal IExtendedInstrumentsSchedulerClient WanImprovedSchedulerClient
        {
            get
            {
                // Reached through the exec thread dispatcher; every download, upload,
                // synchronization, status query and task removal goes through this client.
                return m_ExecThreadDispatcher.ReplicationServiceClient;
            }
        }

        /// <summary>
        /// Saves with a new change id. Save then writes to the folder of the new name; nothing here
        /// moves or deletes the file under the old name.
        /// </summary>
        internal void RenameInstrument(string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName, "newName");
            }
            InstrumentName = newName;
            FinishAndSaveChange();
        }

        ///<summary>
        /// Assures that the queue is not active and the data items can safely be modified without expecting
        /// another thread doing it synchronously.
        ///</summary>
        public void AssureIsIdle()
        {
            // Any state other than Inactive counts as busy; the message tells whether a queue run
            // or an immediate SmartX method is the reason.
            if (IsRunningOrExecutingSmartX)
            {
                string message = IsRunning
                    ? Resources.ErrorQueueIsRunning
                    : Resources.ErrorImmediateSmartXIsRunning;

                throw new InstrumentServerException(message);
            }
        }

        ///<summary>
        /// Add a queue item to the end of this queue.
        ///</summary>
        ///<param name="item">
        /// queue item to add
        ///</param>
        ///<remarks>
        ///<para>Optional remote sequences are downloaded in the background.</para>
        ///</remarks>
        public void Add(SequenceQueueItem item)
        {
            // Checks run in this order: null, size, then a split by url kind. Transient sequences
            // become Ready with no lookup; a url of any other item type is rejected; local
            // sequences become Ready after a redirect check; remote sequences start a background
            // download. Only remote urls are checked for duplicates.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // With MaxQueueSize 100, the 101st item is rejected and the queue is left unchanged.
            if (m_Items.Count >= MaxQueueSize)
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMaxQueueSizeExceededFormat, MaxQueueSize);
                throw new InstrumentServerException(message);
            }

            if (InstrumentDataItemUtilities.IsTransient(item.SequenceUrl))
            {
                // Transient and local items are used in place, so they get no LocalUrl; only
                // remote items get one from BeginDownload.
                item.LocalUrl = null;
                item.State = SequenceQueueItemState.Ready;
            }
            else if (ItemCache.GetItemTypeFromUri(item.SequenceUrl).ItemTypeId != ItemTypeId.Sequence)
            {
                // Rejected before anything is added, so the queue and its change id stay
                // untouched.
                throw new ArgumentException(Resources.ErrorIllegalQueueItemType);
            }
            else if (InstrumentDataItemUtilities.IsLocal(item.SequenceUrl))
            {
                item.LocalUrl = null;
                item.State = SequenceQueueItemState.Ready;

                // The sequence is reloaded so the redirect check and the equilibrate flag below
                // see its current stored state.
                ISequence sequence = InstrumentDataItemUtilities.ReloadAndGetSequence(item, InstrumentData);
                // A local sequence whose redirect info carries a RedirectUrl is refused, and the
                // host of that url is named in the message.
                if (sequence.RedirectInfo.RedirectUrl != null)
                {
                    string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDownloadedFormat, sequence.Name, sequence.RedirectInfo.RedirectUrl.Host);
                    throw new InstrumentServerException(message);
                }

                // System independent sequence editing and equilibration settings #18022:
                // The sequence template from X-Vault is missing the equilibrate flag.
                HandleWorkflowEnableEquilibrate(item);
            }
            else
            {
                // Compares SequenceUrl values with the Uri equality operator; adding a remote url
                // already in the queue is refused whatever state the first copy is in.
                if (m_Items.Any(queueItem => queueItem.SequenceUrl == item.SequenceUrl))
                {
                    throw new InvalidOperationException(Resources.ErrorRemoteSequenceAddedTwice);
                }

                // Sets LocalUrl, the scheduler task and the Downloading state. If it throws, the
                // item is not appended, but the advanced download folder counter has already been
                // saved.
                BeginDownload(item);
            }
            // Appended at the end; then a single save with a new change id covers both the item
            // and any state set above.
            m_Items.Add(item);

            FinishAndSaveChange();
        }

        ///<summary>
        /// Remove a queue item from the queue.
        ///</summary>
        ///<param name="index">
        /// Index of the queue item to remove.
        ///</param>
        ///<param name="expectedChangeId">
        /// Change id to be expected in order to remove the queue item unconcurrently. Set to <see cref="NoChangeIdCheck" /> not to check the id.
        ///</param>
        public void Remove(int index, string expectedChangeId)
        {
            // Order of checks: change id, index (the List indexer throws for an index out of
            // range), then state. Waiting or running items and items still downloading cannot be
            // removed.
            ISequence localSequence = null;

            CheckChangeId(expectedChangeId);

            SequenceQueueItem item = m_Items[index];

            if (item.IsWaitingOrRunning)
            {
                throw new InvalidOperationException(Resources.ErrorRunningElementCannotBeRemoved);
            }
            else if (item.IsDownloading)
            {
                string stateDescription = EnumHelper.GetEnumDescription(item.State);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorInvalidStateForRemoveFormat, stateDescription ?? item.State.ToString());

                throw new InvalidOperationException(message);
            }
            else if (item.State == SequenceQueueItemState.UploadFailed)
            {
                // The cache is reloaded first so Exists reflects the store now, not an older
                // cached view.
                ItemCache.Reload(item.LocalUrl, ItemReloadOptions.None);
                if (ItemCache.Exists(item.LocalUrl))
                {
                    localSequence = InstrumentDataItemUtilities.GetSequence(item.LocalUrl, InstrumentData);
                }
            }

            // Removed outright when the item was never downloaded, its download failed, or its
            // upload failed and no local copy with an OriginalUrl remains. Example: an
            // UploadFailed item whose local sequence still has an OriginalUrl skips this branch
            // and is uploaded again instead.
            if (!item.IsDownloaded || item.State == SequenceQueueItemState.DownloadFailed ||
                (item.State == SequenceQueueItemState.UploadFailed &&
                (null == localSequence || null == localSequence.RedirectInfo.OriginalUrl)))
            {
                // Recorded in the recent list before it leaves the queue.
                AddToRecentlyRemovedItems(m_Items[index]);
                m_Items.RemoveAt(index);
                FinishAndSaveChange();
            }
            else
            {
                // A downloaded item is not dropped; its data is sent back first, and
                // CompleteSuccessfulUpload takes it out of the queue later. A request made while
                // it is already Uploading changes nothing and saves nothing.
                if (item.State != SequenceQueueItemState.Uploading)
                {
                    BeginUploadAndSaveChange(item, false);
                }
            }
        }

        private void AddToRecentlyRemovedItems(SequenceQueueItem sequenceQueueItem)
        {
            // Entries are unique by TargetUrl: an older entry for the same target is dropped so
            // the new one goes to the end.
            SequenceQueueItem oldItemToBeRemoved = m_RecentItems.FirstOrDefault(item =>
                                                                                item.TargetUrl == sequenceQueueItem.TargetUrl);

            if (oldItemToBeRemoved != null)
            {
                m_RecentItems.Remove(oldItemToBeRemoved);
            }

            m_RecentItems.Add(sequenceQueueItem);

            // Caps the history at 20 by dropping the oldest entry at index 0; for example, adding
            // a new target to 20 entries gives 21, and the first entry is removed.
            if (m_RecentItems.Count > 20)
            {
                m_RecentItems.RemoveAt(0);
            }
        }

        ///<summary>
        /// Cancel uploading to the remote destination raw data folder.
        ///</summary>
        ///<param name="index">
        /// Index of the queue item to cancel.
        ///</param>
        ///<param name="expectedChangeId">
        /// Change id to be expected in order to cancel the upload unconcurrently. Set to <see cref="NoChangeIdCheck" /> not to check the id.
        ///</param>
        public void CancelUploading(int index, string expectedChangeId)
        {
            // A change id mismatch is rethrown with the item index in the message; a null id
            // raises ArgumentNullException, which this catch does not handle.
            try
            {
                CheckChangeId(expectedChangeId);
            }
            catch (InvalidOperationException ex)
            {
                throw new InvalidOperationException(string.Format(Resources.ErrorMessageAbortedUploadCancellationQueueItemListChanged, index), ex);
            }

            SequenceQueueItem item = m_Items[index];
            // UploadFailed is accepted but needs no action because nothing is transferring; only
            // Uploading sends a cancel to the scheduler.
            if (item.State == SequenceQueueItemState.Uploading ||
                item.State == SequenceQueueItemState.UploadFailed)
            {
                if (item.State == SequenceQueueItemState.Uploading)
                {
                    BeginCancelUpload(item);
                }
            }
            else if (item.IsWaitingOrRunning)
            {
                // Waiting or running items and any other state are refused with a message naming
                // the state, using its enum description when it has one.
                throw new InvalidOperationException(Resources.ErrorRunningElementCannotCancelUpload);
            }
            else
            {
                string stateDescription = EnumHelper.GetEnumDescription(item.State);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorInvalidStateForCancelUploadFormat, stateDescription ?? item.State.ToString());
                throw new InvalidOperationException(message);
            }
        }

        ///<summary>
        /// Move a queue item in the list.
        ///</summary>
        ///<param name="currentIndex">
        /// Index of the queue item to move.
        ///</param>
        ///<param name="newIndex">
        /// New index of the queue item to move.
        ///</param>
        ///<param name="expectedChangeId">
        /// Change id to be expected in order to move the queue item unconcurrently. Set to <see cref="NoChangeIdCheck" /> not to check the id.
        ///</param>
        public void Move(int currentIndex, int newIndex, string expectedChangeId)
        {
            // The change id is checked before the indices, so a stale client gets the
            // queue-changed error even for a bad index.
            CheckChangeId(expectedChangeId);
            if (currentIndex < 0 || currentIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("currentIndex");
            }
            if (newIndex < 0 || newIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }

            if (currentIndex != newIndex)
            {
                SequenceQueueItem item = m_Items[currentIndex];
                if (item.IsWaitingOrRunning)
                {
                    throw new InvalidOperationException(Resources.ErrorRunningElementCannotBeMoved);
                }
                int runningIndex = RunningIndex;

                // Moving beyond a running item should be avoided
                // as the processing engine uses the running index to find this item in the queue.
                if (newIndex == runningIndex || currentIndex < runningIndex != newIndex < runningIndex)
                {
                    throw new InvalidOperationException(Resources.ErrorCannotMoveBeyondRunningElement);
                }

                // Remove then insert gives the item the final position newIndex: for [A,B,C],
                // moving 0 to 2 gives [B,C] and then [B,C,A].
                m_Items.RemoveAt(currentIndex);
                try
                {
                    m_Items.Insert(newIndex, item);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // -> restore the situation of the initial exception:
                    // item removed from currentIndex and not inserted at (invalid) newIndex
                    m_Items.Insert(currentIndex, item);
                    throw;
                }

                // Saved with a new change id only when the position actually changed; moving an
                // item onto itself returns with no save.
                FinishAndSaveChange();
            }
        }

        ///<summary>
        /// Change properties of the given queue item(s).
        ///</summary>
        ///<param name="parameters">
        /// Update parameters of queue item(s).
        ///</param>
        public void Update(QueueItemUpdateParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // ETag carries the client's expected change id; it is checked before the index.
            CheckChangeId(parameters.ETag);
            if (parameters.Index < 0  ||  parameters.Index >= Count)
            {
                throw new ArgumentOutOfRangeException("parameters");
            }

            SequenceQueueItem item = m_Items[parameters.Index];
            // Only a state of IsRunning blocks the edit, so a waiting item can still have its
            // start time, equilibration flag or destination changed before it starts.
            if (item.IsRunning)
            {
                throw new InvalidOperationException(Resources.ErrorRunningSequenceCannotBeChanged);
            }

            // A new change id is issued only when at least one of the three values differs from
            // the stored ones.
            if (item.Equilibrate != parameters.Equilibrate  ||  item.StartTime != parameters.StartTime  ||  item.DestinationUrl != parameters.Destination)
            {
                item.Equilibrate = parameters.Equilibrate;
                item.StartTime = parameters.StartTime;
                item.DestinationUrl = parameters.Destination;
                FinishAndSaveChange();
            }
        }

        ///<summary>
        /// Reset the state of an item to its initial state and preferred sequence source.
        ///</summary>
        ///<param name="index">
        ///Index of the queue item to reset.
        ///</param>
        ///<param name="expectedChangeId">
        ///Change id to be expected in order to reset the queue item unconcurrently. Set to <see cref="NoChangeIdCheck" /> not to check the id.
        ///</param>
        public void ResetItemState(int index, string expectedChangeId)
        {
            // Unlike ResetState, the index is validated before the change id.
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            SequenceQueueItem item = m_Items[index];
            ResetState(item, expectedChangeId);
        }

        ///<summary>
        /// Reset the state of an item to its initial state and preferred sequence source.
        ///</summary>
        ///<param name="item">
        ///Queue item.
        ///</param>
        ///<param name="expectedChangeId">
        ///Change id to be expected in order to reset the queue item unconcurrently. Set to <see cref="NoChangeIdCheck" /> not to check the id.
        ///</param>
        public void ResetState(SequenceQueueItem item, string expectedChangeId)
        {
            if (null == item)
            {
                throw new ArgumentNullException("item");
            }
            CheckChangeId(expectedChangeId);
            // Waiting or running items are refused before the switch, so a reset can never touch
            // the live item of a run.
            if (item.IsWaitingOrRunning)
            {
                throw new InvalidOperationException(Resources.ErrorRunningSequenceCannotBeChanged);
            }
            switch (item.State)
            {
                // Finished, failed, cancelled and failed-upload items simply become Ready again;
                // for UploadFailed this keeps the local copy in the queue for another run.
                case SequenceQueueItemState.Canceled:
                case SequenceQueueItemState.Failed:
                case SequenceQueueItemState.Succeeded:
                case SequenceQueueItemState.UploadFailed:
                    item.State = SequenceQueueItemState.Ready;
                    FinishAndSaveChange();
                    break;
                // A failed download is restarted: BeginDownload uses a new numbered folder and a
                // new scheduler task.
                case SequenceQueueItemState.DownloadFailed:
                    BeginDownload(item);
                    FinishAndSaveChange();
                    break;
                // A reset of a Ready item returns with no save and no new change id.
                case SequenceQueueItemState.Ready: // nothing to do
                    break;
                // Downloading, uploading and any other transitional state is refused, with the
                // state's description in the message.
                default:
                    string stateDescription = EnumHelper.GetEnumDescription(item.State);
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Resources.ErrorSequenceStateResetRejectedFormat, stateDescription ?? item.State.ToString());
                    throw new InvalidOperationException(message);
            }
        }

        ///<summary>
        /// Return a copy of the specified queue item.
        ///</summary>
        ///<param name="index">
        /// zero-based index for queue item to be returned.
        ///</param>
        ///<returns>
        /// <see cref="SequenceQueueItem" /> at the specified index.
        ///</returns>
        public SequenceQueueItem Get(int index)
        {
            // Returns a new SequenceQueueItem built from the stored one, not the stored instance;
            // the List indexer throws for an out-of-range index.
            return new SequenceQueueItem(m_Items[index]);
        }

        ///<summary>
        /// Returns the item at the local url for a remote sequence.
        ///</summary>
        ///<param name="url">
        /// url of the local copy of the remote sequence.
        ///</param>
        ///<returns>
        /// The item at the specified local url url or null if the url doesn't match any item.
        ///</returns>
        internal SequenceQueueItem GetItemByLocalUrl(Uri url)
        {
            // First item whose LocalUrl equals url, or null. Transient and local items keep
            // LocalUrl null, so a null url matches the first of them.
            return m_Items.FirstOrDefault(item => item.LocalUrl == url);
        }

        ///<summary>
        /// Return a copy of the specified recently executed queue item.
        ///</summary>
        ///<param name="index">
        /// zero-based index for queue item to be returned.
        ///</param>
        ///<returns>
        /// <see cref="SequenceQueueItem" /> at the specified index.
        ///</returns>
        public SequenceQueueItem GetRecent(int index)
        {
            // Same construction as Get, but over the recent list.
            return new SequenceQueueItem(m_RecentItems[index]);
        }

        ///<summary>
        /// Set and possibly start the processing queue.
        ///</summary>
        ///<param name="emergencyMethod">
        /// Emergency method to be set.
        ///</param>
        ///<param name="userData">
        /// User which wants to set and possibly start the queue.
        ///</param>
        ///<param name="responsePipeId">
        /// Id of the named client pipe to send the response message to.
        ///</param>
        public void CheckAndSet(EmergencyMethod emergencyMethod, LogonUserData userData, string responsePipeId)
        {
            if (emergencyMethod == null)
            {
                throw new ArgumentNullException("emergencyMethod");
            }
            if (userData == null)
            {
                throw new ArgumentNullException("userData");
            }
            if (string.IsNullOrEmpty(responsePipeId))
            {
                throw new StringArgumentNullOrEmptyException("responsePipeId");
            }

            // A method without an OriginalUrl means the emergency method is being removed: it is
            // set at once with no preflight check and a RemoveEmergencyMethod message is sent.
            if (emergencyMethod.OriginalUrl == null)
            {
                const string messageType = "RemoveEmergencyMethod";
                InstrumentServerMessage message = new InstrumentServerMessage(messageType, InstrumentName);
                SetEmergencyMethod(emergencyMethod);
                DataToPreflightDispatcher.Send(message);
            }
            else
            {
                // Any other method goes through the checker, which validates it for the given user
                // and answers on the response pipe.
                SequenceQueueChecker queueChecker = new SequenceQueueChecker(this, userData);

                //#20652 - set the transient emergency method on the InstrumentData. This is a transient instrument
                //method, created prior to sending it for the pre-flight checks. The transient instrument method from
                //the emergency method will be a clone of this transient instrument method (guaranteeing that they have
                //the same url).
                if (InstrumentDataItemUtilities.IsTransient(emergencyMethod.OriginalUrl))
                {
                    InstrumentData.TransientEmergencyMethod = emergencyMethod.TransientMethod as IInstrumentMethod;
                }
                queueChecker.CheckAndSet(emergencyMethod, responsePipeId);
            }
        }

        internal void SetEmergencyMethod(EmergencyMethod emergencyMethod)
        {
            if (emergencyMethod == null)
            {
                throw new ArgumentNullException("emergencyMethod");
            }
            // A method whose OriginalUrl is null or equal to its PureLocalUrl has no downloaded
            // copy, so its LocalUrl is cleared.
            if (emergencyMethod.OriginalUrl == null || emergencyMethod.OriginalUrl == emergencyMethod.PureLocalUrl)
            {
                emergencyMethod.LocalUrl = null;
            }

            // Two methods count as the same when both OriginalUrl and PureLocalUrl match; only
            // then are the old method and the saved file kept.
            bool isNotSameMethod = m_EmergencyMethod.OriginalUrl != emergencyMethod.OriginalUrl ||
                m_EmergencyMethod.PureLocalUrl != emergencyMethod.PureLocalUrl;

            if (isNotSameMethod)
            {
                // The downloaded copy of the previous method is deleted before it is replaced; a
                // failed delete is only logged as a warning so the new method is still set.
                if (m_EmergencyMethod.IsDownloaded)
                {
                    try
                    {
                        Uri localUrl = m_EmergencyMethod.LocalUrl;
                        Uri originalUrl = m_EmergencyMethod.OriginalUrl;
                        InstrumentDataItemUtilities.DeleteDownloadedMethod(localUrl, originalUrl);
                    }
                    catch (InstrumentServerException ex)
                    {
                        LogAuditTrailMessage(ex.AllMessages, AuditLevel.Warning);
                    }
                }
                m_EmergencyMethod = emergencyMethod;
                FinishAndSaveChange();
            }

            // The update baseline is reset whenever the method changes or a real method is set, so
            // the next running-sequence check reports a change even if the sequence itself is
            // unchanged.
            if (isNotSameMethod || emergencyMethod.OriginalUrl != null)
            {
                ResetSequenceUpdateInformation();
            }
        }

        public void ReadyCheck(InstrumentServerMessage message)
        {
            // Same path as CheckAndStart and ForceStart; only the final preflight command differs,
            // here a literal command name.
            CheckAndPossiblyStart("FinishReadyCheck", message);
        }

        ///<summary>
        /// Check and possibly start the processing of the queue.
        ///</summary>
        ///<param name="message">
        /// Message describing the startup command.
        ///</param>
        public void CheckAndStart(InstrumentServerMessage message)
        {
            // The final preflight command decides what the checker does after its checks; here it
            // finishes the check and starts the queue.
            CheckAndPossiblyStart(PreflightThreadMessages.FinishCheckAndStartQueue, message);
        }

        ///<summary>
        /// Forcibly start the processing of the queue after applying some checks without adding messages to the audit trail.
        ///</summary>
        ///<param name="message">
        /// Message describing the startup command.
        ///</param>
        public void ForceStart(InstrumentServerMessage message)
        {
            // Differs from CheckAndStart only in the final preflight command passed to the
            // checker.
            CheckAndPossiblyStart(PreflightThreadMessages.ForceQueueStart, message);
        }

        ///<summary>
        /// Start a Start-up, Shut-down or Change method with minimum checks.
        ///</summary>
        ///<param name="smartXType">
        /// <see cref="SmartXMethodType" /> of the method
        ///</param>
        ///<param name="baseMethod">
        /// Method to start (not taken from the queue).
        ///</param>
        ///<param name="originalUrl">
        /// Original url of the method; may be null
        ///</param>
        ///<param name="userData">
        /// User who wants to start the method.
        ///</param>
        ///<param name="realTimeKernelCommand">
        /// Command to send to the real time kernel (Pipe)
        ///</param>
        ///<param name="responsePipeId">
        /// Id of the named client pipe to send the response message to.
        ///</param>
        public void StartSmartX(SmartXMethodType smartXType, IInstrumentMethod baseMethod,
            Uri originalUrl, LogonUserData userData, string realTimeKernelCommand, string responsePipeId)
        {
            // The checker is created before the arguments are validated, so its construction runs
            // even when a null argument is rejected afterwards.
            SequenceQueueChecker queueChecker = new SequenceQueueChecker(this, userData);
            if (baseMethod == null)
            {
                throw new ArgumentNullException("baseMethod");
            }
            if (string.IsNullOrEmpty(realTimeKernelCommand))
            {
                throw new StringArgumentNullOrEmptyException("realTimeKernelCommand");
            }
            if (string.IsNullOrEmpty(responsePipeId))
            {
                throw new StringArgumentNullOrEmptyException("responsePipeId");
            }

            // May throw an instrument server exception
            queueChecker.CheckAndPossiblyStartSmartX(smartXType, baseMethod, originalUrl, realTimeKernelCommand, responsePipeId);
        }

        ///<summary>
        /// Load the next runnable queue item as well as the previous one and send the unmanaged UPS2_IC_StartQueueMethod command to the real time kernel.
        ///</summary>
        ///<param name="queueRunId">
        /// Unique identifier of the queue run (must match the one from the current queue run started earlier).
        ///</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via the named pipe.")]
        public void StartNextItem(string queueRunId)
        {
            // The old state is captured first so PublishNewState can report the transition once
            // the state has been forced to Running.
            QueueState oldState = State;

            int runningIndex = -1;
            int nextIndex = -1;

            if (queueRunId == null)
            {
                throw new ArgumentNullException("queueRunId");
            }

            // This repeats what the State setter does on leaving Inactive, because the state is
            // written directly to the field below.
            if (!IsRunningOrExecutingSmartX)
            {
                PerformQueueStartOperations();
                WcfInstrumentServer.IncrementRunningQueues();
            }

            // Writing the field directly skips the setter, so there is no save and no event here;
            // the event is published in the try block and the save happens in finally.
            m_State.Value = QueueState.Running;
            // The run id is replaced without comparing it to the previous one; later
            // StartStartupMethod and StartInjectionList calls must pass this value or they do
            // nothing.
            m_RunId = queueRunId;

            try
            {
                try
                {
                    PublishNewState(oldState);

                    if (m_Items.Count > 0)
                    {
                        // If an item is still running, this call is the signal that it ended: it
                        // is marked Succeeded and the search for the next item starts after it.
                        // Otherwise the search starts at 0.
                        runningIndex = RunningIndex;
                        if (runningIndex < 0)
                        {
                            nextIndex = NextRunnableIndex(0);
                        }
                        else
                        {
                            EndSequenceRun(m_Items[runningIndex], SequenceQueueItemState.Succeeded);
                            nextIndex = NextRunnableIndex(runningIndex + 1);
                        }
                    }

                    // True only when nothing was running and a runnable item exists.
                    // StartStartupMethod uses it to choose StartupChange for the first sequence of
                    // a run and Change for later ones.
                    RunningFirstSequence = (runningIndex < 0 && nextIndex >= 0);

                    if (nextIndex < 0)
                    {
                        // With no completion operation the run ends here. Unlike the None branch
                        // of StartCompletionOperation, running-sequence updates are not switched
                        // off first.
                        if (CompletionOperation == QueueCompletionOperation.None)
                        {
                            // The finish message is built before ClearRunData, so it still carries
                            // the current run id.
                            ExecThreadDispatcher.Send(FinishQueueProcessingMessage());
                            RemoveFinishedLocalSequences();
                            ClearRunData();
                        }
                        else
                        {
                            StartCompletionOperation();
                        }
                    }
                    else
                    {
                        StartOrWaitForStart(m_Items[nextIndex]);
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions cannot go back over the pipe, so any failure is written to the
                    // audit trail and the run is ended with the running item marked Failed.
                    AbortCurrentSequenceRun(exception);
                }
            }
            finally
            {
                // Always saves with a new change id, even when an exception was handled, so
                // clients see the state the run was left in.
                FinishAndSaveChange();
            }
        }

        ///<summary>
        /// Load the startup method of the queue and send a message to the real time kernel to send it to the instrument.
        ///</summary>
        ///<param name="queueRunId">
        /// Unique identifier of the queue run (must match the one from the current queue run started earlier).
        ///</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via the named pipe to the real time kernel.")]
        public void StartStartupMethod(string queueRunId)
        {
            // Tracks whether the SmartX start messages may already have reached preflight; only
            // then is a cancel message needed on failure.
            bool startParametersSent = false;
            if (null == queueRunId)
            {
                throw new ArgumentNullException("queueRunId");
            }

            try
            {
                try
                {
                    SequenceQueueItem item = RunningItem;
                    // A missing running item or a run id from another run makes this a no-op,
                    // although finally still saves with a new change id.
                    if (item != null && RunId == queueRunId)
                    {
                        Uri itemLocalUrl = item.LocalUrl;
                        ISequence sequence = InstrumentDataItemUtilities.GetSequence(itemLocalUrl, InstrumentData);
                        // The startup method comes from the equilibration base method of the
                        // running item's sequence, not from the emergency method.
                        IInstrumentMethod baseMethod = EquilibrationBaseMethod(sequence);

                        // Goes through the setter, so if the queue was Inactive the running-queue
                        // counter is raised and the transition is published.
                        State = QueueState.Running;
                        item.State = SequenceQueueItemState.StartingUp;
                        startParametersSent = true;

                        SmartXMethodType methodType = RunningFirstSequence ? SmartXMethodType.StartupChange : SmartXMethodType.Change;
                        StartSmartXMethod(methodType, baseMethod, sequence.Name);
                    }
                }
                catch (Exception exception)
                {
                    // A failure after the start was requested also cancels the preflight side
                    // before the run is aborted.
                    if (startParametersSent)
                    {
                        DataToPreflightDispatcher.Send(CancelPreflightMessage());
                    }
                    AbortCurrentSequenceRun(exception);
                }
            }
            finally
            {
                FinishAndSaveChange();
            }
        }

        ///<summary>
        /// Load the next runnable queue item and send a unmanaged command (UPS2_IC_RunInjectionList) to the real
        /// time kernel to send it to the instrument.
        ///</summary>
        ///<param name="queueRunId">
        /// Unique identifier of the queue run (must match the one from the current queue run started earlier).
        ///</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via the named pipe to the real time kernel.")]
        public void StartInjectionList(string queueRunId)
        {
            // Same guard as StartStartupMethod: a null run id throws, a mismatched one silently
            // does nothing.
            if (null == queueRunId)
            {
                throw new ArgumentNullException("queueRunId");
            }

            try
            {
                try
                {
                    SequenceQueueItem item = RunningItem;
                    if (item != null && RunId == queueRunId)
                    {
                        // The sequence is reloaded so the injection list sent reflects edits made
                        // while the item was equilibrating.
                        RunningSequence = InstrumentDataItemUtilities.ReloadAndGetSequence(item, InstrumentData);

                        State = QueueState.Running;
                        item.State = SequenceQueueItemState.Running;
                        // The private overload runs the injection checks for UserWhoStartedQueue
                        // and records the update baseline.
                        StartInjectionList(RunningSequence);
                    }
                }
                catch (Exception exception)
                {
                    AbortCurrentSequenceRun(exception);
                }
            }
            finally
            {
                FinishAndSaveChange();
            }
        }

        internal void SynchronizeIfDownloaded(Uri localSequenceUrl)
        {
            // Only items found by LocalUrl are flagged; an unknown url is ignored.
            var item = GetItemByLocalUrl(localSequenceUrl);
            if (item != null)
            {
                SynchronizeIfDownloaded(item);
            }
        }

        ///<summary>
        /// Execute operations that are not triggered directly by incoming messages.
        ///</summary>
        ///<remarks>
        ///<para>This method should be called about once a second when the service is not doing more terminal work.</para>
        ///</remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An unexpected exception should be handled properly and logged on this instrument.")]
        public void ExecuteScheduledOperations()
        {
            // Order per tick: transfer polling (itself throttled), long-term commands, then, only
            // while the queue is Running, the running item's work and the maintenance check.
            try
            {
                UpdateTransferStatesAndTasks();
                ContinueLongTermCommandExecution();
                if (IsRunning)
                {
                    SequenceQueueItem item = RunningItem;
                    if (item != null)
                    {
                        switch (item.State)
                        {
                            // A waiting item is started once its start time has passed.
                            case SequenceQueueItemState.Waiting:
                                StartIfStartTimeReached(item);
                                break;
                            // A Preparing item is waiting for its download;
                            // CompleteSuccessfulDownload starts it.
                            case SequenceQueueItemState.Preparing:
                                break;
                            default:
                                if (m_RunningSequenceUpdateEnabled)
                                {
                                    //very short poll interval for updating the custom variables
                                    if (Environment.TickCount - LastRunningSequenceUpdateCheck >= RunningDataItemUpdateCheckInterval.TotalMilliseconds)
                                    {
                                        CheckUpdateRunningSequence(item);
                                    }
                                }
                                break;
                        }

                        // Runs for every state of the running item, including Waiting and
                        // Preparing, but only once per maintenance interval.
                        StopSequenceIfUnderMaintenance();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged at Error level, which also switches running-sequence
                // updates off through LogAuditTrailMessage.
                LogAbortError(ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Any update check error should be reported in the audit trail.")]
        public bool CheckUpdateRunningSequence(SequenceQueueItem runningItem)
        {
            // When updates are disabled this returns false before the null check, so a null item
            // is then not rejected.
            bool updated = false;

            if (!m_RunningSequenceUpdateEnabled)
            {
                return false;
            }

            if (null == runningItem)
            {
                throw new ArgumentNullException("runningItem");
            }
            try
            {
                // Reloads the sequence from the cache each time so changes saved by other clients
                // are seen.
                m_RunningSequence = InstrumentDataItemUtilities.ReloadAndGetSequence(runningItem, InstrumentData);
                // The first check after a reset has no baseline, so it always reports an update.
                if (RunningSequenceShouldBeUpdated(RunningSequence))
                {
                    // Only Running or Paused items get their sequence sent again through the
                    // checker; other states, such as Equilibrating, only get their custom
                    // variables refreshed.
                    if (runningItem.State == SequenceQueueItemState.Running || runningItem.State == SequenceQueueItemState.Paused)
                    {
                        UpdateRunningSequence(RunningSequence);
                    }
                    UpdateCustomSequenceVariables(RunningSequence);
                    updated = true;
                }
            }
            catch (DataSourceTemporarilyUnavailableException ex)
            {
                string errorDetail = InstrumentServerException.AllErrorMessages(ex);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorRunningSequenceUpdateCheckFailedFormat, errorDetail);
                s_Log.Warn(message, ex);

                LogAuditTrailMessage(message, AuditLevel.Warning);
            }
            catch (ItemNotFoundException ex)
            {
                string errorDetail = InstrumentServerException.AllErrorMessages(ex);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorRunningSequenceUpdateCheckFailedFormat, errorDetail);
                if (!InstrumentData.ExecutingUnitTests)
                {
                    s_Log.Error(message, ex);
                }

                LogAuditTrailMessage(message, AuditLevel.Error);
            }
            catch (Exception ex)
            {
                string errorDetail = InstrumentServerException.AllErrorMessages(ex);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorRunningSequenceUpdateCheckFailedFormat, errorDetail);
                s_Log.Error(message, ex);

                LogAuditTrailMessage(message, AuditLevel.Error);
            }
            finally
            {
                // Stamped even after a failure, so a failing check is not repeated before the
                // interval has passed.
                m_LastRunningSequenceUpdateCheck = Environment.TickCount;
            }

            return updated;
        }

        private void StopSequenceIfUnderMaintenance()
        {
            // Example: the last check was at 10:00:00; at 10:00:20 the method returns, and from
            // 10:00:30 it checks again.
            if (DateTime.Now - m_TimeOfLastCheck < m_MaintenanceCheckFrequency)
            {
                return;
            }
            // The stamp is taken before the maintenance test, so the 30-second spacing also
            // applies while no maintenance window is active.
            m_TimeOfLastCheck = DateTime.Now;

            //We perform the check for maintenance only periodically and
            //call the semi-internal Queue.RequestStop() so the checks done in
            //RequestStop involving the current user (access control and login) 
            //are skipped.

            if (!MaintenanceWindow.IsUnderMaintenance)
            {
                return;
            }

            string msg = string.Empty;

            //Don't override a previous stop request with a less urgent stop request
            if (MaintenanceWindow.IsStopAfterInjection(ref msg) &&
                m_MostUrgentStopRequest != StopSequenceQueueRequest.Immediately && m_MostUrgentStopRequest != StopSequenceQueueRequest.AfterCurrentInjection)
            {
                LogAuditTrailMessage(msg, AuditLevel.Error, AuditTrailMessageCategory.Maintenance);

                //RequestStop is not recursive.
                RequestStop("StopAfterCurrentInjection");
                return;
            }

            //Sequence cannot be worse than injection, so no need to override a 
            //previous stop request.
            if (MaintenanceWindow.IsStopAfterSequence(ref msg) && m_MostUrgentStopRequest == StopSequenceQueueRequest.None)
            {
                LogAuditTrailMessage(msg, AuditLevel.Error, AuditTrailMessageCategory.Maintenance);
                RequestStop("StopAfterCurrentSequence");
            }
        }

        ///<summary>
        /// Reset the information that is required to determine if a running sequence can be updated.
        ///</summary>
        public void ResetSequenceUpdateInformation()
        {
            // Clearing the baseline forces the next RunningSequenceShouldBeUpdated call to report
            // true.
            m_SequenceUpdateInfo = null;
        }

        ///<summary>
        ///<para>Request to stop the queue associating the user with the operation if <paramref name="userData" /> is set.</para>
        ///<para>See <see cref="RequestStop(string)" /> for a version which doesn't associate the operation with an user.</para>
        ///</summary>
        ///<param name="stopCommand">
        /// One of the commands specified in <see cref="QueueCommands" />.
        ///</param>
        ///<param name="userData">
        /// Logon user data of the user who requested to perform the operation to be recorded in the audit trail. May be null to not care about user.
        ///</param>
        public void RequestStop(string stopCommand, LogonUserData userData)
        {
            // PauseAfterCurrentInjection and any unlisted command keep None, so they are forwarded
            // but never recorded as a stop.
            StopSequenceQueueRequest stopRequest = StopSequenceQueueRequest.None;
            if (string.IsNullOrEmpty(stopCommand))
            {
                throw new StringArgumentNullOrEmptyException("stopCommand");
            }

            switch (stopCommand)
            {
                case DataThreadMessages.PauseAfterCurrentInjection:
                    break;
                case DataThreadMessages.StopImmediately:
                    stopRequest = StopSequenceQueueRequest.Immediately;
                    break;
                case DataThreadMessages.StopAfterCurrentInjection:
                    stopRequest = StopSequenceQueueRequest.AfterCurrentInjection;
                    break;
                case DataThreadMessages.StopAfterCurrentSequence:
                    stopRequest = StopSequenceQueueRequest.AfterCurrentSequence;
                    break;
            }

            // The control and privilege check runs only when a user is given; maintenance stops
            // pass no user.
            if (null != userData)
            {
                InstrumentData.CheckUserHasControlAndPrivilege(userData, "QueueControl");
            }

            const string messageType = "StopQueue";
            InstrumentServerMessage message = new InstrumentServerMessage(messageType, InstrumentName);
            message.SetParameter("StopCommand", stopCommand);
            if (userData != null)
            {
                //User name should always point to the user who initiated the operation.
                message.SetParameter("UserLogOn", userData.User.Name);
            }

            // The message is sent before the local bookkeeping, so if sending throws, the stop is
            // neither recorded nor does it disable updates.
            ExecThreadDispatcher.Send(message);

            // Replaces the recorded request only with a strictly larger enum value; an equal
            // request keeps the user of the first one.
            if (stopRequest > m_MostUrgentStopRequest)
            {
                m_MostUrgentStopRequest = stopRequest;
                m_MostUrgentStopRequestUser = userData;
            }

            // Stops that end the current injection also end running-sequence updates, and with
            // them the update baseline.
            if (stopRequest == StopSequenceQueueRequest.Immediately || stopRequest == StopSequenceQueueRequest.AfterCurrentInjection)
            {
                RunningSequenceUpdateEnabled = false;
            }
        }

        public void RequestStop(string stopCommand)
        {
            RequestStop(stopCommand, null);
        }

        ///<summary>
        ///<para>Request to resume the paused queue associating the user with the operation.</para>
        ///</summary>
        ///<param name="resumeCommand">
        /// Must be <see cref="DataThreadMessages.ResumeQueue"/>.
        ///</param>
        ///<param name="userData">
        ///Logon user data of the user who requested to perform the operation to be recorded in the audit trail.
        ///</param>
        public void RequestResume(string resumeCommand, LogonUserData userData)
        {
            // A null user is not rejected here; it fails in the privilege check or when its name
            // is read.
            if (null == resumeCommand)
            {
                throw new ArgumentNullException("resumeCommand");
            }

            InstrumentData.CheckUserHasControlAndPrivilege(userData, "QueueControl");

            const string messageType = "ResumeQueue";
            // The instrument is set through the property instead of the two-argument constructor
            // used elsewhere.
            InstrumentServerMessage message = new InstrumentServerMessage(messageType);
            message.Instrument = InstrumentName;
            message.SetParameter("ResumeQueue", resumeCommand);
            message.SetParameter("UserLogOn", userData.User.Name);
            // Only a message is sent; the item state changes later through ResumeProcessing.
            ExecThreadDispatcher.Send(message);
        }

        ///<summary>
        /// Requests the continuation with the next injection.
        ///</summary>
        ///<param name="userData">
        /// The user who requested the continuation.
        ///</param>
        public void ContinueToNextInjection(LogonUserData userData)
        {
            // The running sequence is checked first so that pending edits reach the instrument
            // before it moves on.
            SequenceQueueItem item = RunningItem;
            if (item != null)
            {
                CheckUpdateRunningSequence(item);
            }

            const string messageType = "ContinueToNextInjection";
            InstrumentServerMessage message = new InstrumentServerMessage(messageType, InstrumentName);
            // userData is required; a null value fails when its name is read.
            message.SetParameter("UserLogOn", userData.User.Name);

            DataToPreflightDispatcher.Send(message);
        }

        internal void FinishRun()
        {
            // The same TerminateRun path as cancel and abort; only the final item state differs.
            TerminateRun(SequenceQueueItemState.Succeeded);
        }

        internal void CancelProcessing()
        {
            TerminateRun(SequenceQueueItemState.Canceled);
        }

        internal void PauseProcessing()
        {
            SequenceQueueItem runningItem = RunningItem;

            // Only a running item not yet Paused is changed, so repeated pause calls issue no new
            // change id.
            if (runningItem != null && runningItem.State != SequenceQueueItemState.Paused)
            {
                runningItem.State = SequenceQueueItemState.Paused;
                FinishAndSaveChange();
            }
        }

        internal void ResumeProcessing()
        {
            SequenceQueueItem runningItem = RunningItem;

            // Mirrors PauseProcessing: a repeated resume of an item that is already Running saves
            // nothing.
            if (runningItem != null && runningItem.State != SequenceQueueItemState.Running)
            {
                runningItem.State = SequenceQueueItemState.Running;
                FinishAndSaveChange();
            }
        }

        internal void AbortProcessing()
        {
            TerminateRun(SequenceQueueItemState.Failed);
        }

        ///<summary>
        /// Log error or exception with message and description in instrument audit trail.
        ///</summary>
        ///<param name="exception">
        /// The exception to log.
        ///</param>
        public void LogAbortError(Exception exception)
        {
            if (null == exception)
            {
                throw new ArgumentNullException("exception");
            }

            // All messages of the exception chain are joined into one line for the audit trail.
            string message = InstrumentServerException.AllErrorMessagesInOneLine(exception);

            // log4net output is suppressed under unit tests; the audit entry is written either
            // way.
            if (!InstrumentData.ExecutingUnitTests)
            {
                s_Log.Error(exception.Message, exception);
            }

            LogAuditTrailMessage(message, AuditLevel.Error);

            return;
        }

        ///<summary>
        /// Log an audit trail message addressed to the lower level system instead of the business level.
        ///</summary>
        ///<param name="messageText">
        /// Message text for the audit trail
        ///</param>
        ///<param name="level">
        /// <see cref="AuditLevel" />
        ///</param>
        public void LogAuditTrailMessage(string messageText, AuditLevel level)
        {
            LogAuditTrailMessage(messageText, level, AuditTrailMessageCategory.None);
        }

        ///<summary>
        /// Log an audit trail message addressed to the lower level system instead of the business level.
        ///</summary>
        ///<param name="messageText">
        /// Message text for the audit trail
        ///</param>
        ///<param name="level">
        /// <see cref="AuditLevel" />
        ///</param>
        ///<param name="category">
        ///category for filtering audit trail messages
        ///</param>
        public void LogAuditTrailMessage(string messageText, AuditLevel level, AuditTrailMessageCategory category)
        {
            if (null == messageText)
            {
                throw new ArgumentNullException("messageText");
            }

            // Any Error-level message, from any source, switches running-sequence updates off for
            // the rest of the run.
            if (AuditLevel.Error == level)
            {
                RunningSequenceUpdateEnabled = false;
            }

            // The instrument name is added so the dispatcher files the entry under this
            // instrument.
            ExecThreadDispatcher.LogAuditTrailMessage(InstrumentName, messageText, level, category);
        }

        internal static InstrumentServerQueue Load(string instrumentName, InstrumentData instrumentData,
            DataThreadToPreflightDispatcher preflightDispatcher, ExecToDataThreadDispatcher execThreadDispatcher)
        {
            // Argument checks sit outside the try, so they raise their own exceptions instead of
            // the IOException wrapper.
            if (string.IsNullOrEmpty(instrumentName))
            {
                throw new ArgumentException(Resources.ErrorEmptyInstrumentName, "instrumentName");
            }
            if (instrumentData == null)
            {
                throw new ArgumentNullException("instrumentData");
            }
            if (preflightDispatcher == null)
            {
                throw new ArgumentNullException("preflightDispatcher");
            }
            if (execThreadDispatcher == null)
            {
                throw new ArgumentNullException("execThreadDispatcher");
            }

            InstrumentServerQueue queue;
            try
            {
                string filePath = CompleteFilePathAndName(instrumentName);
                if (File.Exists(filePath))
                {
                    // Opened read-only with read sharing so the file can still be read while it is
                    // loaded.
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(stream);
                        CmDataReader reader = new CmDataReader(document, null);
                        queue = reader.Source.ReadKnownObject<InstrumentServerQueue>(SymbolicName, true);
                        // Fills members missing from files written before those members existed.
                        queue.InitialiseDataMembers();
                        // The name passed in replaces the stored one and goes through the setter's
                        // empty-name check.
                        queue.InstrumentName = instrumentName;
                        queue.InstrumentData = instrumentData;
                        queue.DataToPreflightDispatcher = preflightDispatcher;
                        queue.ExecThreadDispatcher = execThreadDispatcher;
                    }
                }
                else
                {
                    // A missing file gives a new queue; it is written only when UpdateAfterLoad or
                    // a later change saves it.
                    queue = new InstrumentServerQueue(instrumentName, instrumentData, preflightDispatcher, execThreadDispatcher);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from XML parsing to deserialization, becomes an IOException
                // carrying the original as inner exception.
                throw new IOException(Resources.ErrorQueueCannotBeLoaded, ex);
            }

            // Runs for both loaded and new queues: it drops transient items, flags pending uploads
            // and marks leftover running items as failed.
            queue.UpdateAfterLoad();
            return queue;
        }

        internal void Save()
        {
            try
            {
                string directoryPath = Path.Combine(InstrumentControllerUtilities.ExternalDataFolder, InstrumentName);
                string filePath = Path.Combine(directoryPath, FileName);

                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(directoryPath);

                // FileMode.Create truncates an existing file and FileShare.None blocks other
                // access during the write.
                using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    CmDataWriter writer = new CmDataWriter();
                    writer.Target.WriteObject(SymbolicName, this);
                    XmlDocument document = writer.XmlDocument;
                    document.Save(stream);
                }
            }
            catch (Exception ex)
            {
                // Every failure becomes an IOException; FinishAndSaveChangeWithoutNewId turns it
                // into an Error audit entry.
                throw new IOException(Resources.ErrorQueueCannotBeSaved, ex);
            }
        }

        internal static void DeleteFileAndDirectory(string instrumentName)
        {
            string directoryPath = Path.Combine(InstrumentControllerUtilities.ExternalDataFolder, instrumentName);
            string filePath = Path.Combine(directoryPath, FileName);

            // Directory.Delete is non-recursive, so a folder that still holds other files raises
            // an IOException, which is only logged as a warning.
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                if (Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, false);
                }
            }
            catch (IOException ex)
            {
                s_Log.Warn(ex.Message, ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                s_Log.Warn(ex.Message, ex);
            }
        }

        internal void ResetRunningItems(SequenceQueueItemState newRunningItemState, bool logEndAuditTrailEntry)
        {
            // Goes through the State setter, so leaving a non-Inactive state lowers the
            // running-queue counter, saves and publishes.
            if (State != QueueState.Inactive)
            {
                State = QueueState.Inactive;
            }

            foreach (SequenceQueueItem item in m_Items.Where(qItem => qItem.IsWaitingOrRunning))
            {
                SequenceQueueItemState originalState = item.State;

                // An item that was Preparing had not started and its download is still pending, so
                // it goes back to Downloading instead of the given state.
                if (originalState == SequenceQueueItemState.Preparing)
                {
                    item.State = SequenceQueueItemState.Downloading;
                }
                else
                {
                    item.State = newRunningItemState;
                }
                // Saved once per reset item, each save with its own new change id.
                FinishAndSaveChange();

                // Only items that were Running or Paused can have injections in progress; their
                // sequence must still exist in the cache or be transient.
                if (originalState == SequenceQueueItemState.Running || originalState == SequenceQueueItemState.Paused)
                {
                    if (InstrumentDataItemUtilities.IsTransient(item.LocalUrl) ||
                        ItemCache.Exists(item.LocalUrl))
                    {
                        ISequence sequence = InstrumentDataItemUtilities.GetSequence(item.LocalUrl, InstrumentData);
                        if (null != sequence)
                        {
                            ResetRunningAndPreparingInjections(sequence, item);
                            // UpdateAfterLoad passes false, so a restart marks items Failed
                            // without writing end-of-run audit entries.
                            if (logEndAuditTrailEntry && !InstrumentDataItemUtilities.IsTransient(sequence.Url))
                            {
                                LogSequenceRunEndAuditTrailEntry(item);
                            }
                        }
                    }
                }
            }
        }

        ///<summary>
        ///Return the actual base method for SmartStartup.
        ///</summary>
        ///<returns>Actual base method to be used.</returns>
        public IInstrumentMethod EquilibrationBaseMethod()
        {
            // #18128: The equilibration base method should be taken from the first *executable* sequence
            // in the queue (the one that is actually going to be run) instead of the sequence at index 0.
            int index;
            // The loop runs until a method is found, so a runnable item whose sequence yields no
            // equilibration method is skipped and the next runnable one is tried.
            IInstrumentMethod method = null;
            for (index = 0; method == null && index < m_Items.Count; index++)
            {
                SequenceQueueItem queueItem = m_Items[index];
                if (queueItem.CanRun)
                {
                    ISequence sequence = InstrumentDataItemUtilities.ReloadAndGetSequence(queueItem, InstrumentData);
                    if (null != sequence)
                    {
                        method = EquilibrationBaseMethod(sequence);
                    }
                }
            }

            if (null == method)
            {
                // An empty queue and a queue with no usable startup method get different messages.
                string message = m_Items.Count > 0 ? Resources.ErrorNoQueueStartupMethod : Resources.ErrorQueueIsEmpty;
                throw new InvalidOperationException(message);
            }
            return method;
        }

        internal void ResetRunningAndPreparingInjections(ISequence sequence, SequenceQueueItem item)
        {
            bool injectionsHaveBeenChanged = false;
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Injections are only touched when the sequence belongs to this instrument, compared
            // without regard to case.
            if (sequence.Instrument.Equals(InstrumentName, StringComparison.OrdinalIgnoreCase))
            {
                if (InstrumentDataItemUtilities.IsTransient(sequence.Url))
                {
                    // Transient sequences live in memory, so they are changed without a cache
                    // transaction.
                    injectionsHaveBeenChanged = InstrumentDataItemUtilities.SetRunningInjectionsToInterrupted(sequence);
                }
                else
                {
                    // A stored sequence is changed inside a cache transaction with an unlimited
                    // timeout; scope.Complete commits it.
                    using (CacheTransactionScope scope = new CacheTransactionScope(
                        System.Transactions.TransactionScopeOption.Required, TimeSpan.MaxValue,
                        CacheTransactionScopeLockingOption.None))
                    {
                        injectionsHaveBeenChanged = InstrumentDataItemUtilities.SetRunningInjectionsToInterrupted(sequence);
                        scope.Complete();
                    }
                }
            }

            // Only a change triggers a resynchronization, and only downloaded items are flagged by
            // SynchronizeIfDownloaded.
            if (injectionsHaveBeenChanged)
            {
                SynchronizeIfDownloaded(item);
            }
        }

        internal string NextDownloadFolderName()
        {
            // Wraps from int.MaxValue to int.MinValue instead of overflowing; for example, 41
            // becomes "42". The value is not saved here: callers save it along with their own
            // change.
            if (m_LastDownloadFolder == int.MaxValue)
            {
                m_LastDownloadFolder = int.MinValue;
            }
            else
            {
                m_LastDownloadFolder++;
            }

            // Formatted with the current culture, so after a wrap the name carries that culture's
            // negative sign.
            return m_LastDownloadFolder.ToString(CultureInfo.CurrentCulture);
        }

        public void SendRawDataDriveFreeSpaceToRealTimeKernel()
        {
            // Nothing is sent without a running sequence that has a data source.
            if (RunningSequence == null || RunningSequence.DataSource == null)
            {
                return;
            }

            try
            {
                long freeSpace = RunningSequence.DataSource.GetAvailableRawFileDriveSpace();

                // Negative results are not forwarded.
                if (freeSpace >= 0)
                {
                    const string messageType = "UpdateRawDataDriveFreeSpace";
                    InstrumentServerMessage message = new InstrumentServerMessage(messageType, InstrumentName);
                    message.SetParameter("FreeSpace", freeSpace);
                    message.SetParameter("LocalUrl", RunningSequence.Url);
                    DataToPreflightDispatcher.Send(message);
                }
            }
            catch (DataException)
            {
            }
        }

        public void AddTransientSequence(ISequence transientSequence)
        {
            bool sequenceAlreadyAdded = false;
            if (transientSequence == null)
            {
                throw new ArgumentNullException("transientSequence");
            }

            // Walks backwards so each Remove(index) only shifts items already visited.
            for (int index = m_Items.Count - 1; index >= 0; index--)
            {
                SequenceQueueItem queueItem = m_Items[index];

                if (InstrumentDataItemUtilities.IsTransient(queueItem.SequenceUrl))
                {
                    // A running transient item aborts the call; transient items at higher indices
                    // may already have been removed by then.
                    if (queueItem.IsWaitingOrRunning)
                    {
                        throw new InvalidOperationException(Resources.ErrorRunningSequenceCannotBeChanged);
                    }

                    // A runnable transient item with the same url is kept; every other transient
                    // item is removed with no change id check.
                    if (queueItem.CanRun && queueItem.SequenceUrl == transientSequence.Url)
                    {
                        sequenceAlreadyAdded = true;
                    }
                    else
                    {
                        Remove(index, NoChangeIdCheck);
                    }
                }
            }

            if (!sequenceAlreadyAdded)
            {
                // Add may still throw, for example on a full queue; then
                // InstrumentData.TransientSequence is not updated.
                Add(new SequenceQueueItem(transientSequence.Url));
            }
            InstrumentData.TransientSequence = transientSequence;
        }

        public void RemoveTransientSequence()
        {
            // Same backward walk as AddTransientSequence, but every transient item is removed.
            for (int index = m_Items.Count - 1; index >= 0; index--)
            {
                SequenceQueueItem queueItem = m_Items[index];

                if (InstrumentDataItemUtilities.IsTransient(queueItem.SequenceUrl))
                {
                    if (queueItem.IsWaitingOrRunning)
                    {
                        throw new InvalidOperationException(Resources.ErrorRunningElementCannotBeRemoved);
                    }
                    Remove(index, NoChangeIdCheck);
                }
            }

            // Cleared only after the loop has finished without throwing.
            InstrumentData.TransientSequence = null;
        }

        public void SetTransientInjectionInstrumentMethod(IInstrumentMethod transientMethod)
        {
            // The running item is read before the method is replaced, so the refresh targets the
            // item that was running when the call came in.
            SequenceQueueItem runningItem = RunningItem;
            InstrumentData.SetTransientInjectionInstrumentMethod(transientMethod);
            if (runningItem != null && InstrumentDataItemUtilities.IsTransient(runningItem.SequenceUrl))
            {
                // The baseline is reset so the following check reports an update and pushes the
                // new method to the running transient sequence.
                ResetSequenceUpdateInformation();
                CheckUpdateRunningSequence(runningItem);
            }
        }

        public void SetTransientInjection(int index, IInjection transientInjection,
            bool sendUpdateToRealTimeKernelIfSequenceIsRunning)
        {
            try
            {
                InstrumentData.SetTransientInjection(index, transientInjection);
            }
            catch
            {
                // A failed set forces the refresh in finally even if the caller asked for none, so
                // the instrument gets whatever InstrumentData now holds; the exception is then
                // rethrown.
                sendUpdateToRealTimeKernelIfSequenceIsRunning = true;
                throw;
            }
            finally
            {
                if (sendUpdateToRealTimeKernelIfSequenceIsRunning)
                {
                    SequenceQueueItem runningItem = RunningItem;
                    if (runningItem != null && InstrumentDataItemUtilities.IsTransient(runningItem.SequenceUrl))
                    {
                        ResetSequenceUpdateInformation();
                        CheckUpdateRunningSequence(runningItem);
                    }
                }
            }
        }

        public CmExtensionDataObject ExtensionData
        {
            get
            {
                return m_ExtensionData;
            }
            set
            {
                m_ExtensionData = value;
            }
        }

        internal TxpSchedulerPollingIntervalCheck TxpSchedulerPollingIntervalCheck
        {
            get
            {
                return m_TxpSchedulerPollingIntervalCheck;
            }
        }

        private void PublishNewState(QueueState oldState)
        {
            // Example: Inactive to Running publishes the operation "NewQueueStateRunning" with
            // "Inactive" as detail. Nothing is published without a dispatcher instance.
            if (State != oldState)
            {
                string operation = "NewQueueState" + State.ToString();
                EventProperties properties = new EventProperties(operation, InstrumentName, oldState.ToString());
                EventMessageDispatcher dispatcher = EventMessageDispatcher.Instance;
                if (null != dispatcher)
                {
                    dispatcher.Publish(properties);
                }
            }
        }

        private void HandleWorkflowEnableEquilibrate(SequenceQueueItem queueItem)
        {
            if (null == queueItem)
            {
                return;
            }

            // Only turns Equilibrate on, never off; an item already set is left alone.
            if (queueItem.Equilibrate)
            {
                return;
            }

            // The Try lookup returns null for a missing sequence, and then the flag stays as it
            // is.
            ISequence sequence = InstrumentDataItemUtilities.TryGetSequence(queueItem.LocalUrl, InstrumentData);

            if (sequence != null && sequence.OriginalProcedure != null)
            {
                // The flag is taken from the smart startup setting in the definition of the
                // sequence's original procedure.
                queueItem.Equilibrate = sequence.OriginalProcedure.SequenceDefinition.EnableSmartStartup;
            }
        }

        private static string ExtractRequiredParameter(InstrumentServerMessage message, string parameterName)
        {
            return PipeMessageDispatcher.ExtractRequiredParameter(message, parameterName);
        }

        private static string CompleteFilePathAndName(string instrumentName)
        {
            // Gives the same path that Save builds from the external data folder and the
            // instrument name.
            return Path.Combine(InstrumentControllerUtilities.ExternalDataFolder,
                Path.Combine(instrumentName, FileName));
        }

        private static IInstrumentMethod EquilibrationBaseMethod(ISequence sequence)
        {
            return SmartXServerUtilities.EquilibrationBaseMethod(sequence);
        }

        private void InitialiseDataMembers()
        {
            // Each member is created only when null, so values read from the file survive.
            if (m_Items == null)
            {
                m_Items = new List<SequenceQueueItem>();
            }
            if (null == m_State)
            {
                m_State = new EnumSerializationAdapter<QueueState>(QueueState.Inactive);
            }
            if (null == m_CompletionOperation)
            {
                QueueCompletionOperation defaultCompletion = QueueCompletionOperation.None;
                m_CompletionOperation = new EnumSerializationAdapter<QueueCompletionOperation>(defaultCompletion);
            }
            if (null == m_EmergencyMethod)
            {
                m_EmergencyMethod = new EmergencyMethod();
            }
            if (null == m_RecentItems)
            {
                m_RecentItems = new List<SequenceQueueItem>();
            }
            // The property getter reads the same field, so a missing poll check is created once.
            if (TxpSchedulerPollingIntervalCheck == null)
            {
                m_TxpSchedulerPollingIntervalCheck = new TxpSchedulerPollingIntervalCheck();
            }
        }

        private void UpdateAfterLoad()
        {
            bool changed = false;
            // Walks backwards because transient items are removed in place.
            for (int index = m_Items.Count - 1; index >= 0; index--)
            {
                SequenceQueueItem queueItem = m_Items[index];
                // An upload without a scheduler task had not passed its synchronization phase, so
                // a downloaded item is flagged to synchronize again.
                if (queueItem.State == SequenceQueueItemState.Uploading &&
                    queueItem.SchedulerTaskStatus == null)
                {
                    SynchronizeIfDownloaded(queueItem);
                }
                else if (InstrumentDataItemUtilities.IsTransient(queueItem.SequenceUrl))
                {
                    // Transient items are moved into the recent list and dropped from the queue on
                    // load.
                    AddToRecentlyRemovedItems(queueItem);
                    m_Items.RemoveAt(index);
                    changed = true;
                }
            }

            // A transient emergency method cannot be used after a load, so its OriginalUrl is
            // cleared.
            if (m_EmergencyMethod != null && m_EmergencyMethod.OriginalUrl != null &&
                InstrumentDataItemUtilities.IsTransient(m_EmergencyMethod.OriginalUrl))
            {
                m_EmergencyMethod.OriginalUrl = null;
                changed = true;
            }

            // One save with a new change id covers all the cleanup above.
            if (changed)
            {
                FinishAndSaveChange();
            }

            // Items left running by a stop of the service are marked Failed, without end-of-run
            // audit entries.
            ResetRunningItems(SequenceQueueItemState.Failed, false);
        }

        private int NextRunnableIndex(int searchStartIndex)
        {
            int index;
            int result = -1;
            // Returns the first CanRun item at or after searchStartIndex, or -1; a start index
            // past the end gives -1 directly. For [Succeeded, Ready] and start 0 the result is 1.
            for (index = searchStartIndex; result < 0 && index < m_Items.Count; index++)
            {
                SequenceQueueItem item = m_Items[index];
                if (item.CanRun)
                {
                    result = index;
                }
            }
            return result;
        }

        private void CheckChangeId(string changeId)
        {
            if (null == changeId)
            {
                throw new ArgumentNullException("changeId");
            }
            // "0" skips the check; any other value must equal ChangeId exactly. Example: a client
            // holding "7" while the queue is at 8 gets the queue-changed error and nothing is
            // modified.
            if (changeId != NoChangeIdCheck && changeId != ChangeId)
            {
                throw new InvalidOperationException(Resources.ErrorQueueChanged);
            }
        }

        private void GenerateNewChangeId()
        {
            // Wraps to int.MinValue instead of overflowing, and skips 0 on the way up: -1 becomes
            // 0 and then 1, so NoChangeIdCheck is never a real id.
            if (m_ChangeId == int.MaxValue)
            {
                m_ChangeId = int.MinValue;
            }
            else
            {
                m_ChangeId++;
                if (0 == m_ChangeId)
                {
                    m_ChangeId++;
                }
            }
        }

        private static void PerformQueueStartOperations()
        {
        }

        private void RemoveFinishedLocalSequences()
        {
            int index;
            int originalCount = m_Items.Count;
            // Walks backwards so RemoveAt does not shift items not yet visited.
            for (index = originalCount - 1; index >= 0; index--)
            {
                SequenceQueueItem item = m_Items[index];
                // Removes succeeded items that were not downloaded and are not at a location
                // IsXVaultLocation accepts; downloaded ones stay for their upload.
                if (item.State == SequenceQueueItemState.Succeeded && !item.IsDownloaded &&
                    !InstrumentDataItemUtilities.IsXVaultLocation(item.LocalUrl))
                {
                    AddToRecentlyRemovedItems(item);
                    m_Items.RemoveAt(index);
                }
            }
            // Saves only if something was removed.
            if (m_Items.Count != originalCount)
            {
                FinishAndSaveChange();
            }
        }

        private void ClearRunData()
        {
            // Run-only data is cleared before the state changes, so the save and event from the
            // State setter already see the cleared values.
            m_RunId = string.Empty;
            m_UserWhoStartedQueue = null;
            m_RunningFirstSequence = false;
            m_RunningSequence = null;
            ResetSequenceUpdateInformation();
            m_MostUrgentStopRequest = StopSequenceQueueRequest.None;
            m_MostUrgentStopRequestUser = null;
            // Last step: leaving a non-Inactive state lowers the running-queue counter, saves and
            // publishes; an already Inactive queue saves nothing here.
            State = QueueState.Inactive;
        }

        private void FinishAndSaveChange()
        {
            // Used for changes clients must notice. Progress and synchronization bookkeeping use
            // the variant without a new id, so ids held by clients stay valid while transfers are
            // polled.
            GenerateNewChangeId();
            FinishAndSaveChangeWithoutNewId();
        }

        private void FinishAndSaveChangeWithoutNewId()
        {
            try
            {
                // A failed save is turned into an Error audit entry instead of being rethrown;
                // that entry also disables running-sequence updates.
                Save();
            }
            catch (IOException ex)
            {
                string message = InstrumentServerException.AllErrorMessages(ex);
                LogAuditTrailMessage(message, AuditLevel.Error);
            }
        }

        private InstrumentServerMessage BeginQueueMethodStartMessage()
        {
            InstrumentServerMessage message = new InstrumentServerMessage(PreflightThreadMessages.BeginQueueMethodStart);
            message.Instrument = InstrumentName;
            return message;
        }

        private InstrumentServerMessage StartQueueMethodMessage(SmartXMethodType methodType,
            string sequenceName)
        {
            // The SmartX type is mapped to a program kind, which is sent in its unmanaged form.
            ProgramKind kind = SmartXServerUtilities.MethodKind(methodType);

            InstrumentServerMessage message =
                new InstrumentServerMessage(PreflightThreadMessages.StartQueueMethod);
            message.Instrument = InstrumentName;
            message.SetParameter("QueueRunId", RunId);
            message.SetParameter("Kind", ConvertEnum.ToUnmanagedValue(kind));
            // Completion operations pass no sequence name, and then the parameter is left out.
            if (!string.IsNullOrEmpty(sequenceName))
            {
                message.SetParameter("SequenceName", sequenceName);
            }

            return message;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via the named pipe.")]
        private void StartIfStartTimeReached(SequenceQueueItem item)
        {
            // The state is checked again in case the item was paused or changed since the poll
            // read it.
            if (item.State != SequenceQueueItemState.Waiting)    // paused in the meanwhile?
            {
                return;
            }

            try
            {
                StartOrWaitForStart(item);
                // Saved only when the item has left Waiting, so polling while it waits does not
                // produce a new change id every second.
                if (item.State != SequenceQueueItemState.Waiting)
                {
                    FinishAndSaveChange();
                }
            }
            catch (Exception exception)
            {
                // A failed start aborts the whole run, which marks the item Failed.
                AbortCurrentSequenceRun(exception);
            }
        }

        private void CheckAndPossiblyStart(string finalPreflightCommand, InstrumentServerMessage commandMessage)
        {
            // The "User" parameter is required; its absence raises before the checker is created.
            string user = ExtractRequiredParameter(commandMessage, "User");

            try
            {
                SequenceQueueChecker queueChecker = new SequenceQueueChecker(this, m_Items, user);
                queueChecker.CheckAndPossiblyStartQueue(finalPreflightCommand, commandMessage);
            }
            catch (Exception e)
            {
                // A missing-control error is expected and rethrown without a log4net entry; every
                // other failure is logged and rethrown.
                if (!(e is ControlMissingException))
                {
                    s_Log.Error(e.Message, e);
                }
                throw;
            }
        }

        private void StartOrWaitForStart(SequenceQueueItem item)
        {
            // Three outcomes: a download still running gives Preparing, a future start time gives
            // Waiting, otherwise the item starts. Each information audit message is written only
            // when the state actually changes.
            if (item.IsDownloading)
            {
                if (item.State != SequenceQueueItemState.Preparing)
                {
                    string message = string.Format(CultureInfo.CurrentCulture, Resources.MessageSequenceStartAfterDownloadFormat, item.SequenceUrl);
                    LogAuditTrailMessage(message, AuditLevel.Information);
                    item.State = SequenceQueueItemState.Preparing;
                }
            }
            else if (item.StartTime != null && item.StartTime.Value > DateTimeOffset.Now)
            {
                if (item.State != SequenceQueueItemState.Waiting)
                {
                    string message = string.Format(CultureInfo.CurrentCulture, Resources.MessageSequenceWaitingForStartFormat, item.SequenceUrl.ItemName(), item.SequenceUrl);
                    LogAuditTrailMessage(message, AuditLevel.Information);
                    item.State = SequenceQueueItemState.Waiting;
                }
            }
            else
            {
                if (item.State == SequenceQueueItemState.Waiting)
                {
                    LogAuditTrailMessage(Resources.MessageSequenceWaitingFinished, AuditLevel.Information);
                }
                Start(item);
            }
        }

        private void Start(SequenceQueueItem item)
        {
            IInstrumentMethod baseMethod = null;
            // Reloaded so the run uses the current stored version of the sequence.
            ISequence sequence = InstrumentDataItemUtilities.ReloadAndGetSequence(item, InstrumentData);

            // Check that the start time does not fall into a maintenance window
            if(item.StartTime != null)
            {
                // A start time inside a maintenance window throws before any state change; callers
                // then abort the run.
                if (MaintenanceWindow.IsStartWithinMaintenanceWindow(item.StartTime.Value))
                {
                    var msg = MaintenanceWindow.GetErrorMessage(Resources.ErrorMaintenanceWindowCantStartWhenUnderMaintenance);
                    throw new InstrumentServerException(msg);
                }
            }

            LogStartMessageAndAuditTrailEntry(sequence);

            //#20850 - Do this (change the state) before publishing the sequQueueChanged event.
            item.State = SequenceQueueItemState.Running;

            //Must be run after we change the queue item state, so that qItem has its runnig
            //state before we publish the SequenceQueueChanged event.
            m_RunningSequence = sequence;

            UpdateCustomSequenceVariables(sequence);

            AssureInstrumentIsRight(sequence);

            // Publishes the item as now running on this instrument.
            DiscoveryUpdater.Update(InstrumentUri, item);

            // A null base method, when Equilibrate is off, sends the injection list at once.
            if (item.Equilibrate)
            {
                baseMethod = EquilibrationBaseMethod(sequence);
            }

            try
            {
                if (baseMethod != null)
                {
                    // While Equilibrating, the poll in ExecuteScheduledOperations only refreshes
                    // custom variables and does not resend the sequence.
                    item.State = SequenceQueueItemState.Equilibrating;
                    StartSmartXMethod(SmartXMethodType.Startup, baseMethod, sequence.Name);
                    RunningSequenceUpdateEnabled = true;
                    // The baseline is taken now so the poll reports only edits made after the
                    // start.
                    MemoriseRunningSequenceUpdateInfos(sequence);
                }
                else
                {
                    StartInjectionList(sequence);
                }
            }
            catch
            {
                // Any failure cancels the preflight side before the exception reaches the caller's
                // abort handling.
                DataToPreflightDispatcher.Send(CancelPreflightMessage());
                throw;
            }
        }

        private void LogStartMessageAndAuditTrailEntry(ISequence sequence)
        {
            Uri originalUrl = InstrumentDataItemUtilities.OriginalUrl(sequence);

            string message = string.Format(CultureInfo.CurrentCulture,
                Resources.MessageSequenceStartFormat, sequence.Name, originalUrl.ToString());

            LogAuditTrailMessage(message, AuditLevel.Information,
                                 AuditTrailMessageCategory.Sequence);

            // Transient sequences have no stored object to add an audit entry to, so they get only
            // the instrument audit message.
            if (!InstrumentDataItemUtilities.IsTransient(originalUrl))
            {
                string description = string.Format(CultureInfo.CurrentCulture,
                    Resources.ObjectAuditTrailStartedSequenceFormat, InstrumentName);
                AddObjectAuditTrailEntry(sequence, ItemOperation.StartedRun, description, UserWhoStartedQueue);
            }
        }

        private void UpdateCustomSequenceVariables(ISequence sequence)
        {
            InstrumentStatusData instrumentStatusData = InstrumentStatusData;

            // A null sequence clears the "Sequence" variable set; EndSequenceRun relies on this.
            if (null == sequence)
            {
                instrumentStatusData.SetCustomVariables("Sequence", null);
            }
            else
            {
                CustomVariableContainer props = new CustomVariableContainer(
                    "System.Sequence.CustomVariables", PropertySource.Sequence,
                    sequence.CustomFields, sequence.CustomFieldValues);

                instrumentStatusData.SetCustomVariables("Sequence", props);
            }
        }

        private void StartCompletionOperation()
        {
            // Switched off before any branch, so none of them pushes edits of the last sequence.
            RunningSequenceUpdateEnabled = false;
            switch (CompletionOperation)
            {
                case QueueCompletionOperation.Shutdown:
                    StartCompletionOperation(SmartXMethodType.Shutdown);
                    break;
                case QueueCompletionOperation.CustomChange:
                    StartCompletionOperation(SmartXMethodType.CustomChange);
                    break;
                case QueueCompletionOperation.None:
                    ExecThreadDispatcher.Send(FinishQueueProcessingMessage());
                    RemoveFinishedLocalSequences();
                    ClearRunData();
                    break;
                default:
                    // An unknown value is only logged; nothing else is started or cleared.
                    LogAuditTrailMessage(Resources.ErrorUnknownQueueCompletionOperation, AuditLevel.Error);
                    break;
            }
        }

        private void StartCompletionOperation(SmartXMethodType methodType)
        {
            // The base method comes from the instrument data for the chosen SmartX type, not from
            // a queue item.
            IInstrumentMethod baseMethod = SmartXServerUtilities.ShutdownBaseMethod(InstrumentData, methodType);
            try
            {
                StartSmartXMethod(methodType, baseMethod, null);
            }
            catch
            {
                DataToPreflightDispatcher.Send(CancelPreflightMessage());
                throw;
            }
        }

        private void StartSmartXMethod(SmartXMethodType methodType,
            IInstrumentMethod baseMethod, string sequenceName)
        {
            // Messages go in a fixed order: begin, then, if there is a base method, its check
            // messages, then the start command with the run id.
            DataToPreflightDispatcher.Send(BeginQueueMethodStartMessage());

            if (baseMethod != null)
            {
                InstrumentMethodCheckParameters parameters = new InstrumentMethodCheckParameters(
                    baseMethod, PreflightType.QueueMethodStart, Instrument, UserWhoStartedQueue, InstrumentData.AccessControlList);

                IList<InstrumentServerMessage> messages = SmartXMethodMessages.Create(methodType, parameters);
                DataToPreflightDispatcher.Send(messages);
            }

            DataToPreflightDispatcher.Send(StartQueueMethodMessage(methodType, sequenceName));
        }

        private void StartInjectionList(ISequence sequence)
        {
            // The checks run for the user who started the queue, not for the thread's user.
            SequenceQueueChecker queueChecker = new SequenceQueueChecker(this, UserWhoStartedQueue);
            queueChecker.CheckAndStartInjections(sequence);
            UpdateCustomSequenceVariables(sequence);

            // Enabled and baselined after the injections are sent, so the first poll 5 seconds
            // later compares against what was just sent.
            RunningSequenceUpdateEnabled = true;
            MemoriseRunningSequenceUpdateInfos(sequence);
        }

        private void AbortCurrentSequenceRun(Exception exception)
        {
            // Logged first so the audit trail shows the cause before the item is marked Failed.
            LogAbortError(exception);
            TerminateRun(SequenceQueueItemState.Failed);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via the named pipe.")]
        private void TerminateRun(SequenceQueueItemState finalSequenceState)
        {
            try
            {
                SequenceQueueItem runningItem = RunningItem;

                if (runningItem != null)
                {
                    // A failure while ending the item is only logged, so cleanup still happens.
                    EndSequenceRun(runningItem, finalSequenceState);
                }
            }
            catch (Exception exception)
            {
                LogAbortError(exception);
            }
            finally
            {
                // Always runs: finished local items leave the queue and ClearRunData sets the
                // queue Inactive.
                RemoveFinishedLocalSequences();
                ClearRunData();
            }
        }

        private void EndSequenceRun(SequenceQueueItem item, SequenceQueueItemState newState)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            SequenceQueueItemState originalState = item.State;

            // An item still Preparing never started, so it goes back to Downloading whatever state
            // was requested.
            if (originalState == SequenceQueueItemState.Preparing)
            {
                newState = SequenceQueueItemState.Downloading;
            }
            item.State = newState;
            // Saved before the audit entry and upload steps, so the new state is stored even if
            // those throw.
            FinishAndSaveChange();
            m_RunningSequence = null;
            UpdateCustomSequenceVariables(null);

            // Waiting and Preparing items never started, so they get no end-of-run audit entry and
            // no discovery update.
            if (originalState != SequenceQueueItemState.Waiting && originalState != SequenceQueueItemState.Preparing)
            {
                if (!InstrumentDataItemUtilities.IsTransient(item.SequenceUrl))
                {
                    LogSequenceRunEndAuditTrailEntry(item);
                }

                DiscoveryUpdater.Update(InstrumentUri, null);
            }

            // Start automatic upload to the remote destination folder if the destination folder has been specified
            if (newState == SequenceQueueItemState.Succeeded && item.IsDownloaded &&
                Settings.AutomaticUpload == AutomaticUploadOption.AfterRun)
            {
                BeginUploadAndSaveChange(item, true);
            }

            // Send email notification
            SendSequenceFinishedNotificationEmail(item, newState);
        }

        private void SendSequenceFinishedNotificationEmail(SequenceQueueItem item, SequenceQueueItemState state)
        {
            // Both users are copied into locals before the task starts, because ClearRunData nulls
            // the fields right after the run ends.
            var userQueued = UserWhoStartedQueue;
            var userCancelled = m_MostUrgentStopRequestUser;
            try
            {
                Task.Run(() =>
                    SendSequenceFinishedNotificationEmailWorker(item.SequenceUrl, InstrumentUri, state, userQueued, userCancelled));
            }
            catch (Exception exception)
            {
                s_Log.ErrorFormat("An error occurred starting email notification task: {0}", exception);
            }
        }

        private static void SendSequenceFinishedNotificationEmailWorker(Uri sequenceUri, Uri instrumentUri,
            SequenceQueueItemState state, LogonUserData userWhoQueued, LogonUserData userWhoCancelled)
        {
            try
            {
                // The background thread gets its own cache scope and loads the sequence by its
                // SequenceUrl.
                using (CacheScope scope = new CacheScope(new ItemCache() ))
                {
                    ISequence item = ItemCache.GetItem(sequenceUri) as ISequence;
                    if (item == null)
                    {
                        s_Log.Debug("Notification email not sent as sequence is null.");
                        return;
                    }
                    var notificationSettings = item.NotificationSettings;
                    if (null == notificationSettings)
                    {
                        s_Log.Debug("Sequence notification settings are null.");
                        return;
                    }

                    if (!notificationSettings.NotificationsEnabled)
                    {
                        s_Log.Debug("Sequence notifications are disabled.");
                        return;
                    }

                    // Without a queue starter the worker thread's thread-local logon data is used,
                    // and that may also be null.
                    if (null == userWhoQueued)
                    {
                        s_Log.Debug("UserWhoStartedQueue is not set.");
                        userWhoQueued = LogonData.ThreadLocalLogonUserData;
                    }

                    var recipient = string.Empty;

                    if (notificationSettings.IncludeQueueStarter && userWhoQueued != null && userWhoQueued.User != null)
                    {
                        // Starts the extra recipient list with the queue starter's address when
                        // the settings ask for it.
                        recipient = EmailNotificationHelper.AppendEmailOrUserList(recipient,
                                                                                  userWhoQueued.User.EmailAddress);
                    }

                    UserData creator = item.CreationLogEntry.User as UserData;

                    if (notificationSettings.IncludeCreator && creator != null && !string.IsNullOrEmpty(creator.EmailAddress))
                    {
                        recipient = EmailNotificationHelper.AppendEmailOrUserList(recipient, creator.EmailAddress);
                    }

                    // An empty Guid is passed when no user is known.
                    var organizationId = userWhoQueued == null ? Guid.Empty : userWhoQueued.ActiveOrgUnitId;

                    EmailNotificationCommand command;
                    string valError;

                    switch (state)
                    {
                        case SequenceQueueItemState.Succeeded:
                            if (!notificationSettings.NotifySequenceFinished)
                            {
                                s_Log.Debug("Notification email is disabled for sequence finished");
                                return;
                            }

                            // Each state validates its own configured recipient list; any
                            // non-empty error string stops the email with only a debug log.
                            valError = EmailNotificationHelper.ValidateEmailOrUserList(notificationSettings.NotifyFinishedRecipient, true, ';');
                            if (valError != string.Empty)
                            {
                                s_Log.Debug(valError);
                                return;
                            }

                            // An empty subject or body is filled from a resource template; the
                            // body gets the sequence url, name, instrument url and name, creation
                            // time and creator.
                            if (string.IsNullOrEmpty(notificationSettings.EmailSubject))
                            {
                                notificationSettings.EmailSubject = Resources.EmailSubjectSequenceFinished;
                                notificationSettings.EmailSubject = string.Format(CultureInfo.CurrentCulture,
                                    notificationSettings.EmailSubject, item.Name, item.Instrument);
                            }

                            if (string.IsNullOrEmpty(notificationSettings.EmailBody))
                            {
                                notificationSettings.EmailBody = Resources.EmailBodySequenceFinished;
                                notificationSettings.EmailBody = string.Format(CultureInfo.CurrentCulture,
                                    notificationSettings.EmailBody, item.Url, item.Name, instrumentUri,
                                    item.Instrument, item.CreationLogEntry.StartTime, creator != null ? creator.Name : string.Empty);
                            }

                            // The configured recipients come first, then the starter or creator
                            // addresses gathered above.
                            command = new EmailNotificationCommand(organizationId,
                                EmailNotificationHelper.AppendEmailOrUserList(notificationSettings.NotifyFinishedRecipient, recipient),
                                notificationSettings.EmailSubject, notificationSettings.EmailBody);
                            break;

                        case SequenceQueueItemState.Failed:
                            if (!notificationSettings.NotifySequenceAborted)
                            {
                                s_Log.Debug("Notification email is disabled for sequence aborted");
                                return;
                            }

                            valError = EmailNotificationHelper.ValidateEmailOrUserList(notificationSettings.NotifyAbortedRecipient, true, ';');
                            if (valError != string.Empty)
                            {
                                s_Log.Debug(valError);
                                return;
                            }

                            if (string.IsNullOrEmpty(notificationSettings.EmailSubject))
                            {
                                notificationSettings.EmailSubject = Resources.EmailSubjectSequenceAborted;
                                notificationSettings.EmailSubject = string.Format(CultureInfo.CurrentCulture,
                                    notificationSettings.EmailSubject, item.Name, item.Instrument);
                            }

                            if (string.IsNullOrEmpty(notificationSettings.EmailBody))
                            {
                                notificationSettings.EmailBody = Resources.EmailBodySequenceAborted;
                                notificationSettings.EmailBody = string.Format(CultureInfo.CurrentCulture,
                                    notificationSettings.EmailBody, item.Url, item.Name, instrumentUri,
                                    item.Instrument, item.CreationLogEntry.StartTime, creator != null ? creator.Name : string.Empty);
                            }

                            command = new EmailNotificationCommand(organizationId,
                                EmailNotificationHelper.AppendEmailOrUserList(notificationSettings.NotifyAbortedRecipient, recipient),
                                notificationSettings.EmailSubject, notificationSettings.EmailBody);
                            break;

                        case SequenceQueueItemState.Canceled:
                            if (!notificationSettings.NotifySequenceCancelled)
                            {
                                s_Log.Debug("Notification email is disabled for sequence cancelled");
                                return;
                            }

                            valError = EmailNotificationHelper.ValidateEmailOrUserList(notificationSettings.NotifyCancelledRecipient, true, ';');
                            if (valError != string.Empty)
                            {
                                s_Log.Debug(valError);
                                return;
                            }

                            // The canceller is the user recorded with the most urgent stop
                            // request; it is null for stops without a user.
                            var canceler = userWhoCancelled;

                            if (string.IsNullOrEmpty(notificationSettings.EmailSubject))
                            {
                                notificationSettings.EmailSubject = Resources.EmailSubjectSequenceCancelled;
                                notificationSettings.EmailSubject = string.Format(CultureInfo.CurrentCulture,
                                    notificationSettings.EmailSubject, item.Name, item.Instrument);
                            }

                            if (string.IsNullOrEmpty(notificationSettings.EmailBody))
                            {
                                notificationSettings.EmailBody = Resources.EmailBodySequenceCancelled;
                                // The cancel body template also receives the canceller's full
                                // name, right after the instrument name.
                                notificationSettings.EmailBody = string.Format(CultureInfo.CurrentCulture,
                                    notificationSettings.EmailBody, item.Url, item.Name, instrumentUri,
                                    item.Instrument, canceler != null ? canceler.User.FullName : string.Empty, item.CreationLogEntry.StartTime, creator != null ? creator.Name : string.Empty);
                            }

                            // The canceller is only added as a recipient when IncludeCanceller is
                            // set and a user is known.
                            if (notificationSettings.IncludeCanceller && null != canceler && null != canceler.User)
                            {
                                recipient = EmailNotificationHelper.AppendEmailOrUserList(recipient,
                                                                                          canceler.User.EmailAddress);
                            }

                            command = new EmailNotificationCommand(organizationId,
                                EmailNotificationHelper.AppendEmailOrUserList(notificationSettings.NotifyCancelledRecipient, recipient),
                                notificationSettings.EmailSubject, notificationSettings.EmailBody);
                            break;

                        default:
                            s_Log.DebugFormat("Unexpected item state: {0}", state);
                            return;
                    }

                    LogonData.SendEmailNotification(command);
                }
            }
            catch (Exception exception)
            {
                s_Log.ErrorFormat("An error occurred sending notification email: {0}", exception);
            }
        }

        private void LogSequenceRunEndAuditTrailEntry(SequenceQueueItem item)
        {
            ItemOperation itemOperation;
            string description;
            LogonUserData userData;
            // Decides who the entry is attributed to: success goes to the queue starter,
            // cancellation to the stop requester or the thread user, and failure or any other
            // state to the thread user.
            switch (item.State)
            {
                case SequenceQueueItemState.Succeeded:
                    itemOperation = ItemOperation.FinishedRun;
                    description = Resources.ObjectAuditTrailFinishedSequenceRun;
                    userData = UserWhoStartedQueue;
                    break;
                case SequenceQueueItemState.Failed:
                    itemOperation = ItemOperation.AbortedRun;
                    description = Resources.ObjectAuditTrailAbortedSequenceRun;
                    userData = LogonData.ThreadLocalLogonUserData;
                    break;
                case SequenceQueueItemState.Canceled:
                    itemOperation = ItemOperation.AbortedRun;
                    description = Resources.ObjectAuditTrailStoppedSequenceRun;
                    userData = m_MostUrgentStopRequestUser ?? LogonData.ThreadLocalLogonUserData;
                    break;
                default:
                    itemOperation = ItemOperation.FinishedRun;
                    description = Resources.ObjectAuditTrailFinishedSequenceRun;
                    userData = LogonData.ThreadLocalLogonUserData;
                    break;
            }

            AddObjectAuditTrailEntry(item, itemOperation, description, userData);
        }

        private InstrumentServerMessage CancelPreflightMessage()
        {
            // The same cancel message the checker builds, addressed to this instrument.
            return SequenceQueueChecker.CancelPreflightMessage(InstrumentName);
        }

        private InstrumentServerMessage FinishQueueProcessingMessage()
        {
            InstrumentServerMessage message = new InstrumentServerMessage(
                DataThreadMessages.FinishQueueProcessing);
            message.Instrument = InstrumentName;
            // Carries the current run id, so it must be built before ClearRunData empties it.
            message.SetParameter("QueueRunId", RunId);
            return message;
        }

        private void AssureInstrumentIsRight(ISequence sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }
            // Corrected when the instrument name is missing or differs (ignoring case), or the
            // instrument url is missing or does not match this instrument's url.
            if (string.IsNullOrEmpty(sequence.Instrument) || sequence.InstrumentUri == null ||
                !sequence.Instrument.Equals(InstrumentName, StringComparison.OrdinalIgnoreCase) ||
                !UriHelper.IsUriMatch(sequence.InstrumentUri, InstrumentUri))
            {
                // Transient sequences are changed in memory only.
                if (InstrumentDataItemUtilities.IsTransient(sequence.Url))
                {
                    sequence.Instrument = InstrumentName;
                    sequence.InstrumentUri = InstrumentUri;
                    return;
                }

                // Stored sequences are changed inside a cache transaction; scope.Complete commits
                // it.
                using (CacheTransactionScope scope = new CacheTransactionScope(
                    System.Transactions.TransactionScopeOption.Required, TimeSpan.MaxValue,
                    CacheTransactionScopeLockingOption.None))
                {
                    sequence.Instrument = InstrumentName;
                    sequence.InstrumentUri = InstrumentUri;
                    scope.Complete();
                }
            }
        }

        private void UpdateTransferStatesAndTasks()
        {
            // The poll check decides, from the current tick count, whether a scheduler round is
            // due; it also handles tick count overflow.
            int currentTickCount = TxpSchedulerPollingIntervalCheck.GetCurrentTicksHandleOverflow();
            if (!TxpSchedulerPollingIntervalCheck.DoPoll(currentTickCount))
            {
                return;
            }

            // Walks backwards because a finished upload removes its item at itemIndex, which keeps
            // the lower indices valid.
            for (int itemIndex = m_Items.Count - 1; itemIndex >= 0; itemIndex--)
            {
                SequenceQueueItem item = m_Items[itemIndex];

                SynchronizationStatus synchronizationStatus = item.SynchronizationStatus;
                if (synchronizationStatus != null)
                {
                    // A synchronization is polled while its task is unfinished, or started when
                    // one is pending.
                    if (!synchronizationStatus.Terminated || synchronizationStatus.PendingSynchronization)
                    {
                        UpdateSynchronization(item);
                    }
                }

                // Downloads and uploads are handled after synchronization, so an upload can start
                // in the same round its synchronization ends.
                if (item.IsDownloading)
                {
                    UpdateDownload(item);
                }
                else if (item.State == SequenceQueueItemState.Uploading)
                {
                    UpdateUpload(item, itemIndex);
                }
                // A failed upload stays in the queue as UploadFailed until the user resets or
                // removes the item.
            }
        }

        private static void UpdateProgress(SchedulerTaskStatus taskStatus, TaskProgress progress)
        {
            if (taskStatus == null)
            {
                throw new ArgumentNullException("taskStatus");
            }

            // Copies the scheduler's counts into the stored status; taskStatus must not be null.
            taskStatus.CompletedItems = progress.Current;
            taskStatus.ItemCount = progress.Max;
        }

        /// <summary>
        /// Synchronize with the queue if the progress has changed.
        /// </summary>
        private void UpdateProgressAndSaveQueueOnChange(SchedulerTaskStatus taskStatus, TaskProgress progress)
        {
            // Saves without a new change id, and only when a count changed, so steady polling
            // writes nothing.
            if (taskStatus.CompletedItems != progress.Current ||
                taskStatus.ItemCount != progress.Max)
            {
                UpdateProgress(taskStatus, progress);
                FinishAndSaveChangeWithoutNewId();
            }
        }

        private void RemoveSchedulerTask(string id)
        {
            RemoveTaskParams removeParams = new RemoveTaskParams();
            // The id is validated after the parameter object is built but before any field is set.
            if (String.IsNullOrEmpty(id))
            {
                throw new StringArgumentNullOrEmptyException("id");
            }

            removeParams.TaskIdentifier = id;
            removeParams.InstrumentName = InstrumentName;
            WanImprovedSchedulerClient.RemoveTask(removeParams);
        }

        private void SynchronizeIfDownloaded(SequenceQueueItem sequence)
        {
            // Only downloaded items take part; local and transient items are ignored.
            if (sequence.IsDownloaded)
            {
                if (sequence.SynchronizationStatus == null)
                {
                    sequence.SynchronizationStatus = new SynchronizationStatus(string.Empty);
                }
                // The flag is set once, so repeated calls save nothing while a synchronization is
                // still pending.
                if (!sequence.SynchronizationStatus.PendingSynchronization)
                {
                    sequence.SynchronizationStatus.PendingSynchronization = true;
                    FinishAndSaveChangeWithoutNewId();
                }
            }
        }

        private void UpdateSynchronization(SequenceQueueItem item)
        {
            SynchronizationStatus status = item.SynchronizationStatus;

            // Check WCF to transfer status if a WCF task is running
            if (!status.Terminated && !string.IsNullOrEmpty(status.Id))
            {
                UpdateSynchronizationStatus(item);
            }

            // A new task has to be started now
            if (status.PendingSynchronization)
            {
                if (status.Terminated || string.IsNullOrEmpty(status.Id))
                {
                    BeginSynchronization(item);
                }
            }
        }

        private void BeginSynchronization(SequenceQueueItem item)
        {
            try
            {
                SyncParams syncParams = new SyncParams(item.LocalUrl, item.SequenceUrl);
                syncParams.InstrumentName = InstrumentName;
                // Automatic uploads run as non-interactive scheduler operations.
                syncParams.InteractiveOperation = !item.IsAutomaticallyUploaded;

                string taskId = WanImprovedSchedulerClient.SynchronizeRawData(syncParams);
                item.SynchronizationStatus = new SynchronizationStatus(taskId);
            }
            catch (InstrumentServerException e)
            {
                // The error is cut to at most 256 characters before it is stored and logged.
                const int maximumErrorLength = 256;
                string errorMessage = InstrumentControllerUtilities.LimitedMessage(e.AllMessages, maximumErrorLength);

                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSynchronizeSequenceFailedFormat, item.SequenceUrl.ItemName(), errorMessage);
                // A failed start is stored as a status with an empty id, a Failure result and the
                // error, so the upload logic can see the failure.
                item.SynchronizationStatus = new SynchronizationStatus(string.Empty);
                item.SynchronizationStatus.Result = SchedulerTaskResult.Failure;
                item.SynchronizationStatus.Error = errorMessage;
                LogAuditTrailMessage(message, AuditLevel.InformationMask);
            }
            finally
            {
                // Always saves without a new change id, whether the start worked or not.
                FinishAndSaveChangeWithoutNewId();
            }
        }

        private void UpdateSynchronizationStatus(SequenceQueueItem item)
        {
            SynchronizationStatus taskStatus = item.SynchronizationStatus;

            try
            {
                TaskStatusResponse response = WanImprovedSchedulerClient.GetTaskStatus(taskStatus.Id);

                switch (response.TaskStatus)
                {
                    case InstrumentsItemSubStatus.Pending:
                    case InstrumentsItemSubStatus.InProgress:
                        {
                            UpdateProgressAndSaveQueueOnChange(taskStatus, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.Done:
                        {
                            LogAuditTrailMessage("SynchronizeRawData finished: " + item.SequenceUrl.ItemName(),
                                AuditLevel.InformationMask);
                            // Set one below Current so the following comparison sees a difference
                            // and saves; for Current 5 the value becomes 4, then 5 again with a
                            // save.
                            taskStatus.CompletedItems = response.Progress.Current - 1;
                            taskStatus.Result = SchedulerTaskResult.Success;
                            UpdateProgressAndSaveQueueOnChange(taskStatus, response.Progress);
                            // A finished task is removed from the scheduler after its result is
                            // stored.
                            RemoveSchedulerTask(taskStatus.Id);
                            break;
                        }

                    case InstrumentsItemSubStatus.Failed:
                        {
                            CompleteFailedSynchronization(item, response.Progress, response.ErrorMessage);
                            break;
                        }
                    case InstrumentsItemSubStatus.TaskNotExists:
                        {
                            // A task the scheduler no longer knows counts as a failed
                            // synchronization, with no progress.
                            CompleteFailedSynchronization(item, null, Resources.ErrorSchedulerTaskVanished);
                            break;
                        }
                }
            }
            catch (InstrumentServerException e)
            {
                // A scheduler client error also ends the synchronization as failed.
                CompleteFailedSynchronization(item, null, e.AllMessages);
            }
        }

        private void CompleteFailedSynchronization(SequenceQueueItem item, TaskProgress progress, string errorDetail)
        {
            const int maximumErrorLength = 256;
            // The detail is cut to 256 characters; the message uses an empty string when the cut
            // detail is null.
            string errorMessage = InstrumentControllerUtilities.LimitedMessage(errorDetail, maximumErrorLength);

            string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSynchronizeSequenceFailedFormat, item.SequenceUrl.ItemName(), errorMessage ?? string.Empty);

            SynchronizationStatus taskStatus = item.SynchronizationStatus;
            taskStatus.Result = SchedulerTaskResult.Failure;
            taskStatus.Error = errorMessage;
            if (progress != null)
            {
                // Same one-below trick as the Done case, so the save happens even if the counts
                // were already current.
                taskStatus.CompletedItems = progress.Current - 1;
                UpdateProgressAndSaveQueueOnChange(taskStatus, progress);
            }
            else
            {
                FinishAndSaveChangeWithoutNewId();
            }

            LogAuditTrailMessage(message, AuditLevel.InformationMask);
            // The task is removed even after a failure, so the scheduler does not keep it.
            RemoveSchedulerTask(taskStatus.Id);
        }

        private void BeginDownload(SequenceQueueItem item)
        {
            string taskId;
            string fileName = item.SequenceUrl.ItemNameWithExtension();
            Uri localDestinationFileUri;
            // Downloads go to the instrument's scheduler folder, which is created when missing.
            Uri downloadFolderUri = InstrumentData.SchedulerFolderUrl();
            if (!ItemCache.Exists(downloadFolderUri))
            {
                string message = Resources.ErrorCreateDownloadFolderFailed;
                InstrumentDataItemUtilities.CreateFolder(downloadFolderUri, message);
            }
            // Each download gets its own numbered subfolder, so two remote sequences with the same
            // file name do not collide.
            Uri sequenceFolderUri = downloadFolderUri.CreateChildUri(NextDownloadFolderName());
            localDestinationFileUri = sequenceFolderUri.CreateChildUri(fileName);

            DownloadParams aParams = new DownloadParams(item.SequenceUrl, localDestinationFileUri);
            aParams.InstrumentName = InstrumentName;
            aParams.IsWanImprovedChromeleonClient = item.IsWanImprovedChromeleonClient;
            // Driver ids are sent only for that kind of client; they may be null if collecting
            // them failed.
            if (item.IsWanImprovedChromeleonClient)
            {
                aParams.InstrumentDriverIdList = GetCurrentInstrumentDriverIdList();
            }

            try
            {
                // The item is changed only after the scheduler accepts the task; callers save it.
                taskId = WanImprovedSchedulerClient.Download(aParams);
                item.SchedulerTaskStatus = new SchedulerTaskStatus(taskId);
                item.LocalUrl = localDestinationFileUri;
                item.State = SequenceQueueItemState.Downloading;
            }
            catch
            {
                // On failure the advanced folder counter is saved without a new change id before
                // the exception goes on.
                FinishAndSaveChangeWithoutNewId();
                throw;
            }
        }

        private List<string> GetCurrentInstrumentDriverIdList()
        {
            try
            {
                ISymbolTable symbolTable = InstrumentMethodCompiler.CreateSymbolTable(Instrument);
                IEnumerable<IDevice> deviceSymbols = symbolTable.XmlSymbolTable.RootSymbol.GetAllSubDevicesRecursive();

                // Collects the driver id of every device below the root symbol, skipping empty
                // ones.
                return deviceSymbols
                    .Select(device => device.GetDriverID())
                    .Where(driverId => !string.IsNullOrEmpty(driverId))
                    .ToList();
            }
            catch (Exception)
            {
                //There's no need to crash the queue item download when this fails.
                //The download will be faster if this succeeds, but the queue item download is the primary purpose.

                return null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An unexpected scheduler exception should be handled properly and logged on this instrument.")]
        private void UpdateDownload(SequenceQueueItem item)
        {
            try
            {
                TaskStatusResponse response = WanImprovedSchedulerClient.GetTaskStatus(item.SchedulerTaskStatus.Id);
                // A null response leaves the item unchanged until the next poll.
                if (response == null)
                {
                    //Do not throw an exception, just exit.
                    return;
                }
                switch (response.TaskStatus)
                {
                    case InstrumentsItemSubStatus.Pending:
                    case InstrumentsItemSubStatus.InProgress:
                        {
                            UpdateProgressAndSaveQueueOnChange(item.SchedulerTaskStatus, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.Done:
                        {
                            CompleteSuccessfulDownload(item, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.Failed:
                        {
                            CompleteFailedDownload(item, response.ErrorMessage, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.TaskNotExists:
                        {
                            //#18866 - Find the instrument sequence item and check for a download redirect info to determine success.
                            ISequence sequence = InstrumentDataItemUtilities.TryGetSequence(item.LocalUrl, InstrumentData);
                            if (sequence != null && sequence.RedirectInfo != null &&
                                sequence.RedirectInfo.OriginalUrl != null)
                            {
                                CompleteSuccessfulDownload(item, null);
                            }
                            else
                            {
                                CompleteFailedDownload(item, Resources.ErrorSchedulerTaskVanished, null);
                            }
                            break;
                        }
                }
            }
            catch (InstrumentServerException e)
            {
                // A scheduler error marks the download failed without a log4net entry; any other
                // exception is also logged there.
                CompleteFailedDownload(item, e.AllMessages, null);
            }
            catch (Exception e)
            {
                string errorMessage = InstrumentServerException.AllErrorMessages(e);
                s_Log.Error(e.Message, e);
                CompleteFailedDownload(item, errorMessage, null);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An exception cannot be thrown via a named pipe.")]
        private void CompleteSuccessfulDownload(SequenceQueueItem item, TaskProgress progress)
        {
            SequenceQueueItemState originalState = item.State;
            // The task id is captured first so the task can be removed in finally whatever
            // happens.
            string taskId = item.SchedulerTaskStatus != null ? item.SchedulerTaskStatus.Id : null;
            try
            {
                item.State = SequenceQueueItemState.Ready;
                if (progress != null)
                {
                    UpdateProgress(item.SchedulerTaskStatus, progress);
                }
                item.SchedulerTaskStatus.Result = SchedulerTaskResult.Success;

                // If workflow option is on
                HandleWorkflowEnableEquilibrate(item);

                // Continue to start if necessary
                if (IsRunning && originalState == SequenceQueueItemState.Preparing) // as before - not yet started
                {
                    StartOrWaitForStart(item);
                }
            }
            catch (Exception exception)
            {
                // A failure here ends the whole run, marking the running item Failed.
                AbortCurrentSequenceRun(exception);
            }
            finally
            {
                // Saved with a new change id because Ready is a state change clients must see.
                FinishAndSaveChange();

                // Queue's task status job is done, so we don't need to
                // keep it in scheduler's task dictionary anymore.
                if (!string.IsNullOrEmpty(taskId))
                {
                    RemoveSchedulerTask(taskId);
                }
            }
        }

        private void CompleteFailedDownload(SequenceQueueItem item, string errorDetail, TaskProgress progress)
        {
            AuditLevel level = AuditLevel.Error;
            const int maximumErrorLength = 256;
            string localizedErrorDetail = InstrumentControllerUtilities.LimitedMessage(errorDetail, maximumErrorLength);
            string message;
            string taskId = null;

            // Check description for null...
            if (String.IsNullOrEmpty(localizedErrorDetail))
            {
                message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDownloadFailedFormat, item.SequenceUrl);
            }
            else
            {
                message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDownloadFailedFormat2, item.SequenceUrl.ItemName(), localizedErrorDetail);
            }

            // The level is Error in both cases, so the Preparing test does not change it.
            if (item.State == SequenceQueueItemState.Preparing) // was started
            {
                level = AuditLevel.Error;
            }
            LogAuditTrailMessage(message, level);

            // DownloadFailed items can be restarted by ResetState or dropped with Remove.
            item.State = SequenceQueueItemState.DownloadFailed;
            if (item.SchedulerTaskStatus != null)
            {
                taskId = item.SchedulerTaskStatus.Id;
                if (progress != null)
                {
                    UpdateProgress(item.SchedulerTaskStatus, progress);
                }
                item.SchedulerTaskStatus.Error = localizedErrorDetail;
                item.SchedulerTaskStatus.Result = SchedulerTaskResult.Failure;
            }
            // The state change is saved with a new change id before the task is removed from the
            // scheduler.
            FinishAndSaveChange();

            // Queue's task status job is done, so we don't need to
            // keep it in scheduler's task dictionary anymore.
            if (!string.IsNullOrEmpty(taskId))
            {
                RemoveSchedulerTask(taskId);
            }
        }

        private void BeginUploadAndSaveChange(SequenceQueueItem item, bool isAutomaticallyUploading)
        {
            // Synchronize if necessary
            if (item.SynchronizationStatus == null)
            {
                item.SynchronizationStatus = new SynchronizationStatus(string.Empty);
            }

            item.SynchronizationStatus.PendingSynchronization = true;
            item.SchedulerTaskStatus = null;

            // Upload
            item.State = SequenceQueueItemState.Uploading;
            // Remembered so synchronization and upload run as non-interactive scheduler operations
            // when automatic.
            item.IsAutomaticallyUploaded = isAutomaticallyUploading;
            FinishAndSaveChange();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An unexpected scheduler exception should be handled properly and logged on this instrument.")]
        private void UpdateUpload(SequenceQueueItem item, int itemIndex)
        {
            try
            {
                if (item.SchedulerTaskStatus == null)
                {
                    // start effective copy if synchronization succeeded
                    SynchronizationStatus synchronizationStatus = item.SynchronizationStatus;
                    // The copy starts only once the synchronization has terminated with nothing
                    // pending; a failed synchronization fails the upload.
                    if (synchronizationStatus.Terminated && !synchronizationStatus.PendingSynchronization)
                    {
                        if (synchronizationStatus.Succeeded)
                        {
                            BeginRealUpload(item);
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSynchronizeSequenceFailedFormat,
                                item.SequenceUrl.ItemName(), synchronizationStatus.Error ?? string.Empty);
                            CompleteFailedUpload(item, message, null);
                        }
                    }
                }
                else
                {
                    // With a task present, the copy itself is polled.
                    UpdateRealUpload(item, itemIndex);
                }
            }
            catch (InstrumentServerException e)
            {
                // Exceptions end the upload as failed instead of reaching the scheduled poll.
                CompleteFailedUpload(item, e.AllMessages, null);
            }
            catch (Exception e)
            {
                string errorMessage = InstrumentServerException.AllErrorMessages(e);
                s_Log.Error(e.Message, e);
                CompleteFailedUpload(item, errorMessage, null);
            }
        }

        private void BeginRealUpload(SequenceQueueItem item)
        {
            try
            {
                UploadParams uploadParams = new UploadParams(item.LocalUrl);
                uploadParams.RemoteItem = item.SequenceUrl;
                uploadParams.InstrumentName = InstrumentName;
                uploadParams.InteractiveOperation = !item.IsAutomaticallyUploaded;
                uploadParams.SchedulerFolderUrl = InstrumentData.SchedulerFolderUrl();

                string taskId = WanImprovedSchedulerClient.Upload(uploadParams);

                // The new task id marks the start of the copy phase; it is saved without a new
                // change id.
                item.SchedulerTaskStatus = new SchedulerTaskStatus(taskId);
                FinishAndSaveChangeWithoutNewId();
            }
            catch (InstrumentControllerSchedulerException e)
            {
                // Only scheduler exceptions are handled here; others go to UpdateUpload's
                // handlers.
                CompleteFailedUpload(item, e.AllMessages, null);
            }
        }

        private void UpdateRealUpload(SequenceQueueItem item, int itemIndex)
        {
            // The id comes from the task created in BeginRealUpload.
            TaskStatusResponse response = WanImprovedSchedulerClient.GetTaskStatus(item.SchedulerTaskStatus.Id);

            if (response != null)
            {
                switch (response.TaskStatus)
                {
                    case InstrumentsItemSubStatus.Pending:
                    case InstrumentsItemSubStatus.InProgress:
                        {
                            UpdateProgressAndSaveQueueOnChange(item.SchedulerTaskStatus, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.Done:
                        {
                            CompleteSuccessfulUpload(item, itemIndex, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.Failed:
                        {
                            CompleteFailedUpload(item, response.ErrorMessage, response.Progress);
                            break;
                        }
                    case InstrumentsItemSubStatus.TaskNotExists:
                        {
                            //#17721.  Check if the sequence still exists locally. If it does, the upload
                            //is considered to have failed.
                            ItemCache.Reload(item.LocalUrl, ItemReloadOptions.None);
                            if (ItemCache.Exists(item.LocalUrl))
                            {
                                CompleteFailedUpload(item, Resources.ErrorSchedulerTaskVanished, null);
                            }
                            else
                            {
                                CompleteSuccessfulUpload(item, itemIndex, null);
                            }
                            break;
                        }
                }
            }
        }

        private void CompleteSuccessfulUpload(SequenceQueueItem item, int itemIndex, TaskProgress progress)
        {
            string taskId = null;

            string message = string.Format(CultureInfo.CurrentCulture, "Upload finished: {0}", item.SequenceUrl.ItemName());
            LogAuditTrailMessage(message, AuditLevel.InformationMask);

            if (item.SchedulerTaskStatus != null)
            {
                taskId = item.SchedulerTaskStatus.Id;
                if (progress != null)
                {
                    UpdateProgress(item.SchedulerTaskStatus, progress);
                }
                item.SchedulerTaskStatus.Result = SchedulerTaskResult.Success;
            }

            // The item leaves the queue by index, which the backward loop in
            // UpdateTransferStatesAndTasks keeps valid; it goes into the recent list.
            AddToRecentlyRemovedItems(m_Items[itemIndex]);
            m_Items.RemoveAt(itemIndex);

            // Saved with a new change id because the queue contents changed.
            FinishAndSaveChange();

            // Queue's task status job is done, so we don't need to
            // keep it in scheduler's task dictionary anymore.
            if (!string.IsNullOrEmpty(taskId))
            {
                RemoveSchedulerTask(taskId);
            }
        }

        private void CompleteFailedUpload(SequenceQueueItem item, string errorDetail, TaskProgress progress)
        {
            const int maximumErrorLength = 256;
            string localizedErrorDetail = InstrumentControllerUtilities.LimitedMessage(errorDetail, maximumErrorLength);
            string message;
            string taskId = null;
            if (string.IsNullOrEmpty(localizedErrorDetail))
            {
                message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceUploadFailedFormat, item.SequenceUrl);
            }
            else
            {
                message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceUploadFailedFormat2, item.SequenceUrl.ItemName(), localizedErrorDetail);
            }
            LogAuditTrailMessage(message, AuditLevel.Error);

            item.State = SequenceQueueItemState.UploadFailed;
            // With no copy task yet the failure belongs to the synchronization phase; an
            // unfinished synchronization gets the failure and its task is removed.
            if (item.SchedulerTaskStatus == null)    // Synchronize still in progress?
            {
                if (item.SynchronizationStatus != null && !item.SynchronizationStatus.Terminated)
                {
                    taskId = item.SynchronizationStatus.Id;
                    item.SynchronizationStatus.Result = SchedulerTaskResult.Failure;
                    item.SynchronizationStatus.Error = localizedErrorDetail;
                }
            }
            else
            {
                taskId = item.SchedulerTaskStatus.Id;
                if (progress != null)
                {
                    UpdateProgress(item.SchedulerTaskStatus, progress);
                }
                item.SchedulerTaskStatus.Error = localizedErrorDetail;
                item.SchedulerTaskStatus.Result = SchedulerTaskResult.Failure;
            }

            // UploadFailed stays in the queue until ResetState or Remove.
            FinishAndSaveChange();

            // Queue's task status job is done, so we don't need to
            // keep it in scheduler's task dictionary anymore.
            if (!string.IsNullOrEmpty(taskId))
            {
                RemoveSchedulerTask(taskId);
            }
        }

        private void BeginCancelUpload(SequenceQueueItem item)
        {
            try
            {
                // A cancel is only possible once the copy task exists; during synchronization it
                // is refused.
                if (null != item.SchedulerTaskStatus)
                {
                    string taskId = item.SchedulerTaskStatus.Id;
                    CancelTaskParams cancelParams = new CancelTaskParams() { TaskIdentifier = taskId };

                    WanImprovedSchedulerClient.CancelTask(cancelParams);

                    // Skip next polling interval to let scheduler have enough time 
                    // to handle cancel signal and update job status before queue's polling.
                    TxpSchedulerPollingIntervalCheck.SkipNextPollInterval = true;

                }
                else
                {
                    throw new InvalidOperationException(string.Format(Resources.ErrorMessageAbortedUploadCancellation, item.SequenceUrl));
                }
            }
            catch (InstrumentControllerSchedulerException e)
            {
                // A scheduler failure is reported as an InvalidOperationException naming the
                // sequence and the error.
                throw new InvalidOperationException(string.Format(Resources.ErrorMessageAbortedUploadCancellationWcfFailure, item.SequenceUrl, e.Message));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The list of possible exceptions is unknown. And an exception cannot be thrown via the named pipe.")]
        private void ContinueLongTermCommandExecution()
        {
            int index;
            IList<ILongTermCommand> commands = InstrumentData.LongTermCommands;
            // Walks backwards so RemoveAt does not shift commands not yet visited.
            for (index = commands.Count - 1; index >= 0; index--)
            {
                bool finished = true;
                ILongTermCommand command = commands[index];
                try
                {
                    command.ContinueExecutionIfPossible();
                    finished = command.IsFinished;
                }
                catch (Exception e)
                {
                    // A command that throws is treated as finished and removed.
                    finished = true;
                    if (!(e is InstrumentServerException))
                    {
                        s_Log.Error(e.Message, e);
                    }
                    // The waiting client gets the error as a ready-check response or a plain
                    // exception response, to the pipe and message type stored in the command.
                    if (command.IsReadyCheckCommand)
                    {
                        WcfRequestDispatcher.SendReadyCheckExceptionResponse(command.ResponsePipeId, command.ResponseMessageType, InstrumentName, e);
                    }
                    else
                    {
                        WcfRequestDispatcher.SendExceptionResponse(command.ResponsePipeId, command.ResponseMessageType, InstrumentName, e);
                    }
                }
                finally
                {
                    // Finished and failed commands are both removed and disposed.
                    if (finished)
                    {
                        commands.RemoveAt(index);
                        command.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Set collected update information to a sequence.
        /// First query is always updatable.
        /// </summary>
        /// <param name="runningSequence">Sequence which should being updated.</param>
        private void MemoriseRunningSequenceUpdateInfos(ISequence runningSequence)
        {
            if (runningSequence == null)
            {
                throw new ArgumentNullException("runningSequence");
            }
            // The first call creates the baseline; later calls add to it through
            // CollectUpdateInfos.
            if (m_SequenceUpdateInfo == null)
            {
                // Never run before! First query is always ready for updating.
                m_SequenceUpdateInfo = new SequenceUpdateInformation(runningSequence);
            }
            else
            {
                m_SequenceUpdateInfo.CollectUpdateInfos(runningSequence);
            }
            // Stamped so the first poll after a start waits a full interval.
            m_LastRunningSequenceUpdateCheck = Environment.TickCount;
        }

        ///<summary>
        /// Check collected update information running sequence to decide weather it should be updated or not.
        ///</summary>
        private bool RunningSequenceShouldBeUpdated(ISequence runningSequence)
        {
            bool updateRequired;
            // Without a baseline one is created and an update is reported, so a reset always leads
            // to one forced update.
            if (m_SequenceUpdateInfo == null)
            {
                //Never run before! First check is always true.
                m_SequenceUpdateInfo = new SequenceUpdateInformation(runningSequence);
                updateRequired = true;
            }
            else
            {
                updateRequired = m_SequenceUpdateInfo.RunningSequenceShouldBeUpdated(runningSequence);
            }
            return updateRequired;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "An update error should be reported in the audit trail.")]
        private void UpdateRunningSequence(ISequence runningSequence)
        {
            if (runningSequence == null)
            {
                throw new ArgumentNullException("runningSequence");
            }
            try
            {
                // Runs the update checks for the user who started the queue.
                SequenceQueueChecker queueChecker = new SequenceQueueChecker(this, UserWhoStartedQueue);
                queueChecker.CheckAndUpdate(runningSequence);
            }
            catch (Exception e)
            {
                string message = Resources.ErrorUpdateRunningSequenceFailed;
                InstrumentServerException instrumentServerException = new InstrumentServerException(message, e);
                DataToPreflightDispatcher.LogAbortError(InstrumentName, instrumentServerException);
            }
        }

        private void AddObjectAuditTrailEntry(SequenceQueueItem queueItem, ItemOperation operation, string description, LogonUserData userData)
        {
            if (null == queueItem)
            {
                throw new ArgumentNullException("queueItem");
            }

            // A sequence that cannot be reloaded and is missing from the cache raises an error
            // naming its local url.
            if (!ItemCache.Reload(queueItem.LocalUrl, ItemReloadOptions.None) &&
                !ItemCache.Exists(queueItem.LocalUrl))
            {
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorSequenceDeletedFormat, queueItem.LocalUrl.ToString());
                throw new InstrumentServerException(message);
            }
            // A url that resolves to something other than a sequence raises the illegal-type
            // error.
            ISequence sequence = InstrumentDataItemUtilities.GetSequence(queueItem.LocalUrl, InstrumentData);
            if (null == sequence)
            {
                throw new InstrumentServerException(Resources.ErrorIllegalQueueItemType);
            }

            AddObjectAuditTrailEntry(sequence, operation, description, userData);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "It is unknown which exceptions can occur when the audit trail should be saved. But each data access error should be logged in the instrument audit trail. And there should be an error prefix that the user can understand.")]
        private void AddObjectAuditTrailEntry(ISequence sequence, ItemOperation operation, string description, LogonUserData userData)
        {
            // The thread's own logon data is saved so it can be restored whatever happens.
            LogonUserData originalUserData = LogonData.ThreadLocalLogonUserData;

            if (null == sequence)
            {
                throw new ArgumentNullException("sequence");
            }
            if (null == description)
            {
                throw new ArgumentNullException("description");
            }

            try
            {
                // The given user is made the thread user only while the token is created, so the
                // token captures that user; the original is restored at once.
                if (null != userData)
                {
                    LogonData.ThreadLocalLogonUserData = userData;
                }
                LogonUserToken logonUserToken = new LogonUserToken();
                LogonData.ThreadLocalLogonUserData = originalUserData;

                // The entry and the transaction user are written in one cache transaction with an
                // unlimited timeout.
                using (CacheTransactionScope scope = new CacheTransactionScope(
                    System.Transactions.TransactionScopeOption.Required, TimeSpan.MaxValue,
                    CacheTransactionScopeLockingOption.None))
                {
                    sequence.AddAuditTrailEntry(operation, description);
                    sequence.Transaction.SetTransactionUser(logonUserToken.User);
                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                string data = InstrumentServerException.AllErrorMessages(ex);
                string message = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorCreateSequenceAuditTrailEntryFormat, description, data);
                s_Log.Error(message, ex);
                LogAuditTrailMessage(message, AuditLevel.Error);
            }
            finally
            {
                // Restores the thread user again in case the first restore was skipped by an
                // exception.
                LogonData.ThreadLocalLogonUserData = originalUserData;
            }
        }
    }
}
