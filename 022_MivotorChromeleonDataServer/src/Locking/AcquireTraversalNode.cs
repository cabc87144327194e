/*
 * Holds one acquire command item together with its server lock item and its result entry; the
 * acquire traversals set or replace LockItem and ResultItem later, and either may be null.
 */
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class AcquireTraversalNode
  {
    public AcquireCommandItem CommandItem { get; private set; }

    public LockItem LockItem { get; set; }

    public AcquireResultItem ResultItem { get; set; }

    public AcquireTraversalNode(AcquireCommandItem commandItem, LockItem lockItem, AcquireResultItem resultItem)
    {
      CommandItem = commandItem;
      LockItem = lockItem;
      ResultItem = resultItem;
    }
  }
}
