/*
 * Hosts a task scheduler whose behaviour depends on a swappable lifecycle state. Most public
 * operations take one instance lock and forward to the current ITaskEngineStatus, which decides
 * what the call means at that point. The engine starts in TaskEngineCreated with itself as the
 * workflow machine, and state objects move it on by calling ChangeStatus. Construction also wires
 * services the states share: a storage-rooted audit trail, a clock chosen by test mode, and an
 * unavailability cache built on both.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    public class TaskEngine : ITaskEngineWorkflowMachine, IInstrumentTaskScheduleEngine, IInstrumentAuditTrailTaskScheduleEngine, ITaskScheduleEngine, IDisposable, ITaskInstanceController, ITaskScheduleEngineQueue
    {
        /// <summary>
        /// Guards m_State and is held across each forwarded call; Monitor locks are reentrant, so a
        /// state that calls ChangeStatus from inside Start or Stop on the same thread does not
        /// deadlock.
        /// </summary>
        private readonly object m_SyncLock = new object();
        private readonly string m_TaskEngineIdentifier;
        private readonly bool m_IsUnitTest;

        private readonly SchedulerAuditTrail m_SchedulerAuditTrail;

        /// <summary>
        /// The current lifecycle state; it is replaced only through ChangeStatus, and each
        /// forwarded call goes to whatever object is stored here when the lock is taken.
        /// </summary>
        private ITaskEngineStatus m_State;
        private IChromeleonLegacyAccess m_ChromeleonLegacyAccess;

        public TaskEngine()
            : this(false)
        { }

        // Used in special cases e.g. unit tests
        internal TaskEngine(bool unitTest)
        {
            // The order of steps matters: the audit trail needs the storage directory, and the
            // unavailability cache needs both the clock and the audit trail, so EngineTime must be
            // set before the cache is built.
            lock (m_SyncLock)
            {
                // The unit-test flag is passed through, so StorageHelper chooses the root
                // directory for a test or a normal run.
                var dirInfo = StorageHelper.GetDirectoryInfoRoot(unitTest);
                m_SchedulerAuditTrail = new SchedulerAuditTrail(dirInfo.FullName);

                // Reading the property resolves the legacy access service through ServiceLocator
                // now and caches it in m_ChromeleonLegacyAccess.
                var legacyAccess = ChromeleonLegacyAccess;
                // A fresh GUID is made for each engine instance and exposed through Identifier.
                m_TaskEngineIdentifier = Guid.NewGuid().ToString();
                m_IsUnitTest = unitTest;

                EngineTime = unitTest ? new UnitTestTime() : new DefaultSystemTime();
                DataVaultUnavailabilityDataCache = new SchedulerUnavailabilityDataCache(unitTest, EngineTime, m_SchedulerAuditTrail);
                // Each engine starts in TaskEngineCreated, which receives this engine as its
                // workflow machine so it can later call ChangeStatus.
                m_State = new TaskEngineCreated(this);
            }
        }

        /// <summary>
        /// Static, so one lock object is shared by every engine in the process rather than one per
        /// instance.
        /// </summary>
        public static readonly object CreatePathLock = new object();

        #region ITaskEngine Implementation

        public string Identifier
        {
            get
            {
                return m_TaskEngineIdentifier;
            }
        }

        public bool IsInTestMode
        {
            get { return m_IsUnitTest; }
        }

        public bool IsStartingUp
        {
            get
            {
                // Read under the lock because ChangeStatus may swap m_State on another thread.
                lock (m_SyncLock)
                {
                    return m_State.IsStartingUp;
                }
            }
        }

        public ISchedulerEngineTime EngineTime { get; private set; }

        public IAuditTrailLogger AuditTrail
        {
            get { return m_SchedulerAuditTrail; }
        }

        public IDataVaultUnavailabilityDataCache DataVaultUnavailabilityDataCache { get; private set; }

        public IAuditTrailAdministration AuditTrailAdministrator
        {
            get { return m_SchedulerAuditTrail; }
        }

        public IChromeleonLegacyAccess ChromeleonLegacyAccess
        {
            get
            {
                // Resolved on first access and cached; if ServiceLocator returns null, nothing is
                // cached and the next access asks again. This getter does not take m_SyncLock.
                return m_ChromeleonLegacyAccess ?? (m_ChromeleonLegacyAccess = ServiceLocator.GetService<IChromeleonLegacyAccess>());
            }
        }

        public void Start()
        {
            lock (m_SyncLock)
            {
                // Whether Start does anything depends on the current state, which may move the
                // engine on by calling ChangeStatus during this call.
                m_State.Start();
            }
        }

        public void Stop()
        {
            lock (m_SyncLock)
            {
                m_State.Stop();
            }
        }

        public void ChangeStatus(ITaskEngineStatus newStatus)
        {
            lock (m_SyncLock)
            {
                // Called by state objects to advance the lifecycle; the next forwarded call goes
                // to newStatus.
                m_State = newStatus;
            }
        }

        public void SendStartManuallyRequest(Contracts.Data.Task taskDataObject)
        {
            lock (m_SyncLock)
            {
                m_State.SendStartManuallyRequest(taskDataObject);
            }
        }

        public void SendStopTaskInstanceRequest(Contracts.Data.Task taskDataObject)
        {
            lock (m_SyncLock)
            {
                m_State.SendStopTaskInstanceRequest(taskDataObject);
            }
        }

        public void RunTestModeCleanup()
        {
            lock (m_SyncLock)
            {
                m_State.RunTestModeCleanup();
            }
        }

        public void Dispose()
        {
            lock (m_SyncLock)
            {
                // The current state is disposed first, then the audit trail that the
                // unavailability cache also holds; EngineTime is then cleared, so it reads null
                // after disposal.
                m_State.Dispose();
                AuditTrail.Dispose();
                EngineTime = null;
            }
        }

        /// <summary>
        /// The task management calls forward to the current state, which decides how a task is
        /// queued, removed or updated in that phase.
        /// </summary>
        public void EnqueueTaskData(Contracts.Data.Task taskDataObject)
        {
            lock (m_SyncLock)
            {
                m_State.EnqueueTaskData(taskDataObject);
            }
        }

        public bool RemoveTaskData(Contracts.Data.Task taskDataObject)
        {
            lock (m_SyncLock)
            {
                return m_State.RemoveTaskData(taskDataObject);
            }
        }

        public void UpdateTaskData(Contracts.Data.Task taskDataObject)
        {
            lock (m_SyncLock)
            {
                   m_State.UpdateTaskData(taskDataObject);
            }
        }
        #endregion

        #region ITaskInstanceController members

        /// <summary>
        /// Lookups take the same lock as changes, so a lookup never runs while another thread swaps
        /// m_State.
        /// </summary>
        public Contracts.Data.Task GetTaskDataByIdentifier(Contracts.Data.Task taskDataWithTaskIdentifier)
        {
            lock (m_SyncLock)
            {
                return m_State.GetTaskDataByIdentifier(taskDataWithTaskIdentifier);
            }
        }

        public IList<Contracts.Data.Task> GetTaskDataList()
        {
            lock (m_SyncLock)
            {
                return m_State.GetTaskDataList();
            }
        }

        public IList<TaskInstanceInfo> GetTaskStatusDataList()
        {
            lock (m_SyncLock)
            {
                return m_State.GetTaskStatusDataList();
            }
        }

        public TaskInstanceInfo GetTaskStatusData(Contracts.Data.Task taskDataObject)
        {            
            lock (m_SyncLock)
            {
                return m_State.GetTaskStatusData(taskDataObject);
            }
        }

        public IList<Contracts.Data.Task> GetDiagnosticTestTaskList(DiagnosticTaskIdentifier diagnosticTaskIdentifier)
        {
            return m_State.GetDiagnosticTestTaskList(diagnosticTaskIdentifier);
        }

        #endregion

        #region Touchdown API 

        /// <summary>
        /// The Touchdown methods forward under the lock like the rest; their string results come
        /// unchanged from the current state.
        /// </summary>
        public string AddOrUpdateInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            lock (m_SyncLock)
            {
                return m_State.AddOrUpdateInstrumentAuditTrailSynchronization(dataObject);
            }
        }

        public void RemoveInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            lock (m_SyncLock)
            {
                m_State.RemoveInstrumentAuditTrailSynchronization(dataObject);
            }
        }

        public CustomizedSyncStatusInfo GetTaskStatusOfInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            lock (m_SyncLock)
            {
                return m_State.GetTaskStatusOfInstrumentAuditTrailSynchronization(dataObject);
            }
        }

        public IList<CustomizedSyncParameters> GetTaskStatusListOfInstrumentAuditTrailSynchronization()
        {
            lock (m_SyncLock)
            {
                return m_State.GetTaskStatusListOfInstrumentAuditTrailSynchronization();
            }
        }

        public string AddDownload(DownloadParams downloadParams)
        {
            lock (m_SyncLock)
            {
                return m_State.AddDownload(downloadParams);
            }
        }

        public string AddSynchronizeRawData(Uri urlOfTheSequenceLocatedOnXVault, bool interactive)
        {
            lock (m_SyncLock)
            {
                return m_State.AddSynchronizeRawData(urlOfTheSequenceLocatedOnXVault, interactive);
            }
        }

        public string AddUpload(Uri urlOfTheSequenceLocatedOnTheXVault, bool interactive)
        {
            lock (m_SyncLock)
            {
                return m_State.AddUpload(urlOfTheSequenceLocatedOnTheXVault, interactive);
            }
        }

        public string AddCleanupXVault()
        {
            lock (m_SyncLock)
            {
                return m_State.AddCleanupXVault();
            }
        }

        public TaskStatusResponse GetInstrumentTaskStatusData(Contracts.Data.Task taskDataObject)
        {
            lock (m_SyncLock)
            {
                return m_State.GetInstrumentTaskStatusData(taskDataObject);
            }
        }
        #endregion

        #region Maintenance Task

        /// <summary>
        /// The maintenance calls forward diagnostic task scheduling to the current state;
        /// MoveScheduledDiagnosticTasks returns the state's success flag unchanged.
        /// </summary>
        public Contracts.Data.Task SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo)
        {
            lock (m_SyncLock)
            {
                return m_State.SetScheduledDiagnosticTask(taskInfo);
            }
        }

        public IList<DiagnosticTaskInfo> GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            lock (m_SyncLock)
            {
                return m_State.GetScheduledDiagnosticTasks(taskIdentifier);
            }
        }

        public void RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            lock (m_SyncLock)
            {
                m_State.RemoveScheduledDiagnosticTasks(taskIdentifier);
            }
        }

        public bool MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier originInstrument, DiagnosticTaskIdentifier targetInstrument)
        {
            lock (m_SyncLock)
            {
                return m_State.MoveScheduledDiagnosticTasks(originInstrument, targetInstrument);
            }
        }
        #endregion

    }
}
