/*
 * Extends the instruments scheduler client with xVault cleanup, task cancellation and management
 * of scheduled diagnostic tasks. Every diagnostic call returns a DiagnosticTaskResponse.
 */
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    public interface IExtendedInstrumentsSchedulerClient : IInstrumentsSchedulerClient
    {
        string CleanupXVault();
        void CancelTask(CancelTaskParams cancelTaskParams);
        DiagnosticTaskResponse SetScheduledDiagnosticTask(DiagnosticTaskInfo taskInfo);
        DiagnosticTaskResponse GetScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier);
        DiagnosticTaskResponse RemoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier taskIdentifier);
        /// <summary>
        /// Unlike the other diagnostic calls, this one takes both a source identifier and a target
        /// identifier.
        /// </summary>
        DiagnosticTaskResponse MoveScheduledDiagnosticTasks(DiagnosticTaskIdentifier sourceTaskIdentifier, DiagnosticTaskIdentifier targetTaskIdentifier);
    }
}
