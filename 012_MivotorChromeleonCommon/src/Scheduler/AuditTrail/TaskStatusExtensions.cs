/*
 * Converts a TaskStatus into its display text from AuditTrailResources through one switch.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    public static class TaskStatusExtensions
    {
        /// <summary>
        /// TaskStatus is an enum, so status has no null case; five values map to resource strings,
        /// and the rest map to an empty string.
        /// </summary>
        public static string ToLocalizedString(this TaskStatus status)
        {
            TaskStatus taskStatusValue = status;

            switch (taskStatusValue)
            {
                case TaskStatus.Failed:
                    return AuditTrailResources.TaskStatusFailed;

                case TaskStatus.Finished:
                    return AuditTrailResources.TaskStatusFinished;

                case TaskStatus.Running:
                    return AuditTrailResources.TaskStatusRunning;

                case TaskStatus.Waiting:
                    return AuditTrailResources.TaskStatusWaiting;

                case TaskStatus.WaitingForRetry:
                    return AuditTrailResources.TaskStatusWaitingForRetry;

                // An unknown status gets no text, so callers receive an empty string rather than
                // an exception.
                case TaskStatus.UnknownEnumValue:
                    return string.Empty;
                
                default:
                    return string.Empty;
            }
        }
    }
}
