using System;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  /// <summary>
  /// One element (target) and all its children (lock only) which are identified by the Target fields
  /// </summary>
  internal class RevokeTraversal: LockTreeTraversal
  {
    // necessary as all matching locks must be revoked regardless if close to timeout or not
    private DateTimeOffset m_RequestTime;

    /// <summary>
    /// Visits every node of the lock subtree rooted at the target.
    /// </summary>
    public RevokeTraversal( LockItem root, DateTimeOffset requestTime )
      : base( root )
    {
      m_RequestTime = requestTime;
    }

    protected override void VisitNode()
    {
      if( null != Current )
      {
        // Only locks that are still valid at the request time are cleared. Expired ones are left
        // to CleanUpTraversal.
        if( Current.IsLocked( m_RequestTime ) )
        {
          Current.SetUnlocked();
        }
      }
    }
  }
}
