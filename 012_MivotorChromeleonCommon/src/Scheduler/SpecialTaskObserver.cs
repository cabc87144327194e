/*
 * Base for observers that hold tasks keyed by identifier, with AddOrUpdate and Remove keeping that
 * map current as tasks change. A subclass can mark itself single-task, after which only the task
 * already held can be replaced.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Contracts.Data;

  internal abstract class SpecialTaskObserver
  {
    protected readonly IDictionary<string, Task> ObservedTaskList;

    /// <summary>
    /// The given dictionary becomes the observed map, so a subclass may seed it with tasks; null
    /// throws.
    /// </summary>
    protected SpecialTaskObserver(IDictionary<string, Task> tasksToObserve)
    {
      if (tasksToObserve == null)
      {
        throw new ArgumentNullException("tasksToObserve");
      }

      ObservedTaskList = tasksToObserve;
    }

    public bool IsEmpty
    {
      get { return !ObservedTaskList.Any(); }
    }

    public abstract SpecialTaskObserverType ObserverType { get; }

    protected virtual bool IsSingleTaskObserver
    {
      get { return false; }
    }

    public void Remove(Task task)
    {
      ObservedTaskList.Remove(task.Identifier);
    }

    public void AddOrUpdate(Task task)
    {
      if (IsSingleTaskObserver)
      {
        if (IsEmpty)
        {
          AddOrReplace(task);
        }
        else
        {
          // Once a task is held, a task with another identifier is ignored rather than added.
          Replace(task);
        }
      }
      else
      {
        AddOrReplace(task);
      }
    }

    private bool Replace(Task task)
    {
      if (!ObservedTaskList.ContainsKey(task.Identifier))
      {
        return false;
      }

      ObservedTaskList[task.Identifier] = task;
      return true;
    }

    private void AddOrReplace(Task task)
    {
      if (!Replace(task))
      {
        ObservedTaskList.Add(task.Identifier, task);
      }
    }
  }
}
