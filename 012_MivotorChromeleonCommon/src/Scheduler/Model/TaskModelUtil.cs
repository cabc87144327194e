/*
 * Helpers that change a scheduler Task in place and report whether they changed it. They can
 * replace its triggers or actions, enable or disable it, or attach a query item. Every helper
 * returns false when the task is null, and on success each one logs a Debug line describing the
 * modification. Trigger changes go through StartBoundryUpdater.UpdateCyclicTrigger with the
 * current time before the triggers are left on the definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles;
using log4net;

namespace Mivotor.Chromeleon.Common.Scheduler.Model
{
    public class TaskModelUtil
    {
        protected static readonly ILog s_Log = LogManager.GetLogger(typeof(TaskModelUtil));

        /// <summary>
        /// Any existing triggers are discarded first, so the first trigger read back afterwards is
        /// the newly added one.
        /// </summary>
        protected static bool ReplaceTriggers(Task task , TaskTrigger newTrigger)
        {
            var changed = false;
            if (task != null)
            {
                task.Definition.ClearTriggers();
                task.Definition.AddTaskTrigger(newTrigger);
                var taskTrigger = task.Definition.Triggers.FirstOrDefault();
                StartBoundryUpdater.UpdateCyclicTrigger(taskTrigger, DateTime.Now);
                // Set to true only when the new trigger is hourly; every other trigger type sets
                // it back to false.
                task.Definition.AdjustHourlyTriggerStartBoundryBeforeSaving = taskTrigger.TriggerType == TriggerType.Hourly;
                s_Log.Debug($"Modification: Changed task schedule to {taskTrigger}");
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Previous actions are cleared first, so the result follows the enumeration order of
        /// taskActions exactly. An empty sequence leaves the task with no actions but still reports
        /// a change.
        /// </summary>
        protected static bool ReplaceTaskActions(Task task, IEnumerable<TaskAction> taskActions)
        {
            var changed = false;
            if (task != null)
            {
                task.Definition.ClearActions();
                foreach (var taskAction in taskActions)
                {
                    task.Definition.AddTaskAction(taskAction);
                }
                s_Log.Debug("Modification: Changed task action list.");
                changed = true;
            }
            return changed;
        }

        /// <summary>
        ///  Enables or disables a task; adjust triggers in case of cyclic restart.
        /// </summary>
        public static bool EnabledOrDisabledTask(Task task, bool enabled, ILog logger)
        {
            if (task != null)
            {
                task.Settings.Enabled = enabled;
                // Triggers are rebuilt only when enabling a task whose definition NextStartTime
                // treats as a cyclic restart; disabling only flips the setting.
                if (task.Settings.Enabled && NextStartTime.IsCyclicRestart(task.Definition, new DefaultSystemTime()))
                {
                    var triggers = task.Definition.Triggers;
                    var taskTriggers = triggers as TaskTrigger[] ?? triggers.ToArray();
                    // With more than two triggers this returns false, but Settings.Enabled has
                    // already been set to true by this point.
                    if (triggers == null || taskTriggers.Count() > 2)
                    {
                        return false;
                    }
                    IList<TaskTrigger> manualTriggers = new List<TaskTrigger>();
                    IList<TaskTrigger> dateTimeTriggers = new List<TaskTrigger>();
                    // Triggers are cloned before the definition is cleared below, so the rebuilt
                    // list holds copies split into a manual group and a date/time group.
                    foreach (var tmpTrigger in taskTriggers)
                    {
                        if (tmpTrigger.TriggerType == TriggerType.Manually)
                        {
                            manualTriggers.Add(tmpTrigger.Clone() as TaskTrigger);
                        }
                        else
                        {
                            dateTimeTriggers.Add(tmpTrigger.Clone() as TaskTrigger);
                        }
                    }
                    // If there were enabled triggers, they need to be updated
                    IList<TaskTrigger> updatedTriggers = new List<TaskTrigger>();
                    foreach (var ahTrigger in dateTimeTriggers)
                    {
                        TaskTrigger localTrigger = ahTrigger;
                        // Disabled date/time triggers are dropped; manual triggers are added back
                        // after the enabled date/time triggers.
                        if (localTrigger.Enabled)
                        {
                            // A failed update is only logged, and the trigger is kept anyway.
                            // Example: [Manual, enabled Daily] becomes [Daily after
                            // UpdateCyclicTrigger, Manual], while [disabled Daily, Manual] becomes
                            // just [Manual].
                            if (!StartBoundryUpdater.UpdateCyclicTrigger(localTrigger,DateTime.Now))
                            {
                                TaskEngineLogger.LogInfo($@"Could not update {ahTrigger}", 
                                    task.NeedsUnitTestDataSource);
                            }
                            updatedTriggers.Add(localTrigger);
                        }
                    }

                    task.Definition.ClearTriggers();
                    foreach (TaskTrigger scheduleTrigger in updatedTriggers)
                    {
                        task.Definition.AddTaskTrigger(scheduleTrigger);
                    }
                    foreach (TaskTrigger manualTrigger in manualTriggers)
                    {
                        task.Definition.AddTaskTrigger(manualTrigger);
                    }
                }
                logger.Debug("Modification:" + (task.Settings.Enabled ? "Task enabled." : "Task disabled."));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attaches the handle only when it is a QueryItem and the definition holds no object
        /// handles yet, so this path adds at most one handle. Any other case returns false without
        /// logging.
        /// </summary>
        protected bool AddQueryItem(Task task, TaskObjectHandle taskObjectHandle, ILog logger)
        {
            if (task != null && taskObjectHandle != null && 
                task.Definition != null && taskObjectHandle is QueryItem && 
                !task.Definition.ObjectHandles.Any())
            {
                task.Definition.AddObjectHandle(taskObjectHandle);
                logger.Debug($"Modification: {taskObjectHandle} added.");
                return true;
            }
            return false;
        }
    }
}
