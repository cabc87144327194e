/*
 * Walks an acquire request tree in pre-order and compares each item's client transaction number
 * with the number stored for that item id in the supplied dictionary. A lower client number marks
 * the item stale. On the root, the whole result is set stale with the stored number and the root's
 * children are not visited. On any other node, the root result records that child by id and name.
 * StaleItemFound reports whether any node failed.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Locking
{
  internal class AcquireTraversalTxnCheck : AcquireTraversal
  {
    private readonly Dictionary<Guid, long> m_TxnResult;

    private static readonly ILog s_Log = LogManager.GetLogger(LogNames.ShortName(typeof(AcquireTraversalTxnCheck)));

    public bool StaleItemFound { get; private set; }

    public AcquireTraversalTxnCheck(AcquireTraversalNode root, LockingService service, Dictionary<Guid, long> txnResult)
      : base(root, service)
    {
      m_TxnResult = txnResult;
      StaleItemFound = false;
    }

    internal void CheckSetStale()
    {
      long dbTxnNr;
      bool storedInDb = m_TxnResult.TryGetValue(Current.CommandItem.Id, out dbTxnNr);
      if (!storedInDb)
      {
        // An id missing from the dictionary gets long.MinValue, so no client number can be lower
        // and the item passes.
        dbTxnNr = long.MinValue;
      }
      if (Current.CommandItem.ClientTransactionNumber < dbTxnNr)
      {
        if (Current == Root)
        {
          s_Log.DebugFormat("item {0} is stale. client:{1} db:{2}",
                            Current.CommandItem.Name, Current.CommandItem.ClientTransactionNumber, dbTxnNr);
          Root.ResultItem.SetStale(dbTxnNr);
          SkipCurrentSubtree();
        }
        else
        {
          s_Log.DebugFormat("item {0} is stale. client:{1} db:{2}",
                            Current.CommandItem.Name, Current.CommandItem.ClientTransactionNumber, dbTxnNr);
          Root.ResultItem.SetChildStale(Current.CommandItem.Id, Current.CommandItem.Name);
        }
        StaleItemFound = true;
      }
      else
      {
        s_Log.DebugFormat("item {0} passed txn check. client:{1} db:{2}",
                          Current.CommandItem.Name, Current.CommandItem.ClientTransactionNumber, dbTxnNr);

      }
    }

    protected override void VisitNode()
    {
      CheckSetStale();
    }
  }
}
