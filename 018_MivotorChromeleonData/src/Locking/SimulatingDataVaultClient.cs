/*
 * Stands in for the data vault connection by running each queued locking action at once on the
 * calling thread and keeping the finished actions in order until a caller collects them. Nothing
 * is stored for locked items, and no service client or data source id is exposed.
 */
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Mivotor.Chromeleon.Data.Locking
{
    

    internal class SimulatingDataVaultClient : IDataVaultClient
    {
        private readonly List<LockingAction> m_ProcessedActions = new List<LockingAction>();

        #region IDisposable Members
        public void Dispose()
        {
            // we dont have anything to do
        }
        #endregion

        #region IDataVaultClient Members

        public bool SimulationMode
        {
            get
            {
                return true;
            }
        }

        public DataSourceServiceClient DataSourceServiceClient
        {
            get
            {
                // There is no real service client available.
                return null;
            }
        }

        public Guid DataSourceId
        {
            get
            {
                return Guid.Empty;
            }
        }

        public void AddLockedItem(DataItem lockedDataItem)
        {
            // items are not stored anywhere since we don't have places
        }

        public void RemoveLockedItem(DataItem item)
        {
            // items are not stored anywhere since we don't have places
        }

        /// <summary>
        /// Execute and HandleResult both run before the action is recorded, so every action
        /// returned later has already had its callbacks called.
        /// </summary>
        public void Enqueue(LockingAction action)
        {
            action.DataVaultClient = this;
            action.Execute();
            action.HandleResult();
            this.m_ProcessedActions.Add(action);
        }

        public void Enqueue(IEnumerable<LockingAction> actions)
        {
            foreach (var action in actions)
            {
                Enqueue(action);
            }
        }

        /// <summary>
        /// Returns and removes every recorded action up to and including the given one: for [a, b,
        /// c] and b, stopAt is 1, so [a, b] is returned and [c] stays. An action not in the list
        /// gives stopAt -1, so nothing is returned or removed.
        /// </summary>
        public IEnumerable<LockingAction> WaitForResult(LockingAction action)
        {
            int stopAt = this.m_ProcessedActions.IndexOf(action);
            var returnValue = this.m_ProcessedActions.Take(stopAt + 1).ToList();
            this.m_ProcessedActions.RemoveRange(0, stopAt + 1);
            return returnValue;
        }

        public IEnumerable<LockingAction> WaitForAllResults()
        {
            var returnValue = new List<LockingAction>(this.m_ProcessedActions);
            this.m_ProcessedActions.Clear();
            return returnValue;
        }

        /// <summary>
        /// Results were already handled inside Enqueue, so there is nothing left to hand back.
        /// </summary>
        public IEnumerable<LockingAction> HandleResults(LockingAction stopAt)
        {
            return Enumerable.Empty<LockingAction>();
        }

        /// <summary>
        /// Don't do anything as we cannot fail to communicate.
        /// </summary>
        public void ResetCommunicationError()
        {
           //no op
        }
        #endregion
    }
}
