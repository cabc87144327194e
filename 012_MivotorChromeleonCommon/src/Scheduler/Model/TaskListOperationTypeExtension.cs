/*
 * Maps a TaskListOperationType to its localized resource text for display. For example, Disabled
 * yields SchedulerResources.TaskDisabled and Created yields SchedulerResources.TaskCreated.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public static class TaskListOperationTypeExtension
    {
        public static string ToLocalizedString(this TaskListOperationType status)
        {
            switch (status)
            {
                case TaskListOperationType.Created:
                    return SchedulerResources.TaskCreated;
                case TaskListOperationType.Deleted:
                    return SchedulerResources.TaskDeleted;
                case TaskListOperationType.Updated:
                    return SchedulerResources.TaskUpdated;
                case TaskListOperationType.Disabled:
                    return SchedulerResources.TaskDisabled;
                case TaskListOperationType.Enabled:
                    return SchedulerResources.TaskEnabled;
                // Unknown, and any value outside the listed cases (such as an undefined value cast
                // from an integer), yields an empty string instead of throwing.
                case TaskListOperationType.Unknown:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }
    }
}
