using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using System.Collections.Generic;
using System.Diagnostics;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
// ReSharper restore CheckNamespace
{
#if !DP3332
    /// <summary>
    /// Determines the behavior of a task when new instances of a run are start
    /// </summary>
#endif
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class TaskSettings : ICloneable, ICmExtensibleDataObject
    {
        [CmDataMember(MemberName = "ExecutionTimeLimit", IsRequired = true)]
        private readonly TimeSpanSerializationAdapter m_TimeSpanSerializationAdapterExecutionTimeLimit;
        [CmDataMember(MemberName = "RestartInterval", IsRequired = true)]
        private readonly TimeSpanSerializationAdapter m_TimeSpanSerializationAdapterRestartInterval;
        [CmDataMember(MemberName = "MultipleInstances", IsRequired = true)]
        private readonly EnumSerializationAdapter<TaskInstancesPolicy> m_EnumSerializationAdapterTaskInstancePolicy;
        [CmDataMember(MemberName = "Priority", IsRequired = true)]
        private readonly SerializationAdapter.ProcessPriorityClass m_ProcessPriorityClass;

#if !DP3332
        /// <summary>
        /// Construction preventing creation of uninitialized object.
        /// </summary>
#endif
        public TaskSettings()
        {
            m_EnumSerializationAdapterTaskInstancePolicy = new EnumSerializationAdapter<TaskInstancesPolicy>();
            m_ProcessPriorityClass = new SerializationAdapter.ProcessPriorityClass();
            m_TimeSpanSerializationAdapterRestartInterval = new TimeSpanSerializationAdapter();
            m_TimeSpanSerializationAdapterExecutionTimeLimit = new TimeSpanSerializationAdapter();

            StartWhenAvailable = false;
            RestartProgressively = false;
            RestartInterval = TimeSpan.Zero;
            RestartCount = 0;
            MultipleInstances = TaskInstancesPolicy.IgnoreNew;
            AllowDemandStart = true;
            AllowHardTerminate = false;
            Priority = System.Diagnostics.ProcessPriorityClass.Normal;
            ExecutionTimeLimit = TimeSpan.Zero;
            Hidden = false;
            DeleteExpiredTaskAfter = false;
            DeleteWhenDisabled = false;
            ExpiresOnFailure = false;
            ExpiresOnSuccess = false;
            Enabled = true;
            StorePersistent = true;
        }

#if !DP3332
        /// <summary>
        /// If true the task is automatically persisted when the task is started.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "StorePersistent", IsRequired = false)]
        public bool StorePersistent { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets a value that indicates whether the task is enabled or not.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "Enabled", IsRequired = true)]
        public bool Enabled { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets a Boolean value that indicates that Task Scheduler can start the task at the next opportunity if the task missed the task start time.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "StartWhenAvailable", IsRequired = true)]
        public bool StartWhenAvailable { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets a value that indicates how long Task Scheduler should try to restart a task.
        /// </summary>
#endif
        public TimeSpan RestartInterval
        {
            get { return m_TimeSpanSerializationAdapterRestartInterval.TimeSpan; }
            set { m_TimeSpanSerializationAdapterRestartInterval.TimeSpan = value; }
        }

#if !DP3332
        /// <summary>
        /// Gets or sets the number of times that Task Scheduler will attempt to restart a task.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "RestartCount", IsRequired = true)]
        public int RestartCount { get; set; }

#if !DP3332
        /// <summary>
        /// Determines if the interval between two restarts extends each time the task failed to restart.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "RestartProgressively", IsRequired = false)]
        public bool RestartProgressively { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets the priority level of the task.
        /// </summary>
#endif
        public System.Diagnostics.ProcessPriorityClass Priority
        {
            get { return m_ProcessPriorityClass.Value; }
            set { m_ProcessPriorityClass.Value = value; }
        }

#if !DP3332
        /// <summary>
        /// Gets or sets a Boolean value that indicates that the Task Scheduler will hide the task.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "Hidden", IsRequired = true)]
        public bool Hidden { get; set; }

#if !DP3332
        /// <summary>
        /// Gets or sets a value that specifies the behavior when an instance of a task is already running
        /// </summary>
#endif
        public TaskInstancesPolicy MultipleInstances
        {
            get { return m_EnumSerializationAdapterTaskInstancePolicy.Value; }
            set { m_EnumSerializationAdapterTaskInstancePolicy.Value = value; }
        }

#if !DP3332
        /// <summary>
        /// Gets or sets a Boolean value that indicates that the task can be started by using either the Run command or the Context menu.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "AllowDemandStart", IsRequired = true)]
        public bool AllowDemandStart { get; set; }


#if !DP3332
        /// <summary>
        /// Gets or sets a value that indicates whether the task can be terminated by using TerminateProcess
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "AllowHardTerminate", IsRequired = true)]
        public bool AllowHardTerminate { get; set; }

#if !DP3332
        /// <summary>
        ///  Gets or sets the amount of time allowed to complete the task.
        /// </summary>
        /// <value>
        /// A <see cref="TimeSpan"/> value that indicates the amount of time before the task is terminated.
        /// If the value is <see cref="TimeSpan.Zero"/>, the execution time limit is infinite.
        /// </value>
#endif
        public TimeSpan ExecutionTimeLimit
        {
            get { return m_TimeSpanSerializationAdapterExecutionTimeLimit.TimeSpan; }
            set { m_TimeSpanSerializationAdapterExecutionTimeLimit.TimeSpan = value; }
        }

#if !DP3332
        /// <summary>
        /// Determines if the task shall be removed if it will no longer be executed.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "DeleteExpiredTaskAfter", IsRequired = true)]
        public bool DeleteExpiredTaskAfter { get; set; }

#if !DP3332
        /// <summary>
        /// Gets a value indicating whether a task expires after failed completion.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "ExpiresOnFailure")]
        public bool ExpiresOnFailure { get; set; }

#if !DP3332
        /// <summary>
        /// Gets a value indicating whether a task expires after successful completion.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "ExpiresOnSuccess")]
        public bool ExpiresOnSuccess { get; set; }

#if !DP3332
        /// <summary>
        /// Gets a value indicating whether a task shall be deleted when it gets disabled.
        /// </summary>
#endif
        [CmDataMemberAttribute(MemberName = "DeleteWhenDisabled")]
        public bool DeleteWhenDisabled { get; set; }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }
        #endregion

        #region ICloneable Members
        public object Clone()
        {
            var settings = new TaskSettings
                               {
                                   AllowDemandStart = AllowDemandStart,
                                   AllowHardTerminate = AllowHardTerminate,
                                   DeleteExpiredTaskAfter = DeleteExpiredTaskAfter,
                                   Enabled = Enabled,
                                   ExecutionTimeLimit = ExecutionTimeLimit,
                                   Hidden = Hidden,
                                   MultipleInstances = MultipleInstances,
                                   Priority = Priority,
                                   RestartCount = RestartCount,
                                   RestartInterval = RestartInterval,
                                   RestartProgressively = RestartProgressively,
                                   StartWhenAvailable = StartWhenAvailable,
                                   ExpiresOnFailure = ExpiresOnFailure,
                                   ExpiresOnSuccess = ExpiresOnSuccess,
                                   DeleteWhenDisabled = DeleteWhenDisabled,
                                   StorePersistent = StorePersistent,
                               };
            return settings;
        }
        #endregion ICloneable Members

        private static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>
                        {
                            typeof(SerializationAdapter.ProcessPriorityClass)
                        };
        }
    }
}
