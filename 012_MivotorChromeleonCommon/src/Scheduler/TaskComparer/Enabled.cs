/*
 * Orders tasks by their enabled flag, placing disabled before enabled, and hands ties to the base
 * comparer. Compare picks a helper by the closed type T: TaskMetaData unwraps to its TaskData,
 * Task compares Settings.Enabled directly, and any other T uses the default comparer. Only a
 * result of exactly 1 or -1 is returned; anything else goes to base.Compare.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  public class Enabled<T> : CompareExtension<T> where T : IComparable<T>
  {
    #region constructor

    public Enabled()
    {
    }

    public Enabled(AbstractComparer<T> abstractComparer) : base(abstractComparer)
    {
    }

    #endregion

    #region membes

    public override int Compare(T obj1, T obj2)
    {
      int equalsCompareResult;
      if (typeof(T) == typeof(TaskMetaData))
        equalsCompareResult = CompareTaskMetaDatas(obj1 as TaskMetaData, obj2 as TaskMetaData);
      else if (typeof(T) == typeof(Task))
        equalsCompareResult = CompareTasks(obj1 as Task, obj2 as Task);
      else
        equalsCompareResult = Comparer<T>.Default.Compare(obj1, obj2);

      switch (equalsCompareResult)
      {
        case 1:
          return equalsCompareResult;
        case -1:
          return equalsCompareResult;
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

    private static int CompareTasks(Task task1, Task task2)
    {
      if (task1 == null)
        throw new ArgumentNullException("task1");
      if (task2 == null)
        throw new ArgumentNullException("task2");

      // Both Settings must exist; a missing one raises InvalidDataException rather than taking
      // part in the order.
      if (task1.Settings == null || task2.Settings == null)
        throw new System.IO.InvalidDataException(
          "task settings may not be null.");

      if ((task1.Settings.Enabled && task2.Settings.Enabled) || 
        (!task1.Settings.Enabled && !task2.Settings.Enabled))
        return 0;
      // Only one task is enabled here: task1 disabled and task2 enabled gives -1, the reverse
      // gives 1.
      return !task1.Settings.Enabled ? -1 : 1;
    }

    /// <summary>
    /// Equality and hashing defer to the items themselves and do not use the Enabled ordering.
    /// </summary>
    public bool Equals(T item1, T item2)
    {
      return item1.Equals(item2);
    }

    public int GetHashCode(T obj)
    {
      return obj.GetHashCode();
    }
    #endregion /* members */
  }
}
