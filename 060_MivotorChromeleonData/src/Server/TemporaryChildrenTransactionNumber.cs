using System;

namespace Mivotor.Chromeleon.Data.Server
{
    /// <summary>
    /// Keeps track of the temporary checkout transaction number as well as the actual transaction number
    /// </summary>
    public struct TemporaryChildrenTransactionNumber
    {
        /// <summary>
        /// The parent for which the transaction number has been remapped
        /// </summary>
        public Guid ParentId;

        /// <summary>
        /// The transaction number at which the item is actually useable
        /// </summary>
        public long Actual;

        /// <summary>
        /// The number at which the sequence checkout operation has put the child. Probably on the
        /// way of being reordered to its actual .
        /// </summary>
        public long Temporary;
    }
}
