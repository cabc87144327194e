using System;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler.Clients
{
    /// <summary>
    /// Parameters for saving an instruments task.
    /// </summary>
    public class SaveInstrumentsTaskParams
    {
        #region constructors

        /// <summary>
        /// Create a new object instance of <see cref="SaveInstrumentsTaskParams"/>.
        /// </summary>
        /// <param name="task">Task to save</param>
        /// <param name="controllerVaultItem">The controller vault item</param>
        /// <param name="instrumentsSchedulerTaskType">The type of instruments task (e.g. waiting for a method to be sent, etc.)</param>
        public SaveInstrumentsTaskParams(Task task, Uri controllerVaultItem, InstrumentsSchedulerTaskType instrumentsSchedulerTaskType)
            : this(task, controllerVaultItem, instrumentsSchedulerTaskType, null)
        {
        }
        /// <summary>
        /// Create a new object instance of <see cref="SaveInstrumentsTaskParams"/>.
        /// </summary>
        /// <param name="task">Task to save</param>
        /// <param name="controllerVaultItem">The controller vault item</param>
        /// <param name="instrumentsSchedulerTaskType">The type of instruments task (e.g. waiting for a method to be sent, etc.)</param>
        /// <param name="remoteItem">The remote item path on a controller system</param>
        public SaveInstrumentsTaskParams(Task task, Uri controllerVaultItem, InstrumentsSchedulerTaskType instrumentsSchedulerTaskType, Uri remoteItem)
        {
            // The controller vault item is stored as the redirected item and the remote item as
            // the original item, so the constructor argument names do not match the property
            // names.
            Task = task;
            RedirectedItem = controllerVaultItem;
            InstrumentsSchedulerTaskType = instrumentsSchedulerTaskType;
            // Null when the three-argument constructor is used, so callers must allow for a
            // missing original item.
            OriginalItem = remoteItem;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the task to save.
        /// </summary>
        public Task Task { get; private set; }

        /// <summary>
        /// Gets the controller vault item.
        /// </summary>
        public Uri RedirectedItem { get; private set; }

        /// <summary>
        /// Gets the instruments scheduler task type.
        /// </summary>
        public InstrumentsSchedulerTaskType InstrumentsSchedulerTaskType { get; private set; }

        /// <summary>
        /// Gets the remote item.
        /// </summary>
        public Uri OriginalItem { get; private set; }

        #endregion
    }
}
