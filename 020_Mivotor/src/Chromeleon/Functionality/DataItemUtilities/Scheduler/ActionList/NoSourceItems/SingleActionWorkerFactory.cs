/*
 * Maps a task action's ActionType to the worker that runs it and returns null for any other type,
 * so callers must check the result. Each worker receives the action through an as-cast, so an
 * object of the wrong class arrives as null: CleanupDataVaultsWorker reports it from Start, and
 * CleanupKeptRawDataWorker throws ArgumentNullException.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    internal static class SingleActionWorkerFactory
    {
        internal static ISingleTaskActionWorker GetWorker(TaskAction taskAction)
        {
            // taskAction is dereferenced directly, so a null action throws NullReferenceException.
            switch (taskAction.ActionType)
            {
                case ActionType.ExternalProgram:
                    {
                        return new ExternalProgramWorker((taskAction as ExternalProgram));
                    }
                case ActionType.CustomizedSynchronization:
                    {
                        return new CustomizedSynchronizationWorker((taskAction as CustomizedSynchronization));
                    }
                case ActionType.CleanupDataVaults:
                    {
                        return new CleanupDataVaultsWorker((taskAction as CleanupDataVaults));
                    }
                case ActionType.CleanKeptRawData:
                    {
                        return new CleanupKeptRawDataWorker((taskAction as CleanupKeptRawData));
                    }
                default:
                    return null;
            }
        }
    }
}
