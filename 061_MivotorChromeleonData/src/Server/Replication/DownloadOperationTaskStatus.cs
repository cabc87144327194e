using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    /// <summary>
    /// Abstract base class for the operation task status data types. The derived classes
    /// are used to define the result of the particular operations, like download, copy
    /// or delete.
    /// </summary>
    public abstract class OperationTaskStatusBase
    {
        /// <summary>
        /// Gets the status of the task
        /// </summary>
        public OperationStatusResponse Status
        {
            get;
            protected set;
        }

        /// <summary>
        /// Reads and writes go through Status, so this throws if Status has not been set;
        /// UpdateStatus can also replace the task id through a new Status.
        /// </summary>
        public OperationTaskId Taskid
        {
            get { return this.Status.TaskIdentifier; }
            set { this.Status.TaskIdentifier = value; }
        }
        /// <summary>
        /// Updates the current status with new provided status.
        /// </summary>
        /// <param name="operationStatus">The new operation status</param>
        public void UpdateStatus(OperationStatusResponse operationStatus)
        {
            // The whole status object is replaced, including its TaskIdentifier, so Taskid then
            // reflects the new response.
            this.Status = operationStatus;
        }
    }

    /// <summary>
    /// Represents the result of a download operation. Derived class of
    /// <see cref="OperationTaskStatusBase"/>.
    /// </summary>
    public class DownloadOperationTaskStatus : OperationTaskStatusBase
    {
        /// <summary>
        /// The associated download parameters.
        /// </summary>
        readonly DownloadOperationParams m_DownloadOperationParams;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadOperationTaskStatus"/> class.
        /// </summary>
        /// <param name="downloadOperationParams">The download operation parameters.</param>
        /// <param name="opTaskid">The Task Id</param>
        public DownloadOperationTaskStatus(DownloadOperationParams downloadOperationParams, OperationTaskId opTaskid)
        {
            this.m_DownloadOperationParams = downloadOperationParams;

            // A new task starts as Pending with -1 progress values, meaning no progress is known
            // yet; the URLs are copied from the parameters.
            this.Status = new OperationStatusResponse
            {
                Current = -1,
                Max = -1,
                ErrorMessage = string.Empty,
                OperationStatus = OperationStatus.Pending,
                OriginalUrl = downloadOperationParams.RemoteItem,
                XVaultUrl = downloadOperationParams.ControllerVaultItem,
                TaskIdentifier = opTaskid
            };
        }

        /// <summary>
        /// Gets the download operation parameters.
        /// </summary>
        public DownloadOperationParams DownloadOperationParams
        {
            get { return this.m_DownloadOperationParams; }
        }
    }
}
