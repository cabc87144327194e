/*
 * Builds scheduler Task objects for a manually triggered copy of one source item to one or more
 * targets. Each method starts from Task.GetConsoleTask and clears any handles, triggers and
 * actions it carries. It then adds one CopyItem handle for the source, one CopySingleItem action
 * per target and a single enabled Manually trigger whose start boundary is the current local time.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
    using System;
    using System.Linq;
    using Chromeleon;
    using Contracts.Data;
    using Contracts.Data.Actions;
    using Contracts.Data.ObjectHandles;
    using Contracts.Data.Trigger;
    using Mivotor.Common.Serialization;
    using static Scheduler;

    public class ConsoleTaskFactory
    {
        public static Task GetCopyTask(Uri sourceItem, Uri targetItem)
        {
            Task task = Task.GetConsoleTask();
            // The name comes from a resource format string filled with the source URI; the
            // description shows source and target.
            task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_Copy, sourceItem);
            task.RegistrationInfo.Description = String.Format("{0} ->  {1} ", sourceItem, targetItem);

            // Clearing first guarantees the definition holds only the handle, action and trigger
            // added below.
            task.Definition.ClearObjectHandles();
            task.Definition.ClearTriggers();
            task.Definition.ClearActions();

            task.Definition.AddObjectHandle(new CopyItem { Url = sourceItem.ToString() });
            task.Definition.AddTaskAction(new CopySingleItem { TargetUrl = targetItem.ToString() });
            task.Definition.AddTaskTrigger(new Manually { Enabled = true, StartBoundry = DateTime.Now });

            return task;
        }

        public static Task GetCopyToManyTask(Uri sourceItem, Uri[] targetItems)
        {
            Task task = Task.GetConsoleTask();
            task.RegistrationInfo.Name = string.Format(SchedulerResources.TaskName_Copy, sourceItem);
            string targetDescription = string.Format("{0} ->  [", sourceItem);
            // Example: source s with targets a and b gives "s ->  [" then "s ->  [a,b," and, after
            // the closing bracket and the ",]" replacement, "s ->  [a,b]"; an empty array gives "s
            // ->  []".
            targetDescription = targetItems.Aggregate(targetDescription, (current, targetItem) => current + (targetItem + ","));
            targetDescription += "]";
            targetDescription = targetDescription.Replace(",]", "]");
            task.RegistrationInfo.Description = targetDescription;

            task.Definition.ClearObjectHandles();
            task.Definition.ClearTriggers();
            task.Definition.ClearActions();

            task.Definition.AddObjectHandle(new CopyItem { Url = sourceItem.ToString() });
            // One CopySingleItem action per target, added in array order.
            foreach (var t in targetItems)
            {
                task.Definition.AddTaskAction(new CopySingleItem { TargetUrl = t.ToString() });
            }

            task.Definition.AddTaskTrigger(new Manually { Enabled = true, StartBoundry = DateTime.Now });

            return task;
        }
    }
}
