/*
 * Holds the workflow engine and task queues for each engine state, and defines the Created state,
 * which accepts no requests until it is started. TaskEngineStateBase keeps the engine reference
 * and a TaskDataQueues instance, passes engine services through to derived states and disposes the
 * queues. TaskEngineCreated must get its engine before it builds its queues, because the queue
 * arguments are read through that engine. Start initializes the queues, registers a cleanup-task
 * observer and then hands this state to TaskEngineWorkflow.Transform. Every other request method
 * goes through ThrowIsRestartingFaultException, which raises a service fault unless the engine is
 * in test mode.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;

    using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

    /// <summary>
    /// Shared base for engine states, holding the engine reference and the queue set that the
    /// states operate on.
    /// </summary>
    internal class TaskEngineStateBase : IDisposable
    {
        /// <summary>
        /// All pass-through properties below read this field, so they throw NullReferenceException
        /// until Engine has been assigned.
        /// </summary>
        private ITaskEngineWorkflowMachine m_Engine;

        /// <summary>
        /// Owned by the state: Dispose releases it.
        /// </summary>
        private TaskDataQueues m_TaskDataQueues;

        public TaskEngineStateBase()
        {
        }

        public ITaskEngineWorkflowMachine Engine
        {
            get
            {
                return m_Engine;
            }

            set
            {
                m_Engine = value;
            }
        }

        public string Identifier
        {
            get
            {
                return m_Engine.Identifier;
            }
        }

        public bool IsInTestMode
        {
            get
            {
                return Engine.IsInTestMode;
            }
        }

        public ISchedulerEngineTime EngineTime
        {
            get
            {
                return Engine.EngineTime;
            }
        }

        public IAuditTrailLogger AuditTrail
        {
            get
            {
                return Engine.AuditTrail;
            }
        }

        public IAuditTrailAdministration AuditTrailAdministrator
        {
            get
            {
                return Engine.AuditTrailAdministrator;
            }
        }

        public IChromeleonLegacyAccess ChromeleonLegacyAccess
        {
            get
            {
                return Engine.ChromeleonLegacyAccess;
            }
        }

        public IDataVaultUnavailabilityDataCache DataVaultUnavailabilityDataCache
        {
            get
            {
                return Engine.DataVaultUnavailabilityDataCache;
            }
        }

        public TaskDataQueues TaskDataQueues
        {
            get
            {
                return m_TaskDataQueues;
            }

            set
            {
                m_TaskDataQueues = value;
            }
        }

        /// <summary>
        /// The queues may never have been assigned, hence the null check; derived states can
        /// override this to release more.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.TaskDataQueues != null)
            {
                this.TaskDataQueues.Dispose();
            }
        }
    }

    internal class TaskEngineCreated : TaskEngineStateBase, ITaskEngineStatus, IInstrumentTaskScheduleEngine, IInstrumentAuditTrailTaskScheduleEngine
    {
        public EngineStates Name
        {
            get
            {
                return EngineStates.Created;
            }
        }

        public TaskEngineCreated(ITaskEngineWorkflowMachine taskScheduleEngine)
        {
            // Must come first, because Identifier, IsInTestMode and
            // DataVaultUnavailabilityDataCache on the next line all dereference Engine.
            Engine = taskScheduleEngine;
            this.TaskDataQueues = new TaskDataQueues(Identifier, IsInTestMode, DataVaultUnavailabilityDataCache);
        }

        /// <summary>
        /// Like the other request methods here, this is rejected with a fault unless the engine is
        /// in test mode, and then does nothing.
        /// </summary>
        public void SendStopTaskInstanceRequest(Task taskDataObject) 
        {
            ThrowIsRestartingFaultException();
        }

        public void SendStartManuallyRequest(Task taskDataObject) 
        {
            ThrowIsRestartingFaultException();
        }
        
        public void EnqueueTaskData(Task taskDataObject)
        {
            ThrowIsRestartingFaultException();
        }

        public bool RemoveTaskData(Task taskDataObject)
        {
            ThrowIsRestartingFaultException();

            // Reached only in test mode, since otherwise the guard throws; callers then see the
            // request as not removed.
            return false;
        }

        public void UpdateTaskData(Task taskDataObject)
        {
            ThrowIsRestartingFaultException();
        }

        /// <summary>
        /// In test mode the guard returns, so each query in this state yields null rather than
        /// data.
        /// </summary>
        public Task GetTaskDataByIdentifier(Task dataObject)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public IList<Task> GetTaskDataList()
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public IList<TaskInstanceInfo> GetTaskStatusDataList()
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public TaskInstanceInfo GetTaskStatusData(Task taskDataObject)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public IList<Task> GetDiagnosticTestTaskList(DiagnosticTaskIdentifier diagnosticTaskIdentifier)
        {
            ThrowIsRestartingFaultException();

            return null;
        }
        
        /// <summary>
        /// Nothing to clean up while the engine is only created.
        /// </summary>
        public void RunTestModeCleanup()
        {
        }

        /// <summary>
        /// Constant true in this state, so the guard in ThrowIsRestartingFaultException throws on
        /// every call outside test mode.
        /// </summary>
        public bool IsStartingUp
        {
            get
            {
                return true;
            }
        }

        public void Start()
        {
            // The queues get the engine's audit trail and clock here rather than in the
            // constructor, so they have what they need before the observer is added.
            this.TaskDataQueues.ExtInitialize(Engine.AuditTrail, Engine.EngineTime);
            Task c = InstrumentsTaskFactory.CreateCleanupXVaultKeptRawDataTaskDefinition();
            // The observer is built around a cleanup task definition from the factory and is
            // attached to the queues as a special task observer.
            this.TaskDataQueues.ExtAddSpecialTaskObserver(new CacheAlgorithmObserver(c));

            // Runs last, after the queues are initialized and observed, and passes this state to
            // TaskEngineWorkflow.Transform.
            TaskEngineWorkflow.Transform(this);
        }

        /// <summary>
        /// A created engine cannot be stopped outside test mode; the call faults like any other
        /// request.
        /// </summary>
        public void Stop()
        {
            ThrowIsRestartingFaultException();
        }

        public string AddOrUpdateInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public void RemoveInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            ThrowIsRestartingFaultException();
        }

        public CustomizedSyncStatusInfo GetTaskStatusOfInstrumentAuditTrailSynchronization(CustomizedSyncParameters dataObject)
        {
            ThrowIsRestartingFaultException();

            return null;
        }
        
        public IList<CustomizedSyncParameters> GetTaskStatusListOfInstrumentAuditTrailSynchronization()
        {
            ThrowIsRestartingFaultException();

            return null;
        }
        
        public string AddDownload(DownloadParams downloadParams)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        /// <summary>
        /// The URL and interactive flag are not used in this state; only the guard runs.
        /// </summary>
        public string AddSynchronizeRawData(Uri urlOfTheSequenceLocatedOnXVault, bool interactive)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public string AddUpload(Uri urlOfTheSequenceLocatedOnTheXVault, bool interactive)
        {
            ThrowIsRestartingFaultException();

            return null;
        }
        
        public string AddCleanupXVault()
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public TaskStatusResponse GetInstrumentTaskStatusData(Task taskDataObject)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        /// <summary>
        /// In test mode it returns silently and the caller returns its default (null or false).
        /// Otherwise, with IsStartingUp true, it throws
        /// FaultException&lt;CmSchedulerServiceFault&gt;, which WCF passes to a service client as a
        /// typed fault carrying the starting-up message.
        /// </summary>
        private void ThrowIsRestartingFaultException()
        {
            if (IsInTestMode)
            {
                return;
            }

            if (IsStartingUp)
            {
                throw new FaultException<CmSchedulerServiceFault>(new CmSchedulerServiceFault(SchedulerResources.RequestWasRejectedBecauseSystemIsStartingUp));
            }
        }

        public IList<DiagnosticTaskInfo> GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public Task SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo)
        {
            ThrowIsRestartingFaultException();

            return null;
        }

        public void RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier)
        {
            ThrowIsRestartingFaultException();
        }

        /// <summary>
        /// Returns false only in test mode, where no move takes place.
        /// </summary>
        public bool MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier originInstrument, DiagnosticTaskIdentifier targetInstrument)
        {
            ThrowIsRestartingFaultException();

            return false;
        }

    }
}
