namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// Represents a <see cref="TaskAction"/> that downloads a base method from the eWorkflow.
    /// </summary>
    [CmDataContract]
    public class DownloadBaseMethodFromEWorkflow : TaskAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadBaseMethodFromEWorkflow"/> class.
        /// </summary>
        public DownloadBaseMethodFromEWorkflow()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone. The base call copies the shared TaskAction state, and
        /// only the two URLs are copied here.
        /// </summary>
        private DownloadBaseMethodFromEWorkflow(DownloadBaseMethodFromEWorkflow other)
            : base(other)
        {
            this.OriginalUrl = other.OriginalUrl;
            this.TargetUrl = other.TargetUrl;
        }

        /// <summary>
        /// Gets the action type of the task action.
        /// </summary>
        public override ActionType ActionType
        {
            get
            {
                return ActionType.DownloadBaseMethodFromEWorkflow;
            }
        }

        /// <summary>
        /// Gets or sets the original url for downloading a base method from the eWorkflow.
        /// </summary>
        [CmDataMember]
        public string OriginalUrl { get; set; }

        /// <summary>
        /// Gets or sets the target url for downloading a base method from the eWorkflow.
        /// </summary>
        [CmDataMember]
        public string TargetUrl { get; set; }

        /// <summary>
        /// Clones this task action.
        /// </summary>
        /// <returns>A clone of this object.</returns>
        public override object Clone()
        {
            // Any new data member must also be copied in the private constructor, or clones will
            // lose it.
            return new DownloadBaseMethodFromEWorkflow(this);
        }

        /// <summary>
        /// Returnsthe parameter description, e.g. the command of the external program or the OriginalUrl of the download.
        /// </summary>
        /// <returns>A string containing the parameter description of the task action.</returns>
        public override string GetParameterDescription()
        {
            // Returns null when OriginalUrl has not been set.
            return this.OriginalUrl;
        }

        /// <summary>
        /// Returns whether this action can start a task instance without source items.
        /// </summary>
        /// <returns>Returns true if this action can start without source items, false otherwise.</returns>
        public override bool CanStartWithoutSourceItems()
        {
            // Requires source items before a task instance can start, unlike CleanupDataVaults.
            return false;
        }

        /// <summary>
        /// Returns whether the action of this action type allows items to be redirected in the original location.
        /// </summary>
        /// <returns>
        /// True if this action type supports reditect items, false otherwise.
        /// </returns>
        public override bool SupportsRedirectItems()
        {
            // This is the only one of the three item capabilities this action reports as
            // supported.
            return true;
        }

        /// <summary>
        /// Returns whether this action supports copying of items (for retry of individual items).
        /// </summary>
        /// <returns>
        /// True if this action type supports item copying (for retry), false otherwise.
        /// </returns>
        public override bool SupportsCopyItems()
        {
            return false;
        }

        /// <summary>
        /// Returns whether this action supports querying queries for new source items.
        /// </summary>
        /// <returns>
        /// True if this action type supports item query, false otherwise.
        /// </returns>
        public override bool SupportsQueryItems()
        {
            return false;
        }
    }
}
