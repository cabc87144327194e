namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync
{
    /// <summary>
    ///     Completes the run of the state machine.
    /// </summary>
    internal class Finished : ICustomizedSyncStatus
    {
        #region Public

        #region Public Properties

        /// <summary>
        ///     Gets the current status of the state machine.
        /// </summary>
        public CustomizedSyncStatus Name => CustomizedSyncStatus.Finished;

        /// <summary>
        ///     Returns the machine encapsulating this <see cref="Finished"/> instance.
        /// </summary>
        public Instance Machine { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Exiting the workflow <see cref="Workflow.Transform(Finished)"/>.
        /// </summary>
        public void Transform()
        {
            // Workflow decides what exiting means for this state; this state only hands itself
            // over.
            Workflow.Transform(this);
        }

        #endregion

        #endregion
    }
}
