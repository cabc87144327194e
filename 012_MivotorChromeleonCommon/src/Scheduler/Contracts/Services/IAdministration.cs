using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Services
{
    /// <summary>
    /// The WCF <see cref="ServiceContractAttribute">ServiceContract</see> for the Scheduler Administration Service.         
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon/2010/02/AdmininstrationScheduler", Name = "AdmininstrationScheduler")]
    public interface IAdministration : ICommon
    {
        #region Adding-Task Functions
        //*******************************************************
        //*             Adding-Task Functions
        //*******************************************************
        /// <summary>
        /// In this function a task will be written into the database and checked if task was added correctly.    
        /// </summary>
        /// <param name="otaTask">Task contains the values the user has specified.</param>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task is added, parsed and it contains the values the user has specified (maybe affected by restrictions on the server side).</return>
        /// <exception cref="CmSchedulerServiceFault">Database is not initialized, Inserting was not successful, ....</exception>
        [OperationContract (Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/AddTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/AddTaskResponse", Name = "AddTask")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> AddTask(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// In this function a task will be updated and checked if task was updated correctly.    
        /// </summary>
        /// <param name="otaTask">Task contains the values the user has specified.</param>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task is updated, parsed and it contains the values the user has specified (maybe affected by restrictions on the server side).</return>
        /// <exception cref="CmSchedulerServiceFault">Database is not initialized, Inserting was not successful, ....</exception>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/UpdateTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/UpdateTaskResponse", Name = "UpdateTask")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> UpdateTask(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// In this function a task will be deleted.    
        /// </summary>
        /// <param name="otaTask">Task contains the values the user has specified.</param>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task is deleted.</return>
        /// <exception cref="CmSchedulerServiceFault">Database is not initialized, Inserting was not successful, ...</exception>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/RemoveTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/RemoveTaskResponse", Name = "RemoveTask")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> RemoveTask(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// In this function a task will be Disabled.    
        /// </summary>
        /// <param name="otaTask">Task contains the values the user has specified.</param>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task is disabled.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/DisableTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/DisableTaskResponse", Name = "DisableTask")]
        XmlSerializationAdapter<TaskListCommandResponse> DisableTask(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// In this function a task will be Enabled.    
        /// </summary>
        /// <param name="otaTask">Task contains the values the user has specified.</param>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task is enabled.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/EnableTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/EnableTaskResponse", Name = "EnableTask")]
        XmlSerializationAdapter<TaskListCommandResponse> EnableTask(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// This function gives back an List with all tasks, which meets the values of the query variable.
        /// If no task is in the database the list will be empty.
        /// If no <paramref name="otaQuery" />Query.TaskSpecification is given no specification will be used.
        /// </summary>
        /// <param name="otaQuery">Query contains the some constrictions for the query (<see cref="Query"/>).</param>
        /// <exception cref="CmSchedulerServiceFault">Database is not initialized, Inserting was not successful, ...</exception>
        /// <return>Response contains a list with all existing tasks which meets the restrictions of the query.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/GetTasks", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/GetTasksResponse",Name = "GetTasks")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> GetTasks(XmlSerializationAdapter<Query> otaQuery);

        #endregion

        #region TaskInstances
        //*******************************************************
        //*             TaskInstances
        //*******************************************************

        /// <summary>
        /// Aborts a task instance.
        /// </summary>
        /// <param name="otaTask">The task with the <see cref="TaskStatus">status</see> Waiting or Running.</param>        
        /// <exception cref="CmSchedulerServiceFault">No running task instance found or the task is not in running status, the scheduler service isn't 'Running', DB-Error…</exception>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task instance was aborted.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/AbortTaskInstance", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/AbortTaskInstanceResponse", Name = "AbortTaskInstance")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> AbortTaskInstances(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// Starts one instance of a task regardless if the task is enabled and the state of the trigger.
        /// </summary>
        /// <param name="otaTask">The task must contain an id: either task.Id or task.LegacyId. Other task components are ignored.</param>        
        /// <exception cref="CmSchedulerServiceFault">Starting of a task instance was not successful.</exception>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the task instance was started.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/StartTaskInstance", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/StartTaskInstanceResponse", Name = "StartTaskInstance")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> StartTaskInstance(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// Sets the next execution time of the task.
        /// </summary>
        /// <param name="otaTask">The task with updated trigger information.</param>        
        /// <exception cref="CmSchedulerServiceFault">Failed to set next execution time.</exception>
        /// <return>It will be returned a <see cref="TaskListCommandResponse"/>. If no exception will be throwned the next execution time was set.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/IndicateNextTaskInstance", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2009/10/Scheduler/IndicateNextTaskInstanceResponse", Name = "IndicateNextTaskInstance")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskListCommandResponse> IndicateNextTaskInstance(XmlSerializationAdapter<Task> otaTask);

        /// <summary>
        /// Loads certain infos of a task, which are formatted as strings.
        /// </summary>
        /// <param name="otaTask">Contains the results and task data.</param>
        /// <return>TaskInstanceInfo contains all available values of a task.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/04/Scheduler/LoadTaskInstanceInfo", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/04/Scheduler/LoadTaskInstanceInfoResponse", Name  = "LoadTaskInstanceInfo")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskInstanceInfo> LoadTaskInstanceInfo(XmlSerializationAdapter<Task> otaTask);
        #endregion

        #region AuditTrail
        //*******************************************************
        //*             AuditTrail
        //*******************************************************

        /// <summary>
        /// Gets all audit trail entries with a timestmap in between the 
        /// time range of startTime and endTime, taking into account limit
        /// and offset parameters.
        /// </summary>
        /// <return>returns a the list of audit trail entries.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/09/Scheduler/GetAuditTrailRequest", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/09/Scheduler/GetAuditTrailResponse", Name = "GetAuditTrail")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<GetAuditTrailResponse> GetAuditTrail(XmlSerializationAdapter<GetAuditTrailRequest> request);

        #endregion

        #region Scheduler Settings
        //*******************************************************
        //*             Scheduler Settings
        //*******************************************************
        /// <summary>
        /// Get all current settings of the scheduler.
        /// </summary>
        /// <returns>Scheduler Settings containing the new values.</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/GetSchedulerSettings", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/GetSchedulerSettingsResponse", Name = "GetSchedulerSettings", IsOneWay=false)]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<SchedulerSettingsResponse> GetSchedulerSettings();

        /// <summary>
        /// Sets all settings of the scheduler.
        /// </summary>
        /// <param name="schedulerSettings">Scheduler Settings containing the new values.</param>
        /// <returns>Scheduler Settings containing the updated values.</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/SetSchedulerSettingsRequest", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/SetSchedulerSettingsResponse", Name = "SetSchedulerSettings")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<SchedulerSettingsResponse> SetSchedulerSettings(XmlSerializationAdapter<SetSchedulerSettingsRequest> request);
        #endregion

        #region Common interface additions
        /// <summary>
        /// Get server time in seconds from 1970/01/01 00:00:00 in universal time
        /// of format <see cref="System.Runtime.Serialization.DataMember.StringFormat"/>
        /// === false: System.DateTime.Now.ToLongDateTimeString()
        /// === true: e.g.: yyyy/MM/dd HH:mm:ss.
        /// </summary>
        /// <returns>string containing the server time in seconds from year 1970 until now.</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/10/Scheduler/GetServerTimeRequest", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/GetServerTimeResponse", Name = "GetServerTime")]
        string GetServerTime();

        /// <summary>
        /// This operation returns a multi-line string where every line contains
        /// a time zone info, delimited by new-line ("\r\n"). Every line contains four
        /// fields, separated by a '|':
        /// Field 1: difference (as hh:mm-string) to UTC without sign.
        /// Field 2: Display Name.
        /// Field 3: Standard Name.
        /// Field 4: Id.
        /// </summary>
        /// <returns>a multi-line string of timezone information.</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/10/Scheduler/GetTimeZoneInfoRequest", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/10/Scheduler/GetTimeZoneInfoResponse", Name = "GetTimeZoneInfo")]
        string GetTimeZoneInfo();

        /// <summary>
        /// This operation will check the given CM6 Login account by logging into the Chromeleon 6 server
        /// </summary>        
        /// <returns>if all given parameters could be successfully used for login to the CM6 server = true</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2014/02/Scheduler/CheckCm6UserAccountRequest", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2014/02/Scheduler/CheckCm6UserAccountResponse", Name = "CheckCm6UserAccount")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<CheckCm6UserAccountResponse> CheckCm6UserAccount(XmlSerializationAdapter<CheckCm6UserAccountRequest> request);

        /// <summary>
        /// This operation will check if a certain CM6 datasource type is available on the CM6 server.
        /// </summary>        
        /// <returns>true if at least one datasource of a given type is running on the CM6 server</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2014/02/Scheduler/CheckCm6DataSourcesRequest", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2014/02/Scheduler/CheckCm6DataSourcesResponse", Name = "CheckCm6DataSources")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<CheckCm6DataSourcesResponse> CheckCm6DataSources(XmlSerializationAdapter<CheckCm6DataSourcesRequest> request);

        #endregion
    }
}
