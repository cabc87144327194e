/*
 * Runs a customized synchronization whose additional settings are SmartX settings. It creates the
 * SmartX Instance handler, gives it this worker's item cache adapter, and forwards its audit trail
 * events to this worker's own subscribers for the duration of the run. Any other settings type
 * returns false without running anything.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    using System;
    using Common.Scheduler.Contracts.Data;
    using Common.Scheduler.Contracts.Data.AdditionalSettings;
    using CustomizedSync;
    using Instance= CustomizedSync.SmartXSettings.Instance;

    internal class CustomizedSyncWithAdditionSettings : ISingleTaskActionWorker
    {
        private readonly CustomizedSyncParameters m_CustomizedSyncParameters;

        public CustomizedSyncWithAdditionSettings(CustomizedSyncParameters customizedSyncParameters)
        {
            m_CustomizedSyncParameters = customizedSyncParameters;
        }

        /// <summary>
        /// Occurs when information for an audit trail (used to record an action in the database) has been changed
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        public IItemCacheAdapter ItemCacheAdapter { get; set; }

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
            // The type test also rejects null; a false result here is how an unsupported settings
            // type is reported to the caller.
            if (m_CustomizedSyncParameters.AdditionalSettings == null || !(m_CustomizedSyncParameters.AdditionalSettings is SmartXSettings))
            {
                return false;
            }

            Instance smartXHandler = null;
            try {
                smartXHandler = new Instance(m_CustomizedSyncParameters);
                smartXHandler.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
                smartXHandler.ItemCacheAdapter = ItemCacheAdapter;
                smartXHandler.Start();
                // True only means Start returned; failures surface as exceptions, which propagate
                // after the finally block detaches the handler.
                return true;
            }
            finally {
                if (smartXHandler != null) {
                    // Detaching in finally stops later events from the handler reaching this
                    // worker, whether the run succeeded or threw.
                    smartXHandler.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
                }
            }
        }

        /// <summary>
        /// Re-raises the event with this worker as sender; the handler's own sender is dropped.
        /// </summary>
        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            InvokeAuditTrailMessageChanged(e);
        }
    }
}
