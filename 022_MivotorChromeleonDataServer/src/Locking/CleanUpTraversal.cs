/*
 * Removes unlocked leaf lock items from the tree and from the service's global item dictionary.
 * Children are visited before their parents, so a parent emptied by removing its children is
 * itself checked and removed in the same pass. The service root item is never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class CleanUpTraversal : PostOrderTraversal<LockItem>
  {
    private readonly DateTimeOffset m_ExecutionTime;
    private readonly LockingService m_Service;

    public CleanUpTraversal(LockItem root, DateTimeOffset executionTime, LockingService service)
      : base(root)
    {
      m_ExecutionTime = executionTime;
      m_Service = service;
    }

    protected override void VisitNode()
    {
      if (Current != m_Service.RootItem && 
          Current.Children.Count == 0 &&
          !Current.IsLocked(m_ExecutionTime))
      {
        if (Current.ParentItem != null)
        {
          Current.ParentItem.Children.Remove(Current);
        }

        Current.ParentItem = null;

        m_Service.m_GlobalItemDictionary.Remove(Current.Id);
      }
    }

    protected override IEnumerable<LockItem> CreateChildrenEnumerable(LockItem node)
    {
      // A copy is returned because visiting each child removes it from this Children collection
      // while the parent's enumerator is still open.
      return node.Children.ToList();
    }
  }
}
