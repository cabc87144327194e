using System;

namespace Mivotor.Chromeleon.Data.Replication
{
    internal interface ICacheItemMapper
    {
        /// <summary>
        /// Returns a version of item with itemId which has the same tx as currentVersionTransactionNumber
        /// </summary>
        /// <param name="itemId">ID of item to be looked up</param>
        /// <param name="currentVersionTransactionNumber">Tx of expected item version</param>
        /// <returns>Item or null if there is no cached item with itemId and currentVersionTransactionNumber</returns>
        IDataItem GetItem(Guid itemId, long currentVersionTransactionNumber);
    }
}
