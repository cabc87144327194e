using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  /// <summary>
  /// Base for lock acquisition walks over a tree of command items, pairing each item with its known
  /// lock item and result item.
  /// </summary>
  internal abstract class AcquireTraversal : PreOrderTraversal<AcquireTraversalNode>
  {
    internal LockingIdentity Requester { get; set; }

    internal bool ContradictingLockFound { get; set; }
    public LockingIdentity ContradictingOwner { get; set; }

    public bool OverwriteOwnLocks { get; set; }
    public DateTimeOffset RequestTime { get; set; }

    internal LockingService LockingService { get; private set; } 
    protected AcquireTraversal(AcquireTraversalNode root, LockingService service)
      : base(root)
    {
      LockingService = service;
      ContradictingLockFound = false;
    }

    protected override IEnumerable<AcquireTraversalNode> CreateChildrenEnumerator(AcquireTraversalNode node)
    {
      // Children are created lazily, as the traversal asks for them, so lookups see changes made
      // while the parent was visited.
      foreach (AcquireCommandItem item in node.CommandItem.Children)
      {
        AcquireTraversalNode childNode = new AcquireTraversalNode(item, null, null);

        LockItem lockItem;
        // The lock item stays null when the item id is not in the global dictionary.
        if (LockingService.m_GlobalItemDictionary.TryGetValue(item.Id, out lockItem))
        {
          childNode.LockItem = lockItem;
        }

        // Reuses a result child with the same id, so results are never duplicated for one item.
        EnsureResultItem(childNode, node);

        yield return childNode;
      }
    }

    private static void EnsureResultItem(AcquireTraversalNode node, AcquireTraversalNode parent)
    {
      if (node.ResultItem == null && parent != null && parent.ResultItem != null)
      {
        // ensure result item is present
        if (parent.ResultItem.Children.Contains(node.CommandItem.Id))
        {
          node.ResultItem = parent.ResultItem.Children[node.CommandItem.Id];
        }
        else
        {
          node.ResultItem = new AcquireResultItem(node.CommandItem);
          parent.ResultItem.Children.Add(node.ResultItem);
        }
      }
    }

    internal bool CheckWrongParent()
    {
      // The lock tree links the item to a different parent than the request does.
      if (Current.LockItem != null && Current.LockItem.ParentItem != null && Parent.CommandItem != null &&
          Current.LockItem.ParentItem.Id != Parent.CommandItem.Id)
      {
        //found wrong parent relationship

        ReportLocksTraversal locksTraversal = new ReportLocksTraversal(Current.LockItem, this);
        locksTraversal.Execute();

        List<LockItem> allLocksInChildren = locksTraversal.FoundLocks;
        // Any lock under the moved item blocks the move; Modify and Delete requests in that
        // subtree are refused and reported as held by the first lock's owner.
        if (allLocksInChildren.Count > 0)
        {
          AcquireTraversalDenyLocks denyLocksTraversal = new AcquireTraversalDenyLocks(Current, LockingService, allLocksInChildren[0].Owner);
          denyLocksTraversal.Execute();
          return false;
        }
        else
        {
          //re-assign to the parent from the request
          Current.LockItem.ParentItem.Children.Remove(Current.LockItem);
          Current.LockItem.ParentItem = null;
          if (Parent.LockItem != null)
          {
            Parent.LockItem.Children.Add(Current.LockItem);
            Current.LockItem.ParentItem = Parent.LockItem;
          }
          else
          {
            LockingService.m_GlobalItemDictionary.Remove(Current.LockItem.Id);
            Current.LockItem = null;
          }
          return true;
        }
      }
      return true;
    }

    /// <summary>
    /// Only recursive locks on ancestors matter; finding one clears searchAllLocksInChildren,
    /// because the ancestor already covers the subtree.
    /// </summary>
    protected void SearchLocksInAncestors(AcquireResultItem resultItem, LockItem lockItem, ref Boolean searchAllLocksInChildren)
    {
      LockItem parent = lockItem;
      //search locks in all ancestors (Settings item is not in global item directory, so not all items always have parent lock)
      while (parent.ParentItem != null)
      {
        parent = parent.ParentItem;
        if (parent.GetLockState(RequestTime) == LockItem.State.LockedRecursively)
        {
          searchAllLocksInChildren = false;

          // local lock: if owner is this client instance, nothing to check 
          // (no need to use isLocked here, because we check for a known upper item, that's why IsLockedByInstanceAndInherits cannot be used here): 
          //            @parent.Owner == @lockOwner - to cover ClonedCollection case
          if (!parent.IsLockedByInstance(Requester, RequestTime))
          {
            //if lock overwriting flag given in RequestOptions -> and  lock owner is the same user -> break inherited lock for own client instances
            if (OverwriteOwnLocks && parent.Owner.Identity.UserId == Requester.UserId)
            {
              parent.SetUnlocked();
            }
            else
            {
              //other instance locks
              //don't break if we have no contradicting locks in our inheritance hierarchy
              resultItem.SetLockedByOtherInstance(parent.Owner.Identity);
              ContradictingLockFound = true;
              ContradictingOwner = parent.Owner.Identity;
              // The first foreign lock found ends the search.
              break;
            }
          }
          //no break to check all lock in parents (the lock could be our own from previous processing)
        }
      }

    }
  }
}
