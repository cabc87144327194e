using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  /// <summary>
  /// One client application instance, keyed by LockingIdentity.InstanceId. It is kept alive by
  /// heartbeats.
  /// </summary>
  internal class Owner
  {
    // id of lock owner: represents an instance of a client application that requested locks
    internal Owner( LockingIdentity id, DateTimeOffset time )
    {
      Identity = id;
      LastHeartBeat = time;
      // This set is a no-op, because a new bool field is already false. No LoggedOffChanged event
      // is raised during construction.
      IsLoggedOff = false;
    }

    internal LockingIdentity Identity { get; private set; }

    internal DateTimeOffset LastHeartBeat { get; private set; }

    internal event EventHandler LoggedOffChanged;

    internal void InvokeLoggedOffChanged( EventArgs e )
    {
      var handler = LoggedOffChanged;
      if( null != handler )
        handler( this, e );
    }

    private bool m_IsLoggedOff;

    public bool IsLoggedOff
    {
      get
      {
        return m_IsLoggedOff;
      }

      set
      {
        // The event is raised only on a real change, so setting the same value again notifies no
        // one.
        if( m_IsLoggedOff != value )
        {
          m_IsLoggedOff = value;
          InvokeLoggedOffChanged( EventArgs.Empty );
        }
      }
    }

    // call only after taking global lock!!
    internal void Touch( DateTimeOffset time )
    {
      LastHeartBeat = time;
    }

    // call only after taking global lock!!
    internal bool IsTimedOut( DateTimeOffset time )
    {
      // Timed out only when strictly more seconds than LockTimeOutSec have passed. With a 60 s
      // timeout, an owner exactly 60.0 s old still counts as alive.
      return ( time - LastHeartBeat ).TotalSeconds > LockingService.LockTimeOutSec;
    }
  }
}
