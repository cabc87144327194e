using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  /// <summary>
  /// Parent of search traversals
  /// </summary>
  internal abstract class SearchLocksTraversal: LockTreeTraversal
  {
    /// <summary>
    /// owner traversal is needed to be able to update resultItem under the very same lock
    /// </summary>
    protected readonly AcquireTraversal m_OwnerTraversal;

    /// <summary>
    /// Checks each lock item in the subtree against the acquiring traversal's requester and request
    /// time. Subclasses decide what to do with each conflict.
    /// </summary>
    protected SearchLocksTraversal( LockItem root, AcquireTraversal ownerTraversal )
      : base( root )
    {
      m_OwnerTraversal = ownerTraversal;
    }

    protected abstract void OnContradictingLockFound();

    protected override void VisitNode()
    {
      // Expired locks never conflict.
      if( !Current.IsLocked( m_OwnerTraversal.RequestTime ) )
        return;

      // Current is locked
      if( Current.IsLockedByInstance( m_OwnerTraversal.Requester, m_OwnerTraversal.RequestTime ) )
        // already Locked by Owner => ok from Node traversal too
        return;

      // locked but not by requesting instance

      if( m_OwnerTraversal.OverwriteOwnLocks && ( Current.Owner.Identity.UserId == m_OwnerTraversal.Requester.UserId ) )
      {
        // force acquire: only succeed for any instance belonging to same user
        Current.SetUnlocked();
        return;
      }

      // found lock contradicting acquire
      OnContradictingLockFound();
    }
  }

  /// <summary>
  /// SearchTraversal that only updated the Owner object with the first contradicting lock
  /// </summary>
  internal class SearchLocksTraversalUpdateStatus: SearchLocksTraversal
  {
    private readonly LockItem m_Root;

    public SearchLocksTraversalUpdateStatus( LockItem root, AcquireTraversal ownerTraversal )
      : base( root, ownerTraversal )
    {
      m_Root = root;
    }

    protected override void OnContradictingLockFound()
    {
      // A conflict on the search root itself is skipped. Only conflicts on descendants are
      // recorded here.
      if( Current == m_Root )
        return;

      var item = Current;
      // Records the conflicting child on the result item of the acquire node currently being
      // visited. If there are several conflicts, the last one becomes ContradictingOwner.
      m_OwnerTraversal.Current.ResultItem.SetChildLocked( item.Owner.Identity, item.Id, item.Name );
      m_OwnerTraversal.ContradictingLockFound = true;
      m_OwnerTraversal.ContradictingOwner = item.Owner.Identity;
    }
  }

  /// <summary>
  /// traversal that stores all contradicting locks - not only the first
  /// </summary>
  internal class ReportLocksTraversal: SearchLocksTraversal
  {
    private readonly List< LockItem > m_FoundLocks = new List< LockItem >();

    public ReportLocksTraversal( LockItem root, AcquireTraversal ownerTraversal )
      : base( root, ownerTraversal )
    {
    }

    public List<LockItem> FoundLocks { get { return m_FoundLocks; } }

    protected override void OnContradictingLockFound()
    {
      // Unlike the base search, a conflict on the search root is included here too.
      FoundLocks.Add( Current );
    }
  }
}
