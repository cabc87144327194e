using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    using System;

    /// <summary>
    /// Record of a retrieval of a version based "children retrieval"
    /// </summary>
    internal struct VersionRecord
    {
        /// <summary>
        /// Mutable struct: assigning it copies every field, so a change made to a copy does not
        /// reach the stored record.
        /// </summary>
        public Guid Id;
        public Guid ParentId;
        public ParentChildRelationType ParentRelation;
        public Guid VersionId;
        public ItemTypeId TypeId;
        public string Name;
        public Version TypeVersion;
        public Guid CopiedId;
        /// <summary>
        /// Together with InvalidateTransactionNumber, bounds the transaction numbers for which this
        /// version is valid.
        /// </summary>
        public long CreateTransactionNumber;
        public long InvalidateTransactionNumber;
    }
}
