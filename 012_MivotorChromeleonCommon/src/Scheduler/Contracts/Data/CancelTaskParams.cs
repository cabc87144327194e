namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using Mivotor.Common.Serialization;

    /// <summary>
    /// This class provides parameters that specify a cancelation of task.
    /// </summary>
    [CmDataContract]
    public class CancelTaskParams : ICmExtensibleDataObject, ICmSerializable, ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref=" CancelTaskParams"/> class.
        /// </summary>
        public CancelTaskParams()
        {
        }

        /// <summary>
        /// Gets or sets intended extensions to this data type, or null.
        /// </summary>
        public CmExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the task that is to be canceled.
        /// </summary>
        [CmDataMember]
        public string TaskIdentifier { get; set; }

        /// <summary>
        /// Writes object to the given target.
        /// </summary>
        /// <param name="target">The target to which the object is written to.</param>
        public void WriteTo(ICmSerializationTarget target)
        {
        }

        /// <summary>
        /// Reads object from the given source.
        /// </summary>
        /// <param name="source">The source from which the object is read.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // Only TaskIdentifier is copied. ExtensionData is not carried over to the clone.
            var cloned = new CancelTaskParams
            {
                TaskIdentifier = this.TaskIdentifier
            };
            
            return cloned;
        }

        /// <summary>
        /// Returns debugging-friendly object description.
        /// </summary>
        /// <returns>String that represents the debugging-friendly object description.</returns>
        public override string ToString()
        {
            // Returns null when TaskIdentifier has not been set.
            return this.TaskIdentifier;
        }
    }
}
