/*
 * Schedule arithmetic for scheduler tasks. FindOut works out when a task should next start from
 * its triggers, its last run and the current time, and returns DateTime.MaxValue when no start is
 * due. Its earliest and latest start times are the smallest and largest StartBoundry among enabled
 * triggers that have not ended, and its results are truncated to whole seconds. NextDownTimeStart
 * reuses FindOut by building a throwaway task with one daily or weekly trigger. The other helpers
 * decide whether a task may restart, compute progressive retry delays, detect dismissed starts and
 * strip manual triggers.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  using System;
  using System.Linq;
  using static Scheduler;
  using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

  public static class NextStartTime
  {
    /// <summary>
    /// Returns the next start of a downtime at downTimeStart's hour and minute. It recurs daily
    /// when all seven days are given and weekly when one day is given. It works by passing a
    /// throwaway task to FindOut with no previous run; any other number of days adds no trigger.
    /// </summary>
    public static DateTime NextDownTimeStart(
      TimeZoneInfo dataVaultServerTimeZoneInfo, DateTime downTimeStart, System.Collections.Generic.IEnumerable<DayOfWeek> unavailabilityScheduleDays)
    {
      var task = new Task();
      task.Definition.ClearTriggers();
      // MaxValue passes unchanged through ConvertToLocalServerTime, so IsStartable's
      // received-at-or-after-sent check holds for this task.
      task.Definition.LastUpdateReceived = DateTime.MaxValue;
      task.Settings.Enabled = true;

      // Today's date at the downtime's hour and minute, with zero seconds; for example, a downtime
      // start of 22:30:17 becomes today at 22:30:00.
      var scheduleDateAndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, downTimeStart.Hour, downTimeStart.Minute, 0);
      var days = unavailabilityScheduleDays as DayOfWeek[] ?? unavailabilityScheduleDays.ToArray();

      if (days.Count() == 7)
      {
        // IsStartable needs the trigger start to be at or after LastUpdateSend, so the send time
        // is lowered to the trigger start when it is later.
        if (scheduleDateAndTime < task.Definition.LastUpdateSend)
        {
          task.Definition.LastUpdateSend = scheduleDateAndTime;
        }

        task.Definition.AddTaskTrigger(new Contracts.Data.Trigger.Daily { StartBoundry = scheduleDateAndTime, Enabled = true });
      }
      else if (days.Count() == 1)
      {
        // Searching from one day back lets the result fall on yesterday. On a Wednesday, day
        // Tuesday gives yesterday, Wednesday gives today and Thursday gives tomorrow.
        scheduleDateAndTime = GetNextWeekday(scheduleDateAndTime.AddDays(-1), days[0]);
        if (scheduleDateAndTime < task.Definition.LastUpdateSend)
        {
          task.Definition.LastUpdateSend = scheduleDateAndTime;
        }

        var weeklyTrigger = new Contracts.Data.Trigger.Weekly { StartBoundry = scheduleDateAndTime, Enabled = true };
        task.Definition.AddTaskTrigger(weeklyTrigger);
      }

      // A last run of DateTime.MinValue means no start time has run yet.
      downTimeStart = FindOut(task.Definition, task.Settings, DateTime.MinValue, DateTime.Now, dataVaultServerTimeZoneInfo);
      return downTimeStart;
    }

    /// <summary>
    /// Returns the first date on or after start that falls on the given day, keeping start's time
    /// of day. For example, start Friday with day Monday adds (1 - 5 + 7) % 7 = 3 days; the same
    /// weekday adds 0.
    /// </summary>
    public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
    {
      int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
      return start.AddDays(daysToAdd);
    }

    /// <summary>
    /// Returns MaxValue when the definition is not startable, the task is disabled, currentDateTime
    /// is MinValue, or the last run is at least one heartbeat interval ahead of currentDateTime. It
    /// also returns MaxValue once every start has run. doNotUpdateDismissed chooses between
    /// restarting a missed start at the next second and reporting the missed start time itself.
    /// </summary>
    public static DateTime FindOut(TaskDefinition definition, TaskSettings settings, DateTime lastRunDateTime, DateTime currentDateTime, TimeZoneInfo serverTimeZoneInfo, bool doNotUpdateDismissed = false)
    {
      if (IsStartable(definition, serverTimeZoneInfo)
          && settings.Enabled
          && currentDateTime != DateTime.MinValue
          && currentDateTime.AddMilliseconds(Default.HeartbeatTimeInterval) > lastRunDateTime)
      {
        // Trigger boundaries are compared with currentDateTime as given, without IsStartable's
        // server-zone conversion. With no active triggers both values are MaxValue, so the first
        // case returns MaxValue.
        var earliestStartTime = GetEarliestStartTime(definition.Triggers, currentDateTime);
        var latestStartTime = GetLatestStartTime(definition.Triggers, currentDateTime);

        // Started but wasn't start. (started)   -------------------------------------------------------
        // --/-------------------------------------st------------------------------------------et3/4-->
        if (currentDateTime <= earliestStartTime)
        {
          // Nothing is due yet: with starts at 08:00 and 12:00 and now at 07:30, the result is
          // 08:00.
          return IgnoreMilliseconds(earliestStartTime);
        }

        // Between earliest start time and lastest start time but wasn't start/started. (started)   -------------------------------------------------------
        // -----------st1/2-------earliest start time-------lastest start time-------et3/4--------->

        if (currentDateTime > earliestStartTime && currentDateTime <= latestStartTime && lastRunDateTime >= earliestStartTime)
        {
          // The earliest start has already run, so the latest is next: now 10:00 with last run
          // 08:00:05 gives 12:00.
          return IgnoreMilliseconds(latestStartTime);
        }

        // Started or wasn't start but over the lastest start time. (overdued or dismissed)   -------------------------------------------------------
        // -----------------earliest start time---lastest start time-------st-----et3/4---->
        if (currentDateTime > latestStartTime && lastRunDateTime < latestStartTime)
        {
          if (!doNotUpdateDismissed)
          {
            // A missed start is rescheduled to the next whole second: now 13:20:45.600 gives
            // 13:20:46.
            var nextSeconds = IgnoreMilliseconds(currentDateTime);
            return nextSeconds.AddSeconds(1);
          }
          else
          {
            // Reports the missed latest start without moving it.
            return IgnoreMilliseconds(latestStartTime);
          }
        }

        // Wasn't start but over the earliest start time. (dismissed)   -------------------------------------------------------
        // -------------------earliest start time-------st-----et3/4-----lastest start time-------->
        if (currentDateTime > earliestStartTime && currentDateTime <= latestStartTime && lastRunDateTime < earliestStartTime)
        {
          // The earliest start was missed while the latest is still ahead; the same choice applies
          // as in the overdue case.
          if (!doNotUpdateDismissed)
          {
            return IgnoreMilliseconds(currentDateTime).AddSeconds(1);
          }
          else
          {
            return IgnoreMilliseconds(earliestStartTime);
          }
        }

        // Already started. (done)   ---x-----i---x-----------
        // ------st1/2------et1/2--->
        if (currentDateTime > latestStartTime && lastRunDateTime >= latestStartTime)
        {
          // Both starts have run, so these triggers have nothing more due.
          return DateTime.MaxValue;
        }
      }

      return DateTime.MaxValue;
    }

    /// <summary>
    /// Drops the sub-second part, so 10:15:42.987 becomes 10:15:42, and the result's Kind is
    /// Unspecified. MaxValue is returned unchanged because truncating it would give a value just
    /// below MaxValue, which would no longer read as "no start".
    /// </summary>
    private static DateTime IgnoreMilliseconds(DateTime dateTimeToRoundup)
    {
      if (dateTimeToRoundup == DateTime.MaxValue)
      {
        return dateTimeToRoundup;
      }

      if (dateTimeToRoundup == DateTime.MinValue)
      {
        return dateTimeToRoundup;
      }

      var timeSpan = dateTimeToRoundup.TimeOfDay;
      return new DateTime(dateTimeToRoundup.Year, dateTimeToRoundup.Month, dateTimeToRoundup.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

    /// <summary>
    /// A failed task with a restart interval may restart while restarts is at most RestartCount
    /// (with a count of 3, restarts 3 qualifies and 4 does not), or always when restarts is -1.
    /// Failed tasks without an interval, and finished tasks, restart only when IsCyclicRestart
    /// holds. Both waiting states always qualify, and any other status never does.
    /// </summary>
    public static bool IsRestartable(int restarts, TaskStatus status, TaskDefinition definition, TaskSettings settings, ISchedulerEngineTime schedulerEngineTime)
    {
      switch (status)
      {
        case TaskStatus.Failed:
          return settings.RestartInterval != TimeSpan.Zero
                 ? settings.RestartCount >= restarts || restarts == -1
                 : IsCyclicRestart(definition, schedulerEngineTime);

        case TaskStatus.Waiting:
        case TaskStatus.WaitingForRetry:
          return true;
        case TaskStatus.Finished:
          return IsCyclicRestart(definition, schedulerEngineTime);

        default:
          return false;
      }
    }

    /// <summary>
    /// Removes Manually triggers only when the task has at most two triggers. Null triggers, or
    /// three or more, leave it unchanged, and the kept triggers are re-added in their original
    /// order.
    /// </summary>
    public static void RemoveManuallyTrigger(Task task)
    {
      var definedTriggers = task.Definition.Triggers;
      if (definedTriggers == null)
      {
        return;
      }

      var triggers = definedTriggers as TaskTrigger[] ?? definedTriggers.ToArray();

      if (triggers.Count() > 2)
      {
        return;
      }

      // GetCyclicTriggers copies into a new list before ClearTriggers runs, so clearing cannot
      // empty what is re-added.
      var lastCyclicTriggers = GetCyclicTriggers(triggers);

      task.Definition.ClearTriggers();
      foreach (TaskTrigger trigger in lastCyclicTriggers)
      {
        task.Definition.AddTaskTrigger(trigger);
      }
    }

    /// <summary>
    /// The delay grows in odd multiples of Default.MinRetryIntervalInSeconds: 0, 1 and 2 instances
    /// give 1, 3 and 5 times that minimum. A delay above maxRestartInterval becomes TimeSpan.Zero
    /// rather than being capped, and restartProgressively false also gives Zero.
    /// </summary>
    internal static TimeSpan GetTimeSpanProgressively(bool restartProgressively, int numberIfInstances, TimeSpan maxRestartInterval)
    {
      var timeSpan = TimeSpan.Zero;
      if (restartProgressively)
      {
        var seconds = ((2 * numberIfInstances) + 1) * Default.MinRetryIntervalInSeconds;
        timeSpan = new TimeSpan(0, 0, seconds);
        if (timeSpan > maxRestartInterval)
        {
          timeSpan = TimeSpan.Zero;
        }
      }

      return timeSpan;
    }

    /// <summary>
    /// True when some enabled trigger is neither Manually nor UnknownEnumValue and, for an expiring
    /// definition, Expiration is not before schedulerEngineTime.Now. Null or empty triggers give
    /// false.
    /// </summary>
    internal static bool IsCyclicRestart(TaskDefinition definition, ISchedulerEngineTime schedulerEngineTime)
    {
      if (definition == null || definition.Triggers == null || !definition.Triggers.Any())
      {
        return false;
      }

      bool hasTrigger = definition.Triggers.Any(taskTrigger => taskTrigger.Enabled && taskTrigger.TriggerType != TriggerType.Manually && !(taskTrigger.TriggerType == TriggerType.UnknownEnumValue));
      if (hasTrigger && definition.Expires)
      {
        return definition.Expiration >= schedulerEngineTime.Now;
      }

      return hasTrigger;
    }

    /// <summary>
    /// Compares at whole-second precision. A start counts as dismissed when it has passed and the
    /// last run came before it. With no active triggers both starts are MaxValue, which currentTime
    /// never exceeds, so the result is false.
    /// </summary>
    internal static bool IsDismissed(Task task, DateTime currentTime, DateTime lastRuntime)
    {
      var earliestStartTime = IgnoreMilliseconds(GetEarliestStartTime(task.Definition.Triggers, currentTime));
      var latestStartTime = IgnoreMilliseconds(GetLatestStartTime(task.Definition.Triggers, currentTime));
      var lastRunTime = IgnoreMilliseconds(lastRuntime);
      var currentTime2 = IgnoreMilliseconds(currentTime);
      return (currentTime2 > latestStartTime && lastRunTime < latestStartTime)
             || (currentTime2 > earliestStartTime && lastRunTime < earliestStartTime);
    }

    /// <summary>
    /// Uses the machine's local zone as the server zone.
    /// </summary>
    internal static bool IsStartable(Task task)
    {
      return IsStartable(task.Definition, TimeZoneInfo.Local);
    }

    /// <summary>
    /// ToUniversalTime treats the value as local unless its Kind is Utc, and the result is then
    /// shown in the server zone. MinValue and MaxValue are kept unchanged as sentinels.
    /// </summary>
    private static DateTime ConvertToLocalServerTime(DateTime earliestStartTime, TimeZoneInfo serverTimeZoneInfo)
    {
      if (earliestStartTime != DateTime.MinValue && earliestStartTime != DateTime.MaxValue)
      {
        earliestStartTime = TimeZoneInfo.ConvertTimeFromUtc(earliestStartTime.ToUniversalTime(), serverTimeZoneInfo);
      }

      return earliestStartTime;
    }

    /// <summary>
    /// Gets the list of cyclic trigger.
    /// </summary>
    /// <param name="triggers">The triggers.</param>
    /// <returns>With out manually trigger.</returns>
    private static System.Collections.Generic.IEnumerable<TaskTrigger> GetCyclicTriggers(System.Collections.Generic.IEnumerable<TaskTrigger> triggers)
    {
      System.Collections.Generic.IList<TaskTrigger> taskTriggers = new System.Collections.Generic.List<TaskTrigger>();
      foreach (TaskTrigger trigger in triggers)
      {
        // Only Manually triggers are dropped; UnknownEnumValue triggers are kept.
        if (trigger.TriggerType != TriggerType.Manually)
        {
          taskTriggers.Add(trigger);
        }
      }

      return taskTriggers;
    }

    /// <summary>
    /// A trigger counts when it is non-null and enabled, and either has no end (EndBoundry is
    /// MinValue) or ends at or after currentDateTime with a start not after its end. The result is
    /// the smallest counting StartBoundry, or MaxValue when none count or triggers is null.
    /// </summary>
    private static DateTime GetEarliestStartTime(System.Collections.Generic.IEnumerable<TaskTrigger> triggers, DateTime currentDateTime)
    {
      var earliestStartTime = DateTime.MaxValue;
      bool started = false;
      if (triggers == null)
      {
        return earliestStartTime;
      }

      foreach (TaskTrigger trigger in triggers.Where(taskTrigger => taskTrigger != null && taskTrigger.Enabled && ((taskTrigger.EndBoundry >= currentDateTime && taskTrigger.StartBoundry <= taskTrigger.EndBoundry) || taskTrigger.EndBoundry == DateTime.MinValue)))
      {
        if (started)
        {
          if (trigger.StartBoundry < earliestStartTime)
          {
            earliestStartTime = trigger.StartBoundry;
          }
        }
        else if (earliestStartTime > trigger.StartBoundry)
        {
          started = true;
          earliestStartTime = trigger.StartBoundry;
        }
      }

      return earliestStartTime;
    }

    /// <summary>
    /// Uses the same filter as GetEarliestStartTime but returns the largest StartBoundry. The
    /// started flag is needed because the MaxValue sentinel would beat every start in a plain
    /// maximum: the first start below MaxValue replaces it, and later ones can only raise it.
    /// Starts at 08:00 and then 12:00 give 12:00.
    /// </summary>
    private static DateTime GetLatestStartTime(System.Collections.Generic.IEnumerable<TaskTrigger> triggers, DateTime currentDateTime)
    {
      var latestStartTime = DateTime.MaxValue;
      bool started = false;
      if (triggers == null)
      {
        return latestStartTime;
      }

      foreach (TaskTrigger trigger in triggers.Where(taskTrigger => taskTrigger != null && taskTrigger.Enabled && ((taskTrigger.EndBoundry >= currentDateTime && taskTrigger.StartBoundry <= taskTrigger.EndBoundry) || taskTrigger.EndBoundry == DateTime.MinValue)))
      {
        if (started)
        {
          if (trigger.StartBoundry > latestStartTime)
          {
            latestStartTime = trigger.StartBoundry;
          }
        }
        else if (latestStartTime > trigger.StartBoundry)
        {
          started = true;
          latestStartTime = trigger.StartBoundry;
        }
      }

      return latestStartTime;
    }

    /// <summary>
    /// Compares the trigger StartBoundry and LastUpdateSend, both converted to the server zone.
    /// Both this check and the received-at-or-after-sent check must hold.
    /// </summary>
    private static bool IsStartable(TaskDefinition taskDefinition, TimeZoneInfo serverTimeZoneInfo)
    {
      var lastUpdateSend = ConvertToLocalServerTime(taskDefinition.LastUpdateSend, serverTimeZoneInfo);
      var lastUpdateReceived = ConvertToLocalServerTime(taskDefinition.LastUpdateReceived, serverTimeZoneInfo);
      // An empty trigger list, or one holding only disabled triggers, makes the definition not
      // startable.
      var hasTrigger = taskDefinition.Triggers.Any(taskTrigger => taskTrigger.Enabled && ConvertToLocalServerTime(taskTrigger.StartBoundry, serverTimeZoneInfo) >= lastUpdateSend);
      var refreshState = lastUpdateReceived >= lastUpdateSend;
      return refreshState && hasTrigger;
    }
  }
}
