/*
 * Pairs a server lock item with the GetInfo result item that GetInfoCollectTraversal fills from
 * it; when the lock item is null, that traversal yields no children for the node.
 */
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class CollectTraversalNode
  {
    private LockItem m_LockItem;
    private GetInfoResultItem m_ResultItem;

    public LockItem LockItem
    {
      get { return m_LockItem; }
      set { m_LockItem = value; }
    }

    public GetInfoResultItem ResultItem
    {
      get { return m_ResultItem; }
      set { m_ResultItem = value; }
    }

    public CollectTraversalNode(LockItem lockItem, GetInfoResultItem resultItem)
    {
      m_LockItem = lockItem;
      m_ResultItem = resultItem;
    }
  }
}
