/*
 * Walks an acquire request subtree in pre-order and marks each Modify or Delete item's result as
 * locked by the given other owner; items with any other acquire type are left untouched.
 */
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class AcquireTraversalDenyLocks : AcquireTraversal
  {
    private readonly Owner m_OtherInstance;

    public AcquireTraversalDenyLocks(AcquireTraversalNode root, LockingService service, Owner otherInstance)
      : base(root, service)
    {
      m_OtherInstance = otherInstance;
    }

    protected override void VisitNode()
    {
      switch (Current.CommandItem.AcquireType)
      {
        case AcquireType.Modify:
        case AcquireType.Delete:
          Current.ResultItem.SetLockedByOtherInstance(m_OtherInstance.Identity);
          break;
      }
    }
  }
}
