using System.Collections.Generic;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Locking
{
    /// <summary>
    /// This interface should be implemented in Actions that handle the locking process.
    /// This is because Create action can be bloated if multiple create actions are requested. BUT if the create actions are dependend on each other they should not be bloated.
    /// </summary>
    public interface IBulkableAction : IQueueEntry
    {
        /// <summary>
        /// Merges several bulkable actions into one queue entry, so many create requests run as
        /// one. Actions that depend on each other should not be merged.
        /// </summary>
        IQueueEntry CreateBulk(IEnumerable<IBulkableAction> actions);
    }
}
