namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Actions
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// This action will delete outdated original raw data stored locally in X_ directories of data vaults.
    /// </summary>
    [CmDataContract]
    public class CleanupDataVaults : TaskAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanupDataVaults" /> class.
        /// </summary>
        public CleanupDataVaults()
        {
            // Defaults: only X_ vaults are cleaned, empty folders are kept, and leftovers of
            // remote sequences are removed.
            this.CleanupXVaultsOnly = true;
            
            this.CleanupEmptyFolders = false;
            this.CleanupLeavingsOfRemoteSequences = true;
        }

        /// <summary>
        /// Copy constructor used by Clone. Any new data member must also be copied here.
        /// </summary>
        private CleanupDataVaults(CleanupDataVaults other)
            : base(other)
        {
            this.CleanupEmptyFolders = other.CleanupEmptyFolders;
            this.CleanupLeavingsOfRemoteSequences = other.CleanupLeavingsOfRemoteSequences;
            this.CleanupXVaultsOnly = other.CleanupXVaultsOnly;
        }

        /// <summary>
        /// Gets the action type of the task action.
        /// </summary>
        public override ActionType ActionType
        {
            get
            {
                return ActionType.CleanupDataVaults;
            }
        }

        /// <summary>
        /// When true, cleanup is limited to X_ directories of data vaults.
        /// </summary>
        [CmDataMember]
        public bool CleanupXVaultsOnly { get; set; }

        [CmDataMember]
        public bool CleanupEmptyFolders { get; set; }
        
        [CmDataMember]
        public bool CleanupLeavingsOfRemoteSequences { get; set; }

        /// <summary>
        /// Clones this task action.
        /// </summary>
        /// <returns>A clone of this object.</returns>
        public override object Clone()
        {
            return new CleanupDataVaults(this);
        }

        /// <summary>
        /// Returns the parameter description, e.g. the command of the external program.
        /// </summary>
        /// <returns>A string containing the parameter description of the task action.</returns>
        public override string GetParameterDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns whether this action can start a task instance without source items.
        /// </summary>
        /// <returns>Returns true if this action can start without source items, false otherwise.</returns>
        public override bool CanStartWithoutSourceItems()
        {
            // Runs without source items, so a scheduled instance can start even when there is
            // nothing to pick up.
            return true;
        }

        /// <summary>
        /// Returns whether the action of this action type allows items to be redirected in the original location.
        /// </summary>
        /// <returns>
        /// True if this action type supports reditect items, false otherwise.
        /// </returns>
        public override bool SupportsRedirectItems()
        {
            return false;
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
