using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides access to item audit trail entries. An audit trail entry provides information on 
    /// the who and why and there more detailed information on the what and when when a database item 
    /// is fully utilized (created, modified, deleted, recalculated, viewed ...). An audit trail is
    /// an immutable representation of a database item instance emphasizing a particular point in time.
    /// </summary>
    public interface IItemAuditTrailEntry : ICloneable
    {
        /// <summary>
        /// Gets the order ID of the entry within all entries of an audit trail of the database item.
        /// </summary>
        int Number { get; }

        /// <summary>
        /// Gets the transaction log ascribed with the database audit trail entry.
        /// </summary>
        ITransactionLogEntry TransactionLogEntry { get; }

        /// <summary>
        /// Gets the transaction log number assigned with an ID used to quickly obtain audit trail entries.
        /// </summary>
        long TransactionNumber { get; }

        /// <summary>
        /// Gets an enumeration value that indicates the action of the audit trail entry.
        /// Being the basic triple: created, updated, deleted and viewed.
        /// </summary>
        ItemOperation Operation { get; }

        /// <summary>
        /// Gets a more detailed description or the name of the action.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the type of the database item to whom the audit trail belongs to.
        /// </summary>
        Type ItemType { get; }

        /// <summary>
        /// Gets the relative path of the database item to whom the audit trail belongs to.
        /// </summary>
        string RelativePath { get; }

        /// <summary>
        /// Obtains algorithmically generated additional information on the audit trail entry.
        /// Dependent on particular entries and the database item kind.
        /// </summary>
        IDetailsPair GetDetails();

        /// <summary>
        /// Gets a value indicating whether the audit trail item provides additional information on
        /// the affected database item upon the query of resource intensive details. 
        /// </summary>
        bool HasDetails { get; }
    }
}
