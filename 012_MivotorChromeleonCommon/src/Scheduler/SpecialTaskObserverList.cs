/*
 * Holds at most one observer per observer type, with every access guarded by one static lock
 * shared by all instances of the list.
 */
namespace Mivotor.Chromeleon.Common.Scheduler
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal class SpecialTaskObserverList : ISpecialTaskObserverList
  {
    private static readonly object SyncList = new object();
    private readonly Dictionary<SpecialTaskObserverType, SpecialTaskObserver> m_TaskObserverList;

    internal SpecialTaskObserverList()
    {
      m_TaskObserverList = new Dictionary<SpecialTaskObserverType, SpecialTaskObserver>();
    }

    public SpecialTaskObserver this[SpecialTaskObserverType taskObserverType]
    {
      get
      {
        lock (SyncList)
        {
          // Throws KeyNotFoundException for a type with no observer, so callers check Contains
          // first.
          return m_TaskObserverList[taskObserverType];
        }
      }
    }

    public bool Contains(SpecialTaskObserverType specialTaskObserverType)
    {
      lock (SyncList)
      {
        // The nested indexer call takes the same lock again, which the Monitor lock permits on the
        // same thread.
        return m_TaskObserverList.ContainsKey(specialTaskObserverType) && (null != this[specialTaskObserverType]);
      }
    }

    public IEnumerable<SpecialTaskObserver> ToList()
    {
      lock (SyncList)
      {
        // Returns a copied list so callers can iterate, and remove observers, outside the lock.
        return m_TaskObserverList.Values.ToList();
      }
    }

    public void Remove(SpecialTaskObserverType taskObserverType)
    {
      lock (SyncList)
      {
        SpecialTaskObserver taskObserver = this[taskObserverType];
        if (taskObserver != null)
        {
          m_TaskObserverList.Remove(taskObserverType);
        }
      }
    }

    public void Add(SpecialTaskObserver specialTaskObserver)
    {
      lock (SyncList)
      {
        if (specialTaskObserver == null)
        {
          throw new ArgumentNullException("specialTaskObserver");
        }

        // A second observer of a type already present makes Dictionary.Add throw.
        m_TaskObserverList.Add(specialTaskObserver.ObserverType, specialTaskObserver);
      }
    }
  }
}
