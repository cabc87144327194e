using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    /// <summary>
    ///     CopyItemList is an empty list.
    /// </summary>
    internal class EmptyCopyItemListCreated : ICustomizedSyncStatus
    {
        #region Public

        #region Public Properties

        /// <summary>
        ///     Gets the current status of the state machine.
        /// </summary>
        public CustomizedSyncStatus Name => CustomizedSyncStatus.EmptyCopyItemListCreated;

        /// <summary>
        ///     Returns the machine encapsulating this <see cref="EmptyCopyItemListCreated"/> instance.
        /// </summary>
        public Instance Machine { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Transforms the machine to next state <see cref="Workflow.Transform(EmptyCopyItemListCreated)"/>.
        /// </summary>
        public void Transform()
        {
            // The list is replaced by a new empty one before the workflow moves on, so items from
            // any earlier list do not carry over.
            Machine.CopyItemList = new List<IDataItem>();
            Workflow.Transform(this);
        }
        #endregion

        #endregion
    }
}
