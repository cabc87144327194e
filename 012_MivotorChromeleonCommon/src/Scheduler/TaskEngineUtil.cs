/*
 * Rewrites a task's triggers in response to the state of one of its instances. The cases are: a
 * delay while the data vault is unavailable, a retry wait, expiry on success or failure, and a
 * cyclic next start. Each Handle method first checks that task, definition, settings and instance
 * are present and that the task has at most two triggers. It then changes trigger boundaries or
 * rebuilds the trigger list in place. Finally it sets Definition.LastUpdateReceived one or two
 * seconds past the engine clock. Each returns true after writing to the task, and false when a
 * guard stops it or nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    internal static class TaskEngineUtil
    {
        /// <summary>
        /// All five Handle methods match this signature, so any of them can be passed where this
        /// delegate is expected.
        /// </summary>
        internal delegate bool TaskDataUpdateTriggerOperation(TaskInstanceInfo taskInstanceInfo, Task task, bool unitTest, ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache);

        /// <summary>
        /// Gives the task a manual trigger that starts after the delay supplied by the
        /// unavailability cache. This runs only when the task considers data vault unavailability
        /// and the instance reports it.
        /// </summary>
        internal static bool HandleDataVaultUnavailability(TaskInstanceInfo taskInstanceInfo, Task task,
            bool unittest, ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache)
        {
            if (!CanDataVaultUnavailabilityUpdate(taskInstanceInfo, task))
            {
                return false;
            }

            List<TaskTrigger> triggers;
            if (!HasTooManyTriggers(task, out triggers))
            {
                return false;
            }

            IList<TaskTrigger> nonManual = new List<TaskTrigger>();
            TaskTrigger manual = null;
            // If several manual triggers exist, only the last one is kept. The others are dropped
            // when the list is rebuilt below.
            foreach (var trigger in triggers)
            {
                if (trigger.TriggerType == TriggerType.Manually)
                {
                    manual = trigger;
                }
                else
                {
                    nonManual.Add(trigger);
                }
            }

            if (manual == null)
            {
                // With no manual trigger present, a new enabled one is created and appended to the
                // task below.
                manual = new Contracts.Data.Trigger.Manually { Enabled = true };
            }

            if (!manual.Enabled)
            {
                return manual.Enabled;
            }

            // A manual start still in the future means a delayed start is already pending, so
            // nothing changes. DateTime.MaxValue counts as no start set.
            if (manual.StartBoundry > schedulerEngineTime.Now && manual.StartBoundry != DateTime.MaxValue)
            {
                return false;
            }

            var delayTime = unavailabilityDataCache.ExternalGetDelayTime(task.Identifier);
            // For example, with the clock at 10:00 and a cached delay of 15 minutes, the manual
            // trigger's StartBoundry becomes 10:15.
            manual.StartBoundry = schedulerEngineTime.Now.Add(delayTime);

            // Triggers are re-added in this order: the non-manual triggers first, then the manual
            // trigger last.
            task.Definition.ClearTriggers();
            foreach (var taskTrigger in nonManual)
            {
                task.Definition.AddTaskTrigger(taskTrigger);
            }
            task.Definition.AddTaskTrigger(manual);
            task.Definition.LastUpdateReceived = schedulerEngineTime.Now.AddSeconds(2);
            return true;
        }

        /// <summary>
        /// Moves an existing manual trigger's start to the time the unavailability cache now
        /// reports. It returns true only if that time differs from the previous start.
        /// </summary>
        internal static bool HandleDataVaultUnavailabilityUpdate(TaskInstanceInfo taskInstanceInfo, Task task,
            bool unittest, ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache)
        {
            if (!CanDataVaultUnavailabilityUpdate(taskInstanceInfo, task))
            {
                return false;
            }

            List<TaskTrigger> triggers;
            if (!HasTooManyTriggers(task, out triggers))
            {
                return false;
            }

            TaskTrigger manual = null;
            foreach (var trigger in triggers)
            {
                if (trigger.TriggerType == TriggerType.Manually)
                {
                    manual = trigger;
                }
            }

            // Unlike the initial handler, no manual trigger is created here. Without one, there is
            // nothing to update.
            if (manual == null)
            {
                return false;
            }

            if (!manual.Enabled)
            {
                return manual.Enabled;
            }

            // The manual trigger was chosen by TriggerType, so the Manually case is the only one
            // this switch can reach.
            switch (manual.TriggerType)
            {
                case TriggerType.Manually:

                    var previousManualStart = manual.StartBoundry;
                    manual.StartBoundry = unavailabilityDataCache.ExternalUpdateDelayedStartTime(task.Identifier, manual.StartBoundry);
                    if (previousManualStart != manual.StartBoundry)
                    {
                        TaskEngineLogger.LogInfo(string.Format("Data vault unavailability uptime of task {0} changed from {1} to {2}. ", task, previousManualStart, manual.StartBoundry), unittest);
                        task.Definition.LastUpdateReceived = schedulerEngineTime.Now.AddSeconds(2);
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Ends every trigger at the current engine time when the instance's status matches the
        /// task's expiry setting: Failed with ExpiresOnFailure, or Finished with ExpiresOnSuccess.
        /// </summary>
        internal static bool HandleExpirationOnSuccessOrFailure(TaskInstanceInfo taskInstanceInfo, Task task, bool unitTest,
            ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache)
        {
            if (!IsValidTask(taskInstanceInfo, task))
            {
                return false;
            }

            if (!DoesExpiresOnFailureOrSuccess(taskInstanceInfo, task))
            {
                return false;
            }

            TaskEngineLogger.LogInfo(string.Format("{0} does expire on success {1} or on failure {2} ", task, task.Settings.ExpiresOnSuccess, task.Settings.ExpiresOnFailure), unitTest);
            List<TaskTrigger> triggers;
            if (!HasTooManyTriggers(task, out triggers))
            {
                return false;
            }

            // One disabled trigger aborts the whole update before any trigger is changed.
            if (triggers.Any(t => !t.Enabled))
            {
                return false;
            }

            foreach (var trigger in triggers)
            {
                // Setting EndBoundry to the current time closes each trigger without removing it
                // from the definition.
                trigger.EndBoundry = schedulerEngineTime.Now;
            }

            task.Definition.LastUpdateReceived = schedulerEngineTime.Now.AddSeconds(1);
            return true;
        }

        /// <summary>
        /// Advances each enabled non-manual trigger to its next cyclic start, but only when
        /// CanSetNextStart allows a new start. The trigger list is then rebuilt: updated non-manual
        /// triggers first, manual triggers after.
        /// </summary>
        internal static bool HandleNextStartCyclic(TaskInstanceInfo taskInstanceInfo, Task task, bool unitTest,
            ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache)
        {
            if (!IsValidTask(taskInstanceInfo, task))
            {
                return false;
            }

            if (!CanSetNextStart(taskInstanceInfo, task, schedulerEngineTime))
            {
                return false;
            }

            List<TaskTrigger> triggers;
            if (!HasTooManyTriggers(task, out triggers))
            {
                return false;
            }

            List<TaskTrigger> manualTriggers = new List<TaskTrigger>();
            List<TaskTrigger> nonManual = new List<TaskTrigger>();
            foreach (var trigger in triggers)
            {
                if (trigger.TriggerType == TriggerType.Manually)
                {
                    manualTriggers.Add(trigger);
                }
                else
                {
                    nonManual.Add(trigger);
                }
            }

            var cleanUpTriggers = new List<TaskTrigger>();
            foreach (TaskTrigger trigger in nonManual)
            {
                TaskTrigger cyclic = trigger;
                if (!cyclic.Enabled)
                {
                    // A disabled non-manual trigger is skipped here and never added to
                    // cleanUpTriggers. Clearing the triggers below therefore removes it from the
                    // definition.
                    continue;
                }

                if (!StartBoundryUpdater.UpdateCyclicTrigger(cyclic, schedulerEngineTime.Now))
                {
                    TaskEngineLogger.LogInfo("Could not update " + trigger, unitTest);
                }
                else if (cyclic.StartBoundry <= schedulerEngineTime.Now.AddSeconds(1))
                {
                    if (!StartBoundryUpdater.UpdateCyclicTrigger(cyclic, schedulerEngineTime.Now))
                    {
                        TaskEngineLogger.LogInfo("Could not update " + trigger, unitTest);
                    }
                }
                // The trigger is kept even when an update fails, and the method still returns
                // true.
                cleanUpTriggers.Add(cyclic);
            }

            task.Definition.ClearTriggers();
            foreach (var taskTrigger in cleanUpTriggers)
            {
                task.Definition.AddTaskTrigger(taskTrigger);
            }
            
            foreach (var triggerManual in manualTriggers)
            {
                task.Definition.AddTaskTrigger(triggerManual);
            }
            task.Definition.LastUpdateReceived = schedulerEngineTime.Now.AddSeconds(1);
            return true;
        }

        /// <summary>
        /// Schedules a retry through the manual trigger. This runs only while the instance waits
        /// for retry, a non-zero restart interval is set, and the retry limit is not reached.
        /// </summary>
        internal static bool HandleWaitingForRetry(TaskInstanceInfo taskInstanceInfo, Task task, bool unittest,
            ISchedulerEngineTime schedulerEngineTime, IDataVaultUnavailabilityDataCache unavailabilityDataCache)
        {
            if (!IsWaitingForRetry(taskInstanceInfo, task))
            {
                return false;
            }

            // A RestartCount of -1 means no limit. With a limit of 3, an instance that has already
            // restarted 3 times is not rescheduled.
            if (task.Settings.RestartCount != -1 && taskInstanceInfo.RestartCount >= task.Settings.RestartCount)
            {
                return false;
            }

            List<TaskTrigger> triggers;
            if (!HasTooManyTriggers(task, out triggers))
            {
                return false;
            }

            IList<TaskTrigger> nonManual = new List<TaskTrigger>();
            TaskTrigger manual = null;
            foreach (var trigger in triggers)
            {
                if (trigger.TriggerType == TriggerType.Manually)
                {
                    manual = trigger;
                }
                else
                {
                    nonManual.Add(trigger);
                }
            }

            if (manual == null)
            {
                manual = new Contracts.Data.Trigger.Manually { Enabled = true };
            }

            if (!manual.Enabled)
            {
                return manual.Enabled;
            }

            if (manual.StartBoundry > schedulerEngineTime.Now && manual.StartBoundry != DateTime.MaxValue)
            {
                return false;
            }

            // A non-zero progressive interval from NextStartTime replaces the fixed one. For
            // example, with no progressive value and a 5-minute RestartInterval at 10:00, the
            // manual start becomes 10:05.
            var timeSpanProgressively = NextStartTime.GetTimeSpanProgressively(task.Settings.RestartProgressively, taskInstanceInfo.Instances, task.Settings.RestartInterval);
            var restartInterval = timeSpanProgressively != TimeSpan.Zero
                ? timeSpanProgressively
                : task.Settings.RestartInterval;

            manual.StartBoundry = schedulerEngineTime.Now.Add(restartInterval);

            task.Definition.ClearTriggers();
            foreach (var taskTrigger in nonManual)
            {
                task.Definition.AddTaskTrigger(taskTrigger);
            }
            task.Definition.AddTaskTrigger(manual);
            task.Definition.LastUpdateReceived = schedulerEngineTime.Now.AddSeconds(2);

            return true;
        }

        private static bool CanDataVaultUnavailabilityUpdate(TaskInstanceInfo taskInstanceInfo, Task task)
        {
            return IsValidTask(taskInstanceInfo, task) && task.ConsiderDataVaultUnavailability && taskInstanceInfo.DataVaultUnvailability;
        }

        /// <summary>
        /// Returns false once an instance has been created, or when an expiring definition is past
        /// its expiration. Otherwise, a new start is allowed only when the computed next start is
        /// not in the future or is DateTime.MaxValue, and one of these holds: the task finished
        /// without ExpiresOnSuccess, failed without ExpiresOnFailure, or has a cyclic restart.
        /// </summary>
        private static bool CanSetNextStart(TaskInstanceInfo taskInstanceInfo, Task task, ISchedulerEngineTime schedulerEngineTime)
        {
            if (taskInstanceInfo.InstanceCreated)
            {
                return false;
            }

            bool canSetStart = false;
            var nextStart = NextStartTime.FindOut(task.Definition, task.Settings, taskInstanceInfo.PreviousStart, schedulerEngineTime.Now, TimeZoneInfo.Local, true);
            if (nextStart <= schedulerEngineTime.Now ||
                nextStart == DateTime.MaxValue)
            {
                // A finished task is checked against ExpiresOnSuccess.
                if (taskInstanceInfo.Status == TaskStatus.Finished &&
                    !task.Settings.ExpiresOnSuccess)
                {
                    canSetStart = true;
                }

                if (taskInstanceInfo.Status == TaskStatus.Failed &&
                    !task.Settings.ExpiresOnFailure)
                {
                    canSetStart = true;
                }

                if (NextStartTime.IsCyclicRestart(task.Definition, schedulerEngineTime))
                {
                    canSetStart = true;
                }
            }

            // This expiration check overrides any reason found above, so an expired definition
            // never gets a new start.
            if (task.Definition.Expires)
            {
                if (task.Definition.Expiration < schedulerEngineTime.Now)
                {
                    return false;
                }
            }

            return canSetStart;
        }

        private static bool DoesExpiresOnFailureOrSuccess(TaskInstanceInfo taskInstanceInfo, Task task)
        {
            var canExpire = (taskInstanceInfo.Status == TaskStatus.Failed && task.Settings.ExpiresOnFailure) ||
                            (taskInstanceInfo.Status == TaskStatus.Finished && task.Settings.ExpiresOnSuccess);
            return canExpire;
        }

        /// <summary>
        /// Copies the definition's triggers into the out list. Returns true when there are at most
        /// two; callers continue only on true.
        /// </summary>
        private static bool HasTooManyTriggers(Task task, out List<TaskTrigger> triggers)
        {
            triggers = task.Definition.Triggers.ToList();
            return triggers.Count() <= 2;
        }

        private static bool IsValidTask(TaskInstanceInfo taskInstanceInfo, Task task)
        {
            return taskInstanceInfo != null && task != null && null != task.Definition && null != task.Settings;
        }

        /// <summary>
        /// A zero RestartInterval makes a waiting instance ineligible here, whatever its restart
        /// count.
        /// </summary>
        private static bool IsWaitingForRetry(TaskInstanceInfo taskInstanceInfo, Task task)
        {
            return IsValidTask(taskInstanceInfo, task)
                && taskInstanceInfo.Status == TaskStatus.WaitingForRetry
                && task.Settings.RestartInterval != TimeSpan.Zero;
        }
    }
}
