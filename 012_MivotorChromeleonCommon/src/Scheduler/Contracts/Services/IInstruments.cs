using System;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Fault;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Services
{
    /// <summary>
    /// The WCF <see cref="ServiceContractAttribute">ServiceContract</see> for the Scheduler Instruments.
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivotor.com/namespaces/chromeleon/2010/02/InstrumentsScheduler", Name = "InstrumentsScheduler")]
    public interface IInstruments : ICommon
    {
        #region synchronization

        /// <summary>
        /// Start a synchronization task.        
        /// </summary>
        /// <param name="syncParams">Parameters to configure the sync task.</param>
        /// <return>It will be returned a <see cref="SyncRawDataResponse"/>. Containing information about the task, the synchronization entries and the retention status.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/04/Scheduler/SynchronizeRawData", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/SynchronizeRawDataResponse", Name = "Synchronize")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<SyncRawDataResponse> SynchronizeRawData(XmlSerializationAdapter<SyncParams> syncParams);

        /// <summary>
        /// Start a synchronization task for a specific folder in the data vault.
        /// </summary>
        /// <param name="customizedSyncParameters">The customized parameters for synchronization. If the folder is already in a synchronization, this opertion do nothing.</param>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/09/Scheduler/SynchronizeCustomized", IsOneWay = false, Name = "SynchronizeCustomized")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        void SynchronizeCustomized(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters);

        /// <summary>
        /// Remove a folder from synchronization.
        /// </summary>
        /// <param name="customizedSyncParameters">The customized sync paramters for a specific folder. If the folder is currently synchronizing, the synchronizing task will stopped immediately.</param>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/08/Scheduler/RemoveSynchronizeCustomized", IsOneWay = false, Name = "RemoveSynchronizeCustomized")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        void RemoveSynchronizeCustomized(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters);

        /// <summary>
        /// Cancel an active synchronization task.
        /// </summary>
        /// <param name="cancelTaskParameter">The product id of the instrumen and the task id of the synchronization task.</param>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/05/Scheduler/CancelTask", IsOneWay = false, Name = "CancelTask")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        void CancelTask(XmlSerializationAdapter<CancelTaskParams> cancelTaskParameter);

        /// <summary>
        /// Get the synchronization status of a customized folder.
        /// </summary>
        /// <param name="customizedSyncParameters">The customized sync paramters for a specific folder.</param>
        /// <return>The synchronization status of the folder.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/08/Scheduler/GetSynchronizeCustomizedStatus", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/08/Scheduler/GetSynchronizeCustomizedStatusResponce", Name = "GetSynchronizeCustomizedStatus")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<CustomizedSyncStatusInfo> GetSynchronizeCustomizedStatus(XmlSerializationAdapter<CustomizedSyncParameters> customizedSyncParameters);

        /// <summary>
        /// Get all registered customized sync parameters.
        /// </summary>
        /// <return>All customized sync parameters configured for automatic synchronization.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2010/09/Scheduler/GetAllCustomizedSyncParameters", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2010/09/Scheduler/GetAllCustomizedSyncParametersResponse", Name = "GetAllCustomizedSyncParameters")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<AllCustomizedSyncParameterResponse> GetAllCustomizedSyncParameters();

        #endregion

        #region data transfer

        /// <summary>
        /// Start a transfer task for the upload direction.
        /// </summary>
        /// <param name="uploadParams">Parameters to configure the transfer task.</param>
        /// <remarks>Task in this context means the transfer task and not the task specified.</remarks>
        /// <return>XmlSerializationAdapter<<see cref="UploadResponse"/>>. Containing information about the transfer task.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/Upload", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/UploadResponse", Name = "Upload")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<UploadResponse> Upload(XmlSerializationAdapter<UploadParams> uploadParams);

        /// <summary>
        /// Start a transfer task for the download diretion.
        /// </summary>
        /// <param name="downloadParams">Parameters to configure the transfer task.</param>
        /// <remarks>Task in this context means the transfer task and not the task specified.</remarks>
        /// <return>XmlSerializationAdapter<<see cref="DownloadResponse"/>>. Containing information about the transfer task.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/Download", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/DownloadResponse", Name = "Download")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<DownloadResponse> Download(XmlSerializationAdapter<DownloadParams> downloadParams);

        /// <summary>
        /// Remove a task from the database.
        /// </summary>
        /// <param name="task">The task to remove.</param>
        /// <return>XmlSerializationAdapter<<see cref="RemoveTaskResponse"/>>. Containing the task id for the controller and the task id of the removed task.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/RemoveTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/RemoveTaskResponce", Name = "RemoveTask")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<RemoveTaskResponse> RemoveTask(XmlSerializationAdapter<Task> task);

        /// <summary>
        /// Get the status of a task
        /// </summary>
        /// <param name="task">The task of which the status is needed.</param>
        /// <returns>XmlSerializationAdapter<<see cref="TaskStatusResponse"/>>. containing the status of the task.</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/GetTaskStatus", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2011/03/Scheduler/GetTaskStatusResponse", Name = "GetTaskStatus")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<TaskStatusResponse> GetTaskStatus(XmlSerializationAdapter<Task> task);

        #endregion

        #region data cleanup

        /// <summary>
        /// Removes space occupied by files of Acquired data that are not indicated 
        /// in the Mivotor XML Data (DXD) files. The DXD files will be updated to 
        /// reflect the cleanup.
        /// </summary>
        /// <return>XmlSerializationAdapter<<see cref="CleanupXVaultResponse"/>>. Containing information about the xvault cleanup response.</return>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2011/05/Scheduler/CleanupXVault", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2011/05/Scheduler/CleanupXVaultResponse", Name = "CleanupXVault")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<CleanupXVaultResponse> CleanupXVault();

        #endregion

        #region diagnostic

        /// <summary>
        /// Sets the repetition settings of a diagnostic task
        /// </summary>
        /// <param name="task">Object containing the task settings</param>
        /// <returns><see cref="DiagnosticTaskResponse"/>. The results of the response operation</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/SetScheduledDiagnosticTask", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/DiagnosticTaskResponse", Name = "SetScheduledDiagnosticTask")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<DiagnosticTaskResponse> SetScheduledDiagnosticTask(XmlSerializationAdapter<DiagnosticTaskInfo> task);

        /// <summary>
        /// Gets the repetition settings of a diagnostic task
        /// </summary>
        /// <returns><see cref="DiagnosticTaskResponse"/>. The results of the response operation</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/GetScheduledDiagnosticTasks", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/DiagnosticTaskResponse", Name = "GetScheduledDiagnosticTasks")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<DiagnosticTaskResponse> GetScheduledDiagnosticTasks(XmlSerializationAdapter<DiagnosticTaskIdentifier> task);

        /// <summary>
        /// Removes the repetition settings of a diagnostic task
        /// </summary>
        /// <param name="task">Object with instrument identifier</param>
        /// <returns><see cref="DiagnosticTaskResponse"/>. The results of the response operation</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/RemoveScheduledDiagnosticTasks", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/DiagnosticTaskResponse", Name = "RemoveScheduledDiagnosticTasks")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<DiagnosticTaskResponse> RemoveScheduledDiagnosticTasks(XmlSerializationAdapter<DiagnosticTaskIdentifier> task);
        
        #endregion
        /// <summary>
        /// Replaces the scheduled diagnostic task of the sourceTask with the
        /// scheduled diagnostic task of the targetTask.
        /// The diagnostic type of the source and target task doesn't has to be the same.
        /// The created reports will also be transferred.
        /// </summary>
        /// <returns><see cref="DiagnosticTaskResponse"/>. The results of the response operation</returns>
        [OperationContract(Action = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/MoveScheduledDiagnosticTasks", ReplyAction = "http://www.mivotor.com/namespaces/chromeleon/2019/09/Scheduler/DiagnosticTaskResponse", Name = "MoveScheduledDiagnosticTasks")]
        [FaultContract(typeof(CmSchedulerServiceFault))]
        XmlSerializationAdapter<DiagnosticTaskResponse> MoveScheduledDiagnosticTasks(XmlSerializationAdapter<DiagnosticTaskIdentifier> sourceTaskIdentifier, XmlSerializationAdapter<DiagnosticTaskIdentifier> targetTaskIdentifier);
	}
}
