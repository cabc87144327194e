/*
 * Orders tasks by whether NextStartTime.IsStartable reports them startable, placing startable
 * tasks above the others, and defers ties to the base comparer. TaskMetaData unwraps to its
 * TaskData, Task compares directly, and any other T uses the default comparer; only results of
 * exactly 1 or -1 are returned without consulting base.Compare.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  public class ValidNextStart<T> : CompareExtension<T> where T : IComparable<T>
  {
    public ValidNextStart() {}

    public ValidNextStart( AbstractComparer<T> abstractComparer) : base(abstractComparer)
    {}

    public override int Compare(T obj1, T obj2)
    {
      int validNextStartResult;
      if (typeof(T) == typeof(TaskMetaData))
        validNextStartResult = CompareTaskMetaDatas(obj1 as TaskMetaData, obj2 as TaskMetaData);
      else if (typeof(T) == typeof(Task))
        validNextStartResult = CompareTasks(obj1 as Task, obj2 as Task);
      else
        validNextStartResult = Comparer<T>.Default.Compare(obj1, obj2);

      switch (validNextStartResult)
      {
        case 1:
          return validNextStartResult;
        case -1:
          return validNextStartResult;
      }
      return base.Compare(obj1, obj2);
    }

    private static int CompareTaskMetaDatas(TaskMetaData taskMetaData, TaskMetaData taskMetaData1)
    {
      if (taskMetaData == null)
        throw new ArgumentNullException("taskMetaData");
      if (taskMetaData1 == null)
        throw new ArgumentNullException("taskMetaData1");

      return CompareTasks(taskMetaData.TaskData, taskMetaData1.TaskData);
    }
    /// <summary>
    /// Null tasks throw ArgumentNullException; a null TaskMetaData throws before its TaskData is
    /// reached.
    /// </summary>
    private static int CompareTasks(Task task1, Task task2)
    {
      if (task1 == null)
        throw new ArgumentNullException("task1");
      if (task2 == null)
        throw new ArgumentNullException("task2");

      var isStartable1 = NextStartTime.IsStartable(task1);
      var isStartable2 = NextStartTime.IsStartable(task2);

      if (isStartable1 == isStartable2)
        return 0;

      // Both startable or both not returns 0 above; otherwise task1 unstartable gives -1 and task1
      // startable gives 1.
      return !isStartable1 ? -1 : 1;
    }

    /// <summary>
    /// Equality and hashing use the items' own Equals and GetHashCode.
    /// </summary>
    public bool Equals(T item1, T item2)
    {
      return item1.Equals(item2);
    }

    public int GetHashCode(T obj)
    {
      return obj.GetHashCode();
    }
  }
}
