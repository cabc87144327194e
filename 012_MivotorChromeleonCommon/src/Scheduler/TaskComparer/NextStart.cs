/*
 * Orders tasks by their computed next start time, ranking the earlier start higher, and defers
 * equal times to the base comparer. TaskMetaData is unwrapped to its TaskData, Task is compared
 * directly, and other T use the default comparer. Only results of exactly 1 or -1 decide;
 * everything else goes to base.Compare.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  public class NextStart<T>  : CompareExtension<T> where T : IComparable<T>
  {
    public NextStart()
    {
    }

    public NextStart(AbstractComparer<T> abstractComparer) : base(abstractComparer)
    {
    }

    public override int Compare(T obj1, T obj2)
    {
      int nextStartResultComparer;
      if (typeof(T) == typeof(TaskMetaData))
        nextStartResultComparer = CompareNextStartTimeOfTaskMetaDatas(obj1 as TaskMetaData, obj2 as TaskMetaData);
      else if (typeof(T) == typeof(Task))
        nextStartResultComparer = CompareNextStartTimeOfTasks(obj1 as Task, obj2 as Task);
      else
        nextStartResultComparer = Comparer<T>.Default.Compare(obj1, obj2);

      switch (nextStartResultComparer)
      {
        case -1:
          return nextStartResultComparer;
        case 1:
          return nextStartResultComparer;
      }

      return base.Compare(obj1, obj2);
    }

    /// <summary>
    /// Equals and GetHashCode use the items' own equality, independent of start times.
    /// </summary>
    public bool Equals(T item1, T item2)
    {
      return item1.Equals(item2);
    }

    public int GetHashCode(T obj)
    {
      return obj.GetHashCode();
    }

    private static int CompareNextStartTimeOfTaskMetaDatas(TaskMetaData taskMetaData, TaskMetaData taskMetaData1)
    {
      if (taskMetaData == null)
        throw new ArgumentNullException("taskMetaData");
      if (taskMetaData1 == null)
        throw new ArgumentNullException("taskMetaData1");

      return CompareNextStartTimeOfTasks(taskMetaData.TaskData, taskMetaData1.TaskData);
    }

    private static int CompareNextStartTimeOfTasks(Task task1, Task task2)
    {
      if (task1 == null)
        throw new ArgumentNullException("task1");
      if (task2 == null)
        throw new ArgumentNullException("task2");

      // Now is read once so both tasks are evaluated against the same instant; two separate reads
      // could differ.
      var now = DateTime.Now;
      var availableNextStart1 = NextStartTime.FindOut(task1.Definition, task1.Settings, DateTime.MinValue, now, TimeZoneInfo.Local, false);
      var availableNextStart2 = NextStartTime.FindOut(task2.Definition, task2.Settings, DateTime.MinValue, now, TimeZoneInfo.Local, false);
      if (availableNextStart1 == availableNextStart2)
        return 0;
      // An earlier start compares greater: if task1 starts at 10:00 and task2 at 11:00 the result
      // is 1, so a descending sort puts task1 first.
      return availableNextStart1 <  availableNextStart2 ? 1 : -1;
    }
  }
}
