/*
 * Base types for lock operations that run as queue entries. Execute stamps the execution time and
 * hands off to the subclass's DoExecute. HandleResult later runs DoHandleResult and marks the
 * action Completed even if that throws. The DataVaultClient property links an action to its
 * client: while it is null, heart-beat enlistment calls do nothing and WaitForCompleted throws.
 * The bulkable variant carries a command and a result, can merge several such actions into one
 * BulkAction, and reports the heart-beat interval taken from its result.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;

using log4net;

namespace Mivotor.Chromeleon.Data.Locking
{
  //=============================================================================
  internal abstract class LockingAction : IQueueEntry
  {
    private static readonly ILog s_Log = LogManager.GetLogger (LogNames.ShortName (typeof (LockingAction)));

    #region construction
    //-----
    protected LockingAction ()
    {
      // Executed stays at DateTime.MinValue until Execute runs, so that value marks an action not
      // yet executed.
      this.Executed = DateTime.MinValue;
      this.Id = Guid.NewGuid ();
      Created = DateTime.Now;
    }

    //-----
    #endregion

    #region public properties -------------------
    //-----
    public Guid Id { get; private set; }
    //-----
    public DateTime Created { get; private set; }
    //-----
    public DateTime Executed { get; private set; }
    //-----
    public bool Completed { get; private set; }
    //-----

    #endregion

    #region internal interface ------------------
    //-----
    internal IDataVaultClient DataVaultClient { get; set; }
    //-----
    abstract internal double? ReceivedHeartBeatIntervalSec { get; }
    //-----
    #endregion

    //-----

    public void Execute()
    {
      Executed = DateTime.Now;
      DoExecute();
    }
    //-----
    abstract protected void DoExecute();
    //-----
    protected 
    void AddHeartBeatEnlistment (DataItem item)
    {
      // With no client set the item is simply not enlisted, and no error is raised.
      if (this.DataVaultClient != null)
      {
        this.DataVaultClient.AddLockedItem(item);
      }
    }

    //-----
    protected
    void RemoveHeartBeatEnlistment (DataItem item)
    {
      // Mirrors AddHeartBeatEnlistment: with no client set, nothing is removed and no error is
      // raised.
      if (this.DataVaultClient != null)
      {
        this.DataVaultClient.RemoveLockedItem(item);
      }
    }

    //-----
    internal
    void WaitForCompleted ()
    {
      // Waiting goes through the client, so an action with no client set cannot be waited on and
      // fails at once.
      if (this.DataVaultClient == null)
      {
        throw new InvalidOperationException ("action is not in BackgroundQueue. Cannot wait.");
      }

      this.DataVaultClient.WaitForResult (this);
    }

    //-----
    public void HandleResult ()
    {
      // Exceptions from the subclass are logged and swallowed, so Completed is set even when
      // result handling fails.
      try
      {
        DoHandleResult();
      }
      catch (Exception ex)
      {
        s_Log.Error ("encountered exception during HandleResult", ex);
      }
      finally
      {
        Completed = true;
      }
    }

    //-----
    abstract protected void DoHandleResult();
  }

  //=============================================================================
  internal abstract class BulkableLockingAction : LockingAction, IBulkableAction
  {
    /// <summary>
    /// Each bulkable action exposes the command it sends, and ReceivedHeartBeatIntervalSec is null
    /// until Result is set.
    /// </summary>
    abstract internal CommandBase Command { get; }
    //-----
    internal virtual bool IsSimulating => DataVaultClient != null && DataVaultClient.SimulationMode;
    //-----
    abstract internal ResultBase Result { get; set; }
    //-----
    internal Exception CommunicationError { get; set; }
    //-----
    public IQueueEntry CreateBulk(IEnumerable<IBulkableAction> actions)
    {
      // The new entry is built only from the given actions, so this instance is part of it only if
      // the caller includes it.
      return new BulkAction (actions);
    }
    //-----
    internal override double? ReceivedHeartBeatIntervalSec => ReferenceEquals (Result, null) ? default(double?) : Result.HearBeatIntervalSec;
    //-----
  }
  //=============================================================================
}
