/*
 * Orders tasks by whether a StartWhenAvailable run has been dismissed, ranking tasks that are not
 * dismissed higher, and defers ties to the base comparer. Compare dispatches on T: TaskMetaData is
 * unwrapped to TaskData, Task is compared directly, other T use the default comparer. CompareTasks
 * stores the current time in a field that RunsAfterIsDismissed then reads, so both tasks are
 * judged at the same instant.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  public class StartWhenAvailable<T> : CompareExtension<T> where T : IComparable<T>
  {
    private DateTime m_CurrentTime;

    public StartWhenAvailable()
    {
    }

    public StartWhenAvailable(AbstractComparer<T> abstractComparer) : base(abstractComparer)
    {
    }

    public override int Compare(T obj1, T obj2)
    {
      int startWhenAvailableCompare;
      if (typeof(T) == typeof(TaskMetaData))
        startWhenAvailableCompare = CompareTaskMetaDatas(obj1 as TaskMetaData, obj2 as TaskMetaData);
      else if (typeof(T) == typeof(Task))
        startWhenAvailableCompare = CompareTasks(obj1 as Task, obj2 as Task);
      else
        startWhenAvailableCompare = Comparer<T>.Default.Compare(obj1, obj2);

      switch (startWhenAvailableCompare)
      {
        case 1:
          return startWhenAvailableCompare;
        case -1:
          return startWhenAvailableCompare;
      }
      return base.Compare(obj1, obj2);
    }


    private int CompareTaskMetaDatas(TaskMetaData taskMetaData, TaskMetaData taskMetaData1)
    {
      if (taskMetaData == null)
        throw new ArgumentNullException("taskMetaData");
      if (taskMetaData1 == null)
        throw new ArgumentNullException("taskMetaData1");

      return CompareTasks(taskMetaData.TaskData, taskMetaData1.TaskData);
    }

    private int CompareTasks(Task task1, Task task2)
    {
      m_CurrentTime = DateTime.Now;
      if (task1 == null)
        throw new ArgumentNullException("task1");
      if (task2 == null)
        throw new ArgumentNullException("task2");

      var isDismissed1 = RunsAfterIsDismissed(task1);
      var isDismissed2 = RunsAfterIsDismissed(task2);

      if (isDismissed1 == isDismissed2)
        return 0;

      // Example: task1 not dismissed and task2 dismissed gives 1; the reverse gives -1.
      return !isDismissed1 ? 1 : -1;
    }

    private bool RunsAfterIsDismissed(Task task)
    {
      // IsDismissed is called before Definition and Settings are checked, so it also receives
      // tasks with either missing.
      bool runsAfterIsDismissed = NextStartTime.IsDismissed(task, m_CurrentTime, DateTime.MinValue);

      if (task.Definition != null && task.Settings != null)
      {
        // The dismissal counts only when StartWhenAvailable is set; every other case, including
        // missing Definition or Settings, reports false.
        if (task.Settings.StartWhenAvailable) return runsAfterIsDismissed;
        return false;
      }
      return false;
    }

    public bool Equals( T item1, T item2)
    {
      return item1.Equals(item2);
    }

    public int GetHashCode(T obj)
    {
      return obj.GetHashCode();
    }
  }
}
