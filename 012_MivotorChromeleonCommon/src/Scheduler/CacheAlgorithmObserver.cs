/*
 * Records which task-and-instance pairs have triggered the single cleanup task this observer
 * holds, so each pair triggers it once. IncrementTrigger adds a pending key, IsTriggered reports
 * whether any key is pending, and ResetTrigger moves the pending keys into a bounded history that
 * keeps the same pair from triggering again.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  using System.Collections.Generic;
  using System.Linq;
  using Contracts.Data;

  internal sealed  class CacheAlgorithmObserver : SpecialTaskObserver
  {
    /// <summary>
    /// Pending trigger keys; only the keys matter, since each value is set to 1 and never changed.
    /// </summary>
    private readonly Dictionary<string, long> m_Trigger;
    private readonly Queue<string> m_OldTriggers; 

    public CacheAlgorithmObserver(Task cleanupTask)
      : base(new Dictionary<string, Task>()
      {
        {cleanupTask.Identifier, cleanupTask}
      })
    {
      m_Trigger = new Dictionary<string, long>();
      m_OldTriggers = new Queue<string>();
    }

    public override SpecialTaskObserverType ObserverType
    {
      get { return SpecialTaskObserverType.CachedNetworkSequencesCleanupAlgorithm; }
    }

    protected override bool IsSingleTaskObserver
    {
      get { return true; }
    }

    public bool IsTriggered
    {
      get { return m_Trigger.Count > 0; }
    }

    public Task ObservedTask
    {
      get { return ObservedTaskList.Values.FirstOrDefault(); }
    }

    public void IncrementTrigger(ITriggerArgs triggerArgs)
    {
      if (string.IsNullOrEmpty(triggerArgs.TaskIdentifier))
      {
        return;
      }

      // The key joins identifier and count, e.g. "T1 5", so a new instance count of the same task
      // makes a new key.
      string trigger = string.Format("{0} {1}", triggerArgs.TaskIdentifier, triggerArgs.LastInstanceCount);
      if (m_OldTriggers.Contains(trigger))
      {
        return;
      }

      if (!m_Trigger.ContainsKey(trigger))
      {
        m_Trigger.Add(trigger, 1);
      }
    }

    public void ResetTrigger()
    {
      foreach (var entry in m_Trigger)
      {
        if (!m_OldTriggers.Contains(entry.Key))
        {
          m_OldTriggers.Enqueue(entry.Key);  
        }
      }

      // Keeps at most the 49 most recent past keys, dropping the oldest first; a key pushed out
      // can trigger again.
      while (m_OldTriggers.Count > 49)
      {
        m_OldTriggers.Dequeue();
      }

      m_Trigger.Clear();
    }
  }
}
