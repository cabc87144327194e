/*
 * Helpers that drive the observer list for the scheduler: feeding triggers to the cache-cleanup
 * observer, collecting the tasks whose observers are triggered, clearing those triggers, and
 * keeping observed tasks in step as tasks are updated or removed. Helpers that walk every observer
 * iterate the snapshot returned by ToList, so observers can be removed while looping.
 * GetTriggeredObservedTasks keeps reporting a cleanup task until ResetAllTriggers moves its
 * pending keys into the observer's history.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  using System.Collections.Generic;
  using System.Linq;
  using Contracts.Data;

  internal static class SpecialTaskObserverListExtension
  {
    internal static Task GetObservedCleanupTask(this ISpecialTaskObserverList taskObserverList)
    {
      // Stays null when no cleanup observer is registered or it holds no task.
      Task cleanupTaskRef = null;
      if (taskObserverList.Contains(SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm))
      {
        var observer = taskObserverList[SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm];
        var cacheObserver = observer as CacheAlgorithmObserver;
        if (cacheObserver != null)
        {
          cleanupTaskRef = cacheObserver.ObservedTask;
        }
      }

      return cleanupTaskRef;
    }

    internal static bool IncrementTrigger(this ISpecialTaskObserverList taskObserverList, ITriggerArgs triggerArgs)
    {
      bool result = false;
      if (taskObserverList.Contains(triggerArgs.TaskObserverType))
      {
        SpecialTaskObserver observer = taskObserverList[triggerArgs.TaskObserverType];
        var cacheObserver = observer as CacheAlgorithmObserver;
        if (cacheObserver != null)
        {
          cacheObserver.IncrementTrigger(triggerArgs);
          // True means the args reached a cache observer, even if that observer ignored them as
          // empty or already seen.
          result = true;
        }
      }

      return result;
    }

    internal static IList<Task> GetTriggeredObservedTasks(this ISpecialTaskObserverList observerList)
    {
      IEnumerable<SpecialTaskObserver> triggerList = observerList.ToList();
      var observerTasks = new Dictionary<string, Task>();
      foreach (SpecialTaskObserver taskObserver in triggerList)
      {
        SpecialTaskObserverType type = taskObserver.ObserverType;
        switch (type)
        {
          case SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm:
            var cacheAlgorithm = taskObserver as CacheAlgorithmObserver;
            if (cacheAlgorithm != null && cacheAlgorithm.IsTriggered)
            {
              Task observerTask = cacheAlgorithm.ObservedTask;
              if (observerTask != null && !observerTasks.ContainsKey(observerTask.Identifier))
              {
                // Adds the result of Clone rather than the stored task; the dictionary keeps one
                // entry per identifier.
                observerTasks.Add(observerTask.Identifier, observerTask.Clone() as Task);
              }
            }
            break;
        }
      }

      return observerTasks.Values.ToList();
    }

    internal static void RemoveEmptyTaskObserver(this ISpecialTaskObserverList observerList)
    {
      IEnumerable<SpecialTaskObserver> taskList = observerList.ToList();
      // Drops observers left with no task after removals.
      foreach (SpecialTaskObserver observer in taskList.Where(observer => observer.IsEmpty))
      {
        observerList.Remove(observer.ObserverType);
      }
    }

    internal static void Remove(this ISpecialTaskObserverList observerList, Task task)
    {
      IEnumerable<SpecialTaskObserver> taskList = observerList.ToList();
      foreach (SpecialTaskObserver observer in taskList)
      {
        observer.Remove(task);
      }
    }

    internal static void Update(this ISpecialTaskObserverList observerList, Task task)
    {
      IEnumerable<SpecialTaskObserver> taskList = observerList.ToList();
      foreach (SpecialTaskObserver observer in taskList)
      {
        // Each observer sees the task; an empty single-task observer adopts it, one already
        // holding another task ignores it.
        observer.AddOrUpdate(task);
      }
    }

    internal static void ResetAllTriggers(this ISpecialTaskObserverList observerList)
    {
      IEnumerable<SpecialTaskObserver> taskObservers = observerList.ToList();
      foreach (SpecialTaskObserver taskObserver in taskObservers)
      {
        SpecialTaskObserverType type = taskObserver.ObserverType;
        switch (type)
        {
          case SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm:
            var cacheObserver = taskObserver as CacheAlgorithmObserver;
            // Only triggered observers are reset, so an observer with no pending keys leaves its
            // history untouched.
            if (cacheObserver != null && cacheObserver.IsTriggered)
            {
              cacheObserver.ResetTrigger();
            }
            break;
        }
      }
    }
  }
}
