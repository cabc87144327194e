using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.AuditTrail;
using Mivotor.Chromeleon.Common.Scheduler.Model;
using Mivotor.Common.Serialization;
using ErrorCode = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter.ErrorCode;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Contains the condition of the task and the amount of start.
    /// </summary>
#endif
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public class TaskInstanceInfo : ICmExtensibleDataObject, IComparable<TaskInstanceInfo>, IUniqueItem<string>, ICloneable, ITaskInstanceInfo
    {
        #region Private Fields
#pragma warning disable 169
        /// <summary>
        /// This List instance shall never be replaced during runtime.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "Actions", IsRequired = true)]
        private readonly List<TaskAction> m_Actions;

        /// <summary>
        /// This List instance shall never be replaced during runtime.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "Errors", IsRequired = true)]
        private readonly List<ErrorCode> m_ErrorCodes;

        /// <summary>
        /// This List instance shall never be replaced during runtime.
        /// </summary>
        [CmDataMemberAttribute(MemberName = "ObjectHandles", IsRequired = true)]
        private readonly List<TaskInstanceObjectHandle> m_ObjectHandles;
#pragma warning restore 169
        [CmDataMemberAttribute(MemberName = "Status", IsRequired = true)]
        private readonly EnumSerializationAdapter<TaskStatus> m_SerializedEnumGlobalTaskStatus;
        [CmDataMemberAttribute(MemberName = "InterpreterStatus", IsRequired = true)]
        private readonly EnumSerializationAdapter<TaskInterpreterStatus> m_SerializedEnumInternalTaskStatus;
        #endregion Private Fields

        #region Constructors
        /// <summary>
        /// Constructor for serialization
        /// </summary>
        public TaskInstanceInfo()
        {
            m_SerializedEnumGlobalTaskStatus = new EnumSerializationAdapter<TaskStatus>();
            m_SerializedEnumInternalTaskStatus = new EnumSerializationAdapter<TaskInterpreterStatus>();
            m_ObjectHandles = new List<TaskInstanceObjectHandle>();
            m_Actions = new List<TaskAction>();
            m_ErrorCodes = new List<ErrorCode>();
            Progress = new TaskProgress();

            Result = string.Empty;
            StartTime = DateTime.MinValue;
            PreviousStart = DateTime.MinValue;
            Status = TaskStatus.Waiting;
            RestartCount = 0;
            Instances = 0;
            StorePersistent = true;
            XVaultUrl = null;
            OriginalUrl = null;
            DataVaultUnvailability = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="task"></param>
        public TaskInstanceInfo(Task task) : this(task.Identifier, task.StorePersistent)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private TaskInstanceInfo(string taskIdentifier, bool storePersistent) : this()
        {
            Identifier = taskIdentifier;
            StorePersistent = storePersistent;
        }
        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// For interface <see cref="ITaskInstanceInfo"/>.
        /// </summary>
        public TaskStatus Status
        {
            get { return m_SerializedEnumGlobalTaskStatus.Value; }
            set { m_SerializedEnumGlobalTaskStatus.Value = value; }
        }

#if !DP3332
        /// <summary>
        /// The time the task was last run.
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public DateTime        PreviousStart              { get; set; }
#if !DP3332
        /// <summary>
        /// Total number of times the task has been restarted.
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public int             RestartCount               { get; set; }
#if !DP3332
        /// <summary>
        /// Number of concurrently existing instances.
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public int             Instances                  { get; set; }
#if !DP3332
        /// <summary>
        /// Determines if the instance has been initialized.
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public bool InstanceCreated { get; set; }

#if !DP3332
        /// <summary>
        /// Progress of the task instance.
        /// </summary>
#endif
        [CmDataMemberAttribute]
        public TaskProgress Progress { get; set; }
#if !DP3332
        /// <summary>
        /// Time task initiated.
        /// </summary>
#endif
        [CmDataMemberAttribute]
        public DateTime        StartTime                  { get; set; }

        [CmDataMemberAttribute]
        public bool StorePersistent { get; set; }

        #endregion Public Properties
        /// <summary>
        /// Determines if the task error code list contains fatal errors.
        /// </summary>
        public bool ContainsFatalErrors { get { return m_ErrorCodes.Any(errorCode => errorCode.IsFatal); } }

        /// <summary>
        /// The first fatal error code of the task error code list.
        /// </summary>
        public ErrorCode FirstFatalErrorCode { get { return m_ErrorCodes.FirstOrDefault(errorCode => errorCode.IsFatal); } }

        /// <summary>
        /// The first error code of the task error code list.
        /// </summary>
        public ErrorCode FirstErrorCode { get { return m_ErrorCodes.FirstOrDefault(); } }

        /// <summary>
        /// Status of the actual execution.
        /// </summary>
        public TaskInterpreterStatus TaskInterpreterStatus
        {
            get { return m_SerializedEnumInternalTaskStatus.Value; }
            set { m_SerializedEnumInternalTaskStatus.Value = value; }
        }

#if !DP3332
        /// <summary>
        /// Returns the list of all TaskInstanceObjectHandle of the task instance.
        /// </summary>
#endif
        public List<TaskInstanceObjectHandle> ObjectHandles
        {
            get { return m_ObjectHandles; }
        }

#if !DP3332
        /// <summary>
        /// Returns the list of all TaskAction of the task instance.
        /// </summary>
#endif

        public IEnumerable<TaskAction> Actions
        {
            get { return m_Actions; }
        }

        /// <summary>
        /// This flag prevents from saving taks instance on progress changed events
        /// </summary>
        public bool DoNotSaveOnProgressChanged { get; set; }

        /// <summary>
        /// Url of the XVault data vault
        /// </summary>
        [CmDataMemberAttribute]
        public Uri XVaultUrl { get; set; }
        /// <summary>
        /// Url of the original data vault that was used at the time of switching to temporary storage
        /// </summary>
        [CmDataMemberAttribute]
        public Uri OriginalUrl { get; set; }
        /// <summary>
        /// At least one data vault fed onto the task in question is unavailable,<para/>
        /// and the task hence has not successfully run with full diversity of data vaults.
        /// </summary>
        public bool DataVaultUnvailability { get; set; }
        #region ICmExtensibleDataObject Members
        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion ICmExtensibleDataObject Members

        #region Public methods

        #region IComparable<Task> Members
        public int CompareTo(TaskInstanceInfo other)
        {
            if (InstanceCreated != other.InstanceCreated)
                return InstanceCreated == false ? -1 : +1;

            if (Status != other.Status)
                return (int) Status <= (int) other.Status ? -1 : +1;
            return PreviousStart.CompareTo(other.PreviousStart);
        }
        #endregion IComparable<Task> Members

#if !DP3332
        /// <summary>
        /// Returns a localized string representing the status
        /// </summary>
#endif
        public string LocalizedStatusString { get { return Status.ToLocalizedString(); } }

#if !DP3332
        /// <summary>
        /// Task result.
        /// </summary>
#endif
        [CmDataMemberAttribute(IsRequired = true)]
        public string Result { get; set; }
        [CmDataMemberAttribute(IsRequired = true)]
        public string Identifier { get; set; }
        #endregion Public Methods

        #region ICloneable Members
        public object Clone()
        {
            var taskInstanceInfo = new TaskInstanceInfo(Identifier, StorePersistent)
                               {
                                   InstanceCreated = InstanceCreated,
                                   Instances = Instances,
                                   StartTime = StartTime,
                                   PreviousStart = PreviousStart,
                                   RestartCount = RestartCount,
                                   Result = Result,
                                   Status = Status,
                                   TaskInterpreterStatus = TaskInterpreterStatus,
                                   DoNotSaveOnProgressChanged = DoNotSaveOnProgressChanged,
                                   Progress = new TaskProgress()
                                              {
                                                  Current = Progress.Current,
                                                  Max = Progress.Max
                                              },
                                   XVaultUrl = XVaultUrl,
                                   OriginalUrl = OriginalUrl,
                                   DataVaultUnvailability = DataVaultUnvailability,
                               };

            foreach (TaskInstanceObjectHandle taskInstanceObjectHandle in ObjectHandles)
                taskInstanceInfo.AddObjectHandle(taskInstanceObjectHandle.Clone() as TaskInstanceObjectHandle);
            foreach (TaskAction action in Actions)
                taskInstanceInfo.AddAction(action.Clone() as TaskAction);
            foreach (var action in m_ErrorCodes)
                taskInstanceInfo.AddErrorCode(action.Clone() as ErrorCode);
            return taskInstanceInfo;
        }

        public void AddObjectHandle(TaskObjectHandle taskObjectHandle)
        {
            ObjectHandles.Add(new TaskInstanceObjectHandle(taskObjectHandle));
        }
        #endregion ICloneable Members

        public void AddAction(TaskAction taskAction)
        {
            m_Actions.Add(taskAction);
        }

        /// <summary>
        /// Adds a new error code to the task error code list.
        /// </summary>
        /// <param name="errorCode"></param>
        public void AddErrorCode(ErrorCode errorCode)
        {
            m_ErrorCodes.Add(errorCode);
        }

        /// <summary>
        /// Checks if the task has any source items.
        /// </summary>
        /// <returns>true if has no source items; otherwise false.</returns>
        public bool HasNoSourceItems()
        {
            return ObjectHandles.Any() == false;
        }

        /// <summary>
        /// Returns the <see cref="ObjectHandleType"/> of the first object handle added to the TaskInstanceInfo.
        /// </summary>
        /// <returns>The <see cref="ObjectHandleType"/> of the task instance.</returns>
        public ObjectHandleType GetSourceItemType()
        {
            TaskInstanceObjectHandle firstObjectHandle = ObjectHandles.First();

            if (firstObjectHandle.ObjectHandle != null)
                return firstObjectHandle.ObjectHandle.Type;

            // Note: This case should never happen
            return ObjectHandleType.UnknownEnumValue;
        }

        /// <summary>
        /// Resets the <see cref="ErrorCode" />s of the task. <see cref="ObjectHandles"/> and <see cref="TaskAction"/>s are not reset.
        /// </summary>
        public void DropLastErrorCodes()
        {
            // Clear the error list without touching the m_ErrorCodes list instance,
            // as the m_ErrorCodes list may be currently used by an other thread.
            m_ErrorCodes.Clear();
        }

        /// <summary>
        /// Resets the <see cref="ErrorCode" />s, <see cref="ObjectHandles"/> and <see cref="TaskAction"/>.
        /// Sets the task RestartCount to 0 and the TaskExecutionStatus to Unknown.
        /// </summary>
        public void DropOldRestartInfos()
        {
            // Clear the lists without touching the list instance, as the lists may be currently used by an other thread.
            ObjectHandles.Clear();
            m_Actions.Clear();
            m_ErrorCodes.Clear();
            RestartCount = 0;
            TaskInterpreterStatus = TaskInterpreterStatus.UnknownEnumValue;
        }

        internal void ClearActions()
        {
            // Clear the action list without touching the m_Actions list instance,
            // as the m_Actions list may be currently used by an other thread.
            m_Actions.Clear();
        }

        public IEnumerable<TaskInstanceObjectHandle> GetOpenObjectHandles()
        {
            return m_ObjectHandles.Where(taskInstanceObjectHandle => taskInstanceObjectHandle.ObjectHandleStatus != ObjectHandleStatus.Done).ToList();
        }
        #region Internal Methods

        internal bool HasNoActions()
        {
            return Actions == null || Actions.Any() == false;
        }
        #endregion Internal Methods

        #region Private Methods
        private void AddObjectHandle(TaskInstanceObjectHandle taskInstanceObjectHandle)
        {
            m_ObjectHandles.Add(taskInstanceObjectHandle);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(ObjectHandles.RedirectedItem),
                                    typeof(ObjectHandles.RedirectedFolderItem),
                                    typeof(ObjectHandles.RedirectedFolderItemResult),
                                    typeof(ObjectHandles.QueryItem),
                                    typeof(ObjectHandles.QueryItemResult),
                                    typeof(ObjectHandles.CopyItem),
                                    typeof(Actions.ExternalProgram),
                                    typeof(Actions.CopySequences),
                                    typeof(Actions.MoveSequences),
                                    typeof(Actions.Download),
                                    typeof(Actions.DownloadBaseMethodFromEWorkflow),
                                    typeof(Actions.Upload),
                                    typeof(Actions.CopySingleItem),
                                    typeof(Actions.Synchronization),
                                    typeof(Actions.TransferSequencesBase),
                                    typeof(Actions.CleanupDownload),
                                    typeof(Actions.CustomizedSynchronization),
                                    typeof(Actions.CleanupDataVaults),
                                    typeof(Actions.CleanupKeptRawData),
                                    typeof(Actions.DiagnosticTest),
                                    typeof(TaskInstanceObjectHandle),
                                    typeof(ErrorCode),
                                    typeof(TaskProgress)
            };
        }
        #endregion
    }
}
