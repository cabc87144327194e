/*
 * Guards one lock tree per data vault configuration, whose root LockItem is created with item type
 * Project and also serves as the monitor. Acquire, release, revoke, info, heartbeat and cleanup
 * all do their tree and owner work inside lock(m_RootItem); Monitor reentrancy lets nested
 * DoHeartBeat and GetOrCreateOwner calls take it again. Client instances are tracked as Owner
 * objects in an OwnerCollection of weak references keyed by instance id, refreshed by DoHeartBeat
 * on each request. Acquiring is two-phase: a first traversal under the lock finds contradicting
 * locks and collects item ids, transaction numbers are fetched outside the lock, and a second
 * locked traversal checks staleness and sets the locks. A timer runs CleanUpNow periodically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using log4net;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Utilities;

using Timer = System.Timers.Timer;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class LockingService: IDisposable
  {
    /// <summary>
    /// Loaded once per process and shared by every LockingService, so the timeout and cleanup
    /// interval setters affect all instances.
    /// </summary>
    internal static readonly LockingConfiguration s_Configuration = LockingConfiguration.Load();
    private static readonly ILog s_Log = LogManager.GetLogger( LogNames.ShortName( typeof( LockingService ) ) );
    private readonly LockItem m_RootItem;
    private readonly Chromeleon7DataVaultConnectionParameters m_ConnectionParameters;
    private readonly OwnerCollection m_OwnerCollection = new OwnerCollection();
    private readonly Timer m_Timer;

    internal LockItem RootItem { get { return m_RootItem; } }

    internal Chromeleon7DataVaultConnectionParameters ConnectionParameters { get { return m_ConnectionParameters; } }

    internal OwnerCollection OwnerCollection { get { return m_OwnerCollection; } }

    // need global access by guid - convenience since otherwise need to iterate over tree for find independant!
    internal readonly Dictionary<Guid, LockItem> m_GlobalItemDictionary = new Dictionary<Guid, LockItem>();

    /// <summary>
    /// Test hook: when true, AcquireLocks discards the first traversal's results and ignores any
    /// contradiction it found, leaving the decision to the second traversal.
    /// </summary>
    internal bool unittest_firstTraversalDeactivated;

    /// <summary>
    /// Throws ArgumentException unless the connection parameters are
    /// Chromeleon7DataVaultConnectionParameters. The timer starts at once with an interval in
    /// milliseconds taken from the shared configuration (60 s gives 60000 ms). Its Elapsed handler
    /// runs on a thread pool thread, which is why CleanUpNow takes the root lock.
    /// </summary>
    internal LockingService( DataVaultConfiguration dataVaultConfiguration )
    {
      m_ConnectionParameters = dataVaultConfiguration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
      if( null == m_ConnectionParameters )
      {
        throw new ArgumentException( "must be of type Chromeleon7DataVaultConnectionParameters", "dataVaultConfiguration" );
      }

      var rootItemid = dataVaultConfiguration.Id;
      var rootItemName = dataVaultConfiguration.Name;
      m_RootItem = new LockItem( rootItemid, rootItemName, ItemTypeId.Project );
      m_Timer = new Timer( CleanUpIntervalSec * 1000 );
      m_Timer.Elapsed += OnTimer;
      m_Timer.Start();
    }

    // this is thread save as official invocation is only from within other services that establish exlusive access to the tree first!
    internal static int LockTimeOutSec
    {
      get { return s_Configuration.TimeoutIntervalSec; }
      set { s_Configuration.TimeoutIntervalSec = value; }
    }

    /// <summary>
    /// The setter changes the shared configuration but only this instance's timer; for example, 30
    /// becomes an interval of 30000 ms.
    /// </summary>
    internal int CleanUpIntervalSec
    {
      get { return s_Configuration.CleanUpIntervalSec; }
      set
      {
        s_Configuration.CleanUpIntervalSec = value;
        m_Timer.Interval = value * 1000;
      }
    }

    /// <summary>
    /// Returns Blocked with owner set to the holder of a contradicting lock, Stale with owner null
    /// when the second traversal saw an outdated item, or Success after locking every node in
    /// AcquirePossible. Both traversals fill the same resultRoot, so even a Blocked result carries
    /// what the first traversal recorded.
    /// </summary>
    internal AcquireLocksResultType AcquireLocks( LockingIdentity requester, AcquireCommandItem rootInput, bool overwriteOwnLocks, out AcquireResultItem resultRoot, out LockingIdentity owner )
    {
      resultRoot = new AcquireResultItem( rootInput ); // initalize AcquireLocksResultType output
      // The single heartbeat timestamp is used by both traversals and stamped on the new locks, so
      // timeout checks agree across the two phases.
      var requestTime = DoHeartBeat( requester );

      // FIRST: find out what's locked already
      //        also performs txn refresh at appropriate places (so we don't hold the item locking too long after first traversal)
      var rootNode = new AcquireTraversalNode( rootInput, m_RootItem, resultRoot );
      var firstTraversal = new AcquireTraversalFirstPart( rootNode, this ) { Requester = requester, OverwriteOwnLocks = overwriteOwnLocks, RequestTime = requestTime };
      var root = m_RootItem;
      lock( root )
      {
        firstTraversal.Execute();
      }
      // The lock is released between the phases, so another request may change the tree before the
      // second traversal; that traversal therefore checks for contradicting locks again.
      if( unittest_firstTraversalDeactivated )
        resultRoot = new AcquireResultItem( rootInput ); // reset results of first traversal
      else if( firstTraversal.ContradictingLockFound )
      {
        owner = firstTraversal.ContradictingOwner;
        return AcquireLocksResultType.Blocked;
      }

      // get txn ids
      PerformTxnRefresh( firstTraversal.TxnFetch, firstTraversal.TxnResult );

      // SECOND: we found no blocking locks... check for stale and then finally lock!
      var secondTraversal = new AcquireTraversalSecondPart( new AcquireTraversalNode( rootInput, m_RootItem, resultRoot ), this ) { Requester = requester, TxnResult = firstTraversal.TxnResult, OverwriteOwnLocks = overwriteOwnLocks, RequestTime = requestTime };
      // By this point the transaction numbers have been fetched outside the lock into
      // firstTraversal.TxnResult, which the second traversal uses to detect stale items.
      var root2 = m_RootItem;
      lock( root2 )
      {
        secondTraversal.Execute();

        var result = AcquireLocksResultType.Success;
        // Staleness takes precedence over a contradicting lock, and either outcome leaves every
        // item unlocked by this call.
        if( secondTraversal.StaleItemFound )
        {
          owner = null;
          result = AcquireLocksResultType.Stale;
        }
        else if( secondTraversal.ContradictingLockFound )
        {
          owner = secondTraversal.ContradictingOwner;
          result = AcquireLocksResultType.Blocked;
        }
        else
        {
          // The root lock is already held, as GetOrCreateOwner requires; one Owner object is
          // attached to every item locked in this call.
          var ownerObj = GetOrCreateOwner( requester, requestTime );
          foreach( var node in secondTraversal.AcquirePossible )
          {
            node.LockItem.SetLocked( ownerObj, node.CommandItem, requestTime );
            node.ResultItem.SetLocked( node.CommandItem.AcquireType );
          }
          owner = null;
        }

        return result;
      }
    }

    /// <summary>
    /// Only items locked by this requester instance are released; see ReleaseTraversal. DoHeartBeat
    /// re-enters the monitor this method already holds.
    /// </summary>
    internal void ReleaseLocks( LockingIdentity requester, ReleaseCommandItem commandTree )
    {
      var root = m_RootItem;
      lock( root )
      {
        var requestTime = DoHeartBeat( requester );
        var releaseTraversal = new ReleaseTraversal( new ReleaseTraversalNode { CommandItem = commandTree, LockItem = m_RootItem }, this, requestTime, requester );
        releaseTraversal.Execute();
      }
    }

    /// <summary>
    /// The requester only gets a heartbeat; revocation ignores who holds a lock. Ids absent from
    /// m_GlobalItemDictionary and revoke types other than the two handled are skipped without
    /// error.
    /// </summary>
    internal void RevokeLocks( LockingIdentity requester, IEnumerable<RevokeLocksCommandItem> commands )
    {
      var root = m_RootItem;
      lock( root )
      {
        var requestTime = DoHeartBeat( requester );
        foreach( var command in commands )
        {
          LockItem target;
          if( m_GlobalItemDictionary.TryGetValue( command.Id, out target ) )
          {
            switch( command.RevokeType )
            {
            case RevokeType.Item:
              // Unlocks the target alone, whatever its owner; its children keep their locks.
              target.SetUnlocked();
              break;
            case RevokeType.ItemAndChildren:
              var revokeTraversal = new RevokeTraversal( target, requestTime );
              revokeTraversal.Execute();
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Uses a registered ITimeProvider if there is one, otherwise the system clock. Through
    /// GetOrCreateOwner it registers an unknown or collected identity as owner and clears the
    /// logged-off flag, then stamps the heartbeat.
    /// </summary>
    internal DateTimeOffset DoHeartBeat( LockingIdentity identity )
    {
      var timeProvider = ServiceLocator.GetService<ITimeProvider>();
      var time = timeProvider != null ? timeProvider.Now : DateTimeOffset.Now;
      s_Log.DebugFormat( "DoHeartBeat refreshing limetime of {0}", identity );

      var root = m_RootItem;
      lock( root )
      {
        var owner = GetOrCreateOwner( identity, time );
        owner.Touch( time );
      }
      return time;
    }

    /// <summary>
    /// Only flags the owner as logged off; the entry and its locks remain. An unknown identity, or
    /// an entry whose Owner was collected, returns early without the final log line.
    /// </summary>
    internal void CleanUpUser( LockingIdentity identity )
    {
      s_Log.DebugFormat( "CleanUpUser searching for {0}", identity );
      OwnerCollectionEntry entry;

      // this is thread save as official invocation is only from within other services that establish exlusive access to the tree first!
      var root = m_RootItem;
      lock( root )
      {
        var found = m_OwnerCollection.TryGetValue( identity.InstanceId, out entry );
        if( !found )
          return;

        var owner = entry.Owner;
        if( owner == null )
          return;

        owner.IsLoggedOff = true;
      }
      s_Log.DebugFormat( "CleanUpUser: user {0} invalidated", identity );
    }

    /// <summary>
    /// The heartbeat runs before the lock is taken and supplies the time against which the
    /// traversal judges locks.
    /// </summary>
    public GetInfoResultItem GetInfo( LockingIdentity lockingIdentity, GetInfoCommandItem rootCommandItem )
    {
      var requestTime = DoHeartBeat( lockingIdentity );
      var resultRoot = new GetInfoResultItem( rootCommandItem );
      var root = m_RootItem;
      lock( root )
      {
        var traversal = new GetInfoSeekTraversal( this, requestTime, new GetInfoTraversalNode( rootCommandItem, m_RootItem, resultRoot ) );
        traversal.Execute();
      }

      return resultRoot;
    }

    /// <summary>
    /// A null or empty id set returns before any service lookup. Otherwise the low-level access
    /// fills txnResult for the vault named by the root item; a null txnResult or a missing
    /// ILowLevelDataAccess throws.
    /// </summary>
    private void PerformTxnRefresh( ICollection<Guid> itemIDs, IDictionary<Guid, long> txnResult )
    {
      if( ( itemIDs == null ) || ( itemIDs.Count == 0 ) )
        return;

      if( txnResult == null )
        throw new ArgumentNullException( "txnResult" );

      var lowLevelAccess = ServiceLocator.GetService<Common.ILowLevelDataAccess>();
      if( null == lowLevelAccess )
        throw new ArgumentException( "LowLevelDataAccess component not provided" );

      lowLevelAccess.GetTransactionVersionNumbers( RootItem.Name, ConnectionParameters, itemIDs, txnResult );
    }

    /// <summary>
    /// Exceptions from cleanup are caught and logged as warnings here instead of leaving the timer
    /// handler.
    /// </summary>
    private void OnTimer( object sender, ElapsedEventArgs e )
    {
      try
      {
        CleanUpNow();
      }
      catch( Exception ex )
      {
        s_Log.Warn( "LockingService cleanup thread encountered exception ", ex );
      }
    }

    internal void CleanUpNow()
    {
      s_Log.DebugFormat( "{0}: CleanUp started", RootItem.Name );
      var root = m_RootItem;
      lock( root )
      {
        var timeProvider = ServiceLocator.GetService<ITimeProvider>();
        // Without a time provider the cleanup falls back to the system clock, like DoHeartBeat.
        var time = null == timeProvider ? DateTimeOffset.Now : timeProvider.Now;
        var cleanUpTraversal = new CleanUpTraversal( m_RootItem, time, this );
        cleanUpTraversal.Execute();

        // now stale Owners
        var staleOwners = m_OwnerCollection.Where( entry => entry.Owner == null ).ToList();
        // The ToList snapshot of entries whose weak reference no longer yields an Owner lets them
        // be removed without modifying the collection while it is being enumerated.
        s_Log.DebugFormat( "Deleting Owners: {0}", staleOwners.ToDelimitedString() );
        staleOwners.ForEach( entry => m_OwnerCollection.Remove( entry ) );
      }
      s_Log.DebugFormat( "{0}: CleanUp finished", RootItem.Name );
    }

    // does not lock - lock must be performed by caller!!!!
    internal Owner GetOrCreateOwner( LockingIdentity requester, DateTimeOffset time )
    {
      // There are three cases. With no entry, a new Owner and entry are created. With an entry
      // whose Owner was collected, a new Owner goes into the same slot. Otherwise the existing
      // Owner is reused. In every case IsLoggedOff is cleared, which raises LoggedOffChanged if it
      // was set.
      Owner ret;
      if( !m_OwnerCollection.Contains( requester.InstanceId ) )
      {
        ret = new Owner( requester, time );
        m_OwnerCollection.Add( new OwnerCollectionEntry( ret ) );
        s_Log.DebugFormat( "[{0}] created owner with id={1}", m_RootItem.Name, requester.InstanceId );
      }
      else
      {
        var existingslot = m_OwnerCollection[ requester.InstanceId ];
        ret = existingslot.Owner;

        if( ret == null )
        {
          ret = new Owner( requester, time );
          existingslot.Owner = ret;
          s_Log.DebugFormat( "[{0}] created owner with id={1}", m_RootItem.Name, requester.InstanceId );
        }
      }

      ret.IsLoggedOff = false;
      return ret;
    }

    /// <summary>
    /// Stops and disposes the cleanup timer; the tree and the owners are left as they are.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize( this );

      m_Timer.Stop();
      m_Timer.Dispose();
    }
  }
}
