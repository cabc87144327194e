/*
 * Copies the lock state of a lock item subtree into a matching tree of GetInfo result items,
 * visiting parents before children. For each lock child, the result child with the same id is
 * reused or else created and attached. A result tree that already has entries is therefore filled
 * in place rather than duplicated.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class GetInfoCollectTraversal : PreOrderTraversal<CollectTraversalNode>
  {
    private readonly System.DateTimeOffset m_RequestTime;

    public GetInfoCollectTraversal(CollectTraversalNode root, System.DateTimeOffset requestTime)
      : base(root)
    {
      m_RequestTime = requestTime;
    }

    protected override void VisitNode()
    {
      GetInfoSeekTraversal.FillResultItem(Current.LockItem, Current.ResultItem, m_RequestTime);
    }

    protected override IEnumerable<CollectTraversalNode> CreateChildrenEnumerator(CollectTraversalNode node)
    {
      // A node with no lock item yields no children, so the walk stops below it.
      if (node.LockItem != null)
      {
        foreach (LockItem lockItem in node.LockItem.Children)
        {
          GetInfoResultItem childResultItem;

          if (node.ResultItem.Children.Contains(lockItem.Id))
          {
            childResultItem = node.ResultItem.Children[lockItem.Id];
          }
          else
          {
            childResultItem = new GetInfoResultItem(lockItem.Id, lockItem.Name, lockItem.ItemType);
            node.ResultItem.Children.Add(childResultItem);
          }

          CollectTraversalNode childNode = new CollectTraversalNode(lockItem, childResultItem);
          yield return childNode;
        }
      }
    }
  }
}
