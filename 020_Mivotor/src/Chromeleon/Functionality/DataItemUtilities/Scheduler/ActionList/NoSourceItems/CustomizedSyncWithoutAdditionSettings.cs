/*
 * Runs a customized synchronization that has no additional settings through the customized sync
 * Instance handler. It shares this worker's item cache adapter with the handler and relays the
 * handler's audit trail events to this worker's subscribers while it runs. Success is judged by
 * the handler's copy error list after the run.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    internal class CustomizedSyncWithoutAdditionSettings : ISingleTaskActionWorker
    {
        private readonly CustomizedSyncParameters m_CustomizedSyncParameters;

        public CustomizedSyncWithoutAdditionSettings(CustomizedSyncParameters customizedSyncParameters)
        {
            m_CustomizedSyncParameters = customizedSyncParameters;
        }


        /// <summary>
        /// Occurs when information for an audit trail (used to record an action in the database) has been changed
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public IItemCacheAdapter ItemCacheAdapter
        {
            get;
            set;
        }

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public bool Start()
        {
            // Declared outside the try so the finally block can detach from it; it stays null if
            // the constructor throws, and the finally then skips it.
            Instance customizedSyncHandler = null;
            try {
                customizedSyncHandler = new Instance(m_CustomizedSyncParameters);
                customizedSyncHandler.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
                customizedSyncHandler.ItemCacheAdapter = ItemCacheAdapter;
                customizedSyncHandler.Start();
                // For example, three items failing to copy give a count of 3 and a false result;
                // exceptions from Start propagate instead of returning false.
                return customizedSyncHandler.CopyErrorItemList.Count == 0;
            }
            finally {
                if (customizedSyncHandler != null) {
                    // Detaching in finally ends the relay whether the run succeeded or threw.
                    customizedSyncHandler.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
                }
            }
        }

        /// <summary>
        /// Re-raises the event with this worker as sender.
        /// </summary>
        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            InvokeAuditTrailMessageChanged(e);
        }
    }
}
