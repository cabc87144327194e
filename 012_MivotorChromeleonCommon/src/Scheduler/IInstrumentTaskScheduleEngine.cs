using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Utilities;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    /// <summary>
    /// defines special instrument methods for the central tasks interface
    /// </summary>
    public interface IInstrumentTaskScheduleEngine : IInstrumentAuditTrailTaskScheduleEngine
    {
        /// <summary>
        /// Creates and starts a download task.
        /// </summary>
        /// <param name="downloadParams">Download parameters</param>
        /// <returns>Identitifier of the newly created task</returns>
        string AddDownload(DownloadParams downloadParams);

        /// <summary>
        /// The sequence is given by its xVault URL; the flag marks a run started interactively.
        /// </summary>
        string AddSynchronizeRawData(System.Uri urlOfTheSequenceLocatedOnXVault, bool interactive);

        /// <summary>
        /// Returns the identifier of the created upload task.
        /// </summary>
        string AddUpload(System.Uri urlOfTheSequenceLocatedOnTheXVault, bool interactive);

        /// <summary>
        /// Returns the identifier of the cleanup task.
        /// </summary>
        string AddCleanupXVault();

        /// <summary>
        /// Returns the scheduled task.
        /// </summary>
        Task SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo);

        IList<DiagnosticTaskInfo> GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier);

        void RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier);
            
        /// <summary>
        /// Returns whether the tasks were moved from one instrument to the other.
        /// </summary>
        bool MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier originInstrument, DiagnosticTaskIdentifier targetInstrument);

        /// <summary>
        /// Gets the task status of an instrument task. All successfully downloaded items will be omitted in order not to free the client from check in
        /// </summary>
        TaskStatusResponse GetInstrumentTaskStatusData(Task taskDataObject);
    }
}
