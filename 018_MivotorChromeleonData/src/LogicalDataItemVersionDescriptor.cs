namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Descriptor for logical data item versions.
    /// </summary>
    internal class LogicalDataItemVersionDescriptor : DataItemVersionDescriptorBase
    {
        /// <summary>
        /// Initializes a new instance of the LogicalDataItemVersionDescriptor class.
        /// </summary>
        public LogicalDataItemVersionDescriptor()
        {}

        /// <summary>
        /// Gets or sets the version number of the data item version.
        /// </summary>
        public int Number
        {
            // Version number of this item version, carried alongside the transaction fields
            // inherited from the base class.
            get; 
            set;
        }
    }
}
