/*
 * Client interface for instrument tasks on a scheduler server. It covers download, raw data
 * synchronization, upload, task status, removal, reset, and customized synchronizations. Download,
 * SynchronizeRawData and Upload return a string. GetTaskStatus takes a task identifier string.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Common.Serialization;
using System.Collections.Generic;
using System;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    public interface IInstrumentsSchedulerClient : IUnitTestClient
    {
        ServerInfo GetServerInfo();

        System.Uri GetServerAddress();

        string Download(DownloadParams parameters);

        string SynchronizeRawData(SyncParams parameters);

        string Upload(UploadParams parameters);

        TaskStatusResponse GetTaskStatus(string taskIdentifier);

        bool RemoveTask(RemoveTaskParams parameters);

        void ResetAll();

        void SynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters);

        void RemovedSynchronizeCustomized(CustomizedSyncParameters customizedSyncParameters);

        /// <summary>
        /// The same CustomizedSyncParameters type identifies a customized sync when adding,
        /// removing and querying its status.
        /// </summary>
        CustomizedSyncStatusInfo GetSynchronizeCustomizedStatus(CustomizedSyncParameters customizedSyncParameters);

        IEnumerable<CustomizedSyncParameters> GetCustomizedSyncParameters();

        /// <summary>
        /// Reports whether the service has completed its startup.
        /// </summary>
        bool IsServiceCompletelyStarted();
    }
}
