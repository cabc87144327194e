/*
 * Batches several bulkable locking actions into one service call, then lets each action handle its
 * own result. DoExecute skips actions that are simulating or have no command, sends the remaining
 * commands together through ExecuteCommandBulk, and hands each returned result to the action whose
 * command id matches. If the call throws, every action that was sent gets the same communication
 * error. DoHandleResult then runs HandleResult on all actions, including the skipped ones, so
 * simulated actions finish through their own paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Data.Locking
{
    internal class BulkAction : LockingAction
    {
        private readonly List<BulkableLockingAction> m_Actions;

        public BulkAction(IEnumerable<IBulkableAction> actions)
        {
            // Cast throws InvalidCastException during ToList if any given action is not a
            // BulkableLockingAction.
            m_Actions = actions.Cast<BulkableLockingAction>().ToList();
        }

        private static log4net.ILog s_Log =
            log4net.LogManager.GetLogger(Common.LogNames.ShortName(typeof(BulkAction)));

        public List<BulkableLockingAction> Actions
        {
            get { return m_Actions; }
        }

        protected override void DoExecute()
        {
            if(Actions.Count==0)
            {
                return; // nothing to do
            }
            var actions = new List<BulkableLockingAction>(Actions.Count);
            foreach (BulkableLockingAction action in Actions)
            {
                if (action.IsSimulating)
                    continue;
                if(action.Command==null)
                {
                    continue;
                }
                actions.Add(action);
            }

            try
            {
                var commands = actions.Select(action => action.Command);
                // No service call is made when every action was skipped.
                if (commands.Count() > 0)
                {
                    var dataSourceServiceClient = DataVaultClient.DataSourceServiceClient;
                    var results = dataSourceServiceClient.ExecuteCommandBulk(commands);
                    foreach (var result in results)
                    {
                        var thisResult = result;
                        // A result whose command id matches no sent action is dropped.
                        var action = actions.Find(act => act.Command.CommandId == thisResult.CommandId);
                        if (action != null)
                        {
                            action.Result = result;
                        }
                    }
                    
                } 
            }
            catch (Exception e)
            {
                // Only the actions that were sent get the error; skipped actions keep their own
                // state.
                foreach (BulkableLockingAction action in actions)
                {
                    action.CommunicationError = e;
                }
            }
        }

        protected override void DoHandleResult()
        {
            foreach (BulkableLockingAction action in Actions)
            {
                action.HandleResult();
            }
        }

        /// <summary>
        /// Returns the interval of the first action that has one, or null when none does.
        /// </summary>
        internal override double? ReceivedHeartBeatIntervalSec
        {
            get
            {
                return Actions.Where(action => action.ReceivedHeartBeatIntervalSec.HasValue).
                    Select(action => action.ReceivedHeartBeatIntervalSec).FirstOrDefault();
            }
        }
    }
}
