namespace Mivotor.Chromeleon.Data
{
    using System;
    using Mivotor.Chromeleon.Data.Common;

    /// <summary>
    /// Base class for descriptors.
    /// </summary>
    internal abstract class DataItemVersionDescriptorBase
    {
        /// <summary>
        /// Initializes a new instance of the DataItemVersionDescriptorBase class.
        /// </summary>
        protected DataItemVersionDescriptorBase()
        {
        }

        /// <summary>
        /// Gets or sets the ID of the data item.
        /// </summary>
        public Guid ItemId
        {
            // Shared by all versions of the same item; the transaction fields below tell the
            // versions apart.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the transaction number of the creation transaction.
        /// </summary>
        public long CreationTransactionNumber
        {
            // Number of the transaction that created this version.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the transaction number of the invalidation transaction.
        /// </summary>
        public long InvalidationTransactionNumber
        {
            // Number of the transaction that invalidated this version.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ID of the transaction that created this version.
        /// </summary>
        public Guid CreationTransactionId
        {
            // Holds the same creation transaction by its ID rather than its number.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ID of the transaction that invalidated this version.
        /// </summary>
        public Guid InvalidationTransactionId
        {
            get;
            set;
        }
    }
}
