/*
 * Entry point for a customized synchronization action. Start checks that the action and its
 * parameters exist and chooses one of two workers by whether the parameters carry additional
 * settings. It hands that worker the item cache adapter, relays its audit events to this worker's
 * subscribers, and returns the chosen worker's result. A new inner worker is created on each call
 * to Start and is detached again when it finishes or throws.
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.NoSourceItems
{
    using System;
    using Common.Scheduler.Contracts.Data;

    internal class CustomizedSynchronizationWorker : ISingleTaskActionWorker
    {
        #region Variable declaration
        /// <summary>
        /// May be null; Start then returns false.
        /// </summary>
        private readonly CustomizedSynchronization m_CustomizedSynchronization;
        #endregion

        #region Constructor
        public CustomizedSynchronizationWorker(CustomizedSynchronization customizedSynchronization)
        {
            m_CustomizedSynchronization = customizedSynchronization;
        }
        #endregion

        #region Implementation of IRunAction
        /// <summary>
        /// Executes the given Action.
        /// </summary>
        /// <returns><see langword="true"/> if the Action ran succesfully; otherwise <see langword="false"/>.</returns>
        public bool Start()
        {
            // Both checks are needed because GetCustomizedSyncParameterHandler dereferences the
            // parameters without checking them.
            if (m_CustomizedSynchronization == null || (m_CustomizedSynchronization.CustomizedSyncParameters == null))
            {
                return false;
            }

            ISingleTaskActionWorker customizedSyncParameterHandler = null;
            try {
                customizedSyncParameterHandler = GetCustomizedSyncParameterHandler(m_CustomizedSynchronization.CustomizedSyncParameters);
                // The adapter and subscription are set before Start because the chosen worker
                // passes the adapter to its own handler when it starts, and events raised during
                // the run would otherwise be missed.
                customizedSyncParameterHandler.ItemCacheAdapter = ItemCacheAdapter;
                customizedSyncParameterHandler.AuditTrailMessageChanged += OnAuditTrailMessageChanged;
                // Exceptions from the inner worker are not caught here; they propagate to the
                // caller after the finally block.
                return customizedSyncParameterHandler.Start();
            }
            finally {
                if (customizedSyncParameterHandler != null) {
                    customizedSyncParameterHandler.AuditTrailMessageChanged -= OnAuditTrailMessageChanged;
                }
            }
        }

        /// <summary>
        /// Relays events from the inner worker, replacing the sender with this worker.
        /// </summary>
        private void OnAuditTrailMessageChanged(object sender, AuditTrailEventArgs e)
        {
            InvokeAuditTrailMessageChanged(e);
        }

        /// <summary>
        /// Occurs when information for an audit trail (used to record an action in the database) has been changed
        /// </summary>
        public event EventHandler<AuditTrailEventArgs> AuditTrailMessageChanged;

        private void InvokeAuditTrailMessageChanged(AuditTrailEventArgs e)
        {
            EventHandler<AuditTrailEventArgs> handler = AuditTrailMessageChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gets or sets an instance of <see cref="IItemCacheAdapter"/>
        /// </summary>
        public IItemCacheAdapter ItemCacheAdapter { get; set; }

        /// <summary>
        /// Any non-null additional settings select the with-settings worker, which itself returns
        /// false unless those settings are SmartX settings, so non-SmartX settings never fall back
        /// to the without-settings path.
        /// </summary>
        private static ISingleTaskActionWorker GetCustomizedSyncParameterHandler(CustomizedSyncParameters customizedSyncParameters)
        {
            ISingleTaskActionWorker handler;
            if (customizedSyncParameters.AdditionalSettings != null)
            {
                handler = new CustomizedSyncWithAdditionSettings(customizedSyncParameters);
            }
            else
            {
                handler = new CustomizedSyncWithoutAdditionSettings(customizedSyncParameters);
            }
            return handler;
        }

        #endregion
    }
}
