namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using Mivotor.Common.Serialization;

    /// <summary>
    /// This class represents parameters for removing a <see cref="Task"/> from the scheduler.
    /// </summary>
    [CmDataContract]
    public class RemoveTaskParams : ICmExtensibleDataObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveTaskParams"/> class.
        /// </summary>
        public RemoveTaskParams()
        {
            // TaskIdentifier starts as an empty string and InstrumentName as null, so callers
            // should check each for its own empty value.
            this.TaskIdentifier = string.Empty;
            this.InstrumentName = null;
        }

        /// <summary>
        /// Gets or sets the name of the instrument.
        /// </summary>
        [CmDataMember]
        public string InstrumentName { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the task.
        /// </summary>
        [CmDataMember]
        public string TaskIdentifier { get; set; }
        
        /// <summary>
        /// Gets or sets intended extensions to this data type, or null.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }
    }
}
