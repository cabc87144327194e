using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The default <see cref="IExtensibleData"/> implementation for the owner class <c>AssociatedFile</c>.  May also be
    /// used when a default instance is returned from unimplemented <see cref="IExtensibleItem.GetExtensibleData(Type)"/>
    /// methods.
    /// </summary>
    [CmDataContract]
    internal class ExtensibleAssociatedFileData : ExtensibleItemData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensibleAssociatedFileData"/> class.
        /// </summary>
        public ExtensibleAssociatedFileData()
        {
            // A new instance starts with default file properties and an empty comment, so
            // IsDefault can be true until real values are set.
            FileProperties = new AssociatedFileProperties();
            Comment = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensibleAssociatedFileData"/> class and
        /// copies members from the given object.
        /// </summary>
        /// <param name="other">The other object.</param>
        public ExtensibleAssociatedFileData(ExtensibleAssociatedFileData other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // New file properties are built from the timestamps rather than sharing the reference,
            // so changing the clone's properties does not affect the original.
            FileProperties = new AssociatedFileProperties(other.FileProperties.CreationTimeUtc, other.FileProperties.LastWriteTimeUtc);
            Comment = other.Comment;
        }

        /// <summary>
        /// A collection of additional properties for an associated file.
        /// </summary>
        [CmDataMember]
        public AssociatedFileProperties FileProperties { get; set; }

        /// <summary>
        /// Additional comments.
        /// </summary>
        [CmDataMember]
        public string Comment { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance contains only default values.
        /// </summary>
        /// <value><c>true</c> if this instance contains only default values; otherwise, <c>false</c>.</value>
        public override bool IsDefault
        {
            get
            {
                // Both timestamps must still equal DateTime.MinValue and the comment must be null
                // or empty; any one set value makes the instance non-default.
                return FileProperties.CreationTimeUtc == System.DateTime.MinValue && 
                       FileProperties.LastWriteTimeUtc == System.DateTime.MinValue &&
                       string.IsNullOrEmpty(Comment);
            }
        }


        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        /// <returns>A copy of this instance.</returns>
        public override object Clone()
        {
            // Cloning goes through the copy constructor, so it has the same timestamp copy rule.
            return new ExtensibleAssociatedFileData(this);
        }
    }
}
