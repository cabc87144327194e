using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  /// <summary>
  /// Data holder class that holds commandItem & LockItem directly or null only (linking resultItems is not needed for releasing)
  /// </summary>
  internal class ReleaseTraversalNode
  {
    /// <summary>
    /// The command item always has a value. LockItem stays null when the item is not in the global
    /// item dictionary.
    /// </summary>
    public ReleaseCommandItem CommandItem { get; set; }
    public LockItem LockItem { get; set; }
  };

  /// <summary>
  /// Applies release to all matching Items 
  /// </summary>
  internal class ReleaseTraversal: PreOrderTraversal< ReleaseTraversalNode >
  {
    private readonly LockingService m_Service;
    private readonly LockingIdentity m_RequesterId;
    private readonly DateTimeOffset m_RequestTime;

    public ReleaseTraversal( ReleaseTraversalNode root, LockingService service, DateTimeOffset requestTime, LockingIdentity requester )
      : base( root )
    {
      m_Service = service;
      m_RequestTime = requestTime;
      m_RequesterId = requester;
    }

    protected override void VisitNode()
    {
      // Command items with no known lock item are not released, but their children are still
      // visited.
      if( Current.LockItem == null )
        return;

      if( Current.CommandItem.ReleaseType == ReleaseType.Requested && Current.LockItem.IsLockedByInstance( m_RequesterId, m_RequestTime ) )
      {
        // release requested
        Current.LockItem.SetUnlocked();
      }
    }

    protected override IEnumerable< ReleaseTraversalNode > CreateChildrenEnumerator( ReleaseTraversalNode node )
    {
      // Children are taken from the command tree, not from the lock tree, and each child is looked
      // up by id in the global dictionary.
      foreach( var item in node.CommandItem.Children )
      {
        LockItem existingChild;
        var existing = m_Service.m_GlobalItemDictionary.TryGetValue( item.Id, out existingChild );
        var newChild = new ReleaseTraversalNode { CommandItem = item };
        if( existing )
        {
          newChild.LockItem = existingChild;
        }
        yield return newChild;
      }
    }
  }
}
