/*
 * Runs the kept-raw-data cleanup by handing ItemCacheAdapter to a new CacheAlgorithm and relaying
 * its status messages to the task log and AuditTrailMessageChanged while it runs. The constructor
 * only rejects a null action; none of the action's settings are kept.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    internal class CleanupKeptRawDataWorker : ISingleTaskActionWorker
    {
        public CleanupKeptRawDataWorker(CleanupKeptRawData cleanupKeptRawData)
        {
            if (cleanupKeptRawData == null)
            {
                throw new ArgumentNullException("cleanupKeptRawData");
            }
        }

        public bool Start()
        {
            CacheAlgorithm cacheAlgorithm = null;
            try
            {
                // ItemCacheAdapter must be set before Start.
                cacheAlgorithm = new CacheAlgorithm(ItemCacheAdapter);
                cacheAlgorithm.StatusMessageChanged += OnStatusMessageChanged;
                cacheAlgorithm.Start();
            }
            finally
            {
                // Detaching in finally leaves the worker unsubscribed even when the run throws;
                // the exception still propagates, so true is returned only after a normal run.
                if (cacheAlgorithm != null)
                {
                    cacheAlgorithm.StatusMessageChanged -= OnStatusMessageChanged;
                }
            }
            return true;
        }

        /// <summary>
        /// Ignores arguments that are not CacheAlgorithmEventArgs. An exception is logged as an
        /// error even when there is no message; only non-empty messages reach the log and the audit
        /// trail.
        /// </summary>
        private void OnStatusMessageChanged(object sender, EventArgs eventArgs)
        {
            if (eventArgs == null) { return; }
            var cacheAlgorithmEventArgs = eventArgs as CacheAlgorithmEventArgs;
            if (cacheAlgorithmEventArgs == null) { return; }
            if (cacheAlgorithmEventArgs.Exception != null)
            {
                TaskInterpreter.TaskInterpreterLogHelper.LogError(cacheAlgorithmEventArgs.Exception);
            }
            if (String.IsNullOrEmpty(cacheAlgorithmEventArgs.Message)) { return; }
            TaskInterpreter.TaskInterpreterLogHelper.LogInfo(cacheAlgorithmEventArgs.Message);
            InvokeAuditTrailMessageChanged(new AuditTrailEventArgs(cacheAlgorithmEventArgs.Message, null));
        }

        public event System.EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <summary>
        /// Copies the delegate to a local so a handler detaching after the null check cannot cause
        /// a null call.
        /// </summary>
        public void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            System.EventHandler<AuditTrailEventArgs> eh = AuditTrailMessageChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }
    }
}
