using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    /// <summary>
    ///     Initialized state of the state machine.
    /// </summary>
    internal class Initialized : ICustomizedSyncStatus
    {
        #region Public

        #region Public Properties

        /// <summary>
        ///     Gets the current status of the state machine.
        /// </summary>
        public CustomizedSyncStatus Name => CustomizedSyncStatus.Initialized;

        /// <summary>
        ///     Returns the machine encapsulating this <see cref="Initialized"/> instance.
        /// </summary>
        public Instance Machine { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Transforms the machine to next state <see cref="Workflow.Transform(Initialized)"/>.
        /// </summary>
        public void Transform()
        {
            // Starting state set by the Instance constructor; the Workflow overload for this state
            // chooses the next state.
            Workflow.Transform(this);
        }
        #endregion

        #endregion
    }
}
