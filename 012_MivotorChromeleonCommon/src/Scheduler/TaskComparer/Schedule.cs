/*
 * Builds the full scheduling order for tasks by chaining four comparers: Enabled wraps
 * StartWhenAvailable, which wraps ValidNextStart, which wraps NextStart. TaskMetaData is unwrapped
 * to its TaskData, ITaskNodeInfo uses its Task when both nodes have one, and other T use the
 * default comparer.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Model;
using Task = Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Task;

namespace Mivotor.Chromeleon.Common.Scheduler.TaskComparer
{
  public class Schedule<T> : AbstractComparer<T> where T : IComparable<T>
  {
    #region Constructor

    public Schedule()
    {
    }

    #endregion

    #region methods

    public override int Compare(T obj1, T obj2)
    {
      if (typeof(T) == typeof(TaskMetaData))
        return CompareTaskMetaDatas(obj1 as TaskMetaData, obj2 as TaskMetaData);
      if (typeof(T) == typeof(Task))
        return CompareTasks(obj1 as Task, obj2 as Task);
      if (typeof(T) == typeof(ITaskNodeInfo))
        return CompareTaskNodeInfos(obj1 as ITaskNodeInfo, obj2 as ITaskNodeInfo);

      return Comparer<T>.Default.Compare(obj1, obj2);
    }

    private static int CompareTaskNodeInfos(ITaskNodeInfo taskNodeInfo1, ITaskNodeInfo taskNodeInfo2)
    {
      // If either node lacks a Task, the nodes' own CompareTo decides instead of the chain.
      if (taskNodeInfo1.Task != null && taskNodeInfo2.Task != null)
        return CompareTasks(taskNodeInfo1.Task, taskNodeInfo2.Task);
      return taskNodeInfo1.CompareTo(taskNodeInfo2);
    }

    private static int CompareTaskMetaDatas(TaskMetaData taskMetaData, TaskMetaData taskMetaData1)
    {
      if (taskMetaData == null)
        throw new ArgumentNullException("taskMetaData");
      if (taskMetaData1 == null)
        throw new ArgumentNullException("taskMetaData1");

      return CompareTasks(taskMetaData.TaskData, taskMetaData1.TaskData);
    }

    private static int CompareTasks(Task task, Task task1)
    {

      // A fresh chain is built on every comparison; Enabled is asked first and each stage hands
      // ties to base.Compare, which received the comparer it was constructed with, so enabled
      // state outranks start-when-available, then startability, then next start time.
      var nextStartComparer = new NextStart<Contracts.Data.Task>();
      var validNextStartComparer = new ValidNextStart<Contracts.Data.Task>(nextStartComparer);
      var startWhenAvailableComparer = new StartWhenAvailable<Contracts.Data.Task>(validNextStartComparer);
      var scheduleComparer = new Enabled<Contracts.Data.Task>(startWhenAvailableComparer);
      
      return scheduleComparer.Compare(task, task1);
    }

    #endregion
  }
}
