/*
 * Pairs an action-to-state string map with one task object handle and offers that handle through
 * typed accessors. Each accessor uses an as-cast, so it returns null when the handle is of another
 * type.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.ObjectHandles
{
  public class ItemActionStates
  {
    private readonly Dictionary<string, string> m_ActionStateMap;
    private readonly TaskObjectHandle m_TaskObjectHandle;

    /// <summary>
    /// Keeps the given dictionary itself, so later changes the caller makes to it show through
    /// ActionStateMap.
    /// </summary>
    public ItemActionStates(Dictionary<string, string> actionStateMap, TaskObjectHandle taskObjectHandle)
    {
      m_ActionStateMap = actionStateMap;
      m_TaskObjectHandle = taskObjectHandle;
    }

    public Dictionary<string, string> ActionStateMap
    {
      get { return m_ActionStateMap; }
    }

    public RedirectedItem RedirectedItem
    {
      get { return m_TaskObjectHandle as RedirectedItem; }
    }

    public CopyItem CopyItem
    {
      get { return m_TaskObjectHandle as CopyItem; }
    }

    public QueryItemResult QueryItem
    {
      get { return m_TaskObjectHandle as QueryItemResult; }
    }
  }
}
